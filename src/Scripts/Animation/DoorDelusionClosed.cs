/*
 * Forwards animator state events to door components. Entering a state calls the matching
 * DoorsDelusion method, found on the animator's object or its children, or opens the
 * DoorsDelusionBridge found under the animator's parent. Leaving a state set to DoorUnbarred calls
 * DoorUnbarred.
 */
using UnityEngine;

public class DoorDelusionClosed : StateMachineBehaviour
{
    public enum DoorAnimationType { DoorClosed, DoorOpenFront, DoorOpenBack, DoorUnbarred, DrawbridgeOpen};
    public DoorAnimationType doorAnimType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (doorAnimType)
        {
            case DoorAnimationType.DoorClosed:
                animator.GetComponentInChildren<DoorsDelusion>().DoorClosed();
                break;
            case DoorAnimationType.DoorOpenFront:
                animator.GetComponentInChildren<DoorsDelusion>().DoorOpenFront();
                break;
            case DoorAnimationType.DoorOpenBack:
                animator.GetComponentInChildren<DoorsDelusion>().DoorOpenBack();
                break;
            case DoorAnimationType.DrawbridgeOpen:
                // The drawbridge is searched from the parent, so it can sit beside the animator
                // rather than below it.
                animator.transform.parent.GetComponentInChildren<DoorsDelusionBridge>().DoorOpen();
                break;
            default:
                break;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (doorAnimType)
        {
            // Unbarring fires on exit rather than on entry, so it happens only once that animation
            // state has ended.
            case DoorAnimationType.DoorUnbarred:
                animator.GetComponentInChildren<DoorsDelusion>().DoorUnbarred();
                break;
            default:
                break;
        }
    }
}
