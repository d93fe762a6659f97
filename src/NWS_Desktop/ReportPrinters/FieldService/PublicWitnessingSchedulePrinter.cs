/*
 * Fills Spire.Doc templates with a public witnessing schedule for one or more weeks or a calendar
 * month, then saves the result as Word, PDF, XPS or a PNG image of the first page. Each save
 * method loads the template and replaces tokens such as <REPORT_NAME>, <DATE_RANGE> and the seven
 * day-name tokens with congregation data and names from the congregation's culture. It then builds
 * a PublicWitnessingSchedule from the shared data object and writes location, shift and
 * reservation text into the second table of the document. The per-week layout hands each day to
 * ProcessDay, which splits shifts into a morning row and an afternoon row. The multi-week and
 * month layouts write a single text block per day cell. Leftover angle-bracket tokens are stripped
 * before saving, and failures are shown to the user and returned as a false success flag.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using Table = Spire.Doc.Table;

namespace NWS_Desktop.ReportPrinters.FieldService
{
    /// <summary>
    /// SaveScheduleWeek keeps its growing document in the templateDocument field across loop
    /// iterations, so that field is state shared between calls on the same instance.
    /// </summary>
    internal class PublicWitnessingSchedulePrinter
    {
        /// <summary>
        /// Supplies UI strings, the congregation culture, settings, reservations and person names,
        /// and receives the WaitingProgressPercent updates made while saving.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Used only by SaveScheduleWeek; the other two save methods declare a local of the same
        /// name that hides this field.
        /// </summary>
        private Document templateDocument;
        /// <summary>
        /// Replaced by a new list at the start of each save method and returned alongside the
        /// success flag on every exit path.
        /// </summary>
        private List<string> personsWithPart;
        public PublicWitnessingSchedulePrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Builds one document with one section per week: the first week loads the template, and
        /// each later week appends another copy of the template. Each copy is filled and cleaned
        /// before the next copy is appended.
        /// </summary>
        public (bool success, List<string> personsWithPart) SaveScheduleWeek(List<Week> weeks, bool showReservedShiftsOnly, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            personsWithPart = new List<string>();
            // Progress restarts at zero and each week adds an equal share, so four weeks advance
            // it to 25, 50, 75 and 100.
            _nwsDataObject.WaitingProgressPercent = 0;

            double waitingProgressPercentIncrement = 100d / weeks.Count();

            try
            {
                int sectionCount = 0;

                foreach (var week in weeks)
                {
                    _nwsDataObject.WaitingProgressPercent += waitingProgressPercentIncrement;

                    // The first element of the list starts a fresh document; every other week
                    // appends the template file's text to the existing document instead.
                    if (week == weeks.FirstOrDefault())
                    {
                        templateDocument = new Document();
                        templateDocument.LoadFromFile(templateFilePath);
                    }
                    else
                    {
                        // The appended template becomes a new section, and sectionCount then
                        // points at it, so the table lookup below writes into the newest copy.
                        // This matches only when the template holds a single section.
                        templateDocument.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                        sectionCount++;
                    }

                    // ReplaceDocumentText works on the whole document, but earlier sections had
                    // their tokens removed by the regex at the end of their iteration, so only the
                    // newest copy still has tokens to fill.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicWitnessingSchedule);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                    string dateRange;
                    // The week always spans seven days, so the end is six days after week.Date.
                    DateTime endDate = week.Date.AddDays(6);

                    // If the week starts on day 03 and ends on day 09 of the same month, the
                    // result is "03 - 09" followed by the month and year. If it crosses into
                    // another month of the same year, the start also gets its month name. If it
                    // crosses a year boundary, both ends are written in full.
                    if (week.Date.Month == endDate.Date.Month)
                    {
                        dateRange = week.Date.ToString("dd", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                       endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                    }
                    else if (week.Date.Year == endDate.Date.Year)
                    {
                        dateRange = week.Date.ToString("dd MMMM", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                           endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                    }
                    else
                    {
                        dateRange = week.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                           endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                    }

                    HelperMethods.ReplaceDocumentText(templateDocument, "<DATE_RANGE>", dateRange);

                    // Day names come from the congregation's culture, so the headers follow that
                    // language and not the UI language.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<MONDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Monday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<TUESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<WEDNESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<THURSDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<FRIDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Friday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<SATURDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<SUNDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Sunday));

                    // The print date uses Settings.DateFormat with the thread's current culture,
                    // unlike the date range, which uses the congregation culture.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // Tables[1] is the second table in the current week's section and is the grid
                    // that ProcessDay fills.
                    var table = templateDocument.Sections[sectionCount].Tables[1] as Table;

                    // The schedule is rebuilt for every week from the data object; it supplies the
                    // locations and shifts read by ProcessDay.
                    var publicWitnessingSchedule = new PublicWitnessingSchedule();
                    publicWitnessingSchedule.CreateSchedule(_nwsDataObject, false);

                    //date each day
                    for (int i = 0; i < 7; i++)
                    {
                        // Days are week.Date plus 0 to 6. ProcessDay places each day by its
                        // weekday, so Sunday always lands in column 6 and Monday in column 0.
                        ProcessDay(table, week.Date.AddDays(i), publicWitnessingSchedule, showReservedShiftsOnly, nameFormat);
                    }

                    // The lazy pattern removes every remaining <...> run in the document. This
                    // must run inside the loop so that the next week's replacements only find
                    // tokens in the section appended next.
                    var regex = new Regex("<.*?>");
                    templateDocument.Replace(regex, "");
                }

                // Only the four listed formats write a file; any other value skips saving but
                // still reports success. The Image case renders only page 0 and saves it as PNG.
                if (fileFormat == ExportFormat.Word)
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                else if (fileFormat == ExportFormat.PDF)
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                else if (fileFormat == ExportFormat.XPS)
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                else if (fileFormat == ExportFormat.Image)
                    templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile).Save(outputFile, ImageFormat.Png);


                return (true, personsWithPart);
            }
            catch (IOException)
            {
                // An IOException here usually means the output file cannot be written.
                // Dispatcher.Invoke shows the modal message on the UI thread and blocks until it
                // is closed.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.FileAlreadyExistsPleaseClose, "");
                    customErrorSmallView.Owner = Application.Current.MainWindow;
                    customErrorSmallView.DataContext = this;
                    customErrorSmallView.ShowDialog();
                }));
                return (false, personsWithPart);
            }
            catch (Exception ex)
            {
                // The last frame of the exception's trace is the outermost one, which is this
                // method. Its line number is 0 when no symbol file is available.
                StackTrace trace = new StackTrace(ex, true);
                int line = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber();

                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // The message labels every method's crash as "SaveSchedule()" and appends the
                    // full exception text.
                    CustomErrorCrashView customErrorCrashView = new CustomErrorCrashView("SaveSchedule() - " + "Line: " + line.ToString() + Environment.NewLine + ex.ToString());
                    customErrorCrashView.Owner = Application.Current.MainWindow;
                    customErrorCrashView.DataContext = this;
                    customErrorCrashView.ShowDialog();
                }));
                return (false, personsWithPart);
            }
        }

        /// <summary>
        /// Lays out several weeks in one table, with one row per week starting at row 1 and one
        /// column per weekday. Only the first four weeks of the list are written. Each day cell
        /// gets its day number plus a single styled paragraph that lists every location with its
        /// shifts.
        /// </summary>
        public (bool success, List<string> personsWithPart) SaveScheduleWeeks(List<Week> weeks, bool showReservedShiftsOnly, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            personsWithPart = new List<string>();

            try
            {
                Document templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                // style
                ParagraphStyle style = new ParagraphStyle(templateDocument);
                style.Name = "FontStyle";
                style.CharacterFormat.FontSize = 10;
                templateDocument.Styles.Add(style);

                // fields
                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicWitnessingSchedule);
                HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                string dateRange;
                // The header range runs from the first week's date to six days after the last
                // week's date in the list. It uses the same three cases as SaveScheduleWeek.
                DateTime endDate = weeks.LastOrDefault().Date.AddDays(6);

                if (weeks.FirstOrDefault().Date.Month == endDate.Date.Month)
                {
                    dateRange = weeks.FirstOrDefault().Date.ToString("dd", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                    endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                }
                else if (weeks.FirstOrDefault().Date.Year == endDate.Date.Year)
                {
                    dateRange = weeks.FirstOrDefault().Date.ToString("dd MMMM", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                        endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                }
                else
                {
                    dateRange = weeks.FirstOrDefault().Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo) + " - " +
                        endDate.Date.ToString("dd MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                }

                HelperMethods.ReplaceDocumentText(templateDocument, "<DATE_RANGE>", dateRange);

                HelperMethods.ReplaceDocumentText(templateDocument, "<MONDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Monday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<TUESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<WEDNESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<THURSDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<FRIDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Friday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<SATURDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<SUNDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Sunday));

                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // There is only one section here, so the grid is always the second table of
                // section 0.
                var table = templateDocument.Sections[0].Tables[1] as Table;

                var publicWitnessingSchedule = new PublicWitnessingSchedule();
                publicWitnessingSchedule.CreateSchedule(_nwsDataObject, false);

                _nwsDataObject.WaitingProgressPercent = 0;
                double waitingProgressPercentIncrement = 100d / weeks.Count();

                // Row 0 of the grid is not written here; the first week goes into row 1.
                int currentWeek = 1;

                //date each day
                foreach (var week in weeks.Take(4))
                {
                    // Covers seven consecutive days inclusive, from week.Date to week.Date plus
                    // six.
                    for (DateTime dt = week.Date; dt <= week.Date.AddDays(6); dt = dt.AddDays(1))
                    {
                        _nwsDataObject.WaitingProgressPercent += waitingProgressPercentIncrement;
                        // DayOfWeek counts Sunday as 0. Sunday is remapped to weekday value 7 and
                        // column 6. Any other day d gets value d and column d-1, so Wednesday (3)
                        // goes to column 2. Shift records are matched on the 1-to-7 value.
                        int dayOfWeekCellIndex = 0;
                        int dayOfWeek = (int)dt.DayOfWeek;
                        if (dayOfWeek == 0)
                        {
                            dayOfWeek = 7;
                            dayOfWeekCellIndex = 6;
                        }
                        else
                        {
                            dayOfWeekCellIndex = dayOfWeek - 1;
                        }

                        // The cell's first paragraph is replaced with the day of the month; the
                        // schedule text goes into a new paragraph below it.
                        table.Rows[currentWeek].Cells[dayOfWeekCellIndex].Paragraphs[0].Text = dt.Day.ToString();

                        // fullLocationAndShiftText collects the text for every location on this
                        // day; the other two are reset for each location.
                        string fullLocationAndShiftText = "";
                        string locationText = "";
                        string shiftsText = "";

                        foreach (PublicWitnessingLocationApp location in publicWitnessingSchedule.PublicWitnessingLocations)
                        {
                            bool skip = false;

                            // check if its outside the available dates and skip it
                            DateTime tempFrom;
                            // A failed parse leaves DateTime.MinValue. An unreadable AvailableFrom
                            // therefore sets no lower bound, while an unreadable AvailableTo makes
                            // the location look expired, so it is skipped on every day.
                            DateTime.TryParseExact(location.AvailableFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempFrom);
                            DateTime tempTo;
                            DateTime.TryParseExact(location.AvailableTo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempTo);
                            if (tempFrom.Date > dt.Date || tempTo.Date < dt.Date)
                            {
                                skip = true;
                            }
                            else
                            {
                                // check if its one of the disabled dates for this location and skip it
                                foreach (string date in location.DisabledDates)
                                {
                                    // Every disabled date is checked, and an unreadable entry
                                    // becomes MinValue, which never equals a schedule day.
                                    DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime temp);

                                    if (temp.Date == dt.Date)
                                        skip = true;
                                }
                            }

                            if (!skip)
                            {
                                // Both strings are cleared for each location so that one
                                // location's shifts do not carry over into the next.
                                locationText = "";
                                shiftsText = "";
                                // Selects this location's shifts for the 1-to-7 weekday value and
                                // orders them by start time of day, regardless of the start date.
                                List<PublicWitnessingShift> shifts = publicWitnessingSchedule.PublicWitnessingShifts.Where(x => x.PublicWitnessingLocationID == location.ID && x.DayOfWeek == dayOfWeek).OrderBy(x => x.StartTime.Value.TimeOfDay).ToList();

                                if (shifts != null && shifts.Count > 0)
                                {
                                    // The location heading is kept only if at least one shift adds
                                    // text, as checked after the shift loop.
                                    locationText = location.Name + Environment.NewLine;
                                    foreach (PublicWitnessingShift shift in shifts)
                                    {
                                        // Matches reservations by calendar date and shift ID.
                                        // Entries with PersonID 0 are left out, so they count
                                        // neither as reserved nor as names.
                                        List<PublicWitnessingReservation> shiftReservations = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.Date.Date == dt.Date && x.ShiftID == shift.ID && x.PersonID != 0).ToList();

                                        // With showReservedShiftsOnly, shifts that have no
                                        // reservations are omitted. Otherwise every shift is
                                        // listed, with its MaxPersons capacity in parentheses.
                                        if (shiftReservations.Count > 0 || !showReservedShiftsOnly)
                                        {
                                            if (showReservedShiftsOnly)
                                            {
                                                shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + Environment.NewLine;
                                            }
                                            else
                                            {
                                                shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + " (" + shift.MaxPersons + ")" + Environment.NewLine;
                                            }
                                            foreach (PublicWitnessingReservation reservation in shiftReservations)
                                            {
                                                // Each name is followed by ", "; the trailing
                                                // separator is trimmed below.
                                                shiftsText += _nwsDataObject.GetPersonName(reservation.PersonID, nameFormat) + ", ";
                                            }

                                            // With names A and B, "...A, B, " becomes "...A, B"
                                            // plus a newline. With no names, the text already ends
                                            // in a newline that the trims do not touch, so an
                                            // extra empty line follows that shift.
                                            shiftsText = shiftsText.TrimEnd(' ').TrimEnd(',') + Environment.NewLine;
                                        }
                                    }

                                    // Locations whose shifts were all filtered out leave
                                    // shiftsText empty and add nothing to the day.
                                    if (!string.IsNullOrWhiteSpace(shiftsText))
                                    {
                                        fullLocationAndShiftText += locationText + shiftsText;
                                    }

                                }
                            }
                        }

                        // The whole day's text is added as one paragraph in the small style, after
                        // the day-number paragraph.
                        Paragraph paragraph = table.Rows[currentWeek].Cells[dayOfWeekCellIndex].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(fullLocationAndShiftText);

                    }
                    // Each week moves down one table row, so the four weeks fill rows 1 to 4.
                    currentWeek++;
                }

                // Removes every leftover <...> token, including any the template had with no
                // matching replacement.
                var regex = new Regex("<.*?>");
                templateDocument.Replace(regex, "");

                if (fileFormat == ExportFormat.Word)
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                else if (fileFormat == ExportFormat.PDF)
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                else if (fileFormat == ExportFormat.XPS)
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                else if (fileFormat == ExportFormat.Image)
                    templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile).Save(outputFile, ImageFormat.Png);


                return (true, personsWithPart);
            }
            catch (IOException)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView(_nwsDataObject.ProgramUI.FileAlreadyExistsPleaseClose, "");
                    customErrorSmallView.Owner = Application.Current.MainWindow;
                    customErrorSmallView.DataContext = this;
                    customErrorSmallView.ShowDialog();
                }));
                return (false, personsWithPart);
            }
            catch (Exception ex)
            {
                StackTrace trace = new StackTrace(ex, true);
                int line = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber();

                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CustomErrorCrashView customErrorCrashView = new CustomErrorCrashView("SaveSchedule() - " + "Line: " + line.ToString() + Environment.NewLine + ex.ToString());
                    customErrorCrashView.Owner = Application.Current.MainWindow;
                    customErrorCrashView.DataContext = this;
                    customErrorCrashView.ShowDialog();
                }));
                return (false, personsWithPart);
            }
        }

        /// <summary>
        /// Lays out one calendar month as a grid: one column per weekday and one row per calendar
        /// week starting at row 1. Each day cell gets its day number plus a 9-point paragraph of
        /// locations and shifts. Unlike the week methods, every failure goes to
        /// HelperMethods.ReportException, with no separate file-in-use message.
        /// </summary>
        public (bool success, List<string> personsWithPart) SaveScheduleMonth(Month month, bool showReservedShiftsOnly, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            personsWithPart = new List<string>();

            try
            {
                Document templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                //style
                ParagraphStyle style = new ParagraphStyle(templateDocument);
                style.Name = "FontStyle";
                // The text is one point smaller than in the multi-week layout, since a month grid
                // has more rows to fit.
                style.CharacterFormat.FontSize = 9;
                templateDocument.Styles.Add(style);

                // fields
                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicWitnessingSchedule);
                HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                string dateRange;
                // The header shows only the month name and year in the congregation's culture.
                dateRange = month.Date.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);


                HelperMethods.ReplaceDocumentText(templateDocument, "<DATE_RANGE>", dateRange);

                HelperMethods.ReplaceDocumentText(templateDocument, "<MONDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Monday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<TUESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<WEDNESDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<THURSDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<FRIDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Friday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<SATURDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
                HelperMethods.ReplaceDocumentText(templateDocument, "<SUNDAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Sunday));

                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));


                // The month grid is the second table of section 0; its row 6 is the optional sixth
                // calendar week.
                var table = templateDocument.Sections[0].Tables[1] as Table;

                var publicWitnessingSchedule = new PublicWitnessingSchedule();
                publicWitnessingSchedule.CreateSchedule(_nwsDataObject, false);


                // Rows advance after each Sunday. The loop runs from month.Date up to one month
                // later, exclusive, which covers exactly the calendar month when month.Date is its
                // first day.
                int currentWeek = 1;

                //date each day
                for (DateTime dt = month.Date; dt < month.Date.AddMonths(1); dt = dt.AddDays(1))
                {
                    // Monday to Saturday map to columns 0 to 5 and weekday values 1 to 6. Sunday
                    // is overridden to column 6 and value 7 to match the shift records.
                    int dayOfWeekCellIndex = (int)dt.DayOfWeek - 1;
                    int dayOfWeek = (int)dt.DayOfWeek;
                    if (dt.DayOfWeek == 0)
                    {
                        dayOfWeekCellIndex = 6;
                        dayOfWeek = 7;
                    }

                    // The first paragraph of the cell receives the day of the month; the schedule
                    // text is added below it.
                    table.Rows[currentWeek].Cells[dayOfWeekCellIndex].Paragraphs[0].Text = dt.Day.ToString();

                    string fullLocationAndShiftText = "";
                    string locationText = "";
                    string shiftsText = "";

                    foreach (PublicWitnessingLocationApp location in publicWitnessingSchedule.PublicWitnessingLocations)
                    {
                        bool skip = false;
                        // check if its, outside the available date and skip it
                        DateTime tempFrom;
                        // As in the multi-week layout, an unreadable AvailableFrom leaves no lower
                        // bound and an unreadable AvailableTo hides the location on every day.
                        DateTime.TryParseExact(location.AvailableFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempFrom);
                        DateTime tempTo;
                        DateTime.TryParseExact(location.AvailableTo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempTo);
                        if (tempFrom.Date > dt.Date || tempTo.Date < dt.Date)
                        {
                            skip = true;
                        }
                        else
                        {
                            // check if its one of the disabled dates for this location and skip it
                            foreach (string date in location.DisabledDates)
                            {
                                // An unreadable disabled-date entry parses to MinValue and never
                                // matches a day of the month.
                                DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime temp);

                                if (temp.Date == dt.Date)
                                    skip = true;
                            }
                        }

                        if (!skip)
                        {
                            locationText = "";
                            shiftsText = "";
                            // Shifts are matched on the 1-to-7 weekday value and ordered by start
                            // time of day.
                            List<PublicWitnessingShift> shifts = publicWitnessingSchedule.PublicWitnessingShifts.Where(x => x.PublicWitnessingLocationID == location.ID && x.DayOfWeek == dayOfWeek).OrderBy(x => x.StartTime.Value.TimeOfDay).ToList();

                            if (shifts != null && shifts.Count > 0)
                            {
                                locationText = location.Name + Environment.NewLine;
                                foreach (PublicWitnessingShift shift in shifts)
                                {
                                    // Only reservations for this exact date and shift with a
                                    // nonzero PersonID are listed.
                                    List<PublicWitnessingReservation> shiftReservations = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.Date.Date == dt.Date && x.ShiftID == shift.ID && x.PersonID != 0).ToList();

                                    // When only reserved shifts are shown, an unreserved shift is
                                    // dropped. Otherwise its capacity appears in parentheses after
                                    // the time range.
                                    if (shiftReservations.Count > 0 || !showReservedShiftsOnly)
                                    {
                                        if (showReservedShiftsOnly)
                                        {
                                            shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + Environment.NewLine;
                                        }
                                        else
                                        {
                                            shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + " (" + shift.MaxPersons + ")" + Environment.NewLine;
                                        }
                                        foreach (PublicWitnessingReservation reservation in shiftReservations)
                                        {
                                            shiftsText += _nwsDataObject.GetPersonName(reservation.PersonID, nameFormat) + ", ";
                                        }

                                        // Trims the trailing ", " after the last name. A shift
                                        // with no names keeps its own newline and gains another,
                                        // which leaves a blank line.
                                        shiftsText = shiftsText.TrimEnd(' ').TrimEnd(',') + Environment.NewLine;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(shiftsText))
                                {
                                    // A location appears only if at least one of its shifts
                                    // contributed text.
                                    fullLocationAndShiftText += locationText + shiftsText;
                                }

                            }
                        }
                    }

                    // The day's combined text is added as one paragraph with the 9-point style.
                    Paragraph paragraph = table.Rows[currentWeek].Cells[dayOfWeekCellIndex].AddParagraph();
                    paragraph.ApplyStyle(style.Name);
                    paragraph.AppendText(fullLocationAndShiftText);


                    // Sunday closes a grid row. For a 31-day month starting on a Saturday, days 1
                    // and 2 are in row 1, days 3 to 30 fill rows 2 to 5, and day 31 lands in row
                    // 6.
                    if (dt.DayOfWeek == 0)
                    {
                        currentWeek++;
                    }
                }

                // Row 6 is kept only when the month has five Mondays and five Sundays. For
                // example, a 30-day month starting on a Monday has five Mondays but four Sundays,
                // so row 6 is removed and the days fill rows 1 to 5. The row is removed after
                // filling, so the earlier row indices stay valid.
                if (DayOfWeekInMonth(month, DayOfWeek.Monday) < 5 || DayOfWeekInMonth(month, DayOfWeek.Sunday) < 5)
                {
                    table.Rows.RemoveAt(6);
                }

                // Strips every remaining <...> token before the file is written.
                var regex = new Regex("<.*?>");
                templateDocument.Replace(regex, "");

                if (fileFormat == ExportFormat.Word)
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                else if (fileFormat == ExportFormat.PDF)
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                else if (fileFormat == ExportFormat.XPS)
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                else if (fileFormat == ExportFormat.Image)
                    templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile).Save(outputFile, ImageFormat.Png);


                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // Every failure, including a file that cannot be written, is passed to the shared
                // reporter, and the method returns a false success flag.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }

        /// <summary>
        /// Writes one day of SaveScheduleWeek's grid. Pass 0 puts shifts starting before noon into
        /// row 1, and pass 1 puts shifts starting at noon or later into row 2, both in the day's
        /// weekday column. The first location with text in a pass overwrites the cell's first
        /// paragraph with its name. Later locations in that pass append a bold name paragraph
        /// instead.
        /// </summary>
        private void ProcessDay(Table table, DateTime date, PublicWitnessingSchedule publicWitnessingSchedule, bool showReservedShiftsOnly, NameFormats nameFormat)
        {
            // Sunday becomes weekday value 7 in column 6; any other day d gets value d in column
            // d-1, so Friday (5) goes to column 4.
            int dayOfWeekCellIndex = 0;
            int dayOfWeek = (int)date.DayOfWeek;
            if (dayOfWeek == 0)
            {
                dayOfWeek = 7;
                dayOfWeekCellIndex = 6;
            }
            else
            {
                dayOfWeekCellIndex = dayOfWeek - 1;
            }

            //morning, afterNoon
            for (int n = 0; n <= 1; n++)
            {
                // Reset for each pass, so the morning row and the afternoon row each start by
                // overwriting their own first paragraph.
                bool firstTime = true;

                //locations
                foreach (PublicWitnessingLocationApp location in publicWitnessingSchedule.PublicWitnessingLocations)
                {
                    // check if its outside the available dates and skip it
                    DateTime tempFrom;
                    DateTime.TryParseExact(location.AvailableFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempFrom);
                    DateTime tempTo;
                    DateTime.TryParseExact(location.AvailableTo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out tempTo);
                    // A failed parse yields MinValue, so an unreadable AvailableTo makes the
                    // location skip every date.
                    if (tempFrom.Date > date.Date || tempTo.Date < date.Date)
                    {
                        continue;
                    }

                    // check if its one of the disabled dates for this location and skip it
                    bool skip = false;
                    // Any match among the location's disabled dates skips the location for this
                    // day in both passes.
                    foreach (string dateString in location.DisabledDates)
                    {
                        DateTime.TryParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime temp);

                        if (temp.Date == date.Date)
                            skip = true;
                    }

                    if (skip)
                        continue;

                    List<PublicWitnessingShift> shifts = new List<PublicWitnessingShift>();
                    if (n == 0)
                    {
                        // A shift starting at 11:30 goes to the morning row and one starting at
                        // 12:00 to the afternoon row. Shifts without an EndTime are excluded from
                        // both passes, so they never appear in this layout.
                        shifts = publicWitnessingSchedule.PublicWitnessingShifts.Where(x => x.PublicWitnessingLocationID == location.ID && x.DayOfWeek == dayOfWeek && (x.StartTime.Value.Hour < 12 && x.EndTime.HasValue)).OrderBy(x => x.StartTime.Value.TimeOfDay).ToList();
                    }
                    else
                    {
                        shifts = publicWitnessingSchedule.PublicWitnessingShifts.Where(x => x.PublicWitnessingLocationID == location.ID && x.DayOfWeek == dayOfWeek && (x.StartTime.Value.Hour >= 12 && x.EndTime.HasValue)).OrderBy(x => x.StartTime.Value.TimeOfDay).ToList();
                    }

                    //ADD LOCATION
                    if (shifts != null && shifts.Count > 0)
                    {
                        // Pass 0 writes to table row 1 and pass 1 to table row 2.
                        int rowIndexOfCell = n + 1;
                        string locationText = location.Name;
                        // Declared inside the location block, so each location starts with empty
                        // shift text.
                        string shiftsText = "";

                        //PUBLIC WITNESSING SHIFT
                        foreach (PublicWitnessingShift shift in shifts)
                        {
                            // Reservations are matched by date and shift ID, and PersonID 0
                            // entries are ignored.
                            List<PublicWitnessingReservation> shiftReservations = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.Date.Date == date.Date && x.ShiftID == shift.ID && x.PersonID != 0).ToList();

                            // With showReservedShiftsOnly, unreserved shifts are dropped;
                            // otherwise each shift shows its MaxPersons capacity in parentheses.
                            if (shiftReservations.Count > 0 || !showReservedShiftsOnly)
                            {
                                if (showReservedShiftsOnly)
                                {
                                    shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + Environment.NewLine;
                                }
                                else
                                {
                                    shiftsText += shift.StartTimeStringLocalDisplay + "-" + shift.EndTimeStringLocalDisplay + " (" + shift.MaxPersons + ")" + Environment.NewLine;
                                }

                                foreach (PublicWitnessingReservation reservation in shiftReservations)
                                {
                                    shiftsText += _nwsDataObject.GetPersonName(reservation.PersonID, nameFormat) + ", ";
                                }

                                // Removes the trailing ", " after the last name. A shift without
                                // names ends in two newlines.
                                shiftsText = shiftsText.TrimEnd(' ').TrimEnd(',') + Environment.NewLine;
                            }
                        }

                        // A location contributes nothing when every one of its shifts in this half
                        // of the day was filtered out.
                        if (!string.IsNullOrWhiteSpace(shiftsText))
                        {
                            if (firstTime)
                            {
                                firstTime = false;
                                // The first paragraph of the cell is replaced by the plain
                                // location name. The shift lines go in a new left-aligned
                                // paragraph below it.
                                table.Rows[rowIndexOfCell].Cells[dayOfWeekCellIndex].Paragraphs[0].Text = locationText;
                                Paragraph paragraph = table.Rows[rowIndexOfCell].Cells[dayOfWeekCellIndex].AddParagraph();
                                paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                                paragraph.Text = shiftsText;
                            }
                            else
                            {
                                // Later locations in the same row get a bold name paragraph
                                // followed by a plain paragraph of shift lines.
                                table.Rows[rowIndexOfCell].Cells[dayOfWeekCellIndex].AddParagraph().AppendText(locationText).CharacterFormat.Bold = true;
                                table.Rows[rowIndexOfCell].Cells[dayOfWeekCellIndex].AddParagraph().Text = shiftsText;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts how often a weekday occurs in the calendar month containing month.Date, always
        /// starting from day 1. For a 31-day month starting on a Saturday, it returns 5 for
        /// Saturday and 4 for Wednesday.
        /// </summary>
        private static int DayOfWeekInMonth(Month month, DayOfWeek dayOfWeek)
        {
            int count = 0;

            DateTime startDate = new DateTime(month.Date.Year, month.Date.Month, 1);
            for (int i = 0; i < DateTime.DaysInMonth(month.Date.Year, month.Date.Month); i++)
            {
                if (startDate.AddDays(i).DayOfWeek == dayOfWeek)
                {
                    count++;
                }
            }

            return count;
        }


    }
}
