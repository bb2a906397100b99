// The main scene's objects for the player jobs (x 70..79) on a stone floor. Usable at z 6 from z 3: one object per
// use-icon tag at x 70..76 (a stat cube, a handle whose parent is used, bed, talk and door cubes, a lock, a lore seal
// as tall as the 30 m tower at x 76 z 1 beside it) and three class kits at x 77..79 (weapons, ammo, equipment and
// spells). From z 9: a training target (an enemy that stands still) at x 72 and a breakable at x 75, each 1.2 m
// ahead; a transit crystal far ahead at x 78.
using UnityEngine;

public static class WorldPlayer
{
    public static void Build(GameObject world)
    {
        // The box is 10 x 1 x 24 around (74.5, -0.5, 11), so it spans x 69.5..79.5 and z -1..23,
        // and its top is at y 0.
        var floor = Place("StoneFloor", world, new Vector3(74.5f, -0.5f, 11));
        floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, 24);
        floor.AddComponent<MeshRenderer>().material.mainTexture = ScenePlayer.StoneTexture;

        // A negative amount is kept as given. The handle's parent below gets the same -10.
        Usable(world, "UseCube", 70, "RayTrig").AddComponent<StatTestCubes>().amount = -10;
        // The handle has no StatTestCubes of its own. Its RayTrigParent tag points use at this
        // parent, so the parent carries the amount.
        var parent = Place("UseParent", world, new Vector3(71, 1, 6));
        parent.AddComponent<StatTestCubes>().amount = -10;
        Usable(parent, "UseHandle", 71, "RayTrigParent");
        Usable(world, "UseBed", 72, "RayTrigBed").AddComponent<StatTestCubes>();
        Usable(world, "UseTalk", 73, "RayTrigTalk").AddComponent<StatTestCubes>();
        Usable(world, "UseDoor", 74, "RayTrigDoor").AddComponent<StatTestCubes>();
        var lockStats = Usable(world, "UseLock", 75, "RayTrigPick").AddComponent<LockStats>();
        lockStats.isLocked = true;
        lockStats.skillDifficulty = SkillDifficulty.hard;
        var lore = Usable(world, "LoreSeal", 76, "RayTrigLore").AddComponent<LoreTrigger>();
        // Nothing here adds LoreStats. It must already be on the seal once LoreTrigger is added,
        // or loreStats is null and the next line throws.
        lore.loreStats = lore.GetComponent<LoreStats>();
        lore.loreStats.noLoreNeeded = true;
        lore.lookTarget = lore.transform;
        (lore.loreMaster = Place("LoreSealMaster", world, new Vector3(76, 1, 8)).AddComponent<LoreMaster>()).requiredTriggers = new[] { lore };
        // The seal sits at y 1. A centre of 14 and a height of 30 put its box at world y 0..30,
        // the same span as the tower.
        lore.GetComponent<BoxCollider>().center = new Vector3(0, 14, 0);
        lore.GetComponent<BoxCollider>().size = new Vector3(0.8f, 30, 1);
        // A centre at y 15 with a height of 30 makes the tower stand from the floor top (y 0) to y
        // 30.
        Place("Tower", world, new Vector3(76, 15, 1)).AddComponent<BoxCollider>().size = new Vector3(1, 30, 1);

        // An item given no slot stays unequipped, so the ammo goes into the pack. Rarity falls
        // back to Poor where none is given.
        Kit(world, "WeaponKit", 77, Item("sword", 1, EquippedSlot.Weapon1, ItemRarity.Common), Item("bow", 1, EquippedSlot.Weapon2, ItemRarity.Common),
            Item("ammo", 5), Item("scope", 1, EquippedSlot.Useable1), Item("compass", 1, EquippedSlot.Useable2), Item("map", 1, EquippedSlot.Useable3),
            Item("spellSpeed", 1, EquippedSlot.Spell1), Item("spellSlow", 1, EquippedSlot.Spell2), Item("spellTime", 1, EquippedSlot.Spell3));
        Kit(world, "ClockworkKit", 78, Item("greatsword", 1, EquippedSlot.Weapon1, ItemRarity.Clockwork), Item("sword", 1, EquippedSlot.Weapon2, ItemRarity.Clockwork),
            Item("ammo", 5), Item("spellTeleport", 1, EquippedSlot.Spell1), Item("spellHome", 1, EquippedSlot.Spell2),
            Item("spellDispel", 1, EquippedSlot.Spell3), Item("spellFade", 1, EquippedSlot.Spell4));
        Kit(world, "MageKit", 79, Item("dagger", 1, EquippedSlot.Weapon1, ItemRarity.Common), Item("spellBurn", 1, EquippedSlot.Spell1),
            Item("spellMissile", 1, EquippedSlot.Spell2), Item("spellHeal", 1, EquippedSlot.Spell3), Item("spellSummon", 1, EquippedSlot.Spell4));

        // z 10.2 is 1.2 m ahead of the z 9 viewing spot, as is the breakable.
        Target(world, new Vector3(72, 1, 10.2f));
        var breakable = Place("Breakable", world, new Vector3(75, 1, 10.2f));
        breakable.tag = "Smashable";
        breakable.AddComponent<BoxCollider>();
        var smash = breakable.AddComponent<SmashableSpawner>();
        // Loot and shards are children of the breakable at its own position, so they move and are
        // removed with it.
        smash.possibleObjects = new[] { Place("BreakableLoot", breakable, breakable.transform.position) };
        smash.rigidBodyObjs = new[] { Place("BreakableShards", breakable, breakable.transform.position) };

        var crystal = Place("TransitCrystal", world, new Vector3(78, 1, 30));
        crystal.tag = "RayTrigTeleport";
        // NameToLayer gives -1 when the project has no layer of that name. The layer must exist.
        crystal.layer = LayerMask.NameToLayer("RaycastLayer");
        crystal.AddComponent<BoxCollider>().size = new Vector3(1, 6, 1);
        // The spawn point is 2 m in front of the crystal, on the side the player comes from.
        crystal.AddComponent<TransitCrystalPoint>().spawnPointTransform = Place("TransitCrystalSpawn", world, new Vector3(78, 1, 28)).transform;
    }

    /// <summary>An enemy that stands still: a hurtbox (Combatant), a detector, its own audio, spawner and weapon; no ranged
    /// weapon (its quiver is empty and put away).</summary>
    static void Target(GameObject world, Vector3 at)
    {
        var enemy = Place("TrainingTarget", world, at);
        enemy.AddComponent<Animator>();
        // A speed of 0 keeps the agent from moving, which is what makes this a standing target.
        enemy.AddComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
        var controller = enemy.AddComponent<EnemyController>();
        // EnemyAnimator, EnemySpawner and EnemyCombat are fetched, not added. They must already be
        // present once EnemyController is added, or these lines throw.
        enemy.GetComponent<EnemyAnimator>().modelOfAnimator = enemy;
        controller.hostileType = EnemyController.HostileType.Passive;
        controller.meleeAttacks = EnemyController.MeleeAttacks.Melee_None;
        enemy.AddComponent<AudioSource>();
        controller.myAudio = enemy.AddComponent<EnemyAudio>();
        controller.mySpawner = enemy.GetComponent<EnemySpawner>();
        controller.mySpawner.enemyObject = enemy;
        var weapon = Place("TargetWeapon", enemy, at);
        weapon.AddComponent<BoxCollider>().isTrigger = true;
        weapon.AddComponent<EnemyWpnCollider>();
        weapon.SetActive(false);
        enemy.GetComponent<EnemyCombat>().weaponClip = weapon;
        var quiver = Place("TargetQuiver", enemy, at);
        // The quiver is deactivated before its pool is added, so the pool's Awake waits until the
        // quiver is activated.
        quiver.SetActive(false);
        enemy.GetComponent<EnemyCombat>().rangedPool = quiver.AddComponent<CombatantRangedPool>();
        var hurtbox = Place("TargetHurtbox", enemy, at);
        hurtbox.tag = "Combatant";
        hurtbox.AddComponent<BoxCollider>().isTrigger = true;
        hurtbox.AddComponent<EnemyDamageTrigger>();
        hurtbox.AddComponent<CombatantTrigger>().enemycontroller = controller;
        var detector = Place("TargetDetector", enemy, at).AddComponent<EnemyDetector>();
        detector.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        detector.myController = controller;
        detector.combatantTrigger = hurtbox.GetComponent<CombatantTrigger>();
    }

    static void Kit(GameObject world, string name, float x, params ItemInstance[] items) =>
        Usable(world, name, x, "RayTrig").AddComponent<TutorialClassInv>().classInventory = items;

    static ItemInstance Item(string id, int amount, EquippedSlot slot = EquippedSlot.None, ItemRarity rarity = ItemRarity.Poor) =>
        new ItemInstance { itemInstanceID = id, amount = amount, rarity = rarity, isEquipped = slot != EquippedSlot.None, equippedSlot = slot };

    /// <summary>A usable object at (x, 6): the tag and layer PlayerRaycast looks for, a collider up past eye height.</summary>
    static GameObject Usable(GameObject parent, string name, float x, string tag)
    {
        var go = Place(name, parent, new Vector3(x, 1, 6));
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(0.8f, 4, 1);
        return go;
    }

    static GameObject Place(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        // Parenting first and then setting the world position places the object at the given spot
        // whatever the parent's transform is.
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }
}
