/*
 * Runs a one-way gate bridge. UnlockBridge marks saveData active, opens the animator, plays audio,
 * turns off the blocking object and, depending on gatebridgeType, sets a death-spawn fact. On
 * restore, CalculateBridge replays the open state instantly, with no audio and without setting the
 * fact again.
 */
using UnityEngine;

public class Gatebridge : MonoBehaviour, ISaveable
{
    public enum GatebridgeType
    {
        StartingAreaBridge, EndlessBridge, ClockworkBridge
    }

    public Animator bridgeAnim;
    public AudioSource bridgeAudio;
    public GameObject blockingCLIP;
    public GatebridgeType gatebridgeType;
    [HideInInspector] public SaveData saveData = new SaveData();

    public void UnlockBridge()
    {
        saveData.ToggleActivate(true);
        bridgeAnim.SetBool("open", true);
        bridgeAudio.Play();
        blockingCLIP.SetActive(false);
        ActivateSavePoints();
    }

    private void ActivateSavePoints()
    {
        switch (gatebridgeType)
        {
            // The starting-area bridge sets no fact.
            case GatebridgeType.StartingAreaBridge:
                break;
            case GatebridgeType.EndlessBridge:

                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact("EndlessDeathSpawnActive", true);

                break;
            case GatebridgeType.ClockworkBridge:

                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ClockworkDeathSpawnActive", true);

                break;
        }
    }

    /// <summary>
    /// Does nothing while inactive, so the blocking object keeps its scene setting.
    /// </summary>
    public void CalculateBridge()
    {
        if (saveData.IsActive())
        {
            bridgeAnim.SetTrigger("instant");
            blockingCLIP.SetActive(false);
        }
    }
    object ISaveable.CaptureState()
    {
        if (!saveData.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }
        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        CalculateBridge();
    }
}
