// The main scene's world objects (x 90..99), set up as their scene objects are. Usable ones stand 3 m ahead (+z) of
// the spot the player uses them from: doors at x 91 (their fronts face +z), the drawbridge, portcullis and gate bridge
// with its keeper at x 95, the key, coin and lockpick before them at x 93, the lift at x 98, academy portals at x 97,
// EasyPop zones at x 92, the moving factory at x 97 (clear of them) from z 65 to 75, then scenery that fades up, a flare, a web link
// and the UI's deselect. Their animators' states, transitions and clip events are the assets' (Host.Transitions).
using UnityEngine;
using Door = DoorDelusionClosed.DoorAnimationType;
using Lock = DoorsDelusionStats.IsLocked;

public static class WorldObjects
{
    /// <summary>
    /// Place falls back to this root when no parent is given. It is set only when Build runs, so
    /// other classes that call Doorway must pass a parent.
    /// </summary>
    static Transform root;

    public static void Build(GameObject world)
    {
        root = world.transform;
        // H1, H2: doors and bridges, the items that open them, the gate bridge's keeper and the portcullis its fact opens
        Doorway("DoorPlain", 10, Lock.Unlocked);
        // Only this door needs an item, and KeyHook at (93, 17) gives that same keyRusty.
        Doorway("DoorKey", 20, Lock.needItem).itemNeededID = "keyRusty";
        Doorway("DoorBarred", 30, Lock.Barred);
        Doorway("DoorLocked", 40, Lock.Locked);
        Giver("KeyHook", 93, 17, "keyRusty");
        var bridge = Usable("Drawbridge", 95, 10, "RayTrigPick", 3).AddComponent<DoorsDelusionBridge>();
        bridge.doorStats = Stats(bridge.gameObject, Lock.Locked);
        bridge.doorAnim = Anim(Place("BridgeDeck", 95, 10, bridge.transform), "bridgeUp");
        // The drawbridge's open event is tied to the "bridgeDown" state of the deck's animator,
        // which starts in "bridgeUp".
        StandInHost.AddStateBehaviour(bridge.doorAnim, Event(Door.DrawbridgeOpen), "bridgeDown");
        Pickup("Lockpicks", 93, 7, ItemInstance.InstantUse.Pick, 2);
        // A null fact makes the portcullis player-openable. PortcullisBeyond, given a fact, opens
        // only when that fact is true.
        Portcullis("Portcullis", 95, 20, null);
        var gate = Saved(Place("Gatebridge", 95, 30)).AddComponent<Gatebridge>();
        gate.gatebridgeType = Gatebridge.GatebridgeType.EndlessBridge;
        gate.bridgeAnim = Anim(gate.gameObject, null);
        gate.blockingCLIP = Place("GatebridgeClip", 95, 30, gate.transform);
        // The blocking collider is solid (not a trigger), 3 m wide and 0.5 m deep across the
        // bridge.
        gate.blockingCLIP.AddComponent<BoxCollider>().size = new Vector3(3, 3, 0.5f);
        var keeper = Usable("GateKeeperNPC", 95, 27, "RayTrigTalk", 1, Place("GateKeeper", 95, 27).transform).AddComponent<NPCBase>();
        keeper.dialogueTitle = "GateKeeperTalk";
        keeper.NPCTag = "GateKeeper";
        keeper.lookTarget = Place("Head", 95, 27, keeper.transform, 2.6f).transform;
        keeper.transaction = keeper.gameObject.AddComponent<CharTransaction>();
        keeper.transaction.transactionReward = CharTransaction.TransactionReward.gatebridge;
        // The toll is 10 coins. The Coins pickup at (93, 24) gives 12, which is enough to pay it
        // once.
        keeper.transaction.coinCost = 10;
        keeper.transaction.gatebridgeScript = gate;
        Pickup("Coins", 93, 24, ItemInstance.InstantUse.Coin, 12);
        Portcullis("PortcullisBeyond", 95, 36, "EndlessDeathSpawnActive");

        // H3: the lift (bottom at ground, top 5 m up) with its carriage lever, and the recall levers below and on the landing
        var lift = Saved(Place("Lift", 98, 9.5f)).AddComponent<DelusionLift>();
        lift.recallLocked = true;
        lift.startingLiftPosition = DelusionLift.LiftPosition.Bot;
        lift.liftTimer = 3;
        lift.liftAnim = Anim(lift.gameObject, null);
        lift.botPos = Place("LiftBottom", 98, 9.5f, lift.transform).transform;
        // The top marker is 5 m up, at the same height as the top recall lever and the landing.
        lift.topPos = Place("LiftTop", 98, 9.5f, lift.transform, 5).transform;
        lift.liftCarriage = Platform("LiftCarriage", 98, 9.5f, 3, lift.transform);
        // The carriage lever is a child of the carriage, so it rides up and down with it.
        Usable("CarriageLever", 98, 10.8f, "RayTrig", 1, lift.liftCarriage.transform).AddComponent<DelusionLiftLever>().delusionLift = lift;
        lift.leverBot = RecallLever(lift, "LiftLeverBottom", 5, 0, DelusionLiftLever.LiftLeverType.leverBot);
        lift.leverTop = RecallLever(lift, "LiftLeverTop", 16, 5, DelusionLiftLever.LiftLeverType.leverTop);
        // The landing is a thin, solid floor (3 × 0.01 × 4.5) at the top, 5 m up.
        Place("LiftLanding", 98, 13.25f, lift.transform, 5).AddComponent<BoxCollider>().size = new Vector3(3, 0.01f, 4.5f);

        // H4: the factory's control shuttles and turns the moving factory between A and B carrying the player; gears turn and tracks scroll
        var factory = Place("FactoryControl", 97, 65).AddComponent<MovingFactory>();
        factory.moveObjectTransform = Platform("MovingFactory", 97, 65, 4, root).transform;
        factory.pointA = Place("FactoryPointA", 97, 65).transform;
        factory.pointB = Place("FactoryPointB", 97, 75).transform;
        // Only point B is turned 180°, so the factory turns around between A and B as well as
        // moving 10 m.
        factory.pointB.rotation = Quaternion.Euler(0, 180, 0);
        factory.moveTime = 4;
        factory.rotateTime = 2;
        factory.pauseTime = 1;
        // The gears are children of the moving platform, 1 m up, so they travel with it.
        factory.rotateA = Place("GearA", 96, 64, factory.moveObjectTransform, 1).AddComponent<RotationConstant>();
        factory.rotateB = Place("GearB", 98, 64, factory.moveObjectTransform, 1).AddComponent<RotationConstant>();
        factory.rotateC = Place("GearC", 97, 66, factory.moveObjectTransform, 1).AddComponent<RotationConstant>();
        factory.scrollLeft = Track("TrackLeft", 95.5f, factory.moveObjectTransform);
        factory.scrollRight = Track("TrackRight", 98.5f, factory.moveObjectTransform);

        // H5: EasyPop zones: one pops the house inside and fades its wall, one slides a door, two share a barrier
        var pop = Zone("EPZoneHouse", 50).AddComponent<EPTransition_Fade>();
        var houseWall = Place("HouseWall", 92, 52, pop.transform);
        pop.renderersToFade = new Renderer[] { houseWall.AddComponent<MeshRenderer>() };
        pop.GetComponent<EPZone>().objectsToActivate = new[] { Place("HouseInterior", 92, 50, pop.transform, 0, false) };
        pop.GetComponent<EPZone>().objectsToDeactivate = new[] { Place("HouseLOD", 92, 50, pop.transform) };
        Zone("EPZoneDoor", 57).AddComponent<EPTransition_Door>().doors = new[] { Slide(Place("SlidingDoor", 92, 59)) };
        // The hall and vault zones share this one barrier instance.
        var barrier = Place("SharedBarrier", 92, 65.5f).AddComponent<EPSharedBarrier_Door>();
        barrier.doorParameters = Slide(barrier.gameObject);
        Zone("EPZoneHall", 64).AddComponent<EPTransition_Shared>().barriers = new EPSharedBarrier[] { barrier };
        Zone("EPZoneVault", 67).AddComponent<EPTransition_Shared>().barriers = new EPSharedBarrier[] { barrier };

        // H6: the academy portals and the portal key (a portal is used through its TriggerSendMessage)
        var spawns = world.GetComponent<SpawnPointManager>();
        foreach (var (type, z) in new[] { (AcademyPortalType.AcademyPortal, 40), (AcademyPortalType.EndlessPortal, 45), (AcademyPortalType.ClockworkPortal, 50) })
        {
            // Saved uses the object's name as its save id, so each portal's type name is also its
            // save key. Each portal type appears once here.
            var portal = Usable(type.ToString(), 97, z, "RayTrig", 2).AddComponent<TransitAcademyPortal>();
            portal.academyPortalType = type;
            portal.active_objs = new[] { Place("PortalGlow", 97, z, portal.transform, 0, false) };
            portal.inactive_objs = new[] { Place("PortalDark", 97, z, portal.transform) };
            Saved(portal.gameObject);
            var use = portal.gameObject.AddComponent<TriggerSendMessage>();
            use.objWithScript = portal.gameObject;
            // Using the portal sends "InactiveUse" to the portal's own object.
            use.messageToSend = "InactiveUse";
            spawns.academyPortals.Add(portal);
        }
        var quest = Giver("PortalKeyPedestal", 93, 40, "portalKey").GetComponent<QuestObject>();
        quest.TaskID = "academyPortals";
        quest.TaskStage = 10;
        Giver("PotionShelf", 93, 47, "potionHealth");

        // H7: ruins that fade up as the player comes near
        var ruins = Place("Ruins", 95, 85).AddComponent<MaterialFadeAlpha>();
        ruins.children = new[] { Place("RuinWall", 94, 86, ruins.transform).AddComponent<MeshRenderer>(), Place("RuinArch", 96, 86, ruins.transform).AddComponent<MeshRenderer>() };
        var near = Place("RuinsNear", 95, 85);
        // The fade-up trigger is 6 × 4 × 6, centred on the ruins.
        near.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
        near.GetComponent<BoxCollider>().isTrigger = true;
        near.AddComponent<FadeUpWhenPlayerNear>().fadeAlphaScript = ruins;

        // H8: a flare whose animator is set on start and that hides when its burst ends
        var flare = Place("Flare", 99, 85).AddComponent<AnimSetParamsOnStart>();
        flare.animatorsToSet = new[] { Anim(flare.gameObject, null) };
        // The flare sets the Int parameter "colour" to 2 when it starts.
        flare.boolOrTrigger = AnimSetParamsOnStart.BoolOrTrigger.Int;
        flare.animParamName = "colour";
        flare.intToSet = 2;
        flare.additionalBoolName = "burst";
        StandInHost.AddStateBehaviour(flare.animatorsToSet[0], ScriptableObject.CreateInstance<DisableOnAnimEnd>(), "burst");

        // H10: a web link button and the UI's deselect on mouse release
        Place("WebLinkButton", 99, 90).AddComponent<WebLink>().url = "https://store.steampowered.com/app/1050210/Dread_Delusion/";
        Place("SelectNull", 99, 90).AddComponent<SelectNullOnMouseUp>();
    }

    /// <summary>
    /// SetParent(false) runs before the world position is set, so x, y and z are always world
    /// coordinates.
    /// </summary>
    static GameObject Place(string name, float x, float z, Transform parent = null, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent ?? root, false);
        go.transform.position = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>A usable object: a collider of that width on RaycastLayer, tagged as PlayerRaycast reads it.</summary>
    static GameObject Usable(string name, float x, float z, string tag, float width, Transform parent = null, float y = 0)
    {
        var go = Place(name, x, z, parent, y);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1.5f, 0);
        // The box is raised 1.5 m, so a usable object is 3 m tall from the ground and 0.3 m deep.
        box.size = new Vector3(width, 3, 0.3f);
        return go;
    }

    static GameObject Saved(GameObject go)
    {
        // FromJsonOverwrite sets only uniqueIdentifier, the one field in the JSON. The object's
        // name becomes its save id, so saved objects need distinct names.
        JsonUtility.FromJsonOverwrite("{\"uniqueIdentifier\":\"" + go.name + "\"}", go.AddComponent<SaveableObject>());
        return go;
    }

    /// <summary>An Animator whose controller starts in that state.</summary>
    static Animator Anim(GameObject go, string state)
    {
        var anim = go.AddComponent<Animator>();
        // A null state leaves the controller in its default state.
        if (state != null) anim.Play(state);
        return anim;
    }

    static DoorDelusionClosed Event(Door type)
    {
        var behaviour = ScriptableObject.CreateInstance<DoorDelusionClosed>();
        behaviour.doorAnimType = type;
        return behaviour;
    }

    static DoorsDelusionStats Stats(GameObject go, Lock state)
    {
        var stats = go.AddComponent<DoorsDelusionStats>();
        stats.isLocked = state;
        stats.skillDifficulty = SkillDifficulty.veryEasy;
        // Every door made through Stats gets the same veryEasy difficulty, item destruction on
        // use, and a save id from its name.
        stats.destroyItemOnUse = true;
        Saved(go);
        return stats;
    }

    /// <summary>A door (at x 91 here) with its animator's states: swinging open to the front or back, closing, unbarring.</summary>
    public static DoorsDelusionStats Doorway(string name, float z, Lock state, float x = 91, Transform parent = null)
    {
        var door = Usable(name, x, z, "RayTrigDoor", 2, parent).AddComponent<DoorsDelusion>();
        door.doorStats = Stats(door.gameObject, state);
        door.doorAnim = Anim(door.gameObject, "Closed");
        // Each door event is attached to the state that matches it: open front, open back, closed
        // and unbar.
        foreach (var (type, on) in new[] { (Door.DoorOpenFront, "doorOpenFront"), (Door.DoorOpenBack, "doorOpenBack"), (Door.DoorClosed, "Closed"), (Door.DoorUnbarred, "doorUnbar") })
            StandInHost.AddStateBehaviour(door.doorAnim, Event(type), on);
        return door.doorStats;
    }

    static void Portcullis(string name, float x, float z, string fact)
    {
        var door = Saved(Usable(name, x, z, "RayTrig", 3)).AddComponent<DoorsDelusionVert>();
        // The player can open a portcullis only when it has no fact. With a fact, it waits for
        // that fact.
        door.playerCanOpen = fact == null;
        door.openOnFactTrue = fact;
        door.doorAnim = Anim(door.gameObject, "closed");
    }

    static ItemObjectTrigger Giver(string name, float x, float z, string item)
    {
        var giver = Usable(name, x, z, "RayTrig", 1).AddComponent<ItemObjectTrigger>();
        giver.itemInstance = new ItemInstance { itemInstanceID = item, amount = 1 };
        return giver;
    }

    static void Pickup(string name, float x, float z, ItemInstance.InstantUse use, int amount)
    {
        var go = Place(name, x, z);
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.isTrigger = true;
        // A new ItemInstance is assigned here. WorldCharacter.Pickup writes into the existing one
        // instead.
        go.AddComponent<ItemPickup>().itemInstance = new ItemInstance { instantUse = use, amount = amount };
    }

    /// <summary>A deck the player stands on (its top at its position) that carries the player who walks onto it.</summary>
    static GameObject Platform(string name, float x, float z, float size, Transform parent)
    {
        var deck = Place(name, x, z, parent);
        var floor = deck.AddComponent<BoxCollider>();
        // A 0.2 m floor centred at -0.1 has its top at 0, which is exactly the deck's position.
        floor.center = new Vector3(0, -0.1f, 0);
        floor.size = new Vector3(size, 0.2f, size);
        var ride = Place(name + "Ride", x, z, deck.transform);
        var box = ride.AddComponent<BoxCollider>();
        // The ride trigger fills the 2 m above the deck. Entering it parents the player to the
        // deck.
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(size, 2, size);
        box.isTrigger = true;
        ride.AddComponent<ParentPlayerOnEnter>().parentObject = deck;
        return deck;
    }

    /// <summary>A recall lever: the use point (DelusionLiftLever) and the lever it pulls (DelusionLever).</summary>
    static DelusionLever RecallLever(DelusionLift lift, string name, float z, float y, DelusionLiftLever.LiftLeverType type)
    {
        var use = Usable(name, 98, z, "RayTrig", 1, lift.transform, y).AddComponent<DelusionLiftLever>();
        use.delusionLift = lift;
        use.liftLeverType = type;
        // The handle sits 1 m above its use point, under it in the hierarchy.
        var lever = Place(name + "Handle", 98, z, use.transform, y + 1).AddComponent<DelusionLever>();
        lever.leverAnim = Anim(lever.gameObject, "lever_Ready");
        return lever;
    }

    static TextureScroll Track(string name, float x, Transform factory)
    {
        // Tracks are placed at z 65, the factory's start point A, and then move with it.
        var track = Place(name, x, 65, factory);
        track.AddComponent<MeshRenderer>();
        return track.AddComponent<TextureScroll>();
    }

    /// <summary>An EasyPop zone at x 92: a 4 m box that reacts to the player's layer.</summary>
    static GameObject Zone(string name, float z)
    {
        var zone = Place(name, 92, z, null, 1).AddComponent<EPZone>();
        // Default is Unity's built-in layer 0, so the mask is 1 << 0 = 1.
        zone.layerToCheck = 1 << LayerMask.NameToLayer("Default");
        zone.shapes.Add(new ZoneShape { size = new Vector3(4, 4, 4) });
        // Empty arrays leave every zone with non-null lists. The house zone replaces its own
        // afterwards.
        zone.objectsToActivate = new GameObject[0];
        zone.objectsToDeactivate = new GameObject[0];
        return zone.gameObject;
    }

    /// <summary>A door EasyPop slides up 3 m as it opens.</summary>
    static EP_DoorParams Slide(GameObject door) => new EP_DoorParams
    {
        doorTransform = door.transform, openType = TransformType.Position, openAmount = new Vector3(0, 3, 0), openCurve = AnimationCurve.EaseInOut(0, 0, 1, 1),
    };
}
