// Starts the game for a test as the example program does: a clean engine, a fresh save folder, the boot scene.
using UnityEngine;
using UnityEngine.InputSystem;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "DelusionTests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        StandInHost.Reset();
        InputStandIn.Reset();
        StandInHost.Log = _ => { };
        StandInHost.PersistentDataPath = dataPath;
        DelusionScenes.Start();
        Host.Frame();
    }

    /// <summary>Boots to the title menu and starts a new game in slot 1, up to the main scene running.</summary>
    protected void StartNewGame()
    {
        Host.Step("Menu");
        Host.Run(1f);
        Host.Step("click DelusionSave.SaveSlotOne");
        Host.Run(1.5f);
    }

    protected static GameObject Player => GameObject.Find("DreadPlayer");

    public void Dispose()
    {
        StandInHost.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
