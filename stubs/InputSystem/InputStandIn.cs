// HOST-SIDE API of the Input System stand-in (not Unity's API; Unity's Input System can't be had here): how the
// example program and the tests press actions, keys and the mouse button. Input given between frames
// belongs to the next frame (as Unity processes queued input at the start of a frame): its callbacks run at once,
// and `triggered` / `wasPressedThisFrame` hold during that callback and through the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public static class InputStandIn
    {
        static readonly List<WeakReference<InputActionAsset>> assets = new List<WeakReference<InputActionAsset>>();

        /// <summary>The frame that input given now belongs to: the running frame, or the next one between frames.</summary>
        internal static int InputFrame => Engine.inFrame ? Time.frameCount : Time.frameCount + 1;

        internal static void Register(InputActionAsset asset)
        {
            assets.RemoveAll(w => !w.TryGetTarget(out _));
            assets.Add(new WeakReference<InputActionAsset>(asset));
        }

        /// <summary>Presses the action "Name" or "Map/Name" in every live asset (and every enabled PlayerInput's) whose
        /// map is enabled: started (unless in progress), then performed; the PlayerInputs send On&lt;Name&gt;.
        /// value: null = 1f, "x y" = Vector2, "x" = float, or a float/Vector2. interaction: "Hold", "Tap", "Press";
        /// by default Press for buttons, none for value actions. A value stays until pressed again or released.
        /// Returns how many actions were pressed.</summary>
        public static int Press(string action, object value = null, string interaction = null)
        {
            var found = Actions(a => Named(a, action));
            foreach (var a in found) if (a.enabled) a.Press(Parse(value), Interaction(a, interaction));
            return found.Count;
        }

        /// <summary>Releases the action in every asset: value back to its default, canceled raised and sent.</summary>
        public static int Release(string action)
        {
            var found = Actions(a => Named(a, action), enabledOnly: false);
            foreach (var a in found) a.Cancel();
            return found.Count;
        }

        /// <summary>Types a key by its control name ("l", "4", "escape"...): Keyboard.current's key reports
        /// wasPressedThisFrame, and the enabled actions bound to it (or to &lt;Keyboard&gt;/anyKey) are pressed and released.</summary>
        public static void PressKey(string key)
        {
            key = key.ToLowerInvariant();
            var control = Keyboard.current.keys.GetValueOrDefault(key);
            control?.Press();
            var found = Actions(a => Bound(a, "<Keyboard>/" + key) || Bound(a, "<Keyboard>/anyKey"));
            foreach (var a in found) if (a.enabled) a.Press(1f, Interaction(a, null));
            foreach (var a in found) a.Cancel();
            control?.Release();
        }

        /// <summary>Mouse.current's left button down or up (wasPressedThisFrame / wasReleasedThisFrame), with the
        /// actions bound to &lt;Mouse&gt;/leftButton pressed or released.</summary>
        public static void PressMouse() => MouseButton(true);
        public static void ReleaseMouse() => MouseButton(false);

        /// <summary>Between tests: forgets the assets, removes the gamepad, gives a fresh keyboard and mouse.</summary>
        public static void Reset()
        {
            assets.Clear();
            PlayerInput.enabledInputs.Clear();
            Gamepad.current = null;
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }

        static void MouseButton(bool down)
        {
            if (down) Mouse.current.leftButton.Press(); else Mouse.current.leftButton.Release();
            foreach (var a in Actions(a => Bound(a, "<Mouse>/leftButton"), enabledOnly: down))
                if (!down) a.Cancel();
                else if (a.enabled) a.Press(1f, Interaction(a, null));
        }

        /// <summary>The matching actions of every live asset and every enabled PlayerInput's asset, found before any
        /// is raised (callbacks that switch maps don't add to them; a map they disable is skipped).</summary>
        static List<InputAction> Actions(Func<InputAction, bool> match, bool enabledOnly = true)
        {
            var all = new List<InputActionAsset>();
            foreach (var w in assets) if (w.TryGetTarget(out var asset) && asset != null) all.Add(asset);
            foreach (var pi in PlayerInput.enabledInputs) if (pi.actions != null && !all.Contains(pi.actions)) all.Add(pi.actions);
            return all.SelectMany(asset => asset.maps).SelectMany(m => m.actionList).Where(a => (!enabledOnly || a.enabled) && match(a)).ToList();
        }

        static bool Named(InputAction a, string name)
        {
            int slash = name.IndexOf('/');
            return slash < 0 ? Eq(a.name, name) : Eq(a.actionMap.name, name.Substring(0, slash)) && Eq(a.name, name.Substring(slash + 1));
        }

        static bool Bound(InputAction a, string path) => Eq(a.actionMap.bindingList[a.bindingIndex].effectivePath, path);
        static bool Eq(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);

        static object Parse(object value)
        {
            if (value == null) return 1f;
            if (!(value is string s)) return value is Vector2 ? value : Convert.ToSingle(value, CultureInfo.InvariantCulture);
            var p = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? p[0] : (object)new Vector2(p[0], p[1]);
        }

        /// <summary>The interaction named, else the action's own: Press if it lists Press, else Tap if it lists Tap, else its
        /// first; an action without interactions: Press for buttons, none for value actions.</summary>
        static IInputInteraction Interaction(InputAction a, string name)
        {
            if (name == null)
            {
                var own = (a.interactions ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(i => i.Split('(')[0].Trim()).ToArray();   // "Hold(duration=0.4)" -> "Hold"
                name = own.FirstOrDefault(i => Eq(i, "Press")) ?? own.FirstOrDefault(i => Eq(i, "Tap")) ?? own.FirstOrDefault()
                       ?? (a.type == InputActionType.Value ? "" : "Press");
            }
            switch (name.ToLowerInvariant())
            {
                case "hold": return new HoldInteraction();
                case "tap": return new TapInteraction();
                case "press": return new PressInteraction();
                case "": return null;
                default: throw new ArgumentException($"Unknown interaction '{name}' (Hold, Tap or Press)");
            }
        }
    }
}
