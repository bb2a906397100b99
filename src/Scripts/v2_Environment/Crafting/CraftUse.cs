/*
 * Player use runs the base use, then the base activation, then opens the crafting canvas.
 */
using UnityEngine;

public class CraftUse : UsableBase
{
    public override void PlayerUse()
    {
        base.PlayerUse();

        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        MonoSingleton<DelusionGUI>.Instance.ActivateCraftingCanvas();
    }
}
