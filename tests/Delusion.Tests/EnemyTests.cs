// G1-G9: enemies, followers, traps and the crypt wyrm (objects at x 80..89).
using System;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    static GameObject Obj(string name) => GameObject.Find(name);

    /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
    static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f) { if (condition()) return true; Host.Frame(); }
        return condition();
    }

    [Fact]
    public void G1_GuardWalksItsPatrolPointsAndBackToItsPost()
    {
        StandInHost.Log = m => System.IO.File.AppendAllText("/tmp/i11/log.txt", m + "\n");
        StartNewGame();
        var guard = Obj("PatrolGuard").transform;
        Host.Run(5);
        var ag = guard.GetComponent<UnityEngine.AI.NavMeshAgent>(); var ec = guard.GetComponent<EnemyController>();
        System.IO.File.AppendAllText("/tmp/i11/log.txt", $"DBG {guard.position} {ag.hasPath} {ag.destination} {ag.isStopped} {ag.speed} {ag.enabled} {ec.combatMode} {ec.patrolData.patrolPaused} {ec.enabled} {guard.gameObject.activeInHierarchy} {ec.patrolPoints.Length} {ec.hostileType} T={(ec.targetEnemyObj ? ec.targetEnemyObj.name : "none")} P={Player.transform.position}\n");
        Assert.True(RunUntil(() => guard.position.z > 14.9f, 10));
        Assert.True(RunUntil(() => guard.position.z < 11.1f, 10));
        Assert.True(RunUntil(() => guard.position.z > 14.9f, 10));
    }
}
