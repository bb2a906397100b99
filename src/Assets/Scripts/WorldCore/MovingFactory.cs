/*
 * Cycles an object without end: it moves to pointB, turns to pointB's angles, moves to pointA,
 * turns to pointA's angles, and repeats, pausing after each phase. Each phase starts the attached
 * rotators and texture scrolls, plus a coroutine that raises timeLeft from 0 to 1 over the phase
 * duration, which FixedUpdate reads to interpolate position or rotation. At the end of a phase the
 * coroutine snaps the transform to the target. StartPause then halts rotators, scrolls and
 * coroutines and waits pauseTime, after which MoveComplete advances the state and starts the next
 * phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovingFactory : MonoBehaviour
{
    [Header("Assignments")]
    public MoveState currentMoveState;
    public Transform moveObjectTransform;
    public Transform pointA;
    public Transform pointB;
    public RotationConstant rotateA;
    public RotationConstant rotateB;
    public RotationConstant rotateC;
    public TextureScroll scrollLeft;
    public TextureScroll scrollRight;

    [Header("Variables")]
    public float moveTime = 30f;
    public float rotateTime = 10f;
    public float pauseTime = 3f;

    private bool isMoving;
    private bool isRotating;
    private Vector3 currentMovePos;
    private Vector3 moveDestination;
    private Vector3 currentRotatePos;
    private Vector3 rotateDestination;
    /// <summary>
    /// Progress fraction shared by the move and rotate phases, reset to 0 as each phase begins.
    /// </summary>
    private float timeLeft;

    private void Start()
    {
        StartMovement();
    }

    private void StartMovement()
    {
        Debug.Log("[Factory]: StartMovement ");

        // Every run starts by moving to pointB, whatever currentMoveState was set to in the
        // inspector.
        currentMoveState = MoveState.MovingToB;
        CalculateNextMove();
    }

    void FixedUpdate()
    {
        if (isMoving)
        {
            // Position is written at the physics rate while timeLeft advances per frame in the
            // coroutine; Vector3.Lerp clamps t, so a value past 1 still lands on the destination.
            moveObjectTransform.position = Vector3.Lerp(currentMovePos, moveDestination, timeLeft);
        }
        else if (isRotating)
        {
            // Slerp between the start and target angles as quaternions takes the shorter arc, so
            // going from 10 to 350 degrees turns 20 degrees rather than 340.
            moveObjectTransform.rotation = Quaternion.Slerp(Quaternion.Euler(currentRotatePos), Quaternion.Euler(rotateDestination), timeLeft);
        }
    }

    private void MoveComplete()
    {
        // Phase order: MovingToB, RotatingAtB, MovingToA, RotatingAtA, then back to MovingToB.
        switch (currentMoveState)
        {
            case MoveState.MovingToB:
                currentMoveState = MoveState.RotatingAtB;
                break;
            case MoveState.RotatingAtB:
                currentMoveState = MoveState.MovingToA;
                break;
            case MoveState.MovingToA:
                currentMoveState = MoveState.RotatingAtA;
                break;
            case MoveState.RotatingAtA:
                currentMoveState = MoveState.MovingToB;
                break;
        }
        CalculateNextMove();
    }

    private void CalculateNextMove()
    {
        switch (currentMoveState)
        {
            // A value outside the four states starts nothing, which ends the cycle.
            default:
                {
                    return;
                }
            case MoveState.MovingToB:
                {
                    MoveStart(MoveState.MovingToB);
                    break;
                }
            case MoveState.RotatingAtB:
                {
                    RotateStart(MoveState.RotatingAtB);
                    break;
                }
            case MoveState.MovingToA:
                {
                    MoveStart(MoveState.MovingToA);
                    break;
                }
            case MoveState.RotatingAtA:
                {
                    RotateStart(MoveState.RotatingAtA);
                    break;
                }
        }
    }

    private void MoveStart(MoveState nextMoveState)
    {
        StartAllRotates();
        StartAllScrolls();

        Debug.Log("[Factory]: MoveStart, " + nextMoveState);
        // Any state other than MovingToA sends the object to pointB.
        if (nextMoveState == MoveState.MovingToA)
        {
            StartCoroutine(MoveToPosition(moveObjectTransform, pointA.position, moveTime));
        }
        else
        {
            StartCoroutine(MoveToPosition(moveObjectTransform, pointB.position, moveTime));
        }
    }

    private void RotateStart(MoveState nextMoveState)
    {
        StartAllRotates();
        StartAllScrolls();

        if (nextMoveState == MoveState.RotatingAtA)
        {
            // Any state other than RotatingAtA turns the object to pointB's angles.
            StartCoroutine(RotateToPosition(moveObjectTransform, pointA.eulerAngles, rotateTime));
        }
        else
        {
            StartCoroutine(RotateToPosition(moveObjectTransform, pointB.eulerAngles, rotateTime));
        }
    }

    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
    {
        Debug.Log("[Factory]: MoveToPosition");
        currentMovePos = transform.position;
        moveDestination = position;
        timeLeft = 0;
        while (timeLeft < 1f)
        {
            // With moveTime 30 and a 0.02 second frame, timeLeft rises by about 0.00067 per frame,
            // so the move takes about 1500 frames; isMoving is set only after the first increment.
            timeLeft += Time.deltaTime / timeToMove;
            isMoving = true;
            yield return null;
        }
        // Snapping to the exact target closes any gap left between the last FixedUpdate and the
        // end of the loop.
        transform.position = position;
        StartPause();
    }

    public IEnumerator RotateToPosition(Transform transform, Vector3 rotation, float timeToMove)
    {
        currentRotatePos = transform.eulerAngles;
        rotateDestination = rotation;
        timeLeft = 0f;
        while (timeLeft < 1f)
        {
            timeLeft += Time.deltaTime / timeToMove;
            isRotating = true;
            yield return null;
        }
        transform.eulerAngles = rotation;
        StartPause();
    }

    private void StartPause()
    {
        isMoving = false;
        isRotating = false;

        StopAllRotates();
        StopAllScrolls();
        // Stopping all coroutines before starting the pause leaves PauseMovement as the only
        // coroutine on this component, even when StartPause is reached from inside a move or
        // rotate coroutine.
        StopAllCoroutines();
        StartCoroutine(PauseMovement());
    }

    public IEnumerator PauseMovement() {
        yield return new WaitForSeconds(pauseTime);
        MoveComplete();
    }

    private void StartAllRotates() {
        ResetRotation(rotateA);
        ResetRotation(rotateB);
        ResetRotation(rotateC);
    }

    private void StopAllRotates() {
        StopRotation(rotateA);
        StopRotation(rotateB);
        StopRotation(rotateC);
    }

    private void StartAllScrolls() {
        ResetScroll(scrollLeft);
        ResetScroll(scrollRight);
    }

    private void StopAllScrolls() {
        StopScroll(scrollLeft);
        StopScroll(scrollRight);
    }

    /// <summary>
    /// Reverses the left track by negating its default scroll values and restarts the right track
    /// at its defaults.
    /// </summary>
    private void ReverseLeftTrack() {
        InvertScroll(scrollLeft);
        ResetScroll(scrollRight);
    }

    private void ReverseRightTrack() {
        InvertScroll(scrollRight);
        ResetScroll(scrollLeft);
    }

    /// <summary>
    /// Each helper skips an unassigned component, so any of the rotators or scrolls can be left
    /// empty.
    /// </summary>
    private void StopRotation(RotationConstant rotateScript) {
        if (rotateScript != null) {
            rotateScript.PauseRotate();
        }
    }

    private void ResetRotation(RotationConstant rotateScript) {
        if (rotateScript != null) {
            rotateScript.RestartRotate();
        }
    }

    private void StopScroll(TextureScroll texScroll) {
        if (texScroll != null) {
            texScroll.PauseScroll();
        }
    }

    private void InvertScroll(TextureScroll texScroll) {
        if (texScroll == null) {
            return;
        }

        // defaultValues must hold at least two entries: index 0 is negated into ScrollX and index
        // 1 into ScrollY.
        texScroll.ScrollX = -texScroll.defaultValues[0];
        texScroll.ScrollY = -texScroll.defaultValues[1];
    }

    private void ResetScroll(TextureScroll texScroll) {
        if (texScroll != null) {
            texScroll.RestartScroll();
        }
    }

    public enum MoveState {
        MovingToB,
        RotatingAtB,
        MovingToA,
        RotatingAtA
    }
}
