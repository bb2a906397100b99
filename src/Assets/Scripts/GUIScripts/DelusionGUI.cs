/*
 * Runs the game's interface state. It tracks two fields, menuState for the pause, title and
 * cinematic menus and gamePanelState for the character, dialogue, shop, craft and book panels.
 * Input callbacks and public entry points change these fields and show or hide the matching
 * canvases. Each change then passes through UpdateMainGameState, ChangeControlInput and
 * ClearSelectedObject, which set the manager's game state, the active action map and the cursor
 * from the new values. Listeners follow changes through OnGUIChange. OnGUIExit fires only when
 * DeactivateGUI closes a panel, and OnScreenFadeComplete fires when a screen fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;
using System.Collections;
using UnityEngine.InputSystem;
using System;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Reached from other scripts through MonoSingleton&lt;DelusionGUI&gt;.Instance. Several methods
/// below also call back into this instance the same way.
/// </summary>
public class DelusionGUI : MonoSingleton<DelusionGUI>
{
    /// <summary>
    /// Raised only by DeactivateGUI, and before the panels close, so handlers still see the old
    /// gamePanelState.
    /// </summary>
    public event Action OnGUIExit;
    public event Action OnScreenFadeComplete;
    /// <summary>
    /// Raised at once by GUIChangeEvent, or one or more frames later by DelayedGUIChange.
    /// </summary>
    public event Action OnGUIChange;
    /// <summary>
    /// Set directly by several methods. Any direct set must be followed by UpdateStates, or the
    /// game state and the cursor keep the old values.
    /// </summary>
    public MenuState menuState;
    public GamePanelState gamePanelState;

    [Header("GUI Canvases")]
    public GameObject menuCanvas;
    public GameObject gamePanelCanvas;
    public GameObject hudCanvas;
    public GameObject hudToggle;
    [Header("HUD objects")]
    public HUDFlashScript flashScript;
    public EnemyHealthBar enemyHealthBar;
    public GameObject scopeScreen;
    public FadeCanvas fadeCanvasScript;

    /// <summary>
    /// Created in Init, so OnEnable and OnDisable need Init to have run first, or they dereference
    /// a null asset.
    /// </summary>
    DelusionInputAsset controls;

    //===================================
    //========= PRIVATE SCRIPTS =========
    //===================================
    #region Private scripts
    //---------- ENABLE/DISABLE ----------
    void OnEnable() { controls.Enable(); }
    void OnDisable() { controls.Disable(); }
    //---------- Awake/Start -------------
    public override void Init()
    {
        base.Init();
        Debug.Log("Delusion Menu Init!");
        // The three handlers below run whenever the actions are performed. Menu and Inventory are
        // bound in the Player map and Cancel in the UI map.
        controls = new DelusionInputAsset();
        // Player Controls
        controls.Player.Menu.performed += ctx => MenuInput();
        controls.Player.Inventory.performed += ctx => InventoryInput();
        // UI Controls
        controls.UI.Cancel.performed += ctx => CancelInput();
        // The scope overlay starts hidden and is shown only through ToggleScopeScreen.
        scopeScreen.SetActive(false);
    }
    void Start()
    {
        // The game opens on the title menu, with no character panel open.
        ToggleMenuCanvas(MenuState.title);
        ToggleCharPanelCanvas(GamePanelState.inactive);
    }
    /// <summary>
    /// Restores the game state and the player state before notifying listeners, so handlers of
    /// OnScreenFadeComplete see the player as no longer fading.
    /// </summary>
    public void ScreenFadeCompleted()
    {
        FadeCanvasComplete();
        if (OnScreenFadeComplete != null)
        {
            OnScreenFadeComplete();
        }
    }
    /// <summary>
    /// Steps back one screen, with the most specific layer handled first: an open confirm dialog,
    /// then an open menu, then an inventory sub-selection, then the open panel. Unlike MenuInput,
    /// it does not check CheckInputActive.
    /// </summary>
    void CancelInput()
    {
        if (MonoSingleton<DelusionMenu>.Instance.confirmScreenActive)
        {
            MonoSingleton<DelusionMenu>.Instance.CancelConfirmScreen();
            return;
        }
        // Any non-inactive menu hands cancel to the menu script, so panels under a pause menu stay
        // open.
        if (menuState != MenuState.inactive)
        {
            MonoSingleton<DelusionMenu>.Instance.CancelMenuInput();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.EquipmentSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
            return;
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
            return;
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AlchemySelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
            return;
        }
        else switch (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode)
            {
                case DelusionInventory.SelectionMode.EquipmentSelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
                    return;
                case DelusionInventory.SelectionMode.UpgradeSelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
                    return;
                case DelusionInventory.SelectionMode.AlchemySelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
                    return;
                default:
                    // Character, rest, shop, craft and book panels close fully through
                    // DeactivateGUI, which also raises OnGUIExit. Quest notes and character
                    // creation go back through the book script instead. Speech, choice, roll and
                    // cinematic states ignore cancel.
                    switch (MonoSingleton<DelusionGUI>.Instance.gamePanelState)
                    {
                        case DelusionGUI.GamePanelState.activePanel:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            return;
                        case DelusionGUI.GamePanelState.activeRest:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            return;
                        case DelusionGUI.GamePanelState.activeShop:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            return;
                        case DelusionGUI.GamePanelState.activeCraft:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            return;
                        case DelusionGUI.GamePanelState.activeBook:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            return;
                        case DelusionGUI.GamePanelState.activeQuestNote:
                            MonoSingleton<DelusionBooks>.Instance.BookButtonExit();
                            return;
                        case DelusionGUI.GamePanelState.activeCharCreation:
                            MonoSingleton<DelusionBooks>.Instance.CharStoryBackBtn();
                            return;
                        default:
                            if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == GamePanelState.activePanel)
                            {
                                MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            }
                            return;
                    }
            }
    }
    /// <summary>
    /// Toggles the pause menu. When input is not active, nothing happens, and an open confirm
    /// dialog is closed instead. On the title screen the key is ignored. During a cinematic it asks
    /// to skip the cinematic.
    /// </summary>
    void MenuInput()
    {
        if (!MonoSingleton<DelusionInput>.Instance.CheckInputActive())
        {
            return;
        }
        if (MonoSingleton<DelusionMenu>.Instance.confirmScreenActive)
        {
            MonoSingleton<DelusionMenu>.Instance.CancelConfirmScreen();
            return;
        }
        switch (this.menuState)
        {
            case MenuState.title:
                break;
            case MenuState.pause:
                this.ToggleMenuCanvas(MenuState.inactive);
                break;
            case MenuState.cinematic:
                MonoSingleton<DelusionCinematics>.Instance.TrySkipCinematic();
                break;
            default:
                // With the character panel open, the menu key closes the panel rather than
                // pausing. Any other open panel, such as speech or shop, gets the pause menu
                // opened over it.
                if (this.gamePanelState == GamePanelState.activePanel)
                {
                    this.ToggleCharPanelCanvas(GamePanelState.inactive);
                    return;
                }
                this.ToggleMenuCanvas(MenuState.pause);
                break;
        }
    }
    /// <summary>
    /// Opens the character panel only when the player is idle, but the inventory sound plays either
    /// way.
    /// </summary>
    public void TriggerInventory()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
        {
            ToggleCharPanelCanvas(GamePanelState.activePanel);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
    }
    /// <summary>
    /// Only one case blocks the inventory: the player has no inventory journal and the world state
    /// is InqCell. Demo mode skips that check.
    /// </summary>
    bool InventoryIsActive()
    {
        if (MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            return true;
        }
        if (!MonoSingleton<DelusionStats>.Instance.characterStats.playerHasInvJournal && MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState == CharWorldState.InqCell)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Works only when no menu is showing. From inactive it opens the character panel if the player
    /// is idle. From the character panel it closes it. In any other panel state it just plays the
    /// inventory sound.
    /// </summary>
    void InventoryInput()
    {
        if (this.menuState != MenuState.inactive)
        {
            return;
        }
        if (!InventoryIsActive())
        {
            return;
        }
        switch (this.gamePanelState)
        {
            case GamePanelState.inactive:
                if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
                {
                    this.ToggleCharPanelCanvas(GamePanelState.activePanel);
                }
                break;
            case GamePanelState.activePanel:
                this.ToggleCharPanelCanvas(GamePanelState.inactive);
                break;
            default:
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
                break;
        }
    }
    #endregion
    //===================================
    //========= PUBLIC SCRIPTS ==========
    //===================================
    #region Public Scripts
    public void ToggleCinematics(bool isActive, MenuState nextMenuState)
    {
        if (menuState != MenuState.inactive)
        {
            ToggleMenuCanvas(MenuState.inactive);
            DeactivateGUI();
        }
        if (gamePanelState != GamePanelState.inactive)
        {
            ToggleCharPanelCanvas(GamePanelState.inactive);
        }
        // Starting a cinematic sets both states to cinematic without touching any canvas.
        // UpdateStates then maps menuState cinematic to the CINEMATIC game state and the UI action
        // map with a visible cursor.
        if (isActive == true)
        {
            gamePanelState = GamePanelState.cinematic;
            menuState = MenuState.cinematic;
        }
        else
        {
            // ToggleMenuCanvas already raises OnGUIChange. The coroutine raises it once more a
            // frame later, after the ended cinematic has finished its frame.
            ToggleMenuCanvas(nextMenuState);
            StartCoroutine(DelayedGUIChange(0));
        }
        this.UpdateStates();
    }
    /// <summary>
    /// There is no case for MenuState.cinematic, so passing it leaves menuState and the canvases
    /// unchanged. The state refresh and OnGUIChange still run.
    /// </summary>
    public void ToggleMenuCanvas(MenuState newMenuState)
    {
        switch (newMenuState)
        {
            case MenuState.inactive:
                menuState = MenuState.inactive;
                menuCanvas.SetActive(false);
                hudCanvas.SetActive(true);
                break;
            case MenuState.pause:
                menuState = MenuState.pause;
                menuCanvas.SetActive(true);
                MonoSingleton<DelusionMenu>.Instance.ActivateMenu();
                // Keep HUD visible if using scope
                if (MonoSingleton<DelusionPlayerActions>.Instance.equipmentItemUsed != DelusionPlayerActions.EquipmentItemUsed.scope)
                {
                    hudCanvas.SetActive(false);
                }
                break;
            case MenuState.title:
                menuState = MenuState.title;
                menuCanvas.SetActive(true);
                MonoSingleton<DelusionMenu>.Instance.ActivateMenu();
                hudCanvas.SetActive(false);
                break;
        }
        UpdateMainGameState();
        ChangeControlInput();
        ClearSelectedObject();
        GUIChangeEvent();
    }
    /// <summary>
    /// hudToggle is shown only for inactive, roll and rest, and hidden for every other handled
    /// state. activeShop, activeCraft and cinematic have no case here, so they must be entered
    /// through their own methods.
    /// </summary>
    public void ToggleCharPanelCanvas(GamePanelState newGamePanelState)
    {
        switch (newGamePanelState)
        {
            case GamePanelState.inactive:
                gamePanelState = GamePanelState.inactive;
                gamePanelCanvas.SetActive(false);
                MonoSingleton<DelusionCharPanels>.Instance.DisableAllPanels();
                hudToggle.SetActive(true);
                // Stops any pending Invoke calls on the panels component, so a delayed panel
                // action cannot fire after the panels are closed.
                MonoSingleton<DelusionCharPanels>.Instance.CancelInvoke();
                break;
            case GamePanelState.activePanel:
                gamePanelState = GamePanelState.activePanel;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateCharPanels();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeSpeech:
                gamePanelState = GamePanelState.activeSpeech;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivatePanel(DelusionCharPanels.ActiveCharacterPanel.speech);
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeChoice:
                gamePanelState = GamePanelState.activeChoice;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivatePanel(DelusionCharPanels.ActiveCharacterPanel.choice);
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeRoll:
                gamePanelState = GamePanelState.activeRoll;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateRoll();
                hudToggle.SetActive(true);
                break;
            case GamePanelState.activeRest:
                gamePanelState = GamePanelState.activeRest;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateRest();
                hudToggle.SetActive(true);
                break;
            case GamePanelState.activeBook:
                gamePanelState = GamePanelState.activeBook;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateBook();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeQuestNote:
                gamePanelState = GamePanelState.activeQuestNote;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateQuestNote();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeCharCreation:
                gamePanelState = GamePanelState.activeCharCreation;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateCharCreation();
                hudToggle.SetActive(false);
                break;
        }
        this.UpdateStates();
        GUIChangeEvent();
    }
    public void GUIChangeEvent()
    {
        Debug.Log("[GUI CHANGE EVENT]");
        if (OnGUIChange != null)
        {
            OnGUIChange();
        }
    }
    /// <summary>
    /// Waits five frames before notifying, for listeners that need the new layout to settle first.
    /// </summary>
    public void DelayedGUIChangeEvent()
    {
        StartCoroutine(DelayedGUIChange(5));
    }
    /// <summary>
    /// Mathf.Max makes the wait at least one frame. A delay of 0, as ToggleCinematics uses, still
    /// yields once before raising OnGUIChange. Unlike GUIChangeEvent, it writes no log line.
    /// </summary>
    IEnumerator DelayedGUIChange(int delayFrames)
    {
        for (int i = 0; i < Mathf.Max(delayFrames, 1); i++)
            yield return null;
        if (OnGUIChange != null)
        {
            OnGUIChange();
        }
    }
    /// <summary>
    /// Ends a panel session: listeners are told first, any forced camera look is cancelled, and
    /// then the panels close. The close also raises OnGUIChange.
    /// </summary>
    public void DeactivateGUI()
    {
        if (OnGUIExit != null)
        {
            OnGUIExit();
        }
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        ToggleCharPanelCanvas(GamePanelState.inactive);
    }
    public void ActivateDialogueSpeech()
    {
        ToggleCharPanelCanvas(GamePanelState.activeSpeech);
    }
    public void ActivateDialogueChoice()
    {
        ToggleCharPanelCanvas(GamePanelState.activeChoice);
    }
    /// <summary>
    /// Opens the item view under the activePanel state, but leaves hudToggle as it was and does not
    /// raise OnGUIChange.
    /// </summary>
    public void ActivateItem()
    {
        gamePanelState = GamePanelState.activePanel;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateItem();
        UpdateStates();
    }
    /// <summary>
    /// Sets the state and the canvas directly, because ToggleCharPanelCanvas has no shop case. No
    /// OnGUIChange is raised here.
    /// </summary>
    public void ActivateShopCanvas(List<ItemInstance> buyList, SellCategory[] sellCats)
    {
        gamePanelState = GamePanelState.activeShop;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateShop(buyList, sellCats);
        hudToggle.SetActive(false);
        this.UpdateStates();
    }
    internal void ActivateCraftingCanvas()
    {
        gamePanelState = GamePanelState.activeCraft;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipCraft(true);
        hudToggle.SetActive(false);
        this.UpdateStates();
    }
    /// <summary>
    /// Alchemy reuses the activeCraft state, so cancel, game state mapping (SPEECH) and control
    /// input treat it the same as crafting.
    /// </summary>
    internal void ActivateAlchemyCanvas()
    {
        gamePanelState = GamePanelState.activeCraft;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateAlchemy(true);
        hudToggle.SetActive(false);
        this.UpdateStates();
    }
    internal void ActivateBook()
    {
        ToggleCharPanelCanvas(GamePanelState.activeBook);
    }
    internal void ActivateCharCreation()
    {
        ToggleCharPanelCanvas(GamePanelState.activeCharCreation);
    }
    internal void ActivateQuestNote()
    {
        ToggleCharPanelCanvas(GamePanelState.activeQuestNote);
    }
    /// <summary>
    /// The three steps read menuState and gamePanelState, so callers set those fields before
    /// calling this.
    /// </summary>
    void UpdateStates()
    {
        UpdateMainGameState();
        ChangeControlInput();
        ClearSelectedObject();
    }
    public void AcceptItem()
    {
        ToggleCharPanelCanvas(GamePanelState.inactive);
    }
    /// <summary>
    /// Same step-back rule as the inventory part of CancelInput. When no sub-selection is active it
    /// closes the panels directly, without OnGUIExit or cancelling the forced look.
    /// </summary>
    public void CloseCharacterPanels()
    {
        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.EquipmentSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AlchemySelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
        }
        else
        {
            ToggleCharPanelCanvas(GamePanelState.inactive);
        }
    }
    /// <summary>
    /// Clears the EventSystem selection, so the newly shown screen does not keep a button
    /// highlighted from the previous one.
    /// </summary>
    public void ClearSelectedObject()
    {
        EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// A menu takes priority over panels: with menuState cinematic, the UI map is used even though
    /// gamePanelState is also set.
    /// </summary>
    public void ChangeControlInput()
    {
        // If PAUSE MENU, activate UI Input, activate mouse
        if (menuState != MenuState.inactive)
        {
            MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
            MouseActivate();
        }
        // If CHAR PANELS OPEN 
        else if (gamePanelState != GamePanelState.inactive)
        {
            // Speech uses the UI map but keeps the cursor locked and hidden, so dialogue is
            // advanced by input actions rather than the mouse.
            if (gamePanelState == GamePanelState.activeSpeech)
            {
                MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
                MouseDeactivate();
                return;
            }
            MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
            MouseActivate();
        }
        // Default, activate PLAYER input, deactivate mouse
        else
        {
            // Uses Unity's object truth test, so the Player map switch is skipped when the input
            // singleton is missing or destroyed. The cursor is still locked.
            if (MonoSingleton<DelusionInput>.Instance)
            {
                MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.Player);
            }
            MouseDeactivate();
        }
    }
    void MouseDeactivate()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
    void MouseActivate()
    {
        // Confined keeps a visible cursor inside the game window while menus and panels are open.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;
    }
    /// <summary>
    /// The menu state takes priority. Only with menuState inactive does gamePanelState decide.
    /// Speech, choice, shop and craft all map to SPEECH, and book, quest note and character
    /// creation all map to BOOK.
    /// </summary>
    public void UpdateMainGameState()
    {
        switch (menuState)
        {
            case MenuState.pause:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PAUSED);
                break;
            case MenuState.title:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PREGAME);
                break;
            case MenuState.cinematic:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.CINEMATIC);
                break;
            default:
                switch (gamePanelState)
                {
                    // Covers gamePanelState cinematic, which leaves the manager's game state
                    // unchanged.
                    default:
                        break;
                    case GamePanelState.inactive:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
                        break;
                    case GamePanelState.activeSpeech:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activeChoice:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activePanel:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.CHARPANELS);
                        break;
                    case GamePanelState.activeRoll:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.ROLL);
                        break;
                    case GamePanelState.activeRest:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.REST);
                        break;
                    case GamePanelState.activeShop:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activeBook:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeQuestNote:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeCharCreation:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeCraft:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                }
                break;
        }
    }
    #endregion
    //===================================
    //======== HUD/Sniper Scope =========
    //===================================
    #region HUD/Sniper Scopt Functions
    public void ToggleScopeScreen(bool isActive)
    {
        scopeScreen.SetActive(isActive);
    }
    public void FlashRedScreen ()
    {
        flashScript.EnableRedFlash();
    }
    public void FlashWhiteScreen()
    {
        flashScript.EnableWhiteFlash();
    }
    /// <summary>
    /// Activates the bar object before filling it, whereas the buff damage variant below updates it
    /// without activating it.
    /// </summary>
    public void DisplayEnemyHealth(EnemyStats enemyStats)
    {
        enemyHealthBar.gameObject.SetActive(true);
        enemyHealthBar.DisplayEnemyHealthBar(enemyStats);
    }
    public void DisplayEnemyHealth_BuffDamage(EnemyStats enemyStats)
    {
        enemyHealthBar.DisplayEnemyHealthBar_BuffDamage(enemyStats);
    }
    #endregion
    //=================================
    //======== FadeScreens ========
    //=================================
    #region FadeScreen Commands
    public void GeneralScreenFade(float timer)
    {
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.ScreenFade;
        FadeCanvas(timer);
    }
    void FadeCanvas(float timer)
    {
        fadeCanvasScript.gameObject.SetActive(true);
        fadeCanvasScript.StartScreenFade(timer);
    }
    void FadeCanvasComplete()
    {
        // Resets each state only if it still holds the fade's value, so a state set by something
        // else during the fade is not overwritten.
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.PLAYER_DISABLED)
        {
            MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        }
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.ScreenFade)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
        }
    }
    #endregion
    #region Enums
    /// <summary>
    /// The order of values matters only to the switches above. cinematic is set only by
    /// ToggleCinematics.
    /// </summary>
    public enum GamePanelState
    {
        inactive,
        activePanel,
        activeSpeech,
        activeChoice,
        activeRoll,
        activeRest,
        activeShop,
        activeCraft,
        activeBook,
        activeQuestNote,
        activeCharCreation,
        cinematic,
    }
    /// <summary>
    /// inactive means no menu canvas is showing. Input, game state and cursor then follow
    /// gamePanelState.
    /// </summary>
    public enum MenuState
    {
        inactive,
        pause,
        title,
        cinematic,
    }
    #endregion
}
