// Stand-in for Spire.Doc: a renderer's plain stand-in. The document is laid out as a plain flow of paragraphs and table rows
// on A4 pages (text measured through PDFsharp) and drawn as PDF (PDFsharp), XPS, page images or printed pages; Html, Rtf and Odt hold the text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;

namespace Spire.Doc
{
    internal static class PlainFormats
    {
        private const float PageWidth = 595, PageHeight = 842, Margin = 50;

        /// <summary>Something drawn on a page: text (Text set), a picture (Image set) or a cell's frame.</summary>
        internal sealed class Item
        {
            public float X, Y, Width, Height, Size;
            public string Text;
            public bool Bold, Italic;
            public Color Color;
            public byte[] Image;
        }

        private sealed class Line
        {
            public float Height;
            public bool PageBreak;
            public List<Item> Items = new List<Item>();
        }

        #region Layout

        public static List<List<Item>> Paginate(Document document)
        {
            FontFiles.Register();
            XGraphics measure = XGraphics.CreateMeasureContext(new XSize(PageWidth, PageHeight), XGraphicsUnit.Point, XPageDirection.Downwards);
            List<List<Item>> pages = new List<List<Item>>();
            foreach (Section section in document.Sections)
            {
                pages.Add(new List<Item>());
                float y = Margin;
                foreach (Body body in new Body[] { section.HeadersFooters.Header, section.Body, section.HeadersFooters.Footer })
                {
                    foreach (Line line in BodyLines(document, measure, body, Margin, PageWidth - 2 * Margin))
                    {
                        if (line.PageBreak || y + line.Height > PageHeight - Margin && y > Margin)
                        {
                            pages.Add(new List<Item>());
                            y = Margin;
                        }
                        line.Items.ForEach(x => x.Y += y);
                        pages[pages.Count - 1].AddRange(line.Items);
                        y += line.Height;
                    }
                }
            }
            if (pages.Count == 0)
            {
                pages.Add(new List<Item>());
            }
            return pages;
        }

        private static List<Line> BodyLines(Document document, XGraphics measure, Body body, float x, float width)
        {
            List<Line> lines = new List<Line>();
            foreach (DocumentObject item in body.ChildObjects)
            {
                if (item is Paragraph paragraph)
                {
                    lines.AddRange(ParagraphLines(document, measure, paragraph, x, width));
                }
                else if (item is Table table)
                {
                    lines.AddRange(table.Rows.Select(row => RowLine(document, measure, row, x, width)));
                }
            }
            return lines;
        }

        /// <summary>One line for the row: each cell's content stacked in its column, framed to the row's height.</summary>
        private static Line RowLine(Document document, XGraphics measure, TableRow row, float x, float width)
        {
            Line line = new Line { Height = row.Height };
            List<TableCell> cells = row.Cells.ToList();
            float widths = cells.Sum(c => c.Width);
            List<(float X, float Width)> columns = new List<(float, float)>();
            foreach (TableCell cell in cells)
            {
                float cellWidth = cells.All(c => c.Width > 0) && widths > 0 ? width * cell.Width / widths : width / cells.Count;
                float cellX = columns.Count > 0 ? columns[columns.Count - 1].X + columns[columns.Count - 1].Width : x;
                columns.Add((cellX, cellWidth));
                float y = 2;
                foreach (Line inner in BodyLines(document, measure, cell, cellX + 3, cellWidth - 6))
                {
                    inner.Items.ForEach(i => i.Y += y);
                    line.Items.AddRange(inner.Items);
                    y += inner.Height;
                }
                line.Height = Math.Max(line.Height, y + 2);
            }
            Table table = row.Owner as Table;
            if (table?.TableFormat.Borders.borderType != BorderStyle.None)
            {
                line.Items.AddRange(columns.Select(c => new Item { X = c.X, Y = 0, Width = c.Width, Height = line.Height }));
            }
            return line;
        }

        private static List<Line> ParagraphLines(Document document, XGraphics measure, Paragraph paragraph, float x, float width)
        {
            Style style = paragraph.StyleName != null ? document.Styles[paragraph.StyleName] : null;
            CharacterFormat styleFormat = style?.CharacterFormat ?? new CharacterFormat();
            HorizontalAlignment alignment = paragraph.Format.horizontalAlignment ?? (style as ParagraphStyle)?.ParagraphFormat.horizontalAlignment ?? HorizontalAlignment.Left;
            List<Line> lines = new List<Line>();
            Line line = new Line();
            float cx = 0;
            float lastSize = styleFormat.fontSize ?? 11;

            void EndLine(bool pageBreak)
            {
                line.Height = Math.Max(line.Height, lastSize * 1.2f);
                float used = line.Items.Select(i => i.X + i.Width).DefaultIfEmpty(0).Max();
                float offset = alignment == HorizontalAlignment.Center ? (width - used) / 2 : alignment == HorizontalAlignment.Right ? width - used : 0;
                line.Items.ForEach(i => { i.X += x + Math.Max(offset, 0); i.Y = line.Height - i.Height; });
                lines.Add(line);
                line = new Line { PageBreak = pageBreak };
                cx = 0;
            }

            foreach (DocumentObject child in paragraph.ChildObjects)
            {
                if (child is TextRange range)
                {
                    CharacterFormat format = range.CharacterFormat;
                    Item look = new Item
                    {
                        Size = format.fontSize ?? styleFormat.fontSize ?? 11,
                        Bold = format.bold ?? styleFormat.bold ?? false,
                        Italic = format.italic ?? styleFormat.italic ?? false,
                        Color = !format.textColor.IsEmpty ? format.textColor : !styleFormat.textColor.IsEmpty ? styleFormat.textColor : Color.Black
                    };
                    lastSize = look.Size;
                    XFont font = new XFont(FontFiles.Family, look.Size, look.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                    foreach (string token in Regex.Split(range.Text, @"(\r\n|[\n\r\v\t ])").Where(t => t.Length > 0))
                    {
                        if (token == "\t")
                        {
                            cx = (float)Math.Floor(cx / 36 + 1) * 36;
                        }
                        else if (token.Trim('\r', '\n', '\v').Length == 0)
                        {
                            EndLine(false);
                        }
                        else
                        {
                            float tokenWidth = (float)measure.MeasureString(token, font).Width;
                            if (token != " " && cx + tokenWidth > width && cx > 0)
                            {
                                EndLine(false);
                            }
                            if (token != " ")
                            {
                                line.Items.Add(new Item { X = cx, Width = tokenWidth, Height = look.Size * 1.2f, Size = look.Size, Text = token, Bold = look.Bold, Italic = look.Italic, Color = look.Color });
                            }
                            cx += tokenWidth;
                        }
                    }
                }
                else if (child is DocPicture picture && picture.ImageBytes != null)
                {
                    float scale = picture.Width > width ? width / picture.Width : 1;
                    if (cx + picture.Width * scale > width && cx > 0)
                    {
                        EndLine(false);
                    }
                    line.Items.Add(new Item { X = cx, Width = picture.Width * scale, Height = picture.Height * scale, Image = picture.ImageBytes });
                    line.Height = Math.Max(line.Height, picture.Height * scale);
                    cx += picture.Width * scale;
                }
                else if (child is Break lineBreak)
                {
                    EndLine(lineBreak.BreakType == BreakType.PageBreak);
                }
            }
            EndLine(false);
            lines[0].Height += paragraph.Format.BeforeSpacing;
            lines[0].Items.ForEach(i => i.Y += paragraph.Format.BeforeSpacing);
            lines[lines.Count - 1].Height += paragraph.Format.AfterSpacing;
            return lines;
        }

        #endregion

        #region Drawn formats

        public static void WritePdf(Document document, Stream stream)
        {
            List<List<Item>> pages = Paginate(document);
            PdfDocument pdf = new PdfDocument();
            foreach (List<Item> items in pages)
            {
                PdfPage page = pdf.AddPage();
                page.Width = XUnit.FromPoint(PageWidth);
                page.Height = XUnit.FromPoint(PageHeight);
                using XGraphics graphics = XGraphics.FromPdfPage(page);
                foreach (Item item in items)
                {
                    if (item.Text != null)
                    {
                        XFont font = new XFont(FontFiles.Family, item.Size, item.Bold ? (item.Italic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold) : item.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                        graphics.DrawString(item.Text, font, new XSolidBrush(XColor.FromArgb(item.Color.ToArgb())), item.X, item.Y, XStringFormats.TopLeft);
                    }
                    else if (item.Image != null)
                    {
                        using XImage image = XImage.FromStream(new MemoryStream(item.Image));
                        graphics.DrawImage(image, item.X, item.Y, item.Width, item.Height);
                    }
                    else
                    {
                        graphics.DrawRectangle(new XPen(XColors.Black, 0.5), item.X, item.Y, item.Width, item.Height);
                    }
                }
            }
            pdf.Save(stream, false);
        }

        /// <summary>Draws one laid-out page on a bitmap at 96 dots per inch.</summary>
        public static Bitmap DrawPage(List<Item> items)
        {
            Bitmap bitmap = new Bitmap((int)(PageWidth * 96 / 72), (int)(PageHeight * 96 / 72));
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            Draw(graphics, items);
            return bitmap;
        }

        /// <summary>Draws one laid-out page, in points from the top left corner.</summary>
        public static void Draw(Graphics graphics, List<Item> items)
        {
            graphics.PageUnit = GraphicsUnit.Point;
            foreach (Item item in items)
            {
                if (item.Text != null)
                {
                    using Font font = new Font(FontFamily.GenericSansSerif, item.Size, (item.Bold ? FontStyle.Bold : FontStyle.Regular) | (item.Italic ? FontStyle.Italic : FontStyle.Regular), GraphicsUnit.Point);
                    using SolidBrush brush = new SolidBrush(item.Color);
                    graphics.DrawString(item.Text, font, brush, item.X, item.Y);
                }
                else if (item.Image != null)
                {
                    using Image image = Image.FromStream(new MemoryStream(item.Image));
                    graphics.DrawImage(image, item.X, item.Y, item.Width, item.Height);
                }
                else
                {
                    graphics.DrawRectangle(Pens.Black, item.X, item.Y, item.Width, item.Height);
                }
            }
        }

        /// <summary>An XPS package of fixed pages: the text as glyphs of one embedded font, cell frames as paths.</summary>
        public static void WriteXps(Document document, Stream stream)
        {
            const float scale = 96f / 72f;
            List<List<Item>> pages = Paginate(document);
            using ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true);
            void Add(string name, string text)
            {
                using StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
                writer.Write(text);
            }
            Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
                + "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/>"
                + "<Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/></Types>");
            Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocSeq.fdseq\"/></Relationships>");
            Add("FixedDocSeq.fdseq", "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>");
            Add("Documents/1/FixedDoc.fdoc", "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\">" + string.Concat(pages.Select((p, i) => $"<PageContent Source=\"Pages/{i + 1}.fpage\"/>")) + "</FixedDocument>");
            zip.CreateEntry("Resources/font.ttf").Open().Using(x => x.Write(FontFiles.GetBytes(FontFiles.Regular)));
            string Number(float value) => (value * scale).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < pages.Count; i++)
            {
                StringBuilder page = new StringBuilder($"<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"{Number(PageWidth)}\" Height=\"{Number(PageHeight)}\" xml:lang=\"und\">");
                foreach (Item item in pages[i].Where(x => x.Image == null))
                {
                    page.Append(item.Text != null
                        ? $"<Glyphs Fill=\"#{item.Color.ToArgb():X8}\" FontUri=\"/Resources/font.ttf\" FontRenderingEmSize=\"{Number(item.Size)}\" OriginX=\"{Number(item.X)}\" OriginY=\"{Number(item.Y + item.Size)}\""
                            + $" UnicodeString=\"{(item.Text.StartsWith("{") ? "{}" : "")}{WebUtility.HtmlEncode(item.Text)}\"{(item.Bold ? " StyleSimulations=\"BoldSimulation\"" : "")}/>"
                        : $"<Path Stroke=\"#FF000000\" StrokeThickness=\"0.67\" Data=\"M {Number(item.X)},{Number(item.Y)} H {Number(item.X + item.Width)} V {Number(item.Y + item.Height)} H {Number(item.X)} Z\"/>");
                }
                Add($"Documents/1/Pages/{i + 1}.fpage", page.Append("</FixedPage>").ToString());
                Add($"Documents/1/Pages/_rels/{i + 1}.fpage.rels", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/required-resource\" Target=\"/Resources/font.ttf\"/></Relationships>");
            }
        }

        private static void Using(this Stream stream, Action<Stream> action)
        {
            using (stream)
            {
                action(stream);
            }
        }

        #endregion

        #region Text formats

        /// <summary>Header, body and footer of each section: a line for each paragraph, a line for each table row with its cells tab-separated.</summary>
        public static string GetText(Document document)
        {
            StringBuilder text = new StringBuilder();
            foreach (Section section in document.Sections)
            {
                foreach (Body body in new Body[] { section.HeadersFooters.Header, section.Body, section.HeadersFooters.Footer })
                {
                    AppendText(text, body);
                }
            }
            return text.ToString();
        }

        private static void AppendText(StringBuilder text, Body body)
        {
            foreach (DocumentObject item in body.ChildObjects)
            {
                if (item is Paragraph paragraph)
                {
                    text.Append(paragraph.Text).Append(Environment.NewLine);
                }
                else if (item is Table table)
                {
                    foreach (TableRow row in table.Rows)
                    {
                        text.Append(string.Join("\t", row.Cells.Select(c => string.Join(" ", c.Paragraphs.Select(p => p.Text))))).Append(Environment.NewLine);
                    }
                }
            }
        }

        public static void WriteHtml(Document document, Stream stream)
        {
            StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
            foreach (Section section in document.Sections)
            {
                AppendHtml(html, section.HeadersFooters.Header);
                AppendHtml(html, section.Body);
                AppendHtml(html, section.HeadersFooters.Footer);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(html.Append("</body></html>\n").ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void AppendHtml(StringBuilder html, Body body)
        {
            foreach (DocumentObject item in body.ChildObjects)
            {
                if (item is Paragraph paragraph)
                {
                    html.Append("<p>").Append(Regex.Replace(WebUtility.HtmlEncode(paragraph.Text), "\r?\n|\v", "<br>")).Append("</p>\n");
                }
                else if (item is Table table)
                {
                    html.Append("<table border=\"1\">\n");
                    foreach (TableRow row in table.Rows)
                    {
                        html.Append("<tr>");
                        foreach (TableCell cell in row.Cells)
                        {
                            html.Append("<td>");
                            AppendHtml(html, cell);
                            html.Append("</td>");
                        }
                        html.Append("</tr>\n");
                    }
                    html.Append("</table>\n");
                }
            }
        }

        public static void WriteRtf(Document document, Stream stream)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs22" + "\n");
            foreach (string line in GetText(document).Split(Environment.NewLine))
            {
                foreach (char c in line)
                {
                    rtf.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c == '\t' ? @"\tab " : c == '\n' || c == '\v' ? @"\line " : c > 127 ? $@"\u{(short)c}?" : c.ToString());
                }
                rtf.Append(@"\par" + "\n");
            }
            byte[] bytes = Encoding.ASCII.GetBytes(rtf.Append('}').ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>An OpenDocument text package with a paragraph for each line of the document's text.</summary>
        public static void WriteOdt(Document document, Stream stream)
        {
            using ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true);
            void Add(string name, string text, CompressionLevel level)
            {
                using StreamWriter writer = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false));
                writer.Write(text);
            }
            Add("mimetype", "application/vnd.oasis.opendocument.text", CompressionLevel.NoCompression);
            Add("META-INF/manifest.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">"
                + "<manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/>"
                + "<manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/></manifest:manifest>", CompressionLevel.Optimal);
            Add("content.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\""
                + " xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" office:version=\"1.2\"><office:body><office:text>"
                + string.Concat(GetText(document).Split(Environment.NewLine).Select(x => "<text:p>" + WebUtility.HtmlEncode(x) + "</text:p>"))
                + "</office:text></office:body></office:document-content>", CompressionLevel.Optimal);
        }

        #endregion

        /// <summary>The font files text is measured and drawn with: the first sans-serif font found on the system.</summary>
        private sealed class FontFiles : IFontResolver
        {
            public const string Family = "Sans";
            public static readonly string Regular, Bold;

            static FontFiles()
            {
                List<string> files = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" }
                    .Where(x => x.Length > 0 && Directory.Exists(x)).SelectMany(x => Directory.EnumerateFiles(x, "*.ttf", SearchOption.AllDirectories)).ToList();
                string Find(params string[] names) => names.Select(n => files.FirstOrDefault(f => Path.GetFileName(f).Equals(n, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(f => f != null);
                Regular = Find("arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf") ?? files.FirstOrDefault();
                Bold = Find("arialbd.ttf", "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf");
            }

            public static void Register()
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new FontFiles();
                }
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return isBold && Bold != null ? new FontResolverInfo(Bold, false, isItalic) : new FontResolverInfo(Regular, isBold, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                return GetBytes(faceName);
            }

            public static byte[] GetBytes(string file)
            {
                return File.ReadAllBytes(file);
            }
        }
    }
}
