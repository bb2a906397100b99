/*
 * Makes a world object into a plant or creature that gives an item when picked and grows back
 * after in-game days. Using it while the RespawnTimer is active plays the pickup sound, resets the
 * day count if respawning is allowed and stores a clone of itemInstance. A successful store hides
 * the graphics and deactivates the timer. Each DayPassed event from the day-night singleton lowers
 * the count while the plant is picked, but only a rest event (or another CheckRespawn call)
 * regrows it, once the count is at or below zero. The timer is the only saved state, and restoring
 * it reapplies the picked look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlantPickup : UsableBase, ISaveable
{
    [Header("Respawn Timer")]
    public RespawnTimer respawn = new RespawnTimer();
    public float respawnTimeSeconds = 1200f; // 20 minutes
    /// <summary>
    /// Day count written into the timer at each pick when canRespawn is set.
    /// </summary>
    public int maxDaysUntilRespawn = 3;

    /// <summary>
    /// When false the day count is never set or lowered and CheckRespawn never regrows, so a picked
    /// plant stays picked.
    /// </summary>
    public bool canRespawn;

    [Header("Variables")]
    public AudioClip itemPickupSound;
    public ItemInstance itemInstance;
    public Animator plantAnim;
    public GameObject itemModel;
    public GameObject[] flowerGraphics;
    /// <summary>
    /// Re-entry guard for StoreItem, set only while the inventory call runs.
    /// </summary>
    public bool isAdding;

    [Header("Passive Creatures")]
    public bool isCreature;

    public override void OnStart()
    {
        base.OnStart();

        // Recreates the timer if serialization left it null, so later IsActive calls do not throw.
        if (respawn == null)
        {
            respawn = new RespawnTimer();
        }
    }

    private void OnEnable()
    {
        // Syncs the visuals to a picked plant on every enable, since the animator bool and flower
        // graphics are not part of the saved state.
        if (!respawn.IsActive())
        {
            NullifyItem();
        }

        // Subscribed on each enable and removed in OnDisable; without the removal a re-enabled
        // plant would receive each event twice.
        MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
        MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
    }

    private void OnDisable()
    {
        // Skips unsubscribing when the singleton no longer exists, so disabling after it is gone
        // does not throw.
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= PlayerRest;
        }
    }

    void Update()
    {
        
    }

    void PlayerRest()
    {
        CheckRespawn();
    }

    void DayPassed()
    {
        // Counts down only while picked and allowed to regrow; reaching zero does not regrow the
        // plant here, that waits for a rest.
        if (!respawn.IsActive() && canRespawn)
        {
            if (respawn.daysUntilRespawn > 0)
            {
                respawn.ReduceDaysUntilSpawn();
            }
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        // An active timer means the plant is grown and can be picked.
        if (respawn.IsActive())
        {
            ActivateObject();
        }
        else
        {
            PlantAlreadyPicked();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        PickPlant();
    }

    void PlantAlreadyPicked()
    {
        Debug.Log("item respawn time left: " + respawn.respawnTimer);
        // Only the note text differs between creatures and herbs; both use the alchemy icon.
        if (isCreature)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"),
                    MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CREATURE_EMPTY"),
                    false);
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"),
                    MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_HERB_PICKED"),
                    false);
        }
    }

    void PickPlant()
    {
        if (itemPickupSound != null)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(itemPickupSound);
        }

        if (isCreature)
        {
            plantAnim.SetTrigger("activate");
        }

        // Restarts the wait at every pick, e.g. with maxDaysUntilRespawn 3 the count goes back to
        // 3 whatever it held before.
        if (canRespawn)
        {
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn);
        }
              
        // Runs after the count reset, so if the inventory rejects the item the plant stays grown
        // but its count has already been reset.
        StoreItem();
    }

    void StoreItem()
    {
        // Ignores a second pick that arrives while a store is still in progress.
        if (!isAdding)
        {
            isAdding = true;

            bool result = MonoSingleton<DelusionInventory>.Instance.StoreItem(itemInstance.CloneItem(), ItemPopupMode.PopupIfNew, 0);
            // Only a true result hides the plant; on false it stays pickable.
            if (result)
            {
                NullifyItem();
            }
            isAdding = false;
        }
    }    

    public void CheckRespawn()
    {
        // All three must hold: picked, allowed to regrow and count at or below zero. With a count
        // of 1 left at rest time nothing happens until another day passes.
        if (!respawn.IsActive() && canRespawn && respawn.daysUntilRespawn <= 0)
        {
            RespawnItem();
        }
    }

    void RespawnItem()
    {
        Debug.Log("RESPAWN PLANT DELAY");
        // Reverses NullifyItem; unlike NullifyItem, this loop needs flowerGraphics to be assigned.
        respawn.ToggleActivate(true);
        plantAnim.SetBool("active", true);

        foreach (GameObject graphic in flowerGraphics)
        {
            graphic.SetActive(true);
        }
    }

    IEnumerator DelayedRespawn()
    {
        yield return 2;
    }

    void NullifyItem()
    {
        // Marks the plant picked and hides it; used after a successful store, on enable and on
        // restore.
        respawn.ToggleActivate(false);
        plantAnim.SetBool("active", false);

        if (flowerGraphics != null)
        {
            foreach (GameObject graphic in flowerGraphics)
            {
                graphic.SetActive(false);
            }
        }
        else
        {
            Debug.Log("ItemModel is null " + gameObject.name);
        }

    }

	#region SAVEABLE
	object ISaveable.CaptureState()
	{
        // Returning null for an unchanged timer keeps untouched plants out of the save data.
        if (respawn.CheckDefaultChanged())
        {
            return respawn;
        }
        else //if not changed, do not save
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

    }

    void ISaveable.RestoreState(object state)
	{
        // Any other state, including null, keeps the current timer.
        if (state is RespawnTimer)
        {
            respawn = (RespawnTimer)state;
        }

        // Reapplies the picked look; a restored active timer leaves the visuals as they are.
        if (!respawn.IsActive())
        {
            NullifyItem();
        }
        
    }
    #endregion
}
