/*
 * Fills a Word template with territory data using Spire.Doc, then saves the result as Word, PDF,
 * RTF or a PNG of the first page. ExportTerritories walks the territories in order and writes each
 * one into the current section and table by replacing indexed text placeholders. It also builds
 * the address list, and adds a QR code and a scaled map picture. In combined mode the template is
 * reloaded for each territory and saved as one attachment per assigned publisher. Otherwise all
 * territories build up in one document that is saved once at the end. ResizeImage does the map
 * scaling for the picture step.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using QRCoder;
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Table = Spire.Doc.Table;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

/// <summary>
/// Holds the view model and a reusable QR generator, so one instance can run several exports; it
/// keeps no per-export state between calls.
/// </summary>
internal sealed class TerritoryDocumentExporter
{
    /// <summary>
    /// Source of every lookup list, label, setting and UI string used while filling the template.
    /// </summary>
    private readonly CongregationDataViewModel MAIN;
    /// <summary>
    /// One generator is shared by every QR code this instance creates.
    /// </summary>
    private readonly QRCodeGenerator QR_GENERATOR = new QRCodeGenerator();
    /// <summary>
    /// Matches text such as _Toc123, which is stripped from each document just before it is saved.
    /// </summary>
    private readonly Regex bookmarkRegex;
    public TerritoryDocumentExporter(CongregationDataViewModel main)
    {
        MAIN = main;
        bookmarkRegex = new Regex(@"_Toc\d+");
    }
    public (bool, List<int>) ExportTerritories(List<Territory> allTerritories, bool showNotes1,
        bool showNotes2, bool showAddresses, int @using, bool showStatusDates, bool showNotes, bool showApartmentNumber, bool showLastDate, bool showLastPublisher, bool showAddressNotes, bool showLanguage, bool showQRCode, bool combineDocument,
        string templatePath, string saveFilePath, ExportFormat docOutputType)
    {
        // Filled only in combined mode, and returned on both the success and the failure path.
        List<int> personIDsForTerritoryAssignment = new List<int>();
        try
        {
            // Resets the shared progress indicator at the start of each export.
            MAIN.WaitingProgressPercent = 0;
            var doc = new Document();
            doc = new Document();
            doc.LoadFromFile(templatePath);
            int sectionIndex = 0;
            int tableIndex = 1;
            // sectionIndex and tableIndex together choose where the current territory is written,
            // and they are moved forward at the end of each pass.
            foreach (var t in allTerritories)
            {
                // In combined mode every territory after the first starts from a freshly loaded
                // template, because the previous pass closed the document after saving it.
                if (combineDocument && t != allTerritories.First())
                {
                    tableIndex = 1;
                    doc.LoadFromFile(templatePath);
                }
                else if (tableIndex == 1 && sectionIndex > 0)
                {
                    // In single-document mode, each new page-sized section after the first gets
                    // another copy of the template content, so Sections[sectionIndex] exists for
                    // this territory.
                    doc.InsertTextFromFile(templatePath, FileFormat.Docx);
                }
                string addressesText = string.Empty;
                string statuses = string.Empty;
                // table1 holds the map and QR cell. On Attendant Sheets, table2 is the next table,
                // which holds the address and notes cells.
                Table table1 = (doc.Sections[sectionIndex].Tables[tableIndex - 1] as Table);
                Table table2 = table1;
                // Attendant Sheet templates hold two territories per section, so with tableIndex 2
                // the tables used are Tables[1] and Tables[2].
                if (templatePath.Contains("Attendant Sheet"))
                {
                    table2 = (doc.Sections[sectionIndex].Tables[tableIndex] as Table);
                }
                var territoryDate1 = MAIN.GetDbTerritoryDisplayNumberById(0, t);
                // Placeholders embed tableIndex, so the first territory on a sheet replaces "d1d1"
                // and the second replaces "d2d1".
                HelperMethods.ReplaceDocumentText(doc, "d" + tableIndex + "d1", territoryDate1);
                // When AreaID is 0, the Q placeholder is left as it stands in the template.
                if (t.AreaID != 0)
                {
                    HelperMethods.ReplaceDocumentText(doc, "Q" + tableIndex + "Q1", MAIN.GetTerritoryAreaName(t.AreaID));
                }
                var territoryCategory = MAIN.GetCategoryName(t.CategoryID);
                HelperMethods.ReplaceDocumentText(doc, "C" + tableIndex + "C1", territoryCategory);
                // The label and the value are only written when the option is on and this
                // territory has text for it.
                bool custom2ShowCheck = showNotes2 && !string.IsNullOrWhiteSpace(t.CustomNotes2);
                if (custom2ShowCheck)
                {
                    HelperMethods.ReplaceDocumentText(doc, "CN2" + tableIndex + "CN1", MAIN.CongregationTerritory.CustomTerritoryNotes2);
                    HelperMethods.ReplaceDocumentText(doc, "c" + tableIndex + "c2", t.CustomNotes2);
                }
                else if (templatePath.Contains("Attendant Sheet"))
                {
                    // On Attendant Sheets the unused notes cell is removed outright instead of
                    // being blanked.
                    table2.Rows[0].Cells.RemoveAt(2);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "CN2" + tableIndex + "CN1", string.Empty);
                    HelperMethods.ReplaceDocumentText(doc, "c" + tableIndex + "c2", string.Empty);
                }
                // Same rule as the second notes field: the label and the value are cleared
                // together, so no stray label is left behind.
                bool custom1ShowCheck = showNotes1 && !string.IsNullOrWhiteSpace(t.CustomNotes1);
                if (custom1ShowCheck)
                {
                    HelperMethods.ReplaceDocumentText(doc, "CN1" + tableIndex + "CN1", MAIN.CongregationTerritory.CustomTerritoryNotes1);
                    HelperMethods.ReplaceDocumentText(doc, "c" + tableIndex + "c1", t.CustomNotes1);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "CN1" + tableIndex + "CN1", string.Empty);
                    HelperMethods.ReplaceDocumentText(doc, "c" + tableIndex + "c1", string.Empty);
                }
                if (showAddresses)
                {
                    // The heading names the filter in use: the generic addresses label for all,
                    // otherwise the status name at index @using.
                    if (@using == 0)
                    {
                        HelperMethods.ReplaceDocumentText(doc, "s" + tableIndex + "s1", MAIN.CongregationLanguageUI.Addresses);
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(doc, "s" + tableIndex + "s1", MAIN.TerritoryAddressStatusTypesWithAll.ElementAtOrDefault(@using));
                    }
                    // For example, @using 3 keeps only addresses whose Status is 2, because index
                    // 0 of the list is the "all" entry.
                    foreach (var addressRow in HelperMethods.OrderAddressesForTerritory(MAIN.TerritoryAddressesList.Where(a => a.TerritoryID == t.ID && (@using == 0 || (@using - 1) == a.Status)), MAIN.CongregationTerritory))
                    {
                        // Apartment buildings output one line per apartment that passes the same
                        // status filter, followed by a line for the building itself.
                        if (addressRow.AddressType == (int)TerritoryAddressTypes.Apartment)
                        {
                            foreach (var apartmentRow in HelperMethods.OrderApartments(MAIN.TerritoryAddressApartments.Where(a => a.TerritoryAddressID == addressRow.ID && (@using == 0 || (@using - 1) == a.Status))))
                            {
                                if (showStatusDates)
                                {
                                    // The status comes from the apartment, but the date comes from
                                    // the parent address's Date1.
                                    statuses = MAIN.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(apartmentRow.Status);
                                    if (addressRow.Date1 != null)
                                    {
                                        statuses = statuses + " " + addressRow.Date1.Value.ToString(MAIN.Settings.ShortDateFormat);
                                    }
                                }
                                // The apartment number is passed here, while the building line
                                // below passes an empty string.
                                string addressOutput = HelperMethods.FormatAddress(MAIN, addressRow, apartmentRow.Number, showApartmentNumber, showLastDate, showLastPublisher, showAddressNotes, showLanguage, statuses);
                                // The showNotes flag appends the free-text notes after " - ". This
                                // is separate from showAddressNotes, which FormatAddress handles.
                                if (showNotes && !string.IsNullOrWhiteSpace(apartmentRow.Notes))
                                {
                                    addressOutput = addressOutput + " - " + apartmentRow.Notes;
                                }
                                addressesText += addressOutput + Environment.NewLine;
                            }
                        }
                        else if (showStatusDates)
                        {
                            // When status dates are off, statuses keeps its previous value, which
                            // is empty unless an earlier address in this territory set it.
                            statuses = MAIN.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(addressRow.Status);
                            if (addressRow.Date1 != null)
                            {
                                statuses = statuses + " " + addressRow.Date1.Value.ToString(MAIN.Settings.ShortDateFormat);
                            }
                        }
                        // Reached for every address, apartment buildings included, so each one
                        // gets its own line.
                        addressesText += HelperMethods.FormatAddress(MAIN, addressRow, string.Empty, showApartmentNumber, showLastDate, showLastPublisher, showAddressNotes, showLanguage, statuses);
                        if (showNotes && !string.IsNullOrWhiteSpace(addressRow.Notes))
                        {
                            addressesText = addressesText + " - " + addressRow.Notes;
                        }
                        addressesText += Environment.NewLine;
                    }
                    // Trims only trailing line-feed characters, so the last entry has no empty
                    // line after it.
                    addressesText = addressesText.TrimEnd('\n');
                    HelperMethods.ReplaceDocumentText(doc, "a" + tableIndex + "a1", addressesText);
                }
                else if (templatePath.Contains("Attendant Sheet"))
                {
                    //null out addresses
                    table2.Rows[0].Cells.RemoveAt(0);
                }
                // If an Attendant Sheet territory shows neither addresses nor either notes field,
                // the whole middle table at tableIndex is dropped.
                if (templatePath.Contains("Attendant Sheet") && showAddresses == false && custom1ShowCheck == false && custom2ShowCheck == false)
                {
                    //null out middle row
                    doc.Sections[sectionIndex].Tables.RemoveAt(tableIndex);
                }
                // The QR code is only drawn when enabled and the territory has a Link1 value to
                // encode.
                if (showQRCode && !string.IsNullOrWhiteSpace(t.Link1))
                {
                    var data = QR_GENERATOR.CreateQrCode(t.Link1, QRCodeGenerator.ECCLevel.Q);
                    var qrCode = new QRCode(data);
                    // Two pixels per module keeps the image small. Error correction level Q lets
                    // the code still scan if part of it is covered.
                    var qrCodeImage = qrCode.GetGraphic(pixelsPerModule: 2);
                    // Row 1, cell 0 of table1 is the map area, and both the QR code and the map
                    // are anchored to its first paragraph.
                    Paragraph para = (table1.Rows[1].Cells[0] as TableCell).Paragraphs[0];
#pragma warning disable CS0618 // Type or member is obsolete
                    DocPicture pic = para.AppendPicture((Image)qrCodeImage);
#pragma warning restore CS0618 // Type or member is obsolete
                    // Floats the QR code at the bottom right of the cell, over the map and text.
                    pic.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
                    pic.HorizontalAlignment = Spire.Doc.ShapeHorizontalAlignment.Right;
                    pic.VerticalAlignment = Spire.Doc.ShapeVerticalAlignment.Bottom;
                }
                int maxHeight;
                int maxWidth;
                // Sets the largest map size in pixels for each template. Checks run in order and
                // the first name contained in the path wins; unknown templates get 560 by 928.
                if (templatePath.Contains("Territory Card"))
                {
                    maxHeight = 670;
                    maxWidth = 1140;
                }
                else if (templatePath.Contains("CO Territory Envelope"))
                {
                    maxHeight = 650;
                    maxWidth = 1200;
                }
                else if (templatePath.Contains("Homeowner"))
                {
                    maxWidth = 1350;
                    maxHeight = 900;
                }
                else if (templatePath.Contains("Standard Portrait"))
                {
                    maxHeight = 900;
                    maxWidth = 928;
                }
                else if (templatePath.Contains("Standard Landscape"))
                {
                    maxHeight = 560;
                    maxWidth = 928;
                }
                else if (templatePath.Contains("Bulletin Landscape"))
                {
                    maxHeight = 900;
                    maxWidth = 928;
                }
                else if (templatePath.Contains("Bulletin Portrait"))
                {
                    maxHeight = 560;
                    maxWidth = 950;
                }
                else if (templatePath.Contains("Door Hanger Portrait"))
                {
                    maxHeight = 620;
                    maxWidth = 950;
                }
                else if (templatePath.Contains("Door Hanger Landscape"))
                {
                    maxHeight = 580;
                    maxWidth = 950;
                }
                else if (templatePath.Contains("Price Tag Portrait"))
                {
                    maxHeight = 450;
                    maxWidth = 950;
                }
                else if (templatePath.Contains("Price Tag Landscape"))
                {
                    maxHeight = 405;
                    maxWidth = 950;
                }
                else if (templatePath.Contains("Native Sign Welcome Party"))
                {
                    maxHeight = 530;
                    maxWidth = 950;
                }
                else
                {
                    maxHeight = 560;
                    maxWidth = 928;
                }
                // The map is skipped if the file name is blank, contains NOTMAP in any case, or is
                // not present in the maps folder.
                if (!string.IsNullOrWhiteSpace(t.MapFileName) && t.MapFileName.ToUpper().Contains("NOTMAP") == false && File.Exists(ProgramConstants.MAPS_FOLDER + t.MapFileName))
                {
                    Paragraph para = (table1.Rows[1].Cells[0] as TableCell).Paragraphs[0];
                    try
                    {
                        // The stream and the source image are disposed when this block ends.
                        using var fstr = new FileStream(ProgramConstants.MAPS_FOLDER + t.MapFileName, FileMode.Open, FileAccess.Read);
                        using var img = Image.FromStream(fstr);
                        if (img != null)
                        {
                            int newWidth = img.Width;
                            int newHeigh = img.Height;
                            // Height is clamped first, then width, and each clamp rescales from
                            // the original size. For example, a 2000x1000 image on a Territory
                            // Card becomes 1340x670, then 1140x570.
                            if (newHeigh > maxHeight)
                            {
                                newHeigh = maxHeight;
                                newWidth = (int)Math.Round((double)maxHeight / img.Height * img.Width, 0);
                            }
                            if (newWidth > maxWidth)
                            {
                                newWidth = maxWidth;
                                newHeigh = (int)Math.Round(((double)maxWidth / img.Width) * img.Height, 0);
                            }
                            var resizedImage = (Image)img;
                            // Images already within both limits are used as they are, with no
                            // resampling.
                            if (newWidth != img.Width || newHeigh != img.Height)
                            {
                                resizedImage = ResizeImage(img, newWidth, newHeigh);
                            }
#pragma warning disable CS0618 // Type or member is obsolete
                            DocPicture pic = para.AppendPicture(resizedImage);
#pragma warning restore CS0618 // Type or member is obsolete
                            // The map sits behind the cell text and is centred in the cell.
                            pic.IsUnderText = true;
                            pic.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
                            pic.HorizontalAlignment = Spire.Doc.ShapeHorizontalAlignment.Center;
                            pic.VerticalAlignment = Spire.Doc.ShapeVerticalAlignment.Center;
                            // Overlay setting 3 right-aligns the paragraph and adds a small
                            // 5-point caption from the string resolver.
                            if (MAIN.Settings.SelectedMapOverlayIndex == 3)
                            {
                                para.Format.HorizontalAlignment = HorizontalAlignment.Right;
                                TextRange tr = para.AppendText(StringResolver.GetString(-280874244));
                                tr.CharacterFormat.FontSize = 5;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The message is shown on the UI thread through the dispatcher, and it
                        // names the territory whose map could not be read.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new TwoLineMessageWindow(MAIN.ProgramUI.TerritoryMapImageError1, MAIN.ProgramUI.Territory + " " + territoryDate1 + Environment.NewLine + Environment.NewLine + MAIN.ProgramUI.TerritoryMapImageError2) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }));
                        // Any failure on a map stops the whole export; in combined mode, files
                        // already saved for earlier territories stay on disk.
                        return (false, personIDsForTerritoryAssignment);
                    }
                }
                // Keeps embedded JPEG pictures at full quality when the document is saved.
                doc.JPEGQuality = 100;
                // On Attendant Sheets the first territory uses table set 1 and the next one uses
                // set 2 in the same section. Only after the second does the code move to a new
                // section.
                if (templatePath.Contains("Attendant Sheet") && tableIndex == 1)
                {
                    tableIndex = 2;
                }
                else
                {
                    tableIndex = 1;
                    if (!combineDocument)
                    {
                        sectionIndex++;
                    }
                }
                if (combineDocument)
                {
                    doc.Replace(bookmarkRegex, string.Empty);
                    // Only the most recent assignment by DateAssigned is used. Territories with no
                    // assignment, or with a publisher ID of 0 or less, produce no file.
                    var assignment = MAIN.TerritoryAssignmentsList.Where(a => a.TerritoryID == t.ID).OrderByDescending(a => a.DateAssigned).FirstOrDefault();
                    if (assignment?.AssignedPublisherID > 0)
                    {
                        // The person is matched through MatchesPersonIDOrID, but the file name and
                        // the returned list use person.ID.
                        var person = MAIN.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(assignment.AssignedPublisherID));
                        if (person != null)
                        {
                            personIDsForTerritoryAssignment.Add(person.ID);
                            // The file name is built from the person's ID, display name, the
                            // territory card label and the territory number, then cleaned. The
                            // extension matches the output format.
                            var fileName = HelperMethods.CleanFileName(person.ID + "_" + person.DisplayName + "_" + MAIN.CongregationLanguageUI.TerritoryCard + "_" + territoryDate1) + HelperMethods.GetAttachmentExtension(docOutputType);
                            var path = ProgramConstants.ATTACHMENTS_FOLDER + fileName;
                            if (docOutputType == ExportFormat.Word)
                            {
                                doc.SaveToFile(path, FileFormat.Docx);
                            }
                            else if (docOutputType == ExportFormat.PDF)
                            {
                                doc.SaveToFile(path, FileFormat.PDF);
                            }
                            else if (docOutputType == ExportFormat.RTF)
                            {
                                doc.SaveToFile(path, FileFormat.Rtf);
                            }
                            else if (docOutputType == ExportFormat.Image)
                            {
                                // Image output renders only page 0 and writes it as PNG.
                                var img = doc.SaveToImages(0, ImageType.Bitmap);
                                img.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                    }
                    // Closed on every combined pass, whether or not a file was saved, so the next
                    // pass starts from a newly loaded template.
                    doc.Close();
                }
            }
            // Single-document mode saves once, after every territory has been written into the
            // shared document.
            if (!combineDocument)
            {
                doc.Replace(bookmarkRegex, string.Empty);
                if (docOutputType == ExportFormat.Word)
                {
                    doc.SaveToFile(saveFilePath, FileFormat.Docx);
                }
                else if (docOutputType == ExportFormat.PDF)
                {
                    doc.SaveToFile(saveFilePath, FileFormat.PDF);
                }
                else if (docOutputType == ExportFormat.RTF)
                {
                    doc.SaveToFile(saveFilePath, FileFormat.Rtf);
                }
                else if (docOutputType == ExportFormat.Image)
                {
                    var img = doc.SaveToImages(0, ImageType.Bitmap);
                    img.Save(saveFilePath, System.Drawing.Imaging.ImageFormat.Png);
                }
                doc.Close();
            }
            // Reaching this point means every territory was processed without an exception.
            return (true, personIDsForTerritoryAssignment);
        }
        catch (Exception ex)
        {
            // Any other error is reported through the UI helper and the export returns false.
            HelperMethods.ReportException(ex, MAIN.ProgramUI);
            return (false, personIDsForTerritoryAssignment); //Exit the method
        }
    }
    /// <summary>
    /// Returns a new bitmap of exactly width by height that the caller owns. The source image is
    /// not changed or disposed.
    /// </summary>
    public static Bitmap ResizeImage(Image image, int width, int height)
    {
        var destRect = new Rectangle(0, 0, width, height);
        var destImage = new Bitmap(width, height);

        // Copying the source DPI keeps the same physical size per pixel when the bitmap is placed
        // in the document.
        destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

        using (var allow = new System.Drawing.Imaging.ImageAttributes())
        {
            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy writes pixels directly instead of blending them, and the other
                // settings choose the highest-quality resampling.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                // Mirrored tiling at the edges keeps the border pixels from blending with
                // transparent space outside the image during bicubic sampling.
                allow.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);

                graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, allow);
            }
        }

        return destImage;
    }
}
