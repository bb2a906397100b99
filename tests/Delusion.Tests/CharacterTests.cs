// D1-D10: character creation, stats, buffs, dice, lore, charm, character panels, world state. The character
// area's objects stand at x 50..59 (example/DelusionHost/WorldCharacter.cs).
using UnityEngine;
using Xunit;

/// <summary>
/// Every test but the dice one starts a new game through CreateCharacter, puts the player on fixed
/// spots of the character area by setting its transform, and drives the game with Host.Step
/// commands (inputs, debug keys and "click" targets) and Host.Run waits. The tests then assert on
/// the game's singletons, mostly the CharacterStats read through Stats. They depend on that area's
/// layout and on each wait being long enough for rolls, animations, buffs and dialogue to settle
/// before the next assertion. The dice test calls DelusionDiceRoll directly, without a new game.
/// </summary>
public class CharacterTests : GameTest
{
    /// <summary>
    /// Evaluated on each access, so it never holds on to an earlier DelusionStats instance or
    /// characterStats object.
    /// </summary>
    static CharacterStats Stats => DelusionStats.Instance.characterStats;

    /// <summary>Puts the player at (x, z) facing +z.</summary>
    static void Stand(float x, float z)
    {
        // Sets the transform directly instead of walking there; the identity rotation is what
        // makes "Move 0 1" in Walk and the object in front of Use lie along +z.
        Player.transform.position = new Vector3(x, 1, z);
        Player.transform.rotation = Quaternion.identity;
        Host.Frame();
    }

    /// <summary>Walks forward (+z) for that long.</summary>
    static void Walk(float seconds)
    {
        // Movement input stays held until the "Move 0 0" step, so the distance covered depends on
        // the time given and the walk speed.
        Host.Step("Move 0 1");
        Host.Run(seconds);
        Host.Step("Move 0 0");
    }

    /// <summary>Stands in front of the object at (x, 4) and uses it.</summary>
    static void Use(float x)
    {
        // The object stands at z 4, so the player ends up 3 units in front of it and facing it.
        Stand(x, 1);
        Host.Step("Interact");
    }

    /// <summary>Holds the spell key until the quick spell fires, then lets go.</summary>
    static void Cast()
    {
        // The key is held for 1.1 s before release, then 1.2 s pass so that the callers'
        // assertions see the spell's effect.
        Host.Step("Spell 1");
        Host.Run(1.1f);
        Host.Step("Spell 0");
        Host.Run(1.2f);
    }

    /// <summary>A new game with the backstory chosen by the character creation buttons (One..Four = Might..Persona).</summary>
    void CreateCharacter(string youth = "One", string career = "One", string downfall = "One")
    {
        // The 2 s wait comes before the first book click. The three choices are clicked in order
        // youth, career, downfall; a choice of "Two", for example, becomes "click
        // DelusionBooks.CharCreateBtn_Two".
        StartNewGame();
        Host.Run(2f);
        Host.Step("click DelusionBooks.BookButtonExit");
        foreach (var choice in new[] { youth, career, downfall }) Host.Step("click DelusionBooks.CharCreateBtn_" + choice);
    }

    [Fact]
    public void D1_CharacterCreationSetsTheBackstoryCoreStatAndSkills()
    {
        // One, Two and Three are expected to give Might, Guile and Wisdom, a core might of 3 and
        // lockpick and casting of 25 each.
        CreateCharacter("One", "Two", "Three");
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.Equal((CharBackstoryStat.Might, CharBackstoryStat.Guile, CharBackstoryStat.Wisdom), (Stats.charStoryYouth, Stats.charStoryCareer, Stats.charStoryDownfall));
        Assert.Equal(3, Stats.might.GetValue(false));
        Assert.Equal(5 + 20, Stats.lockpick.GetValue());
        Assert.Equal(5 + 20, Stats.casting.GetValue());
    }

    [Fact]
    public void D2_GlimmersPickedUpBecomeDelusionsSpentOnACoreStat()
    {
        CreateCharacter();
        // This click comes before any glimmer is picked up, and the assertion after the walk still
        // expects guile 1, so it must spend nothing.
        Host.Step("click DelusionStats.LevelUpGuile");
        // The walk from here picks up the glimmers, which the assertion expects as 3 unspent
        // delusions.
        Stand(53, -13);
        Walk(0.5f);
        Assert.Equal((1, 3), (Stats.guile.GetValue(false), Stats.delusions));
        Host.Step("click DelusionStats.LevelUpGuile");
        Assert.Equal((2, 2), (Stats.guile.GetValue(false), Stats.delusions));
    }

    [Fact]
    public void D3_ADeathFallKillsAndThePlayerRespawnsAtTheNearestPointWithFortyPercentHealth()
    {
        CreateCharacter();
        Stand(55, -7);
        Walk(0.3f);
        // The second walk, from (58, 17), leads into the death fall, and the 4 s run covers the
        // death and the respawn.
        Stand(58, 17);
        Walk(0.3f);
        Host.Run(4f);
        Assert.Equal(1, Stats.timesDied);
        // Both sides are truncated to int, so a health of, say, 40.6 still matches a maximum of
        // 101 taken at 40 %.
        Assert.Equal((int)(Stats.maxHealth.GetValue() * 0.4), (int)Stats.currentHealth);
        Assert.Equal(new Vector3(51, 1, 25), Player.transform.position);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
    }

    [Fact]
    public void D3_DamageHurtsHealingHealsGodModeIgnoresDamage()
    {
        CreateCharacter();
        float health = Stats.currentHealth;
        Use(54);
        // The object at x 54 takes 30 health and the one at x 55 gives back 20, which leaves 10
        // below the start.
        Assert.Equal(health - 30, Stats.currentHealth);
        Use(55);
        Assert.Equal(health - 10, Stats.currentHealth);
        // The keys are typed one per frame before the debug command is accepted; the other D2 test
        // types the same sequence before Debug7.
        foreach (var key in new[] { "l", "h", "p", "4", "2" }) { UnityEngine.InputSystem.InputStandIn.PressKey(key); Host.Frame(); }
        Host.Step("Debug9");
        Assert.True(DelusionManager.Instance.godMode);
        Use(54);
        Assert.Equal(health - 10, Stats.currentHealth);
    }

    [Fact]
    public void D4_ManaAndStaminaAreSpentStaminaRegeneratesAndARestRestoresAll()
    {
        CreateCharacter();
        Use(56);
        Assert.Equal(Stats.maxMana.GetValue() - 30, Stats.currentMana);
        // A backward dodge is expected to take 20 off the stamina threshold; precision 0 compares
        // both values rounded to whole numbers.
        Host.Step("Move 0 -1");
        Host.Step("Dodge");
        Host.Step("Move 0 0");
        Assert.Equal(Stats.staminaThreshold - 20, Stats.currentStamina, 0);
        Host.Run(3f);
        Assert.Equal(Stats.staminaThreshold, Stats.currentStamina);
        // The blow at x 54 leaves health to restore before the rest panel is opened at x 53.
        Use(54);
        Use(53);
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, DelusionGUI.Instance.gamePanelState);
        Host.Step("click DelusionDayNight.SleepUntilDusk");
        Host.Run(3f);
        // Health and mana are truncated before being compared with the integer maxima.
        Assert.Equal((Stats.maxHealth.GetValue(), Stats.maxMana.GetValue()), ((int)Stats.currentHealth, (int)Stats.currentMana));
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
    }

    [Fact]
    public void D5_DrinksPotionsAndSpellsBuffTheirStatsTickAndAreDispelled()
    {
        CreateCharacter();
        // The object at x 57 supplies the items that the Item and SwitchItem steps below use.
        Use(57);
        int charm = Stats.charm.GetValue(), defence = Stats.defence.GetValue();
        Host.Step("Item");
        Host.Run(2.5f);
        Assert.True(DelusionSave.Instance.Facts.GetFact("PlayerIsDrunk", out int drunk) && drunk > 0);
        Assert.Equal(charm + 2 * drunk, Stats.charm.GetValue());
        Host.Step("SwitchItem");
        Host.Step("Item");
        Host.Run(2.5f);
        // The second item is expected to lower defence by twice the drunk level and then add 20.
        Assert.Equal(defence - 2 * drunk + 20, Stats.defence.GetValue());

        // The blow first lowers health, so the RegenHeal spell has something to heal.
        Use(54);
        float hurt = Stats.currentHealth;
        Cast();
        Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent("RegenHeal"));
        Assert.True(Stats.currentHealth > hurt);
        // The first cooldown slider is expected to be sized to the first buff's full countdown.
        Assert.Equal(Stats.allBuffs[0].buffMaxCountdown, DelusionBuffs.Instance.cooldownPrefabs[0].GetComponentInChildren<UnityEngine.UI.Slider>().maxValue);

        Host.Step("SwitchSpell");
        // The second spell is expected to dispel every buff, restoring charm and defence and
        // clearing the drunk fact.
        Cast();
        Assert.Empty(Stats.allBuffs);
        Assert.Equal((charm, defence), (Stats.charm.GetValue(), Stats.defence.GetValue()));
        Assert.True(DelusionSave.Instance.Facts.GetFact("PlayerIsDrunk", out drunk) && drunk == 0);

        // poison, luck and truth bought at the shop counter (x 43) and drunk from the journal; a poisoned blow poisons
        Stats.coin = 60;
        Stand(41.5f, 3);
        Host.Step("Interact");                                // the journal on its desk
        Host.Step("Inventory");
        Stand(43, 3);
        Host.Step("Interact");
        // Each potion is scrolled into view, bought by clicking its slot's SmallSlot part, and
        // confirmed.
        foreach (var potion in new[] { "potionPoison", "potionLuck", "potionTruth" })
        {
            ScrollTo(potion);
            ClickSlot(potion, "SmallSlot");
            Host.Step("click DelusionMenu.AcceptConfirmScreen");
        }
        Host.Step("Cancel");
        // Each potion is drunk from the third sub-category of the journal's inventory; the 2.5 s
        // wait lets its buff appear before the check.
        foreach (var (potion, buff) in new[] { ("potionPoison", "Poisoned Weapons"), ("potionLuck", "Luck"), ("potionTruth", "Reveal Truth") })
        {
            Host.Step("Inventory");
            Host.Step("click DelusionCharPanels.ActivateInventory");
            Host.Step("click DelusionCharPanels.SelectSubCatThree True");
            ClickSlot(potion);
            Host.Step("click DelusionMenu.AcceptConfirmScreen");
            Host.Run(2.5f);
            Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent(buff));
        }
        Stand(72, 9);
        // Two tap attacks on the training target, 0.6 s apart, are expected to pass on the
        // poisoned-weapons buff.
        for (int i = 0; i < 2; i++) { Host.Step("Attack Tap"); Host.Run(0.6f); }
        Assert.True(GameObject.Find("TrainingTarget").GetComponent<EnemyStats>().isPoisoned > 0);
    }

    [Fact]
    public void D6_ALockpickRollOpensTheDoorOrCostsAPick()
    {
        CreateCharacter();
        Stand(59, -3);
        // Without picks, using the door starts no roll, so the state stays RUNNING.
        Host.Step("Interact");
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Stand(57, -13);
        Walk(0.4f);
        Assert.Equal(2, Stats.picks);
        var door = GameObject.Find("CharLockDoor").GetComponent<DoorsDelusionStats>();
        Stand(59, -3);
        // Seeding makes the rolls repeatable: with seed 1, at most two rolls must leave the door
        // unlocked and one of the two picks left.
        StandInHost.Seed(1);
        for (int roll = 0; roll < 2 && door.isLocked == DoorsDelusionStats.IsLocked.Locked; roll++)
        {
            Host.Step("Interact");
            Assert.Equal(DelusionManager.GameState.ROLL, DelusionManager.Instance.CurrentGameState);
            Host.Run(2.5f);
            Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        }
        Assert.Equal((DoorsDelusionStats.IsLocked.Unlocked, 1), (door.isLocked, Stats.picks));
        // The 1.1 s wait lets the door animation reach its state before the check.
        Host.Run(1.1f);
        Assert.True(InState("CharLockDoor", "doorOpenBack"));   // the picked door swings open, and closes on the next use
        Host.Step("Interact");
        Host.Run(1.1f);
        Assert.True(InState("CharLockDoor", "Closed"));
    }

    /// <summary>
    /// A missing object makes Find return null, so a wrong name throws a NullReferenceException
    /// instead of returning false.
    /// </summary>
    static bool InState(string animated, string state) => GameObject.Find(animated).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void D7_UnsealingBothLoreSealsCompletesTheLoreMaster()
    {
        CreateCharacter();
        float mana = Stats.currentMana;
        Stand(50, 1);
        Host.Step("Interact");
        Host.Run(2f);
        Stand(50, 6);
        Host.Step("Interact");
        Host.Run(2f);
        // The two seals, at (50, 1) and (50, 6), are expected to cost 20 mana together.
        Assert.Equal(mana - 20, Stats.currentMana);
        Assert.True(DelusionSave.Instance.Facts.GetFact("CharLoreUnsealed", out bool fact) && fact);
        Assert.NotNull(GameObject.Find("CharLoreReward"));
        Assert.Equal(DoorsDelusionStats.IsLocked.Unlocked, GameObject.Find("CharLoreDoor").GetComponent<DoorsDelusionStats>().isLocked);
        Assert.True(InState("CharLoreDoor", "doorOpenBack"));
        // Using the door from z 13 closes it again.
        Stand(50, 13);
        Host.Step("Interact");
        Host.Run(1.1f);
        Assert.True(InState("CharLoreDoor", "Closed"));
    }

    [Fact]
    public void D8_ACharmingReplyIsRewardedOnlyOnce()
    {
        // The Four career gives the charm that passes the check, unlike the default backstory in
        // ALowCharmFailsTheCheckAndGivesNothing.
        CreateCharacter("One", "Four", "One");
        for (int talk = 0; talk < 2; talk++)
        {
            Use(58);
            Assert.Equal(DelusionManager.GameState.SPEECH, DelusionManager.Instance.CurrentGameState);
            Host.Step("Confirm");
            Host.Run(0.6f);
            Host.Step("click DialogueChoice1_Btn.onClick");
            Host.Step("Confirm");
            Host.Run(0.6f);
            Assert.Equal("Flattery! I like you. Take this.", DelusionDialogueNEW.Instance.DialogueControllerPanel.DialogueText.text);
            Host.Step("click SpeechExit_Btn.onClick");
            Host.Run(0.5f);
        }
        // After two talks only one reward is expected: 5 coin and 2 delusions, even though the
        // same flattery line is shown both times.
        Assert.Equal((5, 2), (Stats.coin, Stats.delusions));
        Assert.True(DelusionSave.Instance.Facts.GetFact("CharmerCharmed", out bool charmed) && charmed);
    }

    [Fact]
    public void D2_GlimmersShortOfTheNextDelusionStillCountTowardsTheTotalThatRaisesItsCost()
    {
        CreateCharacter("One", "Four", "One");
        foreach (var key in new[] { "l", "h", "p", "4", "2" }) { UnityEngine.InputSystem.InputStandIn.PressKey(key); Host.Frame(); }
        // Four Debug7 steps are expected to give 20 glimmers in total, all turned into 14
        // delusions.
        for (int i = 0; i < 4; i++) Host.Step("Debug7");
        Assert.Equal((20, 0, 14), (Stats.totalGlimmersGained, Stats.glimmers, Stats.delusions));
        Use(58);                                            // the charmer's two glimmers, one short of the next delusion
        Host.Step("Confirm");
        Host.Run(0.6f);
        Host.Step("click DialogueChoice1_Btn.onClick");
        // The two new glimmers raise the total to 22 but stay unspent, with delusions still at 14.
        Assert.Equal((22, 2, 14), (Stats.totalGlimmersGained, Stats.glimmers, Stats.delusions));
    }

    [Fact]
    public void D9_TheJournalPanelsAndTabsPageAndTheStatSlotsShowTheValues()
    {
        CreateCharacter("One", "Four", "One");
        Use(57);
        Stand(55, -7);
        Walk(0.3f);
        Host.Step("Inventory");
        // Two PanelRight steps from where the inventory opens are expected to reach the character
        // panel.
        Host.Step("PanelRight");
        Host.Step("PanelRight");
        var panels = DelusionCharPanels.Instance;
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.character, panels.activeCharPanel);
        Host.Step("PageRight");
        Assert.True(panels.characterTabs[1].activeInHierarchy && !panels.characterTabs[0].activeSelf);
        // Reads the text of a named child of a tab's slot, using the slot enum's value as the
        // child index.
        string Slot(int tab, int slot, string part) => panels.characterTabs[tab].transform.GetChild(slot).Find(part).GetComponent<UnityEngine.UI.Text>().text;
        // Charm 25 and weapon 17 are the values expected for this backstory after the items from x
        // 57.
        Assert.Equal("25", Slot(1, (int)CharStatSlot.CharSlotSkillType.Charm, "amountText"));
        Assert.Equal("17", Slot(1, (int)CharStatSlot.CharSlotSkillType.Weapon1, "amountText"));
        Host.Step("PageLeft");
        Assert.Equal("The Might Courtier", Slot(0, (int)CharStatSlot.CharSlotStoryType.StoryCareer, "nameText"));
        Host.Step("PanelLeft");
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.equipment, panels.activeCharPanel);
    }

    [Fact]
    public void D10_TheWorldStateMovesOnlyForwardAndReachesTheMusicAndItsListeners()
    {
        CreateCharacter();
        Stand(52, -7);
        Walk(0.3f);
        // The tutorial state is set on entering; the 1.5 s wait lets the music switch before it is
        // checked.
        Assert.Equal(CharWorldState.Tutorial, Stats.charWorldState);
        Host.Run(1.5f);
        Assert.Equal(DelusionMusic.Instance.hallowMusic, DelusionMusic.Instance.musicLayer.clip);
        Assert.NotNull(GameObject.Find("CharTutorialSign"));
        // The later walk from (52, -7) goes back over the tutorial trigger, yet the state stays at
        // Coll and the tutorial sign stays gone.
        Stand(55, -7);
        Walk(0.3f);
        Stand(52, -7);
        Walk(0.3f);
        Assert.Equal(CharWorldState.Coll, Stats.charWorldState);
        Assert.NotNull(GameObject.Find("CharCollSign"));
        Assert.Null(GameObject.Find("CharTutorialSign"));

        var shown = new List<string>();
        // Collects every text shown, so the faction message can be found after it has been shown.
        UnityEngine.UI.Text.TextShown = (t, text) => shown.Add(text);
        Assert.True(DelusionRegions.Instance.CheckHostileToPlayer(Factions.Goblin));
        Stand(58, -7);
        Walk(0.3f);
        // The 6 s wait gives the goblins' change of standing and its message time to happen.
        Host.Run(6f);
        Assert.False(DelusionRegions.Instance.CheckHostileToPlayer(Factions.Goblin));
        Assert.Contains("The Goblins now regard you as Friendly", shown);
    }

    [Fact]
    public void ALowCharmFailsTheCheckAndGivesNothing()
    {
        CreateCharacter();
        // The default all-Might backstory fails the charm check, so no coin, delusions or fact are
        // expected.
        Use(58);
        Host.Step("Confirm");
        Host.Run(0.6f);
        Host.Step("click DialogueChoice1_Btn.onClick");
        Host.Step("Confirm");
        Host.Run(0.6f);
        Assert.Equal("Save your breath.", DelusionDialogueNEW.Instance.DialogueControllerPanel.DialogueText.text);
        Assert.Equal((0, 0), (Stats.coin, Stats.delusions));
        Assert.False(DelusionSave.Instance.Facts.GetFact("CharmerCharmed", out bool _));
    }

    [Fact]
    public void PoisonTicksEachSecondDefenceLessensDamageAndFatigueHalvesTheThresholdUntilARest()
    {
        CreateCharacter();
        var buffs = DelusionBuffs.Instance.buffData;
        float health = Stats.currentHealth;
        buffs.ApplyPoison(1, 3.5f, false);
        // For 3.5 s of poison, 4 s gives three or four ticks of a fiftieth of maximum health, in
        // integer division: with a maximum of 100, that is 6 to 8 health lost.
        Host.Run(4f);
        float poisoned = Stats.currentHealth;
        Assert.InRange(health - poisoned, 3 * (Stats.maxHealth.GetValue() / 50), 4 * (Stats.maxHealth.GetValue() / 50));
        // The poison has run out, so a further 1.5 s must leave health unchanged.
        Host.Run(1.5f);
        Assert.Equal(poisoned, Stats.currentHealth);

        int defence = Stats.defence.GetValue();
        buffs.ApplyDefenceBuff(20, 1f, false);
        Assert.Equal(defence + 20, Stats.defence.GetValue());
        DelusionStats.Instance.TakeDamage(30, true, true);
        Assert.Equal(poisoned - 26, Stats.currentHealth); // defence 55: 27 % off half the blow
        // The 1 s defence buff has ended within 1.5 s, so defence is back to its earlier value.
        Host.Run(1.5f);
        Assert.Equal(defence, Stats.defence.GetValue());

        // Lowering the threshold by 60 is expected to add Fatigue, halve the threshold against
        // maximum stamina and take might from 3 to 2.
        DelusionStats.Instance.ChangeStaminaThreshold(-60);
        Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent("Fatigue"));
        Assert.Equal(Stats.maxStamina.GetValue() / 2f, Stats.staminaThreshold);
        Assert.Equal(2, Stats.might.GetValue(true));
        // A full restore clears every buff, Fatigue included, and puts might and the threshold
        // back.
        DelusionStats.Instance.RestoreAllStats();
        Assert.Empty(Stats.allBuffs);
        Assert.Equal((3, (float)Stats.maxStamina.GetValue()), (Stats.might.GetValue(true), Stats.staminaThreshold));
    }

    [Fact]
    public void TheRequiredFaceFallsWithSkillAndTheLockbugAndOneShortIsANearMiss()
    {
        var dice = DelusionDiceRoll.Instance;
        // The expected faces are: skill 5 at medium is six, at easy five, at very easy three;
        // skill 40 at easy is two; and the lockbug flag lowers five to four.
        Assert.Equal(DiceNumber.six, dice.GenerateDiceRoll(5, SkillDifficulty.medium, false).requiredNumber);
        Assert.Equal(DiceNumber.five, dice.GenerateDiceRoll(5, SkillDifficulty.easy, false).requiredNumber);
        Assert.Equal(DiceNumber.two, dice.GenerateDiceRoll(40, SkillDifficulty.easy, false).requiredNumber);
        Assert.Equal(DiceNumber.four, dice.GenerateDiceRoll(5, SkillDifficulty.easy, true).requiredNumber);
        Assert.Equal(DiceNumber.three, dice.GenerateDiceRoll(5, SkillDifficulty.veryEasy, false).requiredNumber);
        // Thirty random rolls at skill 25 must count a success only when the result reaches the
        // required face, and a near miss only when it is exactly one short.
        for (int i = 0; i < 30; i++)
        {
            var roll = dice.GenerateDiceRoll(25, SkillDifficulty.medium, false);
            Assert.Equal(roll.resultNumber >= roll.requiredNumber, roll.isSuccess);
            Assert.Equal(roll.resultNumber + 1 == roll.requiredNumber, roll.isNearMiss);
        }
    }
}
