/*
 * Runs a loot chest that the player opens once, getting one item picked at random from a list.
 * Using a locked chest starts a lockpick dice roll through a shared singleton, and the chest opens
 * only if the roll succeeds; an unlocked chest opens at once. Opening plays the animation and
 * sound, holds the game in SPEECH state looking at lookTarget for a real-time delay, and then
 * hands over the item. An active saveData means the chest is already opened, and on enable or
 * restore it then snaps open without animating.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LockStats))]
public class ItemChest : UsableBase, ISaveable {

    [Header("Will randomly select one item.")]
    public ItemInstance[] randomItemInstances;

    [Header("locked?")]
    public LockStats lockStats;

    [Header("Assign:")]
    public AudioSource chestOpenSound;
    public Animator chestAnim;
    public Transform lookTarget;
    private BoxCollider trigger;
    private GameObject player;
    public GameObject[] chestEffects;
    /// <summary>
    /// Seconds of real time that OpenChest waits before it gives control back and hands over the
    /// item.
    /// </summary>
    private float chestOpenTime = 2.2f;
    [HideInInspector]
    public SaveData saveData = new SaveData();
    private bool isOpening;
    private bool isAdding;


    public override void OnStart() {
        base.OnStart();
        trigger = GetComponent<BoxCollider>();
        lockStats = GetComponent<LockStats>();
        if (randomItemInstances.Length < 1) {
            Debug.LogError(gameObject.name + " has no items assigned!");
        }
    }

    private void OnEnable() {
        if (saveData.IsActive()) {
            NullifyChest(true);
        }
    }

    /// <summary>
    /// Puts the chest in its final opened state and records that in saveData. When instant is true,
    /// the instantOpen trigger skips the opening animation, which suits a chest loaded as open;
    /// after a live opening the animation has already played, so instant is false.
    /// </summary>
    private void NullifyChest(bool instant) {
        chestAnim.SetBool("isOpen", true);
        if (instant) {
            chestAnim.SetTrigger("instantOpen");
        }
        lockStats.isLocked = false;
        saveData.ToggleActivate(true);
        if (trigger != null) {
            trigger.enabled = false;
        }
        foreach (GameObject chestEffect in chestEffects) {
            chestEffect.SetActive(false);
        }
    }

    public override void PlayerUse() {
        base.PlayerUse();
        // An opened chest ignores any further use, and isOpening blocks a second use while the
        // timed opening coroutine is still running.
        if (saveData.IsActive()) {
            return;
        }
        if (isOpening) {
            return;
        }

        if (lockStats.isLocked) {
            StartUnlock();

        }
        else {
            StopAllCoroutines();
            StartCoroutine(OpenChest());
        }

    }

    public override void ActivateObject() {
        base.ActivateObject();
    }

    private void StartUnlock() {

        // StartLockpickRoll returns false when no roll began; nothing is then subscribed and the
        // chest stays locked.
        bool rollStarted = MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(lockStats.skillDifficulty);
        if (rollStarted) {
            StopAllCoroutines();
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }

    }

    private void OnRollComplete(bool isSuccess) {
        // Clears every listener on the shared event, not only this one, so this chest does not
        // react to a later roll started elsewhere.
        MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.RemoveAllListeners();
        StopAllCoroutines();

        if (isSuccess) {

            StartCoroutine(OpenChest());

        }
        else {
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }

    }

    private IEnumerator OpenChest() {
        Debug.Log("OpenChest!");
        isOpening = true;
        chestAnim.SetBool("isOpen", true);
        chestOpenSound.PlayDelayed(0f);
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
        MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
        // A realtime wait is not affected by Time.timeScale, so the delay stays the same whatever
        // happens to the time scale during SPEECH state.
        yield return new WaitForSecondsRealtime(chestOpenTime);

        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        isOpening = false;
        ActivateObject();
        CollectItem();
    }

    private void CollectItem() {
        Debug.Log("CollectItem!");
        if (isAdding) {
            return;
        }

        isAdding = true;

        // Random.Range with int arguments excludes the upper bound, so with three items the index
        // is 0, 1 or 2.
        int randomItem = Random.Range(0, randomItemInstances.Length);

        // Only a successful store marks the chest as opened. If the inventory rejects the item,
        // saveData stays inactive and a later use runs OpenChest again.
        if (MonoSingleton<DelusionInventory>.Instance.StoreItem(randomItemInstances[randomItem], ItemPopupMode.ForcePopup)) {
            NullifyChest(false);
        }

        isAdding = false;
    }

    object ISaveable.CaptureState() {
        // Returning null while saveData still holds its defaults leaves this chest out of the
        // save.
        if (!saveData.CheckDefaultChanged()) {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state) {
        if (state is SaveData) {
            saveData = (SaveData)state;
        }
        if (saveData.IsActive()) {
            NullifyChest(true);
        }
    }
}
