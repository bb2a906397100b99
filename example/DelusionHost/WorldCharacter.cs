// The main scene's objects for the character jobs (x 50..59): a death-fall volume and two death respawn points;
// glimmers (x 53) and picks (x 57) to walk into at z -10; a lockpick door (59, 0); lore seals at (50, 4) and
// (50, 8), their lore master and the door it unlocks (50, 16); at z 4, used from z 1: a free bed (53), stat cubes
// that hurt (54), heal (55) and drain mana (56), a kit of sword, drink, potion, spells and perfume (57) and an NPC
// to charm (58; its body turns to the player). Under the root "CharacterArea", whose references are all set here:
// walk-in triggers at z -5 that move the world state on to Tutorial (x 52) and Coll (55), each with an object 3 m
// behind it that listens for it, and one that starts a pact with the goblins (58). BuildJournal adds the journal's
// character tabs with their stat slots and the HUD's buff icons to the boot scene.
using UnityEngine;

public static class WorldCharacter
{
    public static void Build(GameObject world)
    {
        var spawns = world.GetComponent<SpawnPointManager>();
        // Two points are added, but defaultDeathSpawn is reassigned on each pass. It ends as the z
        // 25 point. The names come out as "CharRespawn-8" and "CharRespawn25".
        foreach (var z in new[] { -8f, 25f })
        {
            var point = Place("CharRespawn" + z, world, new Vector3(51, 1, z)).AddComponent<DeathRespawnPoint>();
            point.spawnPointTransform = point.transform;
            spawns.deathRespawnPoints.Add(point);
            spawns.defaultDeathSpawn = point;
        }
        // Trigger returns the BoxCollider, not the object, so .gameObject is needed to add the
        // script beside it.
        Trigger(Place("CharDeathFall", world, new Vector3(58, 1, 20))).gameObject.AddComponent<DeathFallScript>();

        var area = new GameObject("CharacterArea");
        WorldState(area, "CharTutorial", 52, CharWorldState.Tutorial);
        WorldState(area, "CharColl", 55, CharWorldState.Coll);
        var pact = Trigger(Place("CharGoblinPact", area, new Vector3(58, 1, -5))).gameObject;
        // The enter trigger and the task trigger it fires sit on the same object. Entering sets
        // task charGoblinPact to stage 10.
        pact.AddComponent<TriggerOnPlayerEnter>().taskTrig = pact.AddComponent<SimpleTaskTrigger>();
        pact.GetComponent<SimpleTaskTrigger>().taskID = "charGoblinPact";
        pact.GetComponent<SimpleTaskTrigger>().taskStage = 10;

        Pickup(world, "CharGlimmers", new Vector3(53, 1, -10), ItemInstance.InstantUse.Delusion, 3);
        Pickup(world, "CharPicks", new Vector3(57, 1, -10), ItemInstance.InstantUse.Pick, 2);

        // The parent is passed explicitly. WorldObjects.Doorway otherwise falls back to
        // WorldObjects.root, and that is set only when WorldObjects.Build runs, which is later in
        // WorldBuilders.
        Door(world, "CharLockDoor", new Vector3(59, 1, 0), DoorsDelusionStats.IsLocked.Locked);
        var master = Place("CharLoreMaster", world, new Vector3(50, 1, 12)).AddComponent<LoreMaster>();
        // Each seal is created with its loreMaster already set, before the master's
        // requiredTriggers array exists. The two references point both ways.
        master.requiredTriggers = new[] { Seal(world, "CharLoreSealA", new Vector3(50, 1, 4), master), Seal(world, "CharLoreSealB", new Vector3(50, 1, 8), master) };
        master.factToSet = "CharLoreUnsealed";
        // The reward is a child of the master at the master's own position. It starts inactive,
        // and activating it is left to the master.
        master.objectsToActivate = new[] { Place("CharLoreReward", master.gameObject, master.transform.position) };
        master.objectsToActivate[0].SetActive(false);
        master.doorToUnlock = Door(world, "CharLoreDoor", new Vector3(50, 1, 16), DoorsDelusionStats.IsLocked.needItem);

        var bed = Usable(Place("CharBed", world, new Vector3(53, 1, 4)), "RayTrigBed").AddComponent<RestableBed>();
        bed.bedResetType = RestableBed.BedResetType.freeToUse;
        // The bed's barred door is a child of the bed, at z 5, one metre past it. It starts
        // unlocked.
        bed.barredDoor = Door(bed.gameObject, "CharBedDoor", new Vector3(53, 1, 5), DoorsDelusionStats.IsLocked.Unlocked);
        Cube(world, "CharHurtCube", 54, StatTestCubes.DebugStatType.health, -30);
        Cube(world, "CharHealCube", 55, StatTestCubes.DebugStatType.health, 20);
        Cube(world, "CharManaCube", 56, StatTestCubes.DebugStatType.mana, -30);

        // The kit lists six items, each equipped in a different slot, so no two items compete for
        // one slot.
        var kit = Usable(Place("CharKit", world, new Vector3(57, 1, 4)), "RayTrig").AddComponent<TutorialClassInv>();
        kit.classInventory = new[] { Equipped("sword", EquippedSlot.Weapon1), Equipped("wine", EquippedSlot.Useable1), Equipped("potionDef", EquippedSlot.Useable2),
            Equipped("spellHeal", EquippedSlot.Spell1), Equipped("spellDispel", EquippedSlot.Spell2), Equipped("perfume", EquippedSlot.Accessory1) };

        var body = Place("Charmer", world, new Vector3(58, 1, 4));
        // The usable NPC is a child of the body at the same position. Its lookTarget is its own
        // transform, not a raised eye point.
        var charmer = Usable(Place("CharmerNPC", body, body.transform.position), "RayTrigTalk").AddComponent<NPCBase>();
        charmer.NPCTag = "Charmer";
        charmer.dialogueTitle = "CharmerTalk";
        charmer.NPC_NameTag = "NPC_CHARMER";
        charmer.lookTarget = charmer.transform;
        charmer.charm = charmer.gameObject.AddComponent<CharCharm>();
        charmer.charm.charmFactID = "CharmerCharmed";
        charmer.charm.GlimmersGiven = 2;
        charmer.charm.CoinGiven = 5;
    }

    /// <summary>A debug stat cube at (x, 1, 4): its use changes that stat by amount.</summary>
    static void Cube(GameObject world, string name, float x, StatTestCubes.DebugStatType stat, int amount)
    {
        // Only x varies between cubes. Every cube stands at y 1, z 4, in line with the bed and the
        // kit.
        var cube = Usable(Place(name, world, new Vector3(x, 1, 4)), "RayTrig").AddComponent<StatTestCubes>();
        cube.statType = stat;
        cube.amount = amount;
    }

    static ItemInstance Equipped(string id, EquippedSlot slot) =>
        new ItemInstance { itemInstanceID = id, amount = 1, isEquipped = true, equippedSlot = slot };

    /// <summary>A walk-in trigger at (x, 1, -5) that moves the world state on (no music of its own: the world state's
    /// music follows), and an object 3 m behind it that the state turns on.</summary>
    static void WorldState(GameObject area, string name, float x, CharWorldState state)
    {
        // The trigger at z -5 and its listener at z -8 give the 3 m gap the header describes.
        // staysActivated keeps the trigger's state after it has fired once.
        var trigger = Trigger(Place(name + "Trigger", area, new Vector3(x, 1, -5))).gameObject.AddComponent<TriggerOnPlayerEnter>();
        trigger.setsNewWorldState = true;
        trigger.newCharWorldState = state;
        trigger.staysActivated = true;
        var listener = Place(name + "Listener", area, new Vector3(x, 1, -8)).AddComponent<TriggerByFactOrTask>();
        listener.typeOfTrigger = TriggerByFactOrTask.FactOrTask.CharWorldState;
        listener.worldState = state;
        listener.objectsOnWhenActive = new[] { Place(name + "Sign", listener.gameObject, listener.transform.position) };
    }

    /// <summary>The journal's three character tabs (story, skills, status), each with its stat slots.</summary>
    public static void BuildJournal(GameObject root)
    {
        var panels = root.GetComponentInChildren<DelusionCharPanels>();
        var categories = new[] { CharStatSlot.CharSlotCategory.Story, CharStatSlot.CharSlotCategory.Skill, CharStatSlot.CharSlotCategory.Status };
        // The counts line up with the categories: 3 story, 11 skill and 4 status slots.
        var counts = new[] { 3, 11, 4 };
        panels.characterPanel = Place("characterPanel", panels.gameObject, Vector3.zero);
        // Both arrays have three entries. characterTabs is indexed, not allocated, so it must
        // already hold at least three elements. Otherwise this throws.
        for (int tab = 0; tab < 3; tab++)
        {
            panels.characterTabs[tab] = Place("CharacterTab" + tab, panels.characterPanel, Vector3.zero);
            for (int i = 0; i < counts[tab]; i++)
            {
                var slot = Place("StatSlot" + i, panels.characterTabs[tab], Vector3.zero).AddComponent<CharStatSlot>();
                slot.charSlotType = categories[tab];
                // All three enum fields are set from i, whatever the tab's category. A C# cast to
                // an enum never throws: an i past the enum's named values just gives an unnamed
                // value.
                slot.typeIfStory = (CharStatSlot.CharSlotStoryType)i;
                slot.typeIfSkill = (CharStatSlot.CharSlotSkillType)i;
                slot.typeIfStatus = (CharStatSlot.CharSlotStatusType)i;
            }
        }
        // the HUD's buff icons, each with its countdown slider and image as the prefab has them
        var buffs = root.GetComponentInChildren<DelusionBuffs>();
        // The number of icons comes from the length of the existing cooldownPrefabs array. A
        // zero-length array builds no icons.
        for (int i = 0; i < buffs.cooldownPrefabs.Length; i++)
        {
            buffs.cooldownPrefabs[i] = Place("BuffIcon" + i, buffs.gameObject, Vector3.zero);
            Place("Slider", buffs.cooldownPrefabs[i], Vector3.zero).AddComponent<UnityEngine.UI.Slider>();
            Place("CooldownImage", buffs.cooldownPrefabs[i], Vector3.zero).AddComponent<UnityEngine.UI.Image>();
        }
    }

    /// <summary>
    /// SetParent(false) runs before position is set, so the position given is always a world
    /// position whatever the parent is.
    /// </summary>
    static GameObject Place(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The default size gives a 2 m cube trigger centred on the object.
    /// </summary>
    static BoxCollider Trigger(GameObject go, float size = 2f)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(size, size, size);
        box.isTrigger = true;
        return box;
    }

    /// <summary>A usable object: on the raycast layer with the tag PlayerRaycast reads, tall enough for the eye line.</summary>
    static GameObject Usable(GameObject go, string tag)
    {
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        // The 1 × 4 × 1 box is centred on the object, so it reaches 2 m above and 2 m below it.
        go.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        return go;
    }

    static void Pickup(GameObject world, string name, Vector3 position, ItemInstance.InstantUse use, int amount)
    {
        var go = Place(name, world, position);
        Trigger(go);
        var pickup = go.AddComponent<ItemPickup>();
        // This writes into the itemInstance the ItemPickup already holds. WorldObjects.Pickup
        // assigns a new ItemInstance instead.
        pickup.itemInstance.instantUse = use;
        pickup.itemInstance.amount = amount;
    }

    /// <summary>
    /// Doorway takes z before x. The position's z is passed as the door's z and its x as the door's
    /// x.
    /// </summary>
    static DoorsDelusion Door(GameObject world, string name, Vector3 position, DoorsDelusionStats.IsLocked locked) =>
        WorldObjects.Doorway(name, position.z, locked, position.x, world.transform).GetComponent<DoorsDelusion>();

    static LoreTrigger Seal(GameObject world, string name, Vector3 position, LoreMaster master)
    {
        var go = Usable(Place(name, world, position), "RayTrigLore");
        var stats = go.AddComponent<LoreStats>();
        stats.skillDifficulty = SkillDifficulty.veryEasy;
        var seal = go.AddComponent<LoreTrigger>();
        seal.loreStats = stats;
        seal.loreMaster = master;
        return seal;
    }
}
