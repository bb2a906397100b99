/*
 * Forwards a player's use to the assigned lift: the carriage lever swaps ends, and the top and
 * bottom levers recall the lift to their own floor. The bool results of the Try calls are
 * discarded.
 */
using UnityEngine;

public class DelusionLiftLever : UsableBase
{
    public enum LiftLeverType
    {
        leverCarriage, leverTop, leverBot
    }
    public DelusionLift delusionLift;
    public LiftLeverType liftLeverType;

    public override void PlayerUse()
    {
        base.PlayerUse();

        switch (liftLeverType)
        {
            case LiftLeverType.leverCarriage:
                delusionLift.TryActivateCarriage();
                break;
            case LiftLeverType.leverTop:
                delusionLift.TryRecallTop();
                break;
            case LiftLeverType.leverBot:
                delusionLift.TryRecallBot();
                break;
        }
    }
    public override void ActivateObject()
    {
        base.ActivateObject();
    }
}
