/*
 * Builds a printable list of people whose records lack information or whose emergency contacts
 * raise warnings. TryExportReport loads a template document and replaces placeholder text with the
 * congregation name, localized captions and a print timestamp. It then walks the persons sorted by
 * reversed full name and fills one table row for each person who has something to report. Progress
 * is pushed to the shared view model along the way, and the finished document is saved as Word,
 * RTF, HTML or a PNG image of its first page. PersonEntry carries the current person so its match
 * method can filter the emergency contact list.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MissingInformationReport
{
    private readonly CongregationDataViewModel congregationData;
    /// <summary>
    /// Reset on each export; collects, in row order, the IDs of persons who got a table row.
    /// </summary>
    private List<int> reportedPersonIds;

    public MissingInformationReport(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    public bool TryExportReport(NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat exportFormat)
    {
        Spire.Doc.Document document;

        int rowIndex = 1;
        
        Spire.Doc.Table table;
        
        MissingInformationReport.PersonEntry entry;

        Paragraph paragraph;

        string personLabel;
        
        string details;

        string missingInfo;

        try
        {
            this.reportedPersonIds = new List<int>();
            this.congregationData.WaitingProgressPercent = 0d;
            
            // The step is 100 divided by the number of persons whose KingdomHallKey is true, and
            // it is added once for each person the loop visits, whether or not that person is
            // reported.
            double progressStep = 100d / (double)Enumerable.Count<NWS_Desktop.Models.Person>(this.congregationData.PersonsListHere, a => a.KingdomHallKey);

            document = new Spire.Doc.Document();
            document.LoadFromFile(templatePath);
            
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), this.congregationData.Congregation.Name);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), this.congregationData.CongregationLanguageUI.PersonsMissingInformation);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), this.congregationData.CongregationLanguageUI.Name);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882375), this.congregationData.CongregationLanguageUI.MissingPersonInformation);
            // The printed line joins the localized caption, a separator string and the current
            // time in the configured date format.
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), this.congregationData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(this.congregationData.Settings.DateFormat));
            // The second table of the first section is the one filled, and its row 1 is expected
            // to exist already as the first data row.
            table = document.Sections[0].Tables[1] as Spire.Doc.Table;
            
            foreach (NWS_Desktop.Models.Person person in from a in this.congregationData.PersonsListHere
            orderby a.FullNameReverse
            select a)
            {
                entry = new MissingInformationReport.PersonEntry
                {
                    CurrentPerson = person
                };
                
                this.congregationData.WaitingProgressPercent += progressStep;
                
                personLabel = this.congregationData.GetPersonLabel(entry.CurrentPerson.ID, nameFormat, false);
                
                details = string.Empty;
                
                missingInfo = NWS_Desktop.Helpers.HelperMethods.GetMissingPersonInformation(this.congregationData, entry.CurrentPerson);
                
                string contactWarnings = NWS_Desktop.Helpers.HelperMethods.GetEmergencyContactWarnings(this.congregationData, this.congregationData.EmergencyContactsList.Where(entry.MatchesPerson).ToList<NWS_Desktop.Models.EmergencyContact>());
                
                // For example, missing info "A" and warnings "B" give "A", a newline, then "B"; if
                // only one of them is non-blank, it is used alone.
                if (!string.IsNullOrWhiteSpace(missingInfo) && !string.IsNullOrWhiteSpace(contactWarnings))
                {
                    details = missingInfo + Environment.NewLine + contactWarnings;
                }
                else if (!string.IsNullOrWhiteSpace(missingInfo))
                {
                    details = missingInfo;
                }
                else if (!string.IsNullOrWhiteSpace(contactWarnings))
                {
                    details = contactWarnings;
                }

                // Persons with nothing to report get no row and are not recorded.
                if (string.IsNullOrWhiteSpace(details))
                {
                    continue;
                }

                this.reportedPersonIds.Add(entry.CurrentPerson.ID);

                // rowIndex only advances for reported persons, so rows stay contiguous: if the
                // first person is skipped and the next two are reported, they land in rows 1 and
                // 2.
                if (rowIndex == 1)
                {
                    // The first data row comes from the template, so its existing paragraphs are
                    // overwritten instead of adding a row.
                    table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = personLabel;
                    table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = details;
                }
                else
                {
                    // Each later person needs a new row, and fresh left-aligned paragraphs are
                    // added to its two cells.
                    table.AddRow(true);
                    paragraph = table.Rows[rowIndex].Cells[0].AddParagraph();
                    paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    paragraph.Text = personLabel;
                    paragraph = table.Rows[rowIndex].Cells[1].AddParagraph();
                    paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    paragraph.Text = details;
                }
                
                rowIndex++;
            }

            if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.RTF)
            {
                document.SaveToFile(outputPath, FileFormat.Rtf);
            }
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            }
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
            {
                // Only page 0 is rendered, so an image export holds just the first page, written
                // as PNG.
                var image = document.SaveToImages(0, ImageType.Bitmap);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            
            document.Close();
            
            return true;
        }
        catch (Exception ex)
        {
            // Any failure, from loading the template to saving the output, is reported through the
            // UI and turns into a false result.
            NWS_Desktop.Helpers.HelperMethods.ReportException(ex, this.congregationData.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Wraps the person so MatchesPerson can be passed to Where as a predicate bound to that
    /// person.
    /// </summary>
    private sealed class PersonEntry
    {
        public NWS_Desktop.Models.Person CurrentPerson;

        internal bool MatchesPerson(NWS_Desktop.Models.EmergencyContact contact)
        {
            return this.CurrentPerson.MatchesPersonIDOrID(contact.PersonID);
        }
    }
}
