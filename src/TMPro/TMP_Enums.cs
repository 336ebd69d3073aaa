/*
 * Shared enums for text layout and rendering: vertex order, texture mapping, masking, alignment,
 * element kind, tag parsing and render flags.
 */
namespace TMPro
{
    public enum VertexSortingOrder
    {
        Normal = 0,
        Reverse = 1,
    }

    public enum TextureMappingOptions
    {
        Character,
        Line,
        Paragraph,
        MatchAspect
    }

    public enum MaskingTypes
    {
        MaskOff = 0,
        MaskHard = 1,
        MaskSoft = 2
    }

    public enum MaskingOffsetMode
    {
        Percentage,
        Pixel
    }

    // Text Alignment Options
    public enum _HorizontalAlignmentOptions
    {
        /// <summary>
        /// Horizontal values use the low byte and vertical values start at 0x100, so their bits
        /// never overlap and one of each can be combined with OR, for example Center 0x2 | Middle
        /// 0x200 gives 0x202.
        /// </summary>
        Left = 0x1,
        Center = 0x2,
        Right = 0x4,
        Justified = 0x8,
        Flush = 0x10,
        Geometry = 0x20
    }

    public enum _VerticalAlignmentOptions
    {
        Top = 0x100,
        Middle = 0x200,
        Bottom = 0x400,
        Baseline = 0x800,
        Geometry = 0x1000,
        Capline = 0x2000
    }

    public enum TMP_TextElementType
    {
        Character,
        Sprite
    }

    // Internal tags indentifiers.
    public enum TagType { None = 0, NumericalValue = 1, StringValue = 2, ColorValue = 4 }

    // Units of measurement.
    public enum TagUnits { Pixels = 0, FontUnits = 1, Percentage = 2 }

    public enum TextRenderFlags
    {
        /// <summary>
        /// Render sets all eight low bits and DontRender sets none of them.
        /// </summary>
        DontRender = 0x0,
        Render = 0xFF,
    }
}
