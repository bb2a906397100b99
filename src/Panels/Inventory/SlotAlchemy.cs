/*
 * Alchemy ingredient or result slot that shows a background image while empty, starts an alchemy
 * selection for its slot on use and clears that slot on right-click. The EndItem slot cannot start
 * a selection.
 */
using UnityEngine.UI;
using UnityEngine;

public class SlotAlchemy : SlotBase
{
    public AlchemySlot alchemySlot;
    public GameObject backgroundImage;

    public override void OnItemChange()
    {
        base.OnItemChange();

        if (itemInst != null && backgroundImage != null)
        {
            backgroundImage.SetActive(false);
        }
        else if (backgroundImage != null)
        {
            backgroundImage.SetActive(true);
        }
    }

    public override void OnUse()
    {
        if (alchemySlot != AlchemySlot.EndItem)
        {
            MonoSingleton<DelusionInventory>.Instance.StartAlchemySelection(alchemySlot);
        }
    }

    public override void OnAlternate()
    {
        MonoSingleton<DelusionAlchemy>.Instance.ClearSlot(alchemySlot);
    }
}
