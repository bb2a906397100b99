/*
 * Switches sets of objects on and off depending on whether anything on the checked layers overlaps
 * the zone's shapes. Update polls the shapes every frame. Without an EPTransition on the object,
 * the objects toggle at once. With one, a coroutine moves a progress value between 1 (closed) and
 * 0 (open) at the transition's fade rates and passes it to the transition. objectsToActivate stay
 * on for the whole transition and turn off only once the zone has fully closed; disabling the
 * component shuts everything at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EPZone : MonoBehaviour
{
    // This objects are activated when the player goes inside the trigger area
    [Tooltip("These GameObjects will be activated when the player is inside the pop area")]
    public GameObject[] objectsToActivate;

    // These objects are DEACTIVATED when the player goes inside the zone instead
    [Tooltip("These GameObjects will be DEACTIVATED when the player is inside the pop area. Put low-LODs here. These objects and objectsToActivate will never be active at the same time. This array is not needed in most cases, but provided as an option.")]
    public GameObject[] objectsToDeactivate;

    [Tooltip("The layer(s) to react to. In most use-cases, this layer should only include the player character")]
    public LayerMask layerToCheck = (1 << 8);

    /// <summary>
    /// The value persists between loops, so a new loop continues from wherever the last one
    /// stopped.
    /// </summary>
    float transProg = 1; // 0 is full open, 1 is full closed

    public List<ZoneShape> shapes = new List<ZoneShape>();

    // Loop components:
    EPTransition transition;
    bool playerInside; // true if the player is entering the zone (player is inside), false otherwise (falsely assumes the player is outside)
    /// <summary>
    /// True while FadeLoop is running; it keeps a second loop from starting, and completions clear
    /// it to end the loop.
    /// </summary>
    bool loopGoing;
    Transform tr;

    void Awake()
    {
        tr = transform;
        transition = GetComponent<EPTransition>();
        if (transition)
            transition.Init();
    }

    void OnEnable()
    {
        // Passing false skips the unchanged-state check, so the current overlap is applied on
        // enable even if it matches the stored state.
        CheckZone(false);
    }

    void OnDisable()
    {
        ActivateItems(false);

        playerInside = false;
        // A loop in progress is ended by completing the fade-out at once, which clears loopGoing
        // so a later enable can start a fresh loop.
        if (loopGoing)
        {
            transProg = 1;
            FadeOutComplete();
        }
    }

    void Update()
    {
        CheckZone(true);
    }

    void CheckZone(bool cull)
    {
        for (int i = 0; i < shapes.Count; i++)
        {
            // Only the zone's position is used, so the shapes ignore the object's rotation and
            // scale; the first overlapping shape decides.
            if (shapes[i].Check(tr.position, layerToCheck))
            {
                InTrigger(true, cull);
                return;
            }
        }
        InTrigger(false, cull);
    }

    void ActivateItems(bool b)
    {
        foreach (GameObject o in objectsToActivate)
            if (o != null)
                o.SetActive(b);

        foreach (GameObject o in objectsToDeactivate)
            if (o != null)
                o.SetActive(!b);
    }

    public void InTrigger(bool b, bool cull)
    {
        // if the object is already in this state, don't do anything:
        if (cull && b == playerInside)
            return;

        playerInside = b;

        if (transition)
        {
            // begin loop:
            if (!loopGoing)
                StartCoroutine(FadeLoop());
        }
        else
        {
            ActivateItems(b);
        }
    }

    IEnumerator FadeLoop()
    {
        loopGoing = true;
        ActivateItems(true);
        transition.StartTransition();

        // A fadeInTime of 0.8 gives a rate of 1.25 per second, so a full run from 1 to 0 takes 0.8
        // seconds.
        float fadeInRate = 1 / transition.fadeInTime;
        float fadeOutRate = 1 / transition.fadeOutTime;

        while (loopGoing)
        {
            if (playerInside)
            {
                transProg -= fadeInRate * Time.deltaTime;
                // After the fade-in completes, UpdateValue still receives 0 once, and then the
                // loop exits because loopGoing is false, leaving the objects active.
                if (transProg <= 0)
                    FadeInComplete();
            }
            else
            {
                transProg += fadeOutRate * Time.deltaTime;
                if (transProg >= 1)
                {
                    FadeOutComplete();
                    // Exiting here skips UpdateValue, because FadeOutComplete has already sent the
                    // closed state.
                    yield break;
                }
            }

            transition.UpdateValue(transProg);
            yield return null;
        }
    }
    void FadeInComplete()
    {
        transProg = 0;
        loopGoing = false;
        transition.CompleteFadeIn();
    }
    void FadeOutComplete()
    {
        transProg = 1;
        transition.CompleteFadeOut();
        loopGoing = false;
        // Items are switched off only after the transition has been told it is complete.
        ActivateItems(false);
    }
}

/// <summary>
/// One overlap volume with offsets relative to the zone's position; Check includes trigger
/// colliders in its query.
/// </summary>
[System.Serializable]
public class ZoneShape
{
    public ZoneShapeType type;

    [Tooltip("The center position of the shape, given as an offset from the Zone component's position")]
    public Vector3 center;  // relative to object

    [Tooltip("vector3 of the top-right-forward quadrant. For a box shape, this defines its dimensions in X/Y/Z. For a cylinder shape, X and Y specify the cylinder's ellipse")]
    public Vector3 size;    // for cube and cyl, dir of the: TRF corner
    [Tooltip("rotation of the shape, in euler values. Has no effect on cylinder or sphere shapes")]
    public Vector3 rotation; // x y z euler angles

    public Vector3 sphere1Center;   // relative to object
    public Vector3 sphere2Center;   // relative to object
    public float radius;

    /// <summary>
    /// The defaults give a 10-unit box, so a new shape has a visible size.
    /// </summary>
    public ZoneShape()
    {
        // default values, so the shape is visible in scene view
        center = Vector3.zero;
        rotation = Vector3.zero;
        size = new Vector3(10, 10, 10);
        sphere1Center = new Vector3(0, 0, 5);
        sphere2Center = new Vector3(0, 0, -5);
        radius = 5;

        type = ZoneShapeType.Box;
    }
    public void TestPrint()
    {
        Debug.Log("center="+center+" size="+size+" rotation="+rotation+" sphere1Center="+sphere1Center+" sphere2Center="+sphere2Center+" type="+type);
    }

    /// <summary>
    /// The box query takes half extents, so a size of 10 spans 5 each way. The sphere uses only
    /// center and radius, the capsule ignores center, and an unmatched type returns false.
    /// </summary>
    public bool Check(Vector3 pos, LayerMask layer)
    {
        const QueryTriggerInteraction queryTrigger = QueryTriggerInteraction.Collide;
        switch (type)
        {
            case (ZoneShapeType.Box):
                return Physics.CheckBox(pos + center, size * 0.5f, Quaternion.Euler(rotation), layer, queryTrigger);
            case (ZoneShapeType.Sphere):
                return Physics.CheckSphere(pos + center, radius, layer, queryTrigger);
            case (ZoneShapeType.Capsule):
                return Physics.CheckCapsule(pos + sphere1Center, pos + sphere2Center, radius, layer, queryTrigger);
        }
        return false;
    }
}
