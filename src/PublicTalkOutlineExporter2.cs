/*
 * Builds a public talk outline availability sheet for one circuit from a Spire.Doc template. For
 * every outline it lists the local and circuit speakers able to give it and their count, and
 * shades the count cell by how that count compares with the others. ExportOutline fills the header
 * placeholders, fills the first table row by row, colors the count column in a second pass, and
 * saves as Word, RTF, PDF or a PNG of the first page. Cancellation is checked at each stage and
 * yields false; exceptions are not caught here, but the finally block still closes the document.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

internal sealed class PublicTalkOutlineExporter2
{
    readonly CongregationDataViewModel mw; // Reference to the congregation data

    /// <summary>
    /// Kept as a field so the finally block can close it; the null check there covers a
    /// cancellation before any document was created.
    /// </summary>
    private Document doc; // Document object for public talks

    // List of available colors for print outline
    readonly List<string> availableColors = ["#ffffffff", "#dc3545", "#fd7e14", "#ffc107", "#28a745", "#198754", "#17a2b8", "#0dcaf0", "#007bff", "#6f42c1", "#6610f2"];


    // Constructor to initialize the exporter with the congregation data reference
    public PublicTalkOutlineExporter2(CongregationDataViewModel f)
    {
        mw = f;
    }

    // Method to export the public talk outline availability
    public bool ExportOutline(string circuitID, string inputFile, string outputFile, ExportFormat bType, CancellationToken ctk)
    {
        try
        {
            mw.WaitingProgressPercent = 0;

            if (ctk.IsCancellationRequested)
            {
                return false;
            }

            // Create a new document and load the template
            doc = new();
            doc.LoadFromFile(inputFile);

            // Replace texts
            string fromCircuit = mw.GetCircuitName(circuitID);
            // An empty or whitespace circuit name falls back to a localized "circuit name - none"
            // text.
            if (string.IsNullOrWhiteSpace(fromCircuit))
            {
                fromCircuit = $"{mw.CongregationLanguageUI!.CircuitName!} - {mw.CongregationLanguageUI.None!}";
            }
            HelperMethods.ReplaceDocumentText(doc, ("{FROM_CIRCUIT}"), fromCircuit);
            HelperMethods.ReplaceDocumentText(doc, ("{PUBLIC_TALK_AVAILABILITY}"), mw.CongregationLanguageUI.PublicTalkOutlineAvailability!);
            HelperMethods.ReplaceDocumentText(doc, ("{OUTLINE}"), mw.CongregationLanguageUI.Outline!);
            HelperMethods.ReplaceDocumentText(doc, ("{COUNT}"), mw.CongregationLanguageUI.Count!);
            HelperMethods.ReplaceDocumentText(doc, ("{PUBLIC_SPEAKERS}"), mw.CongregationLanguageUI.PublicSpeakers!);
            HelperMethods.ReplaceDocumentText(doc, ("{PRINTED}"), $"{mw.CongregationLanguageUI.Printed!}: {DateTime.Now.ToString(mw.Settings.DateFormat!)}");

            // Get the table from the document
            Table? table = doc.Sections[0].Tables[0] as Table;

            // Row 0 is treated as the header, and row 1 exists in the template and is filled in
            // place. Later outlines get appended rows, so indexing by rowCounter needs the
            // template table to start with exactly these two rows.
            int rowCounter = 1;

            // Counts are stored in row order so the coloring pass can map entry i to table row i +
            // 1.
            List<int> numberOfPublicTalkFromCounter = new();

            List<Outline> outlinesList = mw.CongregationLanguageOutlines!.ToList();
            List<PublicSpeakerCongregation> pscList = mw.PublicSpeakerCongregationsList!;

            HashSet<string> congregationsIdsPublicTalkSchedules = new(pscList.Where(set => set.CircuitID == circuitID).Select(set => set.ID));
            // If several entries share an ID, the first one's name is used. Every ID in the
            // circuit set also appears here, so the name lookup for away speakers cannot miss.
            Dictionary<string, string> congregationsNames = pscList.GroupBy(set => set.ID).ToDictionary(tag => tag.Key, tag => tag.First().Name);

            // The circuit test does not depend on the person. Local speakers marked for talks away
            // are therefore all included when the requested circuit equals the schedule's circuit
            // ID, and none are otherwise.
            var personsHere = mw.PersonsListHere!.Where(a => circuitID == mw.CongregationSchedule!.CircuitID && a.UseForPublicTalksAway).Select(a => new { Name = a.DisplayName + " - " + mw.Congregation!.Name! + StringResolver.GetString(-280914433), Outlines = new HashSet<int>(a.PublicTalkNumbersCanGive) }).ToList();
            var personsAway = mw.PublicSpeakersList!.Where(a => congregationsIdsPublicTalkSchedules.Contains(a.CongregationID)).Select(a => new { Name = a.DisplayName + " - " + congregationsNames[a.CongregationID] + StringResolver.GetString(-280914433), Outlines = new HashSet<int>(a.PublicTalkNumbersCanGive) }).ToList();
            var persons = personsHere.Concat(personsAway).ToList();
            foreach (Outline outlineDay in outlinesList)
            {
                if (ctk.IsCancellationRequested)
                {
                    return false;
                }

                // A speaker is counted for every outline number in their list, so one person can
                // appear on many rows.
                var personsForThis = persons.Where(tip => tip.Outlines.Contains(outlineDay.Number!)).ToList();
                string namesPersonsForThisOutline = string.Join(", ", personsForThis.Select(tip => tip.Name));
                int numberOfPersonsForThisOutline = personsForThis.Count;
                numberOfPublicTalkFromCounter.Add(numberOfPersonsForThisOutline);

                string numberOfPublicTalkString = numberOfPersonsForThisOutline.ToString();
                if (rowCounter == 1)
                {
                    table!.Rows[rowCounter].Cells[0].Paragraphs[0].Text = outlineDay.DisplayName;
                    table.Rows[rowCounter].Cells[1].Paragraphs[0].Text = numberOfPublicTalkString;
                    table.Rows[rowCounter].Cells[2].Paragraphs[0].Text = namesPersonsForThisOutline;
                }
                else
                {
                    table!.AddRow();

                    Paragraph paragraphOutline = ((Body)table.Rows[rowCounter].Cells[0]).AddParagraph();
                    paragraphOutline.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR1 = paragraphOutline.AppendText(outlineDay.DisplayName!);
                    TR1.CharacterFormat.FontSize = 9f;

                    Paragraph paragraphNumber = ((Body)table.Rows[rowCounter].Cells[1]).AddParagraph();
                    paragraphNumber.Format.HorizontalAlignment = HorizontalAlignment.Center;
                    TextRange TR2 = paragraphNumber.AppendText(numberOfPublicTalkString);
                    TR2.CharacterFormat.FontSize = 9f;

                    Paragraph paragraphNames = ((Body)table.Rows[rowCounter].Cells[2]).AddParagraph();
                    TextRange TR3 = paragraphNames.AppendText(namesPersonsForThisOutline);
                    TR3.CharacterFormat.FontSize = 9f;
                }
                // Table filling takes progress to 80 percent, e.g. 40 outlines raise it by 2 per
                // row; saving starts at 90.
                mw.WaitingProgressPercent = 80d * rowCounter / outlinesList.Count;
                rowCounter++;
            }

            int minimumNumber = numberOfPublicTalkFromCounter.DefaultIfEmpty(0).Min();
            int maximumNumber = numberOfPublicTalkFromCounter.DefaultIfEmpty(0).Max();

            double divider = 1;
            // Eleven colors give ten steps above the first. When the spread is under ten, divider
            // stays 1 and the offset from the minimum is the index itself: min 2, max 6 and count
            // 4 give index 2, while the maximum still jumps to the last color. Wider spreads are
            // scaled: min 0 and max 25 give divider 2.5, so count 7 maps to the ceiling of 2.8,
            // index 3.
            if (maximumNumber - minimumNumber >= availableColors.Count() - 1)
            {
                divider = (double)(maximumNumber - minimumNumber) / (availableColors.Count() - 1);
            }

            for (int i = 0; i < numberOfPublicTalkFromCounter.Count; i++)
            {
                if (ctk.IsCancellationRequested)
                {
                    return false;
                }

                int colorId = 0;
                // The minimum takes the first color and the maximum the last. Because the minimum
                // is tested first, every row gets the first color when all counts are equal.
                if (numberOfPublicTalkFromCounter[i] == minimumNumber)
                {
                    colorId = 0;
                }
                else if (numberOfPublicTalkFromCounter[i] == maximumNumber)
                {
                    colorId = availableColors.Count() - 1;
                }
                else
                {
                    colorId = (int)Math.Ceiling((numberOfPublicTalkFromCounter[i] - minimumNumber) / divider);
                }
                Color drawingColor = System.Drawing.ColorTranslator.FromHtml(availableColors[colorId]);
                table!.Rows[i + 1].Cells[1].CellFormat.BackColor = drawingColor;
            }

            if (ctk.IsCancellationRequested)
            {
                return false;
            }

            mw.WaitingProgressPercent = 90;
            if (bType == ExportFormat.Word)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
            }
            else if (bType == ExportFormat.RTF)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Rtf);
            }
            else if (bType == ExportFormat.PDF)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
            }
            else if (bType == ExportFormat.Image)
            {
                // Only the first page is rendered to a PNG, and the image is disposed after
                // saving.
                using (Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap))
                {
                    image.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
            }

            // Check if the cancellation token is requested and act accordingly
            if (ctk.IsCancellationRequested)
            {
                // A cancellation noticed after saving still returns false, even though the file
                // has been written.
                return false;
            }

            return true;
        }
        finally
        {
            // Runs on success, cancellation and exceptions alike, releasing the loaded document.
            doc?.Close();
        }
    }
}
