/*
 * Holds the player's options in a serializable GameSettings object and stores it as one JSON
 * string in PlayerPrefs. It pushes those options out to the screen, quality settings, audio mixer,
 * post-processing profile and menu controls. Public Set and Toggle handlers change one field and
 * call SaveSettings, which writes the JSON and then RefreshSettings; LoadSettings reads the JSON
 * and refreshes the same way. RefreshSettings runs each Apply method and raises OnSettingsChanged.
 * Resolution changes apply at once but revert after five real-time seconds unless KeepResolution
 * is called first, and DrunkFilters scales several post effects by an integer strength.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Audio;

/// <summary>
/// Field initialisers are the values a new GameSettings starts with, which DefaultSettings relies
/// on; JsonUtility serialises the public fields.
/// </summary>
[Serializable]
public class GameSettings
{
    public DelusionLanguage currentLanguage;
    public int currentResWidth;
    public int currentResHeight;

    /// <summary>
    /// Stored on the colour-grading scale, ten times the brightness slider value.
    /// </summary>
    public float brightness;


    public bool invertY;
    public bool isFullscreen = true;
    public bool vSynch = true;

    public int targetFrameRate = 120;

    public float lookSensitivity = 1.5f;
    public float defaultFieldOfView = 60f;

    /// <summary>
    /// Linear gain; ApplyMusicVolume and ApplyEffectsVolume clamp it to 0..1 before converting to
    /// decibels.
    /// </summary>
    public float musicVolume = 0.6f;
    public float effectsVolume = 0.6f;

    public bool wobblyGraphics = true;
    public bool wobblyTextures = true;
    public bool retroResolution = true;
}


[Serializable]
public class DelusionSettings : MonoSingleton<DelusionSettings>
{
    public GameSettings settings;
    public AudioMixer masterMixer;
    public PostProcessVolume volume;
    /// <summary>
    /// Effect overrides fetched from the volume's profile by TryGetEffectsSettings.
    /// </summary>
    ColorGrading colorGrading;
    RetroPostProcessEffect retroEffects;
    MotionBlur motionBlur;
    Bloom bloom;
    LensDistortion lensDistortion;
    DepthOfField depthOfField;

    public Slider brightnessSlider, sensitivitySlider, fovSlider, musicVolSlider, effectsVolSlider;
    public Text brightnessNUM, sensitivityNUM, fovNUM, musicVolNUM, effectsVolNUM;
    public Toggle fullScreenToggle;
    public Toggle vSynchToggle, invertYToggle;
    public Toggle wobblyGraphics, wobblyTextures, retroResolution;
    /// <summary>
    /// Distinct width-height pairs built from Screen.resolutions by ResolutionStartup.
    /// </summary>
    Resolution[] resolutions;

    public Resolution newResolution;
    /// <summary>
    /// Screen resolution captured before a change, restored by RevertResolution.
    /// </summary>
    public Resolution oldResolution;

    public Dropdown resolutionDropdown;
    public GameObject resolutionButtonPrefab;
    public GameObject resButtonParent;

    public ButtonResolution resMenuButton;

    public override void Init()
    {
        base.Init();

        // Effect overrides are fetched first so the Apply methods run by LoadSettings can reach
        // them; LoadSettings then replaces the whole settings object from saved JSON or defaults.
        TryGetEffectsSettings();

        ResolutionStartup();

        LoadSettings();
    }

    void TryGetEffectsSettings()
    {
        if (volume != null && volume.profile!=null)
        {
            volume.profile.TryGetSettings(out colorGrading);
            volume.profile.TryGetSettings(out retroEffects);
            volume.profile.TryGetSettings(out motionBlur);
            volume.profile.TryGetSettings(out bloom);
            volume.profile.TryGetSettings(out lensDistortion);
            volume.profile.TryGetSettings(out depthOfField);
        }
    }

    public event Action OnSettingsChanged;

    public void OnMenuEnabled()
    {
        Debug.Log("OnMenuEnabled");
        LoadSettings();
        // The button shows the resolutions entry matching the current screen size, or a zero-sized
        // Resolution if none matches.
        resMenuButton.resolution = FindResolution(settings.currentResWidth, settings.currentResHeight);
        resMenuButton.GenerateText();
        DelusionTextFiles.Instance.RefreshText();
    }

    public void SaveSettings()
    {
        SavePlayerPrefsData();
        RefreshSettings();
    }

    public void LoadSettings()
    {
        GetPlayerPrefsData();
        RefreshSettings();
    }

    /// <summary>
    /// Every option is applied in turn from settings, and OnSettingsChanged subscribers are told
    /// only after all controls and effects reflect the new values.
    /// </summary>
    public void RefreshSettings()
    {
        Application.targetFrameRate = settings.targetFrameRate;

        ApplyFullscreen();
        ApplyVsynch();
        ApplyInvertY();
        ApplyBrightness();
        ApplyMouseSensitivity();
        ApplyMusicVolume();
        ApplyEffectsVolume();
        ApplyFOV();
        ApplyWobblyGraphics();
        ApplyWobblyTextures();
        ApplyRetroResolution();

        if (OnSettingsChanged != null)
            OnSettingsChanged();
    }

    public void DefaultSettings()
    {
        // A fresh GameSettings resets every field to the class defaults before English is set and
        // the result saved.
        settings = new GameSettings();
        SetLanguageEnglish();
        SaveSettings();
    }

    void GetPlayerPrefsData()
    {
        // Saved JSON replaces settings outright; with no key, defaults are created and saved.
        if (PlayerPrefs.HasKey("DelusionSettings"))
        {
            string jsonData ;
            jsonData =PlayerPrefs.GetString("DelusionSettings");
            settings = JsonUtility.FromJson<GameSettings>(jsonData);
            return;
        }
        CheckFullscreen();
        DefaultSettings();
    }

    void SavePlayerPrefsData()
    {
        string jsonData;
        jsonData =JsonUtility.ToJson( settings);
        PlayerPrefs.SetString("DelusionSettings", jsonData);
        PlayerPrefs.Save();
    }

    int ReturnLanguagesAmt()
    {
        // Highest index when DelusionLanguage values run 0, 1, 2 and so on: with three values this
        // returns 2.
        return Enum.GetValues(typeof(DelusionLanguage)).Length - 1;
    }

    public void SetLanguageEnglish()
    {
        settings.currentLanguage = DelusionLanguage.English;
        DelusionTextFiles.Instance.ParseAllData();
    }

    public void ChangeLanguageRight()
    {
        Debug.Log("Old Language: " + settings.currentLanguage);
        // Cycles forward and wraps: with highest index 2, stepping right from 2 gives 3, which
        // exceeds it and becomes 0.
        int newDir = (int) settings.currentLanguage + 1;
        
        if (newDir > ReturnLanguagesAmt())
            newDir = 0;

        settings.currentLanguage = (DelusionLanguage) newDir;

        DelusionTextFiles.Instance.ParseAllData();

        SaveSettings();
    }

    public void ChangeLanguageLeft()
    {
        int newDir = (int) settings.currentLanguage - 1;

        // Stepping left from 0 wraps round to the highest index.
        if (newDir < 0)
            newDir = ReturnLanguagesAmt();

        settings.currentLanguage = (DelusionLanguage) newDir;
        DelusionTextFiles.Instance.ParseAllData();
        SaveSettings();
    }

    void CheckFullscreen()
    {
        if (Screen.fullScreen)
        {
            settings.isFullscreen = true;
            fullScreenToggle.isOn = true;

        }
        else
        {
            settings.isFullscreen = false;
            fullScreenToggle.isOn = false;
        }


    }


    public void FillResolutionPanel()
    {
        // Each call instantiates one new button per entry in resolutions under resButtonParent.
        if (resolutions == null)
            return;
        for (int i = 0; i < resolutions.Length; i++)
        {
            GameObject resolutionButtons = Instantiate(resolutionButtonPrefab, transform.position, transform.rotation);
            // Passing false for worldPositionStays lets the button take its placement from the
            // parent instead of keeping the instantiate position.
            resolutionButtons.transform.SetParent(resButtonParent.transform, false);
            ButtonResolution resolutionButtonScript = resolutionButtons.GetComponent<ButtonResolution>();
            resolutionButtonScript.resolution = resolutions[i];
            resolutionButtonScript.GenerateText();
        }
    }

    bool CheckResolutionIsValid()
    {
        // A current resolution under 10 pixels on either side counts as invalid, and
        // ResolutionStartup then falls back to the display's native size.
        if (Screen.currentResolution.width <10 || Screen.currentResolution.height < 10)
        {
            return false;
        }
        else
            return true;
        
        
        
    }

    void ResolutionStartup()
    {
        if (!CheckResolutionIsValid())
        {
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, Screen.fullScreen);
        }

        // Only width and height are copied, so entries differing just in refresh rate become equal
        // and Distinct collapses them; 1920x1080 at 60 Hz and at 144 Hz leave one entry.
        resolutions = Screen.resolutions.Select(resolution => new Resolution
            {width = resolution.width, height = resolution.height}).Distinct().ToArray();


        for (int i = 0; i < resolutions.Length; i++)
        {
            // Records the entry equal to the current window size into settings; if none matches,
            // the stored values are left unchanged.
            if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
            {
                Debug.Log("Resolution Match Found" + resolutions[i].ToString());
                settings.currentResWidth = resolutions[i].width;
                settings.currentResHeight = resolutions[i].height;
            }
        }



    }

    Resolution FindResolution( int width , int height   )
    {
        Resolution newRes = new Resolution();

        // Builds the list on demand if startup has not run or found nothing.
        if (resolutions == null)
            ResolutionStartup();

        if (resolutions.Length<1)
            ResolutionStartup();


        for (int i = 0; i < resolutions.Length; i++)
        {
            // Matching compares against the current screen size; when nothing matches, the default
            // Resolution with zero width and height is returned.
            if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
            {
                newRes = resolutions[i];
            }
        }

        return newRes;

    }

    public void SetResolution(Resolution newRes)
    {

        // Cancels a confirmation timer still running from an earlier change, so only the newest
        // change can auto-revert; this also stops any other coroutine on this component.
        StopAllCoroutines();


        oldResolution = Screen.currentResolution;



        SetResolutionInstant(newRes);

        DelusionMenu.Instance.ActivateConfirm_ChangeResolution();
        // If neither KeepResolution nor RevertResolution stops this within five real-time seconds,
        // TimerFinished closes the prompt and reverts.
        StartCoroutine(WaitForFiveSeconds());


    }

    void SetResolutionInstant(Resolution newRes)
    {
        newResolution = newRes;
        Debug.Log("setting new resolution: " + newRes.ToString());
        Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);

    }


    IEnumerator WaitForFiveSeconds()
    {
            yield return new WaitForSecondsRealtime(5);
            TimerFinished();

    }

    void TimerFinished()
    {
        //Cancel confirm menu
        if (DelusionMenu.Instance.confirmScreenActive)
        {
            DelusionMenu.Instance.DeactivateConfirmScreen();
        }

        RevertResolution();
    }

    public void RevertResolution()
    {
        Screen.SetResolution(oldResolution.width, oldResolution.height, Screen.fullScreen);
        StopAllCoroutines();

    }


    public void KeepResolution()
    {
        // Only the accepted size goes into settings; it reaches PlayerPrefs with the next
        // SaveSettings.
        settings.currentResWidth = newResolution.width;
        settings.currentResHeight = newResolution.height;
        StopAllCoroutines();
    }

    


    public void ToggleFullscreen()
    {
        if (settings.isFullscreen)
        {
            settings.isFullscreen = false;

        }
        else
        {
            settings.isFullscreen = true;
        }

        SaveSettings();
    }

    void ApplyFullscreen()
    {

        Screen.fullScreen = settings.isFullscreen;
        if (fullScreenToggle != null)
        {
            Debug.Log("fullScreenToggle.isOn:" + fullScreenToggle.isOn);
            // Setting without notify syncs the toggle to the stored value without raising its
            // value-changed event; the other Apply methods do the same.
            fullScreenToggle.SetIsOnWithoutNotify(settings.isFullscreen);
        }
        

    }

    public void ToggleVSynch()
    {
        if (settings.vSynch)
        {
            settings.vSynch = false;
        }
        else
        {
            settings.vSynch = true;
        }

        SaveSettings();

    }

    void ApplyVsynch()
    {
        if (settings.vSynch)
        {
            // One vertical-blank wait per frame when on; with 0, the Application.targetFrameRate
            // set in RefreshSettings caps the frame rate.
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }

        vSynchToggle.SetIsOnWithoutNotify(settings.vSynch);
    }

    public void ToggleInvertY()
    {
        if (settings.invertY)
        {
            settings.invertY = false;
        }
        else
        {
            settings.invertY = true;
        }

        SaveSettings();
    }

    void ApplyInvertY()
    {
        invertYToggle.SetIsOnWithoutNotify(settings.invertY);
    }

    public void SetBrightness()
    {
        // The slider holds a tenth of the stored brightness: slider 0.5 stores 5, and
        // ApplyBrightness multiplies by 0.1 to put the slider back at 0.5.
        float newBrightness = brightnessSlider.value * 10;
        settings.brightness = newBrightness;

        SaveSettings();
    }

    public void ApplyBrightness()
    {
        if (colorGrading==null)
            TryGetEffectsSettings();
        
        colorGrading.brightness.value = settings.brightness;
        float sliderValue = settings.brightness * 0.1f;
        brightnessSlider.SetValueWithoutNotify(sliderValue);
        brightnessNUM.text = settings.brightness.ToString();
    }

   

    public void SetMouseSensitivity()
    {
        // The slider holds ten times the stored sensitivity: slider 15 stores the default 1.5, and
        // ApplyMouseSensitivity writes 15 back.
        float newSens = sensitivitySlider.value * 0.1f;
        settings.lookSensitivity = newSens;

        SaveSettings();
    }

    public void ApplyMouseSensitivity()
    {
        var returnLook = settings.lookSensitivity * 10;
        sensitivitySlider.SetValueWithoutNotify(returnLook);
        sensitivityNUM.text = settings.lookSensitivity.ToString();
    }


    public void SetEffectsVolume()
    {
        // Slider 0.1 stores 0.5. Apply then clamps it to 0..1, sends Log10(0.5)*20, about -6 dB,
        // to the mixer's effectsVolume parameter and returns the slider to 0.1. Any slider value
        // above 0.2 stores more than 1 and is clamped to 1, which is 0 dB.
        float newVol = effectsVolSlider.value * 5;
        settings.effectsVolume = newVol;


        SaveSettings();
    }

    void ApplyEffectsVolume()
    {
        settings.effectsVolume = Mathf.Clamp(settings.effectsVolume, 0f, 1f);
        masterMixer.SetFloat("effectsVolume", Mathf.Log10(settings.effectsVolume) * 20f);
        var returnSlider = settings.effectsVolume * 0.2f;
        effectsVolSlider.SetValueWithoutNotify(returnSlider);
    }


    public void SetMusicVolume()
    {
        float newVol = musicVolSlider.value * 5;
        settings.musicVolume = newVol;


        SaveSettings();
    }

    void ApplyMusicVolume()
    {
        // Same linear-to-decibel mapping as effects volume: the default 0.6 gives about -4.4 dB.
        settings.musicVolume = Mathf.Clamp(settings.musicVolume, 0f, 1f);
        masterMixer.SetFloat("musicVolume", Mathf.Log10(settings.musicVolume) * 20f);
        var returnSlider = settings.musicVolume * 0.2f;
        musicVolSlider.SetValueWithoutNotify(returnSlider);
    }


    public void SetFOV()
    {
        float newAmt = fovSlider.value;
        settings.defaultFieldOfView = newAmt;


        SaveSettings();
    }

    void ApplyFOV()
    {
        var returnSlider = settings.defaultFieldOfView;
        fovSlider.SetValueWithoutNotify(returnSlider);
        fovNUM.text = settings.defaultFieldOfView.ToString();
    }

    public void SetWobblyGraphics()
    {
        if (settings.wobblyGraphics)
        {
            settings.wobblyGraphics = false;

        }
        else
        {
            settings.wobblyGraphics = true;
        }

        SaveSettings();
    }

    void ApplyWobblyGraphics()
    {
        wobblyGraphics.SetIsOnWithoutNotify(settings.wobblyGraphics);
    }

    public void SetWobblyTextures()
    {
        if (settings.wobblyTextures)
        {
            settings.wobblyTextures = false;
        }
        else
        {
            settings.wobblyTextures = true;
        }

        SaveSettings();
    }

    void ApplyWobblyTextures()
    {
        wobblyTextures.SetIsOnWithoutNotify(settings.wobblyTextures);
    }

    public void SetRetroResolution()
    {
        if (settings.retroResolution)
        {
            settings.retroResolution = false;
        }
        else
        {
            settings.retroResolution = true;
        }

        SaveSettings();
    }

    void ApplyRetroResolution()
    {
        if (retroEffects==null)
        {
            TryGetEffectsSettings();

        }

        // Retro mode enables the effect with PixelScale 2; turning it off disables the effect and
        // sets the scale back to 1.
        retroEffects.enabled.value = settings.retroResolution;
        if (settings.retroResolution)
        {
            retroEffects.PixelScale.value = 2;
        }
        else
        {
            retroEffects.PixelScale.value = 1;
        }

        retroResolution.SetIsOnWithoutNotify(settings.retroResolution);
    }

    public void DrunkFilters(int amount)
    {
        if (motionBlur==null||bloom==null||lensDistortion==null||depthOfField==null)
        {
            TryGetEffectsSettings();
        }

        // Zero or negative strength switches the four effects off and leaves their intensity
        // values as they were.
        if (amount<1)
        {
            
               motionBlur.enabled.value = false;
                bloom.enabled.value = false;
                lensDistortion.enabled.value = false;
                depthOfField.enabled.value = false;

        }
        else
        {
            motionBlur.enabled.value = true;
            bloom.enabled.value = true;
            lensDistortion.enabled.value = true;
            depthOfField.enabled.value = true;
            // Base values scale with strength: amount 2 gives bloom 20, lens distortion 20,
            // motion-blur samples 20 and focus distance 8 / 2 = 4, so focus moves closer as
            // strength rises.
            int newBloom = 10;
            int newSampleCount = 10;
            int newDistortion = 10;
            float newDOF =8;

                 bloom.intensity.value = newBloom * amount;
                 lensDistortion.intensity.value = newDistortion * amount;
                 depthOfField.focusDistance.value = newDOF / amount;
                 motionBlur.sampleCount.value = newSampleCount * amount;

        }
    }



}
