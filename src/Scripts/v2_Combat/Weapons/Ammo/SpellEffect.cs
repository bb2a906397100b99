/*
 * Plays a one-shot effect. StartEffect shows the graphics, fires the animator's activate trigger,
 * forces the configured state and plays the sound. AnimComplete hides the whole object afterward.
 */
using UnityEngine;

public class SpellEffect : MonoBehaviour
{
    public string animationString = "EffectStart";

    [Header("Graphics")]
    public GameObject effectGfx;
    public Animator effectAnim;
    public AudioSource explosionSFX;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void StartEffect()
    {
        effectGfx.SetActive(true);
        effectAnim.SetTrigger("activate");
        effectAnim.Play(animationString);
        explosionSFX.Play();
    }

    public void AnimComplete()
    {
        Debug.Log("ExplosionAnim Complete");

        gameObject.SetActive(false);
    }
}
