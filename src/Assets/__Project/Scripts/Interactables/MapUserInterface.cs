using UnityEngine;

/// <summary>
/// The map page of the player's book: one marker per chartable place, shown once its map ID is in
/// the player's charted list (DelusionStats map list, filled by DelusionBooks.AddMapMarker).
/// </summary>
public class MapUserInterface : MonoBehaviour
{
    [System.Serializable]
    public class MapMarker
    {
        public string mapID;
        public GameObject markerObject;
    }

    [Header("Map Markers")]
    public MapMarker[] mapMarkers;

    public void RefreshData()
    {
        for (int i = 0; i < mapMarkers.Length; i++)
        {
            if (mapMarkers[i] == null || mapMarkers[i].markerObject == null) continue;
            bool isCharted = MonoSingleton<DelusionStats>.Instance.CheckMapList(mapMarkers[i].mapID);
            mapMarkers[i].markerObject.SetActive(isCharted);
        }
    }

    public void DeactivateAll()
    {
        for (int i = 0; i < mapMarkers.Length; i++)
        {
            if (mapMarkers[i] == null || mapMarkers[i].markerObject == null) continue;
            mapMarkers[i].markerObject.SetActive(false);
        }
    }
}
