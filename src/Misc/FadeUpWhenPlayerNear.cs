/*
 * Fades a material's alpha down at Start, up while a Player-tagged collider is inside this
 * trigger, and down again when it leaves.
 */
using UnityEngine;

public class FadeUpWhenPlayerNear : MonoBehaviour
{
    public MaterialFadeAlpha fadeAlphaScript;

    private void Start() {
        fadeAlphaScript.FadeDown();
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player"){
        Debug.Log("FADING UP");
        fadeAlphaScript.FadeUp();
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") fadeAlphaScript.FadeDown();
    }
}
