// G1-G9: enemies, followers, traps and the crypt wyrm (objects at x 80..89).
using System;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Looks the object up by its scene name on each call, so every test reads the objects of the
    /// game booted for its own test instance.
    /// </summary>
    static GameObject Obj(string name) => GameObject.Find(name);

    /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
    static bool RunUntil(Func<bool> condition, float seconds)
    {
        // Checks the condition before each 1/60 s frame, so a 1 s limit gives about 60 frames. The
        // last check after the loop catches a condition that first holds after the final frame.
        for (float t = 0; t < seconds; t += 1 / 60f) { if (condition()) return true; Host.Frame(); }
        return condition();
    }

    /// <summary>New game, character created: the game running.</summary>
    void Play()
    {
        // Uses the base class's new-game steps, then waits 2.1 s before the book's exit button is
        // clicked.
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        // The string only sets the count: its three characters give three clicks on the first
        // character-creation choice, and the characters themselves are unused.
        foreach (var _ in "123") Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    [Fact]
    public void G1_GuardWalksItsPatrolPointsAndBackToItsPost()
    {
        Play();
        var guard = Obj("PatrolGuard").transform;
        // The guard must first reach z > 14.9 within 10 s. Only after that does the 20 s wait for
        // its return below z 11.1 begin, so the order of the two checks is part of the test.
        Assert.True(RunUntil(() => guard.position.z > 14.9f, 10));
        Assert.True(RunUntil(() => guard.position.z < 11.1f, 20));
    }

    static EnemyController Enemy(string name) => Obj(name).GetComponent<EnemyController>();
    /// <summary>
    /// A property, so it re-reads the current health on each use; the tests keep a copy in a local
    /// before an attack and compare it with later reads.
    /// </summary>
    static float Health => DelusionStats.Instance.characterStats.currentHealth;

    /// <summary>Puts the player at (x, z) facing +z (the walk there crosses other areas and is left out).</summary>
    static void Stand(float x, float z)
    {
        Player.transform.SetPositionAndRotation(new Vector3(x, 1, z), Quaternion.identity);
        // One frame lets the game see the new position before the next input step, unlike At
        // below, which runs 0.1 s.
        Host.Frame();
    }

    /// <summary>Playing with the weapon kit (sword; speed, slow and time spells) taken.</summary>
    void PlayWithSword()
    {
        Play();
        // The weapon kit is taken by standing at (77, 3) and pressing Interact.
        Stand(77, 3);
        Host.Step("Interact");
    }

    [Fact]
    public void G2_TheBruteMissesACrouchingPlayerBehindItAttacksOneItHearsAndLosesHimBehindAWall()
    {
        Play();
        var brute = Enemy("Brute");
        // The first Crouch step makes the player crouch before being placed behind the brute; the
        // second one below ends the crouch so the brute can hear him.
        Host.Step("Crouch");
        Stand(81, -25);
        Host.Run(1);
        // After a second spent crouching behind it, the brute has picked no target.
        Assert.Null(brute.targetEnemyObj);
        float health = Health;
        Host.Step("Crouch");
        // Standing up must cost health within 6 s, which means the brute heard the player and
        // struck.
        Assert.True(RunUntil(() => Health < health, 6));
        Assert.Equal(EnemyController.CombatModes.InCombat, brute.combatMode);
        // The new spot puts the player behind a wall, and the brute must drop its target within a
        // second.
        Stand(86.5f, -24);
        Assert.True(RunUntil(() => brute.targetEnemyObj == null, 1));
    }

    [Fact]
    public void G3_TheArcherShootsArrowsAndTheCasterHomingMissilesAtThePlayerInSight()
    {
        Play();
        float health = Health;
        // The player is placed in the archer's sight and must lose health within 5 s.
        Stand(81, -43);
        Assert.True(RunUntil(() => Health < health, 5));
        // The archer's pooled arrow is active, which shows the damage came from a shot arrow.
        Assert.True(Enemy("Archer").GetComponent<EnemyCombat>().rangedPool.arrow.gameObject.activeSelf);
        health = Health;
        // The player is now moved into the caster's sight.
        Stand(88, -43);
        Assert.True(RunUntil(() => Health < health, 5));
        Assert.Equal(EnemyCombat.SpellType.Missile, Enemy("Caster").GetComponent<EnemyCombat>().currentSpellType);
        var casting = Obj("Caster").GetComponent<Animator>();
        int shots = 0;
        bool firing = false;
        // Counts only the frames where the caster enters the SpellFire1 state (now true, firing
        // still false), so a cast lasting many frames counts once. The check turns true at the
        // third cast.
        bool Fired() { bool now = casting.GetCurrentAnimatorStateInfo(0).IsName("SpellFire1"); shots += now && !firing ? 1 : 0; firing = now; return shots == 3; }
        Assert.True(RunUntil(Fired, 15));
        // The extra half second lets the last missile finish its flight before the caster's health
        // is read.
        Host.Run(0.5f);
        var caster = Obj("Caster").GetComponent<EnemyStats>();
        Assert.Equal(caster.maxHealth, caster.currentHealth);   // three missiles more, none went off in its hands
    }

    [Fact]
    public void G4_AHitGoblinIsSlowedAndHurtShowsItsHealthBarAndFightsBackAndTheDummyShrinks()
    {
        PlayWithSword();
        var goblin = Enemy("Goblin");
        var stats = goblin.GetComponent<EnemyStats>();
        // The player stands next to the goblin, which is still on patrol a second later because it
        // has not noticed him.
        Stand(85, -36.2f);
        Host.Run(1);
        Assert.Equal(EnemyController.CombatModes.Patrolling, goblin.combatMode);
        // The spell is switched, charged by holding Spell 1 for 1.1 s and cast on release. The
        // goblin being slowed afterwards shows the slow spell was the one cast.
        Host.Step("SwitchSpell");
        Host.Step("Spell 1");
        Host.Run(1.1f);
        Host.Step("Spell 0");
        Assert.True(stats.isSlowed > 0);
        Host.Run(1.2f);
        // Two sword taps, each followed by 0.6 s for the swing to land.
        Host.Step("Attack Tap");
        Host.Run(0.6f);
        Host.Step("Attack Tap");
        Host.Run(0.6f);
        Assert.True(stats.currentHealth < stats.maxHealth);
        var bar = DelusionGUI.Instance.enemyHealthBar;
        Assert.True(bar.gameObject.activeSelf);
        // The enemy health bar's slider must match the health fraction to three decimals; for
        // example, 40 of 50 health gives 0.8.
        Assert.Equal((float)stats.currentHealth / stats.maxHealth, bar.healthSlider.value, 3);
        Assert.Equal(EnemyController.HostileType.Aggressive, goblin.hostileType);
        float health = Health;
        // The goblin has turned Aggressive and must hurt the player within 5 s.
        Assert.True(RunUntil(() => Health < health, 5));

        var dummy = Obj("TrainingDummy").transform;
        Stand(88, -59.2f);
        Host.Run(1);
        Host.Step("Attack Tap");
        Host.Run(0.6f);
        // One sword hit on the training dummy scales its x down to 0.9.
        Assert.Equal(0.9f, dummy.localScale.x, 3);
    }

    [Fact]
    public void G4_AFireballHurtsTheGoblinWithItsMissileAndThenItsOwnExplosionDamage()
    {
        Play();
        // The second kit, at (79, 3), is the mage kit instead of the weapon kit.
        Stand(79, 3);
        Host.Step("Interact");                           // the mage kit: a dagger, the fireball the quick spell
        var goblin = Enemy("Goblin").GetComponent<EnemyStats>();
        Stand(85, -36.2f);
        // The quick spell is charged for 1.1 s and released at the goblin.
        Host.Step("Spell 1");
        Host.Run(1.1f);
        Host.Step("Spell 0");
        // The damage values are read from the first pooled missile to compute the expected health.
        var fireball = Player.GetComponent<PlayerAnimations>().fireballPool.missilePool[0];
        // the missile strikes it unaware with a dagger in hand (four times its damage), then the explosion, fought
        Assert.Equal(goblin.maxHealth - 4 * fireball.missileDamage - fireball.explosionDamage, goblin.currentHealth);
        // After both hits the goblin is still active, so they were not enough to kill it.
        Assert.True(goblin.gameObject.activeSelf);
    }

    [Fact]
    public void G5_AKilledGoblinDropsLootCountsInKillFactsAndReputationAndIsReportedToQuests()
    {
        PlayWithSword();
        var events = new System.Collections.Generic.List<string>();
        // Every quest-object call is recorded as "id type", so the kill's report can be found
        // later as "Goblin Kill".
        DelusionQuest.Instance.QuestObjectCalled.AddListener((id, type) => events.Add(id + " " + type));
        // Both faction reputations are saved before the kill, so the checks below compare against
        // these starting values.
        int goblins = DelusionStats.Instance.CheckFactionRepAsInt(Factions.Goblin), union = DelusionStats.Instance.CheckFactionRepAsInt(Factions.Union);
        var goblin = Obj("Goblin");
        Stand(85, -36.2f);
        // Up to four sword taps, one second apart. The loop stops as soon as the goblin is
        // inactive.
        for (int i = 0; i < 4 && goblin.activeSelf; i++)
        {
            Host.Step("Attack Tap");
            Host.Run(1);
        }
        // The extra 1.5 s lets the death finish and the loot appear.
        Host.Run(1.5f);
        Assert.False(goblin.activeSelf);
        // The loot clone must land at exactly (85, 0, -35).
        Assert.Equal(new Vector3(85, 0, -35), Obj("GoblinLoot(Clone)").transform.position);
        var facts = DelusionSave.Instance.Facts;
        // A single kill sets the GoblinKilled and NoneKilled counts to 1 and the GoblinChiefKilled
        // flag to true.
        Assert.True(facts.GetFact("GoblinKilled", out int killed) && killed == 1);
        Assert.True(facts.GetFact("NoneKilled", out killed) && killed == 1);
        Assert.True(facts.GetFact("GoblinChiefKilled", out bool chief) && chief);
        // The kill lowers the Goblin reputation by one and raises the Union reputation by one.
        Assert.Equal(goblins - 1, DelusionStats.Instance.CheckFactionRepAsInt(Factions.Goblin));
        Assert.Equal(union + 1, DelusionStats.Instance.CheckFactionRepAsInt(Factions.Union));
        Assert.Contains("Goblin Kill", events);
    }

    /// <summary>Puts the player at (x, z) facing +z (the walk from the start crosses other areas and is left out).</summary>
    static void At(float x, float z)
    {
        Player.transform.position = new Vector3(x, 1, z);
        Player.transform.rotation = Quaternion.identity;
        // Runs 0.1 s (about six frames) rather than Stand's single frame, so region triggers at
        // the new spot can react before the next step.
        Host.Run(0.1f);
    }

    /// <summary>Walks forward (+z) until past z.</summary>
    static void WalkPast(float z)
    {
        Host.Step("Move 0 1");
        // The result of the wait is ignored: if z is not passed within 3 s the walk still stops,
        // and the test's later checks catch the miss.
        RunUntil(() => Player.transform.position.z > z, 3);
        Host.Step("Move 0 0");
    }

    static CharacterStats Stats => DelusionStats.Instance.characterStats;

    [Fact]
    public void G6_TheCryptGhoulComesWithItsRegionResetsWhenThePlayerDiesAndRespawnsAtARestADayAfterItsDeath()
    {
        Play();
        var spawner = Obj("GhoulSpawner").GetComponent<EnemySpawner>();
        // The ghoul is reached through its spawner, because the ghoul object starts inactive and a
        // name lookup would not find it.
        var ghoul = spawner.enemyObject.GetComponent<EnemyController>();
        Assert.False(ghoul.gameObject.activeSelf);
        At(77, 3);
        Host.Step("Interact");                           // the weapon kit
        At(25, 10);
        Host.Step("Interact");                           // the traveller's kit: the time spell

        // Placing the player inside the crypt region makes the spawner activate the ghoul.
        At(85, 36);                                       // into the crypt
        Assert.True(ghoul.gameObject.activeSelf);
        WalkPast(41.7f);                                  // up to the ghoul, who hears the player and fights
        Assert.True(RunUntil(() => ghoul.combatMode == EnemyController.CombatModes.InCombat, 3));
        At(87, 38.5f);
        Host.Step("Move 0 1");                            // into the pit
        // Walking into the pit kills the player, which the test sees as the game state leaving
        // RUNNING within 2 s.
        RunUntil(() => DelusionManager.Instance.CurrentGameState != DelusionManager.GameState.RUNNING, 2);
        Host.Step("Move 0 0");
        Host.Run(0.5f);                                   // the player's death resets the ghoul
        Assert.Equal(EnemyController.CombatModes.Patrolling, ghoul.combatMode);
        Assert.Empty(ghoul.myDetector.enemyCombatantsDetected);
        // The respawn must bring the game back to RUNNING within 6 s.
        Assert.True(RunUntil(() => DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING, 6));
        Host.Run(0.2f);
        Assert.False(ghoul.gameObject.activeSelf);        // the player respawned outside the crypt

        At(85, 36);
        // When the player comes back, the ghoul is at its full 60 health, so the earlier fight
        // left nothing behind.
        Assert.Equal(60, ghoul.myStats.currentHealth);
        WalkPast(41.7f);
        // Up to six sword taps, one second apart, stopping once the ghoul's health reaches 0.
        for (int i = 0; i < 6 && ghoul.myStats.currentHealth > 0; i++) { Host.Step("Attack Tap"); Host.Run(1f); }
        Host.Run(1.5f);
        Assert.False(ghoul.gameObject.activeSelf);
        // Stepping out to z 30 and back in re-enters the crypt region, which is what would bring a
        // ghoul back.
        At(85, 30);
        At(85, 36);                                       // back in before a day has passed: no ghoul
        Assert.False(ghoul.gameObject.activeSelf);
        // The time spell is charged for 1.5 s and cast before the SleepUntilNoon click. The day
        // counter must then rise by exactly one, and the ghoul comes back with 60 health.
        Host.Step("Spell 1");
        Host.Run(1.5f);
        Host.Step("Spell 0");
        int days = Stats.daysPlayed;
        Host.Step("click DelusionDayNight.SleepUntilNoon");
        Host.Run(2.1f);
        Assert.Equal(days + 1, Stats.daysPlayed);
        Assert.True(ghoul.gameObject.activeSelf);
        Assert.Equal(60, ghoul.myStats.currentHealth);
    }

    [Fact]
    public void G6_ALevelTwoGhoulComesStrongerAndDiesAndAGuardWithoutAHolsteredWeaponResetsWhenThePlayerDies()
    {
        Play();
        var ghoul = Obj("GhoulSpawner").GetComponent<EnemySpawner>().enemyObject.GetComponent<EnemyController>();
        // The level is set before the player enters the crypt, so the spawn uses level 2.
        ghoul.myLevel = EnemyController.CombatantLevel.Level_2;
        foreach (var fists in new[] { ghoul, Enemy("PatrolGuard") })
            fists.GetComponent<EnemyAnimator>().meleeWpnsHolstered = new GameObject[1];   // fists: no holstered weapon in its slot
        At(77, 3);
        Host.Step("Interact");                           // the weapon kit
        At(85, 36);                                       // into the crypt: its ghoul a level up, half as strong again
        // The 90 health matches the level-one ghoul's 60 times 1.5. The tuple checks max health,
        // current health and damage at once.
        Assert.Equal((90, 90, 12), (ghoul.myStats.maxHealth, ghoul.myStats.currentHealth, ghoul.myStats.enemyDamage));
        WalkPast(41.7f);
        // Up to ten taps this time, since the stronger ghoul has more health.
        for (int i = 0; i < 10 && ghoul.myStats.currentHealth > 0; i++) { Host.Step("Attack Tap"); Host.Run(1f); }
        Host.Run(1.5f);
        Assert.False(ghoul.gameObject.activeSelf);        // it died

        // The same pit death as in the test above, now with the ghoul already dead.
        At(87, 38.5f);
        Host.Step("Move 0 1");                            // into the pit
        RunUntil(() => DelusionManager.Instance.CurrentGameState != DelusionManager.GameState.RUNNING, 2);
        Host.Step("Move 0 0");
        Assert.True(RunUntil(() => DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING, 6));   // the guard's reset lets the player respawn
    }

    [Fact]
    public void G7_TheCreatureWandersBetweenItsPointsAndFollowsThePlayerItSees()
    {
        Play();
        var rat = Obj("CryptRat").transform;
        // The rat must first move past z 65.9 and then back below z 65.1, each within 6 s, which
        // shows it travels between its two points.
        Assert.True(RunUntil(() => rat.position.z > 65.9f, 6));
        Assert.True(RunUntil(() => rat.position.z < 65.1f, 6));
        At(85, 68);                                       // ahead of it, to its right
        // Seeing the player makes the rat move toward him, past x 84.
        Assert.True(RunUntil(() => rat.position.x > 84, 6));
    }

    [Fact]
    public void G8_TheTrapHurtsThePlayerWhoWalksInUntilALockpickRollDisarmsIt()
    {
        Play();
        At(38, -4);                                       // the lockpicks
        // The spot at z 54.5 is just short of the plate that WalkPast then crosses.
        At(82, 54.5f);
        float health = Stats.currentHealth;
        WalkPast(55.6f);                                  // onto the plate
        Host.Run(1.2f);
        // Stepping on the plate costs exactly 10 health within 1.2 s.
        Assert.Equal(health - 10, Stats.currentHealth);
        Host.Run(2f);
        Assert.True(Obj("Trap").GetComponent<Trap>().isReady);   // retracted: armed again
        var lockStats = Obj("Trap").GetComponent<LockStats>();
        // Seeding the random source makes the lockpick rolls repeat the same way on every run.
        StandInHost.Seed(1);
        // Up to five pick attempts, stopping once the trap is unlocked.
        for (int roll = 0; roll < 5 && lockStats.isLocked; roll++)
        {
            // With no picks left, the player collects more at (38, -4) and returns to the trap at
            // z 55.7.
            if (Stats.picks == 0) { At(38, -4); At(82, 55.7f); }
            Host.Step("Interact");
            // Each Interact on the trap starts a roll, and the game must return to RUNNING within
            // 5 s.
            Assert.Equal(DelusionManager.GameState.ROLL, DelusionManager.Instance.CurrentGameState);
            Assert.True(RunUntil(() => DelusionManager.Instance.CurrentGameState == DelusionManager.GameState.RUNNING, 5));
        }
        Assert.False(lockStats.isLocked);
        At(82, 54.5f);
        health = Stats.currentHealth;
        WalkPast(55.6f);
        Host.Run(1.2f);
        // Once disarmed, walking over the same plate leaves health unchanged.
        Assert.Equal(health, Stats.currentHealth);
    }

    [Fact]
    public void G9_TheCryptWyrmLandsWhileThePlayerIsNear()
    {
        Play();
        var wyrm = Obj("CryptWyrm").GetComponent<CryptWyrm>();
        At(87, 70);
        // For 2 s at z 70 the player is not near enough, so the wyrm stays up.
        Host.Run(2f);
        Assert.False(wyrm.wyrmHasLanded);
        WalkPast(72.5f);
        Host.Run(2f);
        // Crossing z 72.5 makes the wyrm land and shows its dialogue.
        Assert.True(wyrm.wyrmHasLanded && wyrm.wyrmDialogue.activeSelf);
        At(87, 66);
        Host.Run(2f);
        // Stepping back to z 66 makes it take off again and hides the dialogue.
        Assert.False(wyrm.wyrmHasLanded || wyrm.wyrmDialogue.activeSelf);
    }
}
