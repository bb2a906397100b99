/*
 * Runs the player's spell casting as a per-frame state machine. A cast starts in StartCharging or
 * StartChargingLore. Each frame, Update adds chargeOverTime per second to castCharge and mirrors
 * it onto the cast bar fill. Once the charge passes 99, a spell fires through SpellDivert or a
 * lore trigger completes and mana is spent. After a fired spell, SpellBookClosing waits
 * cancelTime, resets the state, then after another second hides spell visuals if no new cast has
 * begun; scene switches reset everything.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DelusionPlayerSpell : MonoSingleton<DelusionPlayerSpell>
{
	#region Initialize
	[Header("Assignments")]
	public GameObject castBarParent;
	private Image castBar;
	/// <summary>
	/// Set by StartCharging and read by SpellDivert and its effects, so it must stay set until
	/// SpellDivert returns; FireSpell clears it afterwards.
	/// </summary>
	ItemInstance currentSpell;

	[SerializeField]
	SpellState _currentSpellState;
	public SpellState currentSpellState { get { return _currentSpellState; } }
	/// <summary>
	/// Progress from 0 upward; a cast completes on the first frame it exceeds 99, and the cast bar
	/// shows it divided by 100.
	/// </summary>
	float castCharge;
	/// <summary>
	/// Charge gained per second; for spells it is castTime * 50, so a castTime of 2 adds 100 per
	/// second and completes in about one second.
	/// </summary>
	float chargeOverTime;

	[Header("Values")]
	public float cancelTime = 0.3f;
	[HideInInspector]
	public PlayerAnimations playerAnims;
	GameObject player;
	public SpellEffectActivator spellEffects;

	int loreManaCost;
	LoreTrigger loreTriggerScript;

	public bool teleportEquipped;
	public bool canTeleport;
	public Transform teleportTransform;

	public enum SpellState { None, Charging, Cancelling, Firing, Lore }
	/// <summary>
	/// Subscribes RestartStates to scene switches so a cast in progress never survives a scene
	/// change.
	/// </summary>
	public override void Init()
	{
		base.Init();
		if (castBarParent != null) {
			castBar = castBarParent.GetComponent<Image>();
		}
		castBarParent.SetActive(false);

		if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
			MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
		else
			Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event.");
	}

	public void RestartStates(string sceneName)
	{
		_currentSpellState = SpellState.None;
		// Also cancels any pending ReturnToIdle or TurnOffBook coroutine, which would otherwise
		// act on the new scene.
		StopAllCoroutines();
		// The menu scene has no player, so the lookup is skipped and playerAnims keeps its old
		// value.
		if (sceneName == "DelusionMenu")
			return;
		player = MonoSingleton<DelusionManager>.Instance.GetPlayer();
		if (player != null)
			playerAnims = player.GetComponent<PlayerAnimations>();
	}
	#endregion

	void Update()
	{
		// Returning here leaves the cast bar untouched while idle; it is hidden by the code that
		// ended the cast.
		if (_currentSpellState == SpellState.None)
			return;

		switch (_currentSpellState) {
			case SpellState.Charging:
				UpdateCharging();
				break;
			case SpellState.Cancelling:
				UpdateCancelling();
				break;
			case SpellState.Firing:
				UpdateFiring();
				break;
			case SpellState.Lore:
				UpdateLore();
				break;
			default:
				castCharge = 0;
				break;
		}

		Mathf.Clamp(castCharge, 0, 100);
		// A charge of 45 gives a fill of 0.45, and the clamp keeps the final frame's overshoot
		// (for example 101) at a full bar.
		float castFill = castCharge / 100;
		castFill = Mathf.Clamp(castFill, 0, 1);
		castBar.fillAmount = castFill;
	}

	#region Begin
	public void StartCharging(ItemInstance spellToUse)
	{
		// Stops a ReturnToIdle still pending from the previous cast, which would otherwise reset
		// this new cast to None mid-charge.
		StopAllCoroutines();
		_currentSpellState = SpellState.Charging;
		MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.CastingSpell;
		currentSpell = spellToUse;
		castCharge = 0;
		chargeOverTime = currentSpell.item.castTime * 50;
		castBarParent.SetActive(true);
		playerAnims.StartCastAnim();

		SpellSprite(spellToUse);
	}

	public void StartChargingLore(int manaCost, LoreTrigger newTriggerScript)
	{
		loreManaCost = manaCost;
		loreTriggerScript = newTriggerScript;
		StopAllCoroutines();
		_currentSpellState = SpellState.Lore;
		MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.CastingSpell;
		currentSpell = null;
		castCharge = 0;
		// Lore always charges at 99 per second, so it finishes just after one second regardless of
		// any item.
		chargeOverTime = 99;
		castBarParent.SetActive(true);
	}
	#endregion

	#region Charging
	void UpdateCharging()
	{
		
		// Dying aborts the cast before more charge is added, so a dying player never fires.
		if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Dying) {
			CancelCharging();
			return;
		}
		castCharge += Time.deltaTime * chargeOverTime;
		if (castCharge > 99) {
			FireSpell();
		}
	}
	void UpdateLore()
	{
		if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Dying) {
			CancelCharging();
			return;
		}
		castCharge += Time.deltaTime * chargeOverTime;
		if (castCharge > 99) {
			FinishLore();
		}
	}
	#endregion

	#region Cancelling
	public void CancelCharging()
	{
		if (_currentSpellState == SpellState.Charging) {
			playerAnims.CancelCastAnim();
			// Cancelling is left only when a SpellBookClosing cycle, a new cast or a scene switch
			// resets the state.
			_currentSpellState = SpellState.Cancelling;
		} else if (_currentSpellState == SpellState.Lore) {
			ReturnToIdleFromLore();
		}
		currentSpell = null;
		castBarParent.SetActive(false);
	}
	void UpdateCancelling()
	{

	}
	#endregion

	#region Firing
	void UpdateFiring()
	{

	}
	void FireSpell()
	{
		Debug.Log("Firing Spell");
		_currentSpellState = SpellState.Firing;
		playerAnims.CastFireAnim();
		// SpellDivert reads currentSpell for the mana cost and refunds, so it is cleared only
		// after this call.
		SpellDivert(currentSpell);
		currentSpell = null;
		castBarParent.SetActive(false);
	}
	void FinishLore()
	{
		// Mana is spent only when the lore charge completes; an interrupted lore cast costs
		// nothing.
		MonoSingleton<DelusionStats>.Instance.ChangeMana(-loreManaCost);
		loreTriggerScript.ActivateObject();
			currentSpell = null;
		castBarParent.SetActive(false);
		ReturnToIdleFromLore();
	}
	#endregion

	void ReturnToIdleFromLore()
	{
		MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
		// The player state is set back to Idle only if it is still CastingSpell, so a state such
		// as Dying set elsewhere is not overwritten.
		if (_currentSpellState != SpellState.None && MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell) {
			MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
		}
		_currentSpellState = SpellState.None;
		loreTriggerScript = null;
	}

	IEnumerator ReturnToIdle()
	{
		// The cancelTime delay runs first; a new StartCharging within this window stops the
		// coroutine before it can reset anything.
		yield return new WaitForSeconds(cancelTime);
		if (_currentSpellState != SpellState.None && MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell) {
			MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
		}
		_currentSpellState = SpellState.None;
		StartCoroutine(TurnOffBook());
	}
	IEnumerator TurnOffBook()
	{
		yield return new WaitForSeconds(1.0f);
		// With one second to wait, a cast started in between leaves the state non-None and the
		// visuals stay on.
		if (_currentSpellState == SpellState.None) { //Check whether player has started new spell
			playerAnims.DisableAllSpells();
		}
	}
	//Hack fix to get around triggering the end of the anim from starting another spell too quickly
	internal void SpellBookClosing()
	{
		StartCoroutine(ReturnToIdle());
	}




	#region Spell Effects
	delegate void Callback();
	void SpellDivert(ItemInstance spell)
	{
		// The cost is deducted before dispatch, so an unrecognised item ID still costs mana but
		// produces no effect.
		MonoSingleton<DelusionStats>.Instance.ChangeMana(-currentSpell.ReturnStatValue());
		switch (spell.item.itemID)
		{
			case "spellSpeed": SpellSpeed(); break;
			case "spellHome": SpellHome(); break;
			case "spellTime": SpellPassTime(); break;
			case "spellSlow": SpellSlow(); break;
			case "spellTeleport": SpellTeleport(); break;
			case "spellDispel": SpellDispel(); break;
			case "spellFade": SpellFade(); break;
			case "spellSummon": SpellSummon(); break;
			case "spellBurn": SpellBurn(); break;
			case "spellMissile": SpellMissile(); break;
			case "spellHeal": SpellRegen(); break;
			default: break;
		}
	}

	//Base value + caster level boost + critical brings final value
	public int CalculateSpellValue(int baseValue, bool usesCritical)
	{
		// With a casting stat of 30, the multiplier is 1 + 0.3 = 1.3, or 1.6 with a critical; a
		// base of 10 then returns 13 or 16, truncated toward zero.
		float finalValue = MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue() / 100.0f;
		finalValue++;
		if (usesCritical)
			finalValue += SpellCritical();

		return (int)(baseValue * finalValue);
	}
	/// <summary>
	/// Only with the spellcraft ring buff active is there a 25% chance to add 0.3. Each
	/// CalculateSpellValue call rolls again, so a duration and a strength from the same cast can
	/// differ.
	/// </summary>
	float SpellCritical()
	{
		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringSpellcraft") && Random.value < 0.25f)
		{
			return 0.3f;
		}
		return 0;
	}

	void SpellSpeed()
	{
		float duration = CalculateSpellValue(10, true);
		int increase = CalculateSpellValue(60, true);
		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyAgility(increase, duration);
		spellEffects.ActivateSpeedStars(duration);
	}

	void SpellHome()
	{
		MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [1]");
		MonoSingleton<DelusionPlayerActions>.Instance.PlayerMagicRespawn();
	}

	void SpellRegen()
	{
		int finalValue = CalculateSpellValue(10, true);
		int duration = CalculateSpellValue(5, true);
		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenHeal(finalValue, duration);
		spellEffects.ActivateSpiral(duration);
	}

	void SpellSlow()
	{
		float baseInverseSpeed = 0.7f;
		// With a casting stat of 30, the bonus is 3 / 3 = 1 and 0.7 - 1 = -0.3, which the clamp
		// raises to 0.3. Lower results mean a stronger slow, kept within 0.3 to 0.7.
		float casterBonus = MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue() / 10;
		casterBonus /= 3;
		float finalInverse = baseInverseSpeed - casterBonus;
		finalInverse = Mathf.Clamp(finalInverse, 0.30f, 0.7f);
		Debug.Log("Calculating slow %: " + finalInverse);
		//Owning team
		int teamValue = 0;
		playerAnims.FireSlowExplosion(teamValue, finalInverse);
	}

	void SpellTeleport()
	{
		MonoSingleton<DelusionPlayerActions>.Instance.PlayerTransitTeleport(teleportTransform);
	}

	void SpellPassTime()
	{
		if (!MonoSingleton<DelusionDayNight>.Instance.RootPassTime())
		{
			// If time cannot pass, the mana SpellDivert already took is refunded using the same
			// stat value, and the player is told why.
			MonoSingleton<DelusionStats>.Instance.ChangeMana(currentSpell.ReturnStatValue());
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCasting", "NOTE_CANT_PASS_TIME", true);
		}
	}

	void SpellDispel()
	{
		MonoSingleton<DelusionBuffs>.Instance.DispellAllBuffs();
		spellEffects.ActivateGlyphs(1);
	}

	void SpellFade()
	{
		float finalValue = CalculateSpellValue(6, true);
		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyFade(finalValue);
		spellEffects.ActivateVignette(finalValue);
	}

	void SpellBurn()
	{
		int damage = CalculateSpellValue(8, true);
		int aoeDamage = CalculateSpellValue(6, true);
		int projectileSpeed = CalculateSpellValue(4, true);
		// For a fireball, the third and fourth arguments carry splash damage and projectile speed.
		playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Fireball, damage, aoeDamage, projectileSpeed, 0);
	}

	void SpellMissile()
	{
		int damage = CalculateSpellValue(12, true);
		int lockOnSpeed = CalculateSpellValue(2, true);
		// For lightning, the third argument carries lock-on speed rather than splash damage.
		playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Lightning, damage, lockOnSpeed, 0, 0);
	}

	void SpellSummon()
	{
	}

	void SpellSprite(ItemInstance spell)
	{
		string spriteString;
		switch (spell.item.itemID)
		{
			case "spellHeal": spriteString = "smallHeal"; break;
			case "spellSpeed": spriteString = "smallSpeed"; break;
			case "spellHome": spriteString = "smallHome"; break;
			case "spellTime": spriteString = "smallTime"; break;
			case "spellSlow": spriteString = "smallSlow"; break;
			case "spellTeleport": spriteString = "smallTeleport"; break;
			case "spellDispel": spriteString = "smallDispel"; break;
			case "spellFade": spriteString = "smallFade"; break;
			case "spellSummon": spriteString = "smallSummon"; break;
			case "spellBurn": spriteString = "smallBurn"; break;
			case "spellMissile": spriteString = "smallMissile"; break;
			// For an unrecognised ID, the method returns before ChangeSpellSprite, leaving
			// whatever sprite was shown before.
			default: return;
		}
		playerAnims.ChangeSpellSprite(spriteString);
	}



	#endregion
}
