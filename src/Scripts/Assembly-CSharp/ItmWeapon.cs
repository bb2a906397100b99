using UnityEngine;
using XNode;

///This class directly extends from Item.cs and inherits all properties. 
///This then created these wrapper classes for a more manageable editor experience.
///There is technically A LOT of unused serialised nonsense in here because of this. 
///But it gives me the ability to look at the CS files and directly see exactly what is being
///stored in the XNode container. Rather than abstracting everything, or enragings the individual class with the base class...
///I could not think of an easier way to do it. 
///This is easier to manage when its all out there.

[System.Serializable]
public class ItmWeapon : Item
{

    /// <summary>
    /// Unity stores enums as their integer value, so reordering these changes what saved data
    /// means.
    /// </summary>
    public enum WeaponType
    {
        sword,
        bow
    }

    /// <summary>
    /// Sets Weapon at construction. Deserialized values applied afterwards override it.
    /// </summary>
    public ItmWeapon()
    {
        subItemCategory = SubItemCategory.Weapon;    
    }

    public WeaponType weaponType;
}
