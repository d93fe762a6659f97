/*
 * Fills a Word template with localized labels and a grid of public speaker availability over 26
 * consecutive Saturdays, then saves it as Word, PDF, RTF or a PNG image. Placeholders are replaced
 * first, then the header row of the template's second table gets the dates and one row is filled
 * or added per qualifying person. A second pass colours each person's cell for each week. Both
 * passes walk the same ordered person query, so row numbers line up with people. Any exception is
 * reported through the program UI and turns into a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing;
using System.Linq;

internal sealed class PublicTalkOutlineExporter
{
    private readonly CongregationDataViewModel congregationData;

    public PublicTalkOutlineExporter(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    public bool ExportPublicSpeakersOutline(DateTime dateIn, bool useReportFromLocalPersons, NameFormat outputType, string templatePath, string outputPath, ExportFormat documentType)
    {
        try
        {
            // Open the template file.
            Document document = new Document();
            // The template must contain at least two tables in its first section, with a header
            // row of 27 cells and one ready-made data row.
            document.LoadFromFile(templatePath);

            HelperMethods.ReplaceDocumentText(document, "<<PublicSpeakersAvailability>>", congregationData.CongregationLanguageUI.PublicSpeakersAvailability);
            HelperMethods.ReplaceDocumentText(document, "<<CongregationName>>", congregationData.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "<<LocalPublicTalk>>", congregationData.CongregationLanguageUI.LocalPublicTalk);
            HelperMethods.ReplaceDocumentText(document, "<<AwayPublicTalk>>", congregationData.CongregationLanguageUI.AwayPublicTalk);
            HelperMethods.ReplaceDocumentText(document, "<<Away>>", congregationData.CongregationLanguageUI.Away);
            HelperMethods.ReplaceDocumentText(document, "<<CongregationEvent>>", congregationData.CongregationLanguageUI.CongregationEvent);
            HelperMethods.ReplaceDocumentText(document, "<<Unavailable>>", congregationData.CongregationLanguageUI.Unavailable);
            // The printed-by line joins the localized label, the program name and the current time
            // in the configured date format.
            HelperMethods.ReplaceDocumentText(document, "<<PrintedBy>>", congregationData.CongregationLanguageUI.PrintedBy + congregationData.CongregationLanguageUI.SPACECHAR + congregationData.CongregationLanguageUI.ProgramName + " at " + DateTime.Now.ToString(congregationData.Settings.DateFormat));

            //tblPublicTalksOutline 
            Spire.Doc.Table table2 = document.Sections[0].Tables[1] as Table;

            //subtract a day because first saturday is not in outline
            DateTime nextWeekend = HelperMethods.GetNextWeekday(dateIn.AddDays(-1), DayOfWeek.Saturday);

            // Replace header dates
            for (int i = 0; i < 26; i++)
            {
                // Cell 0 of each row holds the speaker name, so week i goes into cell i + 1.
                Paragraph paragraph = table2.Rows[0].Cells[i + 1].Paragraphs[0];
                // Each column is seven days after the previous one, so column i = 3 shows the
                // Saturday 21 days after the first.
                var theDate = nextWeekend.AddDays(i * 7);
                paragraph.Text = theDate.ToString(congregationData.Settings.DayMonthFormat);
            }

            // Replace entire row with speaker names and availability
            int rowCounter = 1;
            // Away-talk speakers are always listed, while local-talk speakers are added only when
            // the flag is set. Sorting by reversed full name fixes the row order that the
            // colouring pass relies on.
            var tagsWithLocalTalks = congregationData.PersonsListHere.Where(tag => tag.UseForPublicTalksAway || (useReportFromLocalPersons && tag.UseForPublicTalksLocal)).OrderBy(t => t.FullNameReverse);
            foreach (var person in tagsWithLocalTalks)
            {
                var text = congregationData.GetPersonLabel(person.ID, outputType, false);
                // The template's existing row 1 is reused for the first person, so only later
                // people need new rows.
                if (rowCounter == 1)
                {
                    // First row
                    table2.Rows[1].Cells[0].Paragraphs[0].Text = text;
                }
                else
                {
                    // Rest of the rows need to add rows then replace first cell
                    table2.AddRow(true);
                    // The new row is appended last, so its index equals rowCounter. The name goes
                    // into a new right-aligned paragraph in the first cell.
                    var paragraph = table2.Rows[rowCounter].Cells[0].AddParagraph();
                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Right;
                    paragraph.Text = text;
                }
                rowCounter++;
            }

            // Color Cells for availability 
            for (int i = 0; i < 26; i++)
            {
                var theDate = nextWeekend.AddDays(i * 7);
                HelperMethods.FindWeekendCongregationEvent(congregationData, theDate, -2, null);

                // Restart at row 1 for each week so that each person's colour lands on the row
                // that holds their name.
                rowCounter = 1;
                foreach (var person in tagsWithLocalTalks)
                {
                    // Only the availability type and the request status are used from the returned
                    // tuple.
                    var (availabilityType, _, _, speakerStatus) = HelperMethods.GetPublicTalkOutlineAvailability(congregationData, theDate, person, false);
                    Color backColor = Color.Transparent;

                    // The checks run in order, so an event or an absence outranks a request
                    // status, and the statuses outrank existing talks and recent-talk greying. For
                    // example, a person who is away on a weekend they also confirmed gets
                    // IndianRed, not the confirmed colour. People who match no case stay
                    // transparent.
                    if (availabilityType == PublicTalkOutlineAvailabilityTypes.CongregationEvent)
                    {
                        backColor = ColorTranslator.FromHtml("#ffc000");
                    }
                    else if (availabilityType == PublicTalkOutlineAvailabilityTypes.Away)
                    {
                        backColor = Color.IndianRed;
                    }
                    else if (speakerStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                    {
                        backColor = ColorTranslator.FromHtml("#9dc3e6");
                    }
                    else if (speakerStatus == PublicSpeakerRequestStatuses.Confirmed)
                    {
                        backColor = ColorTranslator.FromHtml("#00B050");
                    }
                    else if (availabilityType == PublicTalkOutlineAvailabilityTypes.ExistingLocalTalkThisWeekend)
                    {
                        backColor = Color.LightSkyBlue;
                    }
                    else if (availabilityType == PublicTalkOutlineAvailabilityTypes.ExistingAwayTalkThisWeekend)
                    {
                        backColor = Color.DodgerBlue;
                    }
                    else if (availabilityType == PublicTalkOutlineAvailabilityTypes.RecentTalk)
                    {
                        backColor = Color.LightGray;
                    }
                    else if (availabilityType == PublicTalkOutlineAvailabilityTypes.TooManySpeakersAway)
                    {
                        backColor = Color.LightGray;
                    }

                    // The week column offset matches the one used for the header dates.
                    table2.Rows[rowCounter].Cells[i + 1].CellFormat.BackColor = backColor;
                    rowCounter++;
                }
            }

            switch (documentType)
            {
                case ExportFormat.Word:
                    document.SaveToFile(outputPath, FileFormat.Docx);
                    break;
                case ExportFormat.PDF:
                    document.SaveToFile(outputPath, FileFormat.PDF);
                    break;
                case ExportFormat.RTF:
                    document.SaveToFile(outputPath, FileFormat.Rtf);
                    break;
                case ExportFormat.Image:
                    // Only page 0 is rendered to a bitmap and then saved as PNG, so later pages do
                    // not appear in the image.
                    Image printDocument2 = document.SaveToImages(0, ImageType.Bitmap);
                    printDocument2.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                    break;
            }

            // The document is closed only on success. When an exception occurs, control jumps to
            // the catch block first.
            document.Close();

            return true;
        }
        catch (Exception ex)
        {
            // Failures are shown through the program UI rather than passed on, and the caller only
            // sees false.
            HelperMethods.ReportException(ex, congregationData.ProgramUI);
            return false;
        }
    }

}
