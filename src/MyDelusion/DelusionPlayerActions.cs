/*
 * Routes player input to items, spells, weapons and hand-held equipment, and gates every action on
 * one shared playerState. It also drives death, respawn and teleport repositioning. Init
 * subscribes the handlers to the input, scene-switch and screen-fade events. Most handlers first
 * check that a player exists and the game is RUNNING, usually require Idle, and then call into the
 * equipment, spell, weapon, stats or buff singletons. Timed actions run as coroutines that set
 * playerState, and several entry points call StopAllCoroutines first so that an older timer cannot
 * overwrite the new state. Death disables the game, starts a screen fade, and respawns the player
 * when the GUI reports that the fade is complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DelusionPlayerActions : MonoSingleton<DelusionPlayerActions>
{
    private delegate void Callback();

    /// <summary>
    /// Which hand-held equipment is out. EquipmentOut and EquipmentAway switch on it, and only
    /// scope has extra effects (zoom and the scope overlay). ItemAnimationComplete resets it to
    /// none.
    /// </summary>
    public enum EquipmentItemUsed
    {
        none,
        compass,
        scope,
        map

    }
    public enum LookState
    {
        straight,
        lookingLeft,
        lookingRight,

    };

    public enum MoveState
    {
        still,
        movingForwards,
        movingBackwards,
        airborne
    };

    /// <summary>
    /// Single action lock for the player. Most input handlers proceed only from Idle. UsingItem and
    /// UsingEquipment come from item use, CastingSpell from spells and lore, and Dying from death.
    /// ItemAnimationComplete, respawn, teleports and RestartStates return it to Idle.
    /// </summary>
    public enum PlayerState
    {
        Idle,
        UsingItem,
        CastingSpell,
        WeaponAction,
        Dying,
        ScreenFade,
        UsingEquipment,
    };

    public PlayerState playerState;
    public EquipmentItemUsed equipmentItemUsed;

    public MoveState moveState;
    public LookState lookState;

    public bool isAtSavePoint;

    /// <summary>
    /// Passed to GeneralScreenFade on death; the respawn happens when that fade completes.
    /// </summary>
    [Header("Death / Spawning")]
    public float deathTime = 2.0f;

    /// <summary>
    /// Cached from DelusionManager in RestartStates, and lazily in the teleport methods.
    /// CheckIfPlayerActive treats null as inactive, which blocks nearly every action.
    /// </summary>
    GameObject player;
    PlayerAnimations playerAnims;

    float actionTime;
    /// <summary>
    /// Countdown set to 5 by EnemyAlerted and reduced by 1 in every Update, so it counts frames
    /// rather than seconds: 5, 4, 3, 2 and 1 read as in combat, and 0 does not.
    /// </summary>
    float playerInCombat;

    /// <summary>
    /// Quick slot index recorded by QuickUseItem and read later by SharedPotionStart, so the slot
    /// that was used is the one depleted. Inventory use leaves it untouched and removes the item by
    /// ID instead.
    /// </summary>
    int eqpUseablesSlot;
    int eqpSpellsSlot;

    /// <summary>
    /// Model of the compass, scope or map currently out. EquipmentAway needs it to play the away
    /// animation and returns early when it is null.
    /// </summary>
    GameObject currentEquipmentObj;

    [Header("Movement")]
    public bool isDodging;
    public bool isCrouched;
    public bool isMoving;

    public System.Action OnPlayerDeath;

    public SpawnPointManager spawnPointManager;
    /// <summary>
    /// Set when the death fade starts and cleared in FadeCompleteEvent, so only the fade started by
    /// a death triggers a respawn; other completed fades are ignored.
    /// </summary>
    public bool playerIsDying;

    /// <summary>
    /// Subscribes every input handler plus the fade-complete event; OnDestroy removes these. The
    /// scene-switch listener is attached only when that event exists; otherwise an error is logged.
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
        {
            MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
        }
        else { Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event."); }

        MonoSingleton<DelusionInput>.Instance.Item += QuickUseItem;
        MonoSingleton<DelusionInput>.Instance.Spell += CastSpell;
        MonoSingleton<DelusionInput>.Instance.SpellCancelled += CancelSpell;
        MonoSingleton<DelusionInput>.Instance.SwitchItem += SwitchItem;
        MonoSingleton<DelusionInput>.Instance.SwitchSpell += SwitchSpell;
        MonoSingleton<DelusionInput>.Instance.SwitchWeapon += SwitchWeaponPressed;
        MonoSingleton<DelusionInput>.Instance.HolsterWeapon += HolsterWeaponPressed;
        MonoSingleton<DelusionInput>.Instance.Attack += AttackPerformed;
        MonoSingleton<DelusionInput>.Instance.AttackPress += AttackPress;
        MonoSingleton<DelusionInput>.Instance.PowerAttack += PowerAttackPressed;
        MonoSingleton<DelusionInput>.Instance.Block += BlockPressed;
        MonoSingleton<DelusionInput>.Instance.AttackCancelled += AttackCancelled;
        MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete += FadeCompleteEvent;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Either singleton may already be gone during teardown, so each one is checked before
        // unsubscribing.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Item -= QuickUseItem;
            MonoSingleton<DelusionInput>.Instance.Spell -= CastSpell;
            MonoSingleton<DelusionInput>.Instance.SpellCancelled -= CancelSpell;
            MonoSingleton<DelusionInput>.Instance.SwitchItem -= SwitchItem;
            MonoSingleton<DelusionInput>.Instance.SwitchSpell -= SwitchSpell;
            MonoSingleton<DelusionInput>.Instance.SwitchWeapon -= SwitchWeaponPressed;
            MonoSingleton<DelusionInput>.Instance.HolsterWeapon -= HolsterWeaponPressed;
            MonoSingleton<DelusionInput>.Instance.Attack -= AttackPerformed;
            MonoSingleton<DelusionInput>.Instance.AttackPress -= AttackPress;
            MonoSingleton<DelusionInput>.Instance.PowerAttack -= PowerAttackPressed;
            MonoSingleton<DelusionInput>.Instance.Block -= BlockPressed;
            MonoSingleton<DelusionInput>.Instance.AttackCancelled -= AttackCancelled;
        }

        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete -= FadeCompleteEvent;
        }
    }

    /// <summary>
    /// Called on each scene switch with the new scene name. Stopping coroutines first keeps a timer
    /// from the old scene, such as EquipmentEnd, from resetting state afterwards. For the menu
    /// scene, player and playerAnims keep their previous values. Elsewhere both are looked up
    /// again, and playerAnims only when a player is found.
    /// </summary>
    public void RestartStates(string sceneName)
    {
        StopAllCoroutines();

        playerState = PlayerState.Idle;

        if (sceneName == "DelusionMenu") return;

        player = MonoSingleton<DelusionManager>.Instance.GetPlayer();
        if (player != null) { 
            playerAnims = player.GetComponent<PlayerAnimations>();
        }
    }

    /// <summary>
    /// Held-button input is polled only while the game is RUNNING, but the combat countdown runs
    /// every frame whatever the game state.
    /// </summary>
    private void Update()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            CheckForConstantInput();
        }
        if (playerInCombat > 0) { playerInCombat -= 1; }
    }

    /// <summary>
    /// Polls held buttons each frame. Holding spell calls CastSpell repeatedly, but charging starts
    /// only once, because CastSpell sets CastingSpell and later calls fail the Idle check. The
    /// weapon system is told AttackHeld or AttackReleased on every frame, not just when the button
    /// changes.
    /// </summary>
    private void CheckForConstantInput()
    {
        if (MonoSingleton<DelusionInput>.Instance.isPressingSpell)
        {
            CastSpell();
        }
        else
        {
            if (MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.Charging)
            {
                Debug.Log("Cancelling");
            }

        }

        if (MonoSingleton<DelusionInput>.Instance.isPressingAttack)
        {
            MonoSingleton<DelusionPlayerWeapons>.Instance.AttackHeld();
        }
        else
        {
            MonoSingleton<DelusionPlayerWeapons>.Instance.AttackReleased();
        }


    }

    IEnumerator ActionTimer(PlayerState newState, float timeToWait)
    {
        playerState = newState;
        yield return new WaitForSeconds(timeToWait);
        playerState = PlayerState.Idle;
    }

    /// <summary>
    /// Base gate for the state checks below. It returns false when there is no player or the game
    /// is not RUNNING, for example PLAYER_DISABLED after death.
    /// </summary>
    public bool CheckIfPlayerActive()
    {
        if (player == null || MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING) { return false; }
        return true;
    }

    public void EnemyAlerted()
    {
        playerInCombat = 5.0f;
    }

    /// <summary>
    /// True while the countdown from EnemyAlerted is above 0.1; with whole-number decrements that
    /// covers about the five frames after an alert.
    /// </summary>
    public bool CheckIfPlayerInCombat()
    {
        if (playerInCombat > 0.1f) { return true; }
        return false;
    }

    public bool CheckIfPlayerIdle()
    {
        if (CheckIfPlayerActive() == false) { return false; }
        if (playerState == PlayerState.Idle) { return true; }
        return false;
    }

    /// <summary>
    /// This method and CantBeInThisState both return false when the player is inactive, so a false
    /// from CantBeInThisState does not mean the player is in that state.
    /// </summary>
    public bool MustBeInState(PlayerState requiredState)
    {
        if (!CheckIfPlayerActive()) { return false; }
        if (playerState == requiredState) { return true; }
        return false;
    }

    public bool CantBeInThisState(PlayerState stateToCheck)
    {
        if (!CheckIfPlayerActive()) { return false; }
        if (playerState != stateToCheck) { return true; }
        return false;
    }

    /// <summary>
    /// Not a pure query. When equipment is out it also starts putting it away and returns true, so
    /// callers treat the press as used up by the put-away and do nothing else.
    /// </summary>
    public bool CheckIfUsingEquipment()
    {
        if (playerState == PlayerState.UsingEquipment) { 
            EquipmentAway(); return true;
        }
        return false;
    }

    /// <summary>
    /// A press while equipment is out only puts it away. Otherwise switching is refused while an
    /// item is in use or the player is inactive, and allowed in any other state, including casting.
    /// </summary>
    private void SwitchItem()
    {
        if (CheckIfUsingEquipment()) { return; }
        if (!CantBeInThisState(PlayerState.UsingItem)) { return; }

        MonoSingleton<DelusionEquipment>.Instance.SwitchItem();
    }

    /// <summary>
    /// Reads the quick slot index from character stats, then uses the item in that equipment slot.
    /// An empty or unequipped slot does nothing, although UseItemLogic has already re-enabled the
    /// item camera by then.
    /// </summary>
    private void QuickUseItem()
    {
        if (!UseItemLogic()) { return; }

        eqpUseablesSlot = (int)MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;
        ItemInstance newItemInstance = MonoSingleton<DelusionEquipment>.Instance.eqpUseables[eqpUseablesSlot];

        if (newItemInstance == null || newItemInstance.isEquipped == false)
        {
            return;
        }
        UseItem(newItemInstance, true);
    }

    /// <summary>
    /// Entry point for using an item from the inventory. It returns false when the player is not
    /// idle or when the press only put equipment away. A true return means UseItem was called, not
    /// that the item was consumed, since UseItem can still refuse a depleted stack.
    /// </summary>
    public bool UseItemFromInv(ItemInstance itemInst)
    {
        if (!UseItemLogic()) { return false; }

        UseItem(itemInst, false);
        return true;
    }

    /// <summary>
    /// Shared gate for both use paths. The item camera is re-enabled here because ScopeEffects
    /// turns it off while zoomed.
    /// </summary>
    private bool UseItemLogic()
    {
        if (CheckIfUsingEquipment()) { return false; }
        if (!CheckIfPlayerIdle()) { return false; }

        playerAnims.EnableItemCamera(true);
        return true;
    }

    /// <summary>
    /// Dispatches on the item ID string. Compass, scope and map run at once as equipment.
    /// Consumables start a coroutine that removes one unit, waits for the drink animation and then
    /// applies the effect. An unknown ID only logs an error.
    /// </summary>
    private void UseItem(ItemInstance itemToUse, bool isQuickSlot)
    {
        if (itemToUse == null) { return; }

        if (!CheckIfPlayerIdle()) { return; }

        // A stackable item with zero left shows a depleted note instead of being used;
        // non-stackable items skip the amount check.
        if (itemToUse.item.isStackable == true && itemToUse.amount < 1) {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote(itemToUse.item.itemID, "NOTE_ITEM_DEPLETED");
            return;
        }

        // Cancels pending timers, such as an EquipmentEnd still waiting, so they cannot set Idle
        // in the middle of this use.
        StopAllCoroutines();

        switch (itemToUse.item.itemID)
        {
            case "scope":
                UseScope();
                break;
            case "compass":
                UseCompass();
                break;
            case "map":
                UseMap();
                break;

            case "potionHealth":
                StartCoroutine(UseHealthPotion(isQuickSlot, itemToUse));
                break;

            case "potionMana":
                StartCoroutine(UseManaPotion(isQuickSlot, itemToUse));
                break;

            case "potionStamina":
                StartCoroutine(UseStaminaPotion(isQuickSlot, itemToUse));
                break;

            case "potionTruth":
                StartCoroutine(UseTruthPotion(isQuickSlot, itemToUse));
                break;

            case "potionPoison":
                StartCoroutine(UsePoisonPotion(isQuickSlot, itemToUse));
                break;

            case "potionLuck":
                StartCoroutine(UseLuckPotion(isQuickSlot, itemToUse));
                break;

            case "potionElixir":
                StartCoroutine(UseElixir(isQuickSlot, itemToUse));
                break;

            case "potionCast":
                StartCoroutine(UseSpellcastPotion(isQuickSlot, itemToUse));
                break;

            case "potionRegen":
                StartCoroutine(UseRegenPotion(isQuickSlot, itemToUse));
                break;

            case "potionDef":
                StartCoroutine(UseShieldingPotion(isQuickSlot, itemToUse));
                break;

            case "wine":
                StartCoroutine(UseWineBottle(isQuickSlot, itemToUse));
                break;

            case "beer":
                StartCoroutine(UseBeer(isQuickSlot, itemToUse));
                break;

            default: Debug.LogError("Trying to use " + itemToUse.item.itemID + " but item.itemID does not correspond to a useable item action.");
                break;
        }


    }

    /// <summary>
    /// Ends any item use: hides the item models, clears the equipment bookkeeping and returns to
    /// Idle. EquipmentEnd calls it after its 1 second delay; the potion coroutines do not call it
    /// themselves.
    /// </summary>
    public void ItemAnimationComplete()
    {
        playerAnims.DisableAllItems();
        playerState = PlayerState.Idle;
        currentEquipmentObj = null;
        equipmentItemUsed = EquipmentItemUsed.none;
    }

    /// <summary>
    /// Marks the equipment as fully out (UsingEquipment), so the next item, attack or switch press
    /// puts it away through CheckIfUsingEquipment. Only the scope has an effect on arrival: 4x zoom
    /// and the scope overlay.
    /// </summary>
    internal void EquipmentOut()
    {
        playerState = PlayerState.UsingEquipment;
        switch (equipmentItemUsed)
        {
            case EquipmentItemUsed.scope: ScopeEffects(true, 4f); break;
        }
    }

    /// <summary>
    /// Reverses the scope effects first. When a model is out, it then plays the away animation and
    /// holds UsingItem until EquipmentEnd resets to Idle 1 second later. With no model recorded it
    /// returns after the scope reset and leaves playerState unchanged.
    /// </summary>
    private void EquipmentAway()
    {
        switch (equipmentItemUsed)
        {
            case EquipmentItemUsed.scope: ScopeEffects(false, 1f); break;
        }

        if (currentEquipmentObj == null) { return; }

        playerState = PlayerState.UsingItem;
        playerAnims.TriggerUseAnimation(currentEquipmentObj, "away");
        StartCoroutine(EquipmentEnd());
    }

    IEnumerator EquipmentEnd()
    { 
        yield return new WaitForSeconds(1f);
        ItemAnimationComplete();
    }

    /// <summary>
    /// Compass, scope and map all start the same way: record the equipment kind and model, play the
    /// use animation and the inventory sound, and set UsingItem. The state stays UsingItem until
    /// EquipmentOut or ItemAnimationComplete changes it.
    /// </summary>
    private void UseCompass()
    {
        equipmentItemUsed = EquipmentItemUsed.compass;
        playerState = PlayerState.UsingItem;
        playerAnims.TriggerUseAnimation(playerAnims.compass, null);
        currentEquipmentObj = playerAnims.compass;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
    }

    private void UseScope()
    {
        equipmentItemUsed = EquipmentItemUsed.scope;
        playerState = PlayerState.UsingItem;
        playerAnims.TriggerUseAnimation(playerAnims.scope, null);
        currentEquipmentObj = playerAnims.scope;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
    }

    /// <summary>
    /// The map is taken out only when AddMapMarker returns true; otherwise nothing happens and
    /// playerState stays as it was.
    /// </summary>
    private void UseMap()
    {
        if (MonoSingleton<DelusionBooks>.Instance.AddMapMarker())
        {
            equipmentItemUsed = EquipmentItemUsed.map;
            playerState = PlayerState.UsingItem;
            playerAnims.TriggerUseAnimation(playerAnims.map, null);
            currentEquipmentObj = playerAnims.map;
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
        }
    }

    /// <summary>
    /// multiplier is used only when turning the scope on; turning it off always zooms back to 1.
    /// The item camera is disabled while zoomed and re-enabled on exit.
    /// </summary>
    private void ScopeEffects(bool isActive, float multiplier)
    {
        MonoSingleton<DelusionGUI>.Instance.ToggleScopeScreen(isActive);

        if (isActive)
        {
            //Zoom in
            MonoSingleton<DelusionManager>.Instance.PlayerCameraZoom(multiplier, false);
            playerAnims.EnableItemCamera(false);
        }
        else
        {
            //Zoom out
            MonoSingleton<DelusionManager>.Instance.PlayerCameraZoom(1f, true);
            playerAnims.EnableItemCamera(true);
        }
    }

    /// <summary>
    /// Consumes one unit before the drink delay, so the item is already gone if the coroutine is
    /// later stopped. Quick-slot use depletes the slot recorded in eqpUseablesSlot; inventory use
    /// removes one item matching the ID and rarity.
    /// </summary>
    private void SharedPotionStart(bool isQuickSlot, ItemInstance itemInst)
    {
        playerState = PlayerState.UsingItem;

        if (isQuickSlot == true)
        {
            MonoSingleton<DelusionEquipment>.Instance.DepleteEquippedStackableItem(eqpUseablesSlot, 1);
        }
        else
        {
            MonoSingleton<DelusionInventory>.Instance.RemoveItemByID(itemInst.item.itemID, itemInst.rarity, itemInst.item.hasRarity, 1,false);
        }
    }

    /// <summary>
    /// Wine and beer use their own bottle models but share the 1.9 second drink delay and
    /// SeparateAlcoholEffects.
    /// </summary>
    IEnumerator UseWineBottle(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionBottle, null);
        yield return new WaitForSeconds(1.9f);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
        SeparateAlcoholEffects(itemInst);
    }

    IEnumerator UseBeer(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionBeer, null);
        yield return new WaitForSeconds(1.9f);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
        SeparateAlcoholEffects(itemInst);
    }

    /// <summary>
    /// The drunk value is a base multiplied by 2 when the Drunk buff is already present, then cast
    /// to int. Beer is always 1.5; wine scales with rarity, and rarities not listed keep 1.
    /// Examples: Fine wine while drunk gives 2 × 2 = 4; beer while sober gives 1.5, truncated to 1;
    /// Common wine while drunk gives 1.5 × 2 = 3. The second argument is 45 for every drink.
    /// </summary>
    private void SeparateAlcoholEffects(ItemInstance itemInst)
    {
        float gogglesScale = 1f;
        float drunkScale = 1f;

        if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Drunk")) { gogglesScale = 2f; }   
        
        if (itemInst.item.itemID == "beer") { drunkScale = 1.5f; }
        else
        {
            switch (itemInst.rarity)
            {
                case ItemRarity.Poor: drunkScale = 1f; break;
                case ItemRarity.Common: drunkScale = 1.5f; break;
                case ItemRarity.Fine: drunkScale = 2f; break;
                case ItemRarity.Shroomweave: drunkScale = 2.5f; break;
                case ItemRarity.Clockwork: drunkScale = 2.5f; break;
                case ItemRarity.Void: drunkScale = 2.5f; break;
            }
        }

        float value = drunkScale * gogglesScale;

        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyDrunk((int)value, 45f);
    }

    /// <summary>
    /// Waits 1.9 seconds for the drink animation before healing: 75 with the ringPotion item buff,
    /// 50 without. The potions below repeat this pattern, with ringPotion raising each effect.
    /// </summary>
    IEnumerator UseHealthPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionStats>.Instance.ChangeHealth(75);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.ChangeHealth(50);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    /// <summary>
    /// Restores health and mana by their full max values. With ringPotion it also sets the stamina
    /// threshold to 100% and adds max stamina.
    /// </summary>
    IEnumerator UseElixir(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionStats>.Instance.SetStamThresholdByPercentage(1f);
            MonoSingleton<DelusionStats>.Instance.ChangeStamina(MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue());
        }

        MonoSingleton<DelusionStats>.Instance.ChangeHealth(MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.GetValue());
        MonoSingleton<DelusionStats>.Instance.ChangeMana(MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.GetValue());

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    /// <summary>
    /// With ringPotion the stamina threshold goes to 100% and stamina is raised by its max. Without
    /// it, the threshold is changed by 50 and stamina by 75.
    /// </summary>
    IEnumerator UseStaminaPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionStats>.Instance.SetStamThresholdByPercentage(1f);
            int maxStam = MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue();
            MonoSingleton<DelusionStats>.Instance.ChangeStamina(maxStam);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold(50);
            MonoSingleton<DelusionStats>.Instance.ChangeStamina(75);
        }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    IEnumerator UseManaPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionStats>.Instance.ChangeMana(75);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.ChangeMana(50);
        }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    /// <summary>
    /// With ringPotion the argument rises from 40 to 60, the same 1.5x step as the health, mana,
    /// poison and luck potions.
    /// </summary>
    IEnumerator UseTruthPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyTruth(60f, false);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyTruth(40f, false);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    /// <summary>
    /// With ringPotion both arguments rise by 1.5x, from 10 and 40 to 15 and 60.
    /// </summary>
    IEnumerator UsePoisonPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyPoisonedWeapons(15, 60f);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyPoisonedWeapons(10, 40f);
        }
    }

    IEnumerator UseLuckPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyLuck(60f, false);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyLuck(40f, false);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    /// <summary>
    /// ringPotion doubles both arguments, from 30 and 20 to 60 and 40, as it does for the shielding
    /// and spellcast potions.
    /// </summary>
    IEnumerator UseRegenPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenBuff(60, 40f, false);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenBuff(30, 20f, false);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    IEnumerator UseShieldingPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyDefenceBuff(40, 40f, false);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyDefenceBuff(20, 20f, false);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    IEnumerator UseSpellcastPotion(bool isQuickSlot, ItemInstance itemInst)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        playerAnims.TriggerUseAnimation(playerAnims.potionHealth, null);
        yield return new WaitForSeconds(1.9f);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyCastBuff(40, 40f, false);
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyCastBuff(20, 20f, false);
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
    }

    IEnumerator ItemEffectDuration(Callback callback, float duration)
    {
        yield return new WaitForSeconds(duration);
        if (callback != null) { callback(); }
    }

    /// <summary>
    /// Spell switching is refused only while casting or when the player is inactive.
    /// </summary>
    private void SwitchSpell()
    {
        if (!CantBeInThisState(PlayerState.CastingSpell)) { return; }

        MonoSingleton<DelusionEquipment>.Instance.SwitchSpell();
    }

    /// <summary>
    /// Forwards the release of the spell button; playerState is not reset here.
    /// </summary>
    private void CancelSpell()
    {
        MonoSingleton<DelusionPlayerSpell>.Instance.CancelCharging();
    }

    /// <summary>
    /// Starts charging the quick-slot spell only when the player is Idle, the spell system is in
    /// None, and mana is enough. Current mana must be at least ReturnStatValue: 30 mana allows a
    /// 25-cost spell, while 20 shows a mana note instead. It is called on press and on every frame
    /// while the button is held.
    /// </summary>
    private void CastSpell()
    {
        if (!CheckIfPlayerIdle()) { return; }

        eqpSpellsSlot = (int)MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot;
        ItemInstance newItemInstance = MonoSingleton<DelusionEquipment>.Instance.eqpSpells[eqpSpellsSlot];

        if (newItemInstance == null) { return; }

        if (newItemInstance.isEquipped == false) {
            return;
        }

        if (MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.None) { 
            if (MonoSingleton<DelusionStats>.Instance.characterStats.currentMana >= newItemInstance.ReturnStatValue())
            {

                if (!CheckTeleport(newItemInstance)) { return; }

                // Clears pending timers before taking the CastingSpell lock, so none of them can
                // set Idle during the cast.
                StopAllCoroutines();

                playerState = PlayerState.CastingSpell;

                MonoSingleton<DelusionPlayerSpell>.Instance.StartCharging(newItemInstance);
            }
            else 
            { 
                Debug.Log("Needed mana: " + newItemInstance.ReturnStatValue() + " and had mana: " + MonoSingleton<DelusionStats>.Instance.characterStats.currentMana);
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote (newItemInstance.item.spriteIDs[0], "NOTE_MANA_NEEDED");
            }
        }
    }

    /// <summary>
    /// Only the spellTeleport ID is restricted. It is blocked, with a note, while the spell system
    /// reports canTeleport as false; every other spell passes.
    /// </summary>
    private bool CheckTeleport(ItemInstance spellToUse)
    {
        if (spellToUse.item.itemID == "spellTeleport" && MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport == false)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote(spellToUse.item.spriteIDs[0], "NOTE_CANT_TELEPORT");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns whether lore charging started. The familiar item buff sets the cost to 0, so the
    /// mana check then passes with any non-negative mana. Both failure paths show a note: one for
    /// not being idle, one for too little mana.
    /// </summary>
    public bool StartLore(int manaCost, LoreTrigger newTriggerScript)
    {
        if (!CheckIfPlayerIdle())
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NOT_IDLE");
            return false;
        }

        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("familiar"))
        {
            manaCost = 0;
        }

        if (MonoSingleton<DelusionStats>.Instance.characterStats.currentMana >= manaCost)
        {
            StopAllCoroutines();

            playerState = PlayerState.CastingSpell;

            MonoSingleton<DelusionPlayerSpell>.Instance.StartChargingLore(manaCost, newTriggerScript);
            return true;
        }

        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_MANA_NEEDED");
        return false;

    }

    /// <summary>
    /// With one weapon, the press matters only when holstered, where it calls SwitchWeapon. With
    /// two or more, holstered calls SwitchWeapon and an idle drawn weapon uses
    /// UnholsteredWeaponSwitch. In any other weapon state nothing switches, but RefreshAmmo still
    /// runs.
    /// </summary>
    private void SwitchWeaponPressed()
    {
        if (!CheckIfPlayerIdle()) { return; }

        Debug.Log("SwitchWeaponPressed");
        if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() == 0) { return; }

        if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() == 1)
        {
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Holstered) { MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon(); }
            return;
        }
        else
        {
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Holstered) { MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon(); }
            else if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle)
            {
                MonoSingleton<DelusionPlayerWeapons>.Instance.UnholsteredWeaponSwitch();
            }
            MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
        }
    }

    /// <summary>
    /// Toggles between holstered and drawn; weapon states other than Holstered and Idle ignore the
    /// press.
    /// </summary>
    private void HolsterWeaponPressed()
    {
        if (!CheckIfPlayerIdle()) { return; }

        if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() < 1) { return; }

            if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Holstered)
            {
                MonoSingleton<DelusionPlayerWeapons>.Instance.UnholsterWeapon();
            }
            else if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle)
            {
                MonoSingleton<DelusionPlayerWeapons>.Instance.HolsterWeapon();
            }
    }

    /// <summary>
    /// Shared gate for attack, power attack and block. Unlike most handlers it needs only an active
    /// player, not Idle. A press while equipment is out only puts the equipment away.
    /// </summary>
    private bool BasicAttackFuncs()
    {
        if (!CheckIfPlayerActive()) { return false; }

        if (CheckIfUsingEquipment()) { return false; }

        playerAnims.EnableItemCamera(true);

        return true;
    }

    private void AttackPerformed()
    {
        if (!BasicAttackFuncs()) { return; }

        // WeaponAction is accepted as well as Idle, so attacks can be issued while a weapon action
        // is under way.
        if (playerState == PlayerState.Idle || playerState == PlayerState.WeaponAction)
        {
            MonoSingleton<DelusionPlayerWeapons>.Instance.AttackRoot();
        }
    }

    private void AttackPress()
    {
    }

    private void AttackCancelled()
    {
    }

    private void PowerAttackPressed()
    {
        if (!BasicAttackFuncs()) { return; }

        if (playerState == PlayerState.Idle || playerState == PlayerState.WeaponAction)
        {
            MonoSingleton<DelusionPlayerWeapons>.Instance.PowerAttackRoot();
        }
    }

    /// <summary>
    /// Block skips the playerState check, so it reaches the weapon system in any state once the
    /// player is active.
    /// </summary>
    private void BlockPressed()
    {
        if (!BasicAttackFuncs()) { return; }

        MonoSingleton<DelusionPlayerWeapons>.Instance.BlockRoot();

    }

    /// <summary>
    /// The red flash follows ScreenShake's return value, so it shows only when the shake was
    /// performed.
    /// </summary>
    public void PlayerDamagedAnims()
    {
        bool effectPerformed = playerAnims.ScreenShake(0.5f);

        if (effectPerformed) { MonoSingleton<DelusionGUI>.Instance.FlashRedScreen(); }
        
    }

    /// <summary>
    /// Returns quietly before a player is loaded. The earthquake sound likewise plays only when
    /// ScreenShake reports that it ran.
    /// </summary>
    public void EarthquakeScreenShake()
    {
        if (playerAnims == null) { return; }
        bool effectPerformed = playerAnims.ScreenShake(4f); 

        if (effectPerformed)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.earthQuake);
        }

    }

    /// <summary>
    /// The order matters. Disabling the game state first makes CheckIfPlayerActive block input.
    /// Then the state is set to Dying, OnPlayerDeath listeners are notified, and the fade starts;
    /// its completion triggers PlayerDeathRespawn.
    /// </summary>
    public void StartPlayerDeath()
    {
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);
        playerState = PlayerState.Dying;
        if (OnPlayerDeath != null) { OnPlayerDeath(); }
        DeathRespawnTimer();
    }

    private void DeathRespawnTimer()
    {

        MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(deathTime);
        playerIsDying = true;
    }

    /// <summary>
    /// Moves the player to the chosen spawn and resets health, then sets RUNNING. Without a player
    /// or spawn manager, the move, the health reset and the return to Idle are skipped, but the
    /// game is still set RUNNING.
    /// </summary>
    public void PlayerDeathRespawn()
    {

        if (player != null && spawnPointManager != null)
        {
            MonoSingleton<DelusionManager>.Instance.RepositionPlayer(ChangeSpawnBasedOnWorldState());
            MonoSingleton<DelusionStats>.Instance.ResetHealthOnDeath();
            playerState = PlayerState.Idle;
        }

        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);

    }

    /// <summary>
    /// True when the TutorialChallengesComplete lookup returns true or the world state is past
    /// Coll, and the SpokenToChainedGod fact reads false.
    /// </summary>
    private bool ShouldSpawnAtChainedGod()
    {
        bool isTutCompleted = false;
        bool hasSpokenToChainedGod = false;

        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("SpokenToChainedGod", out hasSpokenToChainedGod);

        if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact("TutorialChallengesComplete", out isTutCompleted) || MonoSingleton<DelusionStats>.Instance.GetWorldState() > CharWorldState.Coll)
        {
            if (hasSpokenToChainedGod == false)
            {
                Debug.Log("DEATH SPAWN: Spoken to chained god...");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Priority order: the demo spawn, then the chained god spawn, then a choice by world state.
    /// InqCell and Tutorial both use the tutorial spawn; every other state uses the nearest death
    /// respawn.
    /// </summary>
    private Transform ChangeSpawnBasedOnWorldState()
    {

        if (MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Demo spawn mode active.");
            return spawnPointManager.GetDemoDeathSpawn();
        }

        if (ShouldSpawnAtChainedGod())
        {
            Debug.Log("DEATH SPAWN: Getting chained god spawn.");
            return spawnPointManager.GetChainedGodDeathSpawn();
        }

        switch (MonoSingleton<DelusionStats>.Instance.GetWorldState())
        {
            case CharWorldState.InqCell: return spawnPointManager.GetTutorialDeathSpawn();
            case CharWorldState.Tutorial: return spawnPointManager.GetTutorialDeathSpawn();
            default: MonoSingleton<DelusionNote>.Instance.ConsoleLine("Default spawn mode active."); return CalculateNearestDeathRespawn();
        }
    }

    /// <summary>
    /// Builds a dictionary keyed by the distance from the player to each respawn point, then
    /// returns the point stored under the smallest key. For points 12.5 and 40 units away, the 12.5
    /// one is returned.
    /// </summary>
    private Transform CalculateNearestDeathRespawn()
    {
        Debug.Log("DEATH SPAWN: Getting nearest spawn.");

        Transform playerTransform = player.transform;

        List<Transform> respawnLocations = spawnPointManager.GetDeathRespawnPos();
        Dictionary<float, Transform> calcDistanceGameObjects = new Dictionary<float, Transform>();

        foreach (Transform respawnLocation in respawnLocations)
        {
            var distance = Vector3.Distance(playerTransform.position, respawnLocation.position);
            calcDistanceGameObjects.Add(distance, respawnLocation);
        }

        Transform nearestRespawn;
        if (calcDistanceGameObjects.TryGetValue(calcDistanceGameObjects.Keys.Min(), out nearestRespawn))
        {
            return nearestRespawn;
        }
        else return spawnPointManager.GetDefaultDeathSpawn();
    }

    /// <summary>
    /// Fetches the player if none is cached, then moves the player to the crystal spawn and flashes
    /// the screen white. Without a player or a spawn manager, nothing moves.
    /// </summary>
    public void PlayerMagicRespawn()
    {
        if (player == null) { player = MonoSingleton<DelusionManager>.Instance.GetPlayer(); }
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [2]");
        if (player != null && spawnPointManager != null)
        {

            RepositionPlayerToCrystal();
            MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
        }
    }

    /// <summary>
    /// Shared by transit and academy portals. A null target, which AcademyPortalTeleport can pass
    /// through, does nothing.
    /// </summary>
    public void PlayerTransitTeleport(Transform position)
    {
        if (player == null) { player = MonoSingleton<DelusionManager>.Instance.GetPlayer(); }

        if (player != null && position != null)
        {

            RepositionPlayerTeleport(position);
            MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
        }
    }

    public void AcademyPortalTeleport(AcademyPortalType portal)
    {
        Transform spawnPos = spawnPointManager.GetAcademySpawnPos(portal);
        PlayerTransitTeleport(spawnPos);
    }

    /// <summary>
    /// Repositioning ends any action: the state goes straight to Idle, here and in
    /// RepositionPlayerTeleport.
    /// </summary>
    private void RepositionPlayerToCrystal()
    {
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [3]");
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(spawnPointManager.GetCrystalSpawnPos());
        playerState = PlayerState.Idle;
    }

    private void RepositionPlayerTeleport(Transform pos)
    {
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(pos);
        playerState = PlayerState.Idle;
    }

    /// <summary>
    /// Never true in the InqCell world state; otherwise true only when the spawn manager can find a
    /// crystal spawn.
    /// </summary>
    public bool CanPlayerSpawnAtCrystal()
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState == CharWorldState.InqCell)
        {
            return false;
        }
        else if (spawnPointManager.CanFindCrystalSpawn()) { return true; }
        return false;
    }

    /// <summary>
    /// Priority order: the demo start, the crystal spawn, gameStartSpawn for InqCell, and otherwise
    /// the tutorial respawn. CanPlayerSpawnAtCrystal is false in InqCell, so outside demo mode that
    /// state always reaches gameStartSpawn.
    /// </summary>
    public Transform GetPlayerStartingPos()
    {

        if (MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            return spawnPointManager.demoStartSpawn;
        }

        if (CanPlayerSpawnAtCrystal())
        {
            return spawnPointManager.GetCrystalSpawnPos();
        }
        else if (MonoSingleton<DelusionStats>.Instance.GetWorldState() == CharWorldState.InqCell)
        {
            return spawnPointManager.gameStartSpawn;
        }

        return spawnPointManager.tutorialRespawn.spawnPointTransform;
    }

    /// <summary>
    /// Runs on every completed screen fade. The playerIsDying flag is cleared before respawning, so
    /// only the death fade respawns the player.
    /// </summary>
    private void FadeCompleteEvent()
    {
        if (playerIsDying == true)
        {
            playerIsDying = false;
            PlayerDeathRespawn();
        }
    }
}
