// The host's scene builders: what Unity's scene files hold for the game to run, for the scenes that
// DelusionSceneControl names. The boot scene holds the game's singletons; the main and debug scenes hold the
// player, its HUD and the world. Inspector references are filled by Placeholders, data from src/Assets/Resources.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the game's scenes on demand. Start registers the scene names and hands Build to the host
/// before loading the boot scene. Build fills the boot scene with one object per singleton type
/// under a shared root, plus input, text data and UI parts. It fills the main and debug scenes with
/// the player, a HUD, a scenery camera and a world object that the WorldBuilders delegates
/// populate. In both builders, explicit wiring comes first and Placeholders.Fill last, so Fill only
/// supplies references that are still null.
/// </summary>
public static class DelusionScenes
{
    /// <summary>
    /// Build has cases only for Boot, Main and Debug, so Audio, Menu and AdditiveDebug load with
    /// nothing built here.
    /// </summary>
    public const string Boot = "DelusionBoot", Audio = "DelusionAudio", Menu = "DelusionMenu",
        Main = "DelusionMain", Debug = "DelusionDebugScene", AdditiveDebug = "AdditiveDebugScene";

    /// <summary>Builds the world objects of the main and debug scenes after the player (later jobs add theirs).</summary>
    public static Action<GameObject> WorldBuilders;

    /// <summary>
    /// A multicast delegate invokes its handlers in the order they were added, so WorldPlayer.Build
    /// runs on the world object first and WorldEnemies.Build runs last.
    /// </summary>
    static DelusionScenes()
    {
        WorldBuilders += WorldPlayer.Build;
        WorldBuilders += WorldPickups.Build;
        WorldBuilders += WorldCore.Build;
        WorldBuilders += WorldCharacter.Build;
        WorldBuilders += WorldTimeAndPlace.Build;
        WorldBuilders += WorldDialogue.Build;
        WorldBuilders += WorldInventory.Build;
        WorldBuilders += WorldObjects.Build;
        WorldBuilders += WorldEnemies.Build;
    }

    /// <summary>Starts the game as Unity does: registers the scenes and loads the boot scene.</summary>
    public static void Start()
    {
        // Clearing first keeps a repeated Start from listing each scene twice.
        StandInHost.BuildScenes.Clear();
        StandInHost.BuildScenes.AddRange(new[] { Boot, Audio, Menu, Main, Debug, AdditiveDebug });
        // The builder and the animator hook are set before the first LoadScene call.
        StandInHost.SceneBuilder = Build;
        StandInHost.AnimatorParameterSet = Host.Transition;
        SceneManager.LoadScene(Boot);
    }

    static void Build(string scene)
    {
        switch (scene)
        {
            case Boot: BuildBoot(); break;
            // The main and debug scenes share one builder, so both get the same player, HUD and
            // world.
            case Main: case Debug: BuildPlayScene(); break;
        }
    }

    /// <summary>The game's singletons, in the order their Init calls need one another.</summary>
    static readonly Type[] Singletons =
    {
        typeof(DelusionSettings), typeof(DelusionTextFiles), typeof(DelusionItemDatabase), typeof(DelusionInput),
        typeof(DelusionSave), typeof(DelusionQuest), typeof(DelusionStats), typeof(DelusionBuffs), typeof(DelusionInventory),
        typeof(DelusionEquipment), typeof(DelusionTasks), typeof(DelusionRegions), typeof(DelusionDayNight),
        typeof(DelusionAudio), typeof(DelusionMusic), typeof(DelusionNote), typeof(DelusionMenu), typeof(DelusionCharPanels),
        typeof(DelusionBooks), typeof(DelusionDiceRoll), typeof(DelusionDialogueNEW), typeof(DelusionAlchemy),
        typeof(DelusionPlayerActions), typeof(DelusionPlayerWeapons), typeof(DelusionPlayerSpell), typeof(DelusionGUI),
        typeof(DelusionManager), typeof(DelusionCinematics), typeof(DelusionSceneControl),
    };

    static void BuildBoot()
    {
        var root = new GameObject("DelusionGame");
        // Each object is named after its type, and later lookups rely on that name:
        // Find("DelusionInput") here and Find(owner.Name) in the parts loop.
        foreach (var type in Singletons) new GameObject(type.Name).AddComponent(type).transform.SetParent(root.transform, false);
        new GameObject("EventSystem").AddComponent<EventSystem>().transform.SetParent(root.transform, false);

        var input = root.transform.Find("DelusionInput").gameObject;
        var playerInput = input.AddComponent<PlayerInput>();
        playerInput.actions = new DelusionInputAsset().asset;
        // Input starts on the UI action map, the map the boot scene's menus use.
        playerInput.defaultActionMap = "UI";
        input.GetComponent<DelusionInput>().playerInput = playerInput;
        input.GetComponent<DelusionInput>().controls = playerInput.actions;

        var texts = root.GetComponentInChildren<DelusionTextFiles>();
        texts.generalTextData_allLanguages = Text("Text/GeneralText");
        texts.taskData_allLanguages = Text("Text/TaskData");
        texts.bookData_allLanguages = Text("Text/BookData");
        var items = root.GetComponentInChildren<DelusionItemDatabase>();
        items.textDatabaseMaster = Text("Items/ItemDatabaseMaster");
        items.textItemDescriptions_English = Text("Items/ItemDescriptions_English");
        items.alchemyComboData = Text("Items/AlchemyCombos");

        // These builders run before Fill, so the fields they set are no longer null and Fill
        // leaves them as they are.
        WorldCharacter.BuildJournal(root);
        WorldInventory.BuildJournal(root);
        WorldCore.BuildMenu(root);
        WorldDialogue.BuildBoot(root);
        var panels = root.GetComponentInChildren<DelusionCharPanels>();
        (panels.restPanel = new GameObject("restPanel")).AddComponent<RestPanel>().transform.SetParent(panels.transform, false);
        // the UI parts the singletons reference: the fade and flash canvases, the enemy's health bar, the save icon, ...
        foreach (var (owner, part) in new[] { (typeof(DelusionGUI), typeof(FadeCanvas)), (typeof(DelusionGUI), typeof(HUDFlashScript)),
            (typeof(DelusionGUI), typeof(EnemyHealthBar)), (typeof(DelusionSave), typeof(SaveIcon)), (typeof(DelusionSettings), typeof(ButtonResolution)),
            (typeof(DelusionBooks), typeof(MapUserInterface)), (typeof(DelusionBooks), typeof(ButtonCharCreation)), (typeof(DelusionPlayerSpell), typeof(SpellEffectActivator)) })
            Placeholders.Part(root.transform.Find(owner.Name), part);
        // Fill runs after the parts are added under their owners, so Near finds those game
        // components below each owner instead of leaving the fields empty.
        Placeholders.Fill(root);
        // This call comes after Fill, which gives startupLogosAnim a placeholder when it is still
        // null.
        StandInHost.AddStateBehaviour(root.GetComponentInChildren<DelusionCinematics>().startupLogosAnim, ScriptableObject.CreateInstance<CinematicComplete>());
    }

    static void BuildPlayScene()
    {
        // The player is built first, as its own root; the world builders receive only the world
        // object.
        var player = ScenePlayer.Build();

        var hud = new GameObject("HUDCanvas");
        var toggle = new GameObject("HUD_Toggle");
        toggle.transform.SetParent(hud.transform, false);
        var central = new GameObject("HUD_Central");
        central.transform.SetParent(toggle.transform, false);
        central.AddComponent<UseIconDisplay>();

        var landscape = new GameObject("Far_Landscape");
        var scenery = new GameObject("SceneryCamera");
        scenery.transform.SetParent(landscape.transform, false);
        scenery.AddComponent<Camera>();

        var world = new GameObject("World");
        world.AddComponent<SpawnPointManager>();
        world.AddComponent<WorldStartScript>();
        // The null-conditional call skips the step if no builder is subscribed; here the static
        // constructor has added nine.
        WorldBuilders?.Invoke(world);

        // Each root is filled on its own. Near searches only below the owner and up through its
        // parents, so a reference never resolves to a component in another root.
        foreach (var root in new[] { player, hud, landscape, world }) Placeholders.Fill(root);
        WorldEnemies.ClearTargets();
    }

    /// <summary>
    /// Resources.Load returns null when no asset exists at the path, and that null becomes the
    /// field's value.
    /// </summary>
    static TextAsset Text(string path) => Resources.Load<TextAsset>(path);
}
