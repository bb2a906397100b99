/*
 * Mirrors the player camera each LateUpdate, using the same rotation and the position divided by
 * skyboxScale: at a scale of 100, a camera at (500, 0, 0) puts this object at (5, 0, 0) locally.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SkyboxCamera : MonoBehaviour
{
    public Transform playerCamera;
    public float skyboxScale;

    private void Start()
    {
        if (playerCamera == null) {
            playerCamera = MonoSingleton<DelusionManager>.Instance.GetPlayer(true).transform;
        }
    }

    private void LateUpdate()
    {
        transform.rotation = playerCamera.rotation;
        transform.localPosition = playerCamera.position / skyboxScale;
    }
}
