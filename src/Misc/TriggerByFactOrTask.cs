/*
 * Switches objects, animator parameters and tags between an active and an inactive state according
 * to one condition: a saved fact, a task's stage, or the character world state. Unless
 * onlyCheckOnEnable is set, Start subscribes CheckTrigger to the change event that matches
 * typeOfTrigger, and OnDestroy unsubscribes it. Every enable also schedules a check one frame
 * later. Each check ends in Activate or Deactivate. An assigned TriggerByRest can turn an Activate
 * into a Deactivate until a rest has been recorded; it then re-runs the check itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerByFactOrTask : MonoBehaviour
{
    public enum FactOrTask {Fact, Task, CharWorldState}
    public enum TypeOfFact {Bool, Int}
    public enum BoolOrTrigger {Bool, Trigger, Int}

    /// <summary>
    /// This field is written only by Activate and Deactivate, and is read through isActive.
    /// </summary>
    bool _isActive;

    [Header("WARNING: this will disable subbing to actions")]
    public bool onlyCheckOnEnable;

    [Header("Fact or Task")]
    public FactOrTask typeOfTrigger;

    [Header("REST: If assigned, this trigger will require the player to rest / reset first.")]
    public TriggerByRest triggerByRest;

    [Header("Fact Conditions")]
   [SerializeField] public FactConditions factCnd;
    [System.Serializable] public class FactConditions
    {
        public TypeOfFact factType;
        public string factToCheck;
        /// <summary>
        /// In Bool mode the trigger is active when the fact equals this value, so false means
        /// active while the fact exists and is false.
        /// </summary>
        public bool mustBeTrue = true;
        /// <summary>
        /// Despite the name, the comparison is greater-or-equal: a fact of 3 with this set to 3
        /// activates.
        /// </summary>
        public int activeIfGreaterInt;
        public float activeIfGreaterFloat;

    }

    [Header("Task Conditions")]
  [SerializeField]  public TaskConditions taskCnd;
    [System.Serializable] public class TaskConditions
    {
        public string taskToCheck;
        /// <summary>
        /// These flags take precedence in CheckTask in this order: task missing, completed with
        /// alwaysOffIfCompleted, alwaysOnIfActive, and finally stagesWhenActive.
        /// </summary>
        public bool activeIfTaskNotStarted;
        public bool alwaysOnIfActive;
        public bool alwaysOffIfCompleted;
        public int[] stagesWhenActive;
    }

     [Header("Active if Char World State matches")]
    public CharWorldState worldState;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsOnWhenActive;
    public GameObject[] objectsOffWhenActive;
    public Animator[] animatorsToSetBool;
    /// <summary>
    /// Bool sets the parameter true and, on deactivation, false. Int sets animationIntValue.
    /// Trigger fires animBoolOrTriggerString on every activation.
    /// </summary>
    public BoolOrTrigger animationVariable;
    public int animationIntValue;
    public string animBoolOrTriggerString;
   

    [Header("WHEN ACTIVATED: Change tags.")]
    public string newTag;
    public GameObject[] objectsToChangeTags;

    public bool isActive => _isActive;

    void Start()
    {
        // Only the event that matches typeOfTrigger is subscribed, and OnDestroy removes the same
        // one. Changing typeOfTrigger at runtime would unbalance this.
        if(!onlyCheckOnEnable)
        {
            switch (typeOfTrigger)
            {
                case FactOrTask.Fact:
                   MonoSingleton<DelusionSave>.Instance.OnFactChange += CheckTrigger;
                break;

                case FactOrTask.Task:
                   MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTrigger;
                break;

                case FactOrTask.CharWorldState:
                   MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged += CheckTrigger;
                break;
            } 
        }
    }

    /// <summary>
    /// This runs on every enable, including when onlyCheckOnEnable is set, where it is the only
    /// automatic check.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(DelayedTriggerCheck());
    }

    void OnDestroy()
    {
        if(!onlyCheckOnEnable)
        {
           if (MonoSingleton<DelusionSave>.Instance != null && typeOfTrigger == FactOrTask.Fact)
           {
            MonoSingleton<DelusionSave>.Instance.OnFactChange -= CheckTrigger;  
           }

           if (MonoSingleton<DelusionTasks>.Instance != null)
           {
               if(typeOfTrigger == FactOrTask.Task ) MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTrigger;  
           }
           
           if (MonoSingleton<DelusionStats>.Instance != null && typeOfTrigger == FactOrTask.CharWorldState)
           {
            MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged -= CheckTrigger;  
           }
        }       
    }

    /// <summary>
    /// Yielding 0 waits one frame, so the check runs after this component's Start.
    /// </summary>
    IEnumerator DelayedTriggerCheck()
    {
        yield return 0;
        CheckTrigger();
    }

    

   /// <summary>
   /// Exactly one of the three checks runs for the current typeOfTrigger. The method is public so
   /// TriggerByRest can re-check after a rest.
   /// </summary>
   public void CheckTrigger() // Checks tasks, facts or world state.
   {
      if (typeOfTrigger == FactOrTask.Fact) CheckFact();
      if (typeOfTrigger == FactOrTask.Task) CheckTask();
      if (typeOfTrigger == FactOrTask.CharWorldState) CheckWorldState();
   }

    /// <summary>
    /// A missing fact, where GetFact returns false, always deactivates, whatever mustBeTrue says.
    /// </summary>
    void CheckFact()
    {
       switch (factCnd.factType)
        {
            case TypeOfFact.Bool:
                bool thisBool;
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factCnd.factToCheck, out thisBool))
                { if (thisBool == factCnd.mustBeTrue) Activate(); else Deactivate(); }
               else Deactivate();
            break;

            
            case TypeOfFact.Int:
            int thisInt;
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factCnd.factToCheck, out thisInt))
            { if (thisInt >= factCnd.activeIfGreaterInt) Activate(); else Deactivate(); }
            else Deactivate();
            break;
        }
 
    }
    
    /// <summary>
    /// An empty task name is logged as an error, but the lookup still runs. It then usually finds
    /// no task and falls into the not-started branch.
    /// </summary>
    void CheckTask()
    {
         if (string.IsNullOrEmpty(taskCnd.taskToCheck)) Debug.LogError(gameObject.name + "is checking a task, but has no task entered");
         Task thisTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskCnd.taskToCheck);

        if (thisTask == null )
        {
            if (taskCnd.activeIfTaskNotStarted) Activate(); 
            else Deactivate();
            return;
        }

        // If alwaysOffIfCompleted is false, a completed task continues to the later rules, so
        // alwaysOnIfActive can still switch it on.
        if (taskCnd.alwaysOffIfCompleted && thisTask.isComplete)
        {
            Deactivate();
            return;
        }

        if (taskCnd.alwaysOnIfActive) 
        {
            Activate();
            return;
        }

        bool foundStageMatch = false;

        // With no active stage, no match is possible and the trigger deactivates. For example,
        // with stagesWhenActive {2, 4} and an active stage of 4, it activates; with 3, it
        // deactivates.
        if (thisTask.activeStage != null)
        {
            foreach (int i in taskCnd.stagesWhenActive)
            {
                if (i == thisTask.activeStage.stageID)
                {
                    foundStageMatch = true;
                    Debug.Log("FOUND STAGE MATCH " +  thisTask.activeStage.stageID);
                }

                
            }

        
        }

        if (foundStageMatch) Activate(); 
        else Deactivate();
        

    }

    /// <summary>
    /// The current state must equal worldState exactly; any other value deactivates.
    /// </summary>
    void CheckWorldState()
    {
        Debug.Log("Trigger checking world state. It's: " + MonoSingleton<DelusionStats>.Instance.GetWorldState() + " and we need: " + worldState);
        if (MonoSingleton<DelusionStats>.Instance.GetWorldState() == worldState) Activate();
        else Deactivate();
    }

   public void Activate()
   {
        // Each attempt marks the rest gate as waiting. Until TriggerByRest records a completed
        // rest, this attempt becomes a Deactivate instead.
        if (triggerByRest != null)
        {
            triggerByRest.SetWaitingForRest();
            if(!triggerByRest.CheckRested()) 
            {
                Debug.Log("QUEST: Should be active but Waiting for rest.");
                Deactivate(); 
                return;
            }      
        }

      // Null arrays are skipped. Each listed object is switched to its active-state setting, and
      // Deactivate applies the reverse.
      if(objectsOnWhenActive != null){ foreach (GameObject g in objectsOnWhenActive) g.SetActive(true); }
      if(objectsOffWhenActive != null){ foreach (GameObject g in objectsOffWhenActive) g.SetActive(false); }

      if(animatorsToSetBool != null)
      {
        if (animationVariable == BoolOrTrigger.Bool)
        {
            foreach (Animator a in animatorsToSetBool) a.SetBool(animBoolOrTriggerString, true);    
        }
        else if (animationVariable == BoolOrTrigger.Int)
        {
            foreach (Animator a in animatorsToSetBool) a.SetInteger(animBoolOrTriggerString, animationIntValue);  
        }
        else
        {
            // In Trigger mode the trigger fires on every successful check, not only on the change
            // from inactive to active.
            foreach (Animator a in animatorsToSetBool) a.SetTrigger(animBoolOrTriggerString); 
        }
      }

      // Tags are changed only on activation; Deactivate does not restore them.
      if(!string.IsNullOrEmpty(newTag) && objectsToChangeTags != null)
      { foreach (GameObject g in objectsToChangeTags) g.tag = newTag; }

      _isActive = true;
   }

   public void Deactivate()
   {
      if(objectsOnWhenActive != null){ foreach (GameObject g in objectsOnWhenActive) g.SetActive(false); }
      if(objectsOffWhenActive != null){ foreach (GameObject g in objectsOffWhenActive) g.SetActive(true); }  
      // Only Bool parameters are reset; Int values and fired Triggers are left as they are.
      if(animatorsToSetBool != null && animationVariable == BoolOrTrigger.Bool)
      {
        foreach (Animator a in animatorsToSetBool) a.SetBool(animBoolOrTriggerString, false); 
      }

      _isActive = false;
   }
}
