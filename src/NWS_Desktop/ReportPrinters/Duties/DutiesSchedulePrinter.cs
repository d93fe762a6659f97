/*
 * Fills a Word template with a congregation's duty assignments, saves it as a Word, PDF, XPS or
 * image file, and returns whether it worked along with a list of the people assigned. SaveSchedule
 * first replaces the header placeholders. It then builds a sorted list of key dates, one per week
 * or one per meeting, and looks up the duties stored under each key in the shared NWSDataObject.
 * Each date's names are written into the template in a layout chosen from the template's file
 * path: a table copy per date, two or three dates per table copy, or one row per date in the first
 * table. Leftover angle-bracket placeholders are removed before saving, and progress is published
 * through the data object's WaitingProgressPercent as each date is processed.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Duties
{
    /// <summary>
    /// Holds only the data object and the list of assigned people, which each SaveSchedule call
    /// starts afresh, so a returned list reflects only the call that returned it.
    /// </summary>
    class DutiesSchedulePrinter
    {
        /// <summary>
        /// Source of congregation details, schedule settings, duty assignments, name lookup and
        /// language strings; it is read fresh on every SaveSchedule call, so changes made between
        /// calls show up in the next report.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Entries are "congregationID-userID" strings, one per assignment found, so a person who
        /// serves several duties or several dates appears several times; no duplicates are removed
        /// here.
        /// </summary>
        private List<string> personsWithPart;

        public DutiesSchedulePrinter(NWSDataObject nwsDataObject)
        {
            this._nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns (true, list) after the file is written, or (false, the list built so far) if any
        /// step throws; the exception goes to HelperMethods.ReportException and is not rethrown.
        /// templateFilePath both supplies the template and selects the layout by substring, and
        /// nameFormat is passed unchanged to GetPersonName for every name printed.
        /// </summary>
        public (bool, List<string>) SaveSchedule(Month startMonth, Month endMonth, bool showDayNames, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Reset at the start so assignments gathered by an earlier call are not returned
                // again.
                personsWithPart = new List<string>();
                // Report period text built from the two months in the congregation's culture.
                string dateRangeString = HelperMethods.GetMonthRangeString(startMonth, endMonth, this._nwsDataObject.CongregationLanguageCultureInfo);

                Document document = new Document();
                document.LoadFromFile(templateFilePath);
                // Header placeholders are filled once for the whole document before any table is
                // copied, so any of these tags inside the template table are already replaced in
                // every later copy.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.DutiesSchedule);
                HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", dateRangeString);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                // Duty names fill the column headings; in the single-table layout a blank name
                // here also causes the matching column to be deleted after the rows are filled.
                HelperMethods.ReplaceDocumentText(document, "<DUTY1>", _nwsDataObject.CongregationSchedule.Duty1Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY2>", _nwsDataObject.CongregationSchedule.Duty2Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY3>", _nwsDataObject.CongregationSchedule.Duty3Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY4>", _nwsDataObject.CongregationSchedule.Duty4Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY5>", _nwsDataObject.CongregationSchedule.Duty5Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY6>", _nwsDataObject.CongregationSchedule.Duty6Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY7>", _nwsDataObject.CongregationSchedule.Duty7Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY8>", _nwsDataObject.CongregationSchedule.Duty8Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY9>", _nwsDataObject.CongregationSchedule.Duty9Name);
                // The printed timestamp uses the settings' date format with the current culture,
                // unlike the date range above, which uses the congregation's culture.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // first marks that row 1 of the template table is still unfilled; row is the index
                // that the next appended row will have, starting at 2 because rows 0 and 1 already
                // exist in the template.
                bool first = true;
                int row = 2;
                string dateCell = "";
                // Only the first table of the first section serves as the template; its
                // placeholders must survive until every copy is made, so the copy layouts never
                // write into it directly.
                Table templateTable = document.Sections[0].Tables[0] as Table;
                // Starts as the template itself, but every copy layout assigns a fresh clone
                // before writing, because the first date always sees firstTableCount equal to 1.
                Table clonedTable = templateTable;

                // Key dates used to look up duties; DutiesList entries must be stored under these
                // same dates, with the time ignored, to be found.
                List<DateTime> weeksListSorted = new List<DateTime>();

                // Meeting mode produces one key per meeting held in the range; week mode produces
                // one key per week.
                if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Meeting)
                {
                    // Walks every day from startMonth.Date up to, but not including, one month
                    // after endMonth.Date, so the whole end month is covered.
                    for (DateTime beginWeekDate = startMonth.Date; beginWeekDate < endMonth.Date.AddMonths(1); beginWeekDate = beginWeekDate.AddDays(1))
                    {
                        // A midweek meeting day maps to a key that GetNextWeekday computes for
                        // Monday from the date six days earlier. The printing loop below treats
                        // any key falling on a Monday as a midweek meeting, so that split depends
                        // on these helper results.
                        if (beginWeekDate.DayOfWeek == this._nwsDataObject.Congregation.MidweekMeetingDay)
                        {
                            weeksListSorted.Add(HelperMethods.GetNextWeekday(beginWeekDate.AddDays(-6), DayOfWeek.Monday));
                        }
                        else if (beginWeekDate.DayOfWeek == this._nwsDataObject.Congregation.WeekendMeetingDay)
                        {
                            // Weekend meeting days get a key computed for Saturday; because this
                            // is an else-if, a day that matched the midweek day is never also
                            // counted as a weekend meeting.
                            weeksListSorted.Add(HelperMethods.GetNextWeekday(beginWeekDate.AddDays(-6), DayOfWeek.Saturday));
                        }
                    }
                }
                else
                {
                    // Week mode starts from the date GetNextWeekday returns for Monday from the
                    // first month's date and steps seven days at a time. It keeps each week that
                    // starts before the bound, so the last week can run into the following month.
                    for (DateTime beginWeekDate = HelperMethods.GetNextWeekday(startMonth.Date, DayOfWeek.Monday);
                        beginWeekDate < endMonth.Date.AddMonths(1);
                        beginWeekDate = beginWeekDate.AddDays(7))
                    {
                        weeksListSorted.Add(beginWeekDate);
                    }
                }

                //Print the Assignments
                _nwsDataObject.WaitingProgressPercent = 0;
                // Each key date adds an equal share; for example 13 keys add about 7.69 each,
                // reaching 100 after the last. With no keys this double division by zero yields
                // infinity rather than an exception, and the loop below never runs.
                var singlePercent = 100.0 / weeksListSorted.Count();

                // Position counter for the multi-column layouts. In the two-column layout, odd
                // values start a new table copy and even values fill its second slot; in the
                // three-column layout it cycles 1, 2, 3 and selects the W1 to W3 placeholders.
                int firstTableCount = 1;
                // Meeting keys are added in day order but come from different offsets for midweek
                // and weekend meetings. Sorting fixes the printed order and decides which dates
                // share a table copy.
                foreach (DateTime date in weeksListSorted.OrderBy(x => x.Date))
                {
                    _nwsDataObject.WaitingProgressPercent += singlePercent;

                    if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week)
                    {
                        // The week label runs from the key to six days later. If both ends fall in
                        // the same month, only the day is repeated, as in "Mar 03-09". A week
                        // starting on the 29th of a 31-day month ends on the 4th of the next
                        // month, so both month names print, as in "Mar 29-Apr 04".
                        if (date.Month == date.AddDays(6).Month)
                        {
                            dateCell = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" +
                               date.AddDays(6).ToString("dd");
                        }
                        else
                        {
                            dateCell = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" +
                               date.AddDays(6).ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo);
                        }
                    }
                    else
                    {
                        // Monday keys are midweek meetings; any other key is treated as a weekend
                        // meeting and converted with the weekend helper.
                        if (date.DayOfWeek == DayOfWeek.Monday) //Midweek
                        {
                            // Turns the Monday key back into the congregation's actual midweek
                            // meeting date for display; the duty lookup below still uses the key,
                            // not this date.
                            DateTime midweekMeetingDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(date, this._nwsDataObject);

                            // Uses the settings' short date format with the congregation's
                            // culture, so month and day names follow the congregation's language.
                            dateCell = midweekMeetingDate.ToString(this._nwsDataObject.Settings.ShortDateFormat, this._nwsDataObject.CongregationLanguageCultureInfo);
                            // With showDayNames the weekday name goes on a second line of the same
                            // cell.
                            if (showDayNames)
                            {
                                dateCell += Environment.NewLine + midweekMeetingDate.ToString("dddd", this._nwsDataObject.CongregationLanguageCultureInfo);
                            }
                        }
                        else
                        {
                            // Same as the midweek branch, but the displayed date is derived from
                            // the weekend key.
                            DateTime weekendMeetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, this._nwsDataObject);

                            dateCell = weekendMeetingDate.ToString(this._nwsDataObject.Settings.ShortDateFormat, this._nwsDataObject.CongregationLanguageCultureInfo);
                            if (showDayNames)
                            {
                                dateCell += Environment.NewLine + weekendMeetingDate.ToString("dddd", this._nwsDataObject.CongregationLanguageCultureInfo);
                            }
                        }
                    }

                    // Only the first duty of each type on the key date is used; further entries
                    // with the same type and date are ignored. The P2 to P4 types hold extra
                    // people for the same duty, and only duty 4 has four slots.
                    var duty1 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty1P1 && x.Date.Date == date.Date);
                    var duty1Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty1P2 && x.Date.Date == date.Date);
                    var duty2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty2P1 && x.Date.Date == date.Date);
                    var duty2Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty2P2 && x.Date.Date == date.Date);
                    var duty3 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty3P1 && x.Date.Date == date.Date);
                    var duty3Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty3P2 && x.Date.Date == date.Date);
                    var duty4 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P1 && x.Date.Date == date.Date);
                    var duty4Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P2 && x.Date.Date == date.Date);
                    var duty4Person3 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P3 && x.Date.Date == date.Date);
                    var duty4Person4 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P4 && x.Date.Date == date.Date);
                    var duty5 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty5P1 && x.Date.Date == date.Date);
                    var duty5Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty5P2 && x.Date.Date == date.Date);
                    var duty6 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty6P1 && x.Date.Date == date.Date);
                    var duty6Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty6P2 && x.Date.Date == date.Date);
                    var duty7 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty7P1 && x.Date.Date == date.Date);
                    var duty7Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty7P2 && x.Date.Date == date.Date);
                    var duty8 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty8P1 && x.Date.Date == date.Date);
                    var duty8Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty8P2 && x.Date.Date == date.Date);
                    var duty9 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty9P1 && x.Date.Date == date.Date);
                    var duty9Person2 = this._nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty9P2 && x.Date.Date == date.Date);

                    //Add user to personsWithPart list
                    if (duty1 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty1.UserID);
                    // A missing duty adds nothing, so the list ends up with one entry per
                    // assignment found across all dates.
                    if (duty1Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty1Person2.UserID);
                    if (duty2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty2.UserID);
                    if (duty2Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty2Person2.UserID);
                    if (duty3 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty3.UserID);
                    if (duty3Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty3Person2.UserID);
                    if (duty4 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty4.UserID);
                    if (duty4Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty4Person2.UserID);
                    if (duty4Person3 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty4Person3.UserID);
                    if (duty4Person4 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty4Person4.UserID);
                    if (duty5 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty5.UserID);
                    if (duty5Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty5Person2.UserID);
                    if (duty6 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty6.UserID);
                    if (duty6Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty6Person2.UserID);
                    if (duty7 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty7.UserID);
                    if (duty7Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty7Person2.UserID);
                    if (duty8 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty8.UserID);
                    if (duty8Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty8Person2.UserID);
                    if (duty9 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty9.UserID);
                    if (duty9Person2 != null)
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + duty9Person2.UserID);

                    // A missing duty passes user ID 0 to GetPersonName. The first person's name is
                    // used exactly as returned, while each extra person is appended on a new line
                    // only when their name is not blank, so unfilled extra slots add no trailing
                    // empty lines.
                    string assignmentPerson1List = this._nwsDataObject.GetPersonName(duty1?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty1Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson1List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty1Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson2List = this._nwsDataObject.GetPersonName(duty2?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty2Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson2List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty2Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson3List = this._nwsDataObject.GetPersonName(duty3?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty3Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson3List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty3Person2?.UserID ?? 0, nameFormat);

                    // Each of duty 4's extra slots is checked on its own, so a blank second slot
                    // does not stop a filled third or fourth slot from printing.
                    string assignmentPerson4List = this._nwsDataObject.GetPersonName(duty4?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty4Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson4List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty4Person2?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty4Person3?.UserID ?? 0, nameFormat)))
                        assignmentPerson4List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty4Person3?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty4Person4?.UserID ?? 0, nameFormat)))
                        assignmentPerson4List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty4Person4?.UserID ?? 0, nameFormat);

                    string assignmentPerson5List = this._nwsDataObject.GetPersonName(duty5?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty5Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson5List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty5Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson6List = this._nwsDataObject.GetPersonName(duty6?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty6Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson6List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty6Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson7List = this._nwsDataObject.GetPersonName(duty7?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty7Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson7List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty7Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson8List = this._nwsDataObject.GetPersonName(duty8?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty8Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson8List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty8Person2?.UserID ?? 0, nameFormat);

                    string assignmentPerson9List = this._nwsDataObject.GetPersonName(duty9?.UserID ?? 0, nameFormat);
                    if (!string.IsNullOrWhiteSpace(this._nwsDataObject.GetPersonName(duty9Person2?.UserID ?? 0, nameFormat)))
                        assignmentPerson9List += Environment.NewLine + this._nwsDataObject.GetPersonName(duty9Person2?.UserID ?? 0, nameFormat);

                    // The layout is picked by substring of the template path, tested in this
                    // order. A path containing "Alternate" therefore uses the per-date layout
                    // whatever else it contains, and paths matching none of the three fill the
                    // template table row by row.
                    if (templateFilePath.Contains("Alternate"))
                    {
                        // Each date gets its own copy of the template appended to the first
                        // section; the template keeps its placeholders so the next copy can be
                        // filled as well.
                        clonedTable = templateTable.Clone() as Table;
                        document.Sections[0].Tables.Add(clonedTable);

                        // Replace works only inside this copy; the two true flags ask Spire.Doc
                        // for case-sensitive, whole-word matching.
                        clonedTable.Replace("<DATE_VALUE>", dateCell, true, true);
                        clonedTable.Replace("<DUTY1_PERSONS>", assignmentPerson1List, true, true);
                        clonedTable.Replace("<DUTY2_PERSONS>", assignmentPerson2List, true, true);
                        clonedTable.Replace("<DUTY3_PERSONS>", assignmentPerson3List, true, true);
                        clonedTable.Replace("<DUTY4_PERSONS>", assignmentPerson4List, true, true);
                        clonedTable.Replace("<DUTY5_PERSONS>", assignmentPerson5List, true, true);
                        clonedTable.Replace("<DUTY6_PERSONS>", assignmentPerson6List, true, true);
                        clonedTable.Replace("<DUTY7_PERSONS>", assignmentPerson7List, true, true);
                        clonedTable.Replace("<DUTY8_PERSONS>", assignmentPerson8List, true, true);
                        clonedTable.Replace("<DUTY9_PERSONS>", assignmentPerson9List, true, true);
                    }
                    else if (templateFilePath.Contains("2-Columns"))
                    {
                        // Even counts fill the second slot of the copy made for the previous date,
                        // because clonedTable still refers to it. With five dates, dates 1 and 2
                        // share copy A, 3 and 4 share copy B, and 5 starts copy C, whose W2 tags
                        // are later erased by the placeholder regex.
                        if (firstTableCount % 2 == 0)
                        {
                            clonedTable.Replace("<DATE_VALUE_W2>", dateCell, true, true);
                            clonedTable.Replace("<DUTY1_PERSONS_W2>", assignmentPerson1List, true, true);
                            clonedTable.Replace("<DUTY2_PERSONS_W2>", assignmentPerson2List, true, true);
                            clonedTable.Replace("<DUTY3_PERSONS_W2>", assignmentPerson3List, true, true);
                            clonedTable.Replace("<DUTY4_PERSONS_W2>", assignmentPerson4List, true, true);
                            clonedTable.Replace("<DUTY5_PERSONS_W2>", assignmentPerson5List, true, true);
                            clonedTable.Replace("<DUTY6_PERSONS_W2>", assignmentPerson6List, true, true);
                            clonedTable.Replace("<DUTY7_PERSONS_W2>", assignmentPerson7List, true, true);
                            clonedTable.Replace("<DUTY8_PERSONS_W2>", assignmentPerson8List, true, true);
                            clonedTable.Replace("<DUTY9_PERSONS_W2>", assignmentPerson9List, true, true);
                        }
                        else
                        {
                            // Odd counts start a new copy and fill its first slot.
                            clonedTable = templateTable.Clone() as Table;
                            document.Sections[0].Tables.Add(clonedTable);

                            clonedTable.Replace("<DATE_VALUE_W1>", dateCell, true, true);
                            clonedTable.Replace("<DUTY1_PERSONS_W1>", assignmentPerson1List, true, true);
                            clonedTable.Replace("<DUTY2_PERSONS_W1>", assignmentPerson2List, true, true);
                            clonedTable.Replace("<DUTY3_PERSONS_W1>", assignmentPerson3List, true, true);
                            clonedTable.Replace("<DUTY4_PERSONS_W1>", assignmentPerson4List, true, true);
                            clonedTable.Replace("<DUTY5_PERSONS_W1>", assignmentPerson5List, true, true);
                            clonedTable.Replace("<DUTY6_PERSONS_W1>", assignmentPerson6List, true, true);
                            clonedTable.Replace("<DUTY7_PERSONS_W1>", assignmentPerson7List, true, true);
                            clonedTable.Replace("<DUTY8_PERSONS_W1>", assignmentPerson8List, true, true);
                            clonedTable.Replace("<DUTY9_PERSONS_W1>", assignmentPerson9List, true, true);
                        }

                        // The counter grows without wrapping here; only whether it is odd or even
                        // matters.
                        firstTableCount++;
                    }
                    else if (templateFilePath.Contains("3-Columns"))
                    {
                        // A new copy is made only at slot 1, so every three dates share one table;
                        // after the third slot the counter wraps from 4 back to 1.
                        if (firstTableCount == 1)
                        {
                            clonedTable = templateTable.Clone() as Table;
                            document.Sections[0].Tables.Add(clonedTable);
                        }

                        // Placeholder names are built from the counter; for example, a count of 2
                        // fills <DATE_VALUE_W2> and <DUTY1_PERSONS_W2>.
                        clonedTable.Replace("<DATE_VALUE_W" + firstTableCount.ToString() + ">", dateCell, true, true);
                        clonedTable.Replace("<DUTY1_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson1List, true, true);
                        clonedTable.Replace("<DUTY2_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson2List, true, true);
                        clonedTable.Replace("<DUTY3_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson3List, true, true);
                        clonedTable.Replace("<DUTY4_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson4List, true, true);
                        clonedTable.Replace("<DUTY5_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson5List, true, true);
                        clonedTable.Replace("<DUTY6_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson6List, true, true);
                        clonedTable.Replace("<DUTY7_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson7List, true, true);
                        clonedTable.Replace("<DUTY8_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson8List, true, true);
                        clonedTable.Replace("<DUTY9_PERSONS_W" + firstTableCount.ToString() + ">", assignmentPerson9List, true, true);

                        firstTableCount++;
                        if (firstTableCount > 3)
                            firstTableCount = 1;
                    }
                    else if (first)
                    {
                        // The first date goes into the template's existing row 1 by overwriting
                        // the first paragraph of cells 0 to 9, so the template must have at least
                        // two rows, with ten cells in that row.
                        templateTable.Rows[1].Cells[0].Paragraphs[0].Text = dateCell;
                        templateTable.Rows[1].Cells[1].Paragraphs[0].Text = assignmentPerson1List;
                        templateTable.Rows[1].Cells[2].Paragraphs[0].Text = assignmentPerson2List;
                        templateTable.Rows[1].Cells[3].Paragraphs[0].Text = assignmentPerson3List;
                        templateTable.Rows[1].Cells[4].Paragraphs[0].Text = assignmentPerson4List;
                        templateTable.Rows[1].Cells[5].Paragraphs[0].Text = assignmentPerson5List;
                        templateTable.Rows[1].Cells[6].Paragraphs[0].Text = assignmentPerson6List;
                        templateTable.Rows[1].Cells[7].Paragraphs[0].Text = assignmentPerson7List;
                        templateTable.Rows[1].Cells[8].Paragraphs[0].Text = assignmentPerson8List;
                        templateTable.Rows[1].Cells[9].Paragraphs[0].Text = assignmentPerson9List;

                        first = false;
                    }
                    else
                    {
                        // Later dates append a row and write into it at index row, which assumes
                        // the new row lands at the end, directly after the last filled row.
                        templateTable.AddRow(true);

                        // Text goes into a newly added paragraph in each cell; dates are
                        // right-aligned and names left-aligned.
                        var newRowDateParagraph = templateTable.Rows[row].Cells[0].AddParagraph();
                        newRowDateParagraph.Text = dateCell;
                        newRowDateParagraph.Format.HorizontalAlignment = HorizontalAlignment.Right;

                        var newRowDuty1Paragraph = templateTable.Rows[row].Cells[1].AddParagraph();
                        newRowDuty1Paragraph.Text = assignmentPerson1List;
                        newRowDuty1Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        var newRowDuty2Paragraph = templateTable.Rows[row].Cells[2].AddParagraph();
                        newRowDuty2Paragraph.Text = assignmentPerson2List;
                        newRowDuty2Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        var newRowDuty3Paragraph = templateTable.Rows[row].Cells[3].AddParagraph();
                        newRowDuty3Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty3Paragraph.Text = assignmentPerson3List;

                        var newRowDuty4Paragraph = templateTable.Rows[row].Cells[4].AddParagraph();
                        newRowDuty4Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty4Paragraph.Text = assignmentPerson4List;

                        var newRowDuty5Paragraph = templateTable.Rows[row].Cells[5].AddParagraph();
                        newRowDuty5Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty5Paragraph.Text = assignmentPerson5List;

                        var newRowDuty6Paragraph = templateTable.Rows[row].Cells[6].AddParagraph();
                        newRowDuty6Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty6Paragraph.Text = assignmentPerson6List;

                        var newRowDuty7Paragraph = templateTable.Rows[row].Cells[7].AddParagraph();
                        newRowDuty7Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty7Paragraph.Text = assignmentPerson7List;

                        var newRowDuty8Paragraph = templateTable.Rows[row].Cells[8].AddParagraph();
                        newRowDuty8Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty8Paragraph.Text = assignmentPerson8List;

                        var newRowDuty9Paragraph = templateTable.Rows[row].Cells[9].AddParagraph();
                        newRowDuty9Paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        newRowDuty9Paragraph.Text = assignmentPerson9List;

                        // Keeps row equal to the index the next appended row will have.
                        row++;
                    }
                }

                // "Columns" matches both the 2-Columns and 3-Columns paths. In these and the
                // Alternate layout, the unfilled template is dropped, leaving only the filled
                // copies.
                if (templateFilePath.Contains("Alternate") || templateFilePath.Contains("Columns"))
                {
                    document.Sections[0].Tables.Remove(templateTable);
                }
                else
                {
                    // In the single-table layout, a duty with a blank name loses its column in
                    // every row, heading included. Columns are removed from 9 down to 1, so each
                    // removal leaves the lower indices unchanged. For example, with duties 7 and 9
                    // unnamed, cell 9 and then cell 7 are removed, and cells 0 to 6 and 8 keep
                    // their order.
                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty9Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(9);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty8Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(8);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty7Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(7);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty6Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(6);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty5Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(5);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty4Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(4);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty3Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(3);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty2Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(2);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(this._nwsDataObject.CongregationSchedule.Duty1Name))
                    {
                        for (int i = 0; i < templateTable.Rows.Count; i++)
                        {
                            templateTable.Rows[i].Cells.RemoveAt(1);
                        }
                    }

                }

                // The lazy match removes each remaining <...> tag on its own, such as unused W2 or
                // W3 slots, without swallowing the text between two tags; any other text in angle
                // brackets anywhere in the document is removed as well.
                Regex regex = new Regex("<.*?>");
                document.Replace(regex, "");

                // The output format follows fileFormat; Word output is written as .docx.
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
                    // Image output renders only the first page, as a bitmap, and then writes it to
                    // outputFile in PNG format.
                    var image = document.SaveToImages(0, ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                // Returns the same list instance held in the field; the next call replaces the
                // field with a new list rather than clearing this one.
                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // Errors from any step, including loading the template and saving, are reported
                // through the program UI and turned into a false result instead of propagating.
                HelperMethods.ReportException(ex, this._nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
    }
}
