/*
 * A singleton state machine for the player's weapon. Input entry points (AttackRoot,
 * PowerAttackRoot, BlockRoot, AttackHeld, AttackReleased) read _currentWeaponState and
 * currentAttack, then start, queue or buffer an attack through PlayerAnimations triggers, spending
 * stamina and ammo along the way. Animation-event methods call back in: start events apply damage,
 * and end events run CalculateNextAttack, which plays any queued combo follow-up or returns to
 * ReturningToIdle. Every state change passes through SetWeaponActionState, which also keeps
 * DelusionPlayerActions.playerState in step. RestartStates, registered in Init, resets everything
 * on scene switch and looks up playerAnims, which most other methods dereference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class DelusionPlayerWeapons : MonoSingleton<DelusionPlayerWeapons>
{
	#region Attributes
	/// <summary>
	/// Changed only by SetWeaponActionState and RestartStates; other classes read it through
	/// currentWeaponState.
	/// </summary>
	[SerializeField] private WeaponState _currentWeaponState;
	/// <summary>
	/// Holds a click made during ReturningToIdle before any attack has played. IdleAnim replays it
	/// once the weapon reaches Idle, and then it is cleared.
	/// </summary>
	private IdleAttackClick idleAttackClick;

	/// <summary>
	/// Seconds during which attackIsDelayed blocks AttackRoot. Each AttackRoot call that gets past
	/// the equipped check restarts this window.
	/// </summary>
	public float attackClickDelay = 0.3f;
	private bool attackIsDelayed;

	private PlayerAnimations playerAnims;

	/// <summary>
	/// currentAttack is the last attack started. nextAttack is the single follow-up queued during
	/// an attack, and CalculateNextAttack consumes it.
	/// </summary>
	public AttackType currentAttack;
	public AttackType nextAttack;

	/// <summary>
	/// Together with currentWeaponType, this flag selects a mode: an untransformed bow acts as a
	/// normal bow, and a transformed dagger or greatsword acts as a gun. Entering Holstered,
	/// Switching or Inactive clears it.
	/// </summary>
	public bool cwkWpnIsTransformed;
	/// <summary>
	/// Set by the BowReady animation event. BowRelease fires the shot only when this is true and
	/// cancels the draw otherwise.
	/// </summary>
	public bool bowReadyToFire;

	/// Stamina Attack Cost Values
	private int smallStaminaAttack = -20;
	/// <summary>
	/// These values are negative because they are passed straight to ChangeStamina. Light and
	/// clockwork attacks cost the small amount; power attacks and bow shots cost the large one.
	/// </summary>
	private int largeStaminaAttack = -40;

	//Script References
	private GameObject player;
	/// <summary>
	/// The next three fields are set together by UpdateCurrentWeapon.
	/// </summary>
	public ItemInstance currentWeapon;
	public WeaponType currentWeaponType;
	public ItemRarity currentWeaponRarity;

	public enum AttackType
	{
		None, AttackOne, AttackTwo, Vertical, Thrust, Clockwork, BowFire
	}

	private enum IdleAttackClick
	{
		None, NormalAttack, PowerAttack
	}

	public enum WeaponState
	{
		Holstered, Idle, Inactive, Switching, Holstering, ReturningToIdle, Charging, Blocking, AttackInput, Attacking, Dying, Transforming, BowCharging
	}

	public WeaponState currentWeaponState => _currentWeaponState;
	#endregion

	public override void Init()
	{
		// The listener is added only if the event exists; otherwise an error is logged and scene
		// switches will not reset weapon state.
		base.Init();

		if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
		{
			DelusionSceneControl.Instance.OnSceneSwitch.AddListener(RestartStates);
		}
		else
		{
			Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event.");
		}
	}

	// *-- SCENE SPECIFIC --*

	public void RestartStates(string sceneName)
	{
		currentWeapon = null;
		_currentWeaponState = WeaponState.Holstered;
		currentAttack = AttackType.None;
		nextAttack = AttackType.None;
		// This halts AttackClickDelay before it can clear attackIsDelayed, which is why the flag
		// is reset explicitly on the next line.
		StopAllCoroutines();
		attackIsDelayed = false;
		cwkWpnIsTransformed = false;

		// The menu scene has no player, so the lookup is skipped and playerAnims keeps whatever it
		// held before.
		if (sceneName == "DelusionMenu") return;
		
		player = DelusionManager.Instance.GetPlayer(false);

		if (player != null)
		{
			playerAnims = player.GetComponent<PlayerAnimations>();
		}

		// If no player was found, playerAnims keeps its previous value, and this call then acts on
		// that reference.
		if (playerAnims != null) playerAnims.DisableAllWeapons();
	}

	internal void IdleAnim()
	{
		// Entering Idle clears both attacks and releases the player from WeaponAction before any
		// buffered click is replayed.
		SetWeaponActionState(WeaponState.Idle, false);
		if (idleAttackClick != IdleAttackClick.None) AttackClickedDuringReturnToIdle();
		playerAnims.bowWeapon.ToggleArrows(false);
	}

	private void AttackClickedDuringReturnToIdle()
	{
		// A held attack button on a normal bow takes priority and starts a draw. Otherwise the
		// buffered click type is replayed, and the buffer is cleared in every case.
		if (MonoSingleton<DelusionInput>.Instance.isPressingAttack && NormalBowEquipped())
		{
			StartBowAttack();
		}
		else if (idleAttackClick == IdleAttackClick.NormalAttack) StartAttackOne();
		else if (idleAttackClick == IdleAttackClick.PowerAttack) CalculatePowerAttack();

		idleAttackClick = IdleAttackClick.None;
	}
	
	private void ResetPlayerActionsToIdle()
	{
		// Only WeaponAction is demoted to Idle; any other player state is left untouched.
		if (MonoSingleton<DelusionPlayerActions>.Instance.playerState ==
		    DelusionPlayerActions.PlayerState.WeaponAction)
		{
			MonoSingleton<DelusionPlayerActions>.Instance.playerState =
				DelusionPlayerActions.PlayerState.Idle;
		}
	}

	private void SetWeaponActionState(WeaponState newState, bool playerStaysIdle)
	{
		// Holstered, Switching and Inactive drop the clockwork transformation. Holstered and Idle
		// also clear the attacks and return early, so playerStaysIdle has no effect for them. For
		// example, InstantHolster passes true, but Holstered still resets the player state.
		_currentWeaponState = newState;
		
		switch (newState)
		{
			case WeaponState.Holstered:
			case WeaponState.Switching:
			case WeaponState.Inactive:
				cwkWpnIsTransformed = false;
				break;
		}

		if (newState == WeaponState.Holstered || newState == WeaponState.Idle)
		{
			ResetPlayerActionsToIdle();
			currentAttack = AttackType.None;
			nextAttack = AttackType.None;
			return;
		};

		if (!playerStaysIdle)
		{
			MonoSingleton<DelusionPlayerActions>.Instance.playerState =
				DelusionPlayerActions.PlayerState.WeaponAction;
		}
	}

	private bool CheckWeaponAnimationIsIdle()
	{
		// The animator clip name is fetched once per comparison. Any clip outside the idle and run
		// set logs an error and blocks holstering or switching mid-attack.
		if 	(playerAnims.GetWeaponAnimationClipName() == "idle" ||
		     playerAnims.GetWeaponAnimationClipName() == "cwk_Idle" ||
		     playerAnims.GetWeaponAnimationClipName() == "idle_bows" ||
		     playerAnims.GetWeaponAnimationClipName() == "cwk_Idle_bows" ||
		     playerAnims.GetWeaponAnimationClipName() == "idle_Daggers" ||
		     playerAnims.GetWeaponAnimationClipName() == "cwk_Idle_Daggers" ||
		     playerAnims.GetWeaponAnimationClipName() == "idle_GSwords" ||
		     playerAnims.GetWeaponAnimationClipName() == "cwk_Idle_GSwords" ||
		     playerAnims.GetWeaponAnimationClipName() == "runLoop" ||	
		     playerAnims.GetWeaponAnimationClipName() == "runStart" ||		
		     playerAnims.GetWeaponAnimationClipName() == "runEnd")
		{
			return true;
		}
		else
		{
			Debug.LogError("Weapon is not in idle anim state!");
			return false;
		}
	}

	private bool CheckWeaponIsEquipped()
	{
		// Equipment is refreshed before reading currentWeapon. A null or unequipped weapon forces
		// the Holstered state and returns false.
		RefreshQuickWeapons();
		if (currentWeapon == null)
		{
			SetWeaponActionState(WeaponState.Holstered, false);
			return false;
		}

		if (!currentWeapon.isEquipped)
		{
			SetWeaponActionState(WeaponState.Holstered, false);
			return false;
		}
		else
		{
			return true;
		}
	}

	internal void UnholsteredWeaponSwitch()
	{
		if (!CheckWeaponAnimationIsIdle()) return;
		// This plays the holster animation in Switching state. HolsterAnim then swaps the weapon
		// and draws the new one.
		SetWeaponActionState(WeaponState.Switching, false);

		playerAnims.SetWeaponTrigger("holster");
	}

	internal void HolsterWeapon()
	{
		if (!CheckWeaponAnimationIsIdle()) return;
		SetWeaponActionState(WeaponState.Holstering, false);

		playerAnims.SetWeaponTrigger("holster");
	}

	public void InstantHolster()
	{
		// Holsters with no animation, and playerStaysIdle is true. Since Holstered returns early
		// in SetWeaponActionState, the player state is reset either way.
		playerAnims.SetWeaponAnimation("away");
		playerAnims.DisableAllWeapons();
		SetWeaponActionState(WeaponState.Holstered, true);
	}

	internal void HolsterAnim()
	{
		Debug.Log("HOLSTER COMPLETE");
		playerAnims.DisableAllWeapons();

		// The two checks run in order. The Switching branch always leaves the state at
		// ReturningToIdle, or at Holstered if no weapon is equipped, so it never also takes the
		// Holstering branch.
		if (_currentWeaponState == WeaponState.Switching)
		{
			MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon();
			UnholsterWeapon();
		}

		if (_currentWeaponState == WeaponState.Holstering)
		{
			SetWeaponActionState(WeaponState.Holstered, false);
		}
	}

	internal void UnholsterWeapon()
	{
		if (!CheckWeaponIsEquipped()) return;

		// The draw runs in ReturningToIdle, so clicks during it go through the transition and
		// buffer paths.
		SetWeaponActionState(WeaponState.ReturningToIdle, false);
		playerAnims.CalculateActiveWeapon(currentWeapon);
		playerAnims.SetWeaponAnimation("unsheathe");
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponDraw);
	}

	IEnumerator AttackClickDelay()
	{
		// Each click restarts this coroutine, because AttackRoot stops all coroutines before
		// starting it.
		attackIsDelayed = true;
		yield return new WaitForSeconds(attackClickDelay);
		attackIsDelayed = false;
	}

	public bool AmmoWeaponEquipped()
	{
		if (NormalBowEquipped() || ClockworkGunEquipped()) return true;
		return false;
	}

	private bool NormalBowEquipped()
	{
		if (currentWeaponType == WeaponType.Bow && !cwkWpnIsTransformed)
		{
			return true;
		}
		return false;
	}

	private bool ClockworkGunEquipped()
	{
		if (currentWeaponType == WeaponType.Dagger && cwkWpnIsTransformed)
		{
			return true;
		}
		if (currentWeaponType == WeaponType.Greatsword && cwkWpnIsTransformed)
		{
			return true;
		}
		return false;
	}

	public bool CheckDaggerEquipped()
	{
		if (currentWeaponType == WeaponType.Dagger)
		{
			return true;
		}

		return false;
	}

	private bool attackHeldLastFrame;
	internal void AttackHeld()
	{
		// Edge detection: the method runs only when the stored flag differs from the live input. A
		// draw starts only when both the player and the weapon are idle.
		if (attackHeldLastFrame == MonoSingleton<DelusionInput>.Instance.isPressingAttack) return;
		if (!NormalBowEquipped()) return;
		if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle() &&
		    _currentWeaponState == WeaponState.Idle && NormalBowEquipped())
		{
			StartBowAttack();
		}

		attackHeldLastFrame = true;
	}

	internal void AttackReleased()
	{
		// This mirrors AttackHeld. Only a release edge reaches BowRelease, and only a normal bow
		// gets there.
		if (attackHeldLastFrame == MonoSingleton<DelusionInput>.Instance.isPressingAttack) return;
		if (NormalBowEquipped()) BowRelease();

		attackHeldLastFrame = false;
	}

	internal void AttackRoot()
	{
		// The routing works like this. With the player idle, the weapon draws, starts AttackOne,
		// or starts AttackOne from ReturningToIdle. With the player busy and the weapon Attacking,
		// the opposite light attack is queued. For example, a click during AttackOne queues
		// AttackTwo, which plays when AttackEnd runs CalculateNextAttack.
		if (attackIsDelayed) return;
		
		if (CheckWeaponIsEquipped()) playerAnims.CalculateActiveWeapon(currentWeapon);
		else return;

		if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
		{
			if (_currentWeaponState == WeaponState.Holstered)
			{
				UnholsterWeapon();
			}
			else if (_currentWeaponState == WeaponState.Idle)
			{
				StartAttackOne();
			}
			else if (_currentWeaponState == WeaponState.ReturningToIdle)
			{
				StartAttackOne();
			}
		}
		else if (_currentWeaponState == WeaponState.Attacking)
		{
			if (currentAttack == AttackType.AttackOne)
			{
				QueueAttackTwo();
			}
			else if (currentAttack == AttackType.AttackTwo)
			{
				QueueAttackOne();
			}
		}
		else if (_currentWeaponState == WeaponState.ReturningToIdle)
		{
			AttackFromTransition();
		}

		// Stopping coroutines first makes each click restart the full delay window instead of
		// stacking delays.
		StopAllCoroutines();
		StartCoroutine(AttackClickDelay());
	}

	internal void PowerAttackRoot()
	{
		if (CheckWeaponIsEquipped()) playerAnims.CalculateActiveWeapon(currentWeapon);
		else return;

		// A normal bow has no power attack. This path also has no click delay and no player-idle
		// check.
		if (NormalBowEquipped()) return;
		
		if (_currentWeaponState == WeaponState.Holstered)
		{
			UnholsterWeapon();
		}
		else if (_currentWeaponState == WeaponState.Idle)
		{
			CalculatePowerAttack();
		}
		else if (_currentWeaponState == WeaponState.Attacking)
		{
			// A power attack can only be queued behind a light attack, not behind another power
			// attack.
			if (currentAttack == AttackType.AttackOne || currentAttack == AttackType.AttackTwo)
			{
				QueuePowerAttack();
			}
		}
		else if (_currentWeaponState == WeaponState.ReturningToIdle)
		{
			PowerFromTransition();
		}
	}
	
	private void AttackFromTransition()
	{
		// The follow-up depends on the last attack. With None, the click is buffered for IdleAnim.
		// BowFire has no case here, so a click after a bow shot does nothing.
		switch (currentAttack)
		{
			case AttackType.None: // If the 'no attacks played so far' empty state is active, idle attack one
				idleAttackClick = IdleAttackClick.NormalAttack;
				break;
			case AttackType.AttackOne: // If attack one was the last attack and clicked during return state
				StartAttackTwo();
				break;
			case AttackType.AttackTwo: // Vice versa
				ComboAttackOne();
				break;
			case AttackType.Vertical: // If power attack, just start an attack
				StartAttackOne();
				break;
			case AttackType.Thrust: // If power attack, just start an attack
				StartAttackOne();
				break;
			case AttackType.Clockwork: // If clockwork attack, start another clockwork attack
				ClockworkAttack();
				break;
		}
	}

	private void PowerFromTransition()
	{
		// Every case except None starts a power attack at once; None buffers it for IdleAnim
		// instead.
		switch (currentAttack)
		{
			case AttackType.None: // If the 'no attacks played so far' empty state is active, idle power attack
				idleAttackClick = IdleAttackClick.PowerAttack;
				break;
			case AttackType.AttackOne: // If attack one was the last attack and clicked during return state
				CalculatePowerAttack();
				break;
			case AttackType.AttackTwo: // Vice versa
				CalculatePowerAttack();
				break;
			case AttackType.Vertical: // If power attack, just start a power attack
				CalculatePowerAttack();
				break;
			case AttackType.Thrust: // If power attack, just start a power attack
				CalculatePowerAttack();
				break;
			case AttackType.Clockwork: // If power attack, just start a power attack
				CalculatePowerAttack();
				break;
			case AttackType.BowFire:
				CalculatePowerAttack();
				break;
		}
	}

	private void CalculateNextAttack()
	{
		// The combo bool and bow readiness are cleared on every attack end. Bows and guns never
		// chain, so nextAttack is forced to None for them.
		bowReadyToFire = false;
		playerAnims.SetWeaponBool("attack1", false);
		playerAnims.DisableAllWeaponClips();

		if (NormalBowEquipped())
		{
			nextAttack = AttackType.None;
		}

		if (ClockworkGunEquipped())
		{
			nextAttack = AttackType.None;
		}

		Debug.Log("CalculateAttack");

		switch (nextAttack)
		{
			case AttackType.None:
				SetWeaponActionState(WeaponState.ReturningToIdle, false);
				break;
			case AttackType.AttackOne:
				ComboAttackOne();
				break;
			case AttackType.AttackTwo:
				StartAttackTwo();
				break;
			case AttackType.Vertical:
				StartVertical();
				break;
			case AttackType.Thrust:
				StartThrust();
				break;
			default:
				SetWeaponActionState(WeaponState.ReturningToIdle, false);
				break;
		}
		// Clearing nextAttack here means at most one follow-up is carried from each attack.
		nextAttack = AttackType.None;
	}

	private bool CheckAmmo()
	{
		// Any rarity of ammo counts, and at least one unit is needed. RefreshAmmo runs whatever
		// the result.
		ItemInstance ammoItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("ammo");
		MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
		
		if (ammoItem == null) return false;
		if (ammoItem.amount < 1) return false;

		return true;
	}

	private void StartBowAttack()
	{
		// Ammo is only checked here, not spent, and no stamina is taken at draw time. Both are
		// charged in FireBowAttack.
		if(currentWeaponType != WeaponType.Bow) return;

		if (!CheckAmmo())
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("ammo", "NOTE_AMMO_DEPLETED", false);
			return;
		}

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.bowDraw);

		// The arrow shown depends on the weapon's rarity.
		playerAnims.bowWeapon.ToggleSingleArrow(currentWeaponRarity, true);
		SetWeaponActionState(WeaponState.BowCharging, false);
		currentAttack = AttackType.BowFire;
		playerAnims.SetWeaponBool("bowCharging", true);
		playerAnims.SetWeaponAnimation("bowCharge");
	}

	public void BowRelease()
	{
		if (CheckWeaponIsEquipped()) playerAnims.CalculateActiveWeapon(currentWeapon);
		else return;

		if (NormalBowEquipped())
		{
			// Releasing before the BowReady event cancels the draw instead of firing.
			if (bowReadyToFire)
			{
				FireBowAttack();
			}
			else
			{
				CancelBowAttack();
			}
		}
	}

	int CalculateDamage(bool usesStamina)
	{
		// Only stamina-using attacks go through the stamina-reduced damage calculation; gun shots
		// use the raw stat value. The full-damage call below is used only for the log.
		int baseDamage = currentWeapon.ReturnStatValue();
		int damageWithStat = baseDamage;

		if (usesStamina)
		{
			Debug.Log("base wpn damage: " + baseDamage);
			Debug.Log("wpn damage after adding stat: " + MonoSingleton<DelusionStats>.Instance.CalculateFullWeaponDamage(baseDamage));
			damageWithStat = MonoSingleton<DelusionStats>.Instance.CalculateStamReducedWpnDamage(baseDamage);
			Debug.Log("final damage after stam reduction: " + damageWithStat);
		}

		return damageWithStat;
	}

	void StartAttackOne()
	{
		// A transformed clockwork weapon is redirected to ClockworkAttack, which covers both guns
		// and other clockwork forms.
		if (NormalBowEquipped()) return;

		if (currentWeaponRarity == ItemRarity.Clockwork && cwkWpnIsTransformed)
		{
			ClockworkAttack();
			return;
		}

		// If ChangeStamina reports failure, nothing is played and the weapon state stays
		// unchanged.
		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false)) return;
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.AttackOne;
		playerAnims.SetWeaponTrigger("attack1Trig");
	}

	void ComboAttackOne()
	{
		// This uses the combo1Trig trigger instead of attack1Trig, so the animator can continue
		// from AttackTwo.
		if (NormalBowEquipped() || ClockworkGunEquipped()) return;
		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false)) return;
		
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.AttackOne;
		playerAnims.SetWeaponTrigger("combo1Trig");
	}

	void StartAttackTwo()
	{
		if (NormalBowEquipped() || ClockworkGunEquipped()) return;

		// Guns are already excluded above, so only transformed clockwork weapons that are not a
		// dagger or greatsword reach this branch.
		if (currentWeaponRarity == ItemRarity.Clockwork && cwkWpnIsTransformed)
		{
			ClockworkAttack();
			return;
		}

		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false)) return;

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.AttackTwo;
		playerAnims.SetWeaponTrigger("combo2Trig");
	}

	void StartVertical()
	{
		if (NormalBowEquipped() || ClockworkGunEquipped()) return;

		if (currentWeaponRarity == ItemRarity.Clockwork && cwkWpnIsTransformed)
		{
			ClockworkPowerAttack();
			return;
		}

		// Power attacks cost the large amount and set the animation directly instead of firing a
		// trigger.
		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false)) return;

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		Debug.Log("StartVert");
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.Vertical;
		playerAnims.SetWeaponAnimation("attackVerticalCharge");
	}

	void StartThrust()
	{
		Debug.Log("Start Thrust 1.");
		if (NormalBowEquipped() || ClockworkGunEquipped()) return;

		if (currentWeaponRarity == ItemRarity.Clockwork && cwkWpnIsTransformed)
		{
			ClockworkPowerAttack();
			return;
		}
		Debug.Log("Start Thrust 2.");
		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false)) return;
		Debug.Log("Start Thrust 3.");
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

		Debug.Log("StartThrust");
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.Thrust;
		playerAnims.SetWeaponAnimation("attackThrustCharge");
	}

	void EnableWeapon()
	{
		// Called from the start-of-swing animation events, so damage is computed when the hit
		// becomes active, not when the click happens.
		int dmg = CalculateDamage(true);
		playerAnims.EnableWeaponEffects(dmg);
	}

	void EnableClockworkWeapon()
	{
		int dmg = CalculateDamage(true);
		playerAnims.EnableClockworkTransformEffects(dmg);
	}

	void ShootClockworkGun()
	{
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkGunFire);
		// Gun shots skip the stamina reduction and spend one ammo per shot at the moment the
		// animation event fires.
		int dmg = CalculateDamage(false);
		playerAnims.EnableClockworkTransformEffects(dmg);
		DepleteAmmo();
	}

	void QueueAttackOne()
	{
		// Only the first queued attack is kept; the animator bool tells the current swing to
		// chain.
		if (nextAttack == AttackType.None) nextAttack = AttackType.AttackOne;
		playerAnims.SetWeaponBool("attack1", true);

	}

	void QueueAttackTwo()
	{
		if (nextAttack == AttackType.None) nextAttack = AttackType.AttackTwo;
		playerAnims.SetWeaponBool("attack1", true);

	}

	void CalculatePowerAttack()
	{
		Debug.Log("Power Attack - Calculate.");
		// Moving forwards picks Thrust; any other move state picks Vertical.
		if (MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.movingForwards)
		{
			StartThrust();
		}
		else
		{
			StartVertical();
		}
	}

	void QueuePowerAttack()
	{
		// The combo bool is cleared before the queue check, so the animator does not chain a light
		// swing.
		playerAnims.SetWeaponBool("attack1", false);
		if (nextAttack != AttackType.None) return;

		if (MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.movingForwards) nextAttack = AttackType.Thrust;
		else nextAttack = AttackType.Vertical;
	}

	private void DepleteAmmo()
	{
		ItemInstance ammoItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("ammo");
		
		// With no ammo item, nothing is removed, but the ammo refresh still runs.
		if (ammoItem != null)
		{
			MonoSingleton<DelusionInventory>.Instance.DepleteStackableItem(ammoItem, 1);
		}
		MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
	}

	void FireBowAttack()
	{
		Debug.Log("FIRING BOW");
		DepleteAmmo();
		// Ammo and large stamina are spent on release. The result of ChangeStamina does not gate
		// the shot.
		MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.bowFire);
		
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.BowFire;
		playerAnims.SetWeaponTrigger("bowFire");
		playerAnims.SetWeaponBool("bowCharging", false);
		bowReadyToFire = false;
		playerAnims.bowWeapon.ToggleArrows(false);

	}

	void CancelBowAttack()
	{
		// The draw is dropped back to Idle, which also clears the attacks and returns the player
		// to Idle.
		SetWeaponActionState(WeaponState.Idle, false);
		playerAnims.SetWeaponBool("bowCharging", false);
		bowReadyToFire = false;
	}

	internal void BlockRoot()
	{

		if (CheckWeaponIsEquipped()) playerAnims.CalculateActiveWeapon(currentWeapon);
		else return;

		// A drawn bow shot is cancelled. For clockwork-rarity weapons, the transformation toggles,
		// but only from Idle or ReturningToIdle. Other weapons do nothing here.
		if (NormalBowEquipped() && bowReadyToFire)
		{
			CancelBowAttack();
		}
		else if (currentWeaponRarity == ItemRarity.Clockwork)
		{
			if (cwkWpnIsTransformed == false)
			{
				if (_currentWeaponState == WeaponState.Idle || _currentWeaponState == WeaponState.ReturningToIdle) ClockworkTransform();
			}
			else
			{
				if (_currentWeaponState == WeaponState.Idle || _currentWeaponState == WeaponState.ReturningToIdle) ClockworkTransformBack();
			}
		}
	}

	private void ClockworkTransform()
	{
		SetWeaponActionState(WeaponState.Transforming, false);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkTransform);
		cwkWpnIsTransformed = true;
		playerAnims.SetWeaponTrigger("cwkTrans");
		// The return value is unused; the call still runs RefreshAmmo for the new form.
		CheckAmmo();
	}

	private void ClockworkTransformBack()
	{
		SetWeaponActionState(WeaponState.Transforming, false);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkTransform);
		cwkWpnIsTransformed = false;
		playerAnims.SetWeaponTrigger("cwkTransBack");
		CheckAmmo();
	}

	private void ClockworkAttack()
	{
		// Ammo is only checked here; ShootClockworkGun spends it when the animation event fires.
		if (ClockworkGunEquipped() && !CheckAmmo()) // Check ammo for guns but not other clockwork weapons
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("ammo", "NOTE_AMMO_DEPLETED", false);
			return;
		}

		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false)) return;

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.Clockwork;
		playerAnims.SetWeaponTrigger("cwkAttack");
	}

	private void ClockworkPowerAttack()
	{
		// Unlike ClockworkAttack, this path has no ammo check.
		if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false)) return;

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
		SetWeaponActionState(WeaponState.Attacking, false);
		currentAttack = AttackType.Clockwork;
		playerAnims.SetWeaponTrigger("cwkPower");
	}

	//--------------------------------------------------------ANIM EVENTS--------------------------------------------------------
	internal void BowReady()
	{
		// Marks the end of the draw; from here on, a release fires the shot instead of cancelling
		// it.
		bowReadyToFire = true;
	}

	internal void AttackAnimStart()
	{
		EnableWeapon();
	}

	internal void PowerAnimStart()
	{
		EnableWeapon();
	}

	internal void ClockworkAttackAnimStart()
	{
		// A transformed gun fires and spends ammo here; other clockwork forms apply melee damage.
		if (ClockworkGunEquipped())
		{
			ShootClockworkGun();
			return;
		}

		EnableClockworkWeapon();
	}

	internal void ClockworkPowerAnimStart()
	{
		EnableClockworkWeapon();
	}

	internal void AttackClockworkEnd()
	{
		// All four end events share CalculateNextAttack, so every attack type chains or returns to
		// ReturningToIdle the same way.
		CalculateNextAttack();
	}

	internal void AttackClockworkPowerEnd()
	{
		CalculateNextAttack();
	}

	internal void AttackEnd()
	{
		CalculateNextAttack();
	}

	internal void PowerEnd()
	{
		CalculateNextAttack();
	}

	internal void WeaponAnimationComplete()
	{
	}

	//--------------------------------------------------------ANIM EVENTS--------------------------------------------------------

	internal void RefreshQuickWeapons()
	{
		// Ammo is refreshed alongside the quick weapons each time, including every call from
		// CheckWeaponIsEquipped.
		MonoSingleton<DelusionEquipment>.Instance.RefreshQuickWeapons();
		MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
	}

	internal void UpdateCurrentWeapon(ItemInstance wpnItemInst)
	{
		currentWeapon = wpnItemInst;
		currentWeaponRarity = wpnItemInst.rarity;

		// An unknown item ID logs an error and leaves currentWeaponType at the previous weapon's
		// value, while currentWeapon and its rarity have already been replaced.
		switch (wpnItemInst.item.itemID)
		{
			case "sword":
				currentWeaponType = WeaponType.Sword;
				break;
			case "dagger":
				currentWeaponType = WeaponType.Dagger;
				break;
			case "greatsword":
				currentWeaponType = WeaponType.Greatsword;
				break;
			case "bow":
				currentWeaponType = WeaponType.Bow;
				break;
			default:
				Debug.LogError("Trying to update weapon but ID is wrong: " + wpnItemInst.item.itemID);
				break;
		}
	}
}
