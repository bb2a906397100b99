using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.Animations;
#endif

[RequireComponent(typeof(LockStats))]
public class Trap : UsableBase
{
    public LockStats lockStats;
    public Animator trapAnim;
    public GameObject weaponCollider;
    private EnemyWpnCollider wpnColliderScript;

    public Transform lookTarget;

    [Header("Trap Stats")]
    public float damageDelayTime = 1.0f;
    public int trapDamage = 10;

    [Header("Trap Variables")]
    public bool isReady = true;

    public override void OnStart()
    {
        base.OnStart();
        lockStats = GetComponent<LockStats>();
        wpnColliderScript = weaponCollider.GetComponent<EnemyWpnCollider>();

        isReady = true;
        lockStats.isLocked = true;
    }

    #region LOCKPICK
    public override void PlayerUse()
    {
        base.PlayerUse();

        if (lockStats.isLocked == true)
        {
            StartUnlock();
            return;
        }
    }

    private void StartUnlock()
    {
        if (MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(lockStats.skillDifficulty))
        {
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    private void OnRollComplete(bool isSuccess)
    {
        MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.RemoveAllListeners();

        if (isSuccess)
        {
            ActivateObject();
        }
        else
        {
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        DisableTrap();
    }

    void DisableTrap()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();

        lockStats.isLocked = false;
        tag = "Untagged";
    }
    #endregion LOCKPICK

    internal void TriggerTrap()
    {
        if (isReady == false)
            return;

        if (lockStats.isLocked == false)
            return;

        StopAllCoroutines();

        isReady = false;
        trapAnim.SetTrigger("activate");
        StartCoroutine(DelayedDamage());
    }

    IEnumerator DelayedDamage()
    {
        yield return new WaitForSeconds(damageDelayTime);

        weaponCollider.SetActive(true);
        wpnColliderScript.damage = trapDamage;
        wpnColliderScript.ClearHitList();

    }

    public void TrapRetracted()
    {
        isReady = true;
    }
}
