// A1, A2: boot to the title menu and start a new game.
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootEndsTheLogoCinematicOnTheTitleMenu()
    {
        // A single frame starts the logo cinematic, putting both the menu and the game state into
        // their cinematic states.
        Host.Frame();
        Assert.Equal(DelusionGUI.MenuState.cinematic, DelusionGUI.Instance.menuState);
        Assert.Equal(DelusionManager.GameState.CINEMATIC, DelusionManager.Instance.CurrentGameState);
        // Three seconds let the cinematic run out, ending on the title menu with the game in its
        // pregame state.
        Host.Run(3f);
        Assert.Equal(DelusionGUI.MenuState.title, DelusionGUI.Instance.menuState);
        Assert.Equal(DelusionManager.GameState.PREGAME, DelusionManager.Instance.CurrentGameState);
    }

    [Fact]
    public void MenuKeySkipsTheLogoCinematic()
    {
        // Pressed during the cinematic, Menu goes straight to the title menu without the wait.
        Host.Step("Menu");
        Assert.Equal(DelusionGUI.MenuState.title, DelusionGUI.Instance.menuState);
    }

    [Fact]
    public void NewGameInSlotOneLoadsTheMainSceneWhereThePlayerMovesAndCreatesACharacter()
    {
        StartNewGame();
        Assert.Equal("DelusionMain", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        Assert.Equal(CharWorldState.InqCell, DelusionManager.Instance.GetWorldState());

        float start = Player.transform.position.z;
        // Half a second of forward input must move the player more than 1 m along +z, which shows
        // input reaches the player.
        Host.Step("Move 0 1");
        Host.Run(0.5f);
        Host.Step("Move 0 0");
        Assert.True(Player.transform.position.z > start + 1f);

        // Two more seconds bring up the creation book, and the game state becomes BOOK.
        Host.Run(2f);
        Assert.Equal(DelusionManager.GameState.BOOK, DelusionManager.Instance.CurrentGameState);
    }

    [Fact]
    public void TheBootSceneLoadedAgainKeepsOneOfEachSingletonAndTheGameGoesOn()
    {
        StartNewGame();
        // The live menu instance is kept to show that the boot scene loaded again does not replace
        // it.
        var gui = DelusionGUI.Instance;
        var errors = new List<string>();
        // Only log lines starting with "Exception" are collected.
        StandInHost.Log = l => { if (l.StartsWith("Exception")) errors.Add(l); };
        // An additive load keeps the main scene active and adds a second copy of every boot object
        // beside the first.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(DelusionScenes.Boot, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Host.Run(0.5f);
        Assert.Empty(errors);                              // the duplicates go without running their controls
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DelusionGUI>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DelusionSceneControl>());
        Assert.Same(gui, DelusionGUI.Instance);
        Assert.NotNull(DelusionManager.Instance);
        Assert.Equal("DelusionMain", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Menu still pauses the game, so the kept instances go on working.
        Host.Step("Menu");
        Assert.Equal(DelusionManager.GameState.PAUSED, DelusionManager.Instance.CurrentGameState);
    }
}
