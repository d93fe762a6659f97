/*
 * Builds a report of user access rights from a Word template using Spire.Doc, then saves it as
 * Docx, PDF, HTML or PNG. ExportDocument takes the shared persons ten at a time. For the first
 * group it loads the template, and for each later group it appends another copy. It then fills the
 * placeholder text and five tables in that group's section. Each table has a label column followed
 * by one column per person. Each cell shows Edit, View or None, chosen by one of the Get...Access
 * methods from the row index and the person's UserAccess, and gets a matching paragraph style. All
 * data is read from the view model passed to the constructor.
 */
using System;
using System.Drawing;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Interface;
using Table = Spire.Doc.Table;

/// <summary>
/// Holds no state besides the view model, so one instance can run ExportDocument more than once.
/// </summary>
internal sealed class ScheduleExporter
{
    /// <summary>
    /// Source of the persons, labels, settings and UI used for error reports. It is read on every
    /// export and never written here.
    /// </summary>
    private readonly CongregationDataViewModel congregationData;

    public ScheduleExporter(CongregationDataViewModel viewModel)
    {
        congregationData = viewModel;
    }

    /// <summary>
    /// Returns true after the document is saved. Any exception is passed to ReportException with
    /// the program UI and the method returns false, so callers only see the flag. An exportFormat
    /// value outside the four cases writes no file but still returns true.
    /// </summary>
    public bool ExportDocument(NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        try
        {
            // This first document only serves as the owner of the four styles below. It is
            // replaced by the loaded template on the first pass of the loop.
            var document = new Spire.Doc.Document();
            // All four styles use 9 pt text. Edit is bold dark green and centred, the left style
            // is dark green and left-aligned, view is dark orange and centred, and blank keeps the
            // default colour and is centred. Cells pick a style by name through ApplyStyle.
            var editStyle = new ParagraphStyle(document) { Name = StringResolver.GetString(-280882532) };
            editStyle.CharacterFormat.FontSize = 9f;
            editStyle.CharacterFormat.Bold = true;
            editStyle.CharacterFormat.TextColor = Color.DarkGreen;
            editStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            var leftStyle = new ParagraphStyle(document) { Name = StringResolver.GetString(-280882452) };
            leftStyle.CharacterFormat.FontSize = 9f;
            leftStyle.CharacterFormat.TextColor = Color.DarkGreen;
            leftStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            var viewStyle = new ParagraphStyle(document) { Name = StringResolver.GetString(-280882440) };
            viewStyle.CharacterFormat.FontSize = 9f;
            viewStyle.CharacterFormat.TextColor = Color.DarkOrange;
            viewStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            var blankStyle = new ParagraphStyle(document) { Name = StringResolver.GetString(-280882488) };
            blankStyle.CharacterFormat.FontSize = 9f;
            blankStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            // One pass per group of ten persons. The bound truncates toward zero, so 25 persons
            // give (25 - 1) / 10 = 2, making passes 0, 1 and 2 with 10, 10 and 5 people. With no
            // persons the bound is (0 - 1) / 10 = 0, so one pass still runs with an empty list and
            // the template is filled with labels only.
            for (var index = 0; index <= (congregationData.SharedPersons.Count - 1) / 10; index++)
            {
                // Sorting by FullNameReverse on every pass keeps the Skip/Take pages stable, so
                // pass 1 holds the 11th to 20th names in that order.
                var list = congregationData.SharedPersons.OrderBy(person => person.FullNameReverse).Skip(10 * index).Take(10).ToList();
                if (index == 0)
                {
                    // The styles are added only here, once, and later copies of the template reuse
                    // them by name.
                    document = new Spire.Doc.Document();
                    document.LoadFromFile(templatePath);
                    document.Styles.Add(editStyle);
                    document.Styles.Add(leftStyle);
                    document.Styles.Add(viewStyle);
                    document.Styles.Add(blankStyle);
                }
                else
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                // These replacements run on the whole document on every pass, so the placeholders
                // in the newly appended copy are filled as well as any left in earlier sections.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), congregationData.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), congregationData.CongregationLanguageUI.UserAccess);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280870397), congregationData.CongregationLanguageUI.Congregation);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882652), congregationData.CongregationLanguageUI.Persons);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882636), congregationData.CongregationLanguageUI.Schedule);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882681), congregationData.CongregationLanguageUI.Territory);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882671), congregationData.CongregationLanguageUI.Me);
                // The printed line is the Printed label, then a resolved separator string, then
                // the current local time in the user's DateFormat setting.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), congregationData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(congregationData.Settings.DateFormat));
                // Table 0 of the section is not touched. Tables 1 to 5 hold the congregation,
                // person, schedule, territory and task rights, in that order.
                var table = document.Sections[index].Tables[1] as Table;
                // Column 0 holds the row labels, so person columns start at 1. Ten persons
                // therefore fill columns 1 to 10, and the template table needs at least eleven
                // cells per row.
                var column = 1;
                foreach (var user in list)
                {
                    // The header uses the matching entry of PersonsList, found by
                    // MatchesPersonIDOrID on the shared user's ID, and is formatted with the
                    // caller's nameFormat.
                    var sharedPerson = congregationData.PersonsList.FirstOrDefault(person => person.MatchesPersonIDOrID(user.ID));
                    // A user with no matching person gets no header but still takes a column,
                    // because the access loops below write a column for every user in the list.
                    if (sharedPerson == null)
                    {
                        column++;
                        continue;
                    }
                    table.Rows[0].Cells[column].Paragraphs[0].Text = congregationData.GetPersonLabel(sharedPerson.ID, nameFormat, false);
                    table.Rows[0].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                    column++;
                }

                // Rows 1 to 7 are filled because row 0 of this table is the name header written
                // above. GetCongregationAccess uses the same 1-based row numbers.
                for (var row = 1; row < 8; ++row)
                {
                    table.Rows[row].Cells[0].Paragraphs[0].Text = UiLabelResolver.GetCongregationGroupLabel(congregationData.CongregationLanguageUI, row);
                    // The column resets for every row, so the n-th person in the list always lands
                    // in column n, matching the header loop.
                    column = 1;
                    foreach (var sharedPerson in list)
                    {
                        // A result other than Edit or View, including None, falls to the last
                        // branch and shows the None label in the blank style.
                        var viewAccessTypes = GetCongregationAccess(row, sharedPerson);
                        if (viewAccessTypes == ViewAccessTypes.Edit)
                        {
                            table.Rows[row].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.Edit;
                            table.Rows[row].Cells[column].Paragraphs[0].ApplyStyle(editStyle.Name);
                        }
                        else if (viewAccessTypes == ViewAccessTypes.View)
                        {
                            table.Rows[row].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.View;
                            table.Rows[row].Cells[column].Paragraphs[0].ApplyStyle(viewStyle.Name);
                        }
                        else
                        {
                            table.Rows[row].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.None;
                            table.Rows[row].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                        }

                        ++column;
                    }
                }

                // The person table has no name header, so its rows start at 0 and GetPersonAccess
                // maps rows 0 to 3.
                table = document.Sections[index].Tables[2] as Table;
                for (var index2 = 0; index2 < 4; ++index2)
                {
                    table.Rows[index2].Cells[0].Paragraphs[0].Text = UiLabelResolver.GetPersonGroupLabel(congregationData.CongregationLanguageUI, index2);
                    column = 1;
                    foreach (var sharedPerson in list)
                    {
                        var viewAccessTypes2 = GetPersonAccess(index2, sharedPerson);
                        if (viewAccessTypes2 == ViewAccessTypes.Edit)
                        {
                            table.Rows[index2].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.Edit;
                            table.Rows[index2].Cells[column].Paragraphs[0].ApplyStyle(editStyle.Name);
                        }
                        else if (viewAccessTypes2 == ViewAccessTypes.View)
                        {
                            table.Rows[index2].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.View;
                            table.Rows[index2].Cells[column].Paragraphs[0].ApplyStyle(viewStyle.Name);
                        }
                        else
                        {
                            table.Rows[index2].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.None;
                            table.Rows[index2].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                        }

                        ++column;
                    }
                }

                // Seven schedule rows, 0 to 6, each labelled by GetMeetingActivityLabel and mapped
                // by GetScheduleAccess.
                table = document.Sections[index].Tables[3] as Table;
                for (var index3 = 0; index3 < 7; ++index3)
                {
                    table.Rows[index3].Cells[0].Paragraphs[0].Text = UiLabelResolver.GetMeetingActivityLabel(congregationData.CongregationLanguageUI, index3);
                    column = 1;
                    foreach (var sharedPerson in list)
                    {
                        var viewAccessTypes3 = GetScheduleAccess(index3, sharedPerson);
                        if (viewAccessTypes3 == ViewAccessTypes.Edit)
                        {
                            table.Rows[index3].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.Edit;
                            table.Rows[index3].Cells[column].Paragraphs[0].ApplyStyle(editStyle.Name);
                        }
                        else if (viewAccessTypes3 == ViewAccessTypes.View)
                        {
                            table.Rows[index3].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.View;
                            table.Rows[index3].Cells[column].Paragraphs[0].ApplyStyle(viewStyle.Name);
                        }
                        else
                        {
                            table.Rows[index3].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.None;
                            table.Rows[index3].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                        }

                        ++column;
                    }
                }

                // The loop runs once, for row 0 only. Its label is the Territories text, and
                // GetTerritoryAccess returns a value only for row 0.
                table = document.Sections[index].Tables[4] as Table;
                for (var index4 = 0; index4 < 1; ++index4)
                {
                    table.Rows[index4].Cells[0].Paragraphs[0].Text = index4 == 0 ? congregationData.CongregationLanguageUI.Territories : string.Empty;
                    column = 1;
                    foreach (var sharedPerson in list)
                    {
                        var viewAccessTypes4 = GetTerritoryAccess(index4, sharedPerson);
                        if (viewAccessTypes4 == ViewAccessTypes.Edit)
                        {
                            table.Rows[index4].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.Edit;
                            table.Rows[index4].Cells[column].Paragraphs[0].ApplyStyle(editStyle.Name);
                        }
                        else if (viewAccessTypes4 == ViewAccessTypes.View)
                        {
                            table.Rows[index4].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.View;
                            table.Rows[index4].Cells[column].Paragraphs[0].ApplyStyle(viewStyle.Name);
                        }
                        else
                        {
                            table.Rows[index4].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.None;
                            table.Rows[index4].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                        }

                        ++column;
                    }
                }

                // Same single-row layout as the territory table, with the Tasks label and
                // GetTaskAccess.
                table = document.Sections[index].Tables[5] as Table;
                for (var index5 = 0; index5 < 1; ++index5)
                {
                    table.Rows[index5].Cells[0].Paragraphs[0].Text = index5 == 0 ? congregationData.CongregationLanguageUI.Tasks : string.Empty;
                    column = 1;
                    foreach (var sharedPerson in list)
                    {
                        var viewAccessTypes5 = GetTaskAccess(index5, sharedPerson);
                        if (viewAccessTypes5 == ViewAccessTypes.Edit)
                        {
                            table.Rows[index5].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.Edit;
                            table.Rows[index5].Cells[column].Paragraphs[0].ApplyStyle(editStyle.Name);
                        }
                        else if (viewAccessTypes5 == ViewAccessTypes.View)
                        {
                            table.Rows[index5].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.View;
                            table.Rows[index5].Cells[column].Paragraphs[0].ApplyStyle(viewStyle.Name);
                        }
                        else
                        {
                            table.Rows[index5].Cells[column].Paragraphs[0].Text = congregationData.CongregationLanguageUI.None;
                            table.Rows[index5].Cells[column].Paragraphs[0].ApplyStyle(blankStyle.Name);
                        }

                        ++column;
                    }
                }
            }

            // Saving happens once, after all groups are filled, so every format receives the full
            // set of sections. The value 0 selects Docx.
            switch (exportFormat)
            {
                case 0:
                    document.SaveToFile(outputPath, FileFormat.Docx);
                    break;
                case ExportFormat.PDF:
                    document.SaveToFile(outputPath, FileFormat.PDF);
                    break;
                case ExportFormat.Html:
                    document.SaveToFile(outputPath, FileFormat.Html);
                    break;
                case ExportFormat.Image:
                    // Every page is rendered and the pages are stacked in the one image, so the
                    // pages after the first ten users are in the PNG too.
                    HelperMethods.SaveAllPagesAsPng(document, outputPath);
                    break;
            }

            // Close runs only on the success path. After an exception the method goes straight to
            // the report and returns false.
            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, congregationData.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Maps table rows 1 to 7 to congregation rights. Row 0 and any other number give None; for
    /// example row 4 returns CongregationFieldServiceReportAccess.
    /// </summary>
    private ViewAccessTypes GetCongregationAccess(int row, SharedPerson sharedPerson)
    {
        if (row == 1)
            return sharedPerson.UserAccess.CongregationAdministration;
        if (row == 2)
            return sharedPerson.UserAccess.InformationBoardAccess;
        if (row == 3)
            return sharedPerson.UserAccess.CongregationEventsAccess;
        if (row == 4)
            return sharedPerson.UserAccess.CongregationFieldServiceReportAccess;
        if (row == 5)
            return sharedPerson.UserAccess.CongregationOtherGroupsAccess;
        if (row == 6)
            return sharedPerson.UserAccess.CongregationMeetingAttendanceAccess;
        return row == 7 ? sharedPerson.UserAccess.LiteratureAccess : ViewAccessTypes.None;
    }

    /// <summary>
    /// Maps rows 0 to 3 to person rights, so row 3 gives PersonPublisherRecordsAccess. Other rows
    /// give None.
    /// </summary>
    private ViewAccessTypes GetPersonAccess(int row, SharedPerson sharedPerson)
    {
        if (row == 0)
            return sharedPerson.UserAccess.PersonInformationAccess;
        if (row == 1)
            return sharedPerson.UserAccess.PersonSpiritualAccess;
        if (row == 2)
            return sharedPerson.UserAccess.PersonAssignAccess;
        return row == 3 ? sharedPerson.UserAccess.PersonPublisherRecordsAccess : ViewAccessTypes.None;
    }

    /// <summary>
    /// Maps rows 0 to 6 to schedule rights, in the same order as the meeting activity labels. Row 6
    /// gives ScheduleCleaningAccess, and other rows give None.
    /// </summary>
    private ViewAccessTypes GetScheduleAccess(int row, SharedPerson sharedPerson)
    {
        if (row == 0)
            return sharedPerson.UserAccess.ScheduleLifeAndMinistryMeetingAccess;
        if (row == 1)
            return sharedPerson.UserAccess.ScheduleLocalNeedsAccess;
        if (row == 2)
            return sharedPerson.UserAccess.SchedulePublicTalksAccess;
        if (row == 3)
            return sharedPerson.UserAccess.ScheduleFieldServiceAccess;
        if (row == 4)
            return sharedPerson.UserAccess.ScheduleDutiesAccess;
        if (row == 5)
            return sharedPerson.UserAccess.ScheduleMaintenanceAccess;
        return row == 6 ? sharedPerson.UserAccess.ScheduleCleaningAccess : ViewAccessTypes.None;
    }

    /// <summary>
    /// Only row 0 has a right. Any other row number returns None.
    /// </summary>
    private ViewAccessTypes GetTerritoryAccess(int row, SharedPerson sharedPerson)
    {
        return row == 0 ? sharedPerson.UserAccess.TerritoriesAccess : ViewAccessTypes.None;
    }

    /// <summary>
    /// Only row 0 has a right, the person's TasksAccess. Any other row number returns None.
    /// </summary>
    private ViewAccessTypes GetTaskAccess(int row, SharedPerson sharedPerson)
    {
        return row == 0 ? sharedPerson.UserAccess.TasksAccess : ViewAccessTypes.None;
    }
}
