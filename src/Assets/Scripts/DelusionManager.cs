/*
 * Acts as the game's central singleton coordinator. It keeps the current game state, maps each
 * state to a Time.timeScale, and broadcasts every change with both the new and the previous state.
 * Starting a game is split in two: StartGame runs before the scene loads and StartGame_AfterLoad
 * runs after, and a pair of flags blocks saving until one second after the load work. Player,
 * camera and controller references are found by scene object name and cached lazily by GetPlayer,
 * then reused by teleporting, forced look and field-of-view zoom. Debug cheats are toggled from
 * input events wired in Init, and GameReset clears subsystems and cheats before raising
 * OnGameReset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Events;
using UnityEngine.SceneManagement;

public class DelusionManager : MonoSingleton<DelusionManager>
{

    public enum GameState
    {
        PREGAME,
        SCENE_SWITCH,
        RUNNING,
        CHARPANELS,
        SPEECH,
        PAUSED,
        ROLL,
        REST,
        BOOK,
        PLAYER_DISABLED,
        FORCED_LOOK,
        CINEMATIC,
    }

    /// <summary>
    /// Changed only through UpdateState, so every change also sets the time scale and raises
    /// OnGameStateChanged.
    /// </summary>
    private GameState currentGameState;
    public GameState CurrentGameState { get => currentGameState; private set => currentGameState = value; }
    /// <summary>
    /// Invoked with the new state first and the previous state second; it fires even when the new
    /// state equals the old one.
    /// </summary>
    public EventGameState OnGameStateChanged = new EventGameState();

    public System.Action OnWorldStateChange;
    public System.Action OnNewGame;
    public System.Action OnGameReset;
    public System.Action OnDemoTimerDisabled;

    /// <summary>
    /// Time scale shared by REST, CHARPANELS, SPEECH and BOOK; at 0.2 the world runs at a fifth of
    /// normal speed while these panels are open.
    /// </summary>
    private float gameSpeedCharPanels = 0.2f;
    [Header("Game Speed")]
    private float gameSpeedWhenPaused = 0f;

    [Header("InputEnabled")]
    private bool gameInputEnabled = false;

    [Header("Player")]
    public bool playerInCombat = false;

    private GameObject player;
    private GameObject playerCameraObj;
    private Camera playerCamera;

    private CharacterController cc;
    private PlayerMove playerMove;
    private PlayerLook playerLook;

    /// <summary>
    /// Must be assigned, because ResetCheatModes, ScreenshotDebugMode and DemoComplete write its
    /// alpha directly.
    /// </summary>
    public CanvasGroup screenshotCanvas;

    [Header("Debug Cheats.")]
    public bool debugCheatMode = false;
    [HideInInspector] public bool noGravityCheat = false;
    [HideInInspector] public bool godMode = false;
    [HideInInspector] public bool consoleMode = false;
    private bool screenshotMode = false;

    /// <summary>
    /// When set, StartGame also loads the additive debug scene on top of the requested scene.
    /// </summary>
    [Header("Disable Default Spawn.")]
    public bool debugMode = false;

    [Header("Demo Mode.")]
    public bool demoMode = false;
    /// <summary>
    /// Set by StartGame and cleared by StartGame_AfterLoad, so the after-load work runs once per
    /// StartGame even if it is called again.
    /// </summary>
    private bool waitingForGameToStart = false;
    /// <summary>
    /// True from StartGame until one second of scaled time after StartGame_AfterLoad; exposed
    /// through ReturnSavingDisabled.
    /// </summary>
    private bool savingDisabled = false;

    /// <summary>
    /// Subscribes six debug input handlers and the FOV refresh. OnDestroy removes the same
    /// handlers, so the two lists must stay in step or a destroyed manager would remain subscribed.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Debug.Log("DeluionManager Init!");

        MonoSingleton<DelusionInput>.Instance.Debug5 += DebugConsole;
        MonoSingleton<DelusionInput>.Instance.Debug6 += ScreenshotDebugMode;
        MonoSingleton<DelusionInput>.Instance.Debug7 += DebugGlimmer;
        MonoSingleton<DelusionInput>.Instance.Debug8 += DebugNoGravity;
        MonoSingleton<DelusionInput>.Instance.Debug9 += GodMode;
        MonoSingleton<DelusionInput>.Instance.DebugSave += DebugSave;

        MonoSingleton<DelusionSettings>.Instance.OnSettingsChanged += ChangeCameraFOV;

    }

    public override void OnDestroy()
    {

        // Skips unsubscribing when the input singleton is already gone during teardown.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Debug5 -= DebugConsole;
            MonoSingleton<DelusionInput>.Instance.Debug6 -= ScreenshotDebugMode;
            MonoSingleton<DelusionInput>.Instance.Debug7 -= DebugGlimmer;
            MonoSingleton<DelusionInput>.Instance.Debug8 -= DebugNoGravity;
            MonoSingleton<DelusionInput>.Instance.Debug9 -= GodMode;
            MonoSingleton<DelusionInput>.Instance.DebugSave -= DebugSave;
        }

        if (MonoSingleton<DelusionSettings>.Instance != null)
        {
            MonoSingleton<DelusionSettings>.Instance.OnSettingsChanged -= ChangeCameraFOV;
        }

    }

    public void ReturnToTitle()
    {
        // The scene fade starts first, and GameReset then runs in the same frame, so subsystems
        // are cleared while the fade is under way.
        MonoSingleton<DelusionSceneControl>.Instance.FadeAndLoadScene(MonoSingleton<DelusionSceneControl>.Instance.menuScene);
        GameReset();
    }

    public void GameReset()
    {
        // Stops pending coroutines such as EnableSaving, DelayedRespawn and ZoomOverTime, so none
        // of them act on the game after it is reset.
        StopAllCoroutines();
        MonoSingleton<DelusionSave>.Instance.ResetGameSave();
        MonoSingleton<DelusionSave>.Instance.Facts.ResetFacts();
        MonoSingleton<DelusionRegions>.Instance.ResetRegions();

        MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.Clear();
        MonoSingleton<DelusionTasks>.Instance.playerTasks.taskDataList.Clear();

        MonoSingleton<DelusionStats>.Instance.ResetAllStats();
        MonoSingleton<DelusionBooks>.Instance.ResetMap();
        MonoSingleton<DelusionSettings>.Instance.DrunkFilters(0);
        MonoSingleton<DelusionMusic>.Instance.ResetMusic();

        // Demo runs delete their saves so that demo progress does not carry into the next run.
        if(demoMode == true)
        {
            MonoSingleton<DelusionSave>.Instance.DeleteAllDemoSaves();
        }

        // Runs before OnGameReset so listeners already see the cheats off; this also sets the
        // screenshot canvas alpha back to 1.
        ResetCheatModes();

        if (OnGameReset != null)
        {
            OnGameReset();
        }
    }

    public void DisableDemoTimer()
    {
        if (OnDemoTimerDisabled != null)
        {
            OnDemoTimerDisabled();
        }
    }

    #region CHEAT CODES

    public void ToggleCheatMode()
    {
        Debug.Log("Toggling chear mode.");
        // Turning cheat mode off goes through ResetCheatModes, which also clears god mode, no
        // gravity and screenshot mode; turning it on only sets the flag.
        if(debugCheatMode == true)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_OFF", false);
            ResetCheatModes();
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "CHEAT_MODE", false);
            debugCheatMode = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Touches only these four flags and the screenshot canvas, so consoleMode and the console
    /// canvas keep their current values.
    /// </summary>
    public void ResetCheatModes()
    {
        debugCheatMode = false;
        noGravityCheat = false;
        godMode = false;
        screenshotMode = false;
        screenshotCanvas.alpha = 1;
    }

    /// <summary>
    /// Each call flips godMode and shows the matching note; unlike the other toggles here, it plays
    /// no sound.
    /// </summary>
    public void GodMode()
    {
        if(godMode == true)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_GOD_OFF", false);
            godMode = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemArmour", "CHEAT_GOD", false);
            godMode = true;
        }
    }

    public void DebugTestKeysSFX()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.coinJingle);
    }

    public void DebugRefreshStats()
    {
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
        DebugTestKeysSFX();
    }

    public void DebugNoGravity()
    {
        Debug.Log("Toggling gravity cheat.");
        if (noGravityCheat == true)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_GRAVITY_OFF", false);
            noGravityCheat = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemGuile", "CHEAT_GRAVITY", false);
            noGravityCheat = true;
        }
        DebugTestKeysSFX();
    }

    public void DebugConsole()
    {
        Debug.Log("Toggling console mode.");

        // The console canvas visibility and consoleMode flip together, and the console line is
        // written afterward so it reports the new state.
        if(consoleMode == true)
        {
            MonoSingleton<DelusionNote>.Instance.consoleCanvasGroup.alpha = 0;
            consoleMode = false;
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Console mode disabled.");
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.consoleCanvasGroup.alpha = 1;
            consoleMode = true;
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Console mode enabled.");

        }
        DebugTestKeysSFX();
    }

    public void ScreenshotDebugMode()
    {
        Debug.Log("Toggling screenshot mode.");
        // Hiding works by alpha alone, so the canvas stays active, and ResetCheatModes restores it
        // to 1 on reset.
        if(screenshotMode == true)
        {
            screenshotCanvas.alpha = 1;
            screenshotMode = false; 
        }
        else
        {
            screenshotCanvas.alpha = 0;
            screenshotMode = true;            
        }
        DebugTestKeysSFX();
    }

    public void DebugGlimmer()
    {
        Debug.Log("Increasing Glimmers through cheat.");
        // Adds five glimmers on each key press.
        MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(5, false, false);
        DebugTestKeysSFX();
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Glimmer cheat.");
    }

    public void DebugCharCreate()
    {

    }

    public void DebugSave()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemTick", "CHEAT_SAVE", false);
        MonoSingleton<DelusionSave>.Instance.DebugTestSave();
        DebugTestKeysSFX();
    }

    public void CheckFactsInLog()
    {
        Debug.Log("Listing all facts in log.");
        MonoSingleton<DelusionSave>.Instance.Facts.CheckAllFactsInDebugLog();
        DebugTestKeysSFX();
    }

    public void SetBasicFact()
    {
        Debug.Log("Setting basic fact: (DebugBool, true)");
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("DebugBool", true);
        DebugTestKeysSFX();
    }

    #endregion

    /// <summary>
    /// Settings are loaded and the menu is closed before the fade begins. The scene load finishes
    /// later, which is why the game-start work waits for StartGame_AfterLoad.
    /// </summary>
    public void StartGame(string sceneName)
    {
        MonoSingleton<DelusionSettings>.Instance.LoadSettings();
        MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.inactive);
        MonoSingleton<DelusionSceneControl>.Instance.FadeAndLoadScene(sceneName);
        
        if(debugMode==true)
        {
            MonoSingleton<DelusionSceneControl>.Instance.LoadAdditiveScene(MonoSingleton<DelusionSceneControl>.Instance.additiveDebugScene);
        }

        MonoSingleton<DelusionGUI>.Instance.ToggleScopeScreen(false);
        // Both flags are raised only after the load calls are issued; StartGame_AfterLoad checks
        // waitingForGameToStart and clears it.
        waitingForGameToStart = true;
        savingDisabled = true;        
    }

    public void StartGame_AfterLoad()
    {
        // Returns early unless StartGame ran first, so scene loads not started through StartGame
        // skip the task setup.
        if (waitingForGameToStart==false)
        {
            return;
        }

        Debug.LogWarning("START GAME FUNCTIONS!");
        waitingForGameToStart = false;

        MonoSingleton<DelusionTasks>.Instance.AddTaskCompleteFacts();
        MonoSingleton<DelusionTasks>.Instance.RefreshTasksFromData();

        // Saving stays disabled for one more second. EnableSaving uses scaled time, so at a time
        // scale of 0.2 the wait lasts five real seconds, and at 0 it waits until time resumes.
        StartCoroutine(EnableSaving());
    }

    IEnumerator EnableSaving()
    {
        yield return new WaitForSeconds(1);
        savingDisabled = false;
    }

    public bool ReturnSavingDisabled()
    {
        return savingDisabled;
    }

    public void NewGameStarted()
    {
        if(OnNewGame!=null)
        {
            OnNewGame();
        }
    }

    #region PLAYER_METHODS

    /// <summary>
    /// Requires GetPlayer to have found the player object, because cc, playerMove and playerLook
    /// are only filled there.
    /// </summary>
    public void RepositionPlayer(Transform newPos)
    {
        if (player == null)
        {
            player = GetPlayer(false);
        }

        if (playerCamera == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        MonoSingleton<DelusionRegions>.Instance.OnTeleport();

        // Detaches the player from any parent and halts movement and look. It then disables the
        // CharacterController, which would otherwise keep driving the transform while the new
        // position is set.
        player.transform.parent = null;
        playerMove.NullifyPlayerMovement();
        playerLook.ResetLook();
        cc.enabled = false;

        StartCoroutine(DelayedRespawn(newPos));
    }

    /// <summary>
    /// Waits one frame before moving the player, then copies the target's position and rotation and
    /// re-enables the controller.
    /// </summary>
    IEnumerator DelayedRespawn(Transform newPos)
    {
        yield return 0;
        player.transform.position = newPos.position;
        player.transform.rotation = newPos.rotation;

        Debug.Log("[MOVE ENABLED] after respawn.");
        cc.enabled = true;
    }

    public void ChangeWorldState(CharWorldState newState)
    {
        // Logs the state before and after the change. OnWorldStateChange listeners run last, so
        // they read the new value through GetWorldState.
        Debug.Log("CHANGING WORLD STATE FROM: " + MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState);

        MonoSingleton<DelusionStats>.Instance.ChangeCharWorldState(newState);
        Debug.Log("Char World State is now: " + MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState);

        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Char World State: " + MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState);

        if (OnWorldStateChange != null)
        {
            OnWorldStateChange();
        }
    }

    public CharWorldState GetWorldState()
    {
        return MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState;
    }

    /// <summary>
    /// Refreshes playerCamera whenever PlayerCamera exists. The other cached references are filled
    /// only while they are null, and a destroyed Unity object also counts as null here. The return
    /// value is a fresh lookup, which is null when the object is missing.
    /// </summary>
    public GameObject GetPlayer(bool getCamera = false)
    {
        if (GameObject.Find("PlayerCamera") != null)
        {
            playerCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
        }

        if (GameObject.Find("DreadPlayer") != null)
        {
            if (playerCameraObj == null)
            {
                playerCameraObj = GameObject.Find("PlayerCamera");
            }

            if (player == null)
            {
                player = GameObject.Find("DreadPlayer");
            }

            if (cc == null)
            {
                cc = player.GetComponent<CharacterController>();
            }

            if (playerMove == null)
            {
                playerMove = player.GetComponent<PlayerMove>();
            }

            if (playerLook == null)
            {
                playerLook = playerCameraObj.GetComponent<PlayerLook>();
            }

        }

        if (getCamera == false)
        {
            return GameObject.Find("DreadPlayer");
        }
        else
        {
            return GameObject.Find("PlayerCamera");
        }

    }

    public void RefreshPlayer()
    {
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
        MonoSingleton<DelusionInventory>.Instance.RefreshInventory();
        Debug.LogWarning("Player Data Refreshed");

    }

    /// <summary>
    /// The camera always enters forced look, but the game state moves to FORCED_LOOK only from
    /// RUNNING; in any other state it is left alone.
    /// </summary>
    public void PlayerForcedLook(Transform lookAt)
    {
        playerCameraObj = GetPlayer(true);

        if (playerCameraObj == null)
        {
            return;
        }
        else
        {
            playerCameraObj.GetComponent<PlayerLook>().EnterForcedLook(lookAt);
            if (currentGameState == GameState.RUNNING)
            {
                UpdateState(GameState.FORCED_LOOK);
            }
        }
    }

    /// <summary>
    /// Exits through the cached playerLook, which GetPlayer fills. RUNNING is restored only while
    /// the state is still FORCED_LOOK, mirroring PlayerForcedLook.
    /// </summary>
    public void CancelPlayerForcedLook()
    {
        if (playerCameraObj == null)
        {
            if (GetPlayer(true) == null)
            {
                return;
            }
            else
            {
                playerCameraObj = GetPlayer(true);
            }
        }

        if(playerLook!=null)
        {
            playerLook.ExitForcedLook();
            if (currentGameState == GameState.FORCED_LOOK)
            {
                UpdateState(GameState.RUNNING);
            }
        }

    }

    public void ChangeCameraFOV()
    {

        if (playerCameraObj == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        // While the scope is in use the zoomed FOV is kept, so a settings change does not snap the
        // view back to the default.
        if (MonoSingleton<DelusionPlayerActions>.Instance.equipmentItemUsed == DelusionPlayerActions.EquipmentItemUsed.scope)
        {
            return;
        }

        SetPlayerFOV(MonoSingleton<DelusionSettings>.Instance.settings.defaultFieldOfView);
    }

    /// <summary>
    /// The target FOV divides the camera's current FOV, not the default, so zooms compound: at 60 a
    /// multiplier of 2 gives 30, and a second call gives 15. Multipliers are clamped to 1..6, so a
    /// multiplier of 10 acts as 6 and turns 60 into 10.
    /// </summary>
    public void PlayerCameraZoom(float multiplier, bool returnToDefault, bool overTime = false)
    {
        if (playerCameraObj == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        if (returnToDefault == true)
        {
            ReturnFOVToDefault();
            return;
        }

        multiplier = Mathf.Clamp(multiplier, 1, 6);
        // The fog distance is captured only while not zoomed, so repeated zooms keep the original
        // value for ReturnFOVToDefault to restore.
        if (!fogZoomed) defaultFogDistance = RenderSettings.fogEndDistance;

        float normalizedFOVMax = playerCamera.fieldOfView / multiplier;
        if (overTime == true)
        {
            Debug.Log("zoom over time 1");
            // Any running zoom is stopped first so that two coroutines never lerp the same camera.
            if (zoomOverTime != null) StopCoroutine(zoomOverTime);
            zoomOverTime = ZoomOverTime(normalizedFOVMax);
            StartCoroutine(zoomOverTime);
        }
        else
        {
            // Only this instant path sets fogZoomed and doubles the fog end distance, so 1000
            // becomes 2000.
            fogZoomed = true;
            RenderSettings.fogEndDistance = defaultFogDistance * 2;
            SetPlayerFOV(normalizedFOVMax);
        }

        MonoSingleton<DelusionSettings>.Instance.RefreshSettings();
    }

    public void ReturnFOVToDefault()
    {
        // Restores defaultFogDistance, which is 1000 if no zoom has ever captured the scene's
        // value.
        if (zoomOverTime != null) StopCoroutine(zoomOverTime);
        fogZoomed = false;
        RenderSettings.fogEndDistance = defaultFogDistance;
        SetPlayerFOV(MonoSingleton<DelusionSettings>.Instance.settings.defaultFieldOfView);
    }

    /// <summary>
    /// The lerp factor grows as elapsed time over 8 seconds, and Mathf.Lerp clamps it at 1. The FOV
    /// therefore eases toward the target each frame and reaches it exactly after eight seconds of
    /// scaled time at the latest. The first step uses 0 and changes nothing, while at 4 seconds
    /// each frame closes half the remaining gap. Only the player camera changes, not the scenery
    /// camera.
    /// </summary>
    IEnumerator ZoomOverTime(float fovMax)
    {
        Debug.Log("starting zoom over time.");

        if (playerCameraObj == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        float elapsedTime = 0;
        float waitTime = 8f;

        while (playerCamera.fieldOfView > fovMax)
        {
            yield return 0;
            if (playerCamera != null)
            {
                playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, fovMax, (elapsedTime / waitTime));
            }
            elapsedTime += Time.deltaTime;
        }

    }

    private float defaultFogDistance = 1000;
    private bool fogZoomed;
    private IEnumerator zoomOverTime;

    public void SetPlayerFOV(float fov)
    {
        // Clamped to 5..150 degrees, so a request of 200 becomes 150.
        fov = Mathf.Clamp(fov, 5f, 150f);

        if (playerCameraObj == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        if (playerCamera != null)
        {

            playerCamera.fieldOfView = fov;
        }
        // The scenery camera is looked up on every call and gets the same FOV as the player
        // camera.
        ReturnSceneryCamera();

        if (sceneryCamera != null)
        {
            sceneryCamera.fieldOfView = fov;
        }
    }

    private Camera sceneryCamera;
    private GameObject sceneryCameraObj;
    /// <summary>
    /// Searches an absolute path from the scene root. When nothing is found it returns the camera
    /// found on an earlier call, which may be null.
    /// </summary>
    public Camera ReturnSceneryCamera()
    {
        sceneryCameraObj = GameObject.Find("/Far_Landscape/SceneryCamera");

        if (sceneryCameraObj != null)
        {
            sceneryCamera = sceneryCameraObj.GetComponent<Camera>();
        }

        return sceneryCamera;
    }
    #endregion

    #region STATE_METHODS
    /// <summary>
    /// SCENE_SWITCH and FORCED_LOOK have no case, so they keep whatever time scale was set before;
    /// entering FORCED_LOOK from RUNNING therefore stays at 1.
    /// </summary>
    public void UpdateState(GameState state)
    {
        GameState previousState = currentGameState;
        currentGameState = state;

        switch (currentGameState)
        {
            case GameState.PREGAME:
                Time.timeScale = 1.0f;
                break;

            case GameState.RUNNING:
                Time.timeScale = 1.0f;
                break;

            case GameState.ROLL:
                Time.timeScale = 1.0f;
                break;

            case GameState.REST:
                Time.timeScale = gameSpeedCharPanels;
                break;

            case GameState.PLAYER_DISABLED:
                Time.timeScale = 1.0f;
                break;

            case GameState.CHARPANELS:
                Time.timeScale = gameSpeedCharPanels;
                break;

            case GameState.SPEECH:
                Time.timeScale = gameSpeedCharPanels;
                break;

            case GameState.BOOK:
                Time.timeScale = gameSpeedCharPanels;
                break;

            case GameState.PAUSED:
                Time.timeScale = gameSpeedWhenPaused;
                break;

            case GameState.CINEMATIC:
                Time.timeScale = gameSpeedWhenPaused;
                break;
        }

        // Raised after the time scale is set, so listeners already run at the new speed.
        if (OnGameStateChanged != null)
        {
            OnGameStateChanged.Invoke(currentGameState, previousState);
        }
    }

    
    #endregion

    #region DEMO_METHODS

    public void DemoComplete()
    {
        // Hides the screenshot canvas for the call to action. ReturnToTitle later restores it
        // through GameReset and ResetCheatModes.
        screenshotCanvas.alpha = 0;

        MonoSingleton<DelusionCinematics>.Instance.StartDemoCTA();

        StartCoroutine(DemoCompleteTimer());
    }

    IEnumerator DemoCompleteTimer()
    {
        // A real-time wait, so the eight seconds pass even if a state such as CINEMATIC has set
        // the time scale to zero.
        yield return new WaitForSecondsRealtime(8);
        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(false, DelusionGUI.MenuState.title);
        ReturnToTitle();
    }

    #endregion

}
