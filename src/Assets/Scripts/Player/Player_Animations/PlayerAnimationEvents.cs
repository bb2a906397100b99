using UnityEngine;

// On each of the player's animated objects (weapons, items, spell book): their clips' animation events reach the
// object that plays them, and this hands each one on to the singleton that acts on it.
public class PlayerAnimationEvents : MonoBehaviour
{
    void IdleAnim() { MonoSingleton<DelusionPlayerWeapons>.Instance.IdleAnim(); }
    void HolsterAnim() { MonoSingleton<DelusionPlayerWeapons>.Instance.HolsterAnim(); }
    void BowReady() { MonoSingleton<DelusionPlayerWeapons>.Instance.BowReady(); }
    void AttackAnimStart() { MonoSingleton<DelusionPlayerWeapons>.Instance.AttackAnimStart(); }
    void PowerAnimStart() { MonoSingleton<DelusionPlayerWeapons>.Instance.PowerAnimStart(); }
    void ClockworkAttackAnimStart() { MonoSingleton<DelusionPlayerWeapons>.Instance.ClockworkAttackAnimStart(); }
    void ClockworkPowerAnimStart() { MonoSingleton<DelusionPlayerWeapons>.Instance.ClockworkPowerAnimStart(); }
    void AttackEnd() { MonoSingleton<DelusionPlayerWeapons>.Instance.AttackEnd(); }
    void PowerEnd() { MonoSingleton<DelusionPlayerWeapons>.Instance.PowerEnd(); }
    void AttackClockworkEnd() { MonoSingleton<DelusionPlayerWeapons>.Instance.AttackClockworkEnd(); }
    void AttackClockworkPowerEnd() { MonoSingleton<DelusionPlayerWeapons>.Instance.AttackClockworkPowerEnd(); }
    void WeaponAnimationComplete() { MonoSingleton<DelusionPlayerWeapons>.Instance.WeaponAnimationComplete(); }
    void EquipmentOut() { MonoSingleton<DelusionPlayerActions>.Instance.EquipmentOut(); }
    void ItemAnimationComplete() { MonoSingleton<DelusionPlayerActions>.Instance.ItemAnimationComplete(); }
    void SpellBookClosing() { MonoSingleton<DelusionPlayerSpell>.Instance.SpellBookClosing(); }
}
