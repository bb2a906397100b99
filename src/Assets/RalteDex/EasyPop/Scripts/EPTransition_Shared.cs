/*
 * Links a zone's transition to shared barriers. Init registers a slot in each barrier and keeps
 * the index it returns, and every progress value or completion is then written to that slot. A
 * barrier merges all its slots, so it opens only when every linked zone is open.
 */
using UnityEngine;

public class EPTransition_Shared : EPTransition
{
    [Tooltip("references to the barriers which connect to this zone. A barrier will open when all the shared-transitions referencing it are active at the same time")]
    public EPSharedBarrier[] barriers;

    int[] bIndex; // index into the open percent for each barrier. assigned upon zone init;

    public override void Init()
    {
        bIndex = new int[barriers.Length];
        for (int i = 0; i < barriers.Length; i++)
            bIndex[i] = barriers[i].InitZoneAndGetIndex();
    }

    public override void UpdateValue(float progress)
    {
        for (int i = 0; i < barriers.Length; i++)
            barriers[i].SetAmt(bIndex[i], progress);
    }
    public override void CompleteFadeIn()
    {
        for (int i = 0; i < barriers.Length; i++)
            barriers[i].TransitionEnd(bIndex[i], true);
    }
    public override void CompleteFadeOut()
    {
        for (int i = 0; i < barriers.Length; i++)
            barriers[i].TransitionEnd(bIndex[i], false);
    }
}
