// Stand-in for TMPro.TMP_Text (TextMesh Pro): the text component's state (text, colour and alpha, margins, alignment, wrapping)
// and the size its text needs; no rendering.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        /// <summary>The alpha of the text's colour</summary>
        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>Left, top, right, bottom</summary>
        public Vector4 margin { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public float fontSize { get; set; } = 36;

        /// <summary>Width the text needs on one line per line break: its longest line (rich text tags left out) at about half an em a character, plus the margins</summary>
        public float preferredWidth
        {
            get { return Lines().Max(line => line.Length) * fontSize * CharacterWidth + margin.x + margin.z; }
        }

        /// <summary>Height the text needs: its lines at a line height of 1.2 em, plus the margins</summary>
        public float preferredHeight
        {
            get { return Lines().Length * fontSize * LineHeight + margin.y + margin.w; }
        }

        const float CharacterWidth = 0.5f;
        const float LineHeight = 1.2f;

        string[] Lines()
        {
            return Regex.Replace(text, "<[^>]*>", "").Split('\n');
        }
    }
}
