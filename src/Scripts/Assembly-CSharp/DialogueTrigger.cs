/*
 * Turns an NPC's parent object toward the player while speaking, and after speech ends, back
 * toward its starting yaw for four real-time seconds. StartCharacterDialogue sets the animator
 * flag, caches the player from the manager and cancels any return. EndCharacterDialogue clears
 * speaking and starts the return coroutine. Update does the turning while looksAtPlayer is set,
 * and the return applies only to characters flagged as not moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueTrigger : MonoBehaviour
{
    public TextAsset dialogueAsset;
    public Transform lookTarget;
    public bool looksAtPlayer = true;
    private GameObject parentObject;
    private bool isSpeaking;
    private bool isReturning;
    public Animator characterAnim;
    private GameObject player;
    public bool characterDoesntMove;
    private float defaultRotation;

    public void PlayerUse()
    {
        StartCharacterDialogue();
    }

    private void Start()
    {
        // Rotation is applied to the parent, so this component must sit on a child;
        // defaultRotation records the parent's starting yaw.
        parentObject = transform.parent.gameObject;
        defaultRotation = parentObject.transform.eulerAngles.y;
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        if (!looksAtPlayer)
        {
            return;
        }
        if (isSpeaking && player != null)
        {
            TurnToFaceTarget(player.transform);
        }
        else if (isReturning && characterDoesntMove)
        {
            ReturnToDefaultPos();
        }
    }

    private void TurnToFaceTarget(Transform target)
    {
        Vector3 targetRot; // Direction to face

        targetRot = target.position - parentObject.transform.position;
        Quaternion rot = Quaternion.LookRotation(targetRot);

        // Calculate the angle to rotate towards
        float softenRotation = 1 * Time.fixedDeltaTime;

        // Only yaw is kept, so the character turns about the vertical axis without tilting toward
        // the player's height.
        Quaternion targetRotation = Quaternion.Euler(0, rot.eulerAngles.y, 0);

        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, targetRotation, softenRotation);
    }

    private void ReturnToDefaultPos()
    {
        // Calculate the angle to rotate towards
        float softenRotation = 1 * Time.fixedDeltaTime;

        Quaternion targetRotation = Quaternion.Euler(0, defaultRotation, 0);

        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, targetRotation, softenRotation);
    }


    IEnumerator IsReturning()
    {
        isReturning = true;

        yield return new WaitForSecondsRealtime(4);

        isReturning = false;
    }

    private void StartCharacterDialogue()
    {
        isSpeaking = true;

        if (characterAnim != null)
        {
            characterAnim.SetBool("isSpeaking", true);
        }

        if (player == null && MonoSingleton<DelusionManager>.Instance.GetPlayer(false) != null)
        {
            player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
        }

        // Cancels any pending four-second return left from an earlier dialogue end.
        StopAllCoroutines();
        isReturning = false;
    }

    private void EndCharacterDialogue()
    {
        Debug.Log("Character Dialogue Ended");

        if (isSpeaking)
        {
            if (characterAnim != null)
            {
                characterAnim.SetBool("isSpeaking", false);
            }

            StopAllCoroutines();
            StartCoroutine(IsReturning());
        }

        isSpeaking = false;
    }
}
