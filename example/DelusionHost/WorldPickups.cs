// The main scene's item objects (x 30..39): walk-in pickups (an item, coins, glimmers, picks, the free lockpick) at
// z -4; usable objects in rows at z 6 and z 12 (give/take triggers, a plant, a milkable creature, a replicator; two
// chests, a class kit), a smashable crate and a weak enemy with its loot drop, each set up as its scene object is.
using UnityEngine;

/// <summary>
/// Builds the pickup row's objects under the given world root and returns nothing, so all wiring
/// happens through the components it adds. Build calls small helpers: Place makes a child at a
/// world position, Trigger adds a trigger box, Usable adds the tag, raycast layer and tall box, and
/// Pickup turns an object into an ItemPickup with a model child. Pickup returns its object, so its
/// calls nest inside arrays such as the crate's possible spawns and the loot drop lists. Helpers
/// share no state beyond the world root passed down.
/// </summary>
public static class WorldPickups
{
    public static void Build(GameObject world)
    {
        // Walk-in pickups sit 2 apart along z -4; the true flag makes each respawn, and Pickup
        // sets one day until it does.
        Pickup(Place(world, "PickupAmmo", new Vector3(30, 1, -4)), Item("ammo", 5), true);
        Pickup(Place(world, "PickupCoins", new Vector3(32, 1, -4)), Instant(ItemInstance.InstantUse.Coin, 12), true);
        Pickup(Place(world, "PickupGlimmers", new Vector3(34, 1, -4)), Instant(ItemInstance.InstantUse.Delusion, 3), true);
        Pickup(Place(world, "PickupPicks", new Vector3(36, 1, -4)), Instant(ItemInstance.InstantUse.Pick, 2), true);
        // This trigger gets no ItemPickup, only the lockpick component on its box.
        Trigger(Place(world, "InfiniteLockpick", new Vector3(38, 1, -4))).AddComponent<InfiniteLockpickPickup>();

        var give = Usable(world, "KeyOnHook", new Vector3(30, 1, 6), "RayTrig").AddComponent<ItemObjectTrigger>();
        give.itemInstance = Item("keyRusty", 1);
        // Pairs with the hook above on the same id: the hook gives keyRusty, this lock removes it
        // and deactivates its Bars child.
        var take = Usable(world, "KeyLock", new Vector3(32, 1, 6), "RayTrig").AddComponent<ItemObjectTrigger>();
        take.itemPickupType = ItemObjectTrigger.ItemPickupType.RemoveFromPlayer;
        take.itemInstance = Item("keyRusty", 1);
        take.objsToDeactivate = new[] { Place(take.gameObject, "Bars", take.transform.position) };
        Plant(world, "HerbRed", 34, Item("herbRed", 1), false);
        Plant(world, "MilkGoat", 36, Item("milk", 1), true);
        var replicator = Usable(world, "ClockworkReplicator", new Vector3(38, 1, 6), "RayTrig").AddComponent<ClockworkReplicator>();
        // The spawn objects share one parent placed at the replicator, so all start at its
        // position.
        var spawns = Place(replicator.gameObject, "Spawns", replicator.transform.position);
        replicator.objectsToSpawn = new[] { Place(spawns, "Cog", spawns.transform.position), Place(spawns, "Gear", spawns.transform.position) };

        Chest(world, "Chest", 30, false);
        Chest(world, "ChestLocked", 32, true);
        // Each item given a slot here is equipped, because Item sets isEquipped from the slot.
        var kit = Usable(world, "ClassKitMight", new Vector3(34, 1, 12), "RayTrig").AddComponent<TutorialClassInv>();
        kit.classStat = CharBackstoryStat.Might;
        kit.classInventory = new[] { Item("sword", 1, EquippedSlot.Weapon1), Item("clothesMight", 1, EquippedSlot.Body), Item("potionHealth", 2, EquippedSlot.Useable1) };

        var crate = Place(world, "Crate", new Vector3(36, 1, 12));
        // The tagged smashable is a child of the crate root it is told about, with whole and plank
        // children to swap between.
        var smash = Place(crate, "CrateSmashable", crate.transform.position);
        smash.tag = "Smashable";
        smash.AddComponent<BoxCollider>().isTrigger = true;
        var spawner = smash.AddComponent<SmashableSpawner>();
        spawner.rootSmashable = crate;
        spawner.simpleObject = Place(smash, "CrateWhole", crate.transform.position);
        spawner.rigidBodyObjs = new[] { Place(smash, "CratePlank", crate.transform.position) };
        // The loot root is placed under the world, not under the crate.
        spawner.rootSpawn = Place(world, "CrateLoot", crate.transform.position);
        // These pickups pass false, so crate loot does not respawn.
        spawner.possibleObjects = new[] { Pickup(Place(spawner.rootSpawn, "CrateCoins", crate.transform.position), Instant(ItemInstance.InstantUse.Coin, 5), false),
            Pickup(Place(spawner.rootSpawn, "CratePicks", crate.transform.position), Instant(ItemInstance.InstantUse.Pick, 1), false) };

        // The rare drop does not scale with level.
        var loot = LootRat(world, new Vector3(38, 1, 12)).AddComponent<EnemyLootDrop>();
        loot.rareDropScalesWithLevel = false;
        loot.lootDropItems_Common = new[] { Pickup(StandInHost.NewPrefab("LootAmmo"), Item("ammo", 3), false) };
        loot.lootDropItems_Rare = new[] { Pickup(StandInHost.NewPrefab("LootPotion"), Item("potionHealth", 1), false) };
        // The drop is handed to the spawner found on the rat.
        loot.GetComponent<EnemySpawner>().enemyLoot = loot;
    }

    /// <summary>A weak enemy that stands still (its Animator on itself, where its death clip's event arrives): a hurtbox
    /// (Combatant), a detector, its audio, its spawner.</summary>
    static GameObject LootRat(GameObject world, Vector3 at)
    {
        var enemy = Place(world, "LootRat", at);
        enemy.AddComponent<Animator>();
        // Speed 0 keeps the agent from moving.
        enemy.AddComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
        var controller = enemy.AddComponent<EnemyController>();
        enemy.GetComponent<EnemyAnimator>().modelOfAnimator = enemy;
        controller.hostileType = EnemyController.HostileType.Passive;
        controller.meleeAttacks = EnemyController.MeleeAttacks.Melee_None;
        enemy.GetComponent<EnemyStats>().maxHealth = 10;
        enemy.AddComponent<AudioSource>();
        controller.myAudio = enemy.AddComponent<EnemyAudio>();
        controller.mySpawner = enemy.GetComponent<EnemySpawner>();
        controller.mySpawner.enemyObject = enemy;
        // The bite collider starts inactive.
        var weapon = Trigger(Place(enemy, "LootRatBite", at));
        weapon.AddComponent<EnemyWpnCollider>();
        weapon.SetActive(false);
        enemy.GetComponent<EnemyCombat>().weaponClip = weapon;
        var hurtbox = Trigger(Place(enemy, "LootRatHurtbox", at));
        hurtbox.tag = "Combatant";
        hurtbox.AddComponent<EnemyDamageTrigger>();
        hurtbox.AddComponent<CombatantTrigger>().enemycontroller = controller;
        // No radius is set, so the detector sphere keeps Unity's default of 0.5.
        var detector = Place(enemy, "LootRatDetector", at).AddComponent<EnemyDetector>();
        detector.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        detector.myController = controller;
        // The detector is linked to the same CombatantTrigger the hurtbox just received.
        detector.combatantTrigger = hurtbox.GetComponent<CombatantTrigger>();
        return enemy;
    }

    /// <summary>
    /// The slot decides equipping: Item("sword", 1, EquippedSlot.Weapon1) is equipped in Weapon1,
    /// while Item("ammo", 5) keeps slot None and isEquipped false.
    /// </summary>
    static ItemInstance Item(string id, int amount, EquippedSlot slot = EquippedSlot.None) =>
        new ItemInstance { itemInstanceID = id, amount = amount, isEquipped = slot != EquippedSlot.None, equippedSlot = slot };

    /// <summary>
    /// An instant-use item carries only its kind and amount, with no id.
    /// </summary>
    static ItemInstance Instant(ItemInstance.InstantUse use, int amount) => new ItemInstance { instantUse = use, amount = amount };

    /// <summary>
    /// Returns the same object so calls can nest; the model child takes the object's name plus
    /// "Model", e.g. PickupAmmoModel.
    /// </summary>
    static GameObject Pickup(GameObject go, ItemInstance item, bool respawns)
    {
        Trigger(go);
        var pickup = go.AddComponent<ItemPickup>();
        pickup.itemInstance = item;
        pickup.canRespawn = respawns;
        pickup.maxDaysUntilRespawn = 1;
        pickup.itemModel = Place(go, go.name + "Model", go.transform.position);
        return go;
    }

    /// <summary>
    /// The creature flag separates the milkable goat from the herb; both respawn after one day.
    /// </summary>
    static void Plant(GameObject world, string name, float x, ItemInstance item, bool creature)
    {
        var plant = Usable(world, name, new Vector3(x, 1, 6), "RayTrig").AddComponent<PlantPickup>();
        plant.itemInstance = item;
        plant.isCreature = creature;
        plant.canRespawn = true;
        plant.maxDaysUntilRespawn = 1;
        plant.plantAnim = plant.gameObject.AddComponent<Animator>();
        plant.flowerGraphics = new[] { Place(plant.gameObject, name + "Flowers", plant.transform.position) };
    }

    /// <summary>
    /// Chests use the RayTrigPick tag at z 12, and both offer the same two random items; only the
    /// locked flag differs.
    /// </summary>
    static void Chest(GameObject world, string name, float x, bool locked)
    {
        var go = Usable(world, name, new Vector3(x, 1, 12), "RayTrigPick");
        var lockStats = go.AddComponent<LockStats>();
        lockStats.isLocked = locked;
        lockStats.skillDifficulty = SkillDifficulty.veryEasy;
        var chest = go.AddComponent<ItemChest>();
        chest.randomItemInstances = new[] { Item("potionHealth", 1), Item("ringBargain", 1) };
        chest.chestAnim = go.AddComponent<Animator>();
        chest.lookTarget = go.transform;
        chest.chestEffects = new[] { Place(go, name + "Glow", go.transform.position) };
    }

    /// <summary>A usable object: its tag, the layer PlayerRaycast looks on, a collider from the ground to above eye height.</summary>
    static GameObject Usable(GameObject world, string name, Vector3 position, string tag)
    {
        // The box has center y 1 and height 4, spanning local y -1 to 3; at y 1 that covers world
        // y 0 to 4.
        var go = Place(world, name, position);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 4, 1);
        return go;
    }

    static GameObject Trigger(GameObject go)
    {
        // The trigger box keeps the default size.
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    static GameObject Place(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        // Parenting with false keeps local values; the world position set next then holds
        // regardless of where the parent sits.
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }
}
