/*
 * Sets up a new world and then opens the demo or character creation. Unity calls OnEnable before
 * Start, so the two-second delayed creation is scheduled first. Start then runs the new-game setup
 * only when the world state is NotStarted. The delayed creation runs again on every later enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldStartScript : MonoBehaviour
{
    void Start()
    {
        OnNewGame();
    }

    private void OnEnable()
    {
        WorldStart();
    }

    private void OnNewGame() {
        if (MonoSingleton<DelusionManager>.Instance.GetWorldState() != CharWorldState.NotStarted) {
            return;
        }

        MonoSingleton<DelusionDayNight>.Instance.ResetTimeWithoutEvents();
        MonoSingleton<DelusionManager>.Instance.ChangeWorldState(CharWorldState.InqCell);
        MonoSingleton<DelusionManager>.Instance.NewGameStarted();
    }

    private void WorldStart() {
        StartCoroutine(DelayedCreation());
    }

    IEnumerator DelayedCreation()
    {
        // The wait uses scaled game time, so it stretches if the time scale is lowered.
        yield return new WaitForSeconds(2);
        if (MonoSingleton<DelusionManager>.Instance.demoMode) {
            MonoSingleton<DelusionBooks>.Instance.StartDemo();
        } else {
            MonoSingleton<DelusionBooks>.Instance.StartCharCreation();
        }
    }
}
