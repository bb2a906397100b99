// The main scene's objects for dialogue, tasks, triggers and books (x 60..69), as a root "DialogueArea" whose
// references the scene sets here. Use targets stand at z 4 in their own lane (x), so the player uses one by standing
// in its lane at z 2 and facing +z: the warden (60) and the steward (61; the inn bed he rents for a day is at 69, z 20,
// behind its room door at z 16) to talk to, the town crier picked by task stage who speaks when walked up to (62, z 12..15), a gate the player walks into
// (63, z 8), the shrine, the bell rope, the bell and the lever (64..67), a book (68) and a note (69); the objects that
// the world state, facts and tasks switch stand at z 20 and 24, out of the lanes' way.
using UnityEngine;

public static class WorldDialogue
{
    static Transform area;

    public static void Build(GameObject world)
    {
        // The area is a root of its own, not under World. Place parents here, so every Place call
        // must come after this line. A later Build replaces the area.
        area = new GameObject("DialogueArea").transform;

        var warden = Npc("Warden", 60, "WardenTalk", "NPC_WARDEN");
        warden.nameRevealedOnFact = "WardenNameKnown";

        var steward = Npc("Steward", 61, "StewardTalk", "NPC_STEWARD");
        steward.newWorldState = CharWorldState.Tutorial;
        // The follower gets both the turning body (the NPC's parent) and the talking child.
        steward.enemyController = WorldEnemies.Follower(steward.transform.parent.gameObject, steward.gameObject);
        steward.gameObject.AddComponent<ShopSpeaker>();
        var bed = Place("InnBed", 69, 20).AddComponent<RestableBed>();
        // The inn bed's collider is solid, not a trigger, and is tagged for PlayerRaycast to use
        // it as a bed.
        Collider(bed.gameObject, "RayTrigBed", false);
        bed.bedResetType = RestableBed.BedResetType.resetsAfterDay;
        // The room door is parented to World, not the DialogueArea. At z 16 it stands between the
        // lane and the bed at z 20.
        bed.barredDoor = WorldObjects.Doorway("InnRoomDoor", 16, DoorsDelusionStats.IsLocked.Barred, 69, world.transform).GetComponent<DoorsDelusion>();
        bed.barredDoor.transform.rotation = Quaternion.Euler(0, 180, 0);   // its front to the lane: barred from the room's side
        var deal = steward.gameObject.AddComponent<CharTransaction>();
        // The steward's deal costs 5 coins and is tied to the inn bed. That bed resets after a
        // day, unlike the free character-area bed.
        deal.coinCost = 5;
        deal.restableBedScript = bed;

        // the crier: the picker shows the greeting (once) until the watch's bell has rung (stage 20 or more), then the news
        // (while the bell's fact holds, once a load)
        var crier = Place("Crier", 62, 15).AddComponent<DialoguePicker>();
        crier.taskToCheck = "wardenWatch";
        crier.stageOrMore = 20;
        // Substring(5) strips the first five characters, so "CrierHello" gives the name "Crier" +
        // "Hello". A dialogue title shorter than five characters would throw.
        crier.dialogueTrigger0 = Crier(crier.transform, "CrierHello", t => { t.onlyTriggersOnce = true; t.factToCheck = "CrierGreeted"; });
        // The chained assignment sets softTrigger and onlyTriggersOnFact to true.
        crier.dialogueTriggerStageOrMore = Crier(crier.transform, "CrierNews", t => { t.softTrigger = t.onlyTriggersOnFact = true; t.factMustBeTrue = "BellRung"; });
        var approach = Place("CrierSquare", 62, 12).AddComponent<ProximityTrigger>();
        // The square's 1.5 m radius override sits 3 m short of the crier at z 15.
        approach.TriggerRadiusOverride = 1.5f;

        // the gate: walking in starts the academy task, moves the world state on, swaps objects, opens the portal's
        // animator and plays music; walking out closes it again
        var portal = Place("HallowPortal", 63, 20).AddComponent<TransitAcademyPortal>();
        portal.academyPortalType = AcademyPortalType.HallowPortal;
        portal.portalAnim = portal.gameObject.AddComponent<Animator>();
        portal.activateAudio = portal.gameObject.AddComponent<AudioSource>();
        portal.spawnPointTransform = Place("HallowPortalSpawn", 63, 18).transform;
        // The spawn is raised 1 m, so the player arrives at (63, 1, 18).
        portal.spawnPointTransform.position += new Vector3(0, 1, 0);
        world.GetComponent<SpawnPointManager>().academyPortals.Add(portal);
        var gate = Place("Gate", 63, 8);
        // The gate uses a collider with no tag, so it is walked into, not used by raycast.
        Collider(gate, null, true);
        var gateTask = gate.AddComponent<SimpleTaskTrigger>();
        gateTask.taskID = "academyEntry";
        gateTask.taskStage = 10;
        var enter = gate.AddComponent<TriggerOnPlayerEnter>();
        enter.taskTrig = gateTask;
        enter.setsNewWorldState = true;
        enter.newCharWorldState = CharWorldState.Tutorial;
        // The torch starts inactive and the bars start active, so entering the gate swaps the two.
        enter.objectsToTurnOn = new[] { Place("GateTorch", 63.5f, 20, false) };
        enter.objectsToTurnOff = new[] { Place("GateBars", 63.8f, 20) };
        enter.animatorsToSetBool = new[] { Place("GateDoor", 62.5f, 20).AddComponent<Animator>() };
        enter.animBoolOrTriggerString = "open";
        enter.objToMessage = portal.gameObject;
        enter.musicToPlay = new AudioClip { name = "GateTheme" };
        var square = Place("GateSquare", 63, 10);
        Collider(square, null, true);
        square.AddComponent<PlayerColliderTrigger>();

        // use triggers: the shrine lights its flame, the bell rope pulls the lever, the bell rings for the warden's watch
        var shrine = Usable("Shrine", 64).AddComponent<TriggerWithScript>();
        shrine.objectsToTurnOn = new[] { Place("ShrineFlame", 64, 20, false) };
        shrine.animatorsToSetBool = new[] { shrine.gameObject.AddComponent<Animator>() };
        shrine.boolOrTrigger = TriggerWithScript.BoolOrTrigger.Trigger;
        shrine.animBoolOrTriggerString = "lit";
        shrine.audioSourcesToPlay = new[] { shrine.gameObject.AddComponent<AudioSource>() };
        // The lever is built before the rope, because the rope's message target is the lever's
        // object.
        var lever = Usable("Lever", 67).AddComponent<DelusionLever>();
        lever.leverResetType = DelusionLever.LeverResetType.PlayerCanToggle;
        lever.leverAnim = lever.gameObject.AddComponent<Animator>();
        lever.leverAnim.Play("lever_Ready");
        lever.leverAudio = lever.gameObject.AddComponent<AudioSource>();
        lever.triggerWithScript = Place("Sluice", 67, 20).AddComponent<TriggerWithScript>();
        lever.triggerWithScript.triggerType = TriggerWithScript.TriggerType.DialogueTrigger;
        lever.triggerWithScript.objectsToTurnOff = new[] { Place("SluiceGate", 67.5f, 20) };
        // The rope sends "PullLever" to the lever's object, so using the rope acts on the lever.
        var rope = Usable("BellRope", 65).AddComponent<TriggerSendMessage>();
        rope.objWithScript = lever.gameObject;
        rope.messageToSend = "PullLever";
        var bell = Usable("Bell", 66);
        bell.AddComponent<SimpleQuestUseTrig>();
        // No QuestObject is added here. This reads the one the bell has once SimpleQuestUseTrig is
        // on it.
        var bellQuest = bell.GetComponent<QuestObject>();
        bellQuest.TaskID = "wardenWatch";
        // Stage 20 is the value the crier's stageOrMore and BellWatchers' stagesWhenActive check.
        // Ringing the bell switches both.
        bellQuest.TaskStage = 20;
        bellQuest.TaskPopup = true;

        var book = Usable("Book", 68).AddComponent<BookUse>();
        book.bookID = "bookWardenLog";
        book.bookState = BookState.SingleText;
        book.bookAnim = book.gameObject.AddComponent<Animator>();
        book.lookTarget = Eye(book.transform);
        var note = Usable("Note", 69).AddComponent<MessageTrigger>();
        note.titleID = "MSG_EXAMPLE_TITLE";
        note.descriptionID = "MSG_EXAMPLE_TEXT";

        // objects switched by facts, task stages and the world state (TriggerByRest holds the last until a rest)
        Switch("WatchBanner", 60, t => { t.factCnd.factToCheck = "WatchTaken"; });
        // As an Int fact, wardenWatch activates the lantern only while its value is greater than
        // 10.
        Switch("WatchLantern", 60.5f, t => { t.factCnd.factType = TriggerByFactOrTask.TypeOfFact.Int; t.factCnd.factToCheck = "wardenWatch"; t.factCnd.activeIfGreaterInt = 10; });
        Switch("AcademyFlag", 61.5f, t => t.typeOfTrigger = TriggerByFactOrTask.FactOrTask.CharWorldState).worldState = CharWorldState.Tutorial;
        // The reward is shown at task stages 20 and 30 only. The TriggerByRest holds that state
        // until a rest.
        var reward = Switch("WardenReward", 62, t => { t.typeOfTrigger = TriggerByFactOrTask.FactOrTask.Task; t.taskCnd.taskToCheck = "wardenWatch"; t.taskCnd.stagesWhenActive = new[] { 20, 30 }; });
        reward.triggerByRest = reward.gameObject.AddComponent<TriggerByRest>();
        var byTask = Place("BellWatchers", 64.5f, 20).AddComponent<TriggerByTask>();
        byTask.taskToCheck = "wardenWatch";
        byTask.stagesWhenActive = new[] { 20 };
        byTask.objectsOnWhenActive = new[] { Place("Watchers", 65.5f, 20, false) };
    }

    /// <summary>The boot scene's part: the text database with the NPCs' tagged text, and the dialogue panel laid out in
    /// the journal's speech panel as the scene has it (text, reply buttons, scroll arrows and the back/exit/trade
    /// buttons in the parts that DelusionCharPanels shows and hides, each button and text a part of its own).</summary>
    public static void BuildBoot(GameObject root)
    {
        var texts = root.GetComponentInChildren<DelusionTextFiles>();
        texts.TextDB = ScriptableObject.CreateInstance<TextDatabase>();
        // Only the "NPC1" tag is mapped, so only text tagged NPC1 comes from Text/TaggedText_NPC1.
        texts.TextDB.TaggedAssets.Add(new TagToTextSet { Tag = "NPC1", TxtAsset = Resources.Load<TextAsset>("Text/TaggedText_NPC1") });

        var panels = root.GetComponentInChildren<DelusionCharPanels>();
        var dialogue = root.GetComponentInChildren<DelusionDialogueNEW>();
        // The chained assignments store each part in both the panel controller and
        // DelusionCharPanels. Both fields point at the same object.
        var panel = dialogue.DialogueControllerPanel = Part("DialoguePanel", dialogue.gameObject).AddComponent<DialoguePanelController>();
        var speech = panel.MainPanel = panels.speechPanel = Part("speechPanel", panels.gameObject);
        panel.DialogueText = Part("DialogueText", panels.dialogueText = Part("dialogueText", speech)).AddComponent<TMPro.TextMeshProUGUI>();
        panel.CharacterName_Txt = Part("CharacterName_Txt", panel.CharacterNamePanel = Part("CharacterNamePanel", speech)).AddComponent<TMPro.TextMeshProUGUI>();
        panels.dialogueChoices = Part("dialogueChoices", speech);
        panel.DialogueChoice1_Btn = Button("DialogueChoice1_Btn", panels.dialogueChoices, out panel.DialogueChoice1_Txt);
        panel.DialogueChoice2_Btn = Button("DialogueChoice2_Btn", panels.dialogueChoices, out panel.DialogueChoice2_Txt);
        panel.DialogueChoice3_Btn = Button("DialogueChoice3_Btn", panels.dialogueChoices, out panel.DialogueChoice3_Txt);
        var arrows = panel.ChoiceArrowsPanel = panels.choiceArrows = Part("choiceArrows", speech);
        // The arrow and action buttons' labels are discarded. Only the three choice buttons keep
        // their text field.
        panel.DialogueChoiceUp_Btn = Button("DialogueChoiceUp_Btn", arrows, out _);
        panel.DialogueChoiceDn_Btn = Button("DialogueChoiceDn_Btn", arrows, out _);
        var options = panel.SpeechActionsPanel = panels.dialogueOptions = Part("dialogueOptions", speech);
        panel.SpeechBack_Btn = Button("SpeechBack_Btn", options, out _);
        panel.SpeechExit_Btn = Button("SpeechExit_Btn", options, out _);
        panel.SpeechTrade_Btn = Button("SpeechTrade_Btn", options, out _);
    }

    static GameObject Part(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static UnityEngine.UI.Button Button(string name, GameObject parent, out TMPro.TextMeshProUGUI label)
    {
        var button = Part(name, parent);
        label = Part("Label", button).AddComponent<TMPro.TextMeshProUGUI>();
        return button.AddComponent<UnityEngine.UI.Button>();
    }

    /// <summary>
    /// Every object placed here is at ground height (y 0) in world space under the area. An
    /// inactive one stays so until something turns it on.
    /// </summary>
    static GameObject Place(string name, float x, float z, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(area, false);
        go.transform.position = new Vector3(x, 0, z);
        go.SetActive(active);
        return go;
    }

    static void Collider(GameObject go, string tag, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        // The box is raised 1.5 m, so its 3 m height runs from the ground to 3 m. Triggers are 0.6
        // × 3 × 1; solid use targets are 0.8 × 3 × 0.8.
        box.center = new Vector3(0, 1.5f, 0);
        box.size = trigger ? new Vector3(0.6f, 3, 1) : new Vector3(0.8f, 3, 0.8f);
        box.isTrigger = trigger;
        // A null tag leaves the default tag and layer, so PlayerRaycast's tags do not match the
        // gate or the square.
        if (tag == null) return;
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
    }

    static GameObject Usable(string name, float x)
    {
        var go = Place(name, x, 4);
        Collider(go, "RayTrig", false);
        return go;
    }

    /// <summary>An NPC as the game's prefabs hold one: a body that turns, with the talking child (collider tagged
    /// RayTrigTalk) and the point the player's view is drawn to.</summary>
    static NPCBase Npc(string name, float x, string dialogue, string nameTag, Transform parent = null, float z = 4)
    {
        var body = Place(name, x, z);
        // worldPositionStays is true here, so a crier variant keeps its world place at (62, 15)
        // when moved under the picker.
        if (parent != null) body.transform.SetParent(parent, true);
        var child = new GameObject(name + "NPC");
        child.transform.SetParent(body.transform, false);
        Collider(child, "RayTrigTalk", false);
        var npc = child.AddComponent<NPCBase>();
        npc.NPCTag = name;
        npc.dialogueTitle = dialogue;
        npc.NPC_NameTag = nameTag;
        npc.lookTarget = Eye(child.transform);
        return npc;
    }

    /// <summary>The point the player's view is drawn to, at eye height.</summary>
    static Transform Eye(Transform parent)
    {
        var eye = new GameObject("LookTarget").transform;
        eye.SetParent(parent, false);
        // 2.6 m above the object matches the gate keeper's Head in WorldObjects.
        eye.localPosition = new Vector3(0, 2.6f, 0);
        return eye;
    }

    /// <summary>One of the crier's variants: the crier and the trigger sphere around it that makes it speak.</summary>
    static GameObject Crier(Transform picker, string dialogue, System.Action<ProximityDialogueTrigger> set)
    {
        var npc = Npc("Crier" + dialogue.Substring(5), 62, dialogue, "NPC_CRIER", picker, 15);
        // The proximity trigger and its 2.5 m sphere sit on the body (the NPC's parent), not on
        // the talking child.
        var trigger = npc.transform.parent.gameObject.AddComponent<ProximityDialogueTrigger>();
        trigger.conversationToTrigger = npc;
        var sphere = trigger.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 2.5f;
        sphere.isTrigger = true;
        set(trigger);
        return trigger.gameObject;
    }

    static TriggerByFactOrTask Switch(string name, float x, System.Action<TriggerByFactOrTask> set)
    {
        // The switch stands at z 24. Its object starts inactive at z 20 at the same x.
        var trigger = Place(name + "Switch", x, 24).AddComponent<TriggerByFactOrTask>();
        trigger.objectsOnWhenActive = new[] { Place(name, x, 20, false) };
        set(trigger);
        return trigger;
    }
}
