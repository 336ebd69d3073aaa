// Stand-in for the TextMesh Pro package (TMPro): the text components and types that src/TMPro does not hold; text and styling are held, nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Gives the text components default values (36-point size, top-left alignment, white face,
    /// black outline) and the enum values and gradient struct they use.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, TopJustified = 0x108,
        Left = 0x201, Center = 0x202, Right = 0x204, Justified = 0x208,
        BottomLeft = 0x401, Bottom = 0x402, BottomRight = 0x404, BottomJustified = 0x408
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10,
        SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200
    }

    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        private Material m_FontMaterial;

        public virtual string text { get; set; } = string.Empty;
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Color32 faceColor { get; set; } = Color.white;
        public Color32 outlineColor { get; set; } = Color.black;
        public float outlineWidth { get; set; }
        public bool enableVertexGradient { get; set; }
        public VertexGradient colorGradient { get; set; }

        // This text's own instance of its font material.
        public virtual Material fontMaterial
        {
            // The first read here makes a blank Material, whereas TextMesh Pro instances the
            // text's shared font material.
            get { return m_FontMaterial ?? (m_FontMaterial = new Material()); }
            set { m_FontMaterial = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
