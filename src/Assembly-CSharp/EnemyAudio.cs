/*
 * Plays an enemy's sound effects: one-shot clips picked at random from per-event arrays through
 * the AudioSource on the same object, plus an optional looping source turned on or off on enable
 * or by movement. Melee and damage sounds choose between metal and flesh clip sets by the
 * configured material, falling back when a set is empty. Awake has to run before any play call,
 * since PlayEnemyAudio uses the cached source.
 */
using UnityEngine;
using UnityEngine.Audio;

public class EnemyAudio : MonoBehaviour
{
    [Header("Audio")]
    AudioSource enemyAudio;
    public AudioSource constantEnemyAudio;
    /// <summary>
    /// Controls constantEnemyAudio: OnEnable starts it for PlaysAllTheTime and stops it for
    /// NoConstantAudio, and PlaysWhenMoving leaves it to movement-triggered calls.
    /// </summary>
    public enum ConstantAudio { NoConstantAudio, PlaysWhenMoving, PlaysAllTheTime }
    public ConstantAudio constantAudio;
    public enum AudioAttackType { Metal, Flesh }
    public AudioAttackType meleeWeaponMaterial;

    public AudioAttackType armourMaterial;

    [Header("Melee Attack Clips")]
    public AudioClip[] audioAttack_Blade;
    public AudioClip[] audioStrongAttack_Blade;
    public AudioClip[] audioAttack_Flesh;
    public AudioClip[] audioStrongAttack_Flesh;
   

    [Header("Armour")]
    public AudioClip[] audioDamage_Metal;
    public AudioClip[] audioDamage_Flesh;

    [Header("General")]
    public AudioClip[] audioAlert;
    public AudioClip[] audioDie;
    public AudioClip[] audioTaunt;

    [Header("Ranged")]
    public AudioClip[] audioBowStart;
    public AudioClip[] audioBowFire;

    public AudioClip[] audioSpellStart;
    public AudioClip[] audioSpellFire;

    private void Awake()
    {
        if (enemyAudio == null) { enemyAudio = GetComponent<AudioSource>(); }
    }

    private void Start()
    {

    }

    private void OnEnable()
    {
        if (constantAudio == ConstantAudio.PlaysAllTheTime)
        {

            ToggleConstantAudio(true, false);
        }
        else if (constantAudio == ConstantAudio.NoConstantAudio)
        {
            ToggleConstantAudio(false, false);
        }

        if (enemyAudio != null)
        {
            enemyAudio.enabled = true;
        }
    }

    /// <summary>
    /// Movement-triggered calls act only for PlaysWhenMoving enemies, while calls with
    /// triggeredByMovement false act in every mode.
    /// </summary>
    public void ToggleConstantAudio(bool isActive, bool triggeredByMovement)
    {
        if (constantEnemyAudio == null) { return; } // no audio source

        if (constantAudio == ConstantAudio.PlaysWhenMoving && triggeredByMovement == true)
        {
            ToggleConstantAudioLogic(isActive);
        } else if (triggeredByMovement == false)
        {
            ToggleConstantAudioLogic(isActive);
        }
    }

    /// <summary>
    /// Stopping disables the AudioSource but leaves its GameObject active; starting reactivates the
    /// object in case it was switched off.
    /// </summary>
    private void ToggleConstantAudioLogic(bool isActive)
    {
        if (constantEnemyAudio == null) { return; }
        if (isActive == true)
        {
            constantEnemyAudio.gameObject.SetActive(true);
            constantEnemyAudio.enabled = true;
            constantEnemyAudio.Play();
        }
        else
        {
            constantEnemyAudio.Stop();
            constantEnemyAudio.enabled = false;
        }
    }

    /// <summary>
    /// False for a null or empty array, the same guard PlayEnemyAudio applies.
    /// </summary>
    bool CheckAudioExists(AudioClip[] clips)
    {
        if (clips == null) { return false; }
        if (clips.Length < 1) { return false; }
        return true;
    }

    public void EnemyAudioAlert()
    {
        PlayEnemyAudio(audioAlert);
    }

    public void EnemyAudioAttack()
    {
        SelectAlternateAudio(audioAttack_Blade, audioAttack_Flesh, meleeWeaponMaterial);
    }

    public void EnemyAudioStrongAttack()
    {
        SelectAlternateAudio(audioStrongAttack_Blade, audioStrongAttack_Flesh, meleeWeaponMaterial);
    }

    public void EnemyAudioDamage()
    {
        SelectAlternateAudio(audioDamage_Metal, audioDamage_Flesh, armourMaterial);
    }

    /// <summary>
    /// Metal material uses the metal clips when any exist; otherwise the flesh clips are tried. If
    /// both are empty, the final call on the metal array plays nothing. Example: Metal with no
    /// metal clips but two flesh clips plays a flesh clip.
    /// </summary>
    void SelectAlternateAudio(AudioClip[] metalAudioClips, AudioClip[] fleshAudioClips, AudioAttackType material)
    {

        // metal or flesh weapons will have same weighting for fleshing
        if (material == AudioAttackType.Metal && CheckAudioExists(metalAudioClips))
        {
            PlayEnemyAudio(metalAudioClips);
            return;
        }
        else
        {
            if (CheckAudioExists(fleshAudioClips))
            {

                PlayEnemyAudio(fleshAudioClips);
                return;
            }
        }

        // fallback
        PlayEnemyAudio(metalAudioClips);
    }

    public void EnemyAudioDie()
    {
        PlayEnemyAudio(audioDie);
    }

    public void EnemyAudioBow(bool isStart)
    {
        if(isStart)
        {
            PlayEnemyAudio(audioBowStart);
        } else
        {
            PlayEnemyAudio(audioBowFire);
        }
    }

    public void EnemyAudioSpell(bool isStart)
    {
        if (isStart)
        {
            PlayEnemyAudio(audioSpellStart);
        }
        else
        {
            PlayEnemyAudio(audioSpellFire);
        }
    }

    public void EnemyAudioTaunt()
    {
        PlayEnemyAudio(audioTaunt);
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so with three clips rnd is 0, 1 or 2.
    /// PlayOneShot lets clips overlap on the single source.
    /// </summary>
    void PlayEnemyAudio(AudioClip[] clips)
    {
        if (clips == null) { return; }
        if (clips.Length < 1) { return; }

        int rnd = Random.Range(0, clips.Length);
        enemyAudio.PlayOneShot(clips[rnd]);
    }


}
