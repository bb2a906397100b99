/*
 * Keeps one of several dialogue trigger objects active, chosen by the player's current stage in
 * the task named by taskToCheck. CheckTrigger runs on every enable and on every task update. It
 * switches all triggers off, asks CheckTask for a code, and switches on the matching object. The
 * codes are 9 for the stage-or-more trigger, 1 to 3 for exact stage matches, and 0 otherwise;
 * dialogueTrigger0 serves as the fallback.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DialoguePicker : MonoBehaviour
{
    [Header("TASK")]
    public string taskToCheck;

    [Header("DEFAULT DIALOGUE - MUST be present.")]
    public GameObject dialogueTrigger0;

    [Header("Dialogue if this stage OR GREATER")]
    public int stageOrMore;
    public GameObject dialogueTriggerStageOrMore;
 

    [Header("Dialogue if 1")]
    public int stage1 = 0;
    public GameObject dialogueTrigger1;

   [Header("Dialogue if 2")]
    public int stage2 = 0;
    public GameObject dialogueTrigger2;

   [Header("Dialogue if 3")]
    public int stage3 = 0;
    public GameObject dialogueTrigger3;

        void Start()
    {
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTrigger;

    }

    /// <summary>
    /// Re-checking on every enable refreshes the choice after the object is switched back on, even
    /// if task updates arrived while it was disabled.
    /// </summary>
    private void OnEnable() {
        
        CheckTrigger();
    }

     private void OnDestroy() {
        if (MonoSingleton<DelusionTasks>.Instance != null)
        {
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTrigger;  
        }    
    }

    void TurnOffTriggers()
    {
       if (dialogueTrigger0 != null) dialogueTrigger0.SetActive(false);
       if (dialogueTrigger1 != null) dialogueTrigger1.SetActive(false);
       if (dialogueTrigger2 != null) dialogueTrigger2.SetActive(false);
       if (dialogueTrigger3 != null) dialogueTrigger3.SetActive(false);  
       if (dialogueTriggerStageOrMore != null) dialogueTriggerStageOrMore.SetActive(false);  
    }

    /// <summary>
    /// A null slot falls back to dialogueTrigger0, which CheckTrigger has already confirmed is
    /// assigned.
    /// </summary>
    void TurnOnTrigger(GameObject triggerObj)
    {
       if(triggerObj == null) {dialogueTrigger0.SetActive(true); return; }
       triggerObj.SetActive(true);
    }

   

   /// <summary>
   /// The tests run in order, so the stage-or-more rule beats exact matches. For example, with
   /// stageOrMore 3 and stage1 5, an active stage of 5 returns 9. Unset stages default to 0, so
   /// stage1 claims stage ID 0 first, and where stage numbers repeat, the lower slot wins. A
   /// missing task or a null active stage gives 0.
   /// </summary>
   int CheckTask()
    {
        Task playerTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskToCheck);

        if (playerTask == null )
        {
            Debug.Log("Dialogue Picker: Could not find task");
            return 0;
        }

        // The stage-or-more rule only applies when its trigger object is assigned.
        if (dialogueTriggerStageOrMore != null && playerTask.activeStage != null)
        {
            if (playerTask.activeStage.stageID >= stageOrMore) return 9;
        }
       

        if (playerTask.activeStage != null)
        {
            Debug.Log("Dialogue Picker: stage " + playerTask.activeStage.stageID);
            if (playerTask.activeStage.stageID == stage1) return 1;
            if (playerTask.activeStage.stageID == stage2) return 2;
            if (playerTask.activeStage.stageID == stage3) return 3;
        }

        return 0;
    }

    void CheckTrigger()
    {
        // With no default trigger assigned, the method changes nothing and every trigger keeps its
        // current state.
        if (dialogueTrigger0 == null) return;

        TurnOffTriggers();

        switch (CheckTask())
        {
            case 1:
                TurnOnTrigger(dialogueTrigger1);
            break;

             case 2:
                TurnOnTrigger(dialogueTrigger2);
            break;

             case 3:
                 TurnOnTrigger(dialogueTrigger3);
            break;

            case 9:
              TurnOnTrigger(dialogueTriggerStageOrMore);
            break;

            default:
               TurnOnTrigger(dialogueTrigger0);
            break;
        }

    }

}
