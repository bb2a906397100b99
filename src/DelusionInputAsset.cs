//------------------------------------------------------------------------------
// The C# wrapper of the game's input actions asset (DelusionInputAsset.inputactions),
// in the shape Unity's Input System generates it. The asset is built here in code:
// maps, actions, bindings and interactions in a fixed order.
//------------------------------------------------------------------------------

using System;
using UnityEngine;
using UnityEngine.InputSystem;

public partial class DelusionInputAsset : IInputActionCollection2, IDisposable
{
    /// <summary>
    /// Each wrapper creates and owns its own asset, so two DelusionInputAsset instances have
    /// separate actions, bindings and enabled states. Dispose destroys this asset.
    /// </summary>
    public InputActionAsset asset { get; }
    /// <summary>
    /// Builds the Player, UI and Debug maps in that order, giving each action one default binding,
    /// then caches every action by name. With throwIfNotFound set, a name that differs between
    /// AddAction and FindAction throws here during construction instead of leaving a null field.
    /// </summary>
    public DelusionInputAsset()
    {
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "DelusionInputAsset";

        // Player
        m_Player = asset.AddActionMap("Player");
        // Move is a Value action whose only binding here is the gamepad left stick.
        m_Player.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick");
        // Mouse delta is the movement since the previous update, not an absolute pointer position.
        m_Player.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
        // Space is also UI Confirm and Debug DebugFly. Since Enable() turns on all maps at once,
        // one press can reach all three unless only one map is enabled.
        m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player.AddAction("Dodge", InputActionType.Button, "<Keyboard>/leftAlt");
        m_Player.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        m_Player.AddAction("Crouch", InputActionType.Button, "<Keyboard>/leftCtrl");
        m_Player.AddAction("Inventory", InputActionType.Button, "<Keyboard>/tab");
        m_Player.AddAction("Interact", InputActionType.Button, "<Keyboard>/e");
        // The fourth argument is the interaction list. With Hold, Tap and Press on one binding, a
        // handler can read the callback context's interaction to tell which one fired.
        m_Player.AddAction("Attack", InputActionType.Button, "<Mouse>/leftButton", "Hold,Tap,Press");
        m_Player.AddAction("Spell", InputActionType.Button, "<Mouse>/rightButton");
        m_Player.AddAction("Menu", InputActionType.Button, "<Keyboard>/escape");
        m_Player.AddAction("Item", InputActionType.Button, "<Keyboard>/f");
        // Q is also UI PageLeft, and E (Interact) is also UI PageRight. These keys act twice only
        // if both maps are enabled together.
        m_Player.AddAction("Block", InputActionType.Button, "<Keyboard>/q");
        m_Player.AddAction("HolsterWeapon", InputActionType.Button, "<Keyboard>/x");
        // Hold and Tap let a long and a short press on R be handled differently.
        m_Player.AddAction("SwitchWeapon", InputActionType.Button, "<Keyboard>/r", "Hold,Tap");
        m_Player.AddAction("SwitchSpell", InputActionType.Button, "<Keyboard>/t");
        m_Player.AddAction("SwitchItem", InputActionType.Button, "<Keyboard>/g");
        // The anyKey control counts as pressed whenever any keyboard key is, so this fires for
        // every key. The UI map has its own copy of this action.
        m_Player.AddAction("KeyPressed", InputActionType.Button, "<Keyboard>/anyKey");
        // The cached fields back the PlayerActions properties, so each later access avoids a
        // lookup by name.
        m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
        m_Player_Look = m_Player.FindAction("Look", throwIfNotFound: true);
        m_Player_Jump = m_Player.FindAction("Jump", throwIfNotFound: true);
        m_Player_Dodge = m_Player.FindAction("Dodge", throwIfNotFound: true);
        m_Player_Sprint = m_Player.FindAction("Sprint", throwIfNotFound: true);
        m_Player_Crouch = m_Player.FindAction("Crouch", throwIfNotFound: true);
        m_Player_Inventory = m_Player.FindAction("Inventory", throwIfNotFound: true);
        m_Player_Interact = m_Player.FindAction("Interact", throwIfNotFound: true);
        m_Player_Attack = m_Player.FindAction("Attack", throwIfNotFound: true);
        m_Player_Spell = m_Player.FindAction("Spell", throwIfNotFound: true);
        m_Player_Menu = m_Player.FindAction("Menu", throwIfNotFound: true);
        m_Player_Item = m_Player.FindAction("Item", throwIfNotFound: true);
        m_Player_Block = m_Player.FindAction("Block", throwIfNotFound: true);
        m_Player_HolsterWeapon = m_Player.FindAction("HolsterWeapon", throwIfNotFound: true);
        m_Player_SwitchWeapon = m_Player.FindAction("SwitchWeapon", throwIfNotFound: true);
        m_Player_SwitchSpell = m_Player.FindAction("SwitchSpell", throwIfNotFound: true);
        m_Player_SwitchItem = m_Player.FindAction("SwitchItem", throwIfNotFound: true);
        m_Player_KeyPressed = m_Player.FindAction("KeyPressed", throwIfNotFound: true);

        // UI
        m_UI = asset.AddActionMap("UI");
        m_UI.AddAction("Cancel", InputActionType.Button, "<Keyboard>/backspace");
        m_UI.AddAction("Confirm", InputActionType.Button, "<Keyboard>/space");
        m_UI.AddAction("PageLeft", InputActionType.Button, "<Keyboard>/q");
        m_UI.AddAction("PageRight", InputActionType.Button, "<Keyboard>/e");
        m_UI.AddAction("PanelLeft", InputActionType.Button, "<Keyboard>/a");
        m_UI.AddAction("PanelRight", InputActionType.Button, "<Keyboard>/d");
        // Only the wheel's y axis is bound, so this action reads a single float rather than a 2D
        // scroll vector.
        m_UI.AddAction("Scroll", InputActionType.Value, "<Mouse>/scroll/y");
        m_UI.AddAction("KeyPressed", InputActionType.Button, "<Keyboard>/anyKey");
        m_UI_Cancel = m_UI.FindAction("Cancel", throwIfNotFound: true);
        m_UI_Confirm = m_UI.FindAction("Confirm", throwIfNotFound: true);
        m_UI_PageLeft = m_UI.FindAction("PageLeft", throwIfNotFound: true);
        m_UI_PageRight = m_UI.FindAction("PageRight", throwIfNotFound: true);
        m_UI_PanelLeft = m_UI.FindAction("PanelLeft", throwIfNotFound: true);
        m_UI_PanelRight = m_UI.FindAction("PanelRight", throwIfNotFound: true);
        m_UI_Scroll = m_UI.FindAction("Scroll", throwIfNotFound: true);
        m_UI_KeyPressed = m_UI.FindAction("KeyPressed", throwIfNotFound: true);

        // Debug
        m_Debug = asset.AddActionMap("Debug");
        m_Debug.AddAction("Debug5", InputActionType.Button, "<Keyboard>/f5");
        m_Debug.AddAction("Debug6", InputActionType.Button, "<Keyboard>/f6");
        m_Debug.AddAction("Debug7", InputActionType.Button, "<Keyboard>/f7");
        m_Debug.AddAction("Debug8", InputActionType.Button, "<Keyboard>/f8");
        m_Debug.AddAction("Debug9", InputActionType.Button, "<Keyboard>/f9");
        m_Debug.AddAction("DebugSave", InputActionType.Button, "<Keyboard>/f12");
        // As a Value action on a key, DebugFly yields a float and reports the key's current state
        // when enabled, rather than the press events a Button gives.
        m_Debug.AddAction("DebugFly", InputActionType.Value, "<Keyboard>/space");
        // Same caching as the Player map: a misspelt name throws here.
        m_Debug_Debug5 = m_Debug.FindAction("Debug5", throwIfNotFound: true);
        m_Debug_Debug6 = m_Debug.FindAction("Debug6", throwIfNotFound: true);
        m_Debug_Debug7 = m_Debug.FindAction("Debug7", throwIfNotFound: true);
        m_Debug_Debug8 = m_Debug.FindAction("Debug8", throwIfNotFound: true);
        m_Debug_Debug9 = m_Debug.FindAction("Debug9", throwIfNotFound: true);
        m_Debug_DebugSave = m_Debug.FindAction("DebugSave", throwIfNotFound: true);
        m_Debug_DebugFly = m_Debug.FindAction("DebugFly", throwIfNotFound: true);
    }

    /// <summary>
    /// Destroys the asset built in the constructor. The cached map and action fields still point
    /// into it afterwards, so the wrapper shouldn't be used once disposed.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// Enables every map together: Player, UI and Debug. To run a single map, use its struct
    /// instead, e.g. Player.Enable().
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    /// <summary>
    /// Disables all three maps; a single map can be disabled through its struct.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// Readonly and assigned only in the constructor. Rebinding changes an action's bindings, never
    /// which action these fields hold.
    /// </summary>
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Look;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Dodge;
    private readonly InputAction m_Player_Sprint;
    private readonly InputAction m_Player_Crouch;
    private readonly InputAction m_Player_Inventory;
    private readonly InputAction m_Player_Interact;
    private readonly InputAction m_Player_Attack;
    private readonly InputAction m_Player_Spell;
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_Item;
    private readonly InputAction m_Player_Block;
    private readonly InputAction m_Player_HolsterWeapon;
    private readonly InputAction m_Player_SwitchWeapon;
    private readonly InputAction m_Player_SwitchSpell;
    private readonly InputAction m_Player_SwitchItem;
    private readonly InputAction m_Player_KeyPressed;
    public struct PlayerActions
    {
        /// <summary>
        /// Holds only the wrapper reference, and each property reads the wrapper's fields, so every
        /// copy of this struct sees the same actions.
        /// </summary>
        private DelusionInputAsset m_Wrapper;
        public PlayerActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Look => m_Wrapper.m_Player_Look;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Dodge => m_Wrapper.m_Player_Dodge;
        public InputAction Sprint => m_Wrapper.m_Player_Sprint;
        public InputAction Crouch => m_Wrapper.m_Player_Crouch;
        public InputAction Inventory => m_Wrapper.m_Player_Inventory;
        public InputAction Interact => m_Wrapper.m_Player_Interact;
        public InputAction Attack => m_Wrapper.m_Player_Attack;
        public InputAction Spell => m_Wrapper.m_Player_Spell;
        public InputAction Menu => m_Wrapper.m_Player_Menu;
        public InputAction Item => m_Wrapper.m_Player_Item;
        public InputAction Block => m_Wrapper.m_Player_Block;
        public InputAction HolsterWeapon => m_Wrapper.m_Player_HolsterWeapon;
        public InputAction SwitchWeapon => m_Wrapper.m_Player_SwitchWeapon;
        public InputAction SwitchSpell => m_Wrapper.m_Player_SwitchSpell;
        public InputAction SwitchItem => m_Wrapper.m_Player_SwitchItem;
        public InputAction KeyPressed => m_Wrapper.m_Player_KeyPressed;
        /// <summary>
        /// Get returns the wrapper's map itself, so Enable, Disable and enabled affect only that
        /// one map.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Player; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        /// <summary>
        /// Lets a PlayerActions be passed wherever an InputActionMap is expected, converting
        /// through Get.
        /// </summary>
        public static implicit operator InputActionMap(PlayerActions set) { return set.Get(); }
    }
    /// <summary>
    /// Builds a new struct on each access, which is cheap because it wraps only the reference and
    /// copies no actions.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    // UI
    private readonly InputActionMap m_UI;
    /// <summary>
    /// Set once by the constructor, like the Player fields.
    /// </summary>
    private readonly InputAction m_UI_Cancel;
    private readonly InputAction m_UI_Confirm;
    private readonly InputAction m_UI_PageLeft;
    private readonly InputAction m_UI_PageRight;
    private readonly InputAction m_UI_PanelLeft;
    private readonly InputAction m_UI_PanelRight;
    private readonly InputAction m_UI_Scroll;
    private readonly InputAction m_UI_KeyPressed;
    public struct UIActions
    {
        private DelusionInputAsset m_Wrapper;
        /// <summary>
        /// Same pattern as PlayerActions: a view over the wrapper's UI fields.
        /// </summary>
        public UIActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Cancel => m_Wrapper.m_UI_Cancel;
        public InputAction Confirm => m_Wrapper.m_UI_Confirm;
        public InputAction PageLeft => m_Wrapper.m_UI_PageLeft;
        public InputAction PageRight => m_Wrapper.m_UI_PageRight;
        public InputAction PanelLeft => m_Wrapper.m_UI_PanelLeft;
        public InputAction PanelRight => m_Wrapper.m_UI_PanelRight;
        public InputAction Scroll => m_Wrapper.m_UI_Scroll;
        public InputAction KeyPressed => m_Wrapper.m_UI_KeyPressed;
        public InputActionMap Get() { return m_Wrapper.m_UI; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(UIActions set) { return set.Get(); }
    }
    /// <summary>
    /// A new view per access, all sharing the same map.
    /// </summary>
    public UIActions UI => new UIActions(this);

    // Debug
    private readonly InputActionMap m_Debug;
    private readonly InputAction m_Debug_Debug5;
    private readonly InputAction m_Debug_Debug6;
    private readonly InputAction m_Debug_Debug7;
    private readonly InputAction m_Debug_Debug8;
    private readonly InputAction m_Debug_Debug9;
    private readonly InputAction m_Debug_DebugSave;
    private readonly InputAction m_Debug_DebugFly;
    public struct DebugActions
    {
        /// <summary>
        /// Same pattern as the other structs, over the Debug fields.
        /// </summary>
        private DelusionInputAsset m_Wrapper;
        public DebugActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Debug5 => m_Wrapper.m_Debug_Debug5;
        public InputAction Debug6 => m_Wrapper.m_Debug_Debug6;
        public InputAction Debug7 => m_Wrapper.m_Debug_Debug7;
        public InputAction Debug8 => m_Wrapper.m_Debug_Debug8;
        public InputAction Debug9 => m_Wrapper.m_Debug_Debug9;
        public InputAction DebugSave => m_Wrapper.m_Debug_DebugSave;
        public InputAction DebugFly => m_Wrapper.m_Debug_DebugFly;
        public InputActionMap Get() { return m_Wrapper.m_Debug; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(DebugActions set) { return set.Get(); }
    }
    /// <summary>
    /// Inside this class the simple name Debug resolves to this property, not UnityEngine.Debug, so
    /// logging here needs the fully qualified name.
    /// </summary>
    public DebugActions Debug => new DebugActions(this);
}
