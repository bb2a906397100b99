/*
 * Turns a chosen object about one axis from the day-night clock. The other two Euler angles are
 * held at the values the object had at Start.
 */
using UnityEngine;

public class RotateByTime : MonoBehaviour
{
    public enum RotationAngle {
        x,
        y,
        z
    }

    public RotationAngle rotationAngle;

    private float xAngle, yAngle, zAngle;
    public GameObject objectToRotate;

    void Start()
    {
        xAngle = objectToRotate.transform.eulerAngles.x;
        yAngle = objectToRotate.transform.eulerAngles.y;
        zAngle = objectToRotate.transform.eulerAngles.z;
    }

    private void Update()
    {
        // A quarter degree per clock second, reversed: at starTimeSeconds 360, rotation is 90 and
        // the angle applied is 270.
        float rotation = MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds / 4;
        float inverseRotation = 360 - rotation;
        switch (rotationAngle) {
            // Any value outside x, y and z leaves the object untouched.
            default: {
                return;
            }
            case RotationAngle.x: {
                objectToRotate.transform.localRotation = Quaternion.Euler(inverseRotation, yAngle, zAngle);
                return;
            }
            case RotationAngle.y: {
                objectToRotate.transform.localRotation = Quaternion.Euler(xAngle, inverseRotation, zAngle);
                return;
            }
            case RotationAngle.z: {
                objectToRotate.transform.localRotation = Quaternion.Euler(xAngle, yAngle, inverseRotation);
                return;
            }
        }
    }
}
