/*
 * Plays looping ambient clips for each atmosphere type and crossfades between them as the player
 * enters and leaves trigger areas. AtmosphereAudio keeps a stack of the areas the player is inside
 * and makes the most recently entered one current. It reuses or adds AudioSource slots, and each
 * AtmosphereSource fades its own volume on unscaled time and stops once silent. The reverb level
 * and decay follow the current type's style, with the level smoothed toward its target on the
 * mixer. AtmosphereSource reads the static instance that Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class AtmosphereStyle
{
    public AudioClip clip;
    [Tooltip("audioSource volume scalar, 0-1")]
    public float vol;
    [Tooltip("reverb volume scalar, 0-1. Note: this is not a dry/wet; the reverb signal is added to the dry")]
    public float reverbVol;
    [Tooltip("reverb decay in seconds")]
    public float reverbDecay;
}

public class AtmosphereSource
{
    public AudioSource asrc;
    public AtmosphereType atype;
    public AtmosphereAudio daddy;
    public bool isOn;

    /// <summary>
    /// The value can overshoot past 0 or 1 by one frame's step; UpdateVolume clamps it, and FadeIn
    /// and FadeOut reset it into range.
    /// </summary>
    float f; // =0 fades out; =1 fades in
    float maxVol;
    bool fadingIn;

    /// <summary>
    /// At 0.5 per second, a full fade in or out takes 2 seconds.
    /// </summary>
    const float fadeRate = 1 / 2.0f;

    public AtmosphereSource(AudioSource audioSrc)
    {
        asrc = audioSrc;
        // Ignoring listener pause and using unscaled time keep the ambience fading and playing
        // while the game is paused.
        asrc.ignoreListenerPause = true;
        // A spatial blend of 0 plays the clip as 2D, at the same level wherever the listener is.
        asrc.spatialBlend = 0;
        asrc.loop = true;
        asrc.playOnAwake = false;
        daddy = AtmosphereAudio.instance;
        asrc.outputAudioMixerGroup = daddy.mixerGroup;

        isOn = false;
        f = 0;
        fadingIn = false;
    }
    public void StartAtmosphere(AtmosphereType a, AtmosphereStyle s)
    {
        atype = a;
        // The master volume is read only here, so a change to it reaches a source only when that
        // source next starts.
        maxVol = s.vol * daddy.masterVolume;
        asrc.clip = s.clip;
        asrc.Play();
        f = 0;
        UpdateVolume();
        isOn = true;
        fadingIn = true;
    }
    public void FadeIn()
    {
        f = Mathf.Clamp01(f);
        fadingIn = true;
    }
    public void FadeOut()
    {
        f = Mathf.Clamp01(f);
        fadingIn = false;
    }
    public void Update()
    {
        if (!isOn)
            return;

        if (fadingIn)
        {
            // Once f reaches 1, a fading-in source makes no further changes.
            if (f < 1)
            {
                f += Time.unscaledDeltaTime * fadeRate;
                UpdateVolume();
                return;
            }
        }
        else
        {
            f -= Time.unscaledDeltaTime * fadeRate;
            UpdateVolume();
            if (f <= 0)
            {
                asrc.Stop();
                // Marking the source off frees its slot for reuse by SetZone.
                isOn = false;
                return;
            }
        }
    }
    void UpdateVolume()
    {
        asrc.volume = Mathf.Clamp01(f) * maxVol;
    }
}

public class AtmosphereAudio : MonoBehaviour
{
    List<AtmosphereSource> srcs = new List<AtmosphereSource>();
    public AtmosphereStyle[] atmosphereDatabase;
    [Tooltip("AudioMixerGroup group which envnt audio routes out of")]
    public AudioMixerGroup mixerGroup;
    [Tooltip("AudioMixer with attached reverb effect. Used only to adjust reverb settings")]
    public AudioMixer mixer;
    public float masterVolume = 1;

    float reverbMixCurrent = 0;
    float reverbMixTarget = 0;
    float reverbSmoothVel;
    const float reverbSmoothTime = 1;

    AtmosphereType currentType;

    /// <summary>
    /// Entered areas in order; the last entry is the current one.
    /// </summary>
    List<AtmosphereType> triggersImInside;

    public static AtmosphereAudio instance;

    void Awake()
    {
        instance = this;
        triggersImInside = new List<AtmosphereType>();
    }
    void Update()
    {
        for (int i = 0; i < srcs.Count; i++)
            srcs[i].Update();

        if (!Mathf.Approximately(reverbMixCurrent, reverbMixTarget))
            SmoothReverb();
    }

    public void EnterZone(AtmosphereType a)
    {
        // Overlapping areas of the same type add duplicate entries, and each exit removes one of
        // them.
        triggersImInside.Add(a);
        SetZone(a);
    }
    void SetZone(AtmosphereType a)
    {
        int len = srcs.Count;
        currentType = a;

        for (int i = 0; i < len; i++)
        {
            // A source that is still on for this type, even one that is fading out, fades back in
            // instead of restarting its clip.
            if (srcs[i].atype == a && srcs[i].isOn)
            {
                srcs[i].FadeIn();
                FadeOut(i);
                SetReverb(atmosphereDatabase[(int)a].reverbVol, atmosphereDatabase[(int)a].reverbDecay);
                return;
            }
        }
        // hasnt entered it yet:
        for (int i = 0; i < len; i++)
        {
            // When no source plays this type, a stopped slot is reused before a new AudioSource is
            // added.
            if (!srcs[i].isOn)
            {
                SetAtmosphere(a, i);
                return;
            }
        }

        AddNewSource();
        int newI = srcs.Count - 1;
        SetAtmosphere(a, newI);
    }
    public void ExitZone(AtmosphereType a)
    {
        // Remove takes out the first matching entry. If entries remain, the last one becomes
        // current; if none remain, the current sound keeps playing.
        if (triggersImInside.Remove(a))
        {
            int newCount = triggersImInside.Count;
            if (newCount> 0)
            {
                SetZone(triggersImInside[newCount-1]);
            }
        }
        else
        {
            Debug.LogError("AtmosphereAudio: player just exited a trigger area, but none of the triggers they're in match the one they left. Curious.");
        }
    }

    void SetAtmosphere(AtmosphereType a, int aSrcIndex)
    {
        AtmosphereStyle s = atmosphereDatabase[(int)a];
        srcs[aSrcIndex].StartAtmosphere(a, s);
        // Every other source fades out, which leaves only the new one rising.
        FadeOut(aSrcIndex);

        SetReverb(s.reverbVol, s.reverbDecay);
    }

    void AddNewSource()
    {
        AudioSource asrc = gameObject.AddComponent<AudioSource>();
        srcs.Add(new AtmosphereSource(asrc));
    }

    void FadeOut(int exception)
    {
        int len = srcs.Count;
        for (int i = 0; i < len; i++)
        {
            if (i != exception)
                srcs[i].FadeOut();
        }
    }

    void SmoothReverb()
    {
        // SmoothDamp eases toward the target over about one second of unscaled time, starting from
        // the velocity that SetReverb reset.
        reverbMixCurrent = Mathf.SmoothDamp(reverbMixCurrent, reverbMixTarget, ref reverbSmoothVel, reverbSmoothTime, Mathf.Infinity, Time.unscaledDeltaTime);

        if (mixer)
            mixer.SetFloat("Reverb_Wet", Mathf.Lerp(-80, 0, reverbMixCurrent));
    }
    void SetReverb(float vol, float decay)
    {
        reverbMixTarget = vol;
        // Resetting the velocity makes each new target start smoothing from rest.
        reverbSmoothVel = 0;

        if (mixer)
            mixer.SetFloat("Reverb_Decay", decay);
    }
}
