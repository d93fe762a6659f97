/*
 * Fills a Word template with territory notes and saves the result. Header placeholders are
 * replaced from the congregation view model, then one paragraph per territory is appended in
 * number order, and the document is saved as Word, RTF, PDF or a PNG of its first page.
 * ResizeImage is a standalone helper that scales a picture to a fixed size.
 */
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

internal sealed class TerritoryDocumentExporter2
{

    private readonly CongregationDataViewModel viewModel;

    public TerritoryDocumentExporter2(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Returns true once the document is written and false after any exception, which is reported
    /// through ReportException rather than thrown. useFirstNotes picks notes set 1 over set 2 for
    /// both the header and every territory, so the two sets never mix in one output.
    /// </summary>
    public bool ExportTerritories(List<Territory> territories,
        bool useFirstNotes,
        string templatePath,
        string outputPath,
        NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        bool result;
        try
        {
            viewModel.WaitingProgressPercent = 0;
            //Workload in %
            var workload = 100 / (double)territories.Count();

            //Create a Word document
            var document = new Document();
            document = new Document();
            // Each replacement below searches the loaded template for a resolved placeholder
            // string, so the template file must contain those markers for the values to appear.
            document.LoadFromFile(templatePath);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.TerritoryNotes);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), viewModel.Congregation.Name);
            if (useFirstNotes)
            {
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280871346), viewModel.CongregationTerritory.CustomTerritoryNotes1);
            }
            else
            {
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280871346), viewModel.CongregationTerritory.CustomTerritoryNotes2);
            }
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.ShortDateFormat));

            var isFirst = true;

            // Sorting by Number makes the output order independent of the list order; with an
            // empty list the loop is skipped and the saved document holds only the filled
            // template.
            foreach (var territory in territories.OrderBy(item => item.Number))
            {
                Paragraph paragraph;
                // The first territory writes into the template's existing first paragraph so the
                // list starts there; later ones add paragraphs at the end of section 0, which
                // therefore must exist with at least one paragraph.
                if (isFirst)
                {
                    paragraph = document.Sections[0].Paragraphs[0];
                }
                else
                {
                    paragraph = document.Sections[0].AddParagraph();
                }

                var title = viewModel.GetDbTerritoryDisplayNumberById(0, territory);

                paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                TextRange textRange = paragraph.AppendText(title);

                // Title and notes are separate runs in one paragraph: the bold title, then the
                // separator plus notes reset to non-bold, both at 11 points.
                textRange.CharacterFormat.Bold = true;
                textRange.CharacterFormat.FontSize = 11;

                if (useFirstNotes)
                {
                    textRange = paragraph.AppendText(StringResolver.GetString(-280864037) + territory.CustomNotes1);
                }
                else
                {
                    textRange = paragraph.AppendText(StringResolver.GetString(-280864037) + territory.CustomNotes2);
                }
                textRange.CharacterFormat.Bold = false;
                textRange.CharacterFormat.FontSize = 11;

                isFirst = false;
            }
            // Only these four formats write a file; any other value writes nothing yet still
            // returns true.
            if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Word)
            {
                //DOC
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.RTF)
            {
                //RTF
                document.SaveToFile(outputPath, FileFormat.Rtf);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF)
            {
                //PDF
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
            {
                //PNG
                var image = document.SaveToImages(0, ImageType.Bitmap);
                // SaveToImages with index 0 renders only the first page, so territories that flow
                // onto later pages are missing from the PNG.
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            //Close document
            document.Close();

            result = true;
        }
        catch (Exception ex)
        {
            NWS_Desktop.Helpers.HelperMethods.ReportException(ex, viewModel.ProgramUI);
            result = false;
        }
        return result;

    }

    /// <summary>
    /// Returns a new bitmap of exactly width by height without keeping the aspect ratio: 200×100
    /// resized to 50×50 shrinks four times across but only twice down. The caller owns and must
    /// dispose the result.
    /// </summary>
    public static Bitmap ResizeImage(Image image, int width, int height) // image: 原始图像
    {
        var destRect = new Rectangle(0, 0, width, height);
        var destImage = new Bitmap(width, height);
        destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

        using (Graphics graphics = Graphics.FromImage(destImage))
        {
            // SourceCopy overwrites destination pixels instead of blending with the blank bitmap.
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic; // 一种插值方式
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality; // 质量

            using (var wrapMode = new ImageAttributes())
            {
                // Mirroring the image past its edges gives the resampler real pixels there,
                // avoiding a faint dark border around the result.
                wrapMode.SetWrapMode(WrapMode.TileFlipXY);

                graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
            }
        }

        return destImage;
    }

}
