using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[RequireComponent(typeof(LoreStats))]
public class LoreTrigger : UsableBase
{
    [Header("This Trigger's Master Script")]
    public LoreMaster loreMaster;

    [Header("Skill Required")]
    public LoreStats loreStats;

    [Header("Object Graphics")]
    public Animator loreObjAnim;
    public AudioSource loreObjAudio;
    public Transform lookTarget;

    public GameObject loreSpecsEffect;

    public override void OnStart()
    {
        base.OnStart();
        loreStats = GetComponent<LoreStats>();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        if (loreStats.isSealed == false)
            return; // not sealed, so already triggered

        if (loreStats.CheckLore())
        {
            StartLoreChallenge();
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_LORE_LOW", false);
        }
    }

    private void StartLoreChallenge()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.StartLore(loreStats.CheckMana(), this))
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget); // Player forced to look at gameobject
    }

    public void Activation(bool fromSave)
    {
        loreStats.isSealed = false;
        loreObjAnim.SetTrigger("activate");
        loreSpecsEffect.SetActive(false);

        if (fromSave)
        {
            if (loreObjAudio != null)
                loreObjAudio.Play();
        }
        else
        {
            if (loreMaster != null)
                loreMaster.CheckTriggers();
            else
                Debug.LogError("LoreMaster not set up on this Lore Trigger!");
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        loreStats.isSealed = false;
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();

        Activation(false);
    }
}
