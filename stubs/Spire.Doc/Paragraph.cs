// Stand-in for Spire.Doc: paragraphs, styles and the enumerations the callers name.
using System.Drawing;
using System.Linq;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;

namespace Spire.Doc.Documents
{
    public enum HorizontalAlignment { Left, Center, Right, Justify }

    public enum VerticalAlignment { Top, Middle, Bottom }

    public enum ImageType { Bitmap, Metafile, Png = 7 }

    public enum BorderStyle { None, Single }

    public enum BreakType { PageBreak, LineBreak }

    public enum UnderlineStyle { None, Single }

    public enum LayoutType { Fixed, AutoFit }

    public enum TextWrappingStyle { Inline, InFrontOfText }

    public class Paragraph : DocumentObject
    {
        public Paragraph(IDocument document)
        {
        }

        public ParagraphFormat Format { get; internal set; } = new ParagraphFormat();

        internal string StyleName { get; set; }

        /// <summary>The format of the paragraph mark, which text added to the paragraph takes.</summary>
        internal CharacterFormat ParagraphMark;

        /// <summary>The text of every text range in order; setting it leaves one text range holding the new text.</summary>
        public string Text
        {
            get { return string.Concat(ChildObjects.Items.Select(x => x is TextRange range ? range.Text : x is Break ? "\n" : "")); }
            set
            {
                CharacterFormat format = ChildObjects.Items.OfType<TextRange>().FirstOrDefault()?.CharacterFormat;
                ChildObjects.Clear();
                TextRange range = AppendText(value);
                if (format != null)
                {
                    range.CharacterFormat = format.Clone();
                }
            }
        }

        public TextRange AppendText(string text)
        {
            TextRange range = new TextRange(Document) { Text = text, CharacterFormat = ParagraphMark?.Clone() ?? new CharacterFormat() };
            ChildObjects.Add(range);
            return range;
        }

        public Break AppendBreak(BreakType breakType)
        {
            Break item = new Break(Document, breakType);
            ChildObjects.Add(item);
            return item;
        }

        public DocPicture AppendPicture(Image image)
        {
            DocPicture picture = new DocPicture(Document);
            picture.LoadImage(image);
            ChildObjects.Add(picture);
            return picture;
        }

        /// <summary>Gives the paragraph the style; what the style sets wins over the same settings made directly on the paragraph and its text.</summary>
        public void ApplyStyle(string styleName)
        {
            StyleName = styleName;
            Style style = Document?.Styles[styleName];
            if (style == null)
            {
                return;
            }
            foreach (CharacterFormat format in ChildObjects.Items.OfType<TextRange>().Select(x => x.CharacterFormat).Append(ParagraphMark).Where(x => x != null))
            {
                format.GiveWayTo(style.CharacterFormat);
            }
            if (style is ParagraphStyle paragraphStyle && paragraphStyle.ParagraphFormat.horizontalAlignment != null)
            {
                Format.horizontalAlignment = null;
                (Format.Raw as DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties)?.RemoveAllChildren<DocumentFormat.OpenXml.Wordprocessing.Justification>();
            }
        }

        internal override DocumentObject CloneObject()
        {
            Paragraph paragraph = new Paragraph(null) { Format = Format.Clone(), StyleName = StyleName, ParagraphMark = ParagraphMark?.Clone() };
            CloneChildrenTo(paragraph);
            return paragraph;
        }
    }

    public class Style
    {
        public string Name { get; set; }

        public CharacterFormat CharacterFormat { get; } = new CharacterFormat();
    }

    public class ParagraphStyle : Style
    {
        public ParagraphStyle(IDocument document)
        {
        }

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
    }
}
