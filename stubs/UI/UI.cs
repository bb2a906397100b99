// Stand-in for Unity's UI package (UnityEngine.UI; can't be had here): graphics and controls keep the values
// the game sets (colour, sprite, fill, text, interactable, slider value, toggle state) and draw nothing.
// Text.TextShown is a hook the host can set to print the texts the game shows.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : MaskableGraphic
    {
        /// <summary>Host hook (not Unity's): called with the component and the new text each time the game sets a text.</summary>
        public static Action<Text, string> TextShown;

        string m_Text = "";
        public virtual string text
        {
            get => m_Text;
            set { m_Text = value ?? ""; TextShown?.Invoke(this, m_Text); }
        }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3 }
        public Mode mode { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
        public void SetIsOnWithoutNotify(bool value) => isOn = value;
    }

    /// <summary>The value stays within 0..maxValue (maxValue 1 until the game sets it), as Unity's does.</summary>
    public class Slider : Selectable
    {
        float m_Value, m_MaxValue = 1f;
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, 0f, Math.Max(0f, m_MaxValue)); }
        public void SetValueWithoutNotify(float input) => value = input;
    }

    public class Scrollbar : Selectable { }

    public class Dropdown : Selectable { }
}
