/*
 * A UsableBase that asks the task singleton to move taskID to taskStage when the player uses it,
 * with an optional popup.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.InputSystem;

public class SimpleTaskTrigger : UsableBase
{
    public string taskID;
    public int taskStage;
    public bool hasPopup;
  
    public override void OnStart()
    {
        base.OnStart();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateTask();
    }

    public override void ActivateObject ()
    {
        base.ActivateObject();
        
    }

    public void ActivateTask()
    {
       // ActivateObject runs only when TaskStageTrigger returns true, so the base activation is
       // skipped if the stage change is refused.
       if(MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskID, taskStage, hasPopup)) ActivateObject();
    }
}
