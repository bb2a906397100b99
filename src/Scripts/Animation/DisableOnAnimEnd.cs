/*
 * When the animator leaves the state that carries this behaviour, deactivates either the
 * animator's own object or its parent's object, depending on disableType.
 */
using UnityEngine;

public class DisableOnAnimEnd : StateMachineBehaviour
{
    public enum DisableType { DisableThisObj, DisableParentObj};
    public DisableType disableType;
    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
        switch (disableType)
        {
            case DisableType.DisableParentObj:
                animator.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            // DisableThisObj, and any other value, deactivates the animator's own object.
            default:
                animator.gameObject.SetActive(false);
                break;
        }
	}
}
