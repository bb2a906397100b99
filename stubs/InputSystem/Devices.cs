// Stand-in for Unity's Input System package (UnityEngine.InputSystem; can't be had here): the devices and controls
// the game reads (Keyboard.current, Mouse.current, Gamepad.current, which stays null: no gamepad here), the
// interaction types, ReadOnlyArray, and the namespaces the game only imports. Values come from InputStandIn.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl<TValue> where TValue : struct
    {
        internal TValue value;
        public TValue ReadValue() => value;
    }

    public class Keyboard
    {
        /// <summary>The keys by their control name ("l", "4", ...), as in binding paths "&lt;Keyboard&gt;/l".</summary>
        internal readonly Dictionary<string, KeyControl> keys = new Dictionary<string, KeyControl>();
        public static Keyboard current { get; internal set; } = new Keyboard();

        KeyControl Key(string name) => keys[name] = new KeyControl();
        internal Keyboard()
        {
            // Only these six keys exist in this stub, and keys[name] throws for any other; Unity's
            // Keyboard has a control for every key.
            digit0Key = Key("0"); digit2Key = Key("2"); digit4Key = Key("4");
            hKey = Key("h"); lKey = Key("l"); pKey = Key("p");
        }

        public KeyControl digit0Key { get; }
        public KeyControl digit2Key { get; }
        public KeyControl digit4Key { get; }
        public KeyControl hKey { get; }
        public KeyControl lKey { get; }
        public KeyControl pKey { get; }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        /// <summary>
        /// Only the left button exists here; Unity's Mouse also has position, scroll and other
        /// buttons.
        /// </summary>
        public ButtonControl leftButton { get; } = new ButtonControl();
    }

    public class Gamepad
    {
        public static Gamepad current { get; internal set; }
        public StickControl leftStick { get; } = new StickControl();
        public DpadControl dpad { get; } = new DpadControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>Pressed and released by InputStandIn; "this frame" is the frame the host's input belongs to.</summary>
    public class ButtonControl : InputControl<float>
    {
        int pressedFrame = -1, releasedFrame = -1;
        public bool isPressed => value > 0.5f;
        public bool wasPressedThisFrame => pressedFrame == InputStandIn.InputFrame;
        public bool wasReleasedThisFrame => releasedFrame == InputStandIn.InputFrame;
        internal void Press() { value = 1f; pressedFrame = InputStandIn.InputFrame; }
        internal void Release() { if (!isPressed) return; value = 0f; releasedFrame = InputStandIn.InputFrame; }
    }

    public class KeyControl : ButtonControl { }
    public class Vector2Control : InputControl<Vector2> { }
    public class StickControl : Vector2Control { }
    public class DpadControl : Vector2Control { }
}

namespace UnityEngine.InputSystem.Interactions
{
    public class HoldInteraction : IInputInteraction { }
    public class TapInteraction : IInputInteraction { }
    public class PressInteraction : IInputInteraction { }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue>
    {
        readonly TValue[] array;
        public ReadOnlyArray(TValue[] array) { this.array = array; }
        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array[index];
        public Enumerator GetEnumerator() => new Enumerator(array);

        public struct Enumerator
        {
            readonly TValue[] array;
            int index;
            internal Enumerator(TValue[] array) { this.array = array; index = -1; }
            public bool MoveNext() => ++index < (array?.Length ?? 0);
            public TValue Current => array[index];
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    internal static class NamespacePlaceholder { }
}
