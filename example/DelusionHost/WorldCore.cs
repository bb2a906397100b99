// The main scene's objects for saving and the demo (x 10..19): a save crystal with its save id and spawn point,
// the demo manager, and a demo boundary the player walks into (on only in a demo); the new game's start at the
// origin. BuildMenu: the boot scene's menu parts.
using UnityEngine;
using UnityEngine.UI;

public static class WorldCore
{
    public static void Build(GameObject world)
    {
        var crystal = Place("SaveCrystal", world, new Vector3(14, 2.5f, 3));
        crystal.tag = "RayTrig";
        crystal.layer = LayerMask.NameToLayer("RaycastLayer");
        crystal.AddComponent<BoxCollider>().size = new Vector3(4, 2, 1);
        var save = crystal.AddComponent<CrystalSavePoint>();
        save.crystalSaveID = "crystalCore";
        save.spawnPointTransform = Place("CrystalSpawn", world, new Vector3(14, 0, 1)).transform;
        JsonUtility.FromJsonOverwrite("{\"uniqueIdentifier\":\"crystalCore\"}", crystal.AddComponent<SaveableObject>());
        var spawns = world.GetComponent<SpawnPointManager>();
        spawns.crystalPoints.Add(save);
        // the new game's start, where a death in the cell or the tutorial also brings the player back
        spawns.gameStartSpawn = Place("GameStartSpawn", world, Vector3.zero).transform;
        (spawns.tutorialRespawn = spawns.gameStartSpawn.gameObject.AddComponent<DeathRespawnPoint>()).spawnPointTransform = spawns.gameStartSpawn;

        var demo = Place("DemoManager", world, new Vector3(10, 0, 0)).AddComponent<DemoManager>();
        var boundary = Place("DemoBoundary", world, new Vector3(18, 1, 0));
        boundary.AddComponent<BoxCollider>().isTrigger = true;
        boundary.AddComponent<TriggerDemoEndMessage>();
        demo.demoActiveObjects = new[] { boundary };
    }

    /// <summary>The options menu's resolution button prefab (a ButtonResolution with its label), the field-of-view
    /// slider's range and the load screen's three erase buttons, as the boot scene holds them.</summary>
    public static void BuildMenu(GameObject root)
    {
        var settings = root.GetComponentInChildren<DelusionSettings>();
        settings.resolutionButtonPrefab = StandInHost.NewPrefab("ResolutionButton");
        settings.resolutionButtonPrefab.AddComponent<Button>();
        settings.resolutionButtonPrefab.AddComponent<ButtonResolution>();
        Place("Label", settings.resolutionButtonPrefab, Vector3.zero).AddComponent<Text>();
        settings.fovSlider = Place("FovSlider", settings.gameObject, Vector3.zero).AddComponent<Slider>();
        settings.fovSlider.maxValue = 120;
        var menu = root.GetComponentInChildren<DelusionMenu>().gameObject;
        menu.GetComponent<DelusionMenu>().eraseSaveButtons = new[]
            { Place("EraseSlot1", menu, Vector3.zero), Place("EraseSlot2", menu, Vector3.zero), Place("EraseSlot3", menu, Vector3.zero) };
    }

    static GameObject Place(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }
}
