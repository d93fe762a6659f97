/*
 * Builds one document listing the persons who receive a printed study magazine or meeting
 * workbook, and saves it in the requested format. The document has one section per field service
 * group, or a single section for everyone. The template file is loaded for the first section and
 * inserted again for each further group. Its placeholders are then filled with the congregation
 * name, headings, group name and a printed-on date. Each matching person gets a row in the
 * section's second table, with marks in the normal or large print columns. Progress is reported
 * through the view model as rows are filled.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

internal sealed class PublicationReportExporter
{
    private readonly CongregationDataViewModel viewModel;

    public PublicationReportExporter(CongregationDataViewModel model)
    {
        viewModel = model;
    }

    /// <summary>
    /// Fills the template once per field service group (or once for everyone)
    /// with the persons receiving printed publications and saves the result.
    /// </summary>
    public bool ExportReport(bool byGroup, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        bool result;
        try
        {
            viewModel.WaitingProgressPercent = 0d;
            // The step is 100 divided by the number of persons whose KingdomHallKey is set, and
            // one step is added for each row written.
            double progressStep = 100d / viewModel.PersonsListHere.Count(p => p.KingdomHallKey);

            Document document = new Document();
            // The centred 12-point style is created once and added to the document after the
            // template loads. The mark cells refer to it by its name.
            ParagraphStyle checkStyle = new ParagraphStyle(document);
            checkStyle.Name = StringResolver.GetString(-280861233);
            checkStyle.CharacterFormat.FontName = StringResolver.GetString(-280861217);
            checkStyle.CharacterFormat.FontSize = 12f;
            checkStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            List<FieldServiceGroup> groups = viewModel.FieldServiceGroupsListWithUnassigned;
            // Without grouping, the list holds one group with ID -1, named with the Everyone text.
            // ID -1 makes the person filter below accept every group.
            if (!byGroup)
            {
                groups = new List<FieldServiceGroup>
                {
                    new FieldServiceGroup { ID = -1, Name = viewModel.CongregationLanguageUI.Everyone }
                };
            }

            int sectionIndex = 0;
            foreach (FieldServiceGroup group in groups)
            {
                // Loading replaces the document's content, so it happens only for the first
                // section and is followed by adding the style. Later groups append another copy of
                // the template instead.
                if (sectionIndex == 0)
                {
                    document.LoadFromFile(templatePath);
                    document.Styles.Add(checkStyle);
                }
                else
                {
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                }

                // The replacements run right after each copy of the template is added, so the
                // current group's name and headings are filled in while that group is being
                // handled.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), viewModel.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.PersonsWithPrintedPublications);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882119), group.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), viewModel.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882356), viewModel.CongregationLanguageUI.PrintedStudyWatchtower);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882527), viewModel.CongregationLanguageUI.PrintedMeetingWorkbook);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882560), viewModel.CongregationLanguageUI.LargePrint);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661),
                    viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.DateFormat));

                // The section is picked by loop count, so each template copy must add exactly one
                // section, and the list goes in that section's second table. Rows start at 1,
                // which leaves row 0 unchanged.
                Table table = document.Sections[sectionIndex].Tables[1] as Table;
                int rowIndex = 1;

                // A person gets a row if they take either printed publication and, unless the ID
                // is -1, belong to the group. Rows are sorted by reversed full name.
                IEnumerable<Person> persons = viewModel.PersonsListHere
                    .Where(p => (group.ID == -1 || p.FieldServiceGroupID == group.ID) && (p.PrintedStudyWatchtower || p.PrintedMeetingWorkbook))
                    .OrderBy(p => p.FullNameReverse);

                foreach (Person person in persons)
                {
                    viewModel.WaitingProgressPercent += progressStep;
                    string label = viewModel.GetPersonLabel(person.ID, nameFormat, false);
                    bool firstRow = rowIndex == 1;

                    // The first person fills row 1 of the template's table. Each later person gets
                    // a row added with AddRow, and the name goes into a new left-aligned
                    // paragraph.
                    if (firstRow)
                    {
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = label;
                    }
                    else
                    {
                        table.AddRow(true);
                        Paragraph nameParagraph = table.Rows[rowIndex].Cells[0].AddParagraph();
                        nameParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        nameParagraph.Text = label;
                    }

                    // For each publication the normal and large print columns exclude each other.
                    // A large-print flag marks only column 2 or 4, and normal column 1 or 3 is
                    // marked only when that flag is off.
                    if (person.PrintedStudyWatchtower && !person.PrintedStudyWatchtowerLarge)
                        AddCheckMark(table.Rows[rowIndex].Cells[1], firstRow, checkStyle.Name);
                    if (person.PrintedStudyWatchtowerLarge)
                        AddCheckMark(table.Rows[rowIndex].Cells[2], firstRow, checkStyle.Name);
                    if (person.PrintedMeetingWorkbook && !person.PrintedMeetingWorkbookLarge)
                        AddCheckMark(table.Rows[rowIndex].Cells[3], firstRow, checkStyle.Name);
                    if (person.PrintedMeetingWorkbookLarge)
                        AddCheckMark(table.Rows[rowIndex].Cells[4], firstRow, checkStyle.Name);

                    rowIndex++;
                }
                sectionIndex++;
            }

            // Any other format saves nothing, but the method still closes the document and returns
            // true.
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // Only the first page is rendered, and it is saved as PNG.
                Image image = document.SaveToImages(0, (ImageType)7);
                image.Save(outputPath, ImageFormat.Png);
            }
            document.Close();
            result = true;
        }
        catch (Exception ex)
        {
            // Any exception is reported through the view model's ProgramUI, and the method returns
            // false.
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            result = false;
        }
        return result;
    }

    private static void AddCheckMark(TableCell cell, bool useExistingParagraph, string styleName)
    {
        // The first row reuses the paragraph already in the template cell, while added rows get a
        // fresh paragraph. The character is written in the given style.
        Paragraph paragraph = useExistingParagraph ? cell.Paragraphs[0] : cell.AddParagraph();
        paragraph.ApplyStyle(styleName);
        paragraph.AppendText("ü");
    }
}
