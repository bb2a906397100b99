// B1-B8: the day/night clock, resting, the time spell, regions, music, map landmarks, the sky, snow and lamps.
// A game continued from slot 1 starts from the save written here (the world objects' states by their save ids).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class TimeAndPlaceTests : GameTest
{
    static DelusionDayNight Clock => DelusionDayNight.Instance;
    static CharacterStats Stats => DelusionStats.Instance.characterStats;
    /// <summary>
    /// The name of the clip on the music layer, used to tell which music plays.
    /// </summary>
    static string Music => DelusionMusic.Instance.musicLayer.clip.name;
    static string Note => DelusionNote.Instance.displayText.text;
    /// <summary>
    /// GameObject.Find returns only active objects, so false means the object is hidden or absent.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;
    static RestableBed Bed(string name) => GameObject.Find(name).GetComponent<RestableBed>();
    /// <summary>
    /// A bed's door is the object named after it plus "Door", e.g. "LodgeBedDoor" for "LodgeBed".
    /// </summary>
    static DoorsDelusionStats.IsLocked Door(string bed) => GameObject.Find(bed + "Door").GetComponent<DoorsDelusionStats>().isLocked;
    string SaveFile => Path.Combine(dataPath, "DreadDelusionSaveSlot1.hell");

    /// <summary>Slot 1 holds a game whose world objects (save id → state) are as given.</summary>
    void Saved(params (string id, object state)[] objects)
    {
        var file = new Dictionary<string, object>();
        // A float state is stored under "StarOrbit" and any other under "RestableBed"; e.g.
        // ("skySun", 1439f) becomes file["skySun"] = { ["StarOrbit"] = 1439f }.
        foreach (var (id, state) in objects) file[id] = new Dictionary<string, object> { [state is float ? "StarOrbit" : "RestableBed"] = state };
        // The folder is made first because File.Create fails when the directory does not exist.
        Directory.CreateDirectory(dataPath);
        // The using declaration disposes the stream at the end of the method, so the file is
        // complete before the game reads it.
        using var stream = File.Create(SaveFile);
        new BinaryFormatter().Serialize(stream, file);
    }

    static SaveData Rented()
    {
        var bed = new SaveData();
        // Save data switched active stands for a rented bed.
        bed.ToggleActivate(true);
        return bed;
    }

    /// <summary>Slot 1 started or continued, the character created (if new): the game runs.</summary>
    void Play()
    {
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        // Iterating the three characters of "123" only repeats the click three times.
        foreach (var _ in "123") Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    /// <summary>The player stands at (x, z) facing +z (the usable objects of this area stand 2 m ahead).</summary>
    static void WalkTo(float x, float z)
    {
        Player.transform.position = new Vector3(x, 1, z);
        Player.transform.rotation = Quaternion.identity;
        // The 0.1 s run lets the game see the player at the new spot before the next step.
        Host.Run(0.1f);
    }

    /// <summary>Takes the traveller's kit: the time spell and the map, equipped.</summary>
    static void TakeKit()
    {
        WalkTo(25, 10);
        // The kit stands 2 m ahead of (25, 10), so a single Interact takes it.
        Host.Step("Interact");
    }

    static void CastTimeSpell()
    {
        // The cast spans the 1.5 s between the two Spell steps; the tests read its outcome only
        // after Spell 0.
        Host.Step("Spell 1");
        Host.Run(1.5f);
        Host.Step("Spell 0");
    }

    [Fact]
    public void B1_ClockRunsIntoANewDayThatLocksTheLodgeBedAgain()
    {
        // A clock time of 1439 s is one second short of the wrap at 1440, so the day ends almost
        // at once; the lodge bed starts rented.
        Saved(("skySun", 1439f), ("LodgeBed", Rented()));
        StartNewGame();
        // The range allows for the frames already run by StartNewGame.
        Assert.InRange(Clock.starTimeSeconds, 1439f, 1440f);
        Assert.True(Bed("LodgeBed").saveData.IsActive());
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, Door("LodgeBed"));

        // 1.2 s carry the clock past 1440: it wraps to between 0 and 2, one day is counted, the
        // bed is no longer rented and its door is barred again.
        Host.Run(1.2f);
        Assert.Equal(1, Stats.daysPlayed);
        Assert.InRange(Clock.starTimeSeconds, 0f, 2f);
        Assert.False(Bed("LodgeBed").saveData.IsActive());
        Assert.Equal(DoorsDelusionStats.IsLocked.Barred, Door("LodgeBed"));
    }

    [Fact]
    public void B2_RentTheStewardsBedRestInItUntilNightAndANewDayLocksItAgain()
    {
        Play();
        WalkTo(32, -4);                                   // the coins by the path pay for it
        WalkTo(61, 2);
        Host.Step("Interact");
        Host.Step("click DialogueChoice2_Btn.onClick");   // "I need a bed."
        Host.Step("click DialogueChoice1_Btn.onClick");   // "Here is the coin."
        Host.Step("click SpeechExit_Btn.onClick");
        // Paying the steward unbars the inn room's door.
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, Door("InnRoom"));
        // Health is set low so the rest can be seen to restore it in full.
        Stats.currentHealth = 5;
        WalkTo(69, 18);
        Host.Step("Interact");
        Assert.Equal(DelusionManager.GameState.REST, DelusionManager.Instance.CurrentGameState);
        var panel = DelusionCharPanels.Instance.restPanel.GetComponent<RestPanel>();
        Assert.True(panel.gameObject.activeInHierarchy);
        // At this hour the rest panel offers night but not noon.
        Assert.False(panel.noonButton.enabled);
        Assert.True(panel.nightButton.enabled);

        Host.Step("click DelusionDayNight.SleepUntilNight");
        // While time passes the player is disabled; after 2.1 s the game runs again with the rest
        // panel gone.
        Assert.Equal(DelusionManager.GameState.PLAYER_DISABLED, DelusionManager.Instance.CurrentGameState);
        Host.Run(2.1f);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.Equal(DelusionGUI.GamePanelState.inactive, DelusionGUI.Instance.gamePanelState);
        Assert.Equal(TypeOfDay.Night, Clock.typeOfDay);
        // A rest until Night sets the clock to between 720 and 721 s.
        Assert.InRange(Clock.starTimeSeconds, 720f, 721f);
        Assert.Equal(Stats.maxHealth.GetValue(), Stats.currentHealth);
        // A rest until night passes no day: the day count stays 0 and the door stays unbarred.
        Assert.Equal(0, Stats.daysPlayed);
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, Door("InnRoom"));
        // A further 1.1 s lets the fade finish and hide its canvas.
        Host.Run(1.1f);
        Assert.False(DelusionGUI.Instance.fadeCanvasScript.gameObject.activeSelf);

        Host.Step("Interact");                            // until noon: the day passes, the bed locks and its door is barred
        Host.Step("click DelusionDayNight.SleepUntilNoon");
        Host.Run(3.2f);
        // Comparing a tuple checks the day count and the door together.
        Assert.Equal((1, DoorsDelusionStats.IsLocked.Barred), (Stats.daysPlayed, Door("InnRoom")));
        Host.Step("Interact");
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        // Once the bed is locked the rest is refused: a note says so and the game keeps running.
        Assert.Equal("You cannot rest here.", Note);
    }

    [Fact]
    public void B3_TimeSpellPassesTimeOutsideANoRestZone()
    {
        Play();
        TakeKit();
        Stats.currentHealth = 5;
        // Mana is noted so the refused cast can be shown to cost nothing.
        float mana = Stats.currentMana;
        WalkTo(28, 12);
        CastTimeSpell();
        Assert.Equal("You cannot pass time here.", Note);
        Assert.Equal(mana, Stats.currentMana);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);

        // At z 16 the player stands outside the no-rest zone where the first cast was refused.
        WalkTo(28, 16);
        CastTimeSpell();
        // Outside the zone the cast opens the same rest panel a bed does.
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, DelusionGUI.Instance.gamePanelState);
        Host.Step("click DelusionDayNight.SleepUntilDusk");
        Host.Run(2.1f);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.Equal(TypeOfDay.Dusk, Clock.typeOfDay);
        // A rest until Dusk sets the clock to between 360 and 361 s.
        Assert.InRange(Clock.starTimeSeconds, 360f, 361f);
        // The cast spends mana, and unlike the bed rest it leaves health below its maximum.
        Assert.True(Stats.currentMana < mana);
        Assert.True(Stats.currentHealth < Stats.maxHealth.GetValue());
    }

    [Fact]
    public void B4_EnteringHallowTownSwitchesMusicRespawnSceneryAndEventsAndLeavingUndoesThem()
    {
        Play();
        var played = new List<string>();
        // Records the name of every AudioSource that plays a clip, so the wolf's taunt can be
        // seen.
        StandInHost.AudioPlayed = (source, clip) => played.Add(source.name);
        WalkTo(24, 22);
        Host.Run(1.5f);
        Assert.Contains("Wolf", played);                             // its taunt
        Assert.Equal(DreadSubRegions.HallowTown, DelusionRegions.Instance.currentSubRegion);
        Assert.Equal("hallowTownMusic", Music);
        Assert.True(GameObject.Find("TownRespawn").GetComponent<DeathRespawnPoint>().pointActive);
        Assert.True(Shown("Stall") && Shown("Lantern") && Shown("TowerNear") && !Shown("TowerFar"));
        // Entering the town shakes the camera for more than 2 s.
        Assert.True(Player.GetComponent<PlayerAnimations>().camShakeScript.shakeDuration > 2f);
        Assert.True(Shown("Wolf"));
        float time = Clock.starTimeSeconds;
        Host.Run(0.5f);
        // The clock stands still for the half second after entering.
        Assert.Equal(time, Clock.starTimeSeconds);
        using (var stream = File.OpenRead(SaveFile))                 // saved on entering, with the time of day
            Assert.Equal(time, ((Dictionary<string, object>)((Dictionary<string, object>)new BinaryFormatter().Deserialize(stream))["skySun"])["StarOrbit"]);

        // At z 30 the player has left the town: no sub-region, the respawn point off, the far
        // scenery back, the wolf gone and the clock moving again.
        WalkTo(24, 30);
        Host.Run(0.2f);
        Assert.Equal(DreadSubRegions.None, DelusionRegions.Instance.currentSubRegion);
        Assert.False(GameObject.Find("TownRespawn").GetComponent<DeathRespawnPoint>().pointActive);
        Assert.True(!Shown("Stall") && !Shown("Lantern") && !Shown("TowerNear") && Shown("TowerFar") && !Shown("Wolf"));
        Assert.True(Clock.starTimeSeconds > time);
    }

    [Fact]
    public void B5_MusicFollowsTheWorldStateTheTownTriggerAndAmbienceZones()
    {
        Play();
        // Right after creation the creation music plays.
        Assert.Equal("charCreation", Music);
        WalkTo(28, 22);
        // The 2.5 s give the world state time to change to Tutorial, with its music, and each
        // later music change time to finish its fade.
        Host.Run(2.5f);
        Assert.Equal(CharWorldState.Tutorial, DelusionManager.Instance.GetWorldState());
        Assert.Equal("hallowMusic", Music);

        // x 21 is inside the town's music trigger and x 24 outside it.
        WalkTo(21, 32);
        Host.Run(2.5f);
        Assert.Equal("hallowTownMusic", Music);
        WalkTo(24, 32);
        Host.Run(2.5f);
        Assert.Equal("hallowMusic", Music);
        var ambience = GameObject.Find("AtmosphereAudio").GetComponent<AudioSource>();
        Assert.True(ambience.isPlaying && ambience.loop);
        // The cave ambience loops at a volume between 0.7 and 0.8.
        Assert.InRange(ambience.volume, 0.7f, 0.8f);

        WalkTo(21, 32);                                              // into the town music and out before its fade ends
        WalkTo(24, 32);
        Host.Run(2.5f);
        Assert.Equal("hallowMusic", Music);
        WalkTo(24, 35);                                              // the town's ambience, and back while the cave's still fades out
        WalkTo(24, 32);
        // The reverb decay is read back from the ambience's mixer; after the quick steps in and
        // out it must be 2.5.
        GameObject.Find("AtmosphereAudio").GetComponent<AtmosphereAudio>().mixer.GetFloat("Reverb_Decay", out float decay);
        Assert.Equal(2.5f, decay);
    }

    [Fact]
    public void B6_TheMapChartsANoticedLandmarkAndTheStewardPaysForTheChart()
    {
        Play();
        TakeKit();
        WalkTo(27, 32);
        // Near an uncharted landmark, with the map equipped, a note asks the player to chart it.
        Assert.Equal("A landmark is near. Chart it with your map.", Note);
        // The Item input uses the equipped map, which records the landmark and gives one chart.
        Host.Step("Item");
        Assert.Equal("Map updated.", Note);
        Assert.True(DelusionStats.Instance.CheckMapList("hallowMid"));
        Assert.Equal(1, DelusionInventory.Instance.GetItemFromInvAnyRarity("mapChart").amount);
        Host.Step("Cancel");

        WalkTo(61, 2);                                           // the steward (WorldDialogue)
        Host.Step("Interact");
        // The dialogue is moved on with the down button, then the third choice is picked twice.
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Host.Step("click DialogueChoice3_Btn.onClick");          // "Anything else?"
        Host.Step("click DialogueChoice3_Btn.onClick");          // "I have charts for you."
        // The steward buys the chart: coin becomes 8 and the chart leaves the inventory.
        Assert.Equal(8, Stats.coin);
        Assert.Null(DelusionInventory.Instance.GetItemFromInvAnyRarity("mapChart"));
    }

    [Fact]
    public void B7_SunStarsAndSkyFollowTheSavedTimeOfDay()
    {
        Saved(("skySun", 720f));
        StartNewGame();
        Host.Run(0.1f);
        var sun = GameObject.Find("SkySun").transform;
        float t = Clock.starTimeSeconds;
        // For t = 720 the expected sun rotation is Euler(-15, 180, 0): a pitch of -15 plus (t -
        // 720) / 24 and a yaw of t / 4; the sun's forward must lie within 0.1° of it.
        Assert.True(Vector3.Angle(Quaternion.Euler(-15 + (t - 720) / 24, t / 4, 0) * new Vector3(0, 0, 1), sun.forward) < 0.1f);
        Assert.Equal(0.6f, sun.GetComponent<Light>().intensity, 2);
        Assert.Equal(1f, GameObject.Find("Star").transform.localScale.x, 2);
        // The ambient light's red channel, on a 0 to 255 scale, lies between 67.5 and 69.
        Assert.InRange(RenderSettings.ambientLight.r * 255, 67.5f, 69f);
        // The moon's pitch is 360 - t / 4, i.e. 180 at t = 720.
        Assert.True(Vector3.Angle(Quaternion.Euler(360 - t / 4, 0, 0) * new Vector3(0, 0, 1), GameObject.Find("Moon").transform.forward) < 0.1f);
        var camera = GameObject.Find("PlayerCamera").transform;
        // The skybox camera sits at a tenth of the player camera's position.
        Assert.True(Vector3.Distance(camera.position / 10, GameObject.Find("SkyboxCamera").transform.position) < 0.001f);
    }

    [Fact]
    public void B8_LampsLightAtNightfallAndCairnsBringAndClearSnow()
    {
        // The saved time is a moment before nightfall, so the time spent in Play carries the clock
        // into night.
        Saved(("skySun", 539.5f));
        Play();
        Assert.Equal(TypeOfDay.Night, Clock.typeOfDay);
        Assert.True(Shown("LampLit") && !Shown("LampDark"));

        Assert.False(Shown("RockSnowy"));
        WalkTo(22, 42);
        // The cairn at (22, 44) brings snow; the one at (28, 44) clears it.
        Host.Step("Interact");
        Assert.True(Shown("RockSnowy") && !Shown("RockBare"));
        // The first mid-snow object is shown while the snow is on and hidden once it is cleared.
        Assert.True(GameObject.Find("TundraSnow").GetComponent<TundraSnow>().midSnow[0].gameObject.activeSelf);
        WalkTo(28, 42);
        Host.Step("Interact");
        Assert.True(!Shown("RockSnowy") && Shown("RockBare"));
        Assert.False(GameObject.Find("TundraSnow").GetComponent<TundraSnow>().midSnow[0].gameObject.activeSelf);
    }

    [Fact]
    public void LampsWaitWhileThePlayerStandsAmongThem()
    {
        Saved(("skySun", 538.9f));
        StartNewGame();
        // At (25, 52) the player stands among the lamps; after half a second night has come but
        // the lamps stay dark.
        WalkTo(25, 52);
        Host.Run(0.5f);
        Assert.Equal(TypeOfDay.Night, Clock.typeOfDay);
        Assert.True(!Shown("LampLit") && Shown("LampDark"));
    }
}
