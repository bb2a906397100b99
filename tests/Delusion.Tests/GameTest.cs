// Starts the game for a test as the example program does: a clean engine, a fresh save folder, the boot scene.
using UnityEngine;
using UnityEngine.InputSystem;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game when a test instance is made and deletes that test's data folder on dispose.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// One folder per test instance: 32 hex digits with no hyphens under the temp path, so saves
    /// never collide.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "DelusionTests", Guid.NewGuid().ToString("N"));

    protected GameTest() => Boot();

    /// <summary>Starts the program; again for a restart (saves and PlayerPrefs stay in the data folder).</summary>
    protected void Boot()
    {
        StandInHost.Reset();
        InputStandIn.Reset();
        // as in a fresh program: no singleton left marked destroyed by the last test's objects
        foreach (var type in typeof(DelusionStats).Assembly.GetTypes())
            if (type.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
                b.GetField("IsBeingDestroyed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, false);
        // Log output is thrown away; a test that wants it sets its own handler after Boot.
        StandInHost.Log = _ => { };
        // Set before DelusionScenes.Start, so the first save load already reads this test's
        // folder.
        StandInHost.PersistentDataPath = dataPath;
        DelusionScenes.Start();
        Host.Frame();
    }

    /// <summary>Boots to the title menu and starts a new game in slot 1, up to the main scene running.</summary>
    protected void StartNewGame()
    {
        Host.Step("Menu");
        Host.Run(1f);
        Host.Step("click DelusionSave.SaveSlotOne");
        Host.Run(1.5f);
    }

    protected static GameObject Player => GameObject.Find("DreadPlayer");

    /// <summary>The ids of the items the journal or shop shows.</summary>
    protected static string[] Shown() => DelusionInventory.Instance.currentlyShownItemsList.ConvertAll(i => i.itemInstanceID).ToArray();

    /// <summary>Clicks the slot of the grid (InvSlot or SmallSlot) that shows that item.</summary>
    protected static void ClickSlot(string id, string grid = "InvSlot") => Host.Step($"click {grid}{Array.IndexOf(Shown(), id)}.OnUse");

    /// <summary>Scrolls the shown list down until it shows that item.</summary>
    protected static void ScrollTo(string id)
    {
        // At most ten scroll steps, with 0.3 s after each; if the item never shows, the loop
        // simply stops.
        for (int i = 0; i < 10 && !Array.Exists(Shown(), x => x == id); i++)
        {
            Host.Step("click DelusionInventory.ScrollDownList");
            Host.Run(0.3f);
        }
    }

    public void Dispose()
    {
        StandInHost.Reset();
        // Deletes recursively; the folder exists only if the test wrote something.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
