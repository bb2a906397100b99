/*
 * A usable note: when used with both a title ID and a description ID set, it looks up their text
 * through DelusionTextFiles and opens it as a large or small quest note in DelusionBooks.
 */
using UnityEngine;


public class MessageTrigger : UsableBase
{
    public string titleID;
    public string descriptionID;
    public string spriteID;

    public bool isLarge;

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        // An empty ID skips activation entirely.
        if (string.IsNullOrEmpty(titleID) || string.IsNullOrEmpty(descriptionID))
        {
            return;
        }

        ActivateObject();

    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        string title = MonoSingleton<DelusionTextFiles>.Instance.GetText(titleID);
        string description = MonoSingleton<DelusionTextFiles>.Instance.GetText(descriptionID);

        // A blank or whitespace spriteID is passed on as null rather than as the blank string.
        if (string.IsNullOrWhiteSpace(spriteID))
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote(title, description, isLarge, null);
        }
        else
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote(title, description, isLarge, spriteID);
        }
    }
}
