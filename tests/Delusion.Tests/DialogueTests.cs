// E1-E9: dialogue, NPCs, tasks, quest events, world triggers and books, played in the main scene's dialogue area
// (example/DelusionHost/WorldDialogue.cs, x 60..69): each use target stands at z 4 in its lane x.
using UnityEngine;
using Xunit;

public class DialogueTests : GameTest
{
    /// <summary>
    /// Each quest-object report as "id type", filled by the listener that Enter adds. xUnit creates
    /// a new instance for each test, so every test starts with an empty list.
    /// </summary>
    readonly List<string> questEvents = new List<string>();

    /// <summary>A new game with its character made, standing at the dialogue area's entry (60, 0) facing +z (the walk
    /// there from the start crosses other areas and is left out).</summary>
    void Enter()
    {
        StartNewGame();
        Host.Run(2f);
        Host.Step("Cancel");
        // Picks the first creation button all three times. It then teleports the player rather
        // than walking, so the character's choices do not affect the area's tests.
        for (int i = 0; i < 3; i++) Host.Step("click DelusionBooks.CharCreateBtn_One");
        DelusionQuest.Instance.QuestObjectCalled.AddListener((id, type) => questEvents.Add(id + " " + type));
        Player.transform.position = new Vector3(60, 1, 0);
    }

    /// <summary>Walks (Move held) back to the aisle at z 2 in front of the use targets, along it to lane x, then up to z.</summary>
    void WalkTo(float x, float z)
    {
        // Going back to z 2 first keeps every lateral move on the aisle in front of the use
        // targets, so the player never walks through a target. Only the last leg heads toward z.
        Walk(2, 2);
        Walk(0, x);
        Walk(2, z);
    }

    void Walk(int axis, float to)
    {
        float At() => axis == 0 ? Player.transform.position.x : Player.transform.position.z;
        // The sign gives the direction. For example, from z 0 to 2 it is +1, so "Move 0 1" is held
        // until z reaches 2. A sign of 0 means the player is already there and nothing is pressed.
        int s = System.Math.Sign(to - At());
        if (s == 0) return;
        Host.Step(axis == 0 ? $"Move {s} 0" : $"Move 0 {s}");
        // Stops as soon as the position reaches or passes the target, or after 600 frames. It can
        // overshoot by up to one frame's movement, which is why later checks of position use
        // ranges.
        for (int i = 0; i < 600 && (to - At()) * s > 0; i++) Host.Frame();
        Host.Step("Move 0 0");
    }

    /// <summary>
    /// Stops in the aisle at z 2, two units short of the target at z 4, and interacts from there.
    /// </summary>
    void Use(float lane) { WalkTo(lane, 2); Host.Step("Interact"); }

    /// <summary>Confirm shows the whole page, Confirm again goes on.</summary>
    void Read() { Host.Step("Confirm"); Host.Run(0.6f); Host.Step("Confirm"); Host.Run(0.1f); }

    /// <summary>
    /// Reply numbers count the buttons as they are shown, 1 to 3. After the list is scrolled down,
    /// Reply(3) means whatever is now in the third button.
    /// </summary>
    void Reply(int button) => Host.Step($"click DialogueChoice{button}_Btn.onClick");

    void Leave() => Host.Step("click SpeechExit_Btn.onClick");

    /// <summary>Takes the warden's watch: talks, reads both pages, asks for work and leaves.</summary>
    void TakeWatch() { Use(60); Read(); Read(); Reply(2); Leave(); }

    /// <summary>Rings the bell (the watch's stage 20, with its quest note) and closes the note.</summary>
    void RingBell() { Use(66); Host.Step("Cancel"); }

    /// <summary>The labels of the reply buttons shown.</summary>
    static string[] Choices => new[] { (Panel.DialogueChoice1_Btn, Panel.DialogueChoice1_Txt), (Panel.DialogueChoice2_Btn, Panel.DialogueChoice2_Txt),
        (Panel.DialogueChoice3_Btn, Panel.DialogueChoice3_Txt) }.Where(c => c.Item1.gameObject.activeSelf).Select(c => c.Item2.text).ToArray();

    static DialoguePanelController Panel => DelusionDialogueNEW.Instance.DialogueControllerPanel;
    static string Said => Panel.DialogueText.text;
    static DelusionManager.GameState State => DelusionManager.Instance.CurrentGameState;
    /// <summary>
    /// The return value of GetFact is ignored. For a key that was never set, these give whatever
    /// GetFact leaves in v.
    /// </summary>
    static bool Fact(string key) { DelusionSave.Instance.Facts.GetFact(key, out bool v); return v; }
    static int IntFact(string key) { DelusionSave.Instance.Facts.GetFact(key, out int v); return v; }

    [Fact]
    public void TalkingToTheWardenPagesRepliesAndLeaves()
    {
        Enter();
        Use(60);
        Assert.Equal(DelusionManager.GameState.SPEECH, State);
        Assert.Equal("Hello, traveller.", Said);
        Assert.Equal("Stranger", Panel.CharacterName_Txt.text);
        // Two reads take the warden through both greeting pages to the question with replies.
        Read();
        Assert.Equal("I keep the watch over this gate.", Said);
        Read();
        Assert.Equal("What do you want?", Said);
        Assert.Equal("Any work for me?", Panel.DialogueChoice2_Txt.text);

        Reply(2);
        Assert.Equal("Ring the bell at the altar.", Said);
        // Asking for work starts the wardenWatch task at stage 10 while the talk is still open.
        Assert.Equal(10, DelusionTasks.Instance.GetPlayerTask("wardenWatch").activeStage.stageID);
        Reply(1);
        Assert.Equal("I am Aldric, warden of Hallow.", Said);
        Assert.True(Fact("WardenNameKnown"));
        // The name shown changes as soon as WardenNameKnown is set, within the same talk.
        Assert.Equal("Aldric the Warden", Panel.CharacterName_Txt.text);

        Leave();
        Assert.Equal(DelusionManager.GameState.RUNNING, State);
        // The talk reports one quest event in total, even with several pages and replies.
        Assert.Equal(new[] { "WardenNPC Talk" }, questEvents);
    }

    [Fact]
    public void HiddenRepliesBranchesAndTextsFollowTheFacts()
    {
        Enter();
        Use(60); Read(); Read();
        Assert.Equal(new[] { "Tell me about this place.", "Any work for me?", "Goodbye." }, Choices);
        Reply(1);
        Assert.True(Fact("AskedWarden"));
        Assert.Equal("This is Hallow. Mind the goblins.", Said);
        Read();
        Assert.Equal("What do you want?", Said);      // branch on WatchTaken: false, back to the questions
        Reply(2);
        Reply(2);                                     // "Goodbye." ends the talk
        Assert.Equal(DelusionManager.GameState.RUNNING, State);

        Use(60); Read(); Read();
        // With WatchTaken set, "Any work for me?" is hidden and "Goodbye." moves up to the second
        // button.
        Assert.Equal(new[] { "Tell me about this place.", "Goodbye." }, Choices);
        Reply(1); Read();
        Assert.Equal("Off you go, the bell awaits.", Said);   // WatchTaken: true
        Read();
        Assert.Equal(DelusionManager.GameState.RUNNING, State);

        RingBell();
        Use(60); Read(); Read();
        Assert.Equal("So the bell has rung. Well done.", Said);
        // After the bell a third reply appears between the other two.
        Assert.Equal(new[] { "Tell me about this place.", "I rang the bell.", "Goodbye." }, Choices);
    }

    [Fact]
    public void TheCrierSpeaksOnceWhenWalkedUpToAndTellsTheNewsOnceTheBellHasRung()
    {
        Enter();
        WalkTo(62, 12.5f);
        Assert.Contains("CrierSquare Approach", questEvents);
        Assert.Equal(DelusionManager.GameState.SPEECH, State);
        Assert.Equal("Hear ye! Welcome to Hallow!", Said);
        Read();
        Assert.True(Fact("CrierGreeted"));
        // Stepping back and walking up again does not start the crier's speech a second time,
        // because CrierGreeted is set.
        Walk(2, 8);
        Walk(2, 12.5f);
        Assert.Equal(DelusionManager.GameState.RUNNING, State);

        TakeWatch();
        RingBell();
        // Ringing the bell removes the CrierHello object. The next approach then gives the news
        // line instead of the greeting.
        Assert.False(GameObject.Find("CrierHello"));
        WalkTo(62, 12.5f);
        Assert.Equal("Hear ye! The warden's bell has rung!", Said);
    }

    [Fact]
    public void TheWardensWatchIsGivenAdvancedAndCompletedAndTheJournalListsIt()
    {
        Enter();
        var inventory = DelusionInventory.Instance;
        // A journal is stored so that the quest list can be opened. The trinket is stored because
        // completing the task must take it away.
        foreach (var item in new[] { "journal", "trinket" }) inventory.StoreItem(inventory.CreateItem(item, ItemRarity.Poor, 1), ItemPopupMode.ForceNote);
        int updates = 0;
        DelusionTasks.Instance.OnTaskUpdated += () => updates++;
        TakeWatch();
        var task = DelusionTasks.Instance.GetPlayerTask("wardenWatch");
        Assert.True(Fact("wardenWatch") && Fact("WatchTaken"));
        // The key wardenWatch is read both as a bool, which is true, and as an int, which holds
        // the stage number 10.
        Assert.Equal(10, IntFact("wardenWatch"));
        Host.Step("Inventory");
        // One step left from the inventory reaches the journal, which lists the taken task as its
        // only entry.
        Host.Step("PanelLeft");
        int Listed() => inventory.smallGridDisplaySlots.Count(slot => slot.activeSelf);
        Assert.Equal(1, Listed());
        Host.Step("Cancel");

        int coin = DelusionStats.Instance.characterStats.coin;
        // The newest write time of any file under dataPath, taken before the bell. A later time
        // after ringing shows that the bell stage saved the game.
        var saves = System.IO.Directory.GetFiles(dataPath, "*", System.IO.SearchOption.AllDirectories).Max(System.IO.File.GetLastWriteTimeUtc);
        RingBell();
        Assert.Equal(20, task.activeStage.stageID);
        Assert.True(Fact("BellRung"));
        // The bell stage pays 5 coin. Completing the task pays 10 more, for the 15 asserted after
        // the report.
        Assert.Equal(coin + 5, DelusionStats.Instance.characterStats.coin);
        Assert.True(System.IO.Directory.GetFiles(dataPath, "*", System.IO.SearchOption.AllDirectories).Max(System.IO.File.GetLastWriteTimeUtc) > saves);

        Use(60); Read(); Read();
        Reply(2);                                     // "I rang the bell.": the task's last stage, with its note
        Assert.Equal(DelusionManager.GameState.BOOK, State);
        Assert.Equal("You reported to the warden.", DelusionBooks.Instance.questNote_Text.text);
        Host.Step("Cancel");
        Assert.True(task.isComplete);
        // On completion the running task's facts are cleared and the completion facts are set in
        // their place.
        Assert.False(Fact("wardenWatch") || Fact("BellRung"));
        Assert.True(Fact("wardenWatchComplete") && Fact("WatchDone"));
        Assert.Equal(coin + 15, DelusionStats.Instance.characterStats.coin);
        Assert.NotNull(inventory.GetItemFromInventory("potionHealth", ItemRarity.Fine));
        Assert.Null(inventory.GetItemFromInvAnyRarity("trinket"));
        Assert.Equal(1, DelusionStats.Instance.CheckFactionRepAsInt(Factions.Union));
        // Three updates: one when the task is given, one at the bell, one on completion.
        Assert.Equal(3, updates);

        Host.Step("Inventory");                          // the journal opens on its last panel, the quests
        Assert.Equal(0, Listed());
        // The completed task no longer shows under the default subcategory and is listed under
        // subcategory two.
        Host.Step("click DelusionCharPanels.SelectSubCatTwo true");
        Assert.Equal(1, Listed());
    }

    [Fact]
    public void TheStewardsRepliesOpenShopWorkbenchAndAlchemyMoveTheWorldOnTakeAnItemAndSendToThePortal()
    {
        Enter();
        var inventory = DelusionInventory.Instance;
        inventory.StoreItem(inventory.CreateItem("trinket", ItemRarity.Poor, 1), ItemPopupMode.ForceNote);
        Use(61);
        Assert.Equal(new[] { "Show me your wares.", "I need a bed.", "I want to work." }, Choices);
        // The down button scrolls the three shown replies by one: the first drops off and
        // "Anything else?" becomes the third.
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Assert.Equal(new[] { "I need a bed.", "I want to work.", "Anything else?" }, Choices);
        // "Anything else?" swaps in a second set of replies, and the replies below are chosen from
        // that set.
        Reply(3);
        Reply(1);                                     // "The inquisition has gone."
        // After the inquisition reply the world state is Tutorial.
        Assert.Equal(CharWorldState.Tutorial, DelusionStats.Instance.GetWorldState());
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Reply(3);
        Reply(2);                                     // "Take this trinket."
        Assert.Null(inventory.GetItemFromInvAnyRarity("trinket"));
        Reply(1);                                     // "Show me your wares."
        Assert.Equal(DelusionGUI.GamePanelState.activeShop, DelusionGUI.Instance.gamePanelState);
        Host.Step("Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, State);

        // Both the workbench and alchemy replies open the same craft panel state. Only the active
        // character panel shows which one was opened.
        foreach (var (reply, panel) in new[] { (1, DelusionCharPanels.ActiveCharacterPanel.craft), (2, DelusionCharPanels.ActiveCharacterPanel.alchemy) })
        {
            Use(61);
            Reply(3);
            Reply(reply);
            Assert.Equal(DelusionGUI.GamePanelState.activeCraft, DelusionGUI.Instance.gamePanelState);
            Assert.Equal(panel, DelusionCharPanels.Instance.activeCharPanel);
            Host.Step("Cancel");
        }

        Use(61);
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Reply(3);
        Assert.Equal(new[] { "The inquisition has gone.", "Take this trinket.", "Send me to the Hallow portal." }, Choices);
        Reply(3);
        Assert.Equal(DelusionManager.GameState.RUNNING, State);
        // The portal reply ends the talk and moves the player to x 63, z 18.
        Assert.Equal((63f, 18f), (Player.transform.position.x, Player.transform.position.z));   // at the portal
    }

    [Fact]
    public void QuestObjectsReportUseTalkAndApproachAndEveryFactChangeIsAnnounced()
    {
        Enter();
        var facts = new List<string>();
        var quest = DelusionQuest.Instance;
        quest.FactUpdated.AddListener(k => facts.Add("updated " + k));
        quest.FactBoolState.AddListener((k, v) => facts.Add($"bool {k} {v}"));
        quest.FactIntState.AddListener((k, v) => facts.Add($"int {k} {v}"));
        quest.FactItemAdded.AddListener(k => facts.Add("added " + k));
        quest.FactItemRemoved.AddListener(k => facts.Add("removed " + k));
        Use(66);
        // Using the bell before the watch is taken reports a Use event but does not create the
        // task.
        Assert.Null(DelusionTasks.Instance.GetPlayerTask("wardenWatch"));   // the bell's stage does not start the task
        TakeWatch();
        WalkTo(62, 11);
        Assert.Equal(new[] { "Bell Use", "WardenNPC Talk", "CrierSquare Approach" }, questEvents);
        // The exact order of fact notices is asserted. Each change sends "updated" first, then its
        // typed state. Adding wardenWatch sends its int and "added", and then a bool and the int
        // again follow.
        Assert.Equal(new[] { "updated WatchTaken", "bool WatchTaken True", "updated wardenWatch", "int wardenWatch 10", "added wardenWatch",
            "updated wardenWatch", "bool wardenWatch True", "updated wardenWatch", "int wardenWatch 10" }, facts);
    }

    [Fact]
    public void WorldObjectsSwitchOnFactsTaskStagesAndTheWorldStateAndAfterARestWhereTheyAsk()
    {
        Enter();
        // Each switch is judged by whether the first object it turns on is active.
        bool On(string name) => GameObject.Find(name + "Switch").GetComponent<TriggerByFactOrTask>().objectsOnWhenActive[0].activeSelf;
        bool Watchers() => GameObject.Find("BellWatchers").GetComponent<TriggerByTask>().objectsOnWhenActive[0].activeSelf;
        Assert.False(On("WatchBanner") || On("WatchLantern") || On("AcademyFlag") || On("WardenReward") || Watchers());
        TakeWatch();
        Assert.True(On("WatchBanner") && On("WatchLantern"));
        RingBell();
        Assert.True(On("WatchLantern") && Watchers());      // the lantern: wardenWatch 20, greater than 10
        Assert.False(On("WardenReward"));                   // stage 20, but waiting for a rest
        // Lane 63 at z 8 is where the gate is entered, as in the gate test. This is what raises
        // the academy flag.
        WalkTo(63, 8);
        Assert.True(On("AcademyFlag"));

        Use(61);
        // The bed costs 5 coin, and the bell stage paid exactly that. The reply below hands it
        // over.
        Reply(2);                                           // "I need a bed." (5 coin, from the bell)
        Reply(1);                                           // "Here is the coin."
        Assert.Equal("Your bed is ready.", Said);
        Leave();
        // The rest spot is at x 69, z 18. Sleeping until night and three more seconds are needed
        // before WardenReward turns on.
        WalkTo(69, 18);
        Host.Step("Interact");
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, DelusionGUI.Instance.gamePanelState);
        Host.Step("click DelusionDayNight.SleepUntilNight");
        Host.Run(3f);
        Assert.True(On("WardenReward"));
    }

    [Fact]
    public void WalkingIntoTheGateStartsATaskMovesTheWorldOnAndSwitchesItsObjectsUntilLeft()
    {
        Enter();
        var gate = GameObject.Find("Gate").GetComponent<TriggerOnPlayerEnter>();
        var square = GameObject.Find("GateSquare").GetComponent<PlayerColliderTrigger>();
        // Lane 63 at z 8 is inside the gate's trigger. The gate starts academyEntry at stage 10
        // and switches its objects, animator bools and message target.
        WalkTo(63, 8);
        Assert.Equal(10, DelusionTasks.Instance.GetPlayerTask("academyEntry").activeStage.stageID);
        Assert.Equal(CharWorldState.Tutorial, DelusionStats.Instance.GetWorldState());
        Assert.True(gate.objectsToTurnOn[0].activeSelf);
        Assert.False(gate.objectsToTurnOff[0].activeSelf);
        Assert.True(gate.animatorsToSetBool[0].GetBool("open"));
        Assert.True(gate.objToMessage.GetComponent<Animator>().GetBool("playerNear"));
        // z 10 lies inside the square's collider. It plays the music checked after the fade time
        // below.
        Walk(2, 10);
        Assert.True(square.playerIsInTrigger);
        Host.Run(1.5f);                                   // the music it plays fades in after the last one fades out
        Assert.Equal("GateTheme", DelusionMusic.Instance.musicLayer.clip.name);

        // Back at z 4 the player has left both triggers. Every gate object and bool is back to how
        // it was, while the world state is still Tutorial.
        Walk(2, 4);
        Assert.False(square.playerIsInTrigger);
        Assert.False(gate.objectsToTurnOn[0].activeSelf);
        Assert.True(gate.objectsToTurnOff[0].activeSelf);
        Assert.False(gate.animatorsToSetBool[0].GetBool("open"));
        Assert.False(gate.objToMessage.GetComponent<Animator>().GetBool("playerNear"));
        Assert.Equal(CharWorldState.Tutorial, DelusionStats.Instance.GetWorldState());
    }

    [Fact]
    public void UsingTheShrineBellRopeBellAndLeverDoesWhatEachNames()
    {
        Enter();
        var played = new List<string>();
        // Records the name of each audio source that plays, so the shrine's sound can be checked.
        StandInHost.AudioPlayed = (source, clip) => played.Add(source.name);
        var shrine = GameObject.Find("Shrine").GetComponent<TriggerWithScript>();
        var lever = GameObject.Find("Lever").GetComponent<DelusionLever>();
        var sluice = lever.triggerWithScript.objectsToTurnOff[0];
        Use(64);
        Assert.True(shrine.objectsToTurnOn[0].activeSelf);
        Assert.True(shrine.animatorsToSetBool[0].GetBool("lit"));
        Assert.Contains("Shrine", played);

        // Lane 65 is the rope. One second later the lever is Pulled and its sluice object is off.
        Use(65);                                            // the rope pulls the lever
        Host.Run(1f);
        Assert.Equal(DelusionLever.LeverState.Pulled, lever.ReturnLeverState());
        Assert.False(sluice.activeSelf);
        Use(66);
        Assert.Equal("Bell Use", questEvents.Last());
        // A second use of a pulled lever resets it and the sluice turns on again at once. After
        // one more second, another use pulls it and the sluice turns off.
        Use(67);                                            // the lever is pulled: using it resets it
        Assert.True(sluice.activeSelf);
        Host.Run(1f);
        Use(67);
        Assert.False(sluice.activeSelf);
    }

    [Fact]
    public void ReadingABookTurnsItsPagesAndRecordsItAndTheNoteShowsItsText()
    {
        Enter();
        var books = DelusionBooks.Instance;
        var cover = GameObject.Find("Book").GetComponent<Animator>();
        // Lane 68 holds the book. Opening it records its id in booksReadList, which is checked
        // below.
        Use(68);
        Assert.Equal(DelusionManager.GameState.BOOK, State);
        Assert.True(cover.GetBool("open"));
        Assert.StartsWith("<b>The Warden's Log</b>", books.page1_Text.text);
        Assert.Contains("bookWardenLog", DelusionStats.Instance.characterStats.booksReadList);
        // The page buttons are checked one frame after opening, not on the same step. On page 1
        // only Right is enabled, and on page 2 only Left.
        Host.Frame();
        Assert.True(books.btn_Right.interactable && !books.btn_Left.interactable);
        Host.Step("click DelusionBooks.BookButtonRight");
        Assert.Equal(2, books.page1_Text.pageToDisplay);
        Assert.True(!books.btn_Right.interactable && books.btn_Left.interactable);
        Host.Step("click DelusionBooks.BookButtonLeft");
        Assert.Equal(1, books.page1_Text.pageToDisplay);
        Host.Step("Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, State);
        Assert.False(cover.GetBool("open"));

        // Lane 69 holds a note. It opens in the BOOK state with its own title and text.
        Use(69);
        Assert.Equal(DelusionManager.GameState.BOOK, State);
        Assert.Equal("A Note", books.questNote_Title.text);
        Assert.Equal("Someone left this note here.", books.questNote_Text.text);
        Host.Step("Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, State);

        GameObject.Find("Book").GetComponent<BookUse>().bookState = BookState.SingleImage;   // the log has no picture: it opens as text
        Use(68);
        Assert.Equal(DelusionManager.GameState.BOOK, State);
        Assert.True(books.page1_Text.gameObject.activeSelf);
    }

    [Fact]
    public void TheStewardTakesTheBedsPriceInAnItemOfAnyRarity()
    {
        Enter();
        var inventory = DelusionInventory.Instance;
        var deal = GameObject.Find("StewardNPC").GetComponent<CharTransaction>();
        // The bed's price is changed to an item, the sword. The sword is stored as Fine, so a
        // match by id with any rarity is what lets the deal go through.
        deal.transactionCost = CharTransaction.TransactionCost.item;
        deal.itemCostID = "sword";
        inventory.StoreItem(inventory.CreateItem("sword", ItemRarity.Fine, 1), ItemPopupMode.ForceNote);
        Use(61);
        Reply(2);                                           // "I need a bed."
        // The reply labels do not change with an item price.
        Assert.Equal(new[] { "Here is the coin.", "Something else." }, Choices);
        Reply(1);
        Assert.Equal("Your bed is ready.", Said);
        Assert.Null(inventory.GetItemFromInvAnyRarity("sword"));
    }

    [Fact]
    public void TheStewardsFollowReplyMakesHimFollowThePlayerAndHeStopsWhileSpokenTo()
    {
        Enter();
        var steward = GameObject.Find("Steward");
        var agent = steward.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Use(61);
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Reply(3);                                           // "Anything else?"
        Host.Step("click DialogueChoiceDn_Btn.onClick");
        Assert.Equal(new[] { "Take this trinket.", "Send me to the Hallow portal.", "Follow me." }, Choices);
        Reply(3);
        Assert.Equal(DelusionManager.GameState.RUNNING, State);
        // Walking to z -4 brings the following steward to about two units behind the player,
        // between z -2.2 and -1.8.
        Walk(2, -4);
        Host.Run(2f);
        Assert.InRange(steward.transform.position.z, -2.2f, -1.8f);      // at his stopping distance from the player
        Host.Step("Interact");
        Host.Run(0.3f);
        // Talking stops his agent, and leaving starts it again. He then follows the player west to
        // x 58 and ends between 58.5 and 60.
        Assert.True(agent.isStopped);                       // spoken to, he stands
        Leave();
        Walk(0, 58);
        Host.Run(2f);
        Assert.False(agent.isStopped);
        Assert.InRange(steward.transform.position.x, 58.5f, 60f);
    }

    [Fact]
    public void AStageRowOfAMistypedTaskLeavesTheLaterTasksAndAStageSetsEachFactItLists()
    {
        var texts = DelusionTextFiles.Instance;
        // Changes the academyEntry row's id and turns the WatchTaken fact list into two facts.
        // This happens before Enter, so the game started there uses the changed texts.
        texts.taskData_allLanguages = new TextAsset(texts.taskData_allLanguages.text
            .Replace("10|academyEntry|", "10|academyEntri|").Replace("|WatchTaken|", "|WatchTaken, WatchSworn|"));
        Host.Step("click DelusionSettings.SetLanguageEnglish");        // the texts parsed again
        Enter();
        TakeWatch();
        // The warden's task, on a later row, still gives stage 10, and its stage sets both facts
        // in the list.
        Assert.Equal(10, IntFact("wardenWatch"));
        Assert.True(Fact("WatchTaken") && Fact("WatchSworn"));
    }

    [Fact]
    public void TheStewardStandsThroughALongTalkAtHisPost()
    {
        Enter();
        var agent = GameObject.Find("Steward").GetComponent<UnityEngine.AI.NavMeshAgent>();
        Use(61);
        Host.Run(41f);                                      // read long: his eight-second idle timer (game time, a fifth in talk) runs out
        Assert.True(agent.isStopped);
        Leave();
        // Half a second after leaving is enough for his agent to move again.
        Host.Run(0.5f);
        Assert.False(agent.isStopped);
    }
}
