/*
 * Plays alternating left and right footstep sounds while the player walks on the ground, choosing
 * each clip from the surface under the player. Update first checks through CheckPlayerMoving that
 * the player is grounded, moving with some speed, and neither dodging nor using the no-gravity
 * cheat. It then derives a stride delay from move speed and advances one shared timer, which fires
 * the left foot at one delay and the right foot at two. Each clip comes from a downward raycast:
 * the hit mesh's main texture is looked up in footTexs, falling back to defaultFootsteps.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    public PlayerMove playerMove;
    public AudioSource leftfoot, rightfoot;

    public FootstepTextures[] footTexs;
    public FootstepTextures defaultFootsteps;
    public float footstepDelay = 1.0f;
    private float modifiedFootDelay;
    /// <summary>
    /// Only advanced while moving; when CheckPlayerMoving fails the timer is left as it is, so a
    /// partial stride carries over to the next walk.
    /// </summary>
    public float footstepTimer;
    /// <summary>
    /// Marks that the left step of the current stride has sounded, so the right step waits for
    /// twice the delay.
    /// </summary>
    private bool leftFootPlayed;

    private RaycastHit groundHit;

    private void Start()
    {
        if (playerMove == null)
        {
            playerMove = gameObject.GetComponent<PlayerMove>();
        }
    }

    private void Update()
    {
        if (CheckPlayerMoving())
        {
            CalculateFootstepDelay();
            CalculateFootsteps();
        }
    }

    private bool CheckPlayerMoving()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            if (MonoSingleton<DelusionPlayerActions>.Instance.isDodging == true)
            {
                return false;
            }
        }

        if (playerMove.isMoving == false)
        {
            return false;
        }

        if (MonoSingleton<DelusionManager>.Instance.noGravityCheat == true)
        {
            return false;
        }

        if (playerMove.moveDirection.magnitude > 0.1f && playerMove.isGrounded)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Faster movement shortens the stride delay: with footstepDelay 1.0 and moveSpeed 6, 1.0 - 0.3
    /// = 0.7 seconds; moveSpeed 20 would give 0, which is clamped up to 0.5.
    /// </summary>
    private void CalculateFootstepDelay()
    {
        modifiedFootDelay = footstepDelay;
        float moveSpeedMod = playerMove.moveSpeed * 0.05f;
        modifiedFootDelay -= moveSpeedMod;
        modifiedFootDelay = Mathf.Clamp(modifiedFootDelay, 0.5f, 1.5f);
    }

    private void CalculateFootsteps()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            if (MonoSingleton<DelusionPlayerActions>.Instance.isDodging == true)
            {
                return;
            }
        }

        // With a 0.7 delay the left foot sounds once the timer passes 0.7 and the right once it
        // passes 1.4, after which the cycle restarts from zero.
        if (footstepTimer > modifiedFootDelay && !leftFootPlayed)
        {
            leftfoot.PlayOneShot(ReturnFootstepClip());
            leftFootPlayed = true;
        }
        else if (footstepTimer > modifiedFootDelay * 2)
        {
            rightfoot.PlayOneShot(ReturnFootstepClip());
            footstepTimer = 0;
            leftFootPlayed = false;
        }

        if (playerMove.moveDirection.magnitude > 0.1f && playerMove.isGrounded)
        {
            footstepTimer += Time.deltaTime;
        }
        else
        {
            footstepTimer = 0;
        }
    }

    private AudioClip ReturnFootstepClip()
    {
        // The ray has no length limit, so the first collider anywhere below the player decides the
        // surface.
        if (Physics.Raycast(transform.position, -Vector3.up, out groundHit))
        {
            MeshRenderer meshToCheck = groundHit.transform.GetComponent<MeshRenderer>();
            Texture2D texToCheck;
            if (meshToCheck != null)
            {
                texToCheck = meshToCheck.material.mainTexture as Texture2D;
            }
            else
            {
                return ReturnRandomStep(defaultFootsteps);
            }

            FootstepTextures footTexToReturn = TextureMatch(texToCheck);
            if (footTexToReturn != null)
            {
                return ReturnRandomStep(footTexToReturn);
            }
        }

        return ReturnRandomStep(defaultFootsteps);
    }

    private FootstepTextures TextureMatch(Texture2D texFind)
    {
        foreach (FootstepTextures footTex in footTexs)
        {
            if (footTex.textures != null)
            {
                foreach (Texture2D texture in footTex.textures)
                {
                    // Textures are compared by reference, and the first group listing the texture
                    // wins.
                    if (texFind == texture)
                    {
                        return footTex;
                    }
                }
            }
        }
        return null;
    }

    private AudioClip ReturnRandomStep(FootstepTextures footTex)
    {
        // Random.Range with ints excludes the upper bound, so the index spans the whole array;
        // each group needs at least one clip.
        return footTex.footsteps[Random.Range(0, footTex.footsteps.Length)];
    }
}
