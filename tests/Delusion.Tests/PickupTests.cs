// C1-C7: walk-in pickups, use triggers, plants, chests, smashables and loot, the replicator and the class kit.
using System.Linq;
using UnityEngine;
using Xunit;

public class PickupTests : GameTest
{
    static DelusionInventory Inv => DelusionInventory.Instance;
    static CharacterStats Stats => DelusionStats.Instance.characterStats;

    /// <summary>A new game with its character created (the first choice each time): the player runs about the world.</summary>
    void Play()
    {
        StartNewGame();
        // The 2.1 s of game time let the opening book come up, so its exit button is there to be
        // clicked.
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        // One click per creation step; every test that calls Play expects all three steps answered
        // and the game running afterwards.
        for (int i = 0; i < 3; i++) Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    /// <summary>Stands 3 m before the usable object at (x, z), facing it, and presses Interact.</summary>
    static void Use(float x, float z)
    {
        // Standing 3 m short on z with the identity rotation makes the player face along +z,
        // straight at an object placed at (x, z).
        Player.transform.position = new Vector3(x, 1, z - 3);
        Player.transform.rotation = Quaternion.identity;
        // The 0.1 s run lets the moved player be seen by the game before Interact is pressed, so
        // the press goes to the object ahead.
        Host.Run(0.1f);
        Host.Step("Interact");
    }

    /// <summary>Walks backwards from z -1 into the walk-in pickup at (x, -4), and back out.</summary>
    static void WalkInto(float x)
    {
        Player.transform.position = new Vector3(x, 1, -1);
        // Moving along -z for 0.35 s carries the player from z -1 onto the pickup at z -4; the
        // same time along +z brings it back, and Move 0 0 stops the input so later steps start
        // from rest.
        Host.Step("Move 0 -1");
        Host.Run(0.35f);
        Host.Step("Move 0 1");
        Host.Run(0.35f);
        Host.Step("Move 0 0");
    }

    /// <summary>Rests in the bed (x 20, z 12) until that time of day (Noon passes a day).</summary>
    static void Rest(string until)
    {
        // The bed stands at (20, 12), so Use puts the player at (20, 9); the click then picks the
        // time, e.g. Rest("Dawn") clicks DelusionDayNight.SleepUntilDawn.
        Use(20, 12);
        Host.Step("click DelusionDayNight.SleepUntil" + until);
        // The 3 s cover the fade and the passing of time, so the asserts after a rest see the new
        // time of day.
        Host.Run(3f);
    }

    /// <summary>
    /// Sums the amounts of every inventory entry with that id, so an item held in several entries
    /// is counted in full; an item not held gives 0.
    /// </summary>
    static int Amount(string id) => Inv.inventoryData.inventoryDataList.Where(i => i.itemInstanceID == id).Sum(i => i.amount);
    /// <summary>
    /// Gives -1 for a fact that was never set, which tells it apart from a fact set to 0.
    /// </summary>
    static int Fact(string id) => DelusionSave.Instance.Facts.GetFact(id, out int v) ? v : -1;
    static GameObject Find(string name) => GameObject.Find(name);

    [Fact]
    public void WalkingIntoAPickupStoresItsItemAndItReturnsOnlyAfterADayOfRest()
    {
        Play();
        // The model is looked up before the walk-in because GameObject.Find returns only active
        // objects, and the pickup hides it; the kept reference lets activeSelf be checked later.
        var model = Find("PickupAmmoModel");
        WalkInto(30);
        // The walk-in opens the item panel; Cancel closes it before the counts are read.
        Assert.Equal(DelusionGUI.GamePanelState.activePanel, DelusionGUI.Instance.gamePanelState);
        Host.Step("Cancel");
        // One ammo pickup gives 5, and the same total is mirrored in the fact named "ammo".
        Assert.Equal(5, Amount("ammo"));
        Assert.Equal(5, Fact("ammo"));
        Assert.False(model.activeSelf);

        // A rest until Dawn passes no full day, so the pickup stays hidden.
        Rest("Dawn");
        Assert.False(model.activeSelf);
        // Each pass rests until Noon, passing a day, and takes the pickup again: the totals are 10
        // when n is 2 and 15 when n is 3, in both the inventory and the fact.
        for (int n = 2; n <= 3; n++)
        {
            Rest("Noon");
            Assert.True(model.activeSelf);
            WalkInto(30);
            Assert.Equal(5 * n, Amount("ammo"));
            Assert.Equal(5 * n, Fact("ammo"));
        }
    }

    [Fact]
    public void WalkInCoinsGlimmersAndPicksAreCountedAndAFreePickComesOnlyWhenThePlayerHasNone()
    {
        Play();
        // Baselines are read after creation, so the asserts compare gains and not totals.
        int coin = Stats.coin, glimmers = Stats.totalGlimmersGained;
        WalkInto(32);
        WalkInto(34);
        // Together the walk-ins at x 32 and 34 add 12 coin and 3 glimmers; the test does not split
        // which pickup gives what.
        Assert.Equal(coin + 12, Stats.coin);
        Assert.Equal(glimmers + 3, Stats.totalGlimmersGained);

        WalkInto(38);
        // Walking into the free pick a second time leaves the count at 1: it gives a pick only
        // while the player holds none.
        WalkInto(38);
        Assert.Equal(1, Stats.picks);
        WalkInto(36);
        // The pickup at x 36 adds 2 even though the player already holds one, taking the count
        // from 1 to 3.
        Assert.Equal(3, Stats.picks);
    }

    [Fact]
    public void UsingAKeyHookGivesItsKeyOnceAndTheLockTakesItAndOpens()
    {
        Play();
        var bars = Find("Bars");
        // The lock at (32, 6), used before the key is held, leaves the bars in place.
        Use(32, 6);
        Assert.True(bars.activeSelf);
        Use(30, 6);
        Host.Step("Cancel");
        // The second use of the hook adds nothing, so the key count stays 1.
        Use(30, 6);
        Assert.Equal(1, Amount("keyRusty"));
        // With the key held the lock takes it, bringing the count to 0, and hides the bars.
        Use(32, 6);
        Assert.Equal(0, Amount("keyRusty"));
        Assert.False(bars.activeSelf);
    }

    [Fact]
    public void HarvestingAPlantOrMilkingACreatureGivesItsItemOnceUntilItRegrowsAfterADay()
    {
        Play();
        var flowers = Find("HerbRedFlowers");
        var goat = Find("MilkGoat").GetComponent<Animator>();
        Use(36, 6);
        Host.Step("Cancel");
        // The second use finds the creature already milked: the milk count stays 1, the animator's
        // active flag is off and the empty-creature note shows.
        Use(36, 6);
        Assert.Equal(1, Amount("milk"));
        Assert.False(goat.GetBool("active"));
        Assert.Equal(DelusionTextFiles.Instance.GetText("NOTE_CREATURE_EMPTY"), DelusionNote.Instance.displayText.text);

        // The first harvest of the flowers, with its panel closed; the loop then shows a second
        // use gives nothing until a rest to Noon regrows them.
        Use(34, 6);
        Host.Step("Cancel");
        for (int n = 2; n <= 3; n++)
        {
            Use(34, 6);
            // When n is 2 the count is still 1 from the first harvest, while the flowers stay
            // hidden; after the rest and another harvest it is 2, and the next pass takes it to 3.
            Assert.Equal(n - 1, Amount("herbRed"));
            Assert.False(flowers.activeSelf);
            Rest("Noon");
            Assert.True(flowers.activeSelf);
            Use(34, 6);
            Assert.Equal(n, Amount("herbRed"));
        }
    }

    [Fact]
    public void OpeningAChestGivesOneOfItsItemsAfterItsLidOpens()
    {
        Play();
        var chest = Find("Chest").GetComponent<ItemChest>();
        Use(30, 12);
        // Using the chest enters the speech state while its lid opens; the 2.3 s let the lid
        // finish and the item be given.
        Assert.Equal(DelusionManager.GameState.SPEECH, DelusionManager.Instance.CurrentGameState);
        Host.Run(2.3f);
        // The sum is 1 because the chest gives one of its two items, and either may be the one
        // given.
        Assert.Equal(1, Amount("potionHealth") + Amount("ringBargain"));
        Assert.True(chest.chestAnim.GetBool("isOpen"));
        Host.Step("Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        // Using it again after Cancel gives nothing more: the sum stays 1.
        Use(30, 12);
        Host.Run(2.3f);
        Assert.Equal(1, Amount("potionHealth") + Amount("ringBargain"));
    }

    [Fact]
    public void ALockedChestRollsTheLockpickFirstEachFailureCostsAPickUntilItOpens()
    {
        Play();
        var chest = Find("ChestLocked").GetComponent<ItemChest>();
        // Used with no picks, the locked chest opens no panel at all.
        Use(32, 12);
        Assert.Equal(DelusionGUI.GamePanelState.inactive, DelusionGUI.Instance.gamePanelState);
        // A fixed seed makes the dice repeat from run to run, so the same tries fail and succeed
        // each time.
        StandInHost.Seed(5);
        int fails = 0;
        // At most 20 tries, stopping as soon as the chest's save data marks it open.
        for (int tries = 0; tries < 20 && !chest.saveData.IsActive(); tries++)
        {
            // A failed roll can use up the last pick; the free pick at x 38 gives one only when
            // the count is 0.
            if (Stats.picks == 0) WalkInto(38);
            int picks = Stats.picks;
            Use(32, 12);
            Assert.Equal(DelusionGUI.GamePanelState.activeRoll, DelusionGUI.Instance.gamePanelState);
            // The 4.5 s cover the roll and its outcome.
            Host.Run(4.5f);
            // The pick count is unchanged exactly when the chest opened: a success keeps the pick
            // and a failure costs one.
            Assert.Equal(Stats.picks == picks, chest.saveData.IsActive());
            if (Stats.picks == picks - 1) fails++;
        }
        Assert.Equal(1, Amount("potionHealth") + Amount("ringBargain"));
        // The seed must give at least one failure, so the cost of a pick is checked.
        Assert.True(fails > 0);
    }

    [Fact]
    public void AClockworkReplicatorShowsOneOfItsObjectsOnce()
    {
        Play();
        var replicator = Find("ClockworkReplicator").GetComponent<ClockworkReplicator>();
        // Before use, every object the replicator can show is hidden.
        Assert.All(replicator.objectsToSpawn, o => Assert.False(o.activeSelf));
        Use(38, 6);
        // The 1.1 s let the doors open and the chosen object appear.
        Host.Run(1.1f);
        Assert.Single(replicator.objectsToSpawn, o => o.activeSelf);
        Assert.False(replicator.doorClip.activeSelf);
        Assert.True(replicator.doorsAnim.GetBool("open"));
        // After its one use the replicator's tag is Untagged.
        Assert.Equal("Untagged", replicator.tag);
    }

    [Fact]
    public void AClassKitReplacesTheInventoryEquipsItAndSetsTheBackstory()
    {
        Play();
        // The ammo is taken first so the test can see the kit replace the inventory: only the
        // kit's three items remain.
        WalkInto(30);
        Host.Step("Cancel");
        Use(34, 12);
        Host.Run(0.1f);
        // Assert.Equal on two sequences also checks their order.
        Assert.Equal(new[] { "sword", "clothesMight", "potionHealth" }, Inv.inventoryData.inventoryDataList.Select(i => i.itemInstanceID));
        Assert.Equal("sword", DelusionEquipment.Instance.eqpWeapons[0].itemInstanceID);
        Assert.Equal("clothesMight", DelusionEquipment.Instance.eqpBody.itemInstanceID);
        Assert.Equal(CharBackstoryStat.Might, Stats.charStoryYouth);
        Assert.Equal(CharBackstoryStat.Might, Stats.charStoryDownfall);
    }

    [Fact]
    public void ASwordSmashesTheCrateForItsLootAndAKilledEnemyDropsItsLoot()
    {
        Play();
        // The class kit equips the sword that the attacks below use.
        Use(34, 12);
        // At z 10.8 the player stands just short of the crate at z 12, facing it.
        Player.transform.position = new Vector3(36, 1, 10.8f);
        Host.Step("Attack Tap");
        // The waits let each attack play out before the next tap.
        Host.Run(0.6f);
        Host.Step("Attack Tap");
        Host.Run(0.5f);
        var spawner = Find("CrateSmashable").GetComponent<SmashableSpawner>();
        Assert.False(spawner.simpleObject.activeSelf);
        // Single fails unless exactly one of the crate's possible loot objects is shown.
        var loot = spawner.possibleObjects.Single(o => o.activeInHierarchy);
        // Four seconds later the smashable's root is hidden as well.
        Host.Run(4f);
        Assert.False(spawner.rootSmashable.activeSelf);
        int coin = Stats.coin, picks = Stats.picks;
        WalkUpTo(36);
        // Which loot appears can vary: "CrateCoins" must add 5 coin and "CratePicks" 1 pick, and
        // any other loot changes neither.
        Assert.Equal(loot.name == "CrateCoins" ? 5 : 0, Stats.coin - coin);
        Assert.Equal(loot.name == "CratePicks" ? 1 : 0, Stats.picks - picks);

        Player.transform.position = new Vector3(38, 1, 10.8f);
        var rat = Find("LootRat");
        // Up to six attacks, stopping as soon as the rat is hidden.
        for (int i = 0; i < 6 && rat.activeSelf; i++)
        {
            Host.Step("Attack Tap");
            Host.Run(1f);
        }
        Host.Run(2f);
        Assert.False(rat.activeSelf);
        // The dropped ammo is a clone at (38, 1, 12), where WalkUpTo(38) walks onto it; it gives 3
        // ammo.
        Assert.Equal(new Vector3(38, 1, 12), Find("LootAmmo(Clone)").transform.position);
        WalkUpTo(38);
        Assert.Equal(3, Amount("ammo"));
    }

    /// <summary>Walks from z 10 onto what lies at (x, 12).</summary>
    static void WalkUpTo(float x)
    {
        Player.transform.position = new Vector3(x, 1, 10);
        // Moving along +z for 0.3 s carries the player from z 10 onto the spot at z 12.
        Host.Step("Move 0 1");
        Host.Run(0.3f);
        Host.Step("Move 0 0");
    }
}
