/*
 * Switches which tier of the player's weapon models is shown. Each rarity maps to its own
 * GameObject array. EnableWeapon turns on the parent objects, hides every tier, then shows the
 * tier that matches the rarity. A rarity outside the six cases leaves all tiers hidden. The arrow
 * toggles touch only index 1 of each tier array.
 */
using UnityEngine;

public class PlayerWpn : MonoBehaviour
{
    [Header("Weapons - Arrows MUST be #2.")]
    public GameObject[] weaponParent;
    public GameObject[] rusty;
    public GameObject[] steel;
    public GameObject[] fine;
    public GameObject[] clockwork;
    public GameObject[] voidsteel;
    public GameObject[] shroom;

    void SetActiveWpn(GameObject[] objArray, bool isActive)
    {
        // Null arrays and null entries are skipped, so EnableWeapon and DisableAllWeapons tolerate
        // unassigned tiers.
        if(objArray == null) { return; }

        foreach(GameObject obj in objArray)
        {
            if(obj != null)
                { obj.SetActive(isActive); }
        }
    }

    public void ToggleWeaponParent(bool isActive)
    {
        SetActiveWpn(weaponParent, isActive);
    }

    public void DisableAllWeapons()
    {
        SetActiveWpn(rusty, false);
        SetActiveWpn(steel, false);
        SetActiveWpn(fine, false);
        SetActiveWpn(clockwork, false);
        SetActiveWpn(voidsteel, false);
        SetActiveWpn(shroom, false);
    }

    public void EnableWeapon(ItemRarity rarity)
    {
        ToggleWeaponParent(true);
        // Hiding every tier first means only the chosen tier is visible afterward, whatever was
        // shown before.
        DisableAllWeapons();

        switch(rarity)
        {
            case ItemRarity.Poor:
                SetActiveWpn(rusty, true);
                break;
            case ItemRarity.Common:
                SetActiveWpn(steel, true);
                break;
            case ItemRarity.Fine:
                SetActiveWpn(fine, true);
                break;
            case ItemRarity.Shroomweave:
                SetActiveWpn(shroom, true);
                break;
            case ItemRarity.Clockwork:
                SetActiveWpn(clockwork, true);
                break;
            case ItemRarity.Void:
                SetActiveWpn(voidsteel, true);
                break;
        }
    }

    public void ToggleArrows(bool isActive)
    {
        // Toggles the second object of all six tiers, whichever tier is currently enabled.
        ToggleSecondObj(rusty, isActive);
        ToggleSecondObj(steel, isActive);
        ToggleSecondObj(fine, isActive);
        ToggleSecondObj(shroom, isActive);
        ToggleSecondObj(clockwork, isActive);
        ToggleSecondObj(voidsteel, isActive);
    }

    public void ToggleSingleArrow(ItemRarity rarity, bool isActive)
    {
            switch(rarity)
        {
            case ItemRarity.Poor:
                ToggleSecondObj(rusty, isActive);
                break;
            case ItemRarity.Common:
                ToggleSecondObj(steel, isActive);
                break;
            case ItemRarity.Fine:
                ToggleSecondObj(fine, isActive);
                break;
            case ItemRarity.Shroomweave:
                ToggleSecondObj(shroom, isActive);
                break;
            case ItemRarity.Clockwork:
                ToggleSecondObj(clockwork, isActive);
                break;
            case ItemRarity.Void:
                ToggleSecondObj(voidsteel, isActive);
                break;
        }
    }

    private void ToggleSecondObj(GameObject[] objArray, bool isActive)
    {
        // No null or length check here: a null array or one with fewer than two entries throws, so
        // every tier passed in needs at least two entries.
        objArray[1].SetActive(isActive);
    }
}
