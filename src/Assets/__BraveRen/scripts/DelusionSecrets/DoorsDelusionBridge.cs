/*
 * Drives a bridge-style door with the same lockpick-roll and item-lock flow as the hinged door,
 * but it has no bar and opens once without closing on later uses. Opening sets the "open" animator
 * bool. When DoorOpen is called, whether by animation or by OpenInstant, it disables a navmesh
 * obstacle so enemies can path across. The lock state in DoorsDelusionStats is the only saved
 * value, and restoring Unlocked opens the bridge instantly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorsDelusionBridge : UsableBase, ISaveable
{
    [Header("Door Variables")]
    bool isAnimating = false;
    bool isOpen = false;
    public DoorsDelusionStats doorStats;
    public Animator doorAnim;
    public GameObject silverLocks;
    public GameObject goldLocks;
    public GameObject itemLock;
    public AudioSource doorAudio;
    [Header("Looktarget determines the FORWARD pos")]
    public Transform lookTarget;
    [Header("Bridge Specific")]
    public GameObject EnemyNavMeshObj;
    public GameObject EnemyNavMeshObstacle;

    public override void OnStart()
    {
        base.OnStart();
        CalculateLock();
        // Starts with the navmesh object off and the obstacle on; this class never re-enables
        // EnemyNavMeshObj.
        EnemyNavMeshObj.SetActive(false);
        EnemyNavMeshObstacle.SetActive(true);

        if (doorStats == null)
        {
            Debug.LogError(gameObject.name + " is missing a DoorsDelusionStats script");
        }
    }
    public override void PlayerUse()
    {
        base.PlayerUse();
        if (isAnimating) 
        {
            return;
        }

        // Every state except Locked and needItem, including Barred, falls through to OpenDoor.
        switch (doorStats.isLocked)
        {
            //Turn on the bridge, grab dice roll
            case DoorsDelusionStats.IsLocked.Locked:
                StartUnlock();
                break;
            // An item must be used
            case DoorsDelusionStats.IsLocked.needItem:
                TryUseItem();
                break;
            default:
                OpenDoor();
                break;
        }
    }
    public override void ActivateObject()
    {
        base.ActivateObject();
    }

    public void UnlockDoor()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        // Assigns isLocked directly instead of calling ToggleLock, so the stats' changed flag is
        // not set; this class's CaptureState does not consult it.
        doorStats.isLocked = DoorsDelusionStats.IsLocked.Unlocked;
        CalculateLock();
        OpenDoor();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.unlock);
    }

    /// <summary>
    /// Same visual rules as the hinged door, minus the bar: gold for brutal or hard, silver
    /// otherwise, the item lock for needItem, and nothing when unlocked.
    /// </summary>
    private void CalculateLock()
    {
        silverLocks.SetActive(false);
        goldLocks.SetActive(false);
        itemLock.SetActive(false);

        switch (doorStats.isLocked)
        {

            case DoorsDelusionStats.IsLocked.Locked:

                if (doorStats.skillDifficulty == SkillDifficulty.brutal || doorStats.skillDifficulty == SkillDifficulty.hard)
                {
                    goldLocks.SetActive(true);
                }
                else
                {
                    silverLocks.SetActive(true);
                }
                break;

            case DoorsDelusionStats.IsLocked.needItem:

                itemLock.SetActive(true);

                break;
        }
    }

    private void TryUseItem()
    {
        if (string.IsNullOrEmpty(doorStats.itemNeededID))
        {
            Debug.Log("There is no item assigned to this ItemDoor- it must be activated through script.");
            return;
        }

        //Get the item from inventory
        ItemInstance item;
        if (doorStats.usesRarity)
        {
            item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(doorStats.itemNeededID, doorStats.itemNeededRarity);
        }
        else
        {
            item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(doorStats.itemNeededID);
        }
        //Debug if needed
        if (item == null)
        {
            // Unlike the hinged door, a missing item only logs; no note or locked sound is shown
            // to the player.
            Debug.Log("Door unlock item not found; it stays locked.");
            return;
        }
        else
        {
            Debug.Log("Door unlocked with item: " + item.ReturnItemName());
        }

        //If removes the item on use
        if (doorStats.destroyItemOnUse)
        {
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(item, 1, true);
        }

        UnlockDoor();
    }
    private void StartUnlock()
    {
        if (MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(doorStats.skillDifficulty))
        {
            StopAllCoroutines();
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    private void OnRollComplete(bool isSuccess)
    {
        MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.RemoveAllListeners();

        StopAllCoroutines();
        if (isSuccess)
        {
            UnlockDoor();
        }
        else
        {
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }

    //Anim IE
    IEnumerator DelayedOpen()
    {
        yield return new WaitForSeconds(0.1f);
        OpenDoor();
    }

    private void OpenDoor()
    {
        //Activate the save
        ActivateObject();

        //Play audio
        doorAudio.Stop();
        doorAudio.Play();

        //Open the door if it is not open yet
        if (!isOpen)
        {
            StartOpen();
        }
    }

    private void StartOpen()
    {
        // Forces Unlocked here, so any state that reaches OpenDoor is saved as Unlocked from then
        // on.
        doorStats.isLocked = DoorsDelusionStats.IsLocked.Unlocked;
        doorAnim.SetBool("open", true);
        isAnimating = true;
    }
    /// <summary>
    /// Jumps straight to the "open" state and calls DoorOpen directly, so isOpen and the navmesh
    /// obstacle match without waiting for an animation callback.
    /// </summary>
    private void OpenInstant()
    {
        doorAnim.SetBool("open", true);
        doorAnim.Play("open");
        DoorOpen();
    }
    /// <summary>
    /// Re-enables the obstacle so enemies cannot path over a raised bridge.
    /// </summary>
    public void DoorClosed()
    {
        isAnimating = false;
        isOpen = false;
        EnemyNavMeshObstacle.SetActive(true);
    }

    public void DoorOpen()
    {
        isAnimating = false;
        isOpen = true;
        EnemyNavMeshObstacle.SetActive(false);
    }

    object ISaveable.CaptureState()
    {
        return doorStats.isLocked;
    }

    void ISaveable.RestoreState(object state)
    {
        // The cast assumes the saved object is this enum, matching what CaptureState returns.
        doorStats.isLocked = (DoorsDelusionStats.IsLocked)state;
        CalculateLock();
        if (doorStats.isLocked == DoorsDelusionStats.IsLocked.Unlocked)
        {
            OpenInstant();
        }
    }
}
