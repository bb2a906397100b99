/*
 * Collects player input and hands it to the rest of the game as C# events and public fields. Input
 * System callbacks of the form OnX(CallbackContext) check the phase and interaction, store values
 * such as moveInput or sprintHeld, and raise the matching event. Each frame, Update polls the
 * generated DelusionInputAsset for how hard attack and spell are pressed and for debug keys. While
 * a GUI menu or game panel is open, it also reads the current gamepad to drive menu navigation.
 * Binding overrides on the controls asset are saved to PlayerPrefs as JSON and reapplied in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.UI;

public class DelusionInput : MonoSingleton<DelusionInput> {
    DelusionInputAsset delusionControls;

    public InputActionAsset controls;
    public PlayerInput playerInput;

    /// <summary>
    /// Minimum stick or d-pad deflection on either axis before UI navigation reacts; for example, a
    /// stick at (0.1, 0.2) passes on y, while (0.1, -0.1) does nothing.
    /// </summary>
    float stickDeadZoneForUI = .15f; // specifically for menus

    bool useInput = false;
    bool clickDelay = false;

    [HideInInspector]
    public Vector2 moveInput;
    [HideInInspector]
    public Vector2 lookValue;
    [HideInInspector]
    public float debugFlyValue;
    [HideInInspector]
    public bool sprintHeld;

    /// <summary>
    /// Count how many keys of each hidden key sequence have been typed in order so far;
    /// OnKeyPressed advances them.
    /// </summary>
    int cheatCodeCounter = 0;
    int demoDisableCounter = 0;

    /// <summary>
    /// Raw action strength from 0 to 1, refreshed every frame by UpdateConstantActionValues; the
    /// property counts it as pressed only above 0.2, so an analog trigger at 0.15 reads false and
    /// at 0.5 reads true.
    /// </summary>
    float _isPressingSpell;
    public bool isPressingSpell {
        get {
            if (_isPressingSpell > 0.2f) return true;
            else return false;
        }
    }
    float _isPressingAttack;
    public bool isPressingAttack {
        get {
            if (_isPressingAttack > 0.2f) {
                Debug.Log("is pressing attack");
                return true;
            }
            else return false;
        }
    }

    /// <summary>
    /// Stored overrides are applied to the serialized controls asset before the generated
    /// DelusionInputAsset that Update polls is created.
    /// </summary>
    public override void Init () {
        base.Init();
        LoadControlOverrides();
        delusionControls = new DelusionInputAsset();
    }


    //--Boilerplate Stuff--\\
    public void OnEnable () {
        // Needs delusionControls, so Init must already have run when this object is enabled.
        delusionControls.Enable();
    }
    public void OnDisable () {
        delusionControls.Disable();
    }




    //--Update values constantly--\\
    void Update () {
        CheckGamepadInput();
        DirectionMovedForUI();
        UpdateConstantActionValues();
    }

    public event Action Debug5;
    public event Action Debug6;
    public event Action Debug7;
    public event Action Debug8;
    public event Action Debug9;
    public event Action DebugSave;
    void UpdateConstantActionValues () {
        // Overwrites the values set by OnAttack each frame, so the polled action value is what
        // isPressingAttack reports in the end.
        _isPressingSpell = delusionControls.Player.Spell.ReadValue<float>();
        _isPressingAttack = delusionControls.Player.Attack.ReadValue<float>();

        // Debug events fire only in cheat mode; triggered is true only in the frame the action
        // fired. Outside cheat mode, debugFlyValue keeps its last value.
        if (DelusionManager.Instance.debugCheatMode) {
            if (delusionControls.Debug.Debug5.triggered && Debug5 != null) Debug5.Invoke();
            if (delusionControls.Debug.Debug6.triggered && Debug6 != null) Debug6.Invoke();
            if (delusionControls.Debug.Debug7.triggered && Debug7 != null) Debug7.Invoke();
            if (delusionControls.Debug.Debug8.triggered && Debug8 != null) Debug8.Invoke();
            if (delusionControls.Debug.Debug9.triggered && Debug9 != null) Debug9.Invoke();
            if (delusionControls.Debug.DebugSave.triggered && DebugSave != null) DebugSave.Invoke();

            debugFlyValue = delusionControls.Debug.DebugFly.ReadValue<float>();
        }

    }


    //--ACTION MAPS--\\

    public enum ActionMapState { Player, UI };
    public ActionMapState actionMapState;

    /// <summary>
    /// Only the scene-switch state blocks input; OnMenu and OnConfirm use this to ignore presses
    /// during scene loads.
    /// </summary>
    public bool CheckInputActive () {
        if (DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.SCENE_SWITCH) return false;
        else return true;
    }

    public void SwitchActionMap (ActionMapState newActionMap) {

        // Falls back to searching the scene and caches the result, so later calls skip the search.
        if (playerInput == null) {
            Debug.LogWarning("trying to switch action map but PLAYER INPUT IS NULL.");
            playerInput = FindObjectOfType<PlayerInput>();

            if (playerInput == null) {
                Debug.LogError("Could not find the PlayerInput in the scene");
                return;
            }
        }

        switch (newActionMap) {
            case ActionMapState.Player:
            // These names must match action map names in the PlayerInput's asset, and
            // actionMapState is updated only after the switch call.
            playerInput.SwitchCurrentActionMap("Player");
            actionMapState = ActionMapState.Player;
            break;

            case ActionMapState.UI:
            playerInput.SwitchCurrentActionMap("UI");
            actionMapState = ActionMapState.UI;
            break;
        }

    }



    //--INPUT ACTIONS--\\


    public event Action Move;
    public void OnMove (InputAction.CallbackContext context) {
        // The value is stored on every phase, not only performed, so the field follows the stick
        // through release, while Move fires only on performed.
        moveInput = context.ReadValue<Vector2>();
        if (Move != null && context.performed) Move();
    }


    public void OnLook (InputAction.CallbackContext context) {
        lookValue = context.ReadValue<Vector2>();
    }

    public event Action Jump;
    public void OnJump (InputAction.CallbackContext context) {
        if (Jump != null && context.performed) Jump();
    }

    public event Action Dodge;
    public void OnDodge (InputAction.CallbackContext context) {
        if (Dodge != null && context.performed) Dodge();
    }
    public event Action Sprint;
    public void OnSprint (InputAction.CallbackContext context) {
        // Sprint fires once on started, and sprintHeld stays true until canceled; performed
        // callbacks change nothing here.
        if (context.started) {
            sprintHeld = true;
            if (Sprint != null) Sprint();
        }
        if (context.canceled) {
            sprintHeld = false;
        }
    }

    public event Action Crouch;
    public void OnCrouch (InputAction.CallbackContext context) {
        if (Crouch != null && context.performed) Crouch();
    }

    public event Action Inventory;
    public void OnInventory (InputAction.CallbackContext context) {
        if (Inventory != null && context.performed) Inventory();
    }

    public event Action Interact;
    bool delayedInteract = false;
    public void OnInteract (InputAction.CallbackContext context) {
        // Ignores non-performed phases and any press that comes while the previous one's cooldown
        // coroutine is still running.
        if (delayedInteract || !context.performed) return;
        if (Interact != null && context.performed) Interact();
        StartCoroutine(DelayedInteract());
    }
    IEnumerator DelayedInteract () {
        delayedInteract = true;
        // The coroutine resumes on a later frame, and until then delayedInteract suppresses
        // further Interact events.
        yield return 3;
        delayedInteract = false;
    }

    public event Action Attack;
    public event Action AttackPress;
    public event Action PowerAttack;
    public event Action AttackCancelled;
    public void OnAttack (InputAction.CallbackContext context) {
        // One binding can carry several interactions; the interaction that completed picks the
        // event, so a hold raises PowerAttack and a tap raises Attack.
        if (context.performed) {
            if (context.interaction is HoldInteraction && PowerAttack != null) PowerAttack();
            if (context.interaction is TapInteraction && Attack != null) Attack();
            if (context.interaction is PressInteraction && AttackPress != null) AttackPress();
        }
        // Any started or performed callback marks attack as held, even before an interaction
        // completes.
        if (!context.canceled) {

            Debug.Log("attack not cancelled");
            _isPressingAttack = 1;
        }

        // The pressed flag is cleared here only when something is subscribed to AttackCancelled.
        if (AttackCancelled != null && context.canceled) {
            AttackCancelled();
            _isPressingAttack = 0;
        }
    }

    public event Action Spell;
    public event Action SpellCancelled;
    public void OnSpell (InputAction.CallbackContext context) {
        if (Spell != null && context.performed) Spell();
        if (SpellCancelled != null && context.canceled) SpellCancelled();
    }

    public event Action Menu;
    public void OnMenu (InputAction.CallbackContext context) {
        if (CheckInputActive() == false) return;
        if (Menu != null && context.performed) Menu();
    }

    public event Action Item;
    public void OnItem (InputAction.CallbackContext context) {
        if (Item != null && context.performed) Item();
    }

    public event Action Block;
    public void OnBlock (InputAction.CallbackContext context) {
        if (Block != null && context.performed) Block();
    }

    public event Action SwitchWeapon;
    public event Action HolsterWeapon;
    public void OnSwitchWeapon (InputAction.CallbackContext context) {
        if (context.performed) {
            if (context.interaction is HoldInteraction && HolsterWeapon != null) HolsterWeapon();
            if (context.interaction is TapInteraction && SwitchWeapon != null) SwitchWeapon();
        }
    }
    public void OnHolsterWeapon (InputAction.CallbackContext context) {
        if (HolsterWeapon != null && context.performed) HolsterWeapon();
    }

    public event Action SwitchSpell;
    public void OnSwitchSpell (InputAction.CallbackContext context) {
        if (SwitchSpell != null && context.performed) SwitchSpell();
    }

    public event Action SwitchItem;
    public void OnSwitchItem (InputAction.CallbackContext context) {
        if (SwitchItem != null && context.performed) SwitchItem();
    }

    public event Action PanelLeft;
    public void OnPageLeft (InputAction.CallbackContext context) {
        // Paging and panel switching are ignored while the game is running, so they only work in
        // menu or paused states.
        if (DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING) return;
        if (PageLeft != null && context.performed) PageLeft();
    }
    public event Action PanelRight;
    public void OnPageRight (InputAction.CallbackContext context) {
        if (DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING) return;
        if (PageRight != null && context.performed) PageRight();
    }
    public void OnPanelLeft (InputAction.CallbackContext context) {
        if (DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING) return;
        if (PanelLeft != null && context.performed) PanelLeft();
    }
    public void OnPanelRight (InputAction.CallbackContext context) {
        if (DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING) return;
        if (PanelRight != null && context.performed) PanelRight();
    }
    public event Action PageLeft;
    public event Action PageRight;

    public event Action Confirm;
    public void OnConfirm (InputAction.CallbackContext context) {
        if (CheckInputActive() == false) return;
        if (Confirm != null && context.performed) Confirm();
    }

    public event Action ScrollUp;
    public event Action ScrollDown;
    public void OnScroll (InputAction.CallbackContext context) {
        // Only values beyond ±10 count as a scroll step; for example, 120 raises ScrollUp, -120
        // raises ScrollDown, and 5 is ignored.
        if (context.performed == false) return;
        float rot = context.ReadValue<float>();

        if (rot > 10) {
            if (ScrollUp != null) ScrollUp();
        }
        else if (rot < -10) {
            if (ScrollDown != null) ScrollDown();
        }
    }

    public void OnKeyPressed (InputAction.CallbackContext context) {
        if (Keyboard.current == null) return;
        // The sequence checks below read keyboard state directly, so each performed key callback
        // advances or resets both counters.
        if (context.performed == false) return;

        // cheat code
        if (cheatCodeCounter == 0 && Keyboard.current.lKey.wasPressedThisFrame) cheatCodeCounter++;
        else if (cheatCodeCounter == 1 && Keyboard.current.hKey.wasPressedThisFrame) cheatCodeCounter++;
        else if (cheatCodeCounter == 2 && Keyboard.current.pKey.wasPressedThisFrame) cheatCodeCounter++;
        else if (cheatCodeCounter == 3 && Keyboard.current.digit4Key.wasPressedThisFrame) cheatCodeCounter++;
        else if (cheatCodeCounter == 4 && Keyboard.current.digit2Key.wasPressedThisFrame) DelusionManager.Instance.ToggleCheatMode();
        else cheatCodeCounter = 0;

        // hack to disable demo timer
        if (demoDisableCounter == 0 && Keyboard.current.digit4Key.wasPressedThisFrame) demoDisableCounter++;
        else if (demoDisableCounter == 1 && Keyboard.current.digit2Key.wasPressedThisFrame)demoDisableCounter++;
        else if (demoDisableCounter == 2 && Keyboard.current.digit0Key.wasPressedThisFrame) DelusionManager.Instance.DisableDemoTimer();
        else demoDisableCounter = 0;
    }




    //--GAMEPAD STUFF--\\

    void CheckGamepadInput () {
        // Gamepad polling only happens while a menu or game panel is open; in normal gameplay the
        // method returns at once.
        if (DelusionGUI.Instance.menuState == DelusionGUI.MenuState.inactive && DelusionGUI.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) return;
        if (CheckGamepadActive() == false) return;

        Gamepad gamepad = Gamepad.current;

        Vector2 stickPos = gamepad.leftStick.ReadValue();
        Vector2 dpadPos = gamepad.dpad.ReadValue();

        // Any stick axis beyond the dead zone or any non-zero d-pad value counts, and the event
        // repeats every frame while it is held.
        if (stickPos.x > stickDeadZoneForUI ||
            stickPos.x < -stickDeadZoneForUI ||
            stickPos.y > stickDeadZoneForUI ||
            stickPos.y < -stickDeadZoneForUI ||
            dpadPos.x != 0 ||
            dpadPos.y != 0)
        {
            GamePadStickUsed();
        }
    }

    public bool CheckGamepadActive () {
        if (Gamepad.current == null) return false;
        return true;
    }

    public event Action GamepadDirectionsMoved;
    void GamePadStickUsed () {
        if (GamepadDirectionsMoved != null) GamepadDirectionsMoved();
    }

    public event Action DirectionMovedUp;
    public event Action DirectionMovedDown;

    void DirectionMovedForUI () {
        // Same open-GUI gate as CheckGamepadInput.
        if (DelusionGUI.Instance.menuState == DelusionGUI.MenuState.inactive && DelusionGUI.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) return;
        if (Gamepad.current == null) return;

        Gamepad gamepad = Gamepad.current;

        Vector2 stickPos = gamepad.leftStick.ReadValue();
        Vector2 dpadPos = gamepad.dpad.ReadValue();

        // Up wins when both checks could pass. The event repeats every frame while the direction
        // is held, so subscribers must handle any rate limiting themselves.
        if (stickPos.y > stickDeadZoneForUI || dpadPos.y > stickDeadZoneForUI) {
            if (DirectionMovedUp != null) DirectionMovedUp();
        }
        else if (stickPos.y < -stickDeadZoneForUI || dpadPos.y < -stickDeadZoneForUI) {
            if (DirectionMovedDown != null) DirectionMovedDown();
        }
    }





    //--CONTROL REBINDING STUFF--\\

    [Serializable]
    private struct BindingSerializable
    {
        public string id;
        public string path;

        public BindingSerializable(string bindingId, string bindingPath)
        {
            this.id = bindingId;
            this.path = bindingPath;
        }
    }

    /// <summary>
    /// JsonUtility cannot serialize a bare top-level list, so the list is wrapped in an object.
    /// </summary>
    [Serializable]
    private class BindingWrapperClass
    {
        public List<BindingSerializable> bindingList = new List<BindingSerializable>();
    }

    public void StoreControlOverrides()
    {
        BindingWrapperClass wrapper = new BindingWrapperClass();

        foreach (var map in controls.actionMaps)
        {
            foreach (var binding in map.bindings)
            {
                // Only bindings that carry an override are saved; default bindings are left out,
                // so the JSON holds only the differences.
                if (!string.IsNullOrEmpty(binding.overridePath))
                {
                    wrapper.bindingList.Add(new BindingSerializable(binding.id.ToString(), binding.overridePath));
                }
            }
        }

        string json = JsonUtility.ToJson(wrapper);
        // Replaces any earlier save under the same key, so overrides missing from the current
        // asset are dropped from storage.
        PlayerPrefs.SetString("ControlOverrides", json);
        PlayerPrefs.Save();
    }

    public void LoadControlOverrides()
    {
        if (!PlayerPrefs.HasKey("ControlOverrides")) return;

        string json = PlayerPrefs.GetString("ControlOverrides");
        BindingWrapperClass wrapper = JsonUtility.FromJson(json, typeof(BindingWrapperClass)) as BindingWrapperClass;

        Dictionary<Guid, string> overridesById = new Dictionary<Guid, string>();
        foreach (var entry in wrapper.bindingList)
        {
            // Dictionary.Add throws on a duplicate id, and the Guid constructor throws on a
            // malformed id string.
            overridesById.Add(new Guid(entry.id), entry.path);
        }

        foreach (var map in controls.actionMaps)
        {
            for (int i = 0; i < map.bindings.Count; i++)
            {
                // Overrides are matched by binding id, so a stored id that no longer exists in the
                // asset is skipped quietly.
                if (overridesById.TryGetValue(map.bindings[i].id, out var path))
                {
                    map.ApplyBindingOverride(i, new InputBinding { overridePath = path });
                }
            }
        }
    }

    /// <summary>
    /// Clears overrides in memory only; PlayerPrefs keeps the saved JSON, so the next
    /// LoadControlOverrides reapplies it unless StoreControlOverrides runs first.
    /// </summary>
    public void ResetAllOverrides()
    {
        foreach (var map in controls.actionMaps)
        {
            map.RemoveAllBindingOverrides();
        }
    }






}
