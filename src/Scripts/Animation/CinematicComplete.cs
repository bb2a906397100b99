/*
 * Ends the current cinematic through DelusionCinematics when the animator leaves the state that
 * carries this behaviour. Both cinematic types make the same call.
 */
using UnityEngine;

public class CinematicComplete : StateMachineBehaviour
{
    public enum CinematicType { DefaultCinematic, StartupLogos };
    public CinematicType cinematicType;
    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
        switch (cinematicType)
        {
            case CinematicType.StartupLogos:
                DelusionCinematics.Instance.EndCinematic();
                break;
            default:
                DelusionCinematics.Instance.EndCinematic();
                break;
        }

	}
}
