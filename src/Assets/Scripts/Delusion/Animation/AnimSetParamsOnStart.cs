/*
 * Sets one animator parameter on each listed animator at Start and every time the object is
 * enabled. The parameter is either a bool set to true, an int, or a trigger, and an optional extra
 * bool can also be set.
 */
using UnityEngine;

public class AnimSetParamsOnStart : MonoBehaviour
{
    public Animator[] animatorsToSet;
    public enum BoolOrTrigger { Bool, Trigger, Int };
    public BoolOrTrigger boolOrTrigger;
    public string animParamName;
    public int intToSet;

    [Header("This will set an additional bool to true if not empty")]
    public string additionalBoolName;

    /// <summary>
    /// On the first activation both OnEnable and Start run, so the parameters are applied twice;
    /// setting a trigger again while it is still unconsumed leaves it simply set.
    /// </summary>
    void Start()
    {
        TriggerAnim();
    }
    void OnEnable()
    {
        TriggerAnim();
    }
    void TriggerAnim()
    {
        // An unassigned array does nothing.
        if (animatorsToSet == null)
            return;

        if (boolOrTrigger == BoolOrTrigger.Bool)
        {
            foreach (Animator a in animatorsToSet)
                a.SetBool(animParamName, true);
        }
        else if (boolOrTrigger == BoolOrTrigger.Int)
        {
            Debug.Log("Setting int");
            foreach (Animator a in animatorsToSet)
                a.SetInteger(animParamName, intToSet);
        }
        else if (boolOrTrigger == BoolOrTrigger.Trigger)
        {
            foreach (Animator a in animatorsToSet)
                a.SetTrigger(animParamName);
        }
        // The extra bool is set alongside whichever parameter type was chosen, including the Int
        // and Trigger modes.
        if (!string.IsNullOrEmpty(additionalBoolName))
        {
            foreach (Animator a in animatorsToSet)
                a.SetBool(additionalBoolName, true);
        }
    }
}
