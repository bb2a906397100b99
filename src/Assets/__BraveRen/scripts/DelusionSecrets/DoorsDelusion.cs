/*
 * Drives a hinged door that the player uses and that may be locked behind a lockpick roll, barred
 * from one side, or gated by an inventory item; its lock state lives in a DoorsDelusionStats
 * component. PlayerUse dispatches on that state, and every successful path ends in OpenDoor, which
 * toggles the door open or closed. OpenDoor picks the swing direction from which side of
 * lookTarget the player stands on. Animator parameters start each motion, and the public
 * DoorClosed, DoorOpenFront and DoorOpenBack callbacks clear isAnimating; until one of them
 * arrives, further uses are ignored. Only the lock state is saved, and CalculateLock rebuilds the
 * lock visuals from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorsDelusion : UsableBase, ISaveable
{
    [Header("Door Variables")]
    bool isAnimating = false;
    bool isOpen = false;
    public DoorsDelusionStats doorStats;
    public Animator doorAnim;
    public GameObject silverLocks;
    public GameObject goldLocks;
    public GameObject bar;
    public GameObject itemLock;
    public AudioSource doorAudio;
    [Header("Looktarget determines the FORWARD pos")]
    public Transform lookTarget;

    public override void OnStart()
    {
        base.OnStart();
        CalculateLock();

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
            Debug.Log("Door is already animating.");
            return;
        }

        // The default branch covers Unlocked, Unbarred and bridgeUp, all of which simply toggle
        // the door.
        switch (doorStats.isLocked)
        {
            //Open the door, grab dice roll
            case DoorsDelusionStats.IsLocked.Locked:
                StartUnlock();
                break;
            //Try to lift the bar
            case DoorsDelusionStats.IsLocked.Barred:
                TryUnbarDoor();
                break;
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

    /// <summary>
    /// Public so other objects such as LoreMaster can open the door directly. ToggleLock marks the
    /// stats as changed, the lock visuals are refreshed, and then the door opens.
    /// </summary>
    public void UnlockDoor()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        doorStats.ToggleLock(DoorsDelusionStats.IsLocked.Unlocked);
        CalculateLock();
        OpenDoor();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.unlock);
    }
    
    /// <summary>
    /// Hides all four lock objects and then shows at most one. Brutal or hard difficulty shows the
    /// gold locks and every other difficulty shows silver. Barred and Unbarred both keep the bar
    /// visible and differ only in the animator state they jump to.
    /// </summary>
    public void CalculateLock()
    {
        silverLocks.SetActive(false);
        goldLocks.SetActive(false);
        bar.SetActive(false);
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
            case DoorsDelusionStats.IsLocked.Barred:
                bar.SetActive(true);
                doorAnim.Play("barrierClosed");
                break;
            case DoorsDelusionStats.IsLocked.Unbarred:
                bar.SetActive(true);
                doorAnim.Play("Closed");
                break;
            case DoorsDelusionStats.IsLocked.needItem:

                itemLock.SetActive(true);

                break;
        }
    }
    private void TryUseItem()
    {
        // With no item ID the door cannot be opened by use; only a direct UnlockDoor call opens
        // it.
        if (string.IsNullOrEmpty(doorStats.itemNeededID))
        {
            Debug.Log("There is no item assigned to this ItemDoor- it must be activated through script.");
            return;
        }

        //Get the item from inventory
        ItemInstance item;
        // usesRarity selects an exact-rarity lookup; otherwise any rarity of the item ID is
        // accepted.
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
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY");
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.locked);
            return;
        }
        else
        {
            Debug.Log("Door unlocked with item: " + item.ReturnItemName());
        }

        //If removes the item on use
        if (doorStats.destroyItemOnUse)
        {
            // Removes one of the item before unlocking, so the door opens whether or not the item
            // is consumed.
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(item, 1, true);
        }

        UnlockDoor();
    }
    private void StartUnlock()
    {
        // The roll, forced look and listener only happen when StartLockpickRoll returns true;
        // otherwise the use does nothing.
        if (MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(doorStats.skillDifficulty))
        {
            StopAllCoroutines();
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    private void OnRollComplete(bool isSuccess)
    {
        // Clears every listener on the shared roll event, so this door's handler cannot fire again
        // for a later roll started elsewhere.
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
    /// <summary>
    /// The bar can be lifted only from behind, meaning the player is not within 90 degrees of
    /// lookTarget's forward.
    /// </summary>
    private void TryUnbarDoor()
    {
        //Is the player behind?
        if (!IsPlayerInFront())
        {
            StartUnbarDoor();
        }
        //The player is in front, this aint for you
        else
        {
            CantUnbar();
        }
    }

    private void CantUnbar()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLock", "DOOR_BARRED");
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.locked);
    }

    private void StartUnbarDoor()
    {
        doorAnim.SetTrigger("unbar");
        isAnimating = true;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.unlock);
    }

    //Anim IE
    internal void DoorUnbarred()
    {
        doorStats.ToggleLock(DoorsDelusionStats.IsLocked.Unbarred);
        StartCoroutine(DelayedOpen());
    }

    IEnumerator DelayedOpen()
    {
        yield return new WaitForSeconds(0.1f);
        OpenDoor();
    }

    //Open door manager
    private void OpenDoor()
    {
        //Activate the save
        ActivateObject();

        //Play audio
        doorAudio.Stop();
        doorAudio.Play();

        //Toggle the open state of the door
        if (isOpen)
        {
            StartClose();
            return;
        }

        if (IsPlayerInFront())
        {
            StartOpenFront();
        }
        else
        {
            StartOpenBack();
        }
    }

    /// <summary>
    /// Measures the angle between lookTarget's forward and the direction to the player. A player
    /// straight ahead gives 0° and true; straight behind gives 180° and false; exactly 90° counts
    /// as behind.
    /// </summary>
    private bool IsPlayerInFront()
    {
        //Cache Ref
        Transform playerPos = MonoSingleton<DelusionManager>.Instance.GetPlayer(false).transform;
        //Get the direction from us to the other character
        var toOther = playerPos.position - lookTarget.transform.position;

        //We have forward, and toOther- so measure angle
        if (Vector3.Angle(toOther, lookTarget.transform.forward) < 90) return true;

        return false;
    }
    private void StartOpenFront()
    {
        // The "open" parameter is 1 to swing to the front, -1 to swing to the back and 0 to close.
        doorAnim.SetInteger("open", 1);
        isAnimating = true;
    }
    private void StartOpenBack()
    {
        doorAnim.SetInteger("open", -1);
        isAnimating = true;
    }
    private void StartClose()
    {
        doorAnim.SetInteger("open", 0);
        isAnimating = true;
    }

    public void DoorClosed()
    {
        // Resets "open" to 0 so the next open starts from a neutral value.
        doorAnim.SetInteger("open", 0);
        isAnimating = false;
        isOpen = false;
    }
    public void DoorOpenFront()
    {
        isAnimating = false;
        isOpen = true;
    }
    public void DoorOpenBack()
    {
        isAnimating = false;
        isOpen = true;
    }

    /// <summary>
    /// Always saves the lock enum, even if it is unchanged. Whether the door is open is not part of
    /// the saved state.
    /// </summary>
    object ISaveable.CaptureState()
    {
        return doorStats.isLocked;
    }

    void ISaveable.RestoreState(object state)
    {
        doorStats.isLocked = (DoorsDelusionStats.IsLocked)state;
        CalculateLock();
    }
}
