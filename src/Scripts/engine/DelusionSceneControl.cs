/*
 * Drives scene changes for the game as a persistent singleton. At boot it loads an audio scene and
 * the menu additively. Later switches unload the active scene behind a full-screen fade and then
 * load the next scene additively. Each tracked load reports back through OnLoadOperationComplete,
 * which makes the newest scene active, sets the game state and camera, loads saved data, fades the
 * screen back in and raises OnSceneSwitch. The isFading flag holds a switch until any running fade
 * ends, and sceneSwitchDelay drops repeat switch requests for one real-time second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Events;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using Random = UnityEngine.Random;

public class DelusionSceneControl : MonoSingleton<DelusionSceneControl>
{
    //Scene Management
    [SerializeField] private Camera dummyCamera;

    /// <summary>
    /// Loads started by LoadSceneAndSetActive; only operations still in this list get activation, a
    /// state change and the fade-in when they complete.
    /// </summary>
    private List<AsyncOperation> _loadOperations;

    [Header("Scenes")]
    public string mainPlayScene = "DelusionMain";

    public string bootScene = "DelusionBoot";
    public string menuScene = "DelusionMenu";
    public string audioScene = "DelusionAudio";
    public string debugScene = "DelusionDebugScene";
    public string additiveDebugScene = "AdditiveDebugScene";

    /// <summary>
    /// Set when a tracked load starts and read when one completes, so with overlapping loads it
    /// holds the most recently requested name.
    /// </summary>
    string currentSceneName = string.Empty;

    [Header("UI Elements")]
    public GameObject rotatingIcon;

    public GameObject loadScreenCanvas;
    public CanvasGroup faderCanvasGroup;
    bool isFading;
    bool sceneSwitchDelay;

    public float setFadeDuration = 1f;

    //Public Events
    public EventSceneSwitch OnSceneSwitch = new EventSceneSwitch();

    //LAUNCH---------------------------------------------------------------------------------------------------------------

    public override void Init()
{
    base.Init();
    Debug.Log(name + "Init!");
    _loadOperations = new List<AsyncOperation>();

    DontDestroyOnLoad(dummyCamera.gameObject);
    BootGame();
}

    //MANAGE CAMERAS
    public void SetDummyCameraActive(bool active)
    {
        dummyCamera.gameObject.SetActive(active);
    }

    //LOAD----------------------------------------------------------------------------------------------------------------
    public void BootGame()
    {
        // Starts fully opaque so the screen stays covered until the menu load completes and
        // AfterLoadAndFade fades it out.
        faderCanvasGroup.alpha = 1;
        // This load is not tracked, so its completion triggers no activation or state change.
        SceneManager.LoadSceneAsync(audioScene , LoadSceneMode.Additive);
        LoadSceneAndSetActive(menuScene);
    }

    IEnumerator DelayedAudioAdd()
    {
        yield return 0;
        if (!SceneManager.GetSceneByName(audioScene).isLoaded)
        {
            Debug.Log("No audio scene loaded");
            SceneManager.LoadSceneAsync(audioScene, LoadSceneMode.Additive);
        }
    }

    public void LoadAdditiveScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
            return;

         // Loads additively only if not already loaded; such loads are untracked and get no fade
         // or state change.
         if (!SceneManager.GetSceneByName(sceneName).isLoaded)  
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive); 
    }

    //FADE AND SWITCH SCENES-------------------------------------------------------------------------------------------------

    public void FadeAndLoadScene(string sceneName )
    {
        if (sceneSwitchDelay)
            return;

        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();

        sceneSwitchDelay = true;
        StartCoroutine(ActivateSceneSwitchDelay());


        //Switch once a fade already running has ended
        DelusionManager.Instance.UpdateState(DelusionManager.GameState.SCENE_SWITCH);
        StartCoroutine(FadeAndSwitchScenes(sceneName));
    }

    IEnumerator ActivateSceneSwitchDelay()
    {
        yield return new WaitForSecondsRealtime(1);
        sceneSwitchDelay = false;

    }

    IEnumerator FadeAndSwitchScenes(string sceneName)
    {
        // Waits out any fade in progress so this fade does not start while another is moving the
        // alpha.
        while (isFading)
            yield return null;
        loadScreenCanvas.SetActive(true);
        rotatingIcon.SetActive(true);
        yield return StartCoroutine(Fade(1f, setFadeDuration));
        // Unloads by build index whatever scene is active, which after a tracked load is the scene
        // that load made active.
        yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);

        SetDummyCameraActive(true);

        //Manage and wait for scene loading
        LoadSceneAndSetActive(sceneName);
        
    }

    public void LoadSceneAndSetActive(string levelName)
    {


        AsyncOperation ao = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        if (ao == null)
        {
            Debug.LogError("[SceneControl] Unable to load level " + levelName);
            return;
        }

        ao.completed += OnLoadOperationComplete;
        _loadOperations.Add(ao);
        currentSceneName = levelName;

    }

    void OnLoadOperationComplete(AsyncOperation ao)
    {
        if (_loadOperations.Contains(ao))
        {
            _loadOperations.Remove(ao);
            // The last scene in the loaded list becomes active, so newly created objects are
            // placed in it.
            SceneManager.SetActiveScene(
                SceneManager.GetSceneAt(
                    SceneManager.sceneCount - 1));

            if (currentSceneName == menuScene)
            {
                DelusionManager.Instance.UpdateState(DelusionManager.GameState.PREGAME);
                SetDummyCameraActive(true);
            }
            else
            {
                DelusionManager.Instance.UpdateState(DelusionManager.GameState.RUNNING);
                SetDummyCameraActive(false);
            }


            StartCoroutine(AfterLoadAndFade());
        }
        
        // These two calls run for every operation passed in, whether or not it was tracked.
        DelusionSave.Instance.Load();

        DelusionManager.Instance.StartGame_AfterLoad();

        Debug.Log("Load Complete.");
    }

    IEnumerator AfterLoadAndFade()
    {

        yield return StartCoroutine(Fade(0f, setFadeDuration));

        rotatingIcon.SetActive(false);
        loadScreenCanvas.SetActive(false);

        if (OnSceneSwitch!=null)
        {            OnSceneSwitch.Invoke(currentSceneName);
        }

        

    }

    IEnumerator Fade(float finalAlpha, float fadeDuration)
    {
        isFading = true;
        loadScreenCanvas.SetActive(true);
        faderCanvasGroup.blocksRaycasts = true;

        // Speed is alpha distance per second of fadeDuration, but each frame's step is that speed
        // times a tenth of the real time since the fade began, so steps grow as it runs. Example:
        // 0 to 1 over 1 s gives speed 1, and a frame 0.5 s in moves alpha by 0.05. Real time keeps
        // a zero timeScale from freezing the fade.
        float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;
        float timeNow = Time.realtimeSinceStartup;
        while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha))
        {
            float timeSinceStart = Time.realtimeSinceStartup - timeNow;
            timeSinceStart = timeSinceStart / 10;
            faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha,
                fadeSpeed * timeSinceStart);
            yield return null;
        }

        isFading = false;
        faderCanvasGroup.blocksRaycasts = false;
    }
}
