// The start of Delusion here: plays Unity's part. Builds the boot scene, runs frames at 60 a second and reads
// standard input a line a step (see Host.Step); prints the game's log and the texts it shows.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.ShowTexts();
        DelusionScenes.Start();
        // A demo build: the scene's DelusionManager has demo mode ticked
        if (Array.IndexOf(args, "--demo") >= 0) MonoSingleton<DelusionManager>.Instance.demoMode = true;
        Host.Frame();
        string line;
        while (!StandInHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            Host.Step(line);
        }
    }
}
