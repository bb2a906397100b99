// Stand-in for Unity's Input System package (UnityEngine.InputSystem; can't be had here): action assets, maps,
// actions and bindings as the generated C# wrapper builds them (InputActionSetupExtensions), with the real
// callbacks: an action of an enabled map raises started/performed/canceled when the host presses it
// (InputStandIn), reads its value, reports `triggered` in the frame it was performed, and is canceled when its
// map is disabled. Binding ids are stable (made from map, action and path) so saved overrides find them again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Waiting, Started, Performed, Canceled }

    public interface IInputInteraction { }

    /// <summary>Unity's interface also enumerates actions and has binding masks, devices and control schemes; the game
    /// needs none of them (it only passes maps to RemoveAllBindingOverrides).</summary>
    public interface IInputActionCollection2 { }

    public struct InputBinding
    {
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string effectivePath => overridePath ?? path;
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal InputActionMap[] maps = new InputActionMap[0];

        public InputActionAsset() => InputStandIn.Register(this);

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(maps);
        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var m in maps) if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase)) return m;
            if (throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'");
            return null;
        }

        /// <summary>By "Map/Action" or by the action's name alone (the first map that has it).</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else foreach (var m in maps) if ((found = m.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'");
            return found;
        }
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal InputAction[] actionList = new InputAction[0];
        internal InputBinding[] bindingList = new InputBinding[0];

        internal InputActionMap(string name, InputActionAsset asset) { this.name = name; this.asset = asset; }

        public string name { get; }
        public InputActionAsset asset { get; }
        public bool enabled { get; private set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionList);
        /// <summary>One binding per action, in the order of the actions.</summary>
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList);

        public void Enable() => enabled = true;

        /// <summary>Actions in progress are canceled (canceled raised), as Unity does.</summary>
        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            foreach (var a in actionList) a.Cancel();
        }

        public InputAction FindAction(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var a in actionList) if (string.Equals(a.name, nameOrId, StringComparison.OrdinalIgnoreCase)) return a;
            if (throwIfNotFound) throw new ArgumentException($"No action '{nameOrId}' in map '{name}'");
            return null;
        }
        public override string ToString() => (asset != null ? asset.name + ":" : "") + name;
    }

    public sealed class InputAction
    {
        internal int bindingIndex;
        internal string interactions;          // as given to AddAction, e.g. "Hold,Tap"
        object value;                          // null: the default (0 / Vector2.zero)
        IInputInteraction interaction;
        InputActionPhase phase = InputActionPhase.Waiting;
        int performedFrame = -1;

        internal InputAction(string name, InputActionType type, InputActionMap map) { this.name = name; this.type = type; actionMap = map; }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; }
        public bool enabled => actionMap.enabled;
        public event Action<CallbackContext> started, performed, canceled;

        /// <summary>True during the frame in which the action was performed, while it is enabled.</summary>
        public bool triggered => enabled && performedFrame == InputStandIn.InputFrame;
        public TValue ReadValue<TValue>() where TValue : struct => Read<TValue>(value);
        internal bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        /// <summary>Started (unless already in progress) then performed, with that value and interaction.</summary>
        internal void Press(object newValue, IInputInteraction newInteraction)
        {
            value = newValue;
            interaction = newInteraction;
            if (!inProgress) Raise(InputActionPhase.Started);
            if (!enabled) return;   // a started callback may have disabled it
            performedFrame = InputStandIn.InputFrame;
            Raise(InputActionPhase.Performed);
        }

        internal void Cancel()
        {
            if (!inProgress) return;
            value = null;
            Raise(InputActionPhase.Canceled);
            interaction = null;
        }

        void Raise(InputActionPhase newPhase)
        {
            phase = newPhase == InputActionPhase.Canceled ? InputActionPhase.Waiting : newPhase;
            var ctx = new CallbackContext(this, newPhase, interaction, value);
            var handlers = newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled;
            if (handlers != null)
                foreach (Action<CallbackContext> h in handlers.GetInvocationList())
                {
                    try { h(ctx); }
                    catch (Exception e) { Engine.LogException(e); }
                }
            PlayerInput.Deliver(ctx);
        }

        static TValue Read<TValue>(object v) where TValue : struct
        {
            if (v == null) return default;
            if (v is TValue t) return t;
            if (typeof(TValue) == typeof(float) && v is IConvertible) return (TValue)(object)Convert.ToSingle(v, CultureInfo.InvariantCulture);
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from a {v.GetType().Name} value");
        }

        public override string ToString() => actionMap.name + "/" + name;

        public struct CallbackContext
        {
            readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, IInputInteraction interaction, object value)
            {
                this.action = action; this.phase = phase; this.interaction = interaction; this.value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public IInputInteraction interaction { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public TValue ReadValue<TValue>() where TValue : struct => Read<TValue>(value);
        }
    }

    /// <summary>What the generated C# wrapper class calls to build its asset.</summary>
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name, asset);
            Array.Resize(ref asset.maps, asset.maps.Length + 1);
            asset.maps[asset.maps.Length - 1] = map;
            return map;
        }

        /// <summary>Adds the action and its one binding (id made from map, action and path, so it is the same every run).</summary>
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Button,
                                            string binding = null, string interactions = null)
        {
            var action = new InputAction(name, type, map) { bindingIndex = map.actionList.Length, interactions = interactions };
            var id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(map.name + "/" + name + "/" + binding)));
            Array.Resize(ref map.actionList, map.actionList.Length + 1);
            Array.Resize(ref map.bindingList, map.bindingList.Length + 1);
            map.actionList[action.bindingIndex] = action;
            map.bindingList[action.bindingIndex] = new InputBinding { id = id, path = binding };
            return action;
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputActionMap actionMap, int bindingIndex, InputBinding bindingOverride) =>
            actionMap.bindingList[bindingIndex].overridePath = bindingOverride.overridePath;

        /// <summary>For a map or an asset of this stand-in (what the game passes).</summary>
        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            var maps = actions is InputActionAsset asset ? asset.maps : new[] { (InputActionMap)actions };
            foreach (var m in maps) for (int i = 0; i < m.bindingList.Length; i++) m.bindingList[i].overridePath = null;
        }
    }
}
