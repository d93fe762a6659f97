/*
 * Builds a table of every public talk outline for the congregation's language, showing how many
 * speakers in the circuit can give it and who they are, then saves it in the chosen format.
 * SaveSchedule fills the heading placeholders, writes one row per outline and records each count
 * in a list that runs parallel to the rows. Once every count is known, it maps them onto an
 * 11-step colour scale and shades each count cell. The colour pass needs the full list first,
 * because it scales against the minimum and maximum.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.PublicTalks
{
    class PublicTalkOutlineAvailabilityPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public PublicTalkOutlineAvailabilityPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        // Document
        private Document templateDocument;

        /// <summary>
        /// An 11-step shading scale from #FFFFFF at index 0 to #F8696B at index 10. The lowest
        /// count takes the first entry and the highest count takes the last.
        /// </summary>
        private readonly List<string> hexColors = new List<string> { "#FFFFFF", "#FCFCFF", "#FCECEF", "#FCDCDF", "#FBCBCE", "#FBBBBE", "#FAABAD", "#FA9A9D", "#F98A8C", "#F97A7C", "#F8696B" };

        /// <summary>
        /// Returns true after saving. It returns false after reporting any exception, including an
        /// outline list that is empty, because Min() then throws.
        /// </summary>
        public bool SaveSchedule(string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Prepare document
                templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                string circuitName = _nwsDataObject.GetCircuitName(_nwsDataObject.CongregationSchedule.CircuitID);

                // A missing or blank circuit name is replaced by the localised "circuit name" and
                // "none" labels so the heading is never empty.
                if (string.IsNullOrWhiteSpace(circuitName))
                {
                    circuitName = _nwsDataObject.CongregationLanguageUI.CircuitName + " " + _nwsDataObject.CongregationLanguageUI.None;
                }

                HelperMethods.ReplaceDocumentText(templateDocument, "<CIRCUIT_NAME>", circuitName);

                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicTalkOutlineAvailability);
                HelperMethods.ReplaceDocumentText(templateDocument, "<OUTLINE>", _nwsDataObject.CongregationLanguageUI.Outline);
                HelperMethods.ReplaceDocumentText(templateDocument, "<COUNT>", _nwsDataObject.CongregationLanguageUI.Count);
                HelperMethods.ReplaceDocumentText(templateDocument, "<PUBLIC_SPEAKERS>", _nwsDataObject.CongregationLanguageUI.PublicSpeakers);
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Data table
                Table publicTalkOutlinesTable = templateDocument.Sections[0].Tables[0] as Table;

                // Row 0 is the table header, so outline rows start at 1.
                int outlineIndex = 1;
                // Holds one count per outline in row order. The colour pass reads entry i to shade
                // row i + 1.
                List<int> outlineCounts = new List<int>();

                foreach (Outline outline in _nwsDataObject.CongregationLanguageOutlines)
                {
                    string publicSpeakerDetails = "";

                    // Local speakers count only if they are marked for talks away and list this
                    // outline number.
                    IEnumerable<Person> localPublicSpeakers = _nwsDataObject.PersonsListHere.Where(x => x.UseForPublicTalksAway && x.PublicTalkNumbersCanGive.Contains(outline.Number));

                    foreach (Person person in localPublicSpeakers)
                    {
                        publicSpeakerDetails += person.DisplayName + " (" + _nwsDataObject.Congregation.Name + "), ";
                    }

                    // Visiting speakers count only if their congregation belongs to the same
                    // circuit as this congregation's schedule.
                    IEnumerable<Person> awayPublicSpeakers = _nwsDataObject.PublicSpeakersList.Where(x => _nwsDataObject.PublicSpeakerCongregationsList.Any(y => y.ID == x.CongregationID && y.CircuitID == _nwsDataObject.CongregationSchedule.CircuitID)).Where(x => x.PublicTalkNumbersCanGive.Contains(outline.Number));

                    foreach (Person person in awayPublicSpeakers)
                    {
                        publicSpeakerDetails += person.DisplayName + " (" + _nwsDataObject.GetPublicSpeakerCongregationName(person.CongregationID) + "), ";
                    }

                    // Every name is followed by ", ", so trimming removes the trailing separator.
                    // It leaves an empty string when no one can give the outline.
                    publicSpeakerDetails = publicSpeakerDetails.TrimEnd(new char[] { ',', ' ' });

                    // Both deferred queries are enumerated again here, so the count matches the
                    // names listed above as long as the data has not changed.
                    int outlineCount = localPublicSpeakers.Count() + awayPublicSpeakers.Count();
                    outlineCounts.Add(outlineCount);
                    string outlineCountText = outlineCount.ToString();

                    // The template's single data row is filled in place. Later outlines add rows
                    // with explicit alignment and a 9-point font.
                    if (outlineIndex == 1)
                    {
                        (publicTalkOutlinesTable.Rows[outlineIndex].Cells[0].Paragraphs[0]).Text = outline.DisplayName;
                        (publicTalkOutlinesTable.Rows[outlineIndex].Cells[1].Paragraphs[0]).Text = outlineCountText;
                        (publicTalkOutlinesTable.Rows[outlineIndex].Cells[2].Paragraphs[0]).Text = publicSpeakerDetails;
                    }
                    else
                    {
                        publicTalkOutlinesTable.AddRow();
                        Paragraph cell0p = (publicTalkOutlinesTable.Rows[outlineIndex].Cells[0].AddParagraph());
                        cell0p.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        (cell0p.AppendText(outline.DisplayName) as ParagraphBase).CharacterFormat.FontSize = 9f;

                        Paragraph cell1p = (publicTalkOutlinesTable.Rows[outlineIndex].Cells[1].AddParagraph());
                        cell1p.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        (cell1p.AppendText(outlineCountText) as ParagraphBase).CharacterFormat.FontSize = 9f;

                        (publicTalkOutlinesTable.Rows[outlineIndex].Cells[2].AddParagraph().AppendText(publicSpeakerDetails) as ParagraphBase).CharacterFormat.FontSize = 9f;
                    }

                    outlineIndex++;
                }

                int outlineCountMin = outlineCounts.Min();
                int outlineCountMax = outlineCounts.Max();
                // With a multiplier of 1, each extra speaker moves one step up the scale.
                double colorIndexMultiplier = 1;

                // Only a spread of 10 or more is compressed. For example, min 2 and max 27 give a
                // spread of 25, a multiplier of 2.5, and a count of 10 maps to ceil(8 / 2.5) = 4.
                if (outlineCountMax - outlineCountMin >= hexColors.Count() - 1)
                {
                    colorIndexMultiplier = (outlineCountMax - outlineCountMin) / (double)(hexColors.Count() - 1);
                }

                for (int i = 0; i < outlineCounts.Count; i++)
                {
                    int colorIndex = 0;

                    // When every count is equal, this branch catches every row, so all cells are
                    // white.
                    if (outlineCounts[i] == outlineCountMin)
                    {
                        colorIndex = 0;
                    }
                    else if (outlineCounts[i] == outlineCountMax)
                    {
                        // The maximum always takes the last colour, even with a small spread. With
                        // min 0 and max 4, counts 1 to 3 use indexes 1 to 3 while 4 jumps to 10.
                        colorIndex = hexColors.Count() - 1;
                    }
                    else
                    {
                        // Ceiling keeps any count above the minimum off index 0. Because the count
                        // is below the maximum, the index stays within 10.
                        colorIndex = (int)Math.Ceiling((outlineCounts[i] - outlineCountMin) / colorIndexMultiplier);
                    }

                    System.Drawing.Color publicSpeakerColor = ColorTranslator.FromHtml(hexColors[colorIndex]);
                    // Shades the count column (cell 1) of data row i + 1.
                    publicTalkOutlinesTable.Rows[i + 1].Cells[1].CellFormat.BackColor = publicSpeakerColor;
                }

                if (fileFormat == ReportFileFormats.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    Image image = templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                templateDocument.Close();

                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
