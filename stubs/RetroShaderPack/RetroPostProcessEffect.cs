// Stand-in for the post-process effect of the "Retro 3D Shader Pack for Unity" (LEAKYFINGERS; a third-party
// asset that can't be had here): its pixel-scale setting, kept and not rendered.
using UnityEngine.Rendering.PostProcessing;

public sealed class RetroPostProcessEffect : PostProcessEffectSettings
{
    public IntParameter PixelScale = new IntParameter(1);
}
