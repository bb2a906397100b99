/*
 * Declares serializable UnityEvent subclasses so the Unity inspector can wire listeners for
 * game-state changes, scene switches, dice results, enemy respawns and new days.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Events {
    [Serializable]
    public class EventGameState : UnityEvent<DelusionManager.GameState, DelusionManager.GameState> { }

    [Serializable]
    public class EventSceneSwitch : UnityEvent<string> { }

    [Serializable]
    public class DiceRollComplete : UnityEvent<bool> { }

    [Serializable]
    public class RespawnEnemies : UnityEvent { }

    [Serializable]
    public class NewDay : UnityEvent<int> { }
}
