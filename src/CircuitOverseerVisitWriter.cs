/*
 * Fills a Word template for a circuit overseer visit with localized labels, then writes one row
 * per field service partner into two tables and saves the result. The view model supplies the
 * labels, the congregation name, the date and time formats, the visit's activities and the person
 * list. The document field holds the loaded template while it is filled. Placeholders are replaced
 * first. The filtered activities are then walked in time order, with separate row counters for the
 * overseer's partners and his wife's partners, and matching marker text is stripped before saving
 * in the chosen format.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed class CircuitOverseerVisitWriter
{
    /// <summary>
    /// Source of every label, setting, activity and person read while filling the template.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    /// <summary>
    /// Reloaded from the template on each call, so nothing from an earlier document carries over.
    /// </summary>
    private Document document;

    public CircuitOverseerVisitWriter(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Returns true once the document is saved and false when any step throws; the exception is
    /// reported through the view model's program UI rather than rethrown.
    /// </summary>
    public bool GenerateVisitDocument(CongregationEvent congregationEvent, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        CongregationEvent visitEvent = congregationEvent;

        try
        {
            this.document = new Document();
            this.document.LoadFromFile(templatePath);

            HelperMethods.ReplaceDocumentText(this.document, "[circuitovervisit]", this.viewModel.CongregationLanguageUI.CircuitOverseerVisit);
            HelperMethods.ReplaceDocumentText(this.document, "[congregationname]", this.viewModel.Congregation.Name);
            HelperMethods.ReplaceDocumentText(this.document, "[listscheduledfieldministry]", this.viewModel.CongregationLanguageUI.COListScheduledFieldMinistry);
            HelperMethods.ReplaceDocumentText(this.document, "[circuitoverseer]", this.viewModel.CongregationLanguageUI.CircuitOverseer);
            HelperMethods.ReplaceDocumentText(this.document, "[time]", this.viewModel.CongregationLanguageUI.Time);
            HelperMethods.ReplaceDocumentText(this.document, "[publisher]", this.viewModel.CongregationLanguageUI.Publisher);
            HelperMethods.ReplaceDocumentText(this.document, "[phone]", this.viewModel.CongregationLanguageUI.Phone);
            HelperMethods.ReplaceDocumentText(this.document, "[circuitoverseerwife]", this.viewModel.CongregationLanguageUI.CircuitOverseersWife);
            // The printed stamp is the localized word, a colon and the current local date in the
            // settings date format.
            HelperMethods.ReplaceDocumentText(this.document, "[printeddate]", this.viewModel.CongregationLanguageUI.Printed + ": " + System.DateTime.Now.ToString(this.viewModel.Settings.DateFormat));

            // The template's first section must hold at least three tables: the second lists the
            // overseer's partners and the third his wife's partners; otherwise indexing throws and
            // the call returns false.
            Spire.Doc.Table partnersTable = this.document.Sections[0].Tables[1] as Spire.Doc.Table;
            Spire.Doc.Table wifePartnersTable = this.document.Sections[0].Tables[2] as Spire.Doc.Table;
            // Both counters start at 1, so row 0 of each table is never written; a template
            // holding only that row gets every data row appended.
            int partnerRow = 1;
            int wifeRow = 1;

            // Keeps field service activities of this event whose calendar date falls within the
            // event's start and end dates inclusive, comparing dates only so a time of day never
            // excludes a row, and orders them by time.
            System.Collections.Generic.IEnumerable<COVisitActivity> enumerable = from n
                                                                                 in this.viewModel.COVisitActivitiesList
                                                                                 where n.EventID == visitEvent.ID
                                                                                 where n.DateAndTime.Date >= visitEvent.StartDate.Value.Date
                                                                                 where n.DateAndTime.Date <= visitEvent.EndDate.Value.Date
                                                                                 where n.Type == COVisitActivityTypes.FieldService
                                                                                 orderby n.DateAndTime
                                                                                 select n;
            foreach (COVisitActivity activity in enumerable)
            {
                string dateText = string.Empty;
                // Time comes before date, formatted with the congregation's culture so
                // culture-dependent parts follow its language rather than the machine's.
                dateText += activity.DateAndTime.ToString(this.viewModel.Settings.TimeFormat + " " + this.viewModel.Settings.DateFormat, this.viewModel.CongregationLanguageCultureInfo);

                // Each partner becomes its own row repeating the activity's time, so an activity
                // with two partners fills two consecutive rows.
                foreach (int partnerId in activity.COPartnersIDs)
                {
                    // IDs with no matching person are skipped without using up a row.
                    Person partner = this.viewModel.PersonsListHere.FirstOrDefault((Person p) => p.MatchesPersonIDOrID(partnerId));
                    string label = partner != null ? this.viewModel.GetPersonLabel(partner.ID, nameFormat, false) : null;
                    if (partner != null)
                    {
                        // Existing template rows are reused before new ones are added; e.g. with
                        // three rows in the table, partners go into rows 1 and 2, and the third
                        // partner triggers AddRow because partnerRow 3 is not below the count 3.
                        if (partnerRow >= partnersTable.Rows.Count)
                        {
                            partnersTable.AddRow();
                        }
                        // AddParagraph appends to the cell, so any text already in a reused
                        // template row stays ahead of the new value.
                        Spire.Doc.Documents.Paragraph paragraph = partnersTable.Rows[partnerRow].Cells[0].AddParagraph();
                        paragraph.AppendText(dateText);
                        paragraph = partnersTable.Rows[partnerRow].Cells[1].AddParagraph();
                        if (!string.IsNullOrWhiteSpace(label))
                        {
                            paragraph.AppendText(label);
                        }
                        paragraph = partnersTable.Rows[partnerRow].Cells[2].AddParagraph();
                        // A blank mobile number leaves the cell with an empty paragraph.
                        if (!string.IsNullOrWhiteSpace(partner.PhoneMobile))
                        {
                            paragraph.AppendText(partner.PhoneMobile);
                        }
                        partnerRow++;
                    }
                }
                // Same layout as the partner table, filled into the third table with its own
                // counter, so the two lists grow independently.
                foreach (int wifePartnerId in activity.COWifePartnersIDs)
                {
                    Person wifePartner = this.viewModel.PersonsListHere.FirstOrDefault((Person p) => p.MatchesPersonIDOrID(wifePartnerId));
                    string label = wifePartner != null ? this.viewModel.GetPersonLabel(wifePartner.ID, nameFormat, false) : null;
                    if (wifePartner != null)
                    {
                        if (wifeRow >= wifePartnersTable.Rows.Count)
                        {
                            wifePartnersTable.AddRow();
                        }
                        Spire.Doc.Documents.Paragraph paragraph = wifePartnersTable.Rows[wifeRow].Cells[0].AddParagraph();
                        paragraph.AppendText(dateText);
                        paragraph = wifePartnersTable.Rows[wifeRow].Cells[1].AddParagraph();
                        if (!string.IsNullOrWhiteSpace(this.viewModel.GetPersonLabel(wifePartner.ID, nameFormat, false)))
                        {
                            paragraph.AppendText(this.viewModel.GetPersonLabel(wifePartner.ID, nameFormat, false));
                        }
                        paragraph = wifePartnersTable.Rows[wifeRow].Cells[2].AddParagraph();
                        if (!string.IsNullOrWhiteSpace(wifePartner.PhoneMobile))
                        {
                            paragraph.AppendText(wifePartner.PhoneMobile);
                        }
                        wifeRow++;
                    }
                }
            }

            // Removes every occurrence of "_nws_fa-" followed by exactly five lowercase letters
            // from the whole document before it is saved.
            Regex iconRegex = new Regex("_nws_fa-[a-z]{5,5}");
            this.document.Replace(iconRegex, string.Empty);
            if (exportFormat == ExportFormat.Word)
            {
                this.document.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                this.document.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.RTF)
            {
                this.document.SaveToFile(outputPath, Spire.Doc.FileFormat.Rtf);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // Only page 0 is rendered, so the image export holds the first page alone, encoded
                // as PNG at outputPath whatever its extension.
                Image image = this.document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);

            }
            this.document.Close();

            return true;
        }
        catch (Exception exception)
        {
            HelperMethods.ReportException(exception, this.viewModel.ProgramUI);
            return false;
        }
    }
}
