/*
 * Moves a door by the barrier's merged progress, using this object's transform when no door
 * transform is assigned.
 */
using UnityEngine;

public class EPSharedBarrier_Door : EPSharedBarrier
{
    public EP_DoorParams doorParameters;

    protected override void Init()
    {
        // init:
        if (!doorParameters.doorTransform)
            doorParameters.doorTransform = transform;
        doorParameters.Init();
    }

    protected override void SetTransAmt(float f)
    {
        doorParameters.UpdateTr(f);
    }
}
