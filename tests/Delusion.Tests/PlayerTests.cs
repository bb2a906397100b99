// F1-F10: moving, looking, using, footsteps, weapons, spells, damage feedback and teleports (objects at x 70..79).
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    static CharacterStats Stats => DelusionStats.Instance.characterStats;
    static DelusionPlayerWeapons Weapons => DelusionPlayerWeapons.Instance;
    static PlayerAnimations Anims => Player.GetComponent<PlayerAnimations>();
    static EnemyStats Target => GameObject.Find("TrainingTarget").GetComponent<EnemyStats>();
    /// <summary>
    /// This reads .amount directly, so it only works while ammo is held. The loop below tests for
    /// null itself.
    /// </summary>
    static int Ammo => DelusionInventory.Instance.GetItemFromInvAnyRarity("ammo").amount;

    /// <summary>New game, character created: the player stands at the start, the game running.</summary>
    void Play()
    {
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        // Three clicks on the first choice, one for each character-creation step.
        foreach (var _ in "123") Host.Step("click DelusionBooks.CharCreateBtn_One");
    }

    /// <summary>The player walks to (x, y, z) facing +z (the walk from the start crosses other areas and is left out).</summary>
    static void WalkTo(float x, float z, float y = 1)
    {
        // The y argument comes last. Callers pass (76, 1, 31) to start 31 high, above a long drop.
        Player.transform.position = new Vector3(x, y, z);
        Player.transform.rotation = Quaternion.identity;
        Host.Run(0.1f);
    }

    /// <summary>A new game where the player takes the kit at x 77 (sword, bow, equipment), 78 (clockwork) or 79 (mage).</summary>
    void PlayWithKit(float x)
    {
        Play();
        // The kits stand at z 3. Taking one replaces the inventory and equipment.
        WalkTo(x, 3);
        Host.Step("Interact");
    }

    /// <summary>Holds the spell key until the quick spell fires, lets go, checks its effect, waits for the book to close.</summary>
    static void Cast(System.Action effect = null)
    {
        Host.Step("Spell 1");
        // 1.1 s of holding is enough for the quick spell to fire. Letting go after 0.3 s cancels
        // it instead.
        Host.Run(1.1f);
        Host.Step("Spell 0");
        effect?.Invoke();
        Host.Run(1.2f);
    }

    /// <summary>Runs until the player stands on the ground again.</summary>
    static void Land()
    {
        // Standing height is y 1. The loop is capped at 300 frames so a player who never lands
        // cannot hang the test.
        for (int i = 0; i < 300 && Player.transform.position.y > 1.01f; i++) Host.Frame();
        // One more frame lets the landing's effects apply.
        Host.Frame();
    }

    [Fact]
    public void PlayerStartsAtTheSpawnWalksSprintsJumpsCrouchesDodgesAndIsHurtByALongFall()
    {
        Play();
        var start = DelusionPlayerActions.Instance.spawnPointManager.gameStartSpawn.position;
        Assert.Equal(start.x, Player.transform.position.x, 2);
        Assert.Equal(start.z, Player.transform.position.z, 2);
        float z = Player.transform.position.z;
        Host.Step("Move 0 1");
        Host.Run(0.5f);
        float walked = Player.transform.position.z - z;
        Host.Step("Sprint 1");
        Host.Run(0.5f);
        // The distance covered in the sprinting half second must exceed 1.4 times the walked half
        // second.
        Assert.True(Player.transform.position.z - z - walked > walked * 1.4f);
        Host.Step("Sprint 0");
        Host.Step("Move 0 0");

        Host.Step("Jump");
        Host.Run(0.2f);
        Assert.True(Player.transform.position.y > 1.5f);
        // Waits out the jump so the crouch starts on the ground.
        Host.Run(1f);
        Host.Step("Crouch");
        Host.Run(0.6f);
        Assert.True(DelusionPlayerActions.Instance.isCrouched);
        Assert.Equal(1f, Player.GetComponent<CharacterController>().height);
        Assert.Equal(1.8f, GameObject.Find("PlayerCamera").transform.position.y, 2);
        Host.Step("Crouch");
        Assert.False(DelusionPlayerActions.Instance.isCrouched);

        float stamina = Stats.currentStamina;
        Host.Step("Move 1 0");
        Host.Step("Dodge");
        Assert.True(DelusionPlayerActions.Instance.isDodging);
        // A dodge costs at least 19 stamina.
        Assert.True(Stats.currentStamina <= stamina - 19);
        Host.Run(0.4f);
        Host.Step("Move 0 0");
        Assert.False(DelusionPlayerActions.Instance.isDodging);

        float health = Stats.currentHealth;
        WalkTo(76, 1, 31);
        Host.Step("Move 0 1");
        Host.Run(0.2f);
        Host.Step("Move 0 0");
        // A fall from y 31 must cost at least 25 health.
        Land();
        Assert.True(Stats.currentHealth <= health - 25);
    }

    [Fact]
    public void DodgeWithoutTheStaminaForItDoesNotHappen()
    {
        Play();
        Host.Step("Move -1 0");
        // Keeps dodging until stamina drops below the 20 a dodge needs. The loop is capped at 8
        // tries.
        for (int i = 0; i < 8 && Stats.currentStamina >= 20; i++)
        {
            Host.Step("Dodge");
            Host.Run(0.4f);
        }
        Host.Step("Dodge");
        Assert.True(Stats.currentStamina < 20);
        Assert.False(DelusionPlayerActions.Instance.isDodging);
    }

    [Fact]
    public void LookTurnsTheViewALoreSealForcesItAndScopeAndCompassComeOutAndGoAway()
    {
        PlayWithKit(77);
        var camera = GameObject.Find("PlayerCamera");
        Host.Step("Look 30 -20");
        Host.Run(0.2f);
        Host.Step("Look 0 0");
        Assert.True(Player.transform.eulerAngles.y > 5f);
        Assert.True(camera.transform.localRotation.eulerAngles.x > 5f);

        WalkTo(76, 3);
        Host.Step("Interact");
        Host.Run(0.3f);
        // Using the lore seal turns the camera for about a second, then returns to running with
        // the seal broken.
        Assert.Equal(DelusionManager.GameState.FORCED_LOOK, DelusionManager.Instance.CurrentGameState);
        Assert.True(camera.transform.localRotation.eulerAngles.x > 10f);
        Host.Run(1f);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.False(GameObject.Find("LoreSeal").GetComponent<LoreStats>().isSealed);
        Assert.True(GameObject.Find("LoreSealMaster").GetComponent<LoreMaster>().loreCompletion.loreChallengeComplete);

        float fov = camera.GetComponent<Camera>().fieldOfView;
        Host.Step("Item");
        Host.Run(0.7f);
        Assert.Equal(DelusionPlayerActions.PlayerState.UsingEquipment, DelusionPlayerActions.Instance.playerState);
        Assert.True(DelusionGUI.Instance.scopeScreen.activeSelf);
        // The scope narrows the view to a quarter of its field of view.
        Assert.Equal(fov / 4, camera.GetComponent<Camera>().fieldOfView, 2);
        Host.Step("Item");
        // Putting the scope away takes its 1.1 s animation before the player is idle.
        Host.Run(1.1f);
        Assert.Equal(fov, camera.GetComponent<Camera>().fieldOfView, 2);
        Assert.False(Anims.scope.activeSelf);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);

        Host.Step("SwitchItem");
        Host.Step("Item");
        Host.Run(0.7f);
        Assert.True(Anims.compass.activeSelf);
        Assert.Equal(DelusionPlayerActions.PlayerState.UsingEquipment, DelusionPlayerActions.Instance.playerState);
    }

    [Fact]
    public void TheCrosshairShowsTheIconOfEachTagAndInteractUsesTheObject()
    {
        Play();
        var icon = GameObject.Find("/HUDCanvas/HUD_Toggle/HUD_Central").GetComponent<UseIconDisplay>();
        var modes = new[] { UseIconDisplayMode.Use, UseIconDisplayMode.Use, UseIconDisplayMode.Bed, UseIconDisplayMode.Talk,
            UseIconDisplayMode.Door, UseIconDisplayMode.Lock, UseIconDisplayMode.Lore };
        // The objects at x 70 to 76 each show one icon. The loop ends at the lore seal at 76,
        // whose difficulty reads easy, while the lock at 75 reads hard.
        for (int i = 0; i < modes.Length; i++)
        {
            WalkTo(70 + i, 3);
            Assert.Equal(modes[i], icon.useIconMode);
        }
        Assert.Equal(SkillDifficulty.easy, icon.skillDifficulty);
        WalkTo(75, 3);
        Assert.Equal(SkillDifficulty.hard, icon.skillDifficulty);

        float health = Stats.currentHealth;
        WalkTo(70, 3);
        Host.Step("Interact");
        WalkTo(71, 3);
        Host.Step("Interact");
        // Using the objects at 70 and 71 costs 20 health between them.
        Assert.Equal(health - 20, Stats.currentHealth);
        // From z 0 nothing is in view, so Interact does nothing and costs nothing.
        WalkTo(70, 0);
        Host.Step("Interact");
        Assert.Equal(UseIconDisplayMode.None, icon.useIconMode);
        Assert.Equal(health - 20, Stats.currentHealth);
    }

    [Fact]
    public void FootstepsSoundByTheGroundAndAQuakeShakesTheCamera()
    {
        Play();
        var steps = new List<string>();
        StandInHost.AudioPlayed = (source, clip) => { if (clip == ScenePlayer.StoneStep || clip == ScenePlayer.DefaultStep) steps.Add(clip.name); };
        Host.Step("Move 0 1");
        Host.Run(1.3f);
        var atStart = steps.ToArray();
        WalkTo(74, 2);
        Host.Run(1.3f);
        Host.Step("Move 0 0");
        // The start ground gives default steps. The stone floor at x 74 gives stone steps, and
        // skipping the first two entries leaves only those.
        Assert.Equal(new[] { "stepDefault", "stepDefault" }, atStart);
        Assert.Equal(new[] { "stepStone", "stepStone" }, steps.GetRange(2, steps.Count - 2).GetRange(0, 2));
        Assert.DoesNotContain("stepDefault", steps.GetRange(2, steps.Count - 2));

        var quake = UnityEngine.Object.FindObjectOfType<EndlessQuake>().transform.position;
        WalkTo(quake.x, quake.z);
        Host.Run(0.2f);
        Assert.True(Anims.camShakeScript.shakeDuration > 3f);
    }

    [Fact]
    public void WeaponsAreDrawnHolsteredAndSwitched()
    {
        PlayWithKit(77);
        // The kit leaves the sword holstered. The first press draws it and the second holsters it.
        Host.Step("HolsterWeapon");
        Host.Run(0.6f);
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, Weapons.currentWeaponState);
        Assert.True(Anims.swordWeapon.gameObject.activeSelf);
        Host.Step("HolsterWeapon");
        Host.Run(0.6f);
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Holstered, Weapons.currentWeaponState);
        Assert.False(Anims.swordWeapon.gameObject.activeSelf);

        Host.Step("HolsterWeapon");
        Host.Run(0.6f);
        // Switching from the drawn sword brings out the bow and hides the sword.
        Host.Step("SwitchWeapon");
        Host.Run(1.1f);
        Assert.Equal(WeaponType.Bow, Weapons.currentWeaponType);
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, Weapons.currentWeaponState);
        Assert.True(Anims.bowWeapon.gameObject.activeSelf);
        Assert.False(Anims.swordWeapon.gameObject.activeSelf);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);
    }

    [Fact]
    public void SwordCombosAndPowerAttacksHitTheTargetAndSmashTheBreakable()
    {
        PlayWithKit(77);
        WalkTo(72, 9);
        var target = Target;
        var (health, afterOne, afterTwo) = Combo();
        // Holding attack makes a power attack after the combo.
        Host.Step("Attack Hold");
        Host.Run(1.3f);
        Assert.True(afterOne < health && afterTwo < afterOne && target.currentHealth < afterTwo);
        Host.Run(2f);
        Assert.False(target.gameObject.activeSelf);       // killed, it ran its death to the end

        WalkTo(75, 9);
        Host.Step("Attack Tap");
        Host.Run(0.3f);
        Assert.False(GameObject.Find("Breakable").GetComponent<SmashableSpawner>().simpleObject.activeSelf);

        foreach (var kit in new[] { 79f, 78f })           // the dagger's combo, then the greatsword's, each in a new game: both swings hit
        {
            Boot();
            PlayWithKit(kit);
            WalkTo(72, 9);
            (health, afterOne, afterTwo) = Combo();
            Assert.True(afterOne < health && afterTwo < afterOne);
        }
    }

    /// <summary>Three taps at the target: the weapon drawn, the first swing and the combo's second; its health before and after each.</summary>
    static (int, int, int) Combo()
    {
        var target = Target;
        Host.Step("Attack Tap");
        Host.Run(0.6f);
        int health = target.currentHealth;
        Host.Step("Attack Tap");
        Host.Run(0.35f);
        int afterOne = target.currentHealth;
        Host.Step("Attack Tap");
        Host.Run(0.5f);
        Assert.Equal(DelusionPlayerWeapons.AttackType.AttackTwo, Weapons.currentAttack);
        Host.Run(0.8f);
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, Weapons.currentWeaponState);
        return (health, afterOne, target.currentHealth);
    }

    [Fact]
    public void TheBowFiresAnArrowUsingAmmoAndAClockworkGreatswordTransformsAndShoots()
    {
        PlayWithKit(77);
        WalkTo(72, 9);
        Host.Step("SwitchWeapon");
        // Switching while holstered, then drawing, readies the bow.
        Host.Step("HolsterWeapon");
        Host.Run(0.6f);
        int health = Target.currentHealth;
        Host.Step("Attack 1");
        Host.Run(0.7f);
        Assert.True(Weapons.bowReadyToFire);
        Host.Step("Attack 0");
        Host.Run(0.2f);
        // One arrow uses one ammo.
        Assert.Equal(4, Ammo);
        Assert.True(Target.currentHealth < health);
        // The shot is an arrow, so no fireball explosion is active.
        Assert.False(Player.GetComponent<PlayerAnimations>().fireballPool.missilePool[0].explosionCollider.gameObject.activeSelf);   // no missile's explosion

        WalkTo(78, 3);
        // The clockwork kit replaces the inventory, so ammo reads 5 again.
        Host.Step("Interact");
        WalkTo(72, 9);
        Host.Step("HolsterWeapon");
        Host.Run(0.6f);
        // Block transforms the clockwork weapon. This transformed hit uses no ammo.
        Host.Step("Block");
        Host.Run(0.6f);
        Assert.True(Weapons.cwkWpnIsTransformed);
        health = Target.currentHealth;
        Host.Step("Attack Tap");
        Host.Run(1f);
        Assert.True(Target.currentHealth < health);
        Assert.Equal(5, Ammo);
        Host.Step("SwitchWeapon");
        Host.Run(1.1f);
        Assert.Equal(WeaponType.Greatsword, Weapons.currentWeaponType);
        // The greatsword transforms into the gun, and each shot uses one ammo.
        Host.Step("Block");
        Host.Run(0.6f);
        health = Target.currentHealth;
        Host.Step("Attack Tap");
        Host.Run(0.3f);
        Assert.Equal(4, Ammo);
        Assert.True(Target.currentHealth < health);

        Host.Run(1f);                                     // the gun shot empty, then tapped once more: no shot, no stamina
        // Keeps shooting until the ammo item is gone. The cap of 6 stops an endless loop.
        for (int i = 0; i < 6 && DelusionInventory.Instance.GetItemFromInvAnyRarity("ammo") != null; i++) { Host.Step("Attack Tap"); Host.Run(1.2f); }
        Host.Run(2f);
        float stamina = Stats.currentStamina;
        Host.Step("Attack Tap");
        Assert.True(stamina > 0 && Stats.currentStamina >= stamina);
    }

    [Fact]
    public void EachSpellChargesAndDoesItsEffectAndLettingGoEarlyCancels()
    {
        PlayWithKit(77);
        var effects = DelusionPlayerSpell.Instance.spellEffects;
        float mana = Stats.currentMana;
        Host.Step("Spell 1");
        Host.Run(0.3f);
        // Letting go after 0.3 s cancels the spell, with no mana spent.
        Host.Step("Spell 0");
        Host.Run(0.7f);
        Assert.Equal(DelusionPlayerSpell.SpellState.None, DelusionPlayerSpell.Instance.currentSpellState);
        Assert.Equal(mana, Stats.currentMana);

        Cast(() =>
        {
            Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent("Speed Spell"));
            Assert.True(effects.speedStars.activeSelf);
            Assert.Equal(mana - 5, Stats.currentMana);
        });
        WalkTo(72, 9);
        // Each SwitchSpell moves to the kit's next spell. The third one here opens the rest panel,
        // which Cancel closes.
        Host.Step("SwitchSpell");
        Cast(() => Assert.True(Target.isSlowed > 0));
        Host.Step("SwitchSpell");
        Cast(() => Assert.Equal(DelusionGUI.GamePanelState.activeRest, DelusionGUI.Instance.gamePanelState));
        Host.Step("Cancel");

        WalkTo(78, 3);
        Host.Step("Interact");
        Cast(() => Assert.True(effects.glyphs.activeSelf));
        Host.Step("SwitchSpell");
        Cast(() => Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent("Fade Spell") && effects.vignette.activeSelf));

        WalkTo(79, 3);
        Host.Step("Interact");
        mana = Stats.currentMana;
        Cast(() => Assert.Equal(mana - 5, Stats.currentMana));
        WalkTo(72, 9);
        int health = Target.currentHealth;
        Host.Step("SwitchSpell");
        Cast(() => Assert.True(Target.currentHealth < health && Target.isBurned > 0));
        health = Target.currentHealth;
        Host.Step("SwitchSpell");
        Cast(() => Assert.True(Target.currentHealth < health));
        Host.Step("SwitchSpell");
        Cast(() => Assert.True(effects.spiral.activeSelf));
    }

    [Fact]
    public void LandingHardShakesFlashesRedPutsTheScopeAwayAndBreaksALoreCast()
    {
        PlayWithKit(77);
        var flash = DelusionGUI.Instance.flashScript.flashImage;
        // Starts high up with the scope out. The hard landing must shake the camera, flash red and
        // force the scope away.
        WalkTo(76, 1, 31);
        Host.Step("Item");
        Host.Run(0.7f);
        Assert.Equal(DelusionPlayerActions.PlayerState.UsingEquipment, DelusionPlayerActions.Instance.playerState);
        Host.Step("Move 0 1");
        Host.Run(0.2f);
        Host.Step("Move 0 0");
        Land();
        Assert.True(Anims.camShakeScript.shakeDuration > 0.3f);
        Assert.NotEqual(Vector3.zero, Anims.camShakeScript.transform.localPosition);
        Assert.True(flash.color.a > 0.3f);
        Assert.False(DelusionGUI.Instance.scopeScreen.activeSelf);
        Host.Run(1.1f);
        Assert.False(Anims.scope.activeSelf);

        WalkTo(76, 1, 31);
        Host.Step("Move 0 1");
        Host.Run(0.2f);
        Host.Step("Move 0 0");
        // Presses Interact 0.9 s into the fall to start a lore cast in mid-air. Landing breaks the
        // cast and leaves the seal sealed.
        Host.Run(0.9f);
        Host.Step("Interact");
        Assert.Equal(DelusionPlayerSpell.SpellState.Lore, DelusionPlayerSpell.Instance.currentSpellState);
        Land();
        Assert.Equal(DelusionPlayerSpell.SpellState.None, DelusionPlayerSpell.Instance.currentSpellState);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.True(GameObject.Find("LoreSeal").GetComponent<LoreStats>().isSealed);
    }

    [Fact]
    public void TheTeleportSpellGoesToTheTransitCrystalInSightAndHomeToTheSaveCrystal()
    {
        PlayWithKit(78);
        WalkTo(78, 9);
        // From x 78, z 9 the transit crystal is in sight, so the crosshair shows the teleport
        // icon.
        Assert.Equal(UseIconDisplayMode.Teleport, GameObject.Find("/HUDCanvas/HUD_Toggle/HUD_Central").GetComponent<UseIconDisplay>().useIconMode);
        Cast();
        // The first spell moves the player onto the transit crystal at z 28. The next one moves
        // the player home to the default crystal.
        Assert.Equal(78f, Player.transform.position.x, 2);
        Assert.Equal(28f, Player.transform.position.z, 2);
        Host.Step("SwitchSpell");
        Cast();
        var home = DelusionPlayerActions.Instance.spawnPointManager.defaultCrystal.spawnPointTransform.position;
        Assert.Equal(home.x, Player.transform.position.x, 2);
        Assert.Equal(home.z, Player.transform.position.z, 2);
    }

    [Fact]
    public void TheTeleportSpellIsRefusedWithoutATransitCrystalInSight()
    {
        PlayWithKit(78);
        float mana = Stats.currentMana;
        Host.Step("Spell 1");
        Host.Run(0.2f);
        Host.Step("Spell 0");
        // Without a crystal in sight, the spell is refused at once: no casting state and no mana
        // spent.
        Assert.Equal(DelusionPlayerSpell.SpellState.None, DelusionPlayerSpell.Instance.currentSpellState);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);
        Assert.Equal(mana, Stats.currentMana);
    }
}
