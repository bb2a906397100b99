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
    public static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float> { ["CinematicStart"] = 3f, ["burst"] = 1f };

    /// <summary>The animation events of the clips the game waits on, as the animation assets hold them: per state,
    /// "seconds Message" (sent to the object with the Animator, as Unity does) and "seconds &gt;state" (the clip ends
    /// there and the controller goes on to that state).</summary>
    public static readonly Dictionary<string, string> ClipEvents = new Dictionary<string, string>
    {
        // the player's weapons (PlayerWpn), items and spell book
        ["unsheathe"] = "0.5 IdleAnim 0.5 >idle", ["holster"] = "0.4 HolsterAnim 0.5 >away",
        ["attack1"] = "0.15 AttackAnimStart 0.55 AttackEnd 0.6 >return", ["attack2"] = "0.15 AttackAnimStart 0.55 AttackEnd 0.6 >return",
        ["attackVerticalCharge"] = "0.3 PowerAnimStart 0.75 PowerEnd 0.8 >return", ["attackThrustCharge"] = "0.3 PowerAnimStart 0.75 PowerEnd 0.8 >return",
        ["return"] = "0.3 IdleAnim 0.3 >idle", ["bowCharge"] = "0.5 BowReady 0.5 >bowDrawn", ["bowFire"] = "0.05 AttackAnimStart 0.3 AttackEnd 0.35 >return",
        ["cwkTrans"] = "0.5 IdleAnim 0.5 >cwk_Idle", ["cwkTransBack"] = "0.5 IdleAnim 0.5 >idle", ["cwkReturn"] = "0.3 IdleAnim 0.3 >cwk_Idle",
        ["cwkAttack"] = "0.15 ClockworkAttackAnimStart 0.55 AttackClockworkEnd 0.6 >cwkReturn",
        ["cwkPower"] = "0.3 ClockworkPowerAnimStart 0.75 AttackClockworkPowerEnd 0.8 >cwkReturn",
        ["equipUse"] = "0.6 EquipmentOut 0.6 >equipOut", ["equipAway"] = "1 >equipment", ["drink"] = "2.2 ItemAnimationComplete 2.2 >potion",
        ["cast"] = "0.4 >close", ["close"] = "0.3 SpellBookClosing 0.3 >closed", ["spell_explosions"] = "1 ExplosionAnimComplete",
        // doors, bridges, portcullises, levers and the lift (the world's objects)
        ["doorOpeningFront"] = "1 >doorOpenFront", ["doorOpeningBack"] = "1 >doorOpenBack", ["doorClosing"] = "1 >Closed", ["doorUnbar"] = "1 >Closed",
        ["bridgeLowering"] = "2 >bridgeDown", ["vert_opening"] = "1 >open", ["vert_closing"] = "1 >closed",
        ["lever_Pull"] = "0.5 >lever_Pulled", ["lever_Pulled"] = "0 LeverPullAnimComplete", ["lever_Reset"] = "0.5 >lever_Ready", ["lift_close"] = "1 LiftAnimClosed",
        // an enemy's death clips
        ["Death"] = "0.5 StartDeath", ["DeathLong"] = "0.8 StartDeath",
        // an enemy's attacks, taunt, bow and spell (the shot leaves at BowIsReady + a delay, when the game plays the fire clip)
        ["EnemyAttackOne"] = "0.3 AttackOneStarted 0.7 AttackOneEnded 0.8 >Locomotion", ["EnemyAttackTwo"] = "0.3 AttackTwoStarted 0.7 AttackTwoEnded 0.8 >Locomotion",
        ["EnemyAttackStrong"] = "0.4 AttackStrongStarted 0.9 AttackStrongEnded 1 >Locomotion", ["EnemyTaunt"] = "0.1 TauntStarted 1 TauntEnded 1 >Locomotion",
        ["EnemyBowDraw"] = "0.5 BowIsReady", ["RangedFire"] = "0.3 BowAttackEnded 0.4 >Locomotion",
        ["EnemySpellCharge"] = "0.5 SpellIsReady", ["SpellFire1"] = "0.3 TriggerSpellCast 0.6 SpellAttackEnded 0.7 >Locomotion",
        // the trap's spring and retraction; the crypt wyrm landing and taking off
        ["trapSpring"] = "2 TrapRetracted 2 >trapSet", ["wyrmLanding"] = "1.5 WyrmLanded 1.5 >wyrmLanded", ["wyrmTakeOff"] = "1.5 WyrmFlying 1.5 >wyrmFlying",
    };

    /// <summary>The animator controllers' transitions: "state parameter" (state "*": any state; "!name": a bool set
    /// false or an int set to 0; "name=n": an int set to n) → the state it enters.</summary>
    public static readonly Dictionary<string, string> Transitions = new Dictionary<string, string>
    {
        ["* attack1Trig"] = "attack1", ["* combo1Trig"] = "attack1", ["* combo2Trig"] = "attack2", ["* holster"] = "holster",
        ["* bowFire"] = "bowFire", ["bowCharge !bowCharging"] = "idle", ["bowDrawn !bowCharging"] = "idle",
        ["* cwkTrans"] = "cwkTrans", ["* cwkTransBack"] = "cwkTransBack", ["* cwkAttack"] = "cwkAttack", ["* cwkPower"] = "cwkPower",
        ["equipment use"] = "equipUse", ["equipOut away"] = "equipAway", ["potion use"] = "drink",
        ["open !casting"] = "close", ["* cast"] = "cast",
        ["Closed open=1"] = "doorOpeningFront", ["Closed open=-1"] = "doorOpeningBack", ["doorOpenFront !open"] = "doorClosing",
        ["doorOpenBack !open"] = "doorClosing", ["barrierClosed unbar"] = "doorUnbar", ["bridgeUp open"] = "bridgeLowering",
        ["closed open"] = "vert_opening", ["open !open"] = "vert_closing", ["closed instant"] = "open",
        ["lever_Ready pulled"] = "lever_Pull", ["lever_Pulled !pulled"] = "lever_Reset", ["* burst"] = "burst",
        ["* attack"] = "EnemyAttackOne", ["* attack2"] = "EnemyAttackTwo", ["* attackStrong"] = "EnemyAttackStrong", ["* taunt"] = "EnemyTaunt",
        ["* rangedStart"] = "EnemyBowDraw", ["* spellStart"] = "EnemySpellCharge",
        ["trapSet activate"] = "trapSpring", ["wyrmFlying !canFly"] = "wyrmLanding", ["wyrmLanded canFly"] = "wyrmTakeOff",
    };

    static readonly Dictionary<Animator, (string state, float since, float done, int serial)> playing = new Dictionary<Animator, (string, float, float, int)>();
    static float clock;
    static int serial;

    public static void Frame()
    {
        StandInHost.Frame();
        ShowScreen();
        clock += StandInHost.FrameTime;
        foreach (var anim in UnityEngine.Object.FindObjectsOfType<Animator>()) PlayClip(anim);
    }

    /// <summary>What a controller does when the game sets a parameter: takes the transition it names, if any.</summary>
    public static void Transition(Animator anim, string parameter)
    {
        int n = anim.GetInteger(parameter);
        string key = n != 0 ? parameter + "=" + n : (anim.GetBool(parameter) ? "" : "!") + parameter;
        var from = Transitions.Keys.FirstOrDefault(k => k.EndsWith(" " + key) && anim.GetCurrentAnimatorStateInfo(0).IsName(k.Substring(0, k.Length - key.Length - 1)));
        if (from != null || Transitions.ContainsKey(from = "* " + key)) Enter(anim, Transitions[from]);
    }

    static void Enter(Animator anim, string state)
    {
        StandInHost.AnimatorStateEnter(anim, state);
        playing[anim] = (state, clock, -1, ++serial);
    }

    /// <summary>Sends the events of the clip the animator plays as their times pass, then ends it.</summary>
    static void PlayClip(Animator anim)
    {
        var info = anim.GetCurrentAnimatorStateInfo(0);
        var state = ClipLengths.Keys.Concat(ClipEvents.Keys).FirstOrDefault(s => info.IsName(s));
        if (state == null || !anim.gameObject.activeInHierarchy) { playing.Remove(anim); return; }
        if (!playing.TryGetValue(anim, out var p) || p.state != state) playing[anim] = p = (state, clock, -1, ++serial);
        float t = clock - p.since, end = ClipLengths.TryGetValue(state, out var length) ? length : float.MaxValue;
        string next = null;
        var words = ClipEvents.TryGetValue(state, out var events) ? events.Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
        for (int i = 0; i + 1 < words.Length; i += 2)
        {
            float at = float.Parse(words[i], CultureInfo.InvariantCulture);
            if (words[i + 1][0] == '>') { end = at; next = words[i + 1].Substring(1); }
            else if (at <= t && at > p.done)
            {
                anim.gameObject.SendMessage(words[i + 1]);
                if (playing.GetValueOrDefault(anim).serial != p.serial || !anim.GetCurrentAnimatorStateInfo(0).IsName(state)) return;
            }
        }
        if (p.done >= end) return;
        playing[anim] = (state, p.since, t, p.serial);
        if (t < end) return;
        StandInHost.AnimatorStateExit(anim, state);
        if (next != null) Enter(anim, next);
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += StandInHost.FrameTime) Frame();
    }

    /// <summary>One line of input: "Action [value|Hold|Tap|Press]", "click Object.Method [argument]", "mouse" (the left
    /// button pressed and released), "key K" (a keyboard key typed), "wait SECONDS".</summary>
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
            case "mouse": InputStandIn.PressMouse(); Frame(); InputStandIn.ReleaseMouse(); Frame(); return;
            case "key": InputStandIn.PressKey(words[1]); Frame(); return;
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

    /// <summary>What a UI button's onClick does: calls Method on the component named Object (type or object name);
    /// "Button.onClick" clicks the active, interactable button of that name (the listeners the game added).</summary>
    public static void Click(string target, string argument)
    {
        int dot = target.LastIndexOf('.');
        string name = target.Substring(0, dot), method = target.Substring(dot + 1);
        if (method == "onClick" && GameObject.Find(name)?.GetComponent<UnityEngine.UI.Button>() is { interactable: true } button) { button.onClick.Invoke(); return; }
        var owner = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .FirstOrDefault(c => c.GetType().Name == name && c.gameObject.activeInHierarchy && c.enabled)
            ?? GameObject.Find(name)?.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(method) != null);
        var info = owner?.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
        if (info == null) { Console.WriteLine($"[host] nothing to click: {target}"); return; }
        var args = argument == null ? null : new[] { Convert(argument, info.GetParameters()[0].ParameterType) };
        info.Invoke(owner, args);
    }

    /// <summary>An onClick argument; for a pointer handler (OnPointerEnter/Exit/Click) the pointer button: Left, Right.</summary>
    static object Convert(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : type == typeof(string) ? text
        : type == typeof(UnityEngine.EventSystems.PointerEventData) ? new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = Enum.Parse<UnityEngine.EventSystems.PointerEventData.InputButton>(text) }
        : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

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
