// Stand-in for Spire.Doc: the items a paragraph holds (text ranges, pictures, breaks).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Spire.Doc.Documents;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;

namespace Spire.Doc.Fields
{
    public class TextRange : ParagraphBase
    {
        public TextRange(IDocument document)
        {
        }

        public string Text { get; set; } = "";

        internal override DocumentObject CloneObject()
        {
            return new TextRange(null) { Text = Text, CharacterFormat = CharacterFormat.Clone() };
        }
    }

    public class Break : DocumentObject
    {
        public Break(IDocument document, BreakType breakType)
        {
            BreakType = breakType;
        }

        public BreakType BreakType { get; }

        internal override DocumentObject CloneObject()
        {
            return new Break(null, BreakType);
        }
    }

    /// <summary>A picture held as its image file's bytes, with its size in points.</summary>
    public class DocPicture : DocumentObject
    {
        public DocPicture(IDocument document)
        {
        }

        internal byte[] ImageBytes;

        internal string ContentType = "image/png";

        internal float Width { get; set; }

        internal float Height { get; set; }

        public ShapeHorizontalAlignment HorizontalAlignment { get; set; }

        public ShapeVerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Kept as set; the picture is always written in line with the text.</summary>
        public TextWrappingStyle TextWrappingStyle { get; set; }

        public bool IsUnderText { get; set; }

        internal void LoadImage(Image image)
        {
            using MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            ImageBytes = stream.ToArray();
            Width = image.Width * 72f / image.HorizontalResolution;
            Height = image.Height * 72f / image.VerticalResolution;
        }

        internal override DocumentObject CloneObject()
        {
            return new DocPicture(null) { ImageBytes = ImageBytes, ContentType = ContentType, Width = Width, Height = Height, HorizontalAlignment = HorizontalAlignment, VerticalAlignment = VerticalAlignment, TextWrappingStyle = TextWrappingStyle, IsUnderText = IsUnderText };
        }
    }
}

namespace Spire.Doc
{
    /// <summary>An item of a paragraph that carries a character format.</summary>
    public abstract class ParagraphBase : DocumentObject
    {
        public CharacterFormat CharacterFormat { get; set; } = new CharacterFormat();
    }

    public enum ShapeHorizontalAlignment { None, Left, Center, Right }

    public enum ShapeVerticalAlignment { None, Top, Center, Bottom }
}
