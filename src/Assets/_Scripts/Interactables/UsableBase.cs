/*
 * Base class for usable objects. Start makes sure a QuestObject is present, adding one if needed,
 * and then calls the OnStart hook. ActivateObject reports the use and triggers the task on that
 * QuestObject.
 */
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
public class UsableBase : MonoBehaviour
{
    private QuestObject QuestObjectRef;

    public void Start()
    {
        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();

            if (QuestObjectRef == null)
            {
                QuestObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }

        OnStart();
    }

    public virtual void OnStart() { }

    public virtual void PlayerUse() { }

    public virtual void ActivateObject()
    {
        if (QuestObjectRef)
        {
            QuestObjectRef.CallUsed();
        }

        if (QuestObjectRef)
        {
            QuestObjectRef.TriggerTask();
        }
    }
}
