/*
 * Save point that, when an idle player uses it, refills mana, records itself as the current save
 * point, lights its sphere and writes a save. pointActive wraps saveData, so every change also
 * updates the animator's "sphereActive" bool. Every point turns itself off on OnSavePointChanged.
 * ChangeSavePoint runs before this point sets itself active. So if that call raises the event,
 * other points switch off and this one is switched back on.
 */
using UnityEngine;

/// <summary>
/// Used when the player uses the crystal savepoints. 
/// ASSIGNMENTS: ID, Spawn point. Unique ID. 
/// </summary>
public class CrystalSavePoint : UsableBase, ISaveable
{
    public Transform spawnPointTransform;
    public Animator crystalSaveAnim;
    public string crystalSaveID;

    [HideInInspector] public SaveData saveData = new SaveData();

    public bool pointActive
    {
        get { return saveData.IsActive(); }
        // Setting the flag and refreshing the sphere together keeps the animator matching
        // saveData.
        set { saveData.ToggleActivate(value); SetArmillarySphere(); }
    }

    public override void OnStart()
    {
        base.OnStart();

        MonoSingleton<DelusionStats>.Instance.OnSavePointChanged += SavePointChanged;
    }

    private void OnEnable()
    {
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            MonoSingleton<DelusionStats>.Instance.OnSavePointChanged -= SavePointChanged;
        }
    }

    private void SavePointChanged()
    {
        pointActive = false;
    }

    private void SetArmillarySphere()
    {
        if (saveData.IsActive())
        {
            crystalSaveAnim.SetBool("sphereActive", true);
        }
        else
        {
            crystalSaveAnim.SetBool("sphereActive", false);
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        // base.ActivateObject has already run. If the player is not idle, nothing else happens and
        // no save is written.
        if(!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
        {
            return;
        }

        MonoSingleton<DelusionPlayerActions>.Instance.isAtSavePoint = true;

        // Refills mana to the maximum from the character stats.
        MonoSingleton<DelusionStats>.Instance.ChangeMana(MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.GetValue());

        MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();

        MonoSingleton<DelusionStats>.Instance.ChangeSavePoint(crystalSaveID);

        pointActive = true;

        CheckForHomeSpell();

        // The save comes last, so it includes the active point and any home spell just granted.
        MonoSingleton<DelusionSave>.Instance.Save();
    }

    private void CheckForHomeSpell()
    {
        // The home spell is granted only when the inventory holds none of any rarity, so repeat
        // visits do not add copies.
        ItemInstance item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("spellHome");

        if(item == null)
        {
            item = MonoSingleton<DelusionInventory>.Instance.CreateItem("spellHome", ItemRarity.Poor, 1);
            MonoSingleton<DelusionInventory>.Instance.StoreItem(item, ItemPopupMode.ForcePopup, 1);
        }
    }

    #region SAVING
    object ISaveable.CaptureState()
    {
        if (!saveData.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is SaveData)
        {
            saveData = (SaveData)state;
            // The sphere is refreshed only when a valid SaveData was restored.
            SetArmillarySphere();
        }
    }
    #endregion
}
