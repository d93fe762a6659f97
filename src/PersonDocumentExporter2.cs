/*
 * Builds schedule documents for a list of people from a Word template. Each document lists the
 * person's midweek meeting parts, weekend meeting assignments, field service assignments and
 * duties that fall within a month range. For each person the template is either loaded fresh and
 * saved to its own attachment file, or appended to one growing document that is saved once at the
 * end. Placeholders are replaced with localized labels from the congregation view model. Matching
 * items are then gathered, sorted by date and written into the template's second table. Progress
 * is reported through the view model, and the handled people's IDs are returned with a success
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

internal sealed class PersonDocumentExporter2
{
    /// <summary>
    /// Source of the data lists, localized labels, settings and progress value used throughout the
    /// export; set once by the constructor.
    /// </summary>
    private readonly CongregationDataViewModel _watchToWatchtower;

    /// <summary>
    /// Reset to a new list at the start of each export and returned on both the success and failure
    /// paths, so a failed run still reports the IDs handled before the exception.
    /// </summary>
    List<int>? blank_schedules_ID;

    public PersonDocumentExporter2(CongregationDataViewModel congregationData)
    {
        _watchToWatchtower = congregationData;
    }

    /// <summary>
    /// templateFolder is passed straight to LoadFromFile and InsertTextFromFile, so it must name
    /// the template file itself. destinationFolder is only used as given when createSchedules is
    /// false; otherwise it is overwritten for each person.
    /// </summary>
    public (bool success, List<int> DeletedScheduleID) ExportPersonDocuments(List<Person> peopleList, SelectableItem2 startOfMonthDate, SelectableItem2 endOfMonthDate, bool createSchedules, NameFormat nameFormat, string templateFolder, string? destinationFolder, ExportFormat exportFormat)
    {
        try
        {
            blank_schedules_ID = new List<int>();

            string monthRangeString = HelperMethods.GetMonthRangeString(startOfMonthDate, endOfMonthDate, _watchToWatchtower.CongregationLanguageCultureInfo);

            Document document = new Document();
            int sectionNumber = 0;

            _watchToWatchtower.WaitingProgressPercent = 0;

            // Each person advances the bar by an equal share, e.g. 4 people give 25 per step, so
            // the value reaches 100 as the last person starts.
            double progressBarIncrementPercent = 100d / peopleList.Count();

            foreach (Person person in peopleList)
            {
                _watchToWatchtower.WaitingProgressPercent += progressBarIncrementPercent;

                // In per-person mode, and for the first person in combined mode, a fresh document
                // is loaded, so sectionNumber stays 0. For later people in combined mode the
                // template is appended and sectionNumber is advanced by one for each appended
                // copy.
                if (person == peopleList.First() || createSchedules)
                {
                    document = new Document();
                    document.LoadFromFile(templateFolder);
                }
                else
                {
                    document.InsertTextFromFile(templateFolder, FileFormat.Docx);
                    sectionNumber++;
                }

                // Replacements run over the whole document, but placeholders in earlier copies
                // were already replaced, so only the current person's copy still matches.
                HelperMethods.ReplaceDocumentText(document, "*All Assignments and Duties By Person*", _watchToWatchtower.CongregationLanguageUI.AllAssignmentsAndDutiesByPerson);
                HelperMethods.ReplaceDocumentText(document, "*Congregation*", _watchToWatchtower.Congregation.Name);
                // The person label goes through Spire's Replace directly, with case-sensitive and
                // whole-word matching, instead of the helper used for the other placeholders.
                document.Replace("*Person Name*", _watchToWatchtower.GetPersonLabel(person.ID, nameFormat, false), true, true);
                HelperMethods.ReplaceDocumentText(document, "*Month Range*", monthRangeString);
                HelperMethods.ReplaceDocumentText(document, "*Date*", _watchToWatchtower.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "*Type*", _watchToWatchtower.CongregationLanguageUI.Type);
                HelperMethods.ReplaceDocumentText(document, "*Description*", _watchToWatchtower.CongregationLanguageUI.Description);
                HelperMethods.ReplaceDocumentText(document, "*Printed*", _watchToWatchtower.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(_watchToWatchtower.Settings.DateFormat));

                // Tables[1] is the second table in the current section; row 1 is treated as the
                // first data row and is filled below.
                Table? table = document.Sections[sectionNumber].Tables[1] as Table;
                List<DatedNote> personAssignmentInformationList = new List<DatedNote>();
                IEnumerable<CLMAssignment> clmAssignments = _watchToWatchtower.CLMAssignmentsList.Where(a => person.MatchesPersonIDOrID(a.PersonID));

                foreach (CLMAssignment clmAssignment in clmAssignments)
                {
                    DatedNote personAssignment = new DatedNote();

                    OtherGroup? otherGroup = _watchToWatchtower.OtherGroupsList.FirstOrDefault(a => a.ID == clmAssignment.LanguageGroupID);
                    // Midweek parts are stored with a Monday date and converted to the meeting
                    // date and time, using the matching language group when the part belongs to
                    // one.
                    personAssignment.Date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmAssignment.Date, _watchToWatchtower, otherGroup, 0);
                    personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.LifeAndMinistryMeeting;
                    personAssignment.SetNote(_watchToWatchtower.GetPartDisplayTitle(clmAssignment.Date, clmAssignment.PartType, clmAssignment.LanguageGroupID));

                    // Only dates from the start date up to, but not including, one month after the
                    // end date are kept: if endOfMonthDate is 1 May, AddMonths(1) gives 1 June, so
                    // items through 31 May pass. The check uses the converted meeting date, not
                    // the stored week date.
                    if (personAssignment.Date.Date >= startOfMonthDate.Date && personAssignment.Date.Date < endOfMonthDate.Date.AddMonths(1))
                    {
                        personAssignmentInformationList.Add(personAssignment);
                    }
                }

                IEnumerable<Assignment> weekendMeetingAssignments = _watchToWatchtower.AssignmentsList.Where(a => person.MatchesPersonIDOrID(a.UserID) && HelperMethods.IsPublicOrWeekendAssignment(a.Type));

                foreach (Assignment assignment in weekendMeetingAssignments)
                {
                    DatedNote personAssignment = new DatedNote();

                    OtherGroup? otherGroup = _watchToWatchtower.OtherGroupsList.FirstOrDefault(a => a.ID == assignment.LanguageGroupID);
                    personAssignment.Date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _watchToWatchtower, otherGroup, null, 0, true);
                    personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.WeekendMeeting;
                    personAssignment.SetNote(_watchToWatchtower.GetAssignmentTypeName(assignment.Type));

                    if (personAssignment.Date.Date >= startOfMonthDate.Date && personAssignment.Date.Date < endOfMonthDate.Date.AddMonths(1))
                    {
                        personAssignmentInformationList.Add(personAssignment);
                    }
                }

                IEnumerable<Assignment> fieldServiceMeetingAssignments = _watchToWatchtower.AssignmentsList.Where(a => person.MatchesPersonIDOrID(a.UserID) && HelperMethods.IsFieldServiceAssignment(a.Type));

                foreach (Assignment assignment in fieldServiceMeetingAssignments)
                {
                    DatedNote personAssignment = new DatedNote();
                    // Field service items use their stored date as is, without any meeting date
                    // conversion.
                    personAssignment.Date = assignment.Date;
                    personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.FieldService;
                    personAssignment.SetNote(_watchToWatchtower.GetAssignmentTypeName(assignment.Type));

                    if (personAssignment.Date.Date >= startOfMonthDate.Date && personAssignment.Date.Date < endOfMonthDate.Date.AddMonths(1))
                    {
                        personAssignmentInformationList.Add(personAssignment);
                    }
                }

                // A duty counts when it is assigned to this person directly or to the person's
                // field service group.
                IEnumerable<Duty> nwsDuties = _watchToWatchtower.DutiesList.Where(a => (a.AssignTo == AssignToTypes.Person && person.MatchesPersonIDOrID(a.UserID)) || (a.AssignTo == AssignToTypes.FieldServiceGroup && a.UserID == person.FieldServiceGroupID));

                foreach (Duty duty in nwsDuties)
                {
                    DatedNote personAssignment = new DatedNote();

                    // Monday-dated duties map to the midweek meeting; any other day goes through
                    // the weekend conversion, and neither call passes a language group.
                    if (duty.Date.DayOfWeek == DayOfWeek.Monday)
                    {
                        personAssignment.Date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _watchToWatchtower, null, 0);
                    }
                    else
                    {
                        personAssignment.Date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _watchToWatchtower, null, null, 0, true);
                    }

                    // The category label comes from the first matching test in this order, falling
                    // back to the generic duty label.
                    if (HelperMethods.IsCleaningDuty(duty.Type))
                    {
                        personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.Cleaning;
                    }
                    else if (HelperMethods.IsGardenCareDuty(duty.Type))
                    {
                        personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.GardenCare;
                    }
                    else if (HelperMethods.IsMaintenanceDuty(duty.Type))
                    {
                        personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.Maintenance;
                    }
                    else
                    {
                        personAssignment.Name = _watchToWatchtower.CongregationLanguageUI.Duty;
                    }

                    personAssignment.SetNote(_watchToWatchtower.GetDutyName(duty.Type));

                    if (personAssignment.Date.Date >= startOfMonthDate.Date && personAssignment.Date.Date < endOfMonthDate.Date.AddMonths(1))
                    {
                        personAssignmentInformationList.Add(personAssignment);
                    }
                }

                // Sorted items fill the template's existing row 1 in place. Each further item adds
                // a row with AddRow(true), copying the previous row's formatting, and writes into
                // new paragraphs. With no items, the template row is left untouched.
                int row = 1;

                foreach (var schedule in personAssignmentInformationList.OrderBy(a => a.Date))
                {
                    if (row == 1)
                    {
                        table.Rows[row].Cells[0].Paragraphs[0].Text = schedule.Date.ToString(_watchToWatchtower.Settings.DateFormat);
                        table.Rows[row].Cells[1].Paragraphs[0].Text = schedule.Name;
                        table.Rows[row].Cells[2].Paragraphs[0].Text = schedule.GetNote();
                    }
                    else
                    {
                        table.AddRow(true);
                        table.Rows[row].Cells[0].AddParagraph().Text = schedule.Date.ToString(_watchToWatchtower.Settings.DateFormat);
                        table.Rows[row].Cells[1].AddParagraph().Text = schedule.Name;
                        table.Rows[row].Cells[2].AddParagraph().Text = schedule.GetNote();
                    }

                    row++;
                }

                // Every processed person's ID is added, whether or not any items were written.
                blank_schedules_ID.Add(person.ID);

                if (createSchedules)
                {
                    // Each person gets a separate file named from the attachments folder, person
                    // ID, display name, a localized label and the extension for the chosen format.
                    destinationFolder = ProgramConstants.ATTACHMENTS_FOLDER + person.ID.ToString() + "_" + person.DisplayName + "_" + _watchToWatchtower.CongregationLanguageUI.PublicTalks + HelperMethods.GetAttachmentExtension(exportFormat);

                    if (exportFormat == ExportFormat.Word)
                    {
                        document.SaveToFile(destinationFolder, FileFormat.Docx);
                    }
                    else if (exportFormat == ExportFormat.PDF)
                    {
                        document.SaveToFile(destinationFolder, FileFormat.PDF);
                    }
                    else if (exportFormat == ExportFormat.Html)
                    {
                        document.SaveToFile(destinationFolder, FileFormat.Html);
                    }
                    else if (exportFormat == ExportFormat.Image)
                    {
                        // Only page 0 is rendered, and the image is written in PNG format.
                        System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
                        image.Save(destinationFolder, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    // The per-person document is closed before the loop loads the next one.
                    document.Close();
                }
            }

            // In combined mode the single accumulated document is written once, to
            // destinationFolder, after all people are processed.
            if (!createSchedules)
            {
                if (exportFormat == ExportFormat.Word)
                {
                    document.SaveToFile(destinationFolder, FileFormat.Docx);
                }
                else if (exportFormat == ExportFormat.PDF)
                {
                    document.SaveToFile(destinationFolder, FileFormat.PDF);
                }
                else if (exportFormat == ExportFormat.Html)
                {
                    document.SaveToFile(destinationFolder, FileFormat.Html);
                }
                else if (exportFormat == ExportFormat.Image)
                {
                    System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
                    image.Save(destinationFolder, System.Drawing.Imaging.ImageFormat.Png);
                }

                document.Close();
            }


            return (true, blank_schedules_ID);
        }
        catch (Exception ex)
        {
            // Any failure is reported to the UI and turned into a false result instead of
            // propagating.
            HelperMethods.ReportException(ex, _watchToWatchtower.ProgramUI);
            return (false, blank_schedules_ID);
        }
    }
}
