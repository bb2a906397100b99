/*
 * Shows, hides and animates a set of objects according to the player's progress on one task.
 * CheckTask runs at Start, on each OnTaskUpdated event and whenever the component is enabled, and
 * ends in exactly one call to Activate or Deactivate. Rules apply in order: task not found,
 * completed with alwaysOffIfCompleted, alwaysOnIfActive, then whether the active stage ID is
 * listed in stagesWhenActive. Activate and Deactivate mirror each other for the object lists, but
 * animator triggers fire only on activation. isActive reports the last result applied.
 */
using UnityEngine;

/// <summary>
/// Used to enable or disable something based on the current players task.
/// ASSIGNMENTS: assign gameObject(s).
/// </summary>
public class TriggerByTask : MonoBehaviour
{
    public enum BoolOrTrigger { Bool, Trigger }

    private bool _isActive;

    [Header("Task Conditions")]
    public string taskToCheck;
    public bool activeIfTaskNotStarted = false;
    public bool alwaysOnIfActive = false;
    public bool alwaysOffIfCompleted = false;
    public int[] stagesWhenActive;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsOnWhenActive;
    public GameObject[] objectsOffWhenActive;

    public Animator[] animatorsToSetBool;
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;

    public bool isActive
    {
        get { return _isActive; }
    }

    private void Start()
    {
        // The handler is added in Start and removed only in OnDestroy, so it stays attached while
        // the component is disabled.
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTask;
        CheckTask();
    }

    private void OnEnable()
    {
        // Unity runs OnEnable before Start, so the first enable checks the task twice.
        CheckTask();
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when the singleton instance is null during teardown.
        if (MonoSingleton<DelusionTasks>.Instance != null)
        {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTask;
        }
    }

    private void CheckTask()
    {
        Debug.Log("CHECKING TASK");
        Task checkTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskToCheck);

        // A task the player does not have counts as not started.
        if (checkTask == null)
        {
            if (activeIfTaskNotStarted) { Activate(); }
            else { Deactivate(); }
            return;
        }

        // This check comes before alwaysOnIfActive, so when both flags are set a completed task
        // stays off.
        if (alwaysOffIfCompleted && checkTask.isComplete)
        {
            Deactivate();
            return;
        }

        if (alwaysOnIfActive)
        {
            Activate();
            return;
        }

        bool foundStageMatch = false;

        // A task whose activeStage is null never matches, so it deactivates.
        if (checkTask.activeStage != null)
        {
            // Example: with stagesWhenActive {2, 3}, active stage 3 activates and stage 4
            // deactivates. An empty array never matches.
            foreach (int stgID in stagesWhenActive)
            {
                if (stgID == checkTask.activeStage.stageID)
                {
                    foundStageMatch = true;
                    Debug.Log("FOUND STAGE MATCH");
                }
            }
        }

        if(foundStageMatch) { Activate(); }
        else { Deactivate(); }
    }

    public void Activate()
    {
        Debug.Log("ACTIVATING Fact/ Task Trig.");

        if(objectsOnWhenActive != null)
        {
            foreach(GameObject objSetActive in objectsOnWhenActive)
            {
                if(objSetActive != null)
                {
                    objSetActive.SetActive(true);
                }
            }
        }

        if (objectsOffWhenActive != null)
        {
            foreach (GameObject objSetInactive in objectsOffWhenActive)
            {
                if (objSetInactive != null)
                {
                    objSetInactive.SetActive(false);
                }
            }
        }

        if(animatorsToSetBool != null)
        {
            // In Trigger mode, the trigger fires again on each Activate, including repeated
            // CheckTask calls that give the same result.
            if(boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach(Animator anim in animatorsToSetBool)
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

        _isActive = true;
    }

    public void Deactivate()
    {
        Debug.Log("DEACTIVATING Fact/ Task Trig.");

        if (objectsOnWhenActive != null)
        {
            foreach (GameObject objSetActive in objectsOnWhenActive)
            {
                if (objSetActive != null)
                {
                    objSetActive.SetActive(false);
                }
            }
        }

        if (objectsOffWhenActive != null)
        {
            foreach (GameObject objSetInactive in objectsOffWhenActive)
            {
                if (objSetInactive != null)
                {
                    objSetInactive.SetActive(true);
                }
            }
        }

        // Only Bool mode is undone; animators used in Trigger mode are left alone on deactivation.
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

        _isActive = false;
    }
}
