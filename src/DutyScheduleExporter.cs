/*
 * Builds a duty schedule from a Word template with Spire.Doc and saves it as Word, PDF, XPS or a
 * PNG image. GenerateSchedule loads the template and fills the header placeholders. It then builds
 * a list of date keys, one per meeting or one per week, and for each key looks up up to twenty
 * duty assignments in the view model and turns them into name text. That text goes into the week
 * table in one of four layouts, chosen by a substring of the template path. Afterwards it drops
 * the unfilled template table or blank duty columns, strips leftover %...% tokens and saves,
 * returning a success flag with the user ids it collected.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using static NWS_Desktop.Helpers.HelperMethods;


/// <summary>
/// Holds only the view model it reads from and the user ids collected during the latest
/// GenerateSchedule call; an instance can be reused because that list is replaced at the start of
/// each call.
/// </summary>
internal sealed class DutyScheduleExporter
{
    /// <summary>
    /// Source of every input besides the method arguments: congregation details, language texts,
    /// culture, settings, the duty list and name formatting, plus the progress value this exporter
    /// updates.
    /// </summary>
    private readonly CongregationDataViewModel MainWindow;

    /// <summary>
    /// User ids of every assignment found for the exported weeks, in week order and with repeats
    /// kept when one person holds several duties; returned to the caller on success and on failure.
    /// </summary>
    private List<int> listUsersId;

    /// <summary>
    /// Stores the view model reference only; nothing is read from it until GenerateSchedule runs.
    /// </summary>
    public DutyScheduleExporter(CongregationDataViewModel mainWindow)
    {
        MainWindow = mainWindow;
    }

    /// <summary>
    /// Returns true with the collected user ids once the output file is written, or false with the
    /// ids gathered before a failure; exceptions are reported here and not rethrown. The date range
    /// runs from startDate's date up to one month after endDate's date, and includeMidweekWeekDate
    /// adds the weekday name under each meeting date.
    /// </summary>
    public (bool result, List<int> usersId) GenerateSchedule(SelectableItem2 startDate, SelectableItem2 endDate, bool includeMidweekWeekDate, NameFormat nameFormat, string templateFilePath, string outputFilePath, ExportFormat outputFileTypes)
    {
        try
        {
            // Reset first so ids from an earlier export never appear in this result, including on
            // the failure path.
            listUsersId = new List<int>();

            // Header text for the whole range, built with the congregation culture and placed into
            // the month header token below.
            string monthRangeString = GetMonthRangeString(startDate, endDate, MainWindow.CongregationLanguageCultureInfo);

            //Template document
            var weekTemplateDocument = new Spire.Doc.Document();

            // Everything that follows edits this in-memory document; the template file itself is
            // only read.
            weekTemplateDocument.LoadFromFile(templateFilePath);


            // Header tokens are replaced in the whole document before any table is cloned, so any
            // of these tokens inside the week table are already replaced in every clone made
            // later.
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%MeetingSchedule_Title%", MainWindow.Congregation.Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%DutiesSchedule%", MainWindow.CongregationLanguageUI.DutiesSchedule);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%DutiesSchedule_MonthHeader%", monthRangeString);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%DutiesSchedule_TableDutyIDescription%", MainWindow.CongregationLanguageUI.Date); //Date
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty1Name%", MainWindow.CongregationSchedule.Duty1Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty2Name%", MainWindow.CongregationSchedule.Duty2Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty3Name%", MainWindow.CongregationSchedule.Duty3Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty4Name%", MainWindow.CongregationSchedule.Duty4Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty5Name%", MainWindow.CongregationSchedule.Duty5Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty6Name%", MainWindow.CongregationSchedule.Duty6Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty7Name%", MainWindow.CongregationSchedule.Duty7Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty8Name%", MainWindow.CongregationSchedule.Duty8Name);
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%Schedule_Duty9Name%", MainWindow.CongregationSchedule.Duty9Name);

            // DateTime.Now is formatted with Settings.DateFormat but without a culture argument,
            // so any month or day names here follow the current thread culture rather than the
            // congregation culture used elsewhere.
            HelperMethods.ReplaceDocumentText(weekTemplateDocument, "%DutiesSchedule_PrintedDescription%", MainWindow.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(MainWindow.Settings.DateFormat));

            // True until the first week of the default layout has been written into the existing
            // row 1; every later week then gets an appended row.
            bool readyToConvert = true;

            // Index of the next appended row in the default layout; starting at 2 assumes the
            // template table holds exactly two rows (indexes 0 and 1), so the first AddRow lands
            // at index 2.
            int dutiesTableWeekRowPosition = 2;

            string weekString = string.Empty;
            // The first table of the first section is the week block every layout works on; if it
            // is not a Table the cast yields null and its first use throws into the catch below.
            Table dutiesTableWeek = weekTemplateDocument.Sections[0].Tables[0] as Table;
            // Second reference to the same object. dutiesTableWeek is later pointed at clones,
            // while this one keeps the original, so each clone is copied from an unfilled block
            // and the original can be removed or trimmed at the end.
            Table dutiesTableWeekTemplate = dutiesTableWeek;

            List<DateTime> weeks = new List<DateTime>();

            // When DutiesAssignByPeriod is 1 there is one entry per meeting, otherwise one per
            // week. In that mode each day on the midweek meeting day adds a key from
            // GetNextWeekday with Monday and each day on the weekend meeting day a key with
            // Saturday, both from the date six days earlier; these keys must equal the dates on
            // the duty records, since lookups compare Date.Date exactly.
            if (MainWindow.CongregationSchedule.DutiesAssignByPeriod == 1) //Get all dates
            {
                //Get weeks
                for (DateTime d = startDate.Date; d < endDate.Date.AddMonths(1); d = d.AddDays(1))
                {
                    // The loop stops before endDate's date plus one month, so an endDate of 1 May
                    // includes days through 31 May. If both meeting days were the same weekday,
                    // only the midweek branch would run.
                    if (d.DayOfWeek == MainWindow.Congregation.MidweekMeetingDay)
                    {
                        weeks.Add(HelperMethods.GetNextWeekday(d.AddDays(-6), DayOfWeek.Monday));
                    }
                    else if (d.DayOfWeek == MainWindow.Congregation.WeekendMeetingDay)
                    {
                        weeks.Add(HelperMethods.GetNextWeekday(d.AddDays(-6), DayOfWeek.Saturday));
                    }
                }
            }
            else
            {
                //Get weeks
                for (DateTime d = HelperMethods.GetNextWeekday(startDate.Date, DayOfWeek.Monday); d < endDate.Date.AddMonths(1); d = d.AddDays(7))
                {
                    // Each entry is seven days after the previous one, starting from
                    // GetNextWeekday(startDate, Monday), with the same exclusive end bound as the
                    // per-meeting loop.
                    weeks.Add(d);
                }
            }


            // Progress is reset here and raised by an equal share per week, so it reaches about
            // 100 after the last week.
            MainWindow.WaitingProgressPercent = 0;

            // With no weeks this is 100 divided by 0, which for a double gives infinity rather
            // than an exception; the loop then does not run and progress is never raised.
            double progressStep = 100d / weeks.Count();

            // Slot counter for the multi-week layouts: Horizontal counts 1, 2, 3, 4… and uses its
            // parity, while OnePageVertical cycles 1, 2, 3 and back to 1. The vertical and default
            // layouts ignore it.
            int pdfTableColumnNumber = 1;

            //Iterate through the sorted weeks
            foreach (DateTime week in weeks.OrderBy(w => w.Date))
            {
                // Sorting by date keeps rows and clones in chronological order whatever order the
                // keys were added in, since every layout writes in the order visited.
                MainWindow.WaitingProgressPercent += progressStep;
                 
                // Weekly mode labels the block with the month name of the week start and either
                // the day number six days later or, when the week crosses into another month, that
                // later month's name. Example: Monday 2 March gives "March 8"; Monday 30 March
                // gives "March April", in the congregation culture.
                if (MainWindow.CongregationSchedule.DutiesAssignByPeriod == 0)
                {
                    if (week.Month == week.AddDays(6).Month)
                    {
                        // "%d" carries the percent sign so .NET reads the single d as the custom
                        // day-of-month specifier rather than the standard short-date pattern.
                        weekString = week.ToString("MMMM", MainWindow.CongregationLanguageCultureInfo) + " " + week.AddDays(6).ToString("%d", MainWindow.CongregationLanguageCultureInfo);
                    }
                    else
                    {
                        weekString = week.ToString("MMMM", MainWindow.CongregationLanguageCultureInfo) + " " + week.AddDays(6).ToString("MMMM", MainWindow.CongregationLanguageCultureInfo);
                    }
                }
                else
                {
                    // Per-meeting keys are told apart only by weekday: a Monday key is treated as
                    // a midweek meeting and any other key as a weekend meeting.
                    if (week.DayOfWeek == DayOfWeek.Monday)
                    {
                        // The label shows the converted meeting date, not the Monday key itself,
                        // formatted with Settings.ShortDateFormat in the congregation culture.
                        var meetingDate = MondayDateToCongregationMidweekMeetingDateTime(week, MainWindow);

                        weekString = meetingDate.ToString(MainWindow.Settings.ShortDateFormat, MainWindow.CongregationLanguageCultureInfo);

                        if (includeMidweekWeekDate)
                        {
                            weekString += Environment.NewLine + meetingDate.ToString("dddd", MainWindow.CongregationLanguageCultureInfo);
                        }
                    }
                    else
                    {
                        var meetingDate = SaturdayDateToCongregationWeekendMeetingDateTime(week, MainWindow);

                        weekString = meetingDate.ToString(MainWindow.Settings.ShortDateFormat, MainWindow.CongregationLanguageCultureInfo);

                        // The same flag also adds the weekday name for weekend meetings.
                        if (includeMidweekWeekDate)
                        {
                            weekString += Environment.NewLine + meetingDate.ToString("dddd", MainWindow.CongregationLanguageCultureInfo);
                        }
                    }
                }

                // Get duty assignments for the current week

                var duty1p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty1P1 && a.Date.Date == week.Date);
                // Each slot takes the first duty record whose type matches and whose date equals
                // the week key; a second record with the same type and date is ignored. Duty 4 has
                // four slots, every other duty has two.
                var duty1p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty1P2 && a.Date.Date == week.Date);

                var duty2p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty2P1 && a.Date.Date == week.Date);
                var duty2p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty2P2 && a.Date.Date == week.Date);

                var duty3p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty3P1 && a.Date.Date == week.Date);
                var duty3p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty3P2 && a.Date.Date == week.Date);

                var duty4p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty4P1 && a.Date.Date == week.Date);
                var duty4p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty4P2 && a.Date.Date == week.Date);
                var duty4p3 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty4P3 && a.Date.Date == week.Date);
                var duty4p4 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty4P4 && a.Date.Date == week.Date);

                var duty5p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty5P1 && a.Date.Date == week.Date);
                var duty5p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty5P2 && a.Date.Date == week.Date);

                var duty6p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty6P1 && a.Date.Date == week.Date);
                var duty6p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty6P2 && a.Date.Date == week.Date);

                var duty7p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty7P1 && a.Date.Date == week.Date);
                var duty7p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty7P2 && a.Date.Date == week.Date);

                var duty8p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty8P1 && a.Date.Date == week.Date);
                var duty8p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty8P2 && a.Date.Date == week.Date);

                var duty9p1 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty9P1 && a.Date.Date == week.Date);
                var duty9p2 = MainWindow.DutiesList.FirstOrDefault(a => a.Type == DutyTypes.Duty9P2 && a.Date.Date == week.Date);

                // Every found assignment adds its UserID, so the returned list has one entry per
                // filled slot across all weeks, repeats included.
                if (duty1p1 != null)
                {
                    listUsersId.Add(duty1p1.UserID);
                }

                if (duty1p2 != null)
                {
                    listUsersId.Add(duty1p2.UserID);
                }

                if (duty2p1 != null)
                {
                    listUsersId.Add(duty2p1.UserID);
                }

                if (duty2p2 != null)
                {
                    listUsersId.Add(duty2p2.UserID);
                }

                if (duty3p1 != null)
                {
                    listUsersId.Add(duty3p1.UserID);
                }

                if (duty3p2 != null)
                {
                    listUsersId.Add(duty3p2.UserID);
                }

                if (duty4p1 != null)
                {
                    listUsersId.Add(duty4p1.UserID);
                }

                if (duty4p2 != null)
                {
                    listUsersId.Add(duty4p2.UserID);
                }

                if (duty4p3 != null)
                {
                    listUsersId.Add(duty4p3.UserID);
                }

                if (duty4p4 != null)
                {
                    listUsersId.Add(duty4p4.UserID);
                }

                if (duty5p1 != null)
                {
                    listUsersId.Add(duty5p1.UserID);
                }

                if (duty5p2 != null)
                {
                    listUsersId.Add(duty5p2.UserID);
                }

                if (duty6p1 != null)
                {
                    listUsersId.Add(duty6p1.UserID);
                }

                if (duty6p2 != null)
                {
                    listUsersId.Add(duty6p2.UserID);
                }

                if (duty7p1 != null)
                {
                    listUsersId.Add(duty7p1.UserID);
                }

                if (duty7p2 != null)
                {
                    listUsersId.Add(duty7p2.UserID);
                }

                if (duty8p1 != null)
                {
                    listUsersId.Add(duty8p1.UserID);
                }

                if (duty8p2 != null)
                {
                    listUsersId.Add(duty8p2.UserID);
                }

                if (duty9p1 != null)
                {
                    listUsersId.Add(duty9p1.UserID);
                }

                if (duty9p2 != null)
                {
                    listUsersId.Add(duty9p2.UserID);
                }


                // A missing record passes user id 0 to GetPersonLabel. The first person's label is
                // used as returned; each later person is appended on a new line only when its
                // label is not blank, so empty later slots add no blank lines.
                var text1 = MainWindow.GetPersonLabel(duty1p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty1p2?.UserID ?? 0, nameFormat, false)))
                {
                    text1 += Environment.NewLine + MainWindow.GetPersonLabel(duty1p2?.UserID ?? 0, nameFormat, false);
                }

                var text2 = MainWindow.GetPersonLabel(duty2p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty2p2?.UserID ?? 0, nameFormat, false)))
                {
                    text2 += Environment.NewLine + MainWindow.GetPersonLabel(duty2p2?.UserID ?? 0, nameFormat, false);
                }

                var text3 = MainWindow.GetPersonLabel(duty3p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty3p2?.UserID ?? 0, nameFormat, false)))
                {
                    text3 += Environment.NewLine + MainWindow.GetPersonLabel(duty3p2?.UserID ?? 0, nameFormat, false);
                }

                // Duty 4 combines up to four people in one cell, each on its own line.
                var text4 = MainWindow.GetPersonLabel(duty4p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty4p2?.UserID ?? 0, nameFormat, false)))
                {
                    text4 += Environment.NewLine + MainWindow.GetPersonLabel(duty4p2?.UserID ?? 0, nameFormat, false);
                }

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty4p3?.UserID ?? 0, nameFormat, false)))
                {
                    text4 += Environment.NewLine + MainWindow.GetPersonLabel(duty4p3?.UserID ?? 0, nameFormat, false);
                }

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty4p4?.UserID ?? 0, nameFormat, false)))
                {
                    text4 += Environment.NewLine + MainWindow.GetPersonLabel(duty4p4?.UserID ?? 0, nameFormat, false);
                }

                var text5 = MainWindow.GetPersonLabel(duty5p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty5p2?.UserID ?? 0, nameFormat, false)))
                {
                    text5 += Environment.NewLine + MainWindow.GetPersonLabel(duty5p2?.UserID ?? 0, nameFormat, false);
                }

                var text6 = MainWindow.GetPersonLabel(duty6p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty6p2?.UserID ?? 0, nameFormat, false)))
                {
                    text6 += Environment.NewLine + MainWindow.GetPersonLabel(duty6p2?.UserID ?? 0, nameFormat, false);
                }

                var text7 = MainWindow.GetPersonLabel(duty7p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty7p2?.UserID ?? 0, nameFormat, false)))
                {
                    text7 += Environment.NewLine + MainWindow.GetPersonLabel(duty7p2?.UserID ?? 0, nameFormat, false);
                }

                var text8 = MainWindow.GetPersonLabel(duty8p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty8p2?.UserID ?? 0, nameFormat, false)))
                {
                    text8 += Environment.NewLine + MainWindow.GetPersonLabel(duty8p2?.UserID ?? 0, nameFormat, false);
                }

                var text9 = MainWindow.GetPersonLabel(duty9p1?.UserID ?? 0, nameFormat, false);

                if (!string.IsNullOrWhiteSpace(MainWindow.GetPersonLabel(duty9p2?.UserID ?? 0, nameFormat, false)))
                {
                    text9 += Environment.NewLine + MainWindow.GetPersonLabel(duty9p2?.UserID ?? 0, nameFormat, false);
                }


                // The layout is chosen by a substring of the template path, checked in this order;
                // "S-140_OnePageVertical" does not contain "S-140_Vertical", so the two vertical
                // checks never overlap. Any other path uses the default row layout.
                if (templateFilePath.Contains("S-140_Vertical")) //Vertical
                {
                    // Vertical: one fresh clone of the unfilled block per week, appended after the
                    // section's existing tables, then its fixed sample texts are replaced with the
                    // week label and each duty's names.
                    dutiesTableWeek = dutiesTableWeekTemplate.Clone();

                    weekTemplateDocument.Sections[0].Tables.Add(dutiesTableWeek);

                    dutiesTableWeek.Replace("01/2020", weekString, true, true);
                    dutiesTableWeek.Replace("Student Assignment", text1, true, true);
                    dutiesTableWeek.Replace("Adam Spencer", text2, true, true);
                    dutiesTableWeek.Replace("TV & Audio", text3, true, true);
                    dutiesTableWeek.Replace("Camera 1", text4, true, true);
                    dutiesTableWeek.Replace("Camera 2", text5, true, true);
                    dutiesTableWeek.Replace("Auditorium", text6, true, true);
                    dutiesTableWeek.Replace("Entrance", text7, true, true);
                    // "Micro Mgmt." is replaced before "Micro"; in the other order the shorter
                    // text would match inside the longer one and leave " Mgmt." behind.
                    dutiesTableWeek.Replace("Micro Mgmt.", text8, true, true);
                    dutiesTableWeek.Replace("Micro", text9, true, true);
                }
                else if (templateFilePath.Contains("S-140_Horizontal")) //Horizontal
                {
                    // Horizontal puts two weeks in each clone. Odd counts create and append a new
                    // clone and fill its _12 tokens; the following even count fills the _11 tokens
                    // of that same clone. Example: weeks 1 and 2 share clone A, week 3 starts
                    // clone B. Because the count starts at 1, a clone always exists before the
                    // even branch runs.
                    if (pdfTableColumnNumber % 2 == 0)
                    {
                        dutiesTableWeek.Replace("%WeekDate_11%", weekString, true, true);
                        dutiesTableWeek.Replace("%Assignment1_11%", text1, true, true);
                        dutiesTableWeek.Replace("%Assignment2_11%", text2, true, true);
                        dutiesTableWeek.Replace("%Assignment3_11%", text3, true, true);
                        dutiesTableWeek.Replace("%Assignment4_11%", text4, true, true);
                        dutiesTableWeek.Replace("%Assignment5_11%", text5, true, true);
                        dutiesTableWeek.Replace("%Assignment6_11%", text6, true, true);
                        dutiesTableWeek.Replace("%Assignment7_11%", text7, true, true);
                        dutiesTableWeek.Replace("%Assignment8_11%", text8, true, true);
                        dutiesTableWeek.Replace("%Assignment9_11%", text9, true, true);
                    }
                    else
                    {
                        dutiesTableWeek = dutiesTableWeekTemplate.Clone();

                        weekTemplateDocument.Sections[0].Tables.Add(dutiesTableWeek);

                        dutiesTableWeek.Replace("%WeekDate_12%", weekString, true, true);
                        dutiesTableWeek.Replace("%Assignment1_12%", text1, true, true);
                        dutiesTableWeek.Replace("%Assignment2_12%", text2, true, true);
                        dutiesTableWeek.Replace("%Assignment3_12%", text3, true, true);
                        dutiesTableWeek.Replace("%Assignment4_12%", text4, true, true);
                        dutiesTableWeek.Replace("%Assignment5_12%", text5, true, true);
                        dutiesTableWeek.Replace("%Assignment6_12%", text6, true, true);
                        dutiesTableWeek.Replace("%Assignment7_12%", text7, true, true);
                        dutiesTableWeek.Replace("%Assignment8_12%", text8, true, true);
                        dutiesTableWeek.Replace("%Assignment9_12%", text9, true, true);
                    }

                    pdfTableColumnNumber++;
                }
                else if (templateFilePath.Contains("S-140_OnePageVertical")) //One Page Vertical
                {
                    // OnePageVertical puts three weeks in each clone: count 1 creates and appends
                    // a clone, and counts 1 to 3 fill that clone's _1, _2 and _3 tokens.
                    if (pdfTableColumnNumber == 1)
                    {
                        dutiesTableWeek = dutiesTableWeekTemplate.Clone();

                        weekTemplateDocument.Sections[0].Tables.Add(dutiesTableWeek);
                    }

                    dutiesTableWeek.Replace("%WeekDate_" + pdfTableColumnNumber + "%", weekString, true, true);
                    dutiesTableWeek.Replace("%Assignment1_" + pdfTableColumnNumber + "%", text1, true, true);
                    dutiesTableWeek.Replace("%Assignment2_" + pdfTableColumnNumber + "%", text2, true, true);
                    dutiesTableWeek.Replace("%Assignment3_" + pdfTableColumnNumber + "%", text3, true, true);
                    dutiesTableWeek.Replace("%Assignment4_" + pdfTableColumnNumber + "%", text4, true, true);
                    dutiesTableWeek.Replace("%Assignment5_" + pdfTableColumnNumber + "%", text5, true, true);
                    dutiesTableWeek.Replace("%Assignment6_" + pdfTableColumnNumber + "%", text6, true, true);
                    dutiesTableWeek.Replace("%Assignment7_" + pdfTableColumnNumber + "%", text7, true, true);
                    dutiesTableWeek.Replace("%Assignment8_" + pdfTableColumnNumber + "%", text8, true, true);
                    dutiesTableWeek.Replace("%Assignment9_" + pdfTableColumnNumber + "%", text9, true, true);

                    pdfTableColumnNumber++;

                    // After the third week the count returns to 1 so the next week starts a new
                    // clone. Example: five weeks give one clone for weeks 1 to 3 and one for weeks
                    // 4 and 5; the second clone's _3 tokens are left for the regex below to clear.
                    if (pdfTableColumnNumber > 3)
                    {
                        pdfTableColumnNumber = 1;
                    }
                }
                else
                {
                    // The default layout writes straight into the original table: the first week
                    // overwrites the first paragraph of each cell in row 1, columns 0 to 9, so the
                    // template needs ten columns with a paragraph in each of those cells.
                    if (readyToConvert)
                    {
                        dutiesTableWeek.Rows[1].Cells[0].Paragraphs[0].Text = weekString;
                        dutiesTableWeek.Rows[1].Cells[1].Paragraphs[0].Text = text1;
                        dutiesTableWeek.Rows[1].Cells[2].Paragraphs[0].Text = text2;
                        dutiesTableWeek.Rows[1].Cells[3].Paragraphs[0].Text = text3;
                        dutiesTableWeek.Rows[1].Cells[4].Paragraphs[0].Text = text4;
                        dutiesTableWeek.Rows[1].Cells[5].Paragraphs[0].Text = text5;
                        dutiesTableWeek.Rows[1].Cells[6].Paragraphs[0].Text = text6;
                        dutiesTableWeek.Rows[1].Cells[7].Paragraphs[0].Text = text7;
                        dutiesTableWeek.Rows[1].Cells[8].Paragraphs[0].Text = text8;
                        dutiesTableWeek.Rows[1].Cells[9].Paragraphs[0].Text = text9;

                        readyToConvert = false;
                    }
                    else
                    {
                        // Later weeks append a row with AddRow(true) and add a new paragraph to
                        // each of its cells, the date right-aligned and the names left-aligned;
                        // the row index runs 2, 3, 4… in step with the appends.
                        dutiesTableWeek.AddRow(true); //Add table row
                        var cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[0].AddParagraph(); //First table column (Cell) - Date
                        cellParagraph.Text = weekString;
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Right;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[1].AddParagraph(); //Second table column (Cell)
                        cellParagraph.Text = text1;
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[2].AddParagraph(); //Third table column (Cell)
                        cellParagraph.Text = text2;
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[3].AddParagraph(); //Fourth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text3;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[4].AddParagraph(); //Fifth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text4;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[5].AddParagraph(); //Sixth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text5;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[6].AddParagraph(); //Seventh table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text6;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[7].AddParagraph(); //Eighth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text7;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[8].AddParagraph(); //Ninth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text8;

                        cellParagraph = dutiesTableWeek.Rows[dutiesTableWeekRowPosition].Cells[9].AddParagraph(); //Tenth table column (Cell)
                        cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        cellParagraph.Text = text9;

                        // Advanced only for appended rows; the first week used row 1 without
                        // moving this index.
                        dutiesTableWeekRowPosition++;
                    }
                }
            }


            //Remove Template DutiesTableWeek if it's using Template file
            if (templateFilePath.Contains("S-140_Vertical") || templateFilePath.Contains("S-140_OnePageVertical") || templateFilePath.Contains("S-140_Horizontal"))
            {
                // The vertical and horizontal layouts built clones for the weeks, so the unfilled
                // original block is dropped.
                weekTemplateDocument.Sections[0].Tables.Remove(dutiesTableWeekTemplate);
            }
            else
            {
                // Default layout only: the filled table itself loses the column of each duty whose
                // name is blank, in every row. Columns go from index 9 down to 1 so each removal
                // leaves the lower indexes still to be checked in place. Example: with Duty9Name
                // and Duty3Name blank, index 9 goes first, then 3; removing 3 first would have
                // moved duty 9's column to index 8.
                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty9Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(9);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty8Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(8);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty7Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(7);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty6Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(6);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty5Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(5);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty4Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(4);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty3Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(3);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty2Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(2);
                    }
                }

                if (string.IsNullOrWhiteSpace(MainWindow.CongregationSchedule.Duty1Name))
                {
                    for (int i = 0; i < dutiesTableWeekTemplate.Rows.Count; i++)
                    {
                        dutiesTableWeekTemplate.Rows[i].Cells.RemoveAt(1);
                    }
                }
            }


            // The lazy match takes the shortest text from one % to the next, so "%A% x %B%" loses
            // both tokens and keeps " x ". It runs over the whole document after all filling, so
            // unused slot tokens disappear, and so does any inserted text that happens to sit
            // between two % signs.
            var regex = new System.Text.RegularExpressions.Regex("\\%.*?\\%"); //Remove strings within % symbols (Such as %TalkTime%)

            weekTemplateDocument.Replace(regex, string.Empty);

            // Only these four formats write a file; any other ExportFormat value skips saving and
            // the method still returns true.
            if (outputFileTypes == ExportFormat.Word)
            {
                weekTemplateDocument.SaveToFile(outputFilePath, FileFormat.Docx); //Save to Word
            }
            else if (outputFileTypes == ExportFormat.PDF)
            {
                weekTemplateDocument.SaveToFile(outputFilePath, FileFormat.PDF);
            }
            else if (outputFileTypes == ExportFormat.XPS)
            {
                weekTemplateDocument.SaveToFile(outputFilePath, FileFormat.XPS);
            }
            else if (outputFileTypes == ExportFormat.Image)
            {
                // Only page index 0 is rendered, as a metafile, and then written as PNG, so later
                // pages of a long schedule are not in the image.
                var bmp = weekTemplateDocument.SaveToImages(0, ImageType.Metafile);
                bmp.Save(outputFilePath, ImageFormat.Png);
            }

            weekTemplateDocument.Close();

            // The returned list is the object the field holds now; a later call assigns a new list
            // to the field, so a list already returned is not changed by it.
            return (result: true, listUsersId);
        }
        catch (Exception ex)
        {
            // Any failure, from loading the template to saving, is handed to ReportException with
            // the program UI and turned into a false result; the ids collected so far are still
            // returned.
            ReportException(ex, MainWindow.ProgramUI);

            return (result: false, listUsersId);
        }
    }
}
