// The main scene's objects for time and places (jobs B1-B8), at x 20..29. Used from z 10 facing +z: an inn bed that
// locks after a rest and a lodge bed that locks after a day (each unbars its door while rented), and a traveller's kit
// (time spell, map); a no-rest zone at (28, 12). The Hallow Town region at (24, 22) with its respawn point, scenery,
// earthquake and wolf ambush, and the cell gate that moves the world state on at (28, 22); the town music, ambience
// and a map landmark at z 32, the town's ambience at z 35; snow cairns used from z 42; lamps lit at night at z 52; the
// sun, a ring turning with the time and the skybox camera. Values the scene sets on one object are set here; those of
// a kind, in Data/<Type>.json.
using UnityEngine;

public static class WorldTimeAndPlace
{
    public static void Build(GameObject world)
    {
        var sun = Make(world, "SkySun", new Vector3(25, 100, 0), typeof(StarOrbit), typeof(Light));
        sun.GetComponent<StarOrbit>().star = Make(sun, "Star", new Vector3(25, 100, 50));
        SaveId(sun, "skySun");
        Make(world, "SkyRing", new Vector3(26, 100, 0), typeof(RotateByTime)).GetComponent<RotateByTime>().objectToRotate =
            Make(world, "Moon", new Vector3(26, 100, 0));
        // GameObject.Find sees only active objects. PlayerCamera must exist and be active before
        // Build, or .transform throws.
        Make(world, "SkyboxCamera", new Vector3(27, 0, 0), typeof(Camera), typeof(SkyboxCamera))
            .GetComponent<SkyboxCamera>().playerCamera = GameObject.Find("PlayerCamera").transform;

        Bed(world, "InnBed", 21, RestableBed.BedResetType.resetsAfterRest);
        Bed(world, "LodgeBed", 23, RestableBed.BedResetType.resetsAfterDay);
        // Usable gives no box centre offset. With the kit at y 1, its 4 m box spans y -1..3.
        Usable(Make(world, "TravellerKit", new Vector3(25, 1, 12), typeof(TutorialClassInv)), "RayTrig").GetComponent<TutorialClassInv>().classInventory = new[]
        {
            new ItemInstance { itemInstanceID = "spellTime", amount = 1, isEquipped = true, equippedSlot = EquippedSlot.Spell1 },
            new ItemInstance { itemInstanceID = "map", amount = 1, isEquipped = true, equippedSlot = EquippedSlot.Useable1 },
        };
        // A size of 2 around (28, 1, 12) covers x 27..29, y 0..2 and z 11..13.
        Trigger(Make(world, "NoRestZone", new Vector3(28, 1, 12), typeof(CannotRestHere)), 2);

        var respawn = Make(world, "TownRespawn", new Vector3(24, 0, 22), typeof(DeathRespawnPoint)).GetComponent<DeathRespawnPoint>();
        // The point starts inactive and is still put in the manager's list. The world object must
        // carry a SpawnPointManager.
        respawn.pointActive = false;
        world.GetComponent<SpawnPointManager>().deathRespawnPoints.Add(respawn);
        // The region is a 4 m cube, so it covers x 22..26 and z 20..24 and encloses the quake and
        // ambush triggers at the same centre.
        Trigger(Make(world, "HallowTownRegion", new Vector3(24, 1, 22), typeof(RegionTrigger)), 4)
            .GetComponent<RegionTrigger>().deathSpawnPoints = new[] { respawn };
        var props = Make(world, "TownProps", new Vector3(23, 0, 26), typeof(DisablePropControl));
        props.GetComponent<DisablePropControl>().props = new[] { Make(props, "Stall", new Vector3(23, 0, 26)) };
        Make(props, "Lanterns", new Vector3(23, 0, 26), typeof(DisableProp)).GetComponent<DisableProp>().propsToDisable =
            new[] { Make(props, "Lantern", new Vector3(23, 2, 26)) };
        var tower = Make(Make(world, "TownTower", new Vector3(25, 0, 26), typeof(DistantObjControl)), "Tower", new Vector3(25, 0, 26), typeof(DistantObject));
        tower.GetComponent<DistantObject>().nearGraphics = new[] { Make(tower, "TowerNear", new Vector3(25, 0, 26)) };
        tower.GetComponent<DistantObject>().distantGraphics = new[] { Make(tower, "TowerFar", new Vector3(25, 0, 26)) };
        var quake = Trigger(Make(world, "TownQuake", new Vector3(24, 1, 22), typeof(EndlessQuake), typeof(EndlessQuakeReset)), 2);
        quake.GetComponent<EndlessQuake>().resetScript = quake.GetComponent<EndlessQuakeReset>();
        // The wolf is a child of the ambush trigger and stands 1.5 m past its centre. Make adds
        // the components in the order listed.
        var wolf = Make(Trigger(Make(world, "TownAmbush", new Vector3(24, 1, 22), typeof(EnemyCombatEncounter)), 2), "Wolf",
            new Vector3(24, 1, 23.5f), typeof(UnityEngine.AI.NavMeshAgent), typeof(Animator), typeof(AudioSource), typeof(EnemyController)).GetComponent<EnemyController>();
        // EnemyAnimator, EnemySpawner and EnemyCombat are fetched, not added. They must already be
        // on the wolf once EnemyController is added.
        wolf.GetComponent<EnemyAnimator>().modelOfAnimator = wolf.gameObject;
        wolf.hostileType = EnemyController.HostileType.Passive;
        wolf.meleeAttacks = EnemyController.MeleeAttacks.Melee_None;
        (wolf.mySpawner = wolf.GetComponent<EnemySpawner>()).enemyObject = wolf.gameObject;
        wolf.myAudio = wolf.gameObject.AddComponent<EnemyAudio>();
        (wolf.GetComponent<EnemyCombat>().weaponClip = Make(wolf.gameObject, "WolfBite", wolf.transform.position, typeof(EnemyWpnCollider))).SetActive(false);
        var senses = Make(wolf.gameObject, "WolfSenses", wolf.transform.position, typeof(SphereCollider), typeof(EnemyDetector));
        senses.GetComponent<SphereCollider>().isTrigger = true;
        senses.GetComponent<EnemyDetector>().myController = wolf;

        // a root, as it is in the scene: a walk-in trigger with no music, task or objects of its own
        var gate = Trigger(Make(null, "CellGate", new Vector3(28, 1, 22), typeof(TriggerOnPlayerEnter)), 2).GetComponent<TriggerOnPlayerEnter>();
        // The chained assignment sets both flags to true.
        gate.setsNewWorldState = gate.staysActivated = true;
        gate.newCharWorldState = CharWorldState.Tutorial;

        Trigger(Make(world, "HallowTownMusic", new Vector3(21, 1, 32), typeof(MusicHallowTown)), 2);
        Make(world, "AtmosphereAudio", new Vector3(23, 0, 32), typeof(AtmosphereAudio));
        Trigger(Make(world, "CaveAmbience", new Vector3(24, 1, 32), typeof(AtmosphereAudioTrigger)), 2);
        // Only the town trigger sets a sound. The cave trigger keeps its default.
        Trigger(Make(world, "TownAmbience", new Vector3(24, 1, 35), typeof(AtmosphereAudioTrigger)), 2).GetComponent<AtmosphereAudioTrigger>().sound = AtmosphereType.Town;
        Trigger(Make(world, "Landmark", new Vector3(27, 1, 32), typeof(RegionMapLandmark)), 2);

        var snow = Make(world, "TundraSnow", new Vector3(25, 0, 46), typeof(TundraSnow));
        var rock = Make(Make(snow, "SnowyRocks", new Vector3(25, 0, 46), typeof(DisableSnowControl)), "Rock", new Vector3(25, 0, 46), typeof(DisableSnow));
        rock.GetComponent<DisableSnow>().regularGraphics = new[] { Make(rock, "RockBare", new Vector3(25, 0, 46)) };
        rock.GetComponent<DisableSnow>().snowGraphics = new[] { Make(rock, "RockSnowy", new Vector3(25, 0, 46)) };
        // The rock starts bare: its snowy graphics are hidden and its regular ones are shown.
        rock.GetComponent<DisableSnow>().snowGraphics[0].SetActive(false);
        // rock's parent is SnowyRocks, the object that holds the DisableSnowControl.
        snow.GetComponent<TundraSnow>().snowControllers = new[] { rock.transform.parent.GetComponent<DisableSnowControl>() };
        Usable(Make(world, "SnowCairn", new Vector3(22, 1, 44), typeof(TundraSnowTrigger)), "RayTrig").GetComponent<TundraSnowTrigger>().snowLevel = TundraSnow.SnowLevel.snow2;
        // No snowLevel is set here, so this cairn keeps the default one.
        Usable(Make(world, "ThawCairn", new Vector3(28, 1, 44), typeof(TundraSnowTrigger)), "RayTrig");
        // This reaches only the cairns made above that are still active. A cairn added after this
        // line gets no snowScript.
        foreach (var cairn in world.GetComponentsInChildren<TundraSnowTrigger>()) cairn.snowScript = snow.GetComponent<TundraSnow>();

        var lamps = Make(world, "NightLamps", new Vector3(25, 0, 52), typeof(TriggerByTimeOfDay)).GetComponent<TriggerByTimeOfDay>();
        lamps.objectsToTurnOn = new[] { Make(lamps.gameObject, "LampLit", new Vector3(25, 2, 52)) };
        lamps.objectsToTurnOff = new[] { Make(lamps.gameObject, "LampDark", new Vector3(25, 2, 52)) };
        lamps.cantBeInThisCollider = Trigger(Make(world, "LampSquare", new Vector3(25, 1, 52), typeof(PlayerColliderTrigger)), 2).GetComponent<PlayerColliderTrigger>();
    }

    /// <summary>A bed to rent at (x, 12) and its door at (x, 14), barred except while the bed is rented.</summary>
    static void Bed(GameObject world, string name, float x, RestableBed.BedResetType resetType)
    {
        // Make adds the components in order, so the stats are on the door before DoorsDelusion is
        // added.
        var door = Make(world, name + "Door", new Vector3(x, 1, 14), typeof(DoorsDelusionStats), typeof(DoorsDelusion)).GetComponent<DoorsDelusion>();
        (door.doorStats = door.GetComponent<DoorsDelusionStats>()).isLocked = DoorsDelusionStats.IsLocked.Barred;
        var bed = Usable(Make(world, name, new Vector3(x, 1, 12), typeof(RestableBed)), "RayTrigBed").GetComponent<RestableBed>();
        bed.bedResetType = resetType;
        bed.barredDoor = door;
        // The bed's name is also its save id, so each bed name must be unique.
        SaveId(bed.gameObject, name);
    }

    /// <summary>
    /// The id is pasted into the JSON unescaped, so it must hold no quote or backslash. Only
    /// uniqueIdentifier is overwritten; other fields keep their values.
    /// </summary>
    static void SaveId(GameObject go, string id) =>
        JsonUtility.FromJsonOverwrite("{\"uniqueIdentifier\":\"" + id + "\"}", go.AddComponent<SaveableObject>());

    static GameObject Make(GameObject parent, string name, Vector3 position, params System.Type[] parts)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        foreach (var part in parts) go.AddComponent(part);
        return go;
    }

    /// <summary>A usable object: a box up past eye height on the raycast layer, with the tag that picks its use icon.</summary>
    static GameObject Usable(GameObject go, string tag)
    {
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 4, 1);
        return go;
    }

    static GameObject Trigger(GameObject go, float size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(size, size, size);
        return go;
    }
}
