/*
 * Builds a per-person schedule report from a Word template for a month range. The schedule lists
 * each person's midweek meeting parts, weekend meeting and field service assignments, and duties
 * given to the person or their field service group. For each person, the template is either loaded
 * fresh (the first person, or every person when sending individually) or appended to the shared
 * document as a new section. Its placeholders are then replaced and its second table is filled
 * with that person's entries sorted by date. Individual mode writes one file per person into the
 * attachments folder; otherwise a single combined file is written after the loop. The caller gets
 * a success flag plus congregation-person keys of the persons processed.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Reporting;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    internal class AllAssignmentsAndDutiesByPersonPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Holds keys made of the congregation ID, a dash and the person ID, one per person the
        /// loop reaches. It is reset at each SaveSchedule call and returned even on failure, when
        /// it holds only the persons finished before the exception.
        /// </summary>
        private List<string> personsWithPart;

        public AllAssignmentsAndDutiesByPersonPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public (bool IsSuccessful, List<string> PersonsList) SaveSchedule(List<Person> persons, Month startMonth, Month endMonth, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                personsWithPart = new List<string>();

                var monthRangeString = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                var document = new Document();
                Table table;
                // Section index of the current person's copy of the template in the combined
                // document. It stays 0 in individual mode, because each person gets a new Document
                // there.
                var currentSchduleIndex = 0;

                _nwsDataObject.WaitingProgressPercent = 0;
                // Progress is spread evenly: 4 persons give 25 each, added before that person's
                // work starts.
                var waitingProgressStep = 100.00 / persons.Count();
                foreach (var person in persons)
                {
                    _nwsDataObject.WaitingProgressPercent += waitingProgressStep;

                    // The first person always starts a fresh document from the template. Later
                    // persons in combined mode get the template appended, and the section index
                    // only tracks the person if the template adds exactly one section.
                    if (person == persons.First() || sendIndividually)
                    {
                        document = new Document();
                        document.LoadFromFile(templateFilePath);
                    }
                    else
                    {
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                        currentSchduleIndex += 1;
                    }

                    // Replacements run over the whole document, but earlier sections already had
                    // their placeholders replaced, so only the newest template copy is changed.
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.AllAssignmentsAndDutiesByPerson);
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    document.Replace("<PERSON_NAME>", _nwsDataObject.GetPersonName(person.ID, nameFormat), true, true);
                    HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", monthRangeString);

                    HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                    HelperMethods.ReplaceDocumentText(document, "<TYPE>", _nwsDataObject.CongregationLanguageUI.Type);
                    HelperMethods.ReplaceDocumentText(document, "<DESCRIPTION>", _nwsDataObject.CongregationLanguageUI.Description);
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // Tables[1] is the template's second table. Its row 0 is left untouched and
                    // entries start at row 1.
                    table = document.Sections[currentSchduleIndex].Tables[1] as Table;

                    List<DataDisplay> assignments = new();

                    // Midweek parts are stored under a Monday date and converted to the meeting
                    // day and time, using the language group's settings when the part belongs to
                    // another group.
                    foreach (var cLMAssignment in _nwsDataObject.CLMAssignmentsList.Where(x => x.PersonID == person.ID))
                    {
                        DataDisplay assignment = new DataDisplay();

                        var otherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == cLMAssignment.LanguageGroupID);

                        assignment.Date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(cLMAssignment.Date, _nwsDataObject, otherGroup);
                        assignment.Name = _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeeting;
                        assignment.Description = _nwsDataObject.GetCLMPartTitle(cLMAssignment.Date, cLMAssignment.PartType, cLMAssignment.LanguageGroupID);

                        // The range includes the start and excludes the month after endMonth: if
                        // endMonth.Date is 1 March, anything before 1 April is kept. Filtering
                        // happens after conversion, so the meeting day, not the stored Monday,
                        // decides.
                        if (assignment.Date.Date >= startMonth.Date && assignment.Date.Date < (endMonth.Date.AddMonths(1)))
                        {
                            assignments.Add(assignment);
                        }
                    }


                    // Weekend and public talk assignments are stored under a Saturday date and
                    // converted the same way as midweek parts.
                    foreach (var weekendAssignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == person.ID && HelperMethods.IsAssignmentPublicTalkOrWeekend(x.Type)))
                    {
                        DataDisplay assignment = new DataDisplay();

                        var otherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == weekendAssignment.LanguageGroupID);

                        assignment.Date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekendAssignment.Date, _nwsDataObject, otherGroup);
                        assignment.Name = _nwsDataObject.CongregationLanguageUI.WeekendMeeting;
                        assignment.Description = _nwsDataObject.GetAssignmentName(weekendAssignment.Type);

                        if (assignment.Date.Date >= startMonth.Date && assignment.Date.Date < (endMonth.Date.AddMonths(1)))
                        {
                            assignments.Add(assignment);
                        }
                    }

                    foreach (var fieldMinistryAssignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == person.ID && HelperMethods.IsAssignmentFieldService(x.Type)))
                    {
                        DataDisplay assignment = new DataDisplay();

                        // Field service assignments keep their stored date unchanged.
                        assignment.Date = fieldMinistryAssignment.Date;
                        assignment.Name = _nwsDataObject.CongregationLanguageUI.FieldService;
                        assignment.Description = _nwsDataObject.GetAssignmentName(fieldMinistryAssignment.Type);

                        if (assignment.Date.Date >= startMonth.Date && assignment.Date.Date < (endMonth.Date.AddMonths(1)))
                        {
                            assignments.Add(assignment);
                        }
                    }

                    // A duty matches when it is assigned to this person directly or to the field
                    // service group the person belongs to; both cases compare against UserID.
                    foreach (var duty in _nwsDataObject.DutiesList.Where(x => (x.AssignTo == AssignToTypes.Person && x.UserID == person.ID) || (x.AssignTo == AssignToTypes.FieldServiceGroup && x.UserID == person.FieldServiceGroupID)))
                    {
                        DataDisplay assignment = new DataDisplay();

                        // Duties dated on a Monday go to the midweek meeting; any other day is
                        // treated as a weekend date, with no language group.
                        if (duty.Date.DayOfWeek == DayOfWeek.Monday)
                        {
                            assignment.Date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _nwsDataObject, null);
                        }
                        else
                        {
                            assignment.Date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _nwsDataObject, null, null);
                        }

                        // Labels are tested in this order, and a type matching none of the three
                        // falls back to the generic duty label.
                        if (HelperMethods.IsCleaningDuty(duty.Type))
                        {
                            assignment.Name = _nwsDataObject.CongregationLanguageUI.Cleaning;
                        }
                        else if (HelperMethods.IsGardenCareDuty(duty.Type))
                        {
                            assignment.Name = _nwsDataObject.CongregationLanguageUI.GardenCare;
                        }
                        else if (HelperMethods.IsMaintenanceDuty(duty.Type))
                        {
                            assignment.Name = _nwsDataObject.CongregationLanguageUI.Maintenance;
                        }
                        else
                        {
                            assignment.Name = _nwsDataObject.CongregationLanguageUI.Duty;
                        }

                        assignment.Description = _nwsDataObject.GetDutyName(duty.Type);

                        if (assignment.Date.Date >= startMonth.Date && assignment.Date.Date < (endMonth.Date.AddMonths(1)))
                        {
                            assignments.Add(assignment);
                        }
                    }

                    var count = 1;
                    // Entries from all four sources are merged by date. The first fills the
                    // template's existing row 1 in place; each further entry adds a row copying
                    // the format and writes into new paragraphs. With no entries, row 1 keeps its
                    // template content.
                    foreach (var assignment in assignments.OrderBy(x => x.Date))
                    {
                        if (count == 1)
                        {
                            table.Rows[count].Cells[0].Paragraphs[0].Text = assignment.Date.ToString(_nwsDataObject.Settings.DateFormat);
                            table.Rows[count].Cells[1].Paragraphs[0].Text = assignment.Name;
                            table.Rows[count].Cells[2].Paragraphs[0].Text = assignment.Description;
                        }
                        else
                        {
                            table.AddRow(true);

                            table.Rows[count].Cells[0].AddParagraph().Text = assignment.Date.ToString(_nwsDataObject.Settings.DateFormat);
                            table.Rows[count].Cells[1].AddParagraph().Text = assignment.Name;
                            table.Rows[count].Cells[2].AddParagraph().Text = assignment.Description;
                        }
                        count++;
                    }

                    // The person is recorded whether or not any entry was found.
                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + person.ID);

                    if (sendIndividually)
                    {
                        // Individual file path is the attachments folder, person ID, an
                        // underscore, display name, a space, a localized label and the extension
                        // for the chosen format.
                        outputFile = ProgramConstants.ATTACHMENTS_FOLDER + person.ID + "_" + person.DisplayName + " " + _nwsDataObject.CongregationLanguageUI.PublicTalks + HelperMethods.GetAttachmentExtension(fileFormat);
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
                            // Image output renders only page 0 as a bitmap and stores it as PNG; a
                            // format value not listed writes no file.
                            var images = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                            images.Save(outputFile, ImageFormat.Png);
                        }

                        // Closed here because the next person's iteration replaces the document
                        // variable.
                        document.Close();
                    }
                }

                // Combined mode saves once, after every person has been appended.
                if (!sendIndividually)
                {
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
                        var images = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                        images.Save(outputFile, ImageFormat.Png);
                    }

                    document.Close();
                }

                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // Errors are reported to the program UI instead of thrown, and the caller receives
                // false together with the partial list.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
    }

    /// <summary>
    /// Row shape shared by all four assignment sources, so they can be merged and sorted together.
    /// </summary>
    class DataDisplay
    {
        /// <summary>
        /// Full date and time: the range check uses only its date part, while sorting uses the
        /// whole value.
        /// </summary>
        public DateTime Date { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
