/*
 * Shows full-screen cinematics on their own canvas and hands the GUI over to a chosen menu state
 * when one ends. Init hooks the game reset and, one frame later, plays the startup logo animation,
 * which leads to the title menu. StartCinematic records the follow-up state and puts the GUI into
 * its cinematic state. EndCinematic, which skipping also reaches, restores the GUI to that
 * recorded state, hides every cinematic object and calls OnCinematicComplete.
 */
using System.Collections;
using UnityEngine;

public class DelusionCinematics : MonoSingleton <DelusionCinematics>
{
    public Canvas CinematicsCanvas;

    public Animator startupLogosAnim;

    public CanvasGroup demoCTA;

    public DelusionGUI.MenuState nextState;

    public System.Action OnCinematicComplete;

    public bool cinematicIsPlaying;

    public override void Init()
    {
        base.Init();
        MonoSingleton<DelusionManager>.Instance.OnGameReset += ResetCinematics;
        StartCoroutine(DelayedLogoStart());
    }

    IEnumerator DelayedLogoStart()
    {
        yield return 0;
        StartLogoAnimation();

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (MonoSingleton<DelusionManager>.Instance != null)
        {
            MonoSingleton<DelusionManager>.Instance.OnGameReset -= ResetCinematics;
        }
    }

    void ResetCinematics()
    {
        DisableAllCinematicObjs();
    }


    public void StartCinematic(DelusionGUI.MenuState nextMenuState)
    {
        // EndCinematic reads this to know which menu to return to; a later StartCinematic
        // overwrites it.
        nextState = nextMenuState;
        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(true, DelusionGUI.MenuState.cinematic);
        CinematicsCanvas.gameObject.SetActive(true);
    }

    public void EndCinematic()
    {
        Debug.Log("[CINEMATICS] (1) Disabling Cinematics.");
        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(false, nextState);

        DisableAllCinematicObjs();

        if (OnCinematicComplete != null)
        {
            OnCinematicComplete();
        }
    }

    void DisableAllCinematicObjs()
    {
        Debug.Log("[CINEMATICS] (2) DisableAllCinematicObjs.");
        startupLogosAnim.gameObject.SetActive(false);
        // demoCTA may be left unassigned, but the logo animator and the canvas are expected to be
        // set.
        if (demoCTA != null)
        {
            demoCTA.gameObject.SetActive(false);
            demoCTA.alpha = 0;
        }
        CinematicsCanvas.gameObject.SetActive(false);
    }

    public void TrySkipCinematic()
    {
        EndCinematic();
    }


    void StartAnimation(Animator anim, DelusionGUI.MenuState nextMenuState)
    {
        StartCinematic(nextMenuState);
        anim.gameObject.SetActive(true);
        // Sets the activate trigger and also jumps straight to the CinematicStart state.
        anim.SetTrigger("activate");
        anim.Play("CinematicStart");
    }

    void StartLogoAnimation()
    {
        StartAnimation(startupLogosAnim, DelusionGUI.MenuState.title);
    }

    public void StartDemoCTA()
    {
        StartCinematic(DelusionGUI.MenuState.inactive);
        demoCTA.gameObject.SetActive(true);
        demoCTA.alpha = 1f;
    }

}
