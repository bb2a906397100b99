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

    /// <summary>New game, character created: the game running.</summary>
    void Play()
    {
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        foreach (var _ in "123") Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    [Fact]
    public void G1_GuardWalksItsPatrolPointsAndBackToItsPost()
    {
        Play();
        var guard = Obj("PatrolGuard").transform;
        Assert.True(RunUntil(() => guard.position.z > 14.9f, 10));
        Assert.True(RunUntil(() => guard.position.z < 11.1f, 20));
    }
}
