/*
 * Shows a note the first time a Player-tagged collider enters this trigger after load. It uses the
 * saved DemoMessage fact to choose the next of three messages.
 */
using UnityEngine;

public class TriggerDemoEndMessage : MonoBehaviour
{
    /// <summary>
    /// This flag is per instance and is not saved, so each trigger shows at most one note per load.
    /// </summary>
    private bool messageTriggered;
    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player" && !messageTriggered)
        {
            TriggerMessage();
            messageTriggered = true;
        }
    }

    private void OnTriggerExit(Collider other) {
    }

    void TriggerMessage()
    {
        int demoInfo = 0;

        // The fact moves through the messages in order. A missing fact shows the first note and
        // stores 1, then 1 leads to 2 and 2 leads to 3. At 3 or any other value, no note appears.
        // Every instance shares the fact, so entering a different one still moves on to the next
        // message.
        if (!MonoSingleton<DelusionSave>.Instance.Facts.GetFact("DemoMessage", out demoInfo))
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote("Leaving Demo Area", "The Demo Gods have prohibited access to the areas ahead. Thou shall not pass, etc. We're really very sorry, you'll have to take it up with them.", false, null);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("DemoMessage", 1);
        }
        else if (demoInfo == 1)
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote("Leaving Demo Area", "Yup, those pesky gods blocked this way, too. Oh well! Keep trying, eh?", false, null);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("DemoMessage", 2);
        }
        else if (demoInfo == 2)
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote("Leaving Demo Area", "Aha, bet you thought you'd slip through the cracks in these invisible walls? No, those demo gods are really very good with their invisible walls. It's kind of their thing.", false, null);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("DemoMessage", 3);
        }
    }
}
