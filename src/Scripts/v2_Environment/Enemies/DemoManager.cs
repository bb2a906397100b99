/*
 * Runs the timed demo. On start it shows or hides two object lists depending on the manager's
 * demoMode. While demo mode is on, it counts demoTimer down each frame. When the timer drops below
 * zero, it hides the GUI, plays blood particles and a crunch sound on the player, and half a
 * second later opens the demo-ending note. A manager event can set countdownFinished early, which
 * stops the countdown for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// CONTROLS THE GAME DEMO, ONLY ACTIVATE IF STAT EXISTS

public class DemoManager : MonoBehaviour
{
    [Header("Demo Timer. 15 mins = 900f")]
    public float demoTimer = 1000f;
    bool countdownFinished = false;

    [Header("These objects will be enabled ONLY on demo. ")]
    public GameObject[] demoActiveObjects;
    public GameObject[] demoOFF;


    // Start is called before the first frame update
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, where removal is skipped if the manager no
        // longer exists.
        MonoSingleton<DelusionManager>.Instance.OnDemoTimerDisabled += DisableDemoTimerCheat;
        ToggleDemoObjects();
    }

    private void OnDestroy()
    {
        if(MonoSingleton<DelusionManager>.Instance != null)
        {
            MonoSingleton<DelusionManager>.Instance.OnDemoTimerDisabled -= DisableDemoTimerCheat;
        }
    }

    void ToggleDemoObjects()
    {
        if(MonoSingleton<DelusionManager>.Instance.demoMode == true)
        {
            SetObjects(demoActiveObjects, true);
            SetObjects(demoOFF, false);
        }
        else
        {
            SetObjects(demoActiveObjects, false);
            SetObjects(demoOFF, true);
        }
    }

    private void SetObjects(GameObject[] array, bool isActive)
    {
        // Every entry must be assigned, since each is used without a null check.
        foreach(GameObject obj in array)
        {
            obj.SetActive(isActive);
        }
    }

    void DisableDemoTimerCheat()
    {
        countdownFinished = true;
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "Demo Timer Disabled.", true);
    }
    
    void Update()
    {
        if(MonoSingleton<DelusionManager>.Instance.demoMode == true && countdownFinished == false)
        {
           demoTimer -= Time.deltaTime;

           if(demoTimer < 0f)
           {
                // Set before EndDemo so later frames never start the ending again.
                countdownFinished = true;
                EndDemo();
           }
        }
    }

    private void EndDemo()
    {
        // deactivate UI
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();

        PlayerAnimations playerAnims = MonoSingleton<DelusionManager>.Instance.GetPlayer(false).GetComponent<PlayerAnimations>();
        // play demo death animation
        if(playerAnims != null)
        {
            playerAnims.StartParticles(playerAnims.damageBlood);
        }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.boneCrunch);

        StartCoroutine(DelayedEndDemo());   
    }

    IEnumerator DelayedEndDemo()
    {
        // The half-second wait separates the death effects from the ending note.
        yield return new WaitForSeconds(0.5f);

        // deactivate UI
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();

        MonoSingleton<DelusionBooks>.Instance.demoFinalNoteActive = true;
        MonoSingleton<DelusionBooks>.Instance.StartQuestNote(
            MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_END_TITLE"), 
            MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_END"), 
            false, null);
    }    
}
