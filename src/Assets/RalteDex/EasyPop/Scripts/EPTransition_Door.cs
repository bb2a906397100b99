/*
 * Animates doors for a zone transition. In Init, each door records its closed pose and works out
 * an open pose offset from it. Every progress update, including the completions at 0 and 1, moves
 * all doors between those two poses along a curve. EP_DoorParams holds one door's settings and
 * cached poses, and the shared barrier door uses it as well. Init must run before any update,
 * because the poses it captures are the ends of the interpolation.
 */
using UnityEngine;


public class EPTransition_Door : EPTransition
{
    public EP_DoorParams[] doors;

    public override void UpdateValue(float progress)
    {
        SetDoorProgress(progress);
    }

    public override void Init()
    {
        // init:
        for (int i = 0; i < doors.Length; i++)
            doors[i].Init();
    }

    public override void CompleteFadeIn()
    {
        SetDoorProgress(0);
    }

    public override void CompleteFadeOut()
    {
        SetDoorProgress(1);
    }

    /// <summary>
    /// The fade-in completion passes 0 and the fade-out completion passes 1, so doors end exactly
    /// on the curve's value at the open or closed end.
    /// </summary>
    void SetDoorProgress(float f)
    {
        for (int i = 0; i < doors.Length; i++)
            doors[i].UpdateTr(f);
    }
}

/// <summary>
/// Inspector settings for one door, plus the closed and open poses cached by Init; closedV3 and
/// openV3 hold either positions or scales, depending on openType.
/// </summary>
[System.Serializable]
public class EP_DoorParams
{
    [Tooltip("reference to the transform component of the door")]
    public Transform doorTransform;
    [Tooltip("whether to rotate, slide, or scale the door. Rotating can be used for conventional doors. Sliding can be used for automatic doors. Scaling can be used for curtains")]
    public TransformType openType;
    [Tooltip("how far to open the door. represents the position/rotation/scale that will be added to the door's starting position/rotation/scale. Rotations are in degrees")]
    public Vector3 openAmount;
    [Tooltip("animation curve for this door")]
    public AnimationCurve openCurve;

    Vector3 closedV3;
    Vector3 openV3;
    Quaternion closedQ;
    Quaternion openQ;

    public void Init()
    {
        if (!doorTransform)
            Debug.LogError("EasyPop: a door-transition is missing a reference to the Transform of the door. Assign a refence in the inspector");
        if (openAmount == Vector3.zero)
            Debug.LogError("EasyPop: a door-transition has a door with a movement distance of zero, meaning it effectively does nothing. Set the 'openAmount' Vector3 variable in the inspector ;^) ");

        switch (openType)
        {
            case TransformType.Rotation:
                closedQ = doorTransform.rotation;
                // The Euler offset is applied after the closed rotation, so an openAmount of (0,
                // 90, 0) turns the door 90 degrees about its own Y axis.
                openQ = closedQ * Quaternion.Euler(openAmount);
                break;
            case TransformType.Position:
                closedV3 = doorTransform.position;
                // TransformPoint treats openAmount as a local offset that is rotated and scaled
                // with the door, so the open position follows the door's facing.
                openV3 = doorTransform.TransformPoint(openAmount);
                break;
            case TransformType.Scale:
                closedV3 = doorTransform.localScale;
                // Scale is added, not multiplied: a closed scale of (1, 1, 1) with an openAmount
                // of (0, -0.9, 0) opens to (1, 0.1, 1).
                openV3 = closedV3 + openAmount;
                break;
        }
    }
    public void UpdateTr(float f)
    {
        // Progress 1 means closed, so the curve is sampled at 1 - f; for example, progress 0.25
        // reads the curve at 0.75.
        f = openCurve.Evaluate(1 - f);
        switch (openType)
        {
            case TransformType.Rotation:
                // The unclamped lerps let curve values outside 0 to 1 push the door past its open
                // or closed pose.
                doorTransform.rotation = Quaternion.LerpUnclamped(closedQ, openQ, f);
                break;
            case TransformType.Position:
                doorTransform.position = Vector3.LerpUnclamped(closedV3, openV3, f);
                break;
            case TransformType.Scale:
                doorTransform.localScale = Vector3.LerpUnclamped(closedV3, openV3, f);
                break;
        }
    }
}
