/*
 * A UsableBase whose use runs the base PlayerUse and then ActivateObject. ActivateObject adds only
 * a log line to the base behaviour.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.InputSystem;

public class SimpleQuestUseTrig : UsableBase
{
  
    public override void OnStart()
    {
        base.OnStart();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    public override void ActivateObject ()
    {
        base.ActivateObject();
        Debug.Log("Player has used the Simple Quest Trigger.");
    }
}
