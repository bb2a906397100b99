// Stand-in for TextMeshPro (TMPro; can't be had here): texts keep what the game sets and draw nothing.
// textInfo is worked out from the text when read: characterCount is the text without its rich-text tags,
// pageCount in Page overflow mode is one page per CharactersPerPage characters begun (at least 1), else 1.
// TMP_Text.TextShown is a hook the host can set to print the texts the game shows.
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextOverflowModes { Overflow = 0, Page = 5 }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int pageCount;
    }

    public class TMP_Text : MaskableGraphic
    {
        /// <summary>Stand-in rule (not TextMeshPro's): how many characters fill one page in Page overflow mode.</summary>
        public const int CharactersPerPage = 500;

        /// <summary>Host hook (not TextMeshPro's): called with the component and the new text each time the game sets a text.</summary>
        public static Action<TMP_Text, string> TextShown;

        static readonly Regex Tags = new Regex("<[^<>]*>");
        string m_text = "";
        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public virtual string text
        {
            get => m_text;
            set { m_text = value ?? ""; TextShown?.Invoke(this, m_text); }
        }

        public int maxVisibleCharacters { get; set; } = 99999;
        public TextOverflowModes overflowMode { get; set; }
        public int pageToDisplay { get; set; } = 1;

        public TMP_TextInfo textInfo
        {
            get
            {
                m_textInfo.characterCount = Tags.Replace(m_text, "").Length;
                m_textInfo.pageCount = overflowMode == TextOverflowModes.Page
                    ? Math.Max(1, (m_textInfo.characterCount + CharactersPerPage - 1) / CharactersPerPage) : 1;
                return m_textInfo;
            }
        }

        /// <summary>Nothing to lay out here: textInfo always follows the text.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
