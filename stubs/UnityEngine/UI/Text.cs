// Stand-in for Unity's UI Text: holds the text and its settings; the preferred size is worked out plainly from
// the characters and the font size (a half em for ASCII, a full em for the rest), nothing is drawn.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private static readonly Regex s_RichTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1f;

        private string[] Lines()
        {
            string shown = supportRichText ? s_RichTags.Replace(m_Text, string.Empty) : m_Text;
            return shown.Length == 0 ? new string[0] : shown.Split('\n');
        }

        private float Width(string line)
        {
            float width = 0;
            foreach (char c in line)
                width += c < 0x80 ? fontSize * 0.5f : fontSize;
            return width;
        }

        public virtual float preferredWidth
        {
            get
            {
                float width = 0;
                foreach (string line in Lines())
                    width = Math.Max(width, Width(line));
                return width;
            }
        }

        // Lines are wrapped at the rect's width when the text wraps.
        public virtual float preferredHeight
        {
            get
            {
                float wrapWidth = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0;
                int count = 0;
                foreach (string line in Lines())
                    count += wrapWidth > 0 ? Math.Max(1, (int)Math.Ceiling(Width(line) / wrapWidth)) : 1;
                return count * fontSize * lineSpacing;
            }
        }
    }
}
