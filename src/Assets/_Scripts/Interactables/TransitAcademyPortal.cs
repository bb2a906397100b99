/*
 * A portal that stays locked until the player uses it while holding a portalKey item. Activation
 * sets saveData, plays the animation and audio, records a fact named after the portal type, and
 * swaps the inactive objects for the active ones. When all three named portal facts are true, it
 * advances the academyPortals task. Start, OnEnable and the restore of an active save all rerun
 * the setup that shows the matching object set.
 */
using UnityEngine;


public class TransitAcademyPortal : MonoBehaviour, ISaveable
{
    // This one script hosts and controls all portal behaviours i.e. lock/unlock, playing effects etc

    [HideInInspector]
    public SaveData saveData = new SaveData();

    [HideInInspector]
    public Animator portalAnim;

    public BoxCollider proximityTrig;

    public GameObject[] inactive_objs;
    public GameObject[] active_objs;

    public AudioSource activateAudio;

    public Transform spawnPointTransform;

    public AcademyPortalType academyPortalType;

    // end variables ***

    private void Start()
    {
        // Called from both Start and OnEnable; it only sets animation and object state from
        // saveData.
        InitialSetup();
    }

    private void OnEnable()
    {
        InitialSetup();
    }

    public Transform ReturnSpawnPoint()
    {
        return spawnPointTransform;
    }

    /// <summary>
    /// Does nothing once active. Otherwise it activates only if a portalKey of any rarity is in the
    /// inventory, showing a note either way.
    /// </summary>
    void InactiveUse()
    {
        if (saveData.IsActive())
            return;

        if (CheckPlayerHasKey())
        {
           ActivatePortal();
           MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "NOTE_PORTAL_GOTKEY", true);
        }
        else
        {
           MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLock", "NOTE_PORTAL_NOKEY", false);
        }
    }

    bool CheckPlayerHasKey()
    {
        if (MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("portalKey") != null)
        {
            return true;
        }
        return false;
    }

    void InitialSetup()
    {
        Debug.Log("Portal Initial Setup - " + academyPortalType.ToString() + " isActive: " + saveData.IsActive().ToString());
        if (saveData.IsActive() == true)
        {
            // Jumps straight to the idle animation state instead of replaying the activation.
            portalAnim.Play("portal_closedIdle");
        }


        SetActiveObjects();
    }

    void SetActiveObjects()
    {
        if (saveData.IsActive() == true)
        {
            ToggleGameobjects(active_objs, true);
            ToggleGameobjects(inactive_objs, false);
        }
        else
        {
            ToggleGameobjects(active_objs, false);
            ToggleGameobjects(inactive_objs, true);
        }
    }

    bool CheckPortal(string portalString)
    {
        bool onOff = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(portalString, out onOff);
        return onOff;
    }

    void CheckQuest()
    {
        bool questComplete = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("academyPortalsComplete", out questComplete);
        if (questComplete == true)
            return;
        else
        {
            // Once academyPortalsComplete is true, no trigger is sent; until then, stage 20 of
            // academyPortals fires on each activation that finds all three facts true.
            if (CheckPortal("AcademyPortal_IsActive") && CheckPortal("EndlessPortal_IsActive") && CheckPortal("ClockworkPortal_IsActive"))
            {
                MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("academyPortals", 20,true);
            }
        }
    }

    void ActivatePortal()
    {
        saveData.ToggleActivate(true);
        portalAnim.SetTrigger("activate");
        activateAudio.Play();

        // The fact name is the enum member's name followed by _IsActive, so it matches the names
        // CheckQuest reads only for members named AcademyPortal, EndlessPortal and
        // ClockworkPortal.
        string activateFact = academyPortalType.ToString() + "_IsActive";
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(activateFact, true);
        MonoSingleton<DelusionNote>.Instance.ConsoleLine(activateFact);

        // The save flag was already set above, so this shows the active set.
        SetActiveObjects();

        CheckQuest(); // Should activate specific quest if all portals are True

    }

    void ToggleGameobjects(GameObject[] array, bool isEnabled)
    {
        foreach (GameObject go in array)
        {
            go.SetActive(isEnabled);
        }
    }

    public void PlayerEnter()
    {
        portalAnim.SetBool("playerNear", true);
    }
    public void PlayerExit()
    {
        portalAnim.SetBool("playerNear", false);
    }


    #region ISaveable Members

    object ISaveable.CaptureState()
    {
        // Returns null while nothing has changed from the default, so untouched portals write no
        // save entry.
        if (saveData.CheckDefaultChanged() == false)
        {
            if (MonoSingleton<DelusionManager>.Instance.debugMode)
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // A state of any other type keeps the current saveData, and only an active state reruns
        // setup.
        if (state is SaveData)
        {
            saveData = ((SaveData)state);
        }

        if (saveData.IsActive() == true)
        {
            InitialSetup();
        }
    }

    #endregion ISaveable Members
}
