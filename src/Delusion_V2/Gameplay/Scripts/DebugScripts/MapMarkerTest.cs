/*
 * Holds a mapMarker string, and its PlayerUse handler does nothing.
 */
using UnityEngine;

public class MapMarkerTest : MonoBehaviour
{
    public string mapMarker;

    public void PlayerUse()
    {
    }
}
