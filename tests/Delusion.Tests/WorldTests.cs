// H1-H10: the world's objects (example/DelusionHost/WorldObjects.cs, x 90..99), used as the player uses them: the
// player stands at an object's spot, 3 m before it facing +z (the walk there from the start crosses other areas and is
// left out), and presses Interact; animator states and events come from the host as the assets would give them.
using System.Linq;
using UnityEngine;
using Xunit;
using Lock = DoorsDelusionStats.IsLocked;

public class WorldTests : GameTest
{
    /// <summary>A new game with its character made (the start's note closed, three choices), the game running.</summary>
    void NewGame()
    {
        StartNewGame();
        Host.Run(2f);
        // Cancel closes the start's note before the creation steps.
        Host.Step("Cancel");
        for (int i = 0; i < 3; i++) Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    /// <summary>The player stands there, facing that way (0: +z), for a few frames (triggers see it at a fixed step).</summary>
    static void Stand(float x, float z, float yaw = 0, float y = 1)
    {
        // Yaw turns about the y axis, so 180 faces -z.
        Player.transform.SetPositionAndRotation(new Vector3(x, y, z), Quaternion.Euler(0, yaw, 0));
        // The 0.05 s span several frames, enough for a trigger that checks at a fixed step to see
        // the player.
        Host.Run(0.05f);
    }

    static void Use(float x, float z, float yaw = 0, float y = 1)
    {
        Stand(x, z, yaw, y);
        Host.Step("Interact");
    }

    /// <summary>Picks the lock before the player with a roll whose dice come from that seed, and waits for its end.</summary>
    static void Pick(float x, float z, int seed)
    {
        Stand(x, z);
        // The seed is set right before Interact so the roll's dice come from it.
        StandInHost.Seed(seed);
        Host.Step("Interact");
        // With picks held, Interact on the lock starts a roll; the 2.5 s wait out its end.
        Assert.Equal(DelusionManager.GameState.ROLL, DelusionManager.Instance.CurrentGameState);
        Host.Run(2.5f);
    }

    static string Note => DelusionNote.Instance.displayText.text;
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Checks the current state of the animator's first layer by name.
    /// </summary>
    static bool In(string animated, string state) => Find<Animator>(animated).GetCurrentAnimatorStateInfo(0).IsName(state);
    static CharacterStats Stats => DelusionStats.Instance.characterStats;
    /// <summary>
    /// GetFact's return value is ignored, so the result is whatever it writes to value.
    /// </summary>
    static bool Fact(string key) { DelusionSave.Instance.Facts.GetFact(key, out bool value); return value; }

    [Fact]
    public void DoorsSwingAwayFromThePlayerAndCloseAndAKeyDoorTakesItsKey()
    {
        NewGame();
        // Used from z 7 facing +z the door opens away, to the back; from z 13 facing -z it opens
        // to the front; each swing is given 1.1 s.
        Use(91, 7);
        Host.Run(1.1f);
        Assert.True(In("DoorPlain", "doorOpenBack"));
        // A second Interact closes the open door.
        Host.Step("Interact");
        Host.Run(1.1f);
        Assert.True(In("DoorPlain", "Closed"));
        Use(91, 13, 180);
        Host.Run(1.1f);
        Assert.True(In("DoorPlain", "doorOpenFront"));

        Use(91, 17);
        Assert.Equal("You need a key to open this door.", Note);
        // The hook at (93, 17) gives the rusty key, and Cancel closes its item panel.
        Use(93, 14);
        Host.Step("Cancel");
        Use(91, 17);
        Host.Run(1.1f);
        Assert.True(In("DoorKey", "doorOpenBack"));
        Assert.Equal(Lock.Unlocked, Find<DoorsDelusionStats>("DoorKey").isLocked);
        // Opening the key door takes the key from the inventory.
        Assert.Null(DelusionInventory.Instance.GetItemFromInvAnyRarity("keyRusty"));
    }

    [Fact]
    public void ALockedDoorWantsALockpickRollAndABarredDoorUnbarsOnlyFromBehind()
    {
        NewGame();
        Use(91, 37);
        // With no picks the locked door is refused before any roll.
        Assert.Equal("You have no lockpicks.", Note);
        Stand(93, 7);
        // Standing at (93, 7) alone brings the pick count to 2.
        Assert.Equal(2, Stats.picks);
        // With seed 1 the roll fails: the pick breaks, one is left and the door stays locked; with
        // seed 2 it succeeds without costing a pick.
        Pick(91, 37, 1);
        Assert.Equal("The lockpick broke.", Note);
        Assert.Equal(1, Stats.picks);
        Assert.Equal(Lock.Locked, Find<DoorsDelusionStats>("DoorLocked").isLocked);
        Pick(91, 37, 2);
        Assert.Equal(Lock.Unlocked, Find<DoorsDelusionStats>("DoorLocked").isLocked);
        Assert.True(In("DoorLocked", "doorOpeningBack"));
        Assert.Equal(1, Stats.picks);

        Use(91, 33, 180);
        // From z 33 facing -z the player is on the barred side, where the door refuses to open.
        Assert.Equal("The door is barred from the other side.", Note);
        Assert.True(In("DoorBarred", "barrierClosed"));
        // From z 27 facing +z the bar is lifted; after 2.3 s the door is unbarred and swung open
        // to the back.
        Use(91, 27);
        Assert.True(In("DoorBarred", "doorUnbar"));
        Host.Run(2.3f);
        Assert.Equal(Lock.Unbarred, Find<DoorsDelusionStats>("DoorBarred").isLocked);
        Assert.True(In("DoorBarred", "doorOpenBack"));
    }

    [Fact]
    public void LockStatesAreSavedAndComeBackWithTheGame()
    {
        NewGame();
        // These steps unbar the barred door, open the portcullis and pay the gate bridge's keeper
        // before the game is left.
        Use(91, 27);
        Host.Run(2.2f);
        Use(95, 17);
        Stand(93, 24);
        Use(95, 24);
        Host.Step("click DialogueChoice1_Btn.onClick");
        Host.Step("click SpeechExit_Btn.onClick");
        Use(14, 0);
        Host.Step("Menu");
        Host.Step("click DelusionMenu.ActivateConfirm_ReturnTitle");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Host.Run(2f);
        // Loading slot one again must bring back each state: the barred door comes back unbarred
        // but closed, and the key door, never opened, still needs its item.
        Host.Step("click DelusionSave.SaveSlotOne");
        Host.Run(2f);
        Assert.Equal(Lock.Unbarred, Find<DoorsDelusionStats>("DoorBarred").isLocked);
        Assert.True(In("DoorBarred", "Closed"));
        Assert.Equal(Lock.needItem, Find<DoorsDelusionStats>("DoorKey").isLocked);
        Assert.True(Find<DoorsDelusionVert>("Portcullis").saveData.IsActive());
        Assert.True(In("Portcullis", "open"));
        Assert.True(Find<Gatebridge>("Gatebridge").saveData.IsActive());
        // The gate bridge's blocking clip stays gone after the load.
        Assert.Null(GameObject.Find("GatebridgeClip"));
    }

    [Fact]
    public void ADrawbridgeLowersByItsLockAPortcullisByUseAndTheGateBridgeWhenItsKeeperIsPaid()
    {
        NewGame();
        Stand(93, 7);
        // The picks at (93, 7) come first; seed 2 makes the roll on the drawbridge's lock succeed.
        Pick(95, 7, 2);
        Host.Run(2f);
        Assert.True(In("BridgeDeck", "bridgeDown"));
        Assert.Equal(Lock.Unlocked, Find<DoorsDelusionStats>("Drawbridge").isLocked);
        // Once the bridge is down its enemy nav mesh obstacle is off.
        Assert.False(Find<DoorsDelusionBridge>("Drawbridge").EnemyNavMeshObstacle.activeSelf);

        Use(95, 17);
        Host.Run(1.1f);
        Assert.True(In("Portcullis", "open"));

        Stand(93, 24);
        Use(95, 24);
        var panel = DelusionDialogueNEW.Instance.DialogueControllerPanel;
        Assert.Equal("The bridge stays up. Ten coin to lower it.", panel.DialogueText.text);
        Host.Step("click DialogueChoice1_Btn.onClick");
        Assert.Equal("Down it goes.", panel.DialogueText.text);
        // Paying the ten leaves 2 coin, so the player held 12 before.
        Assert.Equal(2, Stats.coin);
        Assert.True(Find<Gatebridge>("Gatebridge").saveData.IsActive());
        Assert.Null(GameObject.Find("GatebridgeClip"));
        // Paying the keeper also sets the endless death spawn fact, and 1.1 s later the portcullis
        // beyond is open.
        Assert.True(Fact("EndlessDeathSpawnActive"));
        Host.Run(1.1f);
        Assert.True(In("PortcullisBeyond", "open"));
    }

    [Fact]
    public void TheLiftCarriesThePlayerUpAndItsRecallLeversWorkAfterItsFirstRide()
    {
        NewGame();
        var carriage = GameObject.Find("LiftCarriage").transform;
        Use(98, 2);
        // Before the first ride the bottom lever does not move the lift.
        Assert.Equal("The lift does not work.", Note);
        Use(98, 9);
        // Riding makes the carriage the player's parent, so the player is carried up with it:
        // after 4.2 s the carriage is at y 5 and the player at y 6.
        Assert.Equal(carriage, Player.transform.parent);
        Host.Run(4.2f);
        Assert.Equal(5f, carriage.position.y, 2);
        Assert.Equal(6f, Player.transform.position.y, 1);

        Use(98, 13, 0, 6);
        // Used at the top, with the player at y 6, this lever gives the on-its-way note.
        Assert.Equal("The lift is on its way.", Note);
        Use(98, 2);
        // The bottom lever, now working, is pulled and sends the lift back down to y 0 in 4.2 s.
        Assert.True(Find<Animator>("LiftLeverBottomHandle").GetBool("pulled"));
        Assert.Null(GameObject.Find("ShrineFlame"));      // the lever moves the lift alone
        Host.Run(4.2f);
        Assert.Equal(0f, carriage.position.y, 2);
        var lever = Find<DelusionLever>("LiftLeverBottomHandle");
        Assert.Equal(DelusionLever.LeverState.Pulled, lever.ReturnLeverState());
        lever.SendMessage("ResetLeverInstant");              // as a script resets it
        Assert.Equal(DelusionLever.LeverState.Ready, lever.ReturnLeverState());
        Assert.False(Find<Animator>("LiftLeverBottomHandle").GetBool("pulled"));
    }

    [Fact]
    public void TheMovingFactoryCarriesThePlayerAndTurnsAtItsEndsWithGearsAndTracksOnlyWhileMoving()
    {
        NewGame();
        var factory = GameObject.Find("MovingFactory").transform;
        // Standing where the factory is makes it the player's parent after 0.2 s.
        Stand(factory.position.x, factory.position.z);
        Host.Run(0.2f);
        Assert.Equal(factory, Player.transform.parent);
        // True when the yaw is within 0.01° of a multiple of 180: adding 360.005 keeps the sum
        // positive and moves a yaw of -0.005..0.005 into 0..0.01, e.g. 359.998 gives 720.003 % 180
        // = 0.003.
        bool Turned() => (factory.eulerAngles.y + 360.005f) % 180 < 0.01f;
        int frames = 0;
        while (Turned() && frames++ < 1200) Host.Frame();
        // The first loop skips any stretch already turned (at most 1200 frames), then this one
        // counts the frames of one turn, which must take 110 to 125.
        for (frames = 0; !Turned(); frames++) Host.Frame();
        Assert.InRange(frames, 110, 125);
        Host.Run(0.1f);

        var gear = GameObject.Find("GearA").transform.rotation;
        var track = Find<MeshRenderer>("TrackLeft").material.mainTextureOffset;
        var start = factory.position;
        Host.Run(0.5f);
        // Right after a turn the factory waits: gears, track texture and position stay unchanged
        // for half a second.
        Assert.Equal(gear, GameObject.Find("GearA").transform.rotation);
        Assert.Equal(track, Find<MeshRenderer>("TrackLeft").material.mainTextureOffset);
        Assert.Equal(start, factory.position);
        var offset = Player.transform.position - factory.position;
        Host.Run(1f);
        // Once it moves, the carried player keeps its z offset from the factory to one decimal,
        // and the gears and tracks move too.
        Assert.NotEqual(start, factory.position);
        Assert.Equal(offset.z, (Player.transform.position - factory.position).z, 1);
        Assert.NotEqual(gear, GameObject.Find("GearA").transform.rotation);
        Assert.NotEqual(track, Find<MeshRenderer>("TrackLeft").material.mainTextureOffset);
    }

    [Fact]
    public void EasyPopZonesPopAndFadeScenerySlideDoorsAndOpenASharedBarrierOnlyWhereTheirZonesMeet()
    {
        NewGame();
        var barrier = GameObject.Find("SharedBarrier").transform;
        // The for statement calls Host.Frame after each assert, so the barrier is checked on each
        // of 900 frames.
        for (int i = 0; i < 900; i++, Host.Frame()) Assert.Equal(0f, barrier.position.y, 2);   // the player away, the factory passing by
        var house = GameObject.Find("EPZoneHouse").transform;
        Assert.False(house.Find("HouseInterior").gameObject.activeSelf);
        // Inside the house's zone the interior shows while the outer model and wall hide.
        Stand(92, 50);
        Host.Run(1.5f);
        Assert.True(house.Find("HouseInterior").gameObject.activeSelf);
        Assert.False(house.Find("HouseLOD").gameObject.activeSelf);
        Assert.False(house.Find("HouseWall").gameObject.activeSelf);
        // At z 57 the sliding door rises to 3 and the house goes back to its outer model.
        Stand(92, 57);
        Host.Run(1.5f);
        Assert.Equal(3f, GameObject.Find("SlidingDoor").transform.position.y, 2);
        Assert.False(house.Find("HouseInterior").gameObject.activeSelf);
        Assert.True(house.Find("HouseLOD").gameObject.activeSelf);
        // At z 64 neither the barrier nor the sliding door is raised; at z 65.5, where the zones
        // meet, the barrier rises to 3.
        Stand(92, 64);
        Host.Run(1.5f);
        Assert.Equal(0f, GameObject.Find("SharedBarrier").transform.position.y, 2);
        Assert.Equal(0f, GameObject.Find("SlidingDoor").transform.position.y, 2);
        Stand(92, 65.5f);
        Host.Run(1.5f);
        Assert.Equal(3f, GameObject.Find("SharedBarrier").transform.position.y, 2);
    }

    [Fact]
    public void AcademyPortalsOpenWithThePortalKeyAndTheThirdMovesThePortalsTaskOn()
    {
        NewGame();
        Use(97, 37);
        // Without the portal key the portal is refused.
        Assert.Equal("You need a portal key.", Note);
        Use(93, 37);
        Host.Step("Cancel");
        // Taking the key at (93, 37) sets the portals task to stage 10.
        Assert.Equal(10, DelusionTasks.Instance.GetPlayerTask("academyPortals").activeStage.stageID);
        Use(97, 37);
        Assert.Equal("The portal key activates the portal.", Note);
        Assert.True(Fact("AcademyPortal_IsActive"));
        Assert.True(GameObject.Find("AcademyPortal").transform.Find("PortalGlow").gameObject.activeSelf);
        // The portals at z 42 and 47 follow; the third one moves the task to stage 20 and sets its
        // completion fact.
        Use(97, 42);
        Use(97, 47);
        Assert.True(Fact("ClockworkPortal_IsActive"));
        Assert.Equal(20, DelusionTasks.Instance.GetPlayerTask("academyPortals").activeStage.stageID);
        Assert.True(Fact("academyPortalsComplete"));
    }

    [Fact]
    public void RuinsFadeUpAsThePlayerComesNearAndDownAsThePlayerLeaves()
    {
        NewGame();
        var wall = Find<MeshRenderer>("RuinWall").material;
        // Far away the ruin wall is fully transparent.
        Assert.Equal(0f, wall.color.a);
        Stand(95, 85);
        // Near it the alpha reaches 1 within 2.1 s; after stepping back to z 75 it is mid-fade at
        // 0.2 s and back to 0 two seconds later.
        Host.Run(2.1f);
        Assert.Equal(1f, wall.color.a, 3);
        Stand(95, 75);
        Host.Run(0.2f);
        Assert.InRange(wall.color.a, 0.01f, 0.99f);
        Host.Run(2f);
        Assert.Equal(0f, wall.color.a, 3);
    }

    [Fact]
    public void AFlareSetsItsAnimatorOnStartAndHidesWhenItsBurstEnds()
    {
        StartNewGame();
        // Transform.Find also finds inactive children, so the flare can be reached even when
        // hidden.
        var flare = GameObject.Find("World").transform.Find("Flare").gameObject;
        var anim = flare.GetComponent<Animator>();
        // On start the flare's animator gets colour 2 and the burst flag and is in its burst
        // state; 1.1 s later the flare is hidden.
        Assert.Equal(2, anim.GetInteger("colour"));
        Assert.True(anim.GetBool("burst"));
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("burst"));
        Host.Run(1.1f);
        Assert.False(flare.activeSelf);
    }

    [Fact]
    public void TheJournalsTooltipsShowItemsQuestsAndStatsAndItsUseButtonUsesTheItem()
    {
        NewGame();
        TakeJournal();
        // The items at (93, 37) and (93, 44) are taken, each popup closed.
        foreach (var z in new[] { 37, 44 }) { Use(93, z); Host.Step("Cancel"); }
        var info = Find<InfoContextual>("ItemInfo");
        Host.Step("Inventory");
        Host.Step("click DelusionInventory.SwitchToKeys");
        // The hover targets the slot that holds the item, found by its id.
        Host.Step($"click {SlotOf("portalKey")}.OnPointerEnter Left");
        Assert.Equal("Portal Key", info.ItemNameText.text);
        Assert.Equal("Opens the academy portals.", info.ItemDescriptionText.text);
        Host.Step("click InfoContextual.UseItemButton");
        // The portal key is not usable, so the use button only shows a note.
        Assert.Equal("This item cannot be used.", Note);
        Host.Step("click DelusionCharPanels.ActivatePanel quest");
        Host.Step("click SmallSlot0.OnPointerEnter Left");
        Assert.Equal("Open the Academy Portals", info.ItemNameText.text);
        Assert.Equal("Open the three academy portals with the portal key.", info.questDescriptionText.text);
        Host.Step("click DelusionCharPanels.ActivatePanel character");
        Host.Step("click StatSlot0.OnPointerEnter Left");
        // The character panel's first stat shows the Might story, the first choice made at
        // creation, as title and text.
        string Story(bool title) => DelusionTextFiles.Instance.GetText(DelusionBooks.Instance.GetCoreStatStory(CharBackstoryStat.Might, title));
        Assert.Equal(Story(true), info.ItemNameText.text);
        Assert.Equal(Story(false), info.questDescriptionText.text);

        Host.Step("click DelusionCharPanels.ActivatePanel inventory");
        Host.Step("click DelusionInventory.SwitchToUseables");
        Host.Step($"click {SlotOf("potionHealth")}.OnPointerEnter Left");
        Assert.Equal("Health Potion", info.ItemNameText.text);
        Host.Step("click InfoContextual.UseItemButton");
        // The potion is used from the tooltip: the game stays running and no potion is left.
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.Null(DelusionInventory.Instance.GetItemFromInvAnyRarity("potionHealth"));
    }

    /// <summary>
    /// The ?. skips empty slots; First throws if no slot holds the item.
    /// </summary>
    static string SlotOf(string item) => UnityEngine.Object.FindObjectsOfType<SlotInventory>().First(s => s.itemInst?.itemInstanceID == item).name;

    /// <summary>Takes the journal from its desk (the journal's area) and closes the new item's popup.</summary>
    static void TakeJournal()
    {
        // The journal is found by its trigger's item id rather than a fixed spot, and Use stands 3
        // m short of it on z.
        var journal = UnityEngine.Object.FindObjectsOfType<ItemObjectTrigger>().First(t => t.itemInstance.itemInstanceID == "journal").transform.position;
        Use(journal.x, journal.z - 3);
        Host.Step("Cancel");
    }

    [Fact]
    public void AWebLinkOpensItsPageAndReleasingTheMouseClearsTheUISelection()
    {
        NewGame();
        var log = new System.Collections.Generic.List<string>();
        // Every log line is kept; the host logs the OpenURL call, so the test checks the log for
        // the page's address.
        StandInHost.Log = log.Add;
        Host.Step("click WebLink.OpenLink");
        Assert.Contains("Application.OpenURL: https://store.steampowered.com/app/1050210/Dread_Delusion/", log);

        TakeJournal();
        Host.Step("Inventory");
        Host.Step("click DelusionCharPanels.ActivatePanel quest");
        // Opening the quest panel leaves a UI object selected, and a mouse release clears it.
        Assert.NotNull(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Host.Step("mouse");
        Assert.Null(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }
}
