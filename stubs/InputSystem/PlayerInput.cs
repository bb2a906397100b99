// Stand-in for the Input System's PlayerInput component (UnityEngine.InputSystem; can't be had here), wired as the
// game's "Invoke Unity Events" handlers are: each started/performed/canceled of an action of its asset is sent to its
// GameObject as On<ActionName>(InputAction.CallbackContext) (no error when nothing handles it). Enabling it switches
// to defaultActionMap; SwitchCurrentActionMap enables that map of its asset and disables the others.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        internal static readonly List<PlayerInput> enabledInputs = new List<PlayerInput>();

        InputActionAsset m_Actions;
        public string defaultActionMap { get; set; }
        public InputActionMap currentActionMap { get; private set; }

        /// <summary>Setting it while enabled switches to defaultActionMap in the new asset.</summary>
        public InputActionAsset actions
        {
            get => m_Actions;
            set { m_Actions = value; currentActionMap = null; if (enabledInputs.Contains(this)) Activate(); }
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            var map = m_Actions != null ? m_Actions.FindActionMap(mapNameOrId) : null;
            if (map == null) { Debug.LogError($"Cannot find action map '{mapNameOrId}' in actions '{m_Actions}'"); return; }
            foreach (var m in m_Actions.actionMaps) if (m != map) m.Disable();
            currentActionMap = map;
            map.Enable();
        }

        void Activate()
        {
            if (currentActionMap == null && m_Actions != null && !string.IsNullOrEmpty(defaultActionMap)) SwitchCurrentActionMap(defaultActionMap);
            else currentActionMap?.Enable();
        }

        void OnEnable() { enabledInputs.Add(this); Activate(); }
        void OnDisable() { enabledInputs.Remove(this); currentActionMap?.Disable(); }

        internal static void Deliver(InputAction.CallbackContext ctx)
        {
            string method = "On" + ctx.action.name;
            foreach (var pi in enabledInputs.ToArray())
            {
                if (pi.m_Actions != ctx.action.actionMap.asset || !pi.gameObject.activeInHierarchy) continue;
                if (pi.gameObject.GetComponents<MonoBehaviour>().Any(c => Engine.Methods(c.GetType(), method).Length > 0))
                    pi.gameObject.SendMessage(method, ctx);
            }
        }
    }
}
