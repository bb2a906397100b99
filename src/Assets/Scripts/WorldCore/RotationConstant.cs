using UnityEngine;

// Turns its transform at a constant speed (degrees per second on each axis), e.g. the gears of a
// MovingFactory, which pauses and restarts it.
public class RotationConstant : MonoBehaviour
{
    public Vector3 rotationSpeed = new Vector3(0f, 0f, 30f);

    private bool isPaused;

    private void Update()
    {
        if (isPaused) {
            return;
        }

        transform.Rotate(rotationSpeed * Time.deltaTime);
    }

    public void PauseRotate() {
        isPaused = true;
    }

    public void RestartRotate() {
        isPaused = false;
    }
}
