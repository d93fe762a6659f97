/*
 * Produces a matrix showing what each shared user may do: rows are features and columns are users,
 * and each cell holds the localized Edit, View or None label in a matching style. It builds four
 * paragraph styles, loads the template and, for each group of ten users sorted by FullNameReverse,
 * fills one copy of the template across five tables. Each pair of Get...Title and
 * Get...UserAccessType helpers maps the same row index to a row label and to one field of the
 * user's UserAccess, so a row's label and values stay aligned. The finished document is saved once
 * as Word, PDF, XPS or PNG.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.Persons
{
    /// <summary>
    /// Holds only the shared data object. Every label, user list and access value is read from it
    /// while SaveSchedule runs, so the report reflects the data at that moment.
    /// </summary>
    class UserAccessPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public UserAccessPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true on success and false after any exception, which is passed to
        /// ReportException.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath,
            string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // This first Document only anchors the style objects built below. At page 0 the
                // variable is replaced by a document loaded from the template, and the styles are
                // added to that one.
                var document = new Document();

                // Styles are applied to cells by name through ApplyStyle, so each one must be in
                // the document's Styles before use. editStyle (bold dark green, centred) marks
                // Edit, viewStyle (dark orange, centred) marks View, and standardStyle (centred,
                // default colour) marks None and user names; all of them are 9 point.
                ParagraphStyle editStyle = new ParagraphStyle(document);
                editStyle.Name = "editStyle";
                editStyle.CharacterFormat.FontSize = 9;
                editStyle.CharacterFormat.Bold = true;
                editStyle.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                editStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                ParagraphStyle editListStyle = new ParagraphStyle(document);
                editListStyle.Name = "editListStyle";
                editListStyle.CharacterFormat.FontSize = 9;
                editListStyle.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                editListStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;

                ParagraphStyle viewStyle = new ParagraphStyle(document);
                viewStyle.Name = "viewStyle";
                viewStyle.CharacterFormat.FontSize = 9;
                viewStyle.CharacterFormat.TextColor = System.Drawing.Color.DarkOrange;
                viewStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                ParagraphStyle standardStyle = new ParagraphStyle(document);
                standardStyle.Name = "standardStyle";
                standardStyle.CharacterFormat.FontSize = 9;
                standardStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                // Runs one pass per page of up to ten users, which is (Count - 1) / 10 + 1 passes.
                // For example, 23 users give 22 / 10 = 2, so i runs from 0 to 2 with 10, 10 and 3
                // users. With no users, -1 / 10 truncates to 0 in C#, so one pass still runs: the
                // row titles are filled but no user columns are.
                for (int i = 0; i <= (_nwsDataObject.SharedPersons.Count - 1) / 10; i++)
                {
                    // Sorting before Skip and Take keeps every page in one order. i * 10 skips the
                    // users already printed; for example, page i = 2 takes users 21 to 30.
                    var sharedPersons = _nwsDataObject.SharedPersons.OrderBy(x => x.FullNameReverse).Skip(i * 10).Take(10).ToList();

                    // The template is loaded and the styles are added only at page 0, because
                    // every later page is appended to this same document.
                    if (i == 0)
                    {
                        document = new Document();
                        document.LoadFromFile(templateFilePath);

                        document.Styles.Add(editStyle);
                        document.Styles.Add(editListStyle);
                        document.Styles.Add(viewStyle);
                        document.Styles.Add(standardStyle);
                    }
                    else
                    {
                        // Appends another copy of the template. The code below reads Sections[i],
                        // so each appended copy has to become section i, one section per page.
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }

                    // These replacements run over the whole document on every pass, so the copy
                    // appended in this pass also gets its header labels and print date.
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.UserAccess);
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION>", _nwsDataObject.CongregationLanguageUI.Congregation);
                    HelperMethods.ReplaceDocumentText(document, "<PERSONS>", _nwsDataObject.CongregationLanguageUI.Persons);
                    HelperMethods.ReplaceDocumentText(document, "<SCHEDULE>", _nwsDataObject.CongregationLanguageUI.Schedule);
                    HelperMethods.ReplaceDocumentText(document, "<TERRITORY>", _nwsDataObject.CongregationLanguageUI.Territory);
                    HelperMethods.ReplaceDocumentText(document, "<ME>", _nwsDataObject.CongregationLanguageUI.Me);                    
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // In each page's section, Tables[1] is the congregation table, with user names
                    // in row 0 and features in rows 1 to 7. Tables[2] to Tables[5] start their
                    // feature rows at row 0. Cell 0 of every row is the label, and users fill
                    // cells 1 to 10, so the template's tables need that many cells.
                    var table = document.Sections[i].Tables[1] as Table;
                    // Despite its name, countRow is a column index: the k-th user on the page,
                    // counting from 0, goes to cell k + 1.
                    var countRow = 1;
                    foreach (var sharedPerson in sharedPersons)
                    {
                        // A shared user with no matching person gets no name but still takes a
                        // column, because the access loops below fill a column for that user.
                        var person = _nwsDataObject.PersonsList.FirstOrDefault(x => x.ID == sharedPerson.ID);
                        if (person == null)
                        {
                            countRow++;
                            continue;
                        }

                        // The person was matched on ID, but the name is looked up with the matched
                        // person's PersonID.
                        table.Rows[0].Cells[countRow].Paragraphs[0].Text = _nwsDataObject
                            .GetPersonName(person.PersonID, nameFormat);
                        table.Rows[0].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);

                        countRow++;
                    }

                    // Rows 1 to 7 line up with GetCongregationTitle and
                    // GetCongregationUserAccessType, which both answer only indexes 1 to 7. Row 0
                    // keeps the names written above.
                    for (int count = 1; count < 8; count++)
                    {
                        table.Rows[count].Cells[0].Paragraphs[0].Text = GetCongregationTitle(count);

                        // countRow restarts at 1 for every row, and sharedPersons is walked in the
                        // same order each time, so each value lands under its user's name.
                        countRow = 1;
                        foreach (var sharedPerson in sharedPersons)
                        {
                            // Edit and View each get their own label and style. Any other
                            // ViewAccessTypes value falls through to the None label in
                            // standardStyle.
                            ViewAccessTypes userAccessType = GetCongregationUserAccessType(count, sharedPerson);
                            if (userAccessType == ViewAccessTypes.Edit)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Edit;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(editStyle.Name);
                            }                                
                            else if (userAccessType == ViewAccessTypes.View)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.View;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(viewStyle.Name);
                            }
                            else
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.None;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);
                            }

                            countRow++;
                        }
                    }

                    // The person table has four feature rows, 0 to 3, matching the indexes that
                    // GetPersonTitle and GetPersonUserAccessType answer.
                    table = document.Sections[i].Tables[2] as Table;
                    for (int count = 0; count < 4; count++)
                    {
                        table.Rows[count].Cells[0].Paragraphs[0].Text = GetPersonTitle(count);

                        countRow = 1;
                        foreach (var sharedPerson in sharedPersons)
                        {
                            ViewAccessTypes userAccessType = GetPersonUserAccessType(count, sharedPerson);
                            if (userAccessType == ViewAccessTypes.Edit)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Edit;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(editStyle.Name);
                            }
                            else if (userAccessType == ViewAccessTypes.View)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.View;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(viewStyle.Name);
                            }
                            else
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.None;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);
                            }

                            countRow++;
                        }
                    }

                    // The schedule table has seven rows, 0 to 6, one for each index that
                    // GetScheduleTitle and GetScheduleUserAccessType answer.
                    table = document.Sections[i].Tables[3] as Table;
                    for (int count = 0; count < 7; count++)
                    {
                        table.Rows[count].Cells[0].Paragraphs[0].Text = GetScheduleTitle(count);

                        countRow = 1;
                        foreach (var sharedPerson in sharedPersons)
                        {
                            ViewAccessTypes userAccessType = GetScheduleUserAccessType(count, sharedPerson);
                            if (userAccessType == ViewAccessTypes.Edit)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Edit;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(editStyle.Name);
                            }
                            else if (userAccessType == ViewAccessTypes.View)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.View;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(viewStyle.Name);
                            }
                            else
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.None;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);
                            }

                            countRow++;
                        }
                    }

                    // The territory table and the Me table below each hold one row, so their loops
                    // run once, with count 0.
                    table = document.Sections[i].Tables[4] as Table;
                    for (int count = 0; count < 1; count++)
                    {
                        table.Rows[count].Cells[0].Paragraphs[0].Text = GetTerritoryTitle(count);

                        countRow = 1;
                        foreach (var sharedPerson in sharedPersons)
                        {
                            ViewAccessTypes userAccessType = GetTerritoryUserAccessType(count, sharedPerson);
                            if (userAccessType == ViewAccessTypes.Edit)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Edit;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(editStyle.Name);
                            }
                            else if (userAccessType == ViewAccessTypes.View)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.View;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(viewStyle.Name);
                            }
                            else
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.None;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);
                            }

                            countRow++;
                        }
                    }

                    table = document.Sections[i].Tables[5] as Table;
                    for (int count = 0; count < 1; count++)
                    {
                        table.Rows[count].Cells[0].Paragraphs[0].Text = GetMeTitle(count);

                        countRow = 1;
                        foreach (var sharedPerson in sharedPersons)
                        {
                            ViewAccessTypes userAccessType = GetMeUserAccessType(count, sharedPerson);
                            if (userAccessType == ViewAccessTypes.Edit)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Edit;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(editStyle.Name);
                            }
                            else if (userAccessType == ViewAccessTypes.View)
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.View;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(viewStyle.Name);
                            }
                            else
                            {
                                table.Rows[count].Cells[countRow].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.None;
                                table.Rows[count].Cells[countRow].Paragraphs[0].ApplyStyle(standardStyle.Name);
                            }

                            countRow++;
                        }
                    }
                }                

                // Saving happens once, after all pages are built. A fileFormat that matches none
                // of these branches writes no file and still returns true.
                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Every page is rendered and the pages are stacked in the one image, so the
                    // pages after the first ten users are in the PNG too.
                    HelperMethods.SaveAllPagesAsPng(document, outputFile);
                }

                document.Close();
                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }

        /// <summary>
        /// Gives the congregation table's row label for indexes 1 to 7 and an empty string for any
        /// other index. It must stay in step with GetCongregationUserAccessType, which maps the
        /// same indexes to access fields.
        /// </summary>
        string GetCongregationTitle(int index)
        {
            if (index == 1)
                return _nwsDataObject.CongregationLanguageUI.CongregationAdministration;
            else if (index == 2)
                return _nwsDataObject.CongregationLanguageUI.InformationBoard;
            else if (index == 3)
                return _nwsDataObject.CongregationLanguageUI.CongregationEvents;
            else if (index == 4)
                return _nwsDataObject.CongregationLanguageUI.CongregationFieldServiceReportS1;
            else if (index == 5)
                return _nwsDataObject.CongregationLanguageUI.OtherGroups;
            else if (index == 6)
                return _nwsDataObject.CongregationLanguageUI.MeetingAttendance;
            else if (index == 7)
                return _nwsDataObject.CongregationLanguageUI.Literature;
            else
                return "";
        }

        /// <summary>
        /// Gives labels for person rows 0 to 3, in the same order that GetPersonUserAccessType
        /// reads the access fields. Other indexes give an empty string.
        /// </summary>
        string GetPersonTitle(int index)
        {
            if (index == 0)
                return _nwsDataObject.CongregationLanguageUI.PersonInformation;
            else if (index == 1)
                return _nwsDataObject.CongregationLanguageUI.PersonSpiritual;
            else if (index == 2)
                return _nwsDataObject.CongregationLanguageUI.PersonAssign;
            else if (index == 3)
                return _nwsDataObject.CongregationLanguageUI.PublisherRecords;
            else
                return "";
        }

        /// <summary>
        /// Gives labels for schedule rows 0 to 6, in the same order as GetScheduleUserAccessType.
        /// Other indexes give an empty string.
        /// </summary>
        string GetScheduleTitle(int index)
        {
            if (index == 0)
                return _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeeting;
            else if (index == 1)
                return _nwsDataObject.CongregationLanguageUI.LocalNeeds;
            else if (index == 2)
                return _nwsDataObject.CongregationLanguageUI.PublicTalks;
            else if (index == 3)
                return _nwsDataObject.CongregationLanguageUI.FieldService;
            else if (index == 4)
                return _nwsDataObject.CongregationLanguageUI.Duties;
            else if (index == 5)
                return _nwsDataObject.CongregationLanguageUI.Maintenance;
            else if (index == 6)
                return _nwsDataObject.CongregationLanguageUI.CleaningAndGardenCare;
            else
                return "";
        }

        string GetAppTitle(int index)
        {
            if (index == 0)
                return _nwsDataObject.CongregationLanguageUI.AppAdministration;
            else
                return "";
        }

        /// <summary>
        /// Gives the label for the territory table's single row; only index 0 is answered.
        /// </summary>
        string GetTerritoryTitle(int index)
        {
            if (index == 0)
                return _nwsDataObject.CongregationLanguageUI.Territories;            
            else
                return "";
        }

        /// <summary>
        /// Gives the label for the Me table's single row; only index 0 is answered.
        /// </summary>
        string GetMeTitle(int index)
        {
            if (index == 0)
                return _nwsDataObject.CongregationLanguageUI.Tasks;            
            else
                return "";
        }

        /// <summary>
        /// Reads one field of the user's UserAccess for each congregation row; for example, index 1
        /// maps to CongregationSharingAccess. Indexes outside 1 to 7 give None, which the caller
        /// prints as the None label.
        /// </summary>
        ViewAccessTypes GetCongregationUserAccessType(int index, SharedPerson sharedPerson)
        {
            if (index == 1)
                return sharedPerson.UserAccess.CongregationSharingAccess;
            else if (index == 2)
                return sharedPerson.UserAccess.InformationBoardAccess;
            else if (index == 3)
                return sharedPerson.UserAccess.CongregationEventsAccess;
            else if (index == 4)
                return sharedPerson.UserAccess.CongregationFieldServiceReportAccess;
            else if (index == 5)
                return sharedPerson.UserAccess.CongregationOtherGroupsAccess;
            else if (index == 6)
                return sharedPerson.UserAccess.CongregationMeetingAttendanceAccess;
            else if (index == 7)
                return sharedPerson.UserAccess.LiteratureAccess;
            else
                return ViewAccessTypes.None;
        }

        /// <summary>
        /// Maps person rows 0 to 3 to the person access fields and any other index to None.
        /// </summary>
        ViewAccessTypes GetPersonUserAccessType(int index, SharedPerson sharedPerson)
        {
            if (index == 0)
                return sharedPerson.UserAccess.PersonInformationAccess;
            else if (index == 1)
                return sharedPerson.UserAccess.PersonSpiritualAccess;
            else if (index == 2)
                return sharedPerson.UserAccess.PersonAssignAccess;
            else if (index == 3)
                return sharedPerson.UserAccess.PersonPublisherRecordsAccess;
            else
                return ViewAccessTypes.None;
        }

        /// <summary>
        /// Maps schedule rows 0 to 6 to the schedule access fields and any other index to None.
        /// </summary>
        ViewAccessTypes GetScheduleUserAccessType(int index, SharedPerson sharedPerson)
        {
            if (index == 0)
                return sharedPerson.UserAccess.ScheduleLifeAndMinistryMeetingAccess;
            else if (index == 1)
                return sharedPerson.UserAccess.ScheduleLocalNeedsAccess;
            else if (index == 2)
                return sharedPerson.UserAccess.SchedulePublicTalksAccess;
            else if (index == 3)
                return sharedPerson.UserAccess.ScheduleFieldServiceAccess;
            else if (index == 4)
                return sharedPerson.UserAccess.ScheduleDutiesAccess;
            else if (index == 5)
                return sharedPerson.UserAccess.ScheduleMaintenanceAccess;
            else if (index == 6)
                return sharedPerson.UserAccess.ScheduleCleaningAccess;
            else
                return ViewAccessTypes.None;
        }

        /// <summary>
        /// Only index 0 is answered, with TerritoriesAccess; any other index gives None.
        /// </summary>
        ViewAccessTypes GetTerritoryUserAccessType(int index, SharedPerson sharedPerson)
        {
            if (index == 0)
                return sharedPerson.UserAccess.TerritoriesAccess;            
            else
                return ViewAccessTypes.None;
        }

        /// <summary>
        /// Only index 0 is answered, with TasksAccess; any other index gives None.
        /// </summary>
        ViewAccessTypes GetMeUserAccessType(int index, SharedPerson sharedPerson)
        {
            if (index == 0)
                return sharedPerson.UserAccess.TasksAccess;            
            else
                return ViewAccessTypes.None;
        }
    }
}
