// A3 to A10: saving and continuing, the confirm panels, the menus, settings, controls, cheats and demo mode.
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class CoreTests : GameTest
{
    /// <summary>
    /// Slot one's save file under dataPath. The tests check whether a save happened by whether this
    /// file exists.
    /// </summary>
    string SaveFile => Path.Combine(dataPath, "DreadDelusionSaveSlot1.hell");
    static DelusionStats Stats => DelusionStats.Instance;
    static DelusionManager Manager => DelusionManager.Instance;
    static DelusionMenu Menu => DelusionMenu.Instance;

    /// <summary>
    /// Waits two seconds and closes what is open with Cancel. It then clicks the three
    /// character-creation buttons once each, in the order One, Two, Three. The reloaded game in the
    /// first test is asserted to have a Might youth backstory, which comes from these picks.
    /// </summary>
    void CreateCharacter()
    {
        Host.Run(2f);
        Host.Step("Cancel");
        foreach (var button in new[] { "One", "Two", "Three" }) Host.Step("click DelusionBooks.CharCreateBtn_" + button);
    }

    /// <summary>
    /// Holds Move right and steps frames until the player's x reaches the target, then releases.
    /// The loop gives up after 300 frames, so a blocked player ends the walk early instead of
    /// hanging. Callers that depend on arriving check the position themselves, as the first test
    /// does at x 19.
    /// </summary>
    void WalkRightTo(float x)
    {
        Host.Step("Move 1 0");
        for (int i = 0; i < 300 && Player.transform.position.x < x; i++) Host.Frame();
        Host.Step("Move 0 0");
    }

    /// <summary>
    /// Sends each character of the string as its own key step, in order. Cheat codes are entered
    /// this way.
    /// </summary>
    static void Type(string keys) { foreach (char key in keys) Host.Step("key " + key); }

    [Fact]
    public void SavingAtTheCrystalAndContinuingFromItsSlotRestoresTheGame()
    {
        StartNewGame();
        CreateCharacter();
        WalkRightTo(13);
        // Mana is lowered first so that the refill on saving can be seen: after Interact, current
        // mana must equal max mana again.
        Stats.ChangeMana(-50);
        // A task stage and an int fact are set before the save so that the reload can show both
        // were written and read back.
        DelusionTasks.Instance.TaskStageTrigger("mapHallow", 10, false);
        DelusionSave.Instance.Facts.SetFact("CoreTestFact", 7);
        Host.Step("Interact");
        Assert.True(File.Exists(SaveFile));
        Assert.Equal(Stats.characterStats.maxMana.GetValue(), Stats.characterStats.currentMana);
        Assert.Equal("crystalCore", Stats.characterStats.lastSavePoint);
        Assert.True(GameObject.Find("SaveCrystal").GetComponent<CrystalSavePoint>().pointActive);
        Host.Step("Cancel");
        WalkRightTo(19);                                  // past the demo's boundary: the full game has none
        Assert.True(Player.transform.position.x >= 19 && !DelusionSave.Instance.Facts.GetFact("DemoMessage", out int _));

        // Boot followed by StartNewGame continues from the slot that was saved. It does not start
        // over: backstory, save point, spell, task, fact and the crystal's active state all come
        // back.
        Boot();
        StartNewGame();
        Assert.Equal(CharBackstoryStat.Might, Stats.characterStats.charStoryYouth);
        Assert.Equal("crystalCore", Stats.characterStats.lastSavePoint);
        Assert.NotNull(DelusionInventory.Instance.GetItemFromInvAnyRarity("spellHome"));
        Assert.Contains(DelusionTasks.Instance.playerTasks.taskDataList, t => t.taskID == "mapHallow");
        Assert.True(DelusionSave.Instance.Facts.GetFact("CoreTestFact", out int fact) && fact == 7);
        Assert.True(GameObject.Find("SaveCrystal").GetComponent<CrystalSavePoint>().pointActive);
    }

    [Fact]
    public void SavingIsRefusedWithoutASlotAndRightAfterAStart()
    {
        // Opened from the title with no game started, so no save slot is chosen yet. The cheat
        // code is typed so that DebugSave is available.
        Host.Step("Menu");
        Type("lhp42");
        Host.Step("DebugSave");
        Assert.False(File.Exists(SaveFile));
        Host.Run(1f);
        Host.Step("click DelusionSave.SaveSlotOne");
        // Waits up to 300 frames for the main scene to become active after slot one is picked.
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "DelusionMain"; i++) Host.Frame();
        // Sent at once after the scene loads, this save must still be refused. Only after the
        // camera call and another second does DebugSave write the file.
        Host.Step("DebugSave");
        Assert.False(File.Exists(SaveFile));
        Manager.PlayerCameraZoom(1f, true);               // the camera back to its field of view, as a scope put away does
        Host.Run(1f);
        Host.Step("DebugSave");
        Assert.True(File.Exists(SaveFile));
    }

    [Fact]
    public void ASaveFileHoldingWhatNoSaveHoldsIsNotRead()
    {
        StartNewGame();
        Host.Run(1f);
        DelusionSave.Instance.Save();
        Boot();
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateLoadScreen");
        // The slot's label shows the save made above. This is checked before the file is
        // rewritten, so the later failure comes from the added object and not from an empty slot.
        Assert.StartsWith("SAVE ONE", Menu.saveSlotText[0].text);

        // the slot's file as another party left it: the game's state plus an object no save holds
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        Dictionary<string, object> state;
        // Reads the whole save back as a string-keyed dictionary, adds one extra entry holding a
        // GameSettings object, and writes it out again in the same format.
        using (var stream = File.OpenRead(SaveFile)) state = (Dictionary<string, object>)formatter.Deserialize(stream);
        state["settings"] = new GameSettings();
        using (var stream = File.Create(SaveFile)) formatter.Serialize(stream, state);
        // Opening the load screen reads the slot again. That read must fail, and the exception's
        // inner exception must be a SerializationException.
        var refused = Assert.ThrowsAny<Exception>(() => Host.Step("click DelusionMenu.ActivateLoadScreen"));
        Assert.IsType<System.Runtime.Serialization.SerializationException>(refused.InnerException);
    }

    [Fact]
    public void ConfirmPanelsReturnToTitleEraseASlotResetControlsAndQuit()
    {
        StartNewGame();
        Host.Run(1f);
        DelusionSave.Instance.Save();
        // Set after the save, so the fact lives only in the running game. Returning to the title
        // must drop it, as the check further down shows.
        DelusionSave.Instance.Facts.SetFact("CoreTestFact", true);
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateConfirm_ReturnTitle");
        // Cancel must close the confirm panel and leave the pause menu as it was.
        Host.Step("click DelusionMenu.CancelConfirmScreen");
        Assert.False(Menu.confirmScreenActive);
        Assert.Equal(DelusionGUI.MenuState.pause, DelusionGUI.Instance.menuState);
        Host.Step("click DelusionMenu.ActivateConfirm_ReturnTitle");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Host.Run(2f);
        Assert.False(Menu.confirmScreenActive);
        Assert.Equal("DelusionMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(DelusionGUI.MenuState.title, DelusionGUI.Instance.menuState);
        Assert.Equal(DelusionManager.GameState.PREGAME, Manager.CurrentGameState);
        Assert.True(Menu.titleScreen.activeSelf);
        Assert.Equal(SaveSlot.None, DelusionSave.Instance.saveSlot);
        Assert.False(DelusionSave.Instance.Facts.GetFact("CoreTestFact", out bool _));

        Host.Step("click DelusionMenu.ActivateLoadScreen");
        Assert.StartsWith("SAVE ONE", Menu.saveSlotText[0].text);
        // Erasing from the load screen deletes the file and changes the slot label to "[Empty
        // Slot]" at once.
        Host.Step("click DelusionMenu.ActivateConfirm_EraseSlot1");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.False(Menu.confirmScreenActive);
        Assert.False(File.Exists(SaveFile));
        Assert.Equal("[Empty Slot]", Menu.saveSlotText[0].text);

        var map = DelusionInput.Instance.controls.actionMaps[0];
        // Gives binding index 2 of the first action map an override. Resetting the controls must
        // then clear that override and store an empty override list in PlayerPrefs.
        map.ApplyBindingOverride(2, new InputBinding { overridePath = "<Keyboard>/j" });
        Host.Step("click DelusionMenu.ActivateConfirm_ResetControls");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.False(Menu.confirmScreenActive);
        Assert.Null(map.bindings[2].overridePath);
        Assert.Equal("{\"bindingList\":[]}", PlayerPrefs.GetString("ControlOverrides"));

        Host.Step("click DelusionMenu.ActivateConfirm_Quit");
        // The Cancel input closes the quit panel just as the cancel button does, and no quit is
        // requested.
        Host.Step("Cancel");
        Assert.False(Menu.confirmScreenActive);
        Assert.False(StandInHost.QuitRequested);
        Host.Step("click DelusionMenu.ActivateConfirm_Quit");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.False(Menu.confirmScreenActive);
        Assert.True(StandInHost.QuitRequested);
    }

    [Fact]
    public void MenuKeyPausesAndResumesAndTheMenuPanelsAndBindingPagesMove()
    {
        StartNewGame();
        Host.Step("Menu");
        Assert.Equal(DelusionManager.GameState.PAUSED, Manager.CurrentGameState);
        // Pausing sets timeScale to 0, and the second Menu step puts it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Menu.pauseScreen.activeSelf);
        Host.Step("click DelusionMenu.ActivateOptionsScreen");
        Assert.True(Menu.optionsScreen.activeSelf);
        Host.Step("Cancel");
        Assert.True(Menu.pauseScreen.activeSelf);
        Host.Step("click DelusionMenu.ActivateControlScreen");
        Assert.True(Menu.movementBindingPanel.activeSelf);
        // From movement, one step right reaches actions. Two steps left go to movement and then
        // past it to menus, so the pages wrap at the left end.
        Host.Step("PageRight");
        Assert.True(Menu.actionsBindingPanel.activeSelf);
        Host.Step("PageLeft");
        Host.Step("PageLeft");
        Assert.True(Menu.menusBindingPanel.activeSelf);
        Assert.False(Menu.movementBindingPanel.activeSelf);
        Host.Step("Cancel");
        Assert.True(Menu.pauseScreen.activeSelf);
        Host.Step("Menu");
        Assert.Equal(DelusionManager.GameState.RUNNING, Manager.CurrentGameState);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ChangedSettingsAndLanguageAreKeptAndAppliedOnTheNextStart()
    {
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateOptionsScreen");
        var settings = DelusionSettings.Instance;
        // Each slider value is set directly and then its handler is clicked, the same order a
        // slider change in the menu would follow.
        settings.fovSlider.value = 90;
        Host.Step("click DelusionSettings.SetFOV");
        settings.musicVolSlider.value = 0.1f;
        Host.Step("click DelusionSettings.SetMusicVolume");
        settings.brightnessSlider.value = 0.5f;
        Host.Step("click DelusionSettings.SetBrightness");
        Host.Step("click DelusionSettings.ToggleVSynch");
        // After one step right the language changes and the HEALTH text is the translated one. A
        // second step right, after the reboot, gives English back.
        Host.Step("click DelusionSettings.ChangeLanguageRight");
        Assert.Equal("Haelath", DelusionTextFiles.Instance.GetText("HEALTH"));
        // The new field of view is already written to PlayerPrefs before the reboot. That is what
        // lets the Boot below apply the settings.
        Assert.Contains("\"defaultFieldOfView\":90.0", PlayerPrefs.GetString("DelusionSettings"));

        Boot();
        Assert.Equal("Haelath", DelusionTextFiles.Instance.GetText("HEALTH"));
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.True(DelusionSettings.Instance.masterMixer.GetFloat("musicVolume", out float music));
        Assert.Equal(20 * Mathf.Log10(0.5f), music, 3);
        Assert.True(DelusionSettings.Instance.volume.profile.TryGetSettings(out ColorGrading grading));
        Assert.Equal(5f, grading.brightness.value);
        StartNewGame();
        Assert.Equal(90f, GameObject.Find("PlayerCamera").GetComponent<Camera>().fieldOfView);
        Host.Step("Menu");
        Host.Step("click DelusionSettings.ChangeLanguageRight");
        Assert.Equal("Health", DelusionTextFiles.Instance.GetText("HEALTH"));
    }

    [Fact]
    public void AResolutionChangeRevertsAfterFiveSecondsUnlessKept()
    {
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateOptionsScreen");
        Host.Step("click DelusionMenu.ActivateResolutionScreen");
        // Picks a resolution button whose width differs from the current screen width, so both the
        // change and the revert can be seen.
        var button = System.Array.Find(DelusionSettings.Instance.resButtonParent.GetComponentsInChildren<ButtonResolution>(), b => b.resolution.width != Screen.width);
        button.SelectResolution();
        Assert.Equal(button.resolution.width, Screen.width);
        Assert.True(Menu.confirmScreenActive);
        // Just over five seconds with no answer: the width returns to 1920 and the confirm panel
        // closes.
        Host.Run(5.1f);
        Assert.Equal(1920, Screen.width);
        Assert.False(Menu.confirmScreenActive);

        button.SelectResolution();
        // Accepting within the five seconds keeps the new width after the timeout too, and writes
        // it to the stored settings.
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Host.Run(5.1f);
        Assert.Equal(button.resolution.width, Screen.width);
        Assert.False(Menu.confirmScreenActive);
        Assert.Contains("\"currentResWidth\":" + button.resolution.width, PlayerPrefs.GetString("DelusionSettings"));
    }

    [Fact]
    public void RemappedControlsAreStoredAndRestoredAtTheNextStart()
    {
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateControlScreen");
        var map = DelusionInput.Instance.controls.actionMaps[0];
        int jump = 0;
        while (map.bindings[jump].path != "<Keyboard>/space") jump++;
        // The keyboard binding found at space gets the j key as its override. It is then stored
        // through the input's own store call, so only PlayerPrefs carries it to the next boot.
        map.ApplyBindingOverride(jump, new InputBinding { overridePath = "<Keyboard>/j" });
        Host.Step("click DelusionInput.StoreControlOverrides");

        Boot();
        StartNewGame();
        bool jumped = false;
        DelusionInput.Instance.Jump += () => jumped = true;
        Host.Step("key j");
        Assert.True(jumped);
        int interacts = 0;
        DelusionInput.Instance.Interact += () => interacts++;
        // Interact must still fire exactly once after the reload, so the restored overrides leave
        // the other bindings working.
        Host.Step("Interact");
        Assert.Equal(1, interacts);
    }

    [Fact]
    public void TypingTheCheatCodeTurnsOnTheDebugKeys()
    {
        StartNewGame();
        CreateCharacter();
        // Typed after the character is made, while the game runs. The check right after is that
        // cheat mode is on.
        Type("lhp42");
        Assert.True(Manager.debugCheatMode);
        Host.Step("Debug5");
        Assert.Equal(1f, DelusionNote.Instance.consoleCanvasGroup.alpha);
        Assert.EndsWith("Console mode enabled.", DelusionNote.Instance.consoleText.text.Trim());
        Host.Step("Debug6");
        Assert.Equal(0f, Manager.screenshotCanvas.alpha);
        int glimmers = Stats.characterStats.totalGlimmersGained;
        Host.Step("Debug7");
        // Each Debug7 press is expected to add exactly 5 to the glimmers gained.
        Assert.Equal(glimmers + 5, Stats.characterStats.totalGlimmersGained);
        Host.Step("Debug8");
        float y = Player.transform.position.y;
        // Flying up for half a second with DebugFly after Debug8 must lift the player by more than
        // one unit.
        Host.Step("DebugFly 1");
        Host.Run(0.5f);
        Host.Step("DebugFly 0");
        Assert.True(Player.transform.position.y > y + 1);
        Host.Step("Debug9");
        Assert.False(Stats.ChangeHealth(-50));
        Host.Step("DebugSave");
        // With cheat mode on, DebugSave writes the file during play, with no crystal involved.
        Assert.True(File.Exists(SaveFile));
    }

    [Fact]
    public void TheDemoTimerRunsOutIntoTheEndNoteTheCallToActionAndTheTitle()
    {
        Manager.demoMode = true;
        StartNewGame();
        // The demo timer is cut to 3 so that the run below can use it up in a few seconds.
        UnityEngine.Object.FindObjectOfType<DemoManager>().demoTimer = 3;
        Host.Run(2f);
        // After two seconds a quest note is showing. It is closed before the timer runs out, and
        // the end note asserted after the 3-second run is a separate one.
        Assert.Equal(DelusionGUI.GamePanelState.activeQuestNote, DelusionGUI.Instance.gamePanelState);
        Host.Step("Cancel");
        Host.Run(3f);
        Assert.Equal(DelusionGUI.GamePanelState.activeQuestNote, DelusionGUI.Instance.gamePanelState);
        Host.Step("Cancel");
        // Closing the end note switches to the cinematic state with the call-to-action fully
        // visible. Ten seconds later the game is back at the title.
        Assert.Equal(DelusionGUI.MenuState.cinematic, DelusionGUI.Instance.menuState);
        Assert.Equal(1f, DelusionCinematics.Instance.demoCTA.alpha);
        Host.Run(10f);
        Assert.Equal("DelusionMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(DelusionGUI.MenuState.title, DelusionGUI.Instance.menuState);
        Assert.True(Menu.titleScreen.activeSelf);
    }

    [Fact]
    public void TheDemoBoundaryWarnsAndTypingFourTwoZeroStopsTheDemoTimer()
    {
        Manager.demoMode = true;
        StartNewGame();
        // Six seconds on the timer, but "420" is typed first. The 6-second run below must then end
        // with no end note and the main scene still loaded.
        UnityEngine.Object.FindObjectOfType<DemoManager>().demoTimer = 6;
        Host.Run(2f);
        Host.Step("Cancel");
        Type("420");
        WalkRightTo(17.5f);
        Host.Run(0.2f);
        // Walking to x 17.5 reaches the demo boundary, which counts one warning in the DemoMessage
        // fact.
        Assert.True(DelusionSave.Instance.Facts.GetFact("DemoMessage", out int warnings) && warnings == 1);
        Host.Step("Cancel");
        Host.Run(6f);
        Assert.Equal(DelusionGUI.GamePanelState.inactive, DelusionGUI.Instance.gamePanelState);
        Assert.Equal("DelusionMain", SceneManager.GetActiveScene().name);
    }
}
