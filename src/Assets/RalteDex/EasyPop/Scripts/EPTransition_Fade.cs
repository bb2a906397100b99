/*
 * Fades a group of renderers by giving them one shared copy of a material and changing its alpha
 * or alpha cutoff. Init copies the material and leaves it opaque. StartTransition shows the
 * renderers and switches the material to blended or cutout drawing, and progress updates then set
 * transparency through fadeCurve. When the zone finishes opening, the renderers become fully
 * transparent and are deactivated; when it finishes closing, the opaque setup is restored.
 * Optional texture scrolling runs every frame while the renderers are shown.
 */
using UnityEngine;

public class EPTransition_Fade : EPTransition
{
    public enum easyPopFadeMode { Fade, Cutout, };
    [Tooltip("'Fade' animates the material's transparency. 'Cutout' animates material's alpha cutoff (the texture must have varied levels of transparency or the 'Cutout' effect will not be visible)")]
    public easyPopFadeMode transparencyType;

    [Tooltip("transparency curve. Fading moves along the X axis at a linear rate, with 0 being full transparency and 1 being full opacity")]
    public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Tooltip("Renderers of the objects which will fade. These renderers will be assigned a shared material, which will fade in/out when the player enters/exits the Trigger Area. For the effect to appear as intended, all the Renderers must be within the Trigger area.")]
    public Renderer[] renderersToFade;

    [Tooltip("Material to fade. Made to work with Unity's standard shader. If no material is assigned, it will use the material from the first renderer")]
    public Material fadingMaterial;

    /// <summary>
    /// The one material copy that every renderer in renderersToFade shares.
    /// </summary>
    Material fMat;
    Color fColor;
    bool invisible;

    public bool textureScrolling;
    public Vector2 scrollRate = new Vector2(0, 0.4f);

    void Update()
    {
        // Scrolling pauses while the renderers are hidden after a completed opening.
        if (textureScrolling && !invisible)
            fMat.mainTextureOffset += scrollRate * Time.deltaTime;
    }

    public override void Init()
    {
        // init material:
        if (fadingMaterial)
            fMat = new Material(fadingMaterial);
        else
            fMat = new Material(renderersToFade[0].sharedMaterial);
        for (int i = 0; i < renderersToFade.Length; i++)
            renderersToFade[i].sharedMaterial = fMat;

        // The starting colour is kept so that fading replaces only the alpha channel.
        fColor = fMat.color;

        // The material stays opaque until a transition starts.
        SetTransp(false);
    }

    public override void StartTransition()
    {
        // Clearing invisible here resumes scrolling once the renderers are reactivated.
        invisible = false;

        for (int i = 0; i < renderersToFade.Length; i++)
            renderersToFade[i].gameObject.SetActive(true);

        SetTransp(true);
    }

    public override void UpdateValue(float progress)
    {
        UpdateAlpha(fadeCurve.Evaluate(progress));
    }
    /// <summary>
    /// Opening completes with alpha 0, and the renderers are then deactivated until the next
    /// StartTransition.
    /// </summary>
    public override void CompleteFadeIn()
    {
        UpdateAlpha(0);
        invisible = true;

        for (int i = 0; i < renderersToFade.Length; i++)
            renderersToFade[i].gameObject.SetActive(false);
    }
    /// <summary>
    /// With the alpha test and blend keywords off, the leftover alpha or cutoff no longer affects
    /// how the Standard shader draws the material.
    /// </summary>
    public override void CompleteFadeOut()
    {
        SetTransp(false);
    }

    void SetTransp(bool b)
    {
        if (b)
        {
            // fade mode:
            if (transparencyType == easyPopFadeMode.Fade)
            {
                // These settings match the Standard shader's Fade mode: source-alpha blending, no
                // depth writes, and the transparent queue 3000.
                fMat.SetFloat("_Mode", 2);
                fMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                fMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                fMat.SetInt("_ZWrite", 0);
                fMat.DisableKeyword("_ALPHATEST_ON");
                fMat.EnableKeyword("_ALPHABLEND_ON");
                fMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                fMat.renderQueue = 3000;
            }
            // cutout mode:
            else
            {
                // Cutout drawing keeps depth writes and plain blending, discards pixels below
                // _Cutoff, and uses the alpha-test queue 2450.
                fMat.SetOverrideTag("RenderType", "TransparentCutout");
                fMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                fMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                fMat.SetInt("_ZWrite", 1);
                fMat.EnableKeyword("_ALPHATEST_ON");
                fMat.DisableKeyword("_ALPHABLEND_ON");
                fMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                fMat.renderQueue = 2450;
            }
        }
        else
        {
            fMat.SetOverrideTag("RenderType", "");
            fMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            fMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            fMat.SetInt("_ZWrite", 1);
            fMat.DisableKeyword("_ALPHATEST_ON");
            fMat.DisableKeyword("_ALPHABLEND_ON");
            fMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // A render queue of -1 hands the queue back to the shader's default.
            fMat.renderQueue = -1;
        }
    }

    void UpdateAlpha(float a)
    {
        if (transparencyType == easyPopFadeMode.Fade)
        {
            Color mixedFColor = new Color(fColor.r, fColor.g, fColor.b, a);
            fMat.color = mixedFColor;
        }
        else
        {
            // The cutoff is inverted so that a higher alpha keeps more pixels: an alpha of 0.3
            // sets a cutoff of 0.7, which drops texels whose alpha is below 0.7.
            fMat.SetFloat("_Cutoff", 1 - a);
        }
    }
}
