// The host's frame loop and input: runs frames at 60 a second, ends the animation states whose clips have run
// (the animation assets' part), and turns a line of input into what Unity would do with it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Host
{
    /// <summary>Lengths of the animation clips whose end the game waits for (state name → seconds).</summary>
    public static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float> { ["CinematicStart"] = 3f };

    static readonly Dictionary<Animator, (string state, float since)> playing = new Dictionary<Animator, (string, float)>();
    static float clock;

    public static void Frame()
    {
        StandInHost.Frame();
        ShowScreen();
        clock += StandInHost.FrameTime;
        foreach (var anim in UnityEngine.Object.FindObjectsOfType<Animator>())
        {
            var state = ClipLengths.Keys.FirstOrDefault(s => anim.GetCurrentAnimatorStateInfo(0).IsName(s));
            if (state == null || !anim.gameObject.activeInHierarchy) { playing.Remove(anim); continue; }
            if (!playing.TryGetValue(anim, out var p) || p.state != state) playing[anim] = p = (state, clock);
            if (p.since >= 0 && clock - p.since >= ClipLengths[state])
            {
                playing[anim] = (state, -1);
                StandInHost.AnimatorStateExit(anim, state);
            }
        }
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += StandInHost.FrameTime) Frame();
    }

    /// <summary>One line of input: "Action [value|Hold|Tap|Press]", "click Object.Method [argument]", "wait SECONDS".</summary>
    public static void Step(string line)
    {
        Act(line);
        ShowPlayer();
    }

    static void Act(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { Frame(); return; }
        switch (words[0])
        {
            case "wait": Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return;
            case "click": Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); Frame(); return;
        }
        string value = words.Length > 1 && !char.IsLetter(words[1][0]) ? string.Join(" ", words.Skip(1)) : null;
        string interaction = value == null && words.Length > 1 ? words[1] : null;
        if (value != null)
        {
            if (value.Split(' ').All(v => float.Parse(v, CultureInfo.InvariantCulture) == 0)) InputStandIn.Release(words[0]);
            else InputStandIn.Press(words[0], value);
            Frame();
            return;
        }
        if (InputStandIn.Press(words[0], null, interaction) == 0) Console.WriteLine($"[host] no enabled action '{words[0]}'");
        Frame();
        InputStandIn.Release(words[0]);
        Frame();
    }

    /// <summary>What a UI button's onClick does: calls Method on the component named Object (type or object name).</summary>
    public static void Click(string target, string argument)
    {
        int dot = target.LastIndexOf('.');
        string name = target.Substring(0, dot), method = target.Substring(dot + 1);
        var owner = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .FirstOrDefault(c => c.GetType().Name == name && c.gameObject.activeInHierarchy && c.enabled)
            ?? GameObject.Find(name)?.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(method) != null);
        var info = owner?.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
        if (info == null) { Console.WriteLine($"[host] nothing to click: {target}"); return; }
        var args = argument == null ? null : new[] { Convert(argument, info.GetParameters()[0].ParameterType) };
        info.Invoke(owner, args);
    }

    static object Convert(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : type == typeof(string) ? text : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    static readonly Dictionary<UnityEngine.Object, string> shown = new Dictionary<UnityEngine.Object, string>();
    static string screen = "", place = "";

    /// <summary>Prints the texts the game shows when they change, and each frame the screen it is on if that changed.</summary>
    public static void ShowTexts()
    {
        TMPro.TMP_Text.TextShown = (t, s) => Show(t, s);
        UnityEngine.UI.Text.TextShown = (t, s) => Show(t, s);
    }

    static void Show(UnityEngine.Object t, string s)
    {
        if (s.Length == 0 || shown.TryGetValue(t, out var old) && old == s) return;
        shown[t] = s;
        Console.WriteLine($"[text {t.name}] {s}");
    }

    static void ShowScreen()
    {
        var gui = UnityEngine.Object.FindObjectOfType<DelusionGUI>();
        var manager = UnityEngine.Object.FindObjectOfType<DelusionManager>();
        if (gui == null || manager == null) return;
        string now = $"[screen] scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, game {manager.CurrentGameState}, menu {gui.menuState}, panel {gui.gamePanelState}";
        if (now != screen) Console.WriteLine(screen = now);
    }

    /// <summary>Prints where the player is, if that changed since the last step.</summary>
    static void ShowPlayer()
    {
        var player = GameObject.Find("DreadPlayer");
        string now = player == null ? "" : $"[player] at {player.transform.position}";
        if (now != place && now != "") Console.WriteLine(now);
        place = now;
    }
}
