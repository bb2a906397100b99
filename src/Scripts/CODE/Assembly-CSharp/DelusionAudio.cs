/*
 * Plays game sounds through a shared AudioSource. Each AudioClipBox writes its mixer group,
 * spatial blend, falloff, and randomized pitch, volume and start time onto the given source, then
 * fires one random clip. Because these settings stay on the shared source, they carry into later
 * plays, including plain clips. A separate source plays the spell-casting sound, started and
 * stopped on demand.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class AudioClipBox
{
    [Tooltip("clip is selected at random")]
    public AudioClip[] audioClips;

    [Tooltip("spatial blend. 1=3D 0=2D")]
    public bool is2D;

    [Tooltip("mixer group. Leave blank to use audioSource default")]
    public AudioMixerGroup mixerGroup;

    [Tooltip("pitch multiplier")]
    public Vector2 pitchRange = Vector2.one;

    [Tooltip("volume 0-1")]
    public Vector2 volumeRange = Vector2.one;

    [Tooltip("start time in seconds")]
    public Vector2 startTimeRange = Vector2.zero;

    [Tooltip("min falloff distance")]
    public float falloffMin = 1f;

    [Tooltip("max falloff distance")]
    public float falloffMax = 20f;

    public void Play(AudioSource aSrc)
    {
        // With no mixer group set, the source keeps the group it already had, which may be one
        // left by an earlier box.
        if (mixerGroup)
        {
            aSrc.outputAudioMixerGroup = mixerGroup;
        }
        aSrc.spatialBlend = ((!is2D) ? 1f : 0f);
        aSrc.minDistance = falloffMin;
        aSrc.maxDistance = falloffMax;
        // Each range is sampled between x and y inclusive, and the defaults give pitch 1, volume 1
        // and start time 0.
        aSrc.pitch = UnityEngine.Random.Range(pitchRange.x, pitchRange.y);
        aSrc.volume = UnityEngine.Random.Range(volumeRange.x, volumeRange.y);
        aSrc.time = UnityEngine.Random.Range(startTimeRange.x, startTimeRange.y);
        // The integer Range excludes its maximum, so the index runs from 0 to Length-1, and the
        // array needs at least one clip.
        aSrc.PlayOneShot(audioClips[UnityEngine.Random.Range(0, audioClips.Length)]);
    }
}

public class DelusionAudio : MonoSingleton<DelusionAudio>
{
    [Header("AudioSource")]
    public AudioSource constantAudioSource;

    [Header("Looping Audio Sources")]
    public AudioSource spellCast;

    [Header("Player Audio Clips")]
    public AudioClipBox jump;

    public AudioClipBox sprint;

    public AudioClipBox spellTeleport;

    [Header("Menu Audio Clips")]
    public AudioClipBox menuBack;

    public AudioClipBox menuClick;

    [Header("Inventory Audio Clips")]
    public AudioClipBox inventory;

    public AudioClipBox itemClose;

    public AudioClipBox pageBack;

    public AudioClipBox pageTurn;

    public AudioClipBox cancelSpell;

    [Header("Item Audio Clips")]
    public AudioClipBox coinJingle;

    public AudioClipBox potionDrink;

    public AudioClipBox unlock;

    public AudioClipBox locked;

    public AudioClipBox glimmerGet;

    [Header("Weapon Audio Clips")]
    public AudioClipBox outOfBreath;

    public AudioClipBox weaponSwitch;

    public AudioClipBox weaponSlash;

    public AudioClipBox weaponClash;

    public AudioClipBox weaponDraw;

    public AudioClipBox bowDraw;

    public AudioClipBox bowFire;

    public AudioClipBox cwkTransform;

    public AudioClipBox cwkGunFire;

    [Header("Other Clips")]
    public AudioClipBox boneCrunch;
    
    public AudioClipBox earthQuake;

    public void PlayAudio(AudioClip clip)
    {
        // Plays with whatever pitch, volume and group the last AudioClipBox left on this source.
        constantAudioSource.PlayOneShot(clip);
    }

    public void PlayAudio(AudioClipBox clipBox)
    {
        clipBox.Play(constantAudioSource);
    }

    /// <summary>
    /// Starts or stops the spellCast source's own clip, unlike the one-shot plays above.
    /// </summary>
    public void SpellCasting(bool start)
    {
        if (start)
        {
            spellCast.Play();
            return;
        }
        spellCast.Stop();
    }
}
