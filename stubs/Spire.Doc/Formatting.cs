// Stand-in for Spire.Doc: character, paragraph, cell and table formats. Values read from a file keep their
// OpenXml properties element (Raw); values set in code are written over it when the document is saved.
using System.Drawing;
using DocumentFormat.OpenXml;
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Formatting
{
    public class CharacterFormat
    {
        internal OpenXmlElement Raw;
        internal float? fontSize;
        internal Color textColor = Color.Empty;
        internal bool? bold;
        internal bool? italic;
        internal string fontName;
        internal UnderlineStyle? underlineStyle;

        public float FontSize { get { return fontSize ?? 11; } set { fontSize = value; } }

        public Color TextColor { get { return textColor; } set { textColor = value; } }

        public bool Bold { get { return bold ?? false; } set { bold = value; } }

        public bool Italic { get { return italic ?? false; } set { italic = value; } }

        public string FontName { get { return fontName ?? "Calibri"; } set { fontName = value; } }

        public UnderlineStyle UnderlineStyle { get { return underlineStyle ?? UnderlineStyle.None; } set { underlineStyle = value; } }

        /// <summary>Drops the settings the given (style's) format makes.</summary>
        internal void GiveWayTo(CharacterFormat style)
        {
            void Drop<T>(bool set) where T : OpenXmlElement
            {
                if (set)
                {
                    Raw?.RemoveAllChildren<T>();
                }
            }
            Drop<W.RunFonts>(style.fontName != null);
            Drop<W.FontSize>(style.fontSize != null);
            Drop<W.FontSizeComplexScript>(style.fontSize != null);
            Drop<W.Bold>(style.bold != null);
            Drop<W.BoldComplexScript>(style.bold != null);
            Drop<W.Italic>(style.italic != null);
            Drop<W.ItalicComplexScript>(style.italic != null);
            Drop<W.Color>(!style.textColor.IsEmpty);
            Drop<W.Underline>(style.underlineStyle != null);
            fontName = style.fontName != null ? null : fontName;
            fontSize = style.fontSize != null ? null : fontSize;
            bold = style.bold != null ? null : bold;
            italic = style.italic != null ? null : italic;
            textColor = !style.textColor.IsEmpty ? Color.Empty : textColor;
            underlineStyle = style.underlineStyle != null ? null : underlineStyle;
        }

        internal CharacterFormat Clone()
        {
            CharacterFormat format = (CharacterFormat)MemberwiseClone();
            format.Raw = Raw?.CloneNode(true);
            return format;
        }
    }

    public class ParagraphFormat
    {
        internal OpenXmlElement Raw;
        internal HorizontalAlignment? horizontalAlignment;
        internal float? afterSpacing;
        internal float? beforeSpacing;

        public HorizontalAlignment HorizontalAlignment { get { return horizontalAlignment ?? HorizontalAlignment.Left; } set { horizontalAlignment = value; } }

        /// <summary>Space after the paragraph, in points.</summary>
        public float AfterSpacing { get { return afterSpacing ?? 0; } set { afterSpacing = value; } }

        /// <summary>Space before the paragraph, in points.</summary>
        public float BeforeSpacing { get { return beforeSpacing ?? 0; } set { beforeSpacing = value; } }

        internal ParagraphFormat Clone()
        {
            ParagraphFormat format = (ParagraphFormat)MemberwiseClone();
            format.Raw = Raw?.CloneNode(true);
            return format;
        }
    }

    /// <summary>Inner margins of a cell or of every cell of a table, in points.</summary>
    public class Paddings
    {
        internal float? left, top, right, bottom;

        public float Left { get { return left ?? 0; } set { left = value; } }

        public float Top { get { return top ?? 0; } set { top = value; } }

        public float Right { get { return right ?? 0; } set { right = value; } }

        public float Bottom { get { return bottom ?? 0; } set { bottom = value; } }

        public float All { set { left = top = right = bottom = value; } }

        internal bool IsSet { get { return left != null || top != null || right != null || bottom != null; } }

        internal Paddings Clone()
        {
            return (Paddings)MemberwiseClone();
        }
    }

    public class Borders
    {
        internal BorderStyle? borderType;

        public BorderStyle BorderType { get { return borderType ?? BorderStyle.Single; } set { borderType = value; } }
    }

    public class CellFormat
    {
        internal OpenXmlElement Raw;
        internal Color backColor = Color.Empty;
        internal VerticalAlignment? verticalAlignment;

        public Paddings Paddings { get; private set; } = new Paddings();

        public bool SamePaddingsAsTable { get; set; } = true;

        public Color BackColor { get { return backColor; } set { backColor = value; } }

        public VerticalAlignment VerticalAlignment { get { return verticalAlignment ?? VerticalAlignment.Top; } set { verticalAlignment = value; } }

        internal CellFormat Clone()
        {
            CellFormat format = (CellFormat)MemberwiseClone();
            format.Raw = Raw?.CloneNode(true);
            format.Paddings = Paddings.Clone();
            return format;
        }
    }

    public class TableFormat
    {
        internal OpenXmlElement Raw;
        internal OpenXmlElement RawGrid;
        internal LayoutType? layoutType;
        internal float? indentFromLeft;

        public Paddings Paddings { get; private set; } = new Paddings();

        public Borders Borders { get; private set; } = new Borders();

        public LayoutType LayoutType { get { return layoutType ?? LayoutType.AutoFit; } set { layoutType = value; } }

        internal TableFormat Clone()
        {
            TableFormat format = (TableFormat)MemberwiseClone();
            format.Raw = Raw?.CloneNode(true);
            format.RawGrid = RawGrid?.CloneNode(true);
            format.Paddings = Paddings.Clone();
            format.Borders = new Borders { borderType = Borders.borderType };
            return format;
        }
    }
}
