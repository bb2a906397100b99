/*
 * Hands out the rewards for a successful charm and shows the result notes. Success first asks the
 * save facts whether charmFactID is already recorded. It then grants glimmers, coin, an item and a
 * task stage as configured, shows a note, and records the fact last so the rewards are given once.
 * With no fact ID the check always passes and nothing is recorded, so the rewards can repeat. Fail
 * only shows a note.
 */
using UnityEngine;

public class CharCharm : MonoBehaviour
{
    [Header("Charm Rewards")]
    public bool popupsActive = true;

    [Header("Charm Fact")]
    public string charmFactID;//fact is set to true on success, checking ensures it doesn't happen again

    /// <summary>
    /// Glimmer and coin rewards of zero or less are skipped, so negative values never reach the
    /// stats.
    /// </summary>
    public int GlimmersGiven;
    public int CoinGiven;
    /// <summary>
    /// An empty ID gives no item; otherwise one item of itemGivenRarity is created.
    /// </summary>
    public string itemGiven;
    public ItemRarity itemGivenRarity;


    [Header("Task Updated")]
    public string taskID;
    public int taskStage;


    bool CheckFactID()
    {
        // No fact ID means the charm is not tracked and can succeed any number of times.
        if (string.IsNullOrEmpty(charmFactID))
        {
            return true;
        }
        else
        {
            bool factFound = false;
            // The return value is ignored; only the out flag decides, and a found fact blocks
            // success.
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(charmFactID, out factFound);
            return !factFound;
        }
    }

    void SetFactID()
    {
        if (string.IsNullOrEmpty(charmFactID))
        {
            return;
        }
        else
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(charmFactID, true);
        }
    }

    public void Success()
    {
        Debug.Log("Charm Success! (1)");
        if (!CheckFactID())
        {
            Debug.Log("Charm cannot succeed, it's already been passed.");
            return;
        }

        Debug.Log("Charm Success! (2)");

        if (GlimmersGiven > 0)
        {
            MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(GlimmersGiven, popupsActive, true);
        }

        if (CoinGiven > 0)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeCoin(CoinGiven, popupsActive, false);
        }

        if (!string.IsNullOrEmpty(itemGiven))
        {
            //give item        
            ItemInstance itemInst = MonoSingleton<DelusionInventory>.Instance.CreateItem(itemGiven, itemGivenRarity, 1);
            MonoSingleton<DelusionInventory>.Instance.StoreItem(itemInst, ItemPopupMode.ForceNote, 0);
        }

        if (!string.IsNullOrEmpty(taskID))
        {
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskID, taskStage, true);
        }

        if (popupsActive)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_SUCCESS", true);
        }

        // The fact is set only after every reward call has run.
        SetFactID();
    }

    public void Fail()
    {
        Debug.Log("Charm Fail!");

        //display failure note        
        if (popupsActive)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_FAIL", false);
        }
    }
}
