/*
 * Runs a world item that the player collects by walking into its trigger. Coins, glimmers and
 * lockpicks are applied at once, and any other item is stored in the inventory as a copy. The
 * RespawnTimer records whether the item is present. Collecting hides the model and disables the
 * collider, and with canRespawn it starts a countdown of maxDaysUntilRespawn days. Each DayPassed
 * event lowers the count, and a rest brings the item back once the count is at zero. The timer is
 * the state that gets saved and restored.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour, ISaveable {
    //it doesnt need to be destroyed it can be used again, dont dsetroy it

    public bool canRespawn;
    [Header("Respawn Timer")]
    public RespawnTimer respawn = new RespawnTimer();
    public int maxDaysUntilRespawn = 2;
    [Header("Variables")]
    public AudioClip itemPickupSound;
    public ItemInstance itemInstance;
    public BoxCollider boxCollider;
    public GameObject itemModel;
    private GameObject foundStats;

    private bool isAdding;

    // Start is called before the first frame update
    void Start() {
        if (GetComponent<BoxCollider>() != null) {
            boxCollider = GetComponent<BoxCollider>();
        }
        if (respawn == null) {
            respawn = new RespawnTimer();
        }
    }

    private void OnEnable() {
        // Re-applies the collected state on enable; with canRespawn, this also sets the countdown
        // back to maxDaysUntilRespawn.
        if (!respawn.IsActive()) {
            NullifyItem();
        }

        if (canRespawn) {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
        }
    }

    private void OnDisable() {
        // The singleton is checked first so that unsubscribing is skipped once it no longer
        // exists.
        if (MonoSingleton<DelusionDayNight>.Instance != null && canRespawn) {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= PlayerRest;
        }
    }

    private void StoreItem() {
        if (isAdding) {
            return;
        }

        isAdding = true;

        // A clone is stored so that the inventory copy and this pickup's own itemInstance are
        // separate objects.
        if (MonoSingleton<DelusionInventory>.Instance.StoreItem(itemInstance.CloneItem())) {

            NullifyItem();
        }

        isAdding = false;
    }

    private void PlayerRest() {
        CheckRespawn();
    }

    private void DayPassed() {
        // With maxDaysUntilRespawn set to 2, collecting sets the count to 2, two DayPassed events
        // bring it to 0, and the next rest respawns the item. The guard keeps the count from being
        // lowered below zero here.
        if (canRespawn && respawn.daysUntilRespawn > 0) {
            respawn.ReduceDaysUntilSpawn();
        }
    }

    public void CheckRespawn() {
        // Respawns only an item that is currently collected, is allowed to respawn and has no days
        // left.
        if (!respawn.IsActive() && canRespawn && respawn.daysUntilRespawn <= 0) {
            RespawnItem();
        }
    }

    private void RespawnItem() {
        respawn.ToggleActivate(true);

        if (boxCollider == null) {
            boxCollider = GetComponent<BoxCollider>();
        }
        boxCollider.enabled = true;

        if (itemModel != null) {
            itemModel.SetActive(true);
        }
        else {
            Debug.Log("ItemModel is null " + gameObject.name);
        }
    }

    private void NullifyItem() {
        respawn.ToggleActivate(false);
        if (canRespawn) {
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn);
        }

        if (boxCollider == null) {
            boxCollider = GetComponent<BoxCollider>();
        }
        boxCollider.enabled = false;

        if (itemModel != null) {
            itemModel.SetActive(false);
        }
        else {
            Debug.Log("ItemModel is null " + gameObject.name);
        }
    }

    public void InstantUse() {

        int amount = itemInstance.amount;
        // The amount is clamped to 1..999, so an amount of 0 still gives 1.
        amount = Mathf.Clamp(amount, 1, 999);
        switch (itemInstance.instantUse) {
            case ItemInstance.InstantUse.Coin:
                MonoSingleton<DelusionStats>.Instance.ChangeCoin(amount, true, false);
                break;
            case ItemInstance.InstantUse.Delusion:
                MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(amount);
                break;
            case ItemInstance.InstantUse.Pick:
                // When lockpicks are full, the method returns before NullifyItem, so the pickup
                // stays in the world.
                if (MonoSingleton<DelusionStats>.Instance.CheckIfPicksAreFull(true)) {
                    return;
                }
                MonoSingleton<DelusionStats>.Instance.IncreaseLockpicks(amount, true);
                break;
            // An unknown use type is logged, but the item is still removed from the world below.
            default:
                Debug.LogError("Instant Use Item " + itemInstance.ReturnItemName() + " ERROR - wrong use type");
                break;
        }





        NullifyItem();
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player") && respawn.IsActive()) {
            if (itemInstance.instantUse != ItemInstance.InstantUse.None) {
                InstantUse();
            }
            else {
                StoreItem();
            }
            // The sound plays on any pickup attempt, including when storing fails or lockpicks are
            // full.
            if (itemPickupSound != null) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(itemPickupSound);
            }
        }
    }


    object ISaveable.CaptureState() {
        if (!respawn.CheckDefaultChanged()) {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return respawn;
    }

    void ISaveable.RestoreState(object state) {
        if (state is RespawnTimer) {
            respawn = (RespawnTimer)state;
        }
        if (!respawn.IsActive()) {
            NullifyItem();
        }
    }
}
