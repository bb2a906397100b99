/*
 * Completes a lore challenge once every linked LoreTrigger's loreStats is unsealed. CheckTriggers
 * counts unsealed triggers; when all are unsealed it records that, then either completes at once
 * or, if needsInteraction is set, waits for the player to use this object. Completion fires
 * animator triggers, shows and hides objects, plays audio, calls Activation(true) on each trigger,
 * and optionally sets a fact and unlocks a door. Only LoreCompletion is saved, and restoring a
 * completed record replays the completion effects.
 */
using UnityEngine;

public class LoreMaster : UsableBase, ISaveable
{
    [Header("This Master's Child Triggers")]
    public LoreTrigger[] requiredTriggers;
    public bool needsInteraction;
    public LoreCompletion loreCompletion;
    public GameObject[] objectsToHide;
    public GameObject[] objectsToActivate;
    public Animator[] objectAnims;
    public AudioSource loreObjAudio;
    [Header("Sets Fact True:")]
    public string factToSet;
    [Header("Unlocks Door:")]
    public DoorsDelusion doorToUnlock;

    public override void OnStart()
    {
        base.OnStart();
    }
    public override void PlayerUse()
    {
        base.PlayerUse();
        // Uses after completion, or on a master that needs no interaction, do nothing; before all
        // triggers are done, a note points the player elsewhere.
        if (needsInteraction && !loreCompletion.loreChallengeComplete)
        {
            if (loreCompletion.allTriggersComplete)
            {
                ActivateObject();
            }
            else
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_ACTIVATED_ELSEWHERE");
            }
        }
    }

    public void CheckTriggers() //This is run every time a activeTigger is, well, activated, and has no lore link 
    {
        Debug.Log("CHECK TRIGGERS");

        // Example: three triggers with two unsealed gives 2 >= 3, false. An empty array gives 0 >=
        // 0, which completes on the first check.
        int triggerAmt = requiredTriggers.Length;
        int completedTrigs = 0;
        //Iterate through the required triggers, checking each one
        foreach (LoreTrigger trig in requiredTriggers)
        {
            if (trig.loreStats.isSealed == false)
            {
                completedTrigs++;
            }
        }
        Debug.Log("completedTrigs: " + completedTrigs + " triggerAmt: " + triggerAmt);
        //if all are true, unlock loreMaster
        if (completedTrigs >= triggerAmt)
        {
            loreCompletion.ToggleTriggersComplete(true);
            if (!needsInteraction)
            {
                // Prevents completing a second time when CheckTriggers runs again after
                // completion.
                if (!loreCompletion.loreChallengeComplete)
                {
                    ActivateObject();
                }
            }
        }
    }

    public void LoreChallengeComplete()
    {
        //Check what animators are needed
        if (objectAnims != null)
        {
            foreach (Animator anim in objectAnims)
            {
                anim.SetTrigger("activate");
            }
        }


        //Check what objects need activation
        if (objectsToActivate != null)
        {
            foreach (GameObject objs in objectsToActivate)
            {
                objs.SetActive(true);
            }
        }
        //Check what objects to deactivate
        if (objectsToHide != null)
        {
            foreach (GameObject objs in objectsToHide)
            {
                objs.SetActive(false);
            }
        }

        if (loreObjAudio != null)
        {
            loreObjAudio.Play();
        }

        //Deactivate all triggers that are attached to this master
        loreCompletion.ToggleChallengeComplete(true);
        foreach (LoreTrigger trig in requiredTriggers)
        {
            trig.Activation(true);
        }

        //Need a bool to be set
        if (!string.IsNullOrEmpty(factToSet))
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToSet, true);
        }

        //Open that door
        if(doorToUnlock != null)
        {
            // This also runs on restore, so the door gets unlocked and opened and the unlock sound
            // plays again at load.
            doorToUnlock.UnlockDoor();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        LoreChallengeComplete(); //Unlock the door, etc
        // The completion note appears only on live completion; RestoreState calls
        // LoreChallengeComplete directly and shows no note.
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_LORE_COMPLETE", true);
    }
    object ISaveable.CaptureState()
    {
        // Returns null while neither completion flag has ever been set, so an untouched master
        // writes nothing.
        if (!loreCompletion.CheckDefaultChanged()) //Only save once something has changed
        {
            if (MonoSingleton<DelusionManager>.Instance.debugMode)
            {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }
            return null;
        }
        return loreCompletion;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is LoreCompletion)
        {
            loreCompletion = (LoreCompletion)state;
        }

        // Only a completed challenge is replayed; a restore with just allTriggersComplete set
        // changes nothing in the scene.
        if (loreCompletion.loreChallengeComplete)
        {
            LoreChallengeComplete();
        }
    }
}
