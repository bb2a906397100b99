using UnityEngine;

// Scrolls the main texture of its renderer's material by ScrollX/ScrollY per second, e.g. the tracks of a
// MovingFactory. defaultValues keeps the starting [ScrollX, ScrollY]: RestartScroll goes back to them,
// and MovingFactory reverses a track by setting ScrollX/ScrollY to their negatives.
public class TextureScroll : MonoBehaviour
{
    public float ScrollX = 0.5f;
    public float ScrollY = 0f;

    [HideInInspector]
    public float[] defaultValues;

    private Renderer rend;
    private Vector2 offset;
    private bool isPaused;

    private void Awake()
    {
        rend = GetComponent<Renderer>();
        defaultValues = new float[] { ScrollX, ScrollY };
    }

    private void Update()
    {
        if (isPaused || rend == null) {
            return;
        }

        offset += new Vector2(ScrollX, ScrollY) * Time.deltaTime;
        rend.material.mainTextureOffset = offset;
    }

    public void PauseScroll() {
        isPaused = true;
    }

    public void RestartScroll() {
        if (defaultValues == null || defaultValues.Length < 2) {
            defaultValues = new float[] { ScrollX, ScrollY };
        }

        ScrollX = defaultValues[0];
        ScrollY = defaultValues[1];
        isPaused = false;
    }
}
