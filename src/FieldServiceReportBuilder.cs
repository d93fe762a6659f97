using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Color = System.Drawing.Color;

internal sealed class FieldServiceReportBuilder
{
    /// <summary>
    /// Supplies congregation data, the person, report and group lists, UI language labels, settings
    /// and the progress value that GenerateServiceReport updates.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    public FieldServiceReportBuilder(CongregationDataViewModel congregationData)
    {
        viewModel = congregationData;
    }

    /// <summary>
    /// Returns the success flag together with the overseer IDs collected so far. outputPath is used
    /// only when separateFiles is false; with separateFiles each group goes to the attachments
    /// folder, and a group with no overseer is not saved.
    /// </summary>
    public (bool Success, List<int> IDs) GenerateServiceReport(SelectableItem2 period, List<Person> persons, string groupName, bool groupByFieldServiceGroup, bool separateFiles, Enums.NameFormat nameFormat, string templatePath, string outputPath, Enums.ExportFormat exportFormat)
    {
        List<int> overseerIDs = new List<int>();

        try
        {
            // Month name and four-digit year, formatted in the congregation's language culture,
            // used both in the header and in separate file names.
            string monthText = period.Date.ToString("MMMM yyyy", viewModel.CongregationLanguageCultureInfo);
            viewModel.WaitingProgressPercent = 0;
            // Each written person adds an equal share, for example 8 persons give 12.5 per row, so
            // the bar approaches 100 as rows are filled.
            double progressStep = 100d / persons.Count();

            // These initial styles are placeholders: the first group that has members always
            // reloads the template and recreates both styles before any row is written.
            Spire.Doc.Document doc = new Spire.Doc.Document();
            Spire.Doc.Documents.ParagraphStyle dataStyle = new Spire.Doc.Documents.ParagraphStyle(doc) { Name = "pevb" };
            Spire.Doc.Documents.ParagraphStyle checkBoxStyle = new Spire.Doc.Documents.ParagraphStyle(doc) { Name = StringResolver.GetString(-280861233) };

            //Get Field Service Groups list which includes Unassigned as well.
            List<FieldServiceGroup> fieldServiceGroups = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = groupName } };
            if (groupByFieldServiceGroup)
                fieldServiceGroups = viewModel.FieldServiceGroupsListWithUnassigned;

            // isFirstGroup triggers the first template load; sectionIndex tracks which section of
            // the current document holds the group now being filled.
            bool isFirstGroup = true;
            int sectionIndex = 0;

            foreach (FieldServiceGroup group in fieldServiceGroups)
            {
                List<Person> groupPersons = new List<Person>();
                Person overseer = null;

                if (groupByFieldServiceGroup)
                {
                    // Only the first overseer found for a group is used, and the ID is recorded
                    // even when separate files are not written, for a group that has members.
                    overseer = viewModel.PersonsListHere.FirstOrDefault(p => p.FieldServiceGroupID == group.ID && p.GroupResponsibility == Enums.GroupResponsibilities.Overseer);
                    if (overseer != null && persons.Any(p => p.FieldServiceGroupID == group.ID))
                        overseerIDs.Add(overseer.ID);

                    // Grouped members are sorted by FullNameReverse; in the ungrouped case the
                    // caller's order is kept unchanged.
                    groupPersons = persons.Where(p => p.FieldServiceGroupID == group.ID).OrderBy(a => a.FullNameReverse).ToList();
                }
                else
                {
                    groupPersons = persons;
                }

                // Empty groups are skipped before sectionIndex is incremented, so section numbers
                // count only groups that were actually written.
                if (groupPersons.Count == 0) continue;

                // A fresh template is loaded for the first group, and for every group when files
                // are separate; the styles are recreated and added after each load so their names
                // exist in the loaded document.
                if (isFirstGroup || separateFiles)
                {
                    doc.LoadFromFile(templatePath);
                    dataStyle = new Spire.Doc.Documents.ParagraphStyle(doc) { Name = "pevb" };
                    dataStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    doc.Styles.Add(dataStyle);

                    checkBoxStyle = new Spire.Doc.Documents.ParagraphStyle(doc) { Name = StringResolver.GetString(-280861233) };
                    checkBoxStyle.CharacterFormat.FontName = StringResolver.GetString(-280861217);
                    checkBoxStyle.CharacterFormat.FontSize = 14;
                    checkBoxStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    doc.Styles.Add(checkBoxStyle);

                    // Each freshly loaded document starts with its only group in section 0.
                    sectionIndex = 0;
                    isFirstGroup = false;
                }
                else if (sectionIndex != 0)
                {
                    // In a combined document each later group inserts another template copy, and
                    // its table is then read from section sectionIndex.
                    doc.InsertTextFromFile(templatePath, FileFormat.Docx);
                }

                // Markers replaced in earlier sections are already gone, so these replacements
                // fill the newest template copy.
                HelperMethods.ReplaceDocumentText(doc, "H1_REPLACE", viewModel.CongregationLanguageUI.PublishersFieldServiceSummary);
                HelperMethods.ReplaceDocumentText(doc, "H2_REPLACE", viewModel.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "H3_REPLACE", monthText);
                HelperMethods.ReplaceDocumentText(doc, "H4_REPLACE", group.Name);
                HelperMethods.ReplaceDocumentText(doc, "Mark_InMin", viewModel.CongregationLanguageUI.SharedInMinistry);
                HelperMethods.ReplaceDocumentText(doc, "Mark_BS", viewModel.CongregationLanguageUI.BibleStudies);
                HelperMethods.ReplaceDocumentText(doc, "Mark_AP", viewModel.CongregationLanguageUI.AuxiliaryPioneer);
                HelperMethods.ReplaceDocumentText(doc, "Mark_Hours", viewModel.CongregationLanguageUI.Hours);
                HelperMethods.ReplaceDocumentText(doc, "Mark_Credit", viewModel.CongregationLanguageUI.Credit);
                HelperMethods.ReplaceDocumentText(doc, "Mark_Remarks", viewModel.CongregationLanguageUI.Remarks);
                // The printed line joins the label, a resolved separator and the current time in
                // the settings' date format.
                HelperMethods.ReplaceDocumentText(doc, "Mark_Printed", viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + System.DateTime.Now.ToString(viewModel.Settings.DateFormat));

                //document creation occurs within for-each loop.
                Table table = doc.Sections[sectionIndex].Tables[1] as Table;
                // Row 0 is the header; row 1 already exists in the template and is filled in
                // place, and rows after it are appended.
                int rowIndex = 1;
                foreach (Person person in groupPersons)
                {
                    viewModel.WaitingProgressPercent += progressStep;

                    // Defaults used when the person has no report: both marks unset and the
                    // numeric and remarks cells left empty.
                    bool sharedInMinistry = false;
                    bool auxiliaryPioneer = false;
                    float? hours = null;
                    int bibleStudies = 0;
                    int credit = 0;
                    string remarks = string.Empty;

                    //Add data into Document.
                    PublisherReport report = viewModel.PublisherReportsList.FirstOrDefault(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date == period.Date.Date);
                    // Only the first report whose person matches and whose calendar day equals the
                    // period's day is used.
                    if (report != null)
                    {
                        sharedInMinistry = report.SharedInMinistry;
                        auxiliaryPioneer = report.AP;
                        // Zero hours stay null so the hours cell is left blank rather than showing
                        // 0.
                        if (report.Hours > 0)
                            hours = report.Hours;
                        bibleStudies = report.BibleStudies ?? 0;
                        // Credit and remarks start from their defaults, so these lines simply take
                        // the report's values, with remarks trimmed.
                        credit += report.Credit ?? 0;
                        remarks += report.Remarks.Trim();

                    }

                    string personName = viewModel.GetPersonLabel(person.ID, nameFormat, false);
                    string privilegeText = UiLabelResolver.GetPrivilegeLabel(viewModel.CongregationLanguageUI, person.Privilege, true, string.Empty);
                    string activityText = GetActivityStatusText(person);
                    string pioneerText = GetPioneerStatusText(person, period.Date);

                    // The first row writes into the paragraphs the template row already has, while
                    // later rows need new paragraphs added to each cell.
                    if (rowIndex == 1)
                    {
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = personName;

                        Spire.Doc.Documents.Paragraph paragraph = table.Rows[rowIndex].Cells[1].Paragraphs[0];
                        TextRange textRange = paragraph.AppendText(privilegeText);
                        // Text colour depends on privilege, from GetPrivilegeColor.
                        textRange.CharacterFormat.TextColor = GetPrivilegeColor(person);

                        paragraph = table.Rows[rowIndex].Cells[2].Paragraphs[0];
                        paragraph.ApplyStyle(dataStyle.Name);
                        textRange = paragraph.AppendText(activityText);
                        // Text colour reflects activity: red for inactive, dark orange for
                        // irregular, dark green otherwise.
                        textRange.CharacterFormat.TextColor = GetActivityColor(person);

                        table.Rows[rowIndex].Cells[3].Paragraphs[0].Text = pioneerText;

                        paragraph = table.Rows[rowIndex].Cells[4].Paragraphs[0];
                        // One of two glyphs is written depending on the flag, and checkBoxStyle
                        // applied below gives it the resolved font at size 14.
                        if (sharedInMinistry)
                            textRange = paragraph.AppendText('þ'.ToString());
                        else
                            textRange = paragraph.AppendText('¨'.ToString());

                        paragraph.ApplyStyle(checkBoxStyle.Name);

                        // Zero bible studies leaves the cell empty; the same rule applies to hours
                        // and credit below.
                        if (bibleStudies > 0)
                        {
                            paragraph = table.Rows[rowIndex].Cells[5].Paragraphs[0];
                            paragraph.ApplyStyle(dataStyle.Name);
                            textRange = paragraph.AppendText(bibleStudies.ToString());
                        }

                        paragraph = table.Rows[rowIndex].Cells[6].Paragraphs[0];
                        if (auxiliaryPioneer)
                            textRange = paragraph.AppendText('þ'.ToString());
                        else
                            textRange = paragraph.AppendText('¨'.ToString());

                        paragraph.ApplyStyle(checkBoxStyle.Name);

                        if (hours != null && hours > 0)
                        {
                            paragraph = table.Rows[rowIndex].Cells[7].Paragraphs[0];
                            paragraph.ApplyStyle(dataStyle.Name);
                            // The float is formatted with the current culture's default, for
                            // example 12.5 becomes "12.5".
                            textRange = paragraph.AppendText(hours.ToString());
                        }

                        if (credit > 0)
                        {
                            paragraph = table.Rows[rowIndex].Cells[8].Paragraphs[0];
                            paragraph.ApplyStyle(dataStyle.Name);
                            textRange = paragraph.AppendText(credit.ToString());
                        }

                        paragraph = table.Rows[rowIndex].Cells[9].Paragraphs[0];
                        paragraph.ApplyStyle(dataStyle.Name);
                        textRange = paragraph.AppendText(remarks);
                    }
                    else
                    {
                        // Appends a new row; cells 0 to 9 are then filled in the same order and
                        // with the same rules as the first row.
                        table.AddRow(true);
                        table.Rows[rowIndex].Cells[0].AddParagraph().Text = personName;

                        Spire.Doc.Documents.Paragraph newParagraph = table.Rows[rowIndex].Cells[1].AddParagraph();
                        newParagraph.ApplyStyle(dataStyle.Name);
                        TextRange newTextRange = newParagraph.AppendText(privilegeText);
                        newTextRange.CharacterFormat.TextColor = GetPrivilegeColor(person);

                        newParagraph = table.Rows[rowIndex].Cells[2].AddParagraph();
                        newParagraph.ApplyStyle(dataStyle.Name);
                        newTextRange = newParagraph.AppendText(activityText);
                        newTextRange.CharacterFormat.TextColor = GetActivityColor(person);

                        newParagraph = table.Rows[rowIndex].Cells[3].AddParagraph();
                        newParagraph.ApplyStyle(dataStyle.Name);
                        newTextRange = newParagraph.AppendText(pioneerText);

                        newParagraph = table.Rows[rowIndex].Cells[4].AddParagraph();
                        // Here the style is applied before the glyph is appended, whereas the
                        // first row applies it afterwards.
                        newParagraph.ApplyStyle(checkBoxStyle.Name);
                        if (sharedInMinistry)
                            newTextRange = newParagraph.AppendText('þ'.ToString());
                        else
                            newTextRange = newParagraph.AppendText('¨'.ToString());

                        if (bibleStudies > 0)
                        {
                            newParagraph = table.Rows[rowIndex].Cells[5].AddParagraph();
                            newParagraph.ApplyStyle(dataStyle.Name);
                            newTextRange = newParagraph.AppendText(bibleStudies.ToString());
                        }

                        newParagraph = table.Rows[rowIndex].Cells[6].AddParagraph();
                        newParagraph.ApplyStyle(checkBoxStyle.Name);
                        if (auxiliaryPioneer)
                            newTextRange = newParagraph.AppendText('þ'.ToString());
                        else
                            newTextRange = newParagraph.AppendText('¨'.ToString());

                        if (hours != null && hours > 0)
                        {
                            newParagraph = table.Rows[rowIndex].Cells[7].AddParagraph();
                            newParagraph.ApplyStyle(dataStyle.Name);
                            newTextRange = newParagraph.AppendText(hours.ToString());
                        }

                        if (credit > 0)
                        {
                            newParagraph = table.Rows[rowIndex].Cells[8].AddParagraph();
                            newParagraph.ApplyStyle(dataStyle.Name);
                            newTextRange = newParagraph.AppendText(credit.ToString());
                        }

                        newParagraph = table.Rows[rowIndex].Cells[9].AddParagraph();
                        newParagraph.ApplyStyle(dataStyle.Name);
                        newTextRange = newParagraph.AppendText(remarks);
                    }

                    rowIndex++;
                }

                //Inactive Publishers Header
                var inactivePersons = viewModel.PersonsListHere.Where(a => !a.Removed && a.FieldServiceGroupID == group.ID && !a.Active && a.Privilege != Enums.Privilege.No);
                // Inactive people come from the full person list rather than the persons argument:
                // not removed, in this group, inactive, and with a privilege other than No. Each
                // entry is DisplayName followed by LastPublisherRecordServiceYear in parentheses,
                // joined by newlines with none after the last.
                if (inactivePersons.Count() > 0)
                {
                    string inactiveList = string.Empty;
                    foreach (Person a in inactivePersons)
                    {
                        inactiveList = inactiveList + a.DisplayName + " (" + a.LastPublisherRecordServiceYear + ")";
                        if (a != inactivePersons.Last())
                            inactiveList += System.Environment.NewLine;
                    }

                    HelperMethods.ReplaceDocumentText(doc, "Mark_Inactive", viewModel.CongregationLanguageUI.Inactive);
                    HelperMethods.ReplaceDocumentText(doc, "IPubs", inactiveList);
                }
                else
                {
                    // With nobody inactive, both markers are cleared so no marker text stays in
                    // the output.
                    HelperMethods.ReplaceDocumentText(doc, "Mark_Inactive", string.Empty);
                    HelperMethods.ReplaceDocumentText(doc, "IPubs", string.Empty);
                }

                // In separate-file mode each group is saved and closed here, and the next group
                // reloads the template into the same Document object.
                if (separateFiles)
                {
                    if (overseer != null)
                    {
                        // The name starts with the overseer's ID and joins the month, the group
                        // name and the summary title with resolved separators, then is cleaned
                        // before the attachments folder and extension are added.
                        string fileName = overseer.ID + StringResolver.GetString(-280919788) + monthText + StringResolver.GetString(-280919788) + group.Name + StringResolver.GetString(-280913476) + viewModel.CongregationLanguageUI.PublishersFieldServiceSummary;
                        fileName = HelperMethods.CleanFileName(fileName);
                        // This overwrites the outputPath parameter for this group only in effect,
                        // because the combined save below never runs when separateFiles is true.
                        outputPath = ProgramConstants.ATTACHMENTS_FOLDER + fileName + HelperMethods.GetAttachmentExtension(exportFormat);

                        if (exportFormat == Enums.ExportFormat.Word)
                            doc.SaveToFile(outputPath, FileFormat.Docx);
                        else if (exportFormat == Enums.ExportFormat.PDF)
                            doc.SaveToFile(outputPath, FileFormat.PDF);
                        else if (exportFormat == Enums.ExportFormat.Html)
                            doc.SaveToFile(outputPath, FileFormat.Html);
                        else if (exportFormat == Enums.ExportFormat.Image)
                        {
                            // Only page 0 is rendered for the image format, and it is written as
                            // PNG.
                            System.Drawing.Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                            image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                        }

                    }

                    doc.Close();
                }

                // Advanced only for written groups, so the next combined group inserts its
                // template copy and finds its table in the next section.
                sectionIndex++;
            }

            if (!separateFiles)
            {
                // Combined mode saves once after all groups, to the caller's outputPath, using the
                // same format choice as the per-group save.
                if (exportFormat == Enums.ExportFormat.Word)
                    doc.SaveToFile(outputPath, FileFormat.Docx);
                else if (exportFormat == Enums.ExportFormat.PDF)
                    doc.SaveToFile(outputPath, FileFormat.PDF);
                else if (exportFormat == Enums.ExportFormat.Html)
                    doc.SaveToFile(outputPath, FileFormat.Html);
                else if (exportFormat == Enums.ExportFormat.Image)
                {
                    System.Drawing.Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                    image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                }

                doc.Close();

            }

            return (true, overseerIDs);
        }
        catch (Exception ex)
        {
            // The exception is reported to the UI, and IDs gathered before the failure are still
            // returned.
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            return (false, overseerIDs);
        }
    }

    /// <summary>
    /// A regular pioneer whose start date falls after the report period gets empty text, so the
    /// status does not appear for earlier months; everyone else gets the localized pioneer label.
    /// </summary>
    private string GetPioneerStatusText(Person person, DateTime date)
    {
        if (person.PioneerStatus == Enums.PioneerStatusTypes.RegularPioneer)
        {
            if (person.DateOfRP.HasValue)
            {
                if ((person.DateOfRP.Value.Date) > date.Date)
                    return string.Empty;
            }
        }

        return UiLabelResolver.GetPioneerStatusLabel(viewModel.CongregationLanguageUI, person.PioneerStatus, true, string.Empty);
    }

    /// <summary>
    /// People with privilege No get no activity text; others get the localized label built from
    /// Active and Regular.
    /// </summary>
    private string GetActivityStatusText(Person person)
    {
        if (person.Privilege == Enums.Privilege.No)
            return string.Empty;
        else
            return UiLabelResolver.GetActivityStatusLabel(viewModel.CongregationLanguageUI, person.Active, person.Regular);
    }

    /// <summary>
    /// E is blue, MS deep sky blue, UBP black, and every other privilege gray.
    /// </summary>
    private Color GetPrivilegeColor(Person person)
    {
        if (person.Privilege == Enums.Privilege.E)
            return Color.Blue;
        else if (person.Privilege == Enums.Privilege.MS)
            return Color.DeepSkyBlue;
        else if (person.Privilege == Enums.Privilege.UBP)
            return Color.Black;
        else
            return Color.Gray;
    }

    /// <summary>
    /// Inactivity is checked first, so an inactive person shows red even when also irregular.
    /// </summary>
    private Color GetActivityColor(Person person)
    {
        if (!person.Active)
            return Color.Red;
        else if (!person.Regular)
            return Color.DarkOrange;
        else
            return Color.DarkGreen;
    }
}
