// The main scene's combatants (x 80..89), set up as their prefabs are: an enemy (controller, stats, combat,
// animator, audio, spawner, NavMeshAgent, capsule) with its detector sphere and combatant trigger children,
// walking its patrol points. Their animators' clip events are the assets' (Host.ClipEvents).
using UnityEngine;
using UnityEngine.AI;

public static class WorldEnemies
{
    static readonly int ignoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
    static readonly System.Collections.Generic.List<EnemyController> built = new System.Collections.Generic.List<EnemyController>();

    /// <summary>After the placeholders: the targets an enemy finds at run time are None in the scene, as Unity leaves them.</summary>
    public static void ClearTargets()
    {
        foreach (var e in built)
        {
            e.player = e.targetEnemyObj = e.targetFriendObj = e.targetLowHealthFriendObj = null;
            var d = e.myDetector;
            d.playerObj = d.currentEnemyTarget = d.currentFriendlyTarget = d.currentLowHealthFriend = null;
        }
        built.Clear();
    }

    public static void Build(GameObject world)
    {
        // G1: a guard patrolling two points north of its post
        Enemy("PatrolGuard", world, new Vector3(85, 0, 10), Point(world, 85, 16), Point(world, 85, 10));
        Crypt(world);
        Combat(world);
    }

    static Transform Point(GameObject world, float x, float z)
    {
        var p = new GameObject("PatrolPoint").transform;
        p.SetParent(world.transform, false);
        p.position = new Vector3(x, 0, z);
        return p;
    }

    static EnemyController Enemy(string name, GameObject world, Vector3 post, params Transform[] points)
    {
        var go = new GameObject(name);
        go.transform.SetParent(world.transform, false);
        go.transform.position = post;
        go.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        go.AddComponent<Animator>();
        go.AddComponent<CapsuleCollider>().center = Vector3.up;
        go.layer = ignoreRaycast;   // body and weapon on "Ignore Raycast": its sight (a linecast from its feet) passes them
        var enemy = go.AddComponent<EnemyController>();
        go.GetComponent<EnemyAnimator>().modelOfAnimator = go;
        built.Add(enemy);
        enemy.patrolPoints = points;
        enemy.patrolData = new PatrolData();
        enemy.combatTypes = new CombatTypes();
        go.AddComponent<AudioSource>();
        enemy.myAudio = go.AddComponent<EnemyAudio>();
        enemy.mySpawner = go.GetComponent<EnemySpawner>();
        enemy.mySpawner.enemyObject = go;
        var detector = enemy.myDetector = Child("Detector", go).AddComponent<EnemyDetector>();
        detector.myController = enemy;
        detector.sphereCollider = detector.gameObject.AddComponent<SphereCollider>();
        detector.sphereCollider.isTrigger = true;
        detector.sphereCollider.radius = 8;
        var trigger = Child("Hurtbox", go);
        trigger.tag = "Combatant";
        trigger.AddComponent<CapsuleCollider>().isTrigger = true;
        trigger.AddComponent<EnemyDamageTrigger>();
        detector.combatantTrigger = trigger.AddComponent<CombatantTrigger>();
        detector.combatantTrigger.enemycontroller = enemy;
        var pool = enemy.GetComponent<EnemyCombat>().rangedPool = Child("RangedPool", go).AddComponent<CombatantRangedPool>();
        pool.myController = enemy;
        var weapon = Child("WeaponClip", go);
        weapon.transform.localPosition = new Vector3(0, 1, 1);
        weapon.AddComponent<BoxCollider>().isTrigger = true;
        weapon.layer = ignoreRaycast;
        weapon.AddComponent<EnemyWpnCollider>().myController = enemy;
        weapon.SetActive(false);
        enemy.GetComponent<EnemyCombat>().weaponClip = weapon;
        return enemy;
    }

    /// <summary>G6-G9 (x 80..89, z 35..80): the crypt region with its ghoul (the ghoul's spawner under the region's
    /// trigger) and a pit; a trap on the path north of it; a creature wandering between two points; the crypt wyrm.
    /// The region, pit, trap and creature are a root of their own ("CryptArea"): what their prefabs leave None stays None.</summary>
    static void Crypt(GameObject world)
    {
        var area = new GameObject("CryptArea");
        var region = Box("CryptEncounter", area, new Vector3(85, 1, 40), new Vector3(8, 4, 10)).AddComponent<EnemyCombatEncounter>();
        var ghoul = Enemy("CryptGhoul", world, new Vector3(85, 0, 43));
        ghoul.GetComponent<EnemyStats>().maxHealth = 60;
        ghoul.myDetector.sphereCollider.radius = 5;
        ghoul.mySpawner = Child("GhoulSpawner", region.gameObject).AddComponent<EnemySpawner>();
        ghoul.mySpawner.enemyObject = ghoul.gameObject;
        ghoul.mySpawner.maxDaysUntilRespawn = 1;
        Box("CryptPit", area, new Vector3(87, 1, 40), new Vector3(1.5f, 2, 1.5f)).AddComponent<DeathFallScript>();

        // the trap: the plate the player steps on, the blades that spring over it, the mechanism to pick (ahead)
        var trap = Box("Trap", area, new Vector3(82, 1, 58), new Vector3(1, 4, 1), false).AddComponent<Trap>();
        trap.tag = "RayTrigPick";
        trap.gameObject.layer = LayerMask.NameToLayer("RaycastLayer");
        trap.GetComponent<LockStats>().skillDifficulty = SkillDifficulty.veryEasy;
        trap.trapAnim = trap.gameObject.AddComponent<Animator>();
        trap.trapAnim.Play("trapSet");
        trap.lookTarget = trap.transform;
        trap.weaponCollider = Box("TrapBlades", trap.gameObject, new Vector3(82, 1, 56), new Vector3(2, 2, 2));
        trap.weaponCollider.AddComponent<EnemyWpnCollider>();
        trap.weaponCollider.SetActive(false);
        Box("TrapPlate", area, new Vector3(82, 1, 56), new Vector3(2, 2, 1)).AddComponent<TrapTrigger>().trapScript = trap;

        // G7: a creature that wanders between two points and follows the player it sees ahead of it
        var creature = Child("CryptRat", area);
        creature.transform.position = new Vector3(82, 0, 64);
        creature.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        creature.AddComponent<Animator>();
        creature.AddComponent<AudioSource>();
        creature.AddComponent<SphereCollider>().isTrigger = true;
        creature.GetComponent<SphereCollider>().radius = 6;
        var rat = creature.AddComponent<PassiveController>();
        rat.passiveType = PassiveController.PassiveType.FollowsPlayer;
        rat.patrolPoints = new[] { Point(area, 82, 67), Point(area, 82, 64) };
        rat.patrolPauseTime = 1;

        // G9: the wyrm circling the crypt's gate lands (its animator's clips) while the player is near
        var wyrm = Child("CryptWyrm", world);
        wyrm.transform.position = new Vector3(87, 0, 76);
        wyrm.AddComponent<SphereCollider>().isTrigger = true;
        wyrm.GetComponent<SphereCollider>().radius = 4;
        var crypt = wyrm.AddComponent<CryptWyrm>();
        crypt.cryptWyrmAnim = wyrm.AddComponent<Animator>();
        crypt.cryptWyrmAnim.Play("wyrmFlying");
        crypt.wyrmDialogue = Child("WyrmDialogue", wyrm);
        crypt.wyrmDialogue.SetActive(false);
    }

    /// <summary>G7 and E1: a talking NPC's body (talk: its child that is spoken to) as its prefab makes it, a combatant
    /// of the town that cannot fight: it keeps its post, follows the player when told to and stops while spoken to.
    /// The dialogue area is not filled by placeholders, so the parts it uses are all set here.</summary>
    public static EnemyController Follower(GameObject body, GameObject talk)
    {
        body.AddComponent<NavMeshAgent>().stoppingDistance = 2;
        body.AddComponent<Animator>();
        var npc = body.AddComponent<EnemyController>();
        (npc.myFaction, npc.hostileType, npc.canSpeakToPlayer, npc.npcDialogueObj) = (Factions.Union, EnemyController.HostileType.CannotFight, true, talk);
        body.AddComponent<AudioSource>();
        npc.myAudio = body.AddComponent<EnemyAudio>();
        npc.mySpawner = body.GetComponent<EnemySpawner>();
        npc.mySpawner.enemyObject = body;
        var weapon = npc.GetComponent<EnemyCombat>().weaponClip = Child("WeaponClip", body);
        weapon.AddComponent<EnemyWpnCollider>().myController = npc;
        weapon.SetActive(false);
        var detector = npc.myDetector = Child("Detector", body).AddComponent<EnemyDetector>();
        detector.myController = npc;
        detector.sphereCollider = detector.gameObject.AddComponent<SphereCollider>();
        (detector.sphereCollider.isTrigger, detector.sphereCollider.radius) = (true, 10);
        return npc;
    }

    static GameObject Box(string name, GameObject parent, Vector3 at, Vector3 size, bool trigger = true)
    {
        var go = Child(name, parent);
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider>();
        (box.size, box.isTrigger) = (size, trigger);
        return go;
    }

    /// <summary>G2-G5 (x 80..89, z -60..-20), each out of the others' sight: a brute that attacks on sight, with a wall
    /// to hide behind; an archer and a caster (their own arrow and missile); a goblin that fights only once hit (its
    /// faction's reputation, loot and kill fact); a training dummy.</summary>
    static void Combat(GameObject world)
    {
        Enemy("Brute", world, new Vector3(81, 0, -22));
        Box("BruteWall", world, new Vector3(84, 1, -24), new Vector3(0.4f, 4, 6), false);
        Quiver(Enemy("Archer", world, new Vector3(81, 0, -50))).rangedAttacks = EnemyController.RangedAttacks.Ranged_Bow;
        Quiver(Enemy("Caster", world, new Vector3(88, 0, -50))).rangedAttacks = EnemyController.RangedAttacks.Ranged_Spell;
        var goblin = Enemy("Goblin", world, new Vector3(85, 0, -35));
        goblin.transform.rotation = Quaternion.Euler(0, 180, 0);
        goblin.hostileType = EnemyController.HostileType.Passive;
        goblin.myFaction = Factions.Goblin;
        goblin.enemyFactions = new[] { Factions.Union };
        goblin.deathGivesReputation = true;
        goblin.GetComponent<EnemyStats>().maxHealth = 40;
        goblin.mySpawner.optionalEnemyID = "GoblinChief";
        var loot = goblin.mySpawner.enemyLoot = goblin.gameObject.AddComponent<EnemyLootDrop>();
        loot.lootDropItems_Common = new[] { StandInHost.NewPrefab("GoblinLoot") };
        var dummy = Enemy("TrainingDummy", world, new Vector3(88, 0, -58));
        dummy.hostileType = EnemyController.HostileType.Passive;
        dummy.meleeAttacks = EnemyController.MeleeAttacks.Melee_None;
        dummy.GetComponent<NavMeshAgent>().speed = 0;
        dummy.myDetector.combatantTrigger.gameObject.AddComponent<EnemyDummy>();
    }

    /// <summary>The enemy's own arrow and homing missile (with its explosion) in its ranged pool, loosed from its hands.</summary>
    static EnemyController Quiver(EnemyController enemy)
    {
        var pool = enemy.GetComponent<EnemyCombat>().rangedPool;
        pool.defaultPosition = Child("ShootPoint", pool.gameObject).transform;
        pool.defaultPosition.localPosition = new Vector3(0, 1.5f, 0.8f);
        pool.arrow = ScenePlayer.Arrow(Child("EnemyArrow", pool.gameObject));
        pool.missile = ScenePlayer.Missile(Child("EnemyMissile", pool.gameObject));
        return enemy;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
