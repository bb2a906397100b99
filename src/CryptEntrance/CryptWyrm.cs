/*
 * Lands or lifts a wyrm through the Animator bool canFly. The bool is cleared while the player is
 * inside this trigger and the saved quest fact is false, and set otherwise. Task updates re-run
 * the same test through RefreshStatus. WyrmLanded and WyrmFlying show and hide the dialogue object
 * and record the landed state.
 */
using UnityEngine;

public class CryptWyrm : MonoBehaviour
{
    public Animator cryptWyrmAnim;
    public GameObject wyrmDialogue;
    public string questCompleteString = "wyrmComplete";
    public bool playerIsNear;
    public bool wyrmHasLanded;
    void Start()
    {
       cryptWyrmAnim.SetBool("canFly", true);
       // The handler stays subscribed for the component's lifetime; OnDestroy removes it, first
       // checking that the singleton still exists.
       MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += RefreshStatus;
    }
    private void OnDestroy() {
        if (MonoSingleton<DelusionTasks>.Instance != null){
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= RefreshStatus;
        }
    }
    private void OnTriggerEnter(Collider other) {
 if (other.CompareTag("Player") && !QuestComplete()) Activate();
    }
    private void OnTriggerExit(Collider other) {
 if (other.CompareTag("Player")) Deactivate();
    }

    /// <summary>
    /// Each call has a side effect: once the fact is true, the dialogue object's tag is also reset
    /// to Untagged.
    /// </summary>
    bool QuestComplete()
    { bool thisFact; MonoSingleton<DelusionSave>.Instance.Facts.GetFact(questCompleteString, out thisFact);
    if(thisFact){ wyrmDialogue.gameObject.tag = "Untagged";}
    return thisFact;
    }

    /// <summary>
    /// Deactivate clears playerIsNear. So once a refresh sends the wyrm flying while the player is
    /// still inside, later refreshes keep it flying until the player leaves and re-enters.
    /// </summary>
    void RefreshStatus()
    {
        if(playerIsNear && !QuestComplete()) Activate();
        else Deactivate();
    }

 public void Activate() 
 {
    playerIsNear = true;
    cryptWyrmAnim.SetBool("canFly", false);
 }
 public void Deactivate()
 {
    playerIsNear = false;
    cryptWyrmAnim.SetBool("canFly", true);
 }

 public void WyrmLanded()
 {
    wyrmHasLanded = true;
    wyrmDialogue.SetActive(true);
 }

 public void WyrmFlying()
 {
    wyrmHasLanded = false;
    wyrmDialogue.SetActive(false);
 }
}
