// Stand-in for Spire.Doc: the document, kept in memory; Docx is read and written through DocumentFormat.OpenXml,
// PDF through PDFsharp as a plain flow of paragraphs and tables, other formats as their plain text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Interface;

namespace Spire.Doc
{
    public enum FileFormat { Docx, Docx2013, WordML, PDF, XPS, Html, HTML = Html, Rtf, Odt, ODT = Odt }

    public class Document : DocumentObject, IDocument
    {
        /// <summary>The style definitions of the file the document was loaded from, written back on save.</summary>
        internal DocumentFormat.OpenXml.Wordprocessing.Styles FileStyles;

        public Document()
        {
        }

        public Document(string fileName) : this()
        {
            LoadFromFile(fileName);
        }

        public SectionCollection Sections { get { return new SectionCollection(ChildObjects); } }

        public StyleCollection Styles { get; private set; } = new StyleCollection();

        public bool EmbedFontsInFile { get; set; }

        /// <summary>The dialog whose printer choice the print document takes.</summary>
        public PrintDialog PrintDialog { get; set; }

        /// <summary>Prints the pages as laid out for the drawn formats.</summary>
        public PrintDocument PrintDocument
        {
            get
            {
                PrintDocument printDocument = new PrintDocument();
                List<List<PlainFormats.Item>> pages = null;
                int page = 0;
                printDocument.BeginPrint += (sender, e) => { pages = PlainFormats.Paginate(this); page = 0; };
                printDocument.PrintPage += (sender, e) =>
                {
                    PlainFormats.Draw(e.Graphics, pages[page++]);
                    e.HasMorePages = page < pages.Count;
                };
                if (PrintDialog != null)
                {
                    PrintDialog.Document = printDocument;
                }
                return printDocument;
            }
        }

        public int JPEGQuality { get; set; } = 80;

        public Section AddSection()
        {
            Section section = new Section(this);
            ChildObjects.Add(section);
            return section;
        }

        public void LoadFromFile(string fileName)
        {
            LoadFromFile(fileName, FileFormat.Docx);
        }

        /// <summary>Replaces the content with the Docx file's sections and styles.</summary>
        public void LoadFromFile(string fileName, FileFormat fileFormat)
        {
            using FileStream stream = File.OpenRead(fileName);
            ChildObjects.Clear();
            DocxFormat.Read(this, stream);
        }

        /// <summary>Appends the sections of another Docx file after the last section.</summary>
        public void InsertTextFromFile(string fileName, FileFormat fileFormat)
        {
            Document other = new Document(fileName);
            foreach (Section section in other.Sections)
            {
                ChildObjects.Add(section);
            }
            FileStyles ??= other.FileStyles;
        }

        /// <summary>Writes the file; Docx (also for WordML) in full, the other formats as PlainFormats describes.</summary>
        public bool SaveToFile(string fileName, FileFormat fileFormat)
        {
            using FileStream stream = File.Create(fileName);
            switch (fileFormat)
            {
                case FileFormat.PDF:
                    PlainFormats.WritePdf(this, stream);
                    break;
                case FileFormat.XPS:
                    PlainFormats.WriteXps(this, stream);
                    break;
                case FileFormat.Html:
                    PlainFormats.WriteHtml(this, stream);
                    break;
                case FileFormat.Rtf:
                    PlainFormats.WriteRtf(this, stream);
                    break;
                case FileFormat.Odt:
                    PlainFormats.WriteOdt(this, stream);
                    break;
                default:
                    DocxFormat.Write(this, stream);
                    break;
            }
            return true;
        }

        /// <summary>Draws the document's text on one page-sized image for each page.</summary>
        public Bitmap[] SaveToImages()
        {
            return PlainFormats.Paginate(this).Select(PlainFormats.DrawPage).ToArray();
        }

        public Bitmap SaveToImages(int pageIndex, ImageType type)
        {
            return PlainFormats.DrawPage(PlainFormats.Paginate(this)[pageIndex]);
        }

        /// <summary>The text of every paragraph, one line each, tables cell by cell, tab-separated.</summary>
        public string GetText()
        {
            return PlainFormats.GetText(this);
        }

        public int Replace(string matchString, string newValue, bool caseSensitive, bool wholeWord)
        {
            return ReplaceText(TextPattern(matchString, caseSensitive, wholeWord), newValue);
        }

        public int Replace(Regex pattern, string replace)
        {
            return ReplaceText(pattern, replace);
        }

        public void Close()
        {
            ChildObjects.Clear();
            Styles = new StyleCollection();
            FileStyles = null;
        }

        internal override DocumentObject CloneObject()
        {
            Document document = new Document { FileStyles = (DocumentFormat.OpenXml.Wordprocessing.Styles)FileStyles?.CloneNode(true) };
            CloneChildrenTo(document);
            foreach (Style style in Styles)
            {
                document.Styles.Add(style);
            }
            return document;
        }
    }
}

namespace Spire.Doc.Interface
{
    public interface IDocument
    {
    }

    public interface ITable
    {
        TableCell this[int row, int column] { get; }
    }
}
