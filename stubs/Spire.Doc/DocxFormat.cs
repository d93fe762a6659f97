// Stand-in for Spire.Doc: reads a Docx file into the in-memory model and writes the model out as Docx, through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Paragraph = Spire.Doc.Documents.Paragraph;

namespace Spire.Doc
{
    internal static class DocxFormat
    {
        #region Reading

        public static void Read(Document document, Stream stream)
        {
            using WordprocessingDocument package = WordprocessingDocument.Open(stream, false);
            MainDocumentPart main = package.MainDocumentPart;
            document.FileStyles = (W.Styles)main.StyleDefinitionsPart?.Styles?.CloneNode(true);
            Section section = document.AddSection();
            foreach (OpenXmlElement element in Blocks(main.Document.Body))
            {
                W.SectionProperties properties = element as W.SectionProperties ?? (element as W.Paragraph)?.ParagraphProperties?.SectionProperties;
                // The empty paragraph that only carries the break after a section ending in a table is not content.
                if (!(element is W.SectionProperties) && !(properties != null && !element.Descendants<W.Run>().Any() && element.PreviousSibling() is W.Table))
                {
                    section.Body.ChildObjects.Add(ReadBlock(element, main));
                }
                if (properties != null)
                {
                    section.Properties = (W.SectionProperties)properties.CloneNode(true);
                    section.HeadersFooters.Header.ChildObjects.Clear();
                    ReadHeaderFooter<W.HeaderReference, HeaderPart>(section.HeadersFooters.Header, properties, main, x => x.Header);
                    ReadHeaderFooter<W.FooterReference, FooterPart>(section.HeadersFooters.Footer, properties, main, x => x.Footer);
                    if (!(element is W.SectionProperties))
                    {
                        section = document.AddSection();
                    }
                }
            }
        }

        private static void ReadHeaderFooter<TReference, TPart>(HeaderFooter target, W.SectionProperties properties, MainDocumentPart main, Func<TPart, OpenXmlElement> root)
            where TReference : W.HeaderFooterReferenceType where TPart : OpenXmlPart
        {
            List<TReference> references = properties.Elements<TReference>().ToList();
            TReference reference = references.FirstOrDefault(x => x.Type == null || x.Type.Value == W.HeaderFooterValues.Default) ?? references.FirstOrDefault();
            if (reference != null && main.GetPartById(reference.Id) is TPart part)
            {
                foreach (OpenXmlElement element in Blocks(root(part)))
                {
                    target.ChildObjects.Add(ReadBlock(element, part));
                }
            }
        }

        /// <summary>The paragraphs and tables of a body, header, footer or cell, content controls opened.</summary>
        private static IEnumerable<OpenXmlElement> Blocks(OpenXmlElement container)
        {
            foreach (OpenXmlElement element in container.ChildElements)
            {
                if (element is W.Paragraph || element is W.Table || element is W.SectionProperties)
                {
                    yield return element;
                }
                else if (element is W.SdtBlock sdt && sdt.SdtContentBlock != null)
                {
                    foreach (OpenXmlElement inner in Blocks(sdt.SdtContentBlock))
                    {
                        yield return inner;
                    }
                }
            }
        }

        private static DocumentObject ReadBlock(OpenXmlElement element, OpenXmlPart part)
        {
            return element is W.Table table ? ReadTable(table, part) : ReadParagraph((W.Paragraph)element, part);
        }

        private static Paragraph ReadParagraph(W.Paragraph source, OpenXmlPart part)
        {
            Paragraph paragraph = new Paragraph(null);
            W.ParagraphProperties properties = (W.ParagraphProperties)source.ParagraphProperties?.CloneNode(true);
            if (properties != null)
            {
                properties.SectionProperties = null;
                paragraph.Format.Raw = properties;
                paragraph.StyleName = properties.ParagraphStyleId?.Val;
                string alignment = properties.Justification?.Val?.ToString();
                paragraph.Format.horizontalAlignment = alignment == "center" ? HorizontalAlignment.Center : alignment == "right" || alignment == "end" ? HorizontalAlignment.Right : alignment == "both" ? HorizontalAlignment.Justify : alignment != null ? HorizontalAlignment.Left : null;
                if (properties.ParagraphMarkRunProperties != null)
                {
                    paragraph.ParagraphMark = ReadCharacterFormat(new W.RunProperties(properties.ParagraphMarkRunProperties.ChildElements.Select(x => x.CloneNode(true))));
                }
            }
            foreach (W.Run run in source.Descendants<W.Run>().Where(x => x.Ancestors<W.Paragraph>().First() == source))
            {
                string text = "";
                foreach (OpenXmlElement item in run.ChildElements)
                {
                    if (item is W.Text t)
                    {
                        text += t.Text;
                    }
                    else if (item is W.TabChar)
                    {
                        text += "\t";
                    }
                    else if (item is W.CarriageReturn || item is W.Break b && (b.Type == null || b.Type.Value == W.BreakValues.TextWrapping))
                    {
                        text += Environment.NewLine;
                    }
                    else if (item is W.Break || item is W.Drawing)
                    {
                        AddText(paragraph, ref text, run);
                        if (item is W.Break)
                        {
                            paragraph.ChildObjects.Add(new Break(null, BreakType.PageBreak));
                        }
                        else
                        {
                            paragraph.ChildObjects.Add(ReadPicture((W.Drawing)item, part));
                        }
                    }
                }
                AddText(paragraph, ref text, run);
            }
            return paragraph;
        }

        private static void AddText(Paragraph paragraph, ref string text, W.Run run)
        {
            if (text.Length > 0)
            {
                paragraph.ChildObjects.Add(new TextRange(null) { Text = text, CharacterFormat = ReadCharacterFormat(run.RunProperties) });
                text = "";
            }
        }

        private static DocPicture ReadPicture(W.Drawing drawing, OpenXmlPart part)
        {
            DocPicture picture = new DocPicture(null);
            string id = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault()?.Embed?.Value;
            if (id != null && part.GetPartById(id) is ImagePart image)
            {
                using Stream stream = image.GetStream();
                using MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                picture.ImageBytes = copy.ToArray();
                picture.ContentType = image.ContentType;
            }
            DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().FirstOrDefault();
            if (extent != null)
            {
                picture.Width = (extent.Cx ?? 0) / 12700f;
                picture.Height = (extent.Cy ?? 0) / 12700f;
            }
            return picture;
        }

        private static CharacterFormat ReadCharacterFormat(W.RunProperties properties)
        {
            CharacterFormat format = new CharacterFormat();
            if (properties == null)
            {
                return format;
            }
            format.Raw = properties.CloneNode(true);
            if (properties.Bold != null)
            {
                format.bold = properties.Bold.Val?.Value ?? true;
            }
            if (properties.Italic != null)
            {
                format.italic = properties.Italic.Val?.Value ?? true;
            }
            if (float.TryParse(properties.FontSize?.Val, NumberStyles.Float, CultureInfo.InvariantCulture, out float halfPoints))
            {
                format.fontSize = halfPoints / 2;
            }
            format.fontName = properties.RunFonts?.Ascii;
            if (int.TryParse(properties.Color?.Val, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
            {
                format.textColor = Color.FromArgb(255, Color.FromArgb(rgb));
            }
            if (properties.Underline?.Val != null)
            {
                string underline = properties.Underline.Val.ToString();
                format.underlineStyle = underline == "none" ? UnderlineStyle.None : UnderlineStyle.Single;
            }
            return format;
        }

        private static Table ReadTable(W.Table source, OpenXmlPart part)
        {
            Table table = new Table(null);
            table.TableFormat.Raw = source.GetFirstChild<W.TableProperties>()?.CloneNode(true);
            table.TableFormat.RawGrid = source.GetFirstChild<W.TableGrid>()?.CloneNode(true);
            table.TableFormat.Borders.borderType = null;
            foreach (W.TableRow sourceRow in source.Elements<W.TableRow>())
            {
                TableRow row = new TableRow(null) { Raw = sourceRow.TableRowProperties?.CloneNode(true) };
                foreach (W.TableCell sourceCell in sourceRow.Elements<W.TableCell>())
                {
                    TableCell cell = new TableCell(null);
                    cell.CellFormat.Raw = sourceCell.TableCellProperties?.CloneNode(true);
                    foreach (OpenXmlElement element in Blocks(sourceCell))
                    {
                        cell.ChildObjects.Add(ReadBlock(element, part));
                    }
                    row.ChildObjects.Add(cell);
                }
                table.ChildObjects.Add(row);
            }
            return table;
        }

        #endregion

        #region Writing

        public static void Write(Document document, Stream stream)
        {
            using WordprocessingDocument package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
            MainDocumentPart main = package.AddMainDocumentPart();
            W.Styles styles = (W.Styles)document.FileStyles?.CloneNode(true)
                ?? new W.Styles(new W.DocDefaults(new W.RunPropertiesDefault(new W.RunPropertiesBaseStyle(new W.RunFonts { Ascii = "Calibri", HighAnsi = "Calibri" }, new W.FontSize { Val = "22" }))));
            foreach (Style style in document.Styles)
            {
                styles.Elements<W.Style>().Where(x => x.StyleId == StyleId(style.Name)).ToList().ForEach(x => x.Remove());
                styles.Append(WriteStyle(style));
            }
            main.AddNewPart<StyleDefinitionsPart>().Styles = styles;
            W.Body body = new W.Body();
            List<Section> sections = document.Sections.ToList();
            foreach (Section section in sections)
            {
                List<OpenXmlElement> blocks = WriteBlocks(section.Body, main);
                W.SectionProperties properties = (W.SectionProperties)section.Properties?.CloneNode(true)
                    ?? new W.SectionProperties(new W.PageSize { Width = 11906, Height = 16838 }, new W.PageMargin { Top = 1134, Bottom = 1134, Left = 1134, Right = 1134, Header = 567, Footer = 567, Gutter = 0 });
                properties.RemoveAllChildren<W.HeaderReference>();
                properties.RemoveAllChildren<W.FooterReference>();
                properties.RemoveAllChildren<W.TitlePage>();
                if (section.HeadersFooters.Footer.ChildObjects.Count > 0)
                {
                    FooterPart footer = main.AddNewPart<FooterPart>();
                    footer.Footer = new W.Footer(WriteBlocks(section.HeadersFooters.Footer, footer, true));
                    properties.PrependChild(new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(footer) });
                }
                if (section.HeadersFooters.Header.ChildObjects.Count > 0)
                {
                    HeaderPart header = main.AddNewPart<HeaderPart>();
                    header.Header = new W.Header(WriteBlocks(section.HeadersFooters.Header, header, true));
                    properties.PrependChild(new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(header) });
                }
                body.Append(blocks);
                if (section == sections.Last())
                {
                    body.Append(properties);
                }
                else
                {
                    if (!(blocks.LastOrDefault() is W.Paragraph last))
                    {
                        last = new W.Paragraph();
                        body.Append(last);
                    }
                    (last.ParagraphProperties ??= new W.ParagraphProperties()).SectionProperties = properties;
                }
            }
            main.Document = new W.Document(body);
        }

        private static string StyleId(string name)
        {
            return name?.Replace(" ", "");
        }

        private static W.Style WriteStyle(Style style)
        {
            W.Style result = new W.Style(new W.StyleName { Val = style.Name }) { Type = W.StyleValues.Paragraph, StyleId = StyleId(style.Name), CustomStyle = true };
            if (style is ParagraphStyle paragraphStyle)
            {
                W.ParagraphProperties paragraph = WriteParagraphProperties(paragraphStyle.ParagraphFormat);
                if (paragraph.HasChildren)
                {
                    result.StyleParagraphProperties = new W.StyleParagraphProperties(paragraph.ChildElements.Select(x => x.CloneNode(true)));
                }
            }
            W.RunProperties run = WriteRunProperties(style.CharacterFormat);
            if (run != null)
            {
                result.StyleRunProperties = new W.StyleRunProperties(run.ChildElements.Select(x => x.CloneNode(true)));
            }
            return result;
        }

        /// <summary>The paragraphs and tables of a body; a cell, header or footer always ends with a paragraph.</summary>
        private static List<OpenXmlElement> WriteBlocks(Body body, OpenXmlPart part, bool endWithParagraph = false)
        {
            List<OpenXmlElement> blocks = new List<OpenXmlElement>();
            foreach (DocumentObject item in body.ChildObjects)
            {
                if (item is Paragraph paragraph)
                {
                    blocks.Add(WriteParagraph(paragraph, part));
                }
                else if (item is Table table)
                {
                    blocks.Add(WriteTable(table, part));
                }
            }
            if (endWithParagraph && !(blocks.LastOrDefault() is W.Paragraph))
            {
                blocks.Add(new W.Paragraph());
            }
            return blocks;
        }

        private static W.ParagraphProperties WriteParagraphProperties(ParagraphFormat format)
        {
            W.ParagraphProperties properties = (W.ParagraphProperties)format.Raw?.CloneNode(true) ?? new W.ParagraphProperties();
            if (format.horizontalAlignment != null)
            {
                W.JustificationValues[] values = { W.JustificationValues.Left, W.JustificationValues.Center, W.JustificationValues.Right, W.JustificationValues.Both };
                properties.Justification = new W.Justification { Val = values[(int)format.horizontalAlignment.Value] };
            }
            if (format.beforeSpacing != null || format.afterSpacing != null)
            {
                properties.SpacingBetweenLines ??= new W.SpacingBetweenLines();
                if (format.beforeSpacing != null)
                {
                    properties.SpacingBetweenLines.Before = Twips(format.beforeSpacing.Value).ToString(CultureInfo.InvariantCulture);
                }
                if (format.afterSpacing != null)
                {
                    properties.SpacingBetweenLines.After = Twips(format.afterSpacing.Value).ToString(CultureInfo.InvariantCulture);
                }
            }
            return properties;
        }

        private static W.Paragraph WriteParagraph(Paragraph paragraph, OpenXmlPart part)
        {
            W.ParagraphProperties properties = WriteParagraphProperties(paragraph.Format);
            if (paragraph.StyleName != null)
            {
                properties.ParagraphStyleId = new W.ParagraphStyleId { Val = StyleId(paragraph.StyleName) };
            }
            W.RunProperties mark = paragraph.ParagraphMark != null ? WriteRunProperties(paragraph.ParagraphMark) : null;
            if (mark != null)
            {
                properties.ParagraphMarkRunProperties = new W.ParagraphMarkRunProperties(mark.ChildElements.Select(x => x.CloneNode(true)));
            }
            W.Paragraph result = new W.Paragraph();
            if (properties.HasChildren)
            {
                result.Append(properties);
            }
            foreach (DocumentObject item in paragraph.ChildObjects)
            {
                if (item is TextRange range && range.Text.Length > 0)
                {
                    W.Run run = new W.Run();
                    W.RunProperties runProperties = WriteRunProperties(range.CharacterFormat);
                    if (runProperties != null)
                    {
                        run.Append(runProperties);
                    }
                    foreach (string piece in Regex.Split(range.Text, "(\r\n|\n|\r|\v|\t)").Where(x => x.Length > 0))
                    {
                        run.Append(piece == "\t" ? new W.TabChar() : piece.Trim('\r', '\n', '\v').Length == 0 ? new W.Break() : new W.Text(piece) { Space = SpaceProcessingModeValues.Preserve });
                    }
                    result.Append(run);
                }
                else if (item is Break lineBreak)
                {
                    result.Append(new W.Run(lineBreak.BreakType == BreakType.LineBreak ? new W.Break() : new W.Break { Type = W.BreakValues.Page }));
                }
                else if (item is DocPicture picture && picture.ImageBytes != null)
                {
                    result.Append(new W.Run(WritePicture(picture, part)));
                }
            }
            return result;
        }

        private static W.RunProperties WriteRunProperties(CharacterFormat format)
        {
            W.RunProperties properties = (W.RunProperties)format.Raw?.CloneNode(true) ?? new W.RunProperties();
            if (format.fontName != null)
            {
                properties.RunFonts = new W.RunFonts { Ascii = format.fontName, HighAnsi = format.fontName, ComplexScript = format.fontName };
            }
            if (format.bold != null)
            {
                properties.Bold = new W.Bold { Val = format.bold.Value };
            }
            if (format.italic != null)
            {
                properties.Italic = new W.Italic { Val = format.italic.Value };
            }
            if (!format.textColor.IsEmpty)
            {
                properties.Color = new W.Color { Val = Hex(format.textColor) };
            }
            if (format.fontSize != null)
            {
                string halfPoints = Math.Round(format.fontSize.Value * 2).ToString(CultureInfo.InvariantCulture);
                properties.FontSize = new W.FontSize { Val = halfPoints };
                properties.FontSizeComplexScript = new W.FontSizeComplexScript { Val = halfPoints };
            }
            if (format.underlineStyle != null)
            {
                properties.Underline = new W.Underline { Val = format.underlineStyle == UnderlineStyle.None ? W.UnderlineValues.None : W.UnderlineValues.Single };
            }
            return properties.HasChildren ? properties : null;
        }

        private static int pictureNumber;

        private static W.Drawing WritePicture(DocPicture picture, OpenXmlPart part)
        {
            ImagePart image = part.AddNewPart<ImagePart>(picture.ContentType, "img" + Guid.NewGuid().ToString("N"));
            image.FeedData(new MemoryStream(picture.ImageBytes));
            long cx = (long)(picture.Width * 12700);
            long cy = (long)(picture.Height * 12700);
            int number = System.Threading.Interlocked.Increment(ref pictureNumber);
            return new W.Drawing(
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\""
                + " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                + $"<wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\"><wp:extent cx=\"{cx}\" cy=\"{cy}\"/><wp:docPr id=\"{number}\" name=\"Picture {number}\"/>"
                + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic>"
                + $"<pic:nvPicPr><pic:cNvPr id=\"{number}\" name=\"Picture {number}\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + $"<pic:blipFill><a:blip r:embed=\"{part.GetIdOfPart(image)}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + $"<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{cx}\" cy=\"{cy}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>"
                + "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>");
        }

        private static W.Table WriteTable(Table table, OpenXmlPart part)
        {
            TableFormat format = table.TableFormat;
            W.TableProperties properties = (W.TableProperties)format.Raw?.CloneNode(true) ?? new W.TableProperties(new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto });
            if (format.Borders.borderType != null)
            {
                W.BorderValues border = format.Borders.borderType == BorderStyle.None ? W.BorderValues.None : W.BorderValues.Single;
                properties.TableBorders = new W.TableBorders(new W.TopBorder { Val = border, Size = 4 }, new W.LeftBorder { Val = border, Size = 4 }, new W.BottomBorder { Val = border, Size = 4 },
                    new W.RightBorder { Val = border, Size = 4 }, new W.InsideHorizontalBorder { Val = border, Size = 4 }, new W.InsideVerticalBorder { Val = border, Size = 4 });
            }
            if (format.layoutType != null)
            {
                properties.TableLayout = new W.TableLayout { Type = format.layoutType == LayoutType.Fixed ? W.TableLayoutValues.Fixed : W.TableLayoutValues.Autofit };
            }
            if (format.indentFromLeft != null)
            {
                properties.TableIndentation = new W.TableIndentation { Width = Twips(format.indentFromLeft.Value), Type = W.TableWidthUnitValues.Dxa };
            }
            if (format.Paddings.IsSet)
            {
                Paddings paddings = format.Paddings;
                properties.TableCellMarginDefault = new W.TableCellMarginDefault(new W.TopMargin { Width = Twips(paddings.Top).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellLeftMargin { Width = (short)Twips(paddings.Left), Type = W.TableWidthValues.Dxa }, new W.BottomMargin { Width = Twips(paddings.Bottom).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellRightMargin { Width = (short)Twips(paddings.Right), Type = W.TableWidthValues.Dxa });
            }
            W.Table result = new W.Table(properties);
            List<TableRow> rows = table.Rows.ToList();
            int columns = rows.Select(x => x.Cells.Count).DefaultIfEmpty(0).Max();
            if (format.RawGrid != null && format.RawGrid.ChildElements.Count >= columns)
            {
                result.Append(format.RawGrid.CloneNode(true));
            }
            else
            {
                result.Append(new W.TableGrid(Enumerable.Range(0, columns).Select(i => new W.GridColumn { Width = (rows.Select(x => i < x.Cells.Count ? x.Cells[i].Width : 0).FirstOrDefault(x => x > 0) is float w && w > 0 ? Twips(w) : 9600 / Math.Max(columns, 1)).ToString() })));
            }
            foreach (TableRow row in rows)
            {
                W.TableRow resultRow = new W.TableRow();
                W.TableRowProperties rowProperties = (W.TableRowProperties)row.Raw?.CloneNode(true);
                if (row.Height > 0)
                {
                    rowProperties ??= new W.TableRowProperties();
                    rowProperties.RemoveAllChildren<W.TableRowHeight>();
                    rowProperties.Append(new W.TableRowHeight { Val = (uint)Twips(row.Height), HeightType = W.HeightRuleValues.AtLeast });
                }
                if (rowProperties != null)
                {
                    resultRow.Append(rowProperties);
                }
                foreach (TableCell cell in row.Cells)
                {
                    resultRow.Append(WriteCell(cell, part));
                }
                result.Append(resultRow);
            }
            return result;
        }

        private static W.TableCell WriteCell(TableCell cell, OpenXmlPart part)
        {
            CellFormat format = cell.CellFormat;
            W.TableCellProperties properties = (W.TableCellProperties)format.Raw?.CloneNode(true) ?? new W.TableCellProperties();
            if (cell.Width > 0)
            {
                properties.TableCellWidth = cell.WidthType == CellWidthType.Percentage ? new W.TableCellWidth { Width = ((int)(cell.Width * 50)).ToString(), Type = W.TableWidthUnitValues.Pct }
                    : new W.TableCellWidth { Width = Twips(cell.Width).ToString(), Type = W.TableWidthUnitValues.Dxa };
            }
            if (!format.backColor.IsEmpty)
            {
                properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = Hex(format.backColor) };
            }
            if (format.verticalAlignment != null)
            {
                W.TableVerticalAlignmentValues[] values = { W.TableVerticalAlignmentValues.Top, W.TableVerticalAlignmentValues.Center, W.TableVerticalAlignmentValues.Bottom };
                properties.TableCellVerticalAlignment = new W.TableCellVerticalAlignment { Val = values[(int)format.verticalAlignment.Value] };
            }
            if (!format.SamePaddingsAsTable && format.Paddings.IsSet)
            {
                Paddings paddings = format.Paddings;
                properties.TableCellMargin = new W.TableCellMargin(new W.TopMargin { Width = Twips(paddings.Top).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.LeftMargin { Width = Twips(paddings.Left).ToString(), Type = W.TableWidthUnitValues.Dxa }, new W.BottomMargin { Width = Twips(paddings.Bottom).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.RightMargin { Width = Twips(paddings.Right).ToString(), Type = W.TableWidthUnitValues.Dxa });
            }
            W.TableCell result = new W.TableCell();
            if (properties.HasChildren)
            {
                result.Append(properties);
            }
            result.Append(WriteBlocks(cell, part, true));
            return result;
        }

        private static int Twips(float points)
        {
            return (int)Math.Round(points * 20);
        }

        private static string Hex(Color color)
        {
            return (color.ToArgb() & 0xFFFFFF).ToString("X6");
        }

        #endregion
    }
}
