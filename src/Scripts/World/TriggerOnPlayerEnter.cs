/*
 * Reacts when a collider tagged "Player" enters or leaves this object's trigger collider. On entry
 * it starts an optional task, may change the character world state, and toggles two object lists.
 * It also drives animators, sends "PlayerEnter" to objToMessage and asks the music singleton to
 * play a clip. On exit, unless staysActivated is set, it reverses the object lists, clears
 * animator bools and sends "PlayerExit". Task, world state and music changes are never undone.
 */
using UnityEngine;

/// <summary>
/// Used to deactivate or activate objects or object functions when the player enters a trigger.
/// ASSIGNMENTS: one collider that is a trigger.
/// </summary>
public class TriggerOnPlayerEnter : MonoBehaviour
{
    public enum BoolOrTrigger { Bool, Trigger }

    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;

    public Animator[] animatorsToSetBool;
    /// <summary>
    /// When true, leaving the trigger does nothing, so the entry effects persist. Each later entry
    /// still runs Activate again.
    /// </summary>
    public bool staysActivated;

    public AudioClip musicToPlay;

    [Header("Task:")]
    public SimpleTaskTrigger taskTrig;

    [Header("Can Set World State on Activate:")]
    public bool setsNewWorldState; // if this is true, must inlcude the below
    public CharWorldState newCharWorldState; // will be set when activated

    //Animator
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;

    [Header("Will send messages to obj:")]
    public GameObject objToMessage;

    private void OnTriggerEnter(Collider other)
    {
        // The entry has no once-only guard, so each entry repeats the task activation, world-state
        // change and music request.
        if (other.tag == "Player")
        {
            Activate();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && !staysActivated)
        {
            Deactivate();
        }
    }

    private void Activate()
    {
        if(taskTrig != null)
        {
            taskTrig.ActivateTask();
        }

        if (setsNewWorldState)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeCharWorldState(newCharWorldState);
        }

        if (objectsToTurnOn != null)
        {
            foreach (GameObject objSetActive in objectsToTurnOn)
            {
                objSetActive.SetActive(true);
            }
        }

        if (objectsToTurnOff != null)
        {
            foreach (GameObject objSetInactive in objectsToTurnOff)
            {
                objSetInactive.SetActive(false);
            }
        }

        // Bool mode sets the named bool true; Trigger mode fires it. Only the bool is reverted on
        // exit.
        if (animatorsToSetBool != null)
        {
            if (boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetBool(animBoolOrTriggerString, true);
                }
            }
            else
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetTrigger(animBoolOrTriggerString);
                }
            }
        }

        if (objToMessage != null)
        {
            // With Unity's default SendMessage options, an error is reported if nothing on
            // objToMessage has a PlayerEnter method.
            objToMessage.SendMessage("PlayerEnter");
        }

        if (musicToPlay != null)
        {
            MonoSingleton<DelusionMusic>.Instance.PlayMusic(musicToPlay);
        }
    }

    private void Deactivate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject objSetActive in objectsToTurnOn)
            {
                objSetActive.SetActive(false);
            }
        }

        if (objectsToTurnOff != null)
        {
            foreach (GameObject objSetInactive in objectsToTurnOff)
            {
                objSetInactive.SetActive(true);
            }
        }

        // Trigger-mode animators are not touched on exit.
        if (animatorsToSetBool != null)
        {
            if (boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetBool(animBoolOrTriggerString, false);
                }
            }
        }

        if (objToMessage != null)
        {
            // Sent on every exit unless staysActivated is true, pairing with the "PlayerEnter"
            // message.
            objToMessage.SendMessage("PlayerExit");
        }
    }
}
