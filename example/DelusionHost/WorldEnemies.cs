// The main scene's combatants (x 80..89), set up as their prefabs are: an enemy (controller, stats, combat,
// animator, audio, spawner, NavMeshAgent, capsule) with its detector sphere and combatant trigger children,
// walking its patrol points. Their animators' clip events are the assets' (Host.ClipEvents).
using UnityEngine;
using UnityEngine.AI;

public static class WorldEnemies
{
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
        var enemy = go.AddComponent<EnemyController>();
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
        weapon.AddComponent<EnemyWpnCollider>().myController = enemy;
        weapon.SetActive(false);
        enemy.GetComponent<EnemyCombat>().weaponClip = weapon;
        return enemy;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
