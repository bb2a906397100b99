/*
 * Starts an NPC conversation when a Player-tagged collider enters this trigger, subject to
 * optional gates. One gate requires a fact to be true. Another allows one use per save by
 * recording a fact. A third, softTrigger, allows one use per load, because hasBeenTriggered is
 * never saved.
 */
using UnityEngine;

public class ProximityDialogueTrigger : MonoBehaviour
{
    public NPCBase conversationToTrigger;
    [Header("Will only trigger once, but will reset on load. Other variables override this.")]
    public bool softTrigger;
    bool hasBeenTriggered;

    [Header("Will only trigger if this fact is true (and not null)")]
    public bool onlyTriggersOnFact;
    public string factMustBeTrue;

    [Header("Will only once, and sets the following fact.")]
    public bool onlyTriggersOnce;
    public string factToCheck;

    /// <summary>
    /// Returns true only when the fact is false, and sets it to true in the same call, so a second
    /// call returns false.
    /// </summary>
    bool CheckFactIsFalse()
    {
        bool thisFact;
      MonoSingleton<DelusionSave>.Instance.Facts.GetFact( factToCheck, out thisFact);
       
        if (thisFact) return false;
       
        else{MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToCheck, true); return true;}
    }

    /// <summary>
    /// The gates are tested in order, and the first one that fails returns false. A missing fact
    /// reads as false here, so onlyTriggersOnFact blocks.
    /// </summary>
    bool CheckVariables()
    {
        Debug.Log("ActivateProximityDialogue - CheckVariables!");

        if(onlyTriggersOnFact)
        { 
            Debug.Log("factMustBeTrue != null");
            bool thisFact;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factMustBeTrue, out thisFact);
            if (!thisFact) return false;
        }

        if (onlyTriggersOnce && factToCheck != null)
        {
            Debug.Log("onlyTriggersOnce && factToCheck != null");
            bool thisFact;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact( factToCheck, out thisFact);
            Debug.Log("factMustBeFalse: " + thisFact);
            if (thisFact) return false;
        }

        if (softTrigger && hasBeenTriggered) return false;

        Debug.Log(" return true;");
        return true;
    }

    void SetFactTrue()
    {
       if (onlyTriggersOnce && factToCheck != null) MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToCheck, true);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && CheckVariables())
        {
            Debug.Log("ActivateProximityDialogueTrigger!");
            Activate();
        }
    }

    /// <summary>
    /// If the NPC's object is inactive in the hierarchy, nothing is recorded, so a later entry can
    /// try again.
    /// </summary>
    void Activate()
    {
        if(conversationToTrigger.gameObject.activeInHierarchy)
        {
            conversationToTrigger.PlayerUse();
            // The once-only fact and hasBeenTriggered are set only after the conversation has
            // actually been started.
            SetFactTrue();
            hasBeenTriggered = true;
        }
    }
}
