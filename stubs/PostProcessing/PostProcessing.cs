// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing; can't be had here): a profile
// hands out one settings object per effect type (every effect is there, enabled), made on first ask and kept, so the values the game sets stick.
// Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public ParameterOverride() { }
        public ParameterOverride(T value) { this.value = value; }
    }

    public sealed class BoolParameter : ParameterOverride<bool> { public BoolParameter() { } public BoolParameter(bool value) : base(value) { } }
    public sealed class FloatParameter : ParameterOverride<float> { public FloatParameter() { } public FloatParameter(float value) : base(value) { } }
    public sealed class IntParameter : ParameterOverride<int> { public IntParameter() { } public IntParameter(int value) : base(value) { } }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter(true);
    }

    public sealed class Bloom : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public sealed class ColorGrading : PostProcessEffectSettings { public FloatParameter brightness = new FloatParameter(); }
    public sealed class DepthOfField : PostProcessEffectSettings { public FloatParameter focusDistance = new FloatParameter(10f); }
    public sealed class LensDistortion : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public sealed class MotionBlur : PostProcessEffectSettings { public IntParameter sampleCount = new IntParameter(10); }

    public sealed class PostProcessProfile : ScriptableObject
    {
        readonly Dictionary<Type, PostProcessEffectSettings> settings = new Dictionary<Type, PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            if (!settings.TryGetValue(typeof(T), out var s)) settings[typeof(T)] = s = CreateInstance<T>();
            outSetting = (T)s;
            return true;
        }
    }

    /// <summary>As Unity's, profile is the volume's own profile, made on first use.</summary>
    public sealed class PostProcessVolume : MonoBehaviour
    {
        PostProcessProfile m_Profile;
        public PostProcessProfile profile => m_Profile != null ? m_Profile : m_Profile = ScriptableObject.CreateInstance<PostProcessProfile>();
    }
}
