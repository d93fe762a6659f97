/*
 * Gathers static helpers for a WPF desktop program: running work on the dispatcher thread, reading
 * CSV imports into dynamic records, parsing imported dates through chains of fallback formats, and
 * working out meeting dates for a week. The meeting-date methods build on GetMondayOfWeek and
 * GetNextWeekday, which move any date to a chosen weekday inside a Monday-started week. They then
 * apply the congregation's settings, a language group's or speaker congregation's own schedule,
 * and any events found for that week. GetDateFromString tries an exact format first, and only when
 * that fails does it walk ParseDateWithKnownFormats and its sibling parsers, in an order set by
 * the requested format. Several helpers show modal dialogs owned by the main window, so they
 * expect a running WPF application.
 */
using CsvHelper;
using CsvHelper.Configuration;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// One shared generator, read by GetNextID, so every call draws from the same sequence
        /// instead of starting from a fresh seed.
        /// </summary>
        public static readonly Random Random = new Random();

        /// <summary>
        /// When the caller is already on the application's dispatcher thread the action runs
        /// directly; otherwise Dispatcher.Invoke blocks the caller until the action has run on the
        /// UI thread.
        /// </summary>
        public static void RunOnUIThread(Action action)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Works like the Action overload but hands back the function's result, which Invoke
        /// carries from the UI thread to the caller.
        /// </summary>
        public static T RunOnUIThread<T>(Func<T> function)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                return function();
            }
            else
            {
                return Application.Current.Dispatcher.Invoke(function);
            }
        }

        /// <summary>
        /// Builds a map from region code to display name by turning each entry's alternate name
        /// into a RegionInfo. An empty list gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> GetCountryList(List<RegionInfo2> regions)
        {
            Dictionary<string, string> countries = new Dictionary<string, string>();
            foreach (RegionInfo2 jwr in regions)
            {
                try
                {
                    //Better to use the RegionInfo class than System.Glocalization.Cultureinfo
                    //Because not all country cultures are registered online (like Netherlands Antilles - Cultures.SpecificCultures (assn-cu)
                    //But they are registered with ISO and with Microsoft (ISO 3166-1)
                    RegionInfo region = new RegionInfo(jwr.GetAltName());
                    // Dictionary.Add throws on a key it already holds, and the catch swallows that
                    // too, so when two entries resolve to the same region code the first one wins.
                    countries.Add(region.Name, region.DisplayName);
                }
                catch
                {
                    //Not all regions have a valid translation
                }
            }

            return countries;
        }



        /// <summary>
        /// Asks WMI for Win32_ComputerSystemProduct rows and returns the first row's Vendor and
        /// Version, both lowercased so callers can compare them without regard to case; with no
        /// rows the pair is two empty strings.
        /// </summary>
        public static (string, string) GetMachineManufacturerModel()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct"))
            using (var computerManufacturers = searcher.Get())
            {
                foreach (var item in computerManufacturers)
                {
                    // Returning inside the loop takes only the first result, and the using blocks
                    // still dispose the searcher and the collection.
                    return new(item["Vendor"].ToString().ToLower(), item["Version"].ToString().ToLower());
                }

                return new(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Draws random nine-digit IDs from 100000000 to 999999999 until one is not already taken,
        /// giving up and throwing after 10000 draws. The HashSet is built once, so the input is
        /// enumerated a single time and each membership check is a hash lookup.
        /// </summary>
        public static int GetNextID(this IEnumerable<int> ints)
        {
            HashSet<int> set = new HashSet<int>(ints);
            for (int i = 0; i < 10000; i++)
            {
                int random = Random.Next(100000000, 1000000000);
                if (!set.Contains(random)) return random;
            }
            throw new InvalidOperationException("No available ID found."); // should never happen
        }

        /// <summary>
        /// Yields consecutive chunks of listSize items, with a shorter last chunk: 7 items with
        /// size 3 give chunks of 3, 3 and 1. Each chunk is a new list made by GetRange, produced
        /// only as the caller enumerates. An empty list yields nothing.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> list, int listSize)
        {
            for (var i = 0; i < list.Count; i += listSize)
                yield return list.GetRange(i, Math.Min(listSize, list.Count - i));
        }

        /// <summary>
        /// Attaches a continuation that runs only when the task faults, so tasks that succeed or
        /// are cancelled show nothing; the method itself returns at once without waiting for the
        /// task.
        /// </summary>
        public static void LogExceptions(System.Threading.Tasks.Task task)
        {
            task.ContinueWith(t =>
            {
                // Flatten unwraps nested AggregateExceptions, so each underlying exception gets
                // its own dialog.
                AggregateException exception = t.Exception.Flatten();
                foreach (Exception e in exception.InnerExceptions)
                {
                    // The continuation may run on a pool thread, so each dialog goes through the
                    // dispatcher; Invoke waits for one dialog to close before the next is shown.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new PublicSpeakerSharing.NoInternetOrProblemAccessingDatabase(e.ToString()) { Owner = Application.Current.MainWindow }.ShowDialog();
                    });
                }
            },
            System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// True only when obj, cast to IDictionary&lt;string, object&gt;, holds the exact key; null
        /// gives false, and an object that does not implement that interface makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static bool HasProperty(object obj, string propertyName)
        {
            return obj != null && ((IDictionary<string, object>)obj).ContainsKey(propertyName);
        }

        /// <summary>
        /// Same check, but it scans every key with an ordinal case-insensitive comparison, so
        /// "Phone" matches "PHONE"; this is a linear scan rather than a hash lookup.
        /// </summary>
        public static bool ContainsKeyCaseInsensitive(object obj, string propertyName)
        {
            return obj != null && ((IDictionary<string, object>)obj).Keys.Any(key => string.Equals(key, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A missing key gives false; otherwise the stored value is unboxed as bool, so it has to
        /// be a bool. A null obj casts to null and then throws on ContainsKey.
        /// </summary>
        public static bool HasTrueProperty(object obj, string propertyName)
        {
            var obj2 = (IDictionary<string, object>)obj;
            return obj2.ContainsKey(propertyName) && (bool)obj2[propertyName];
        }

        /// <summary>
        /// Removes every character the regex \d matches, so "Room12B" becomes "RoomB"; in .NET \d
        /// also matches other Unicode decimal digits.
        /// </summary>
        public static string RemoveIntegers(this string input)
        {
            return Regex.Replace(input, "\\d", string.Empty);
        }

        /// <summary>
        /// Compares local now with the process start time, which is also local; true only when
        /// strictly more than maxUptime has passed.
        /// </summary>
        public static bool HasProgramBeenRunningLongerThan(TimeSpan maxUptime)
        {
            return DateTime.Now - Process.GetCurrentProcess().StartTime > maxUptime;
        }

        /// <summary>
        /// Both times are turned into UTC, so a clock change while the program runs does not skew
        /// the span; the cast truncates, so 90.9 minutes reports 90.
        /// </summary>
        public static int GetUptimeMinutes()
        {
            Process proc = Process.GetCurrentProcess();
            TimeSpan uptime = DateTime.UtcNow - proc.StartTime.ToUniversalTime();
            return (int)uptime.TotalMinutes;
        }

        /// <summary>
        /// After telling the user the import finished, offers to save the log and then to open it.
        /// Cancelling the save dialog at any point ends the method without writing.
        /// </summary>
        public static void SaveOpenImportLog(CongregationDataViewModel _nwsDataObject, string log, string logFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                new PublicSpeakerSharing.MessageDialog(_nwsDataObject.ProgramUI.ImportCompleted, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
            });

            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog
            {
                FileName = DateTime.Now.ToString("yyyy_MM_dd", CultureInfo.InvariantCulture) + "_" + logFileName + "_Log.txt",
                DefaultExt = ".txt",
                Filter = "Text files (.txt)|*.txt"
            };

            // Each failed write shows a message and continues the loop, which reopens the save
            // dialog so the user can pick another path; a successful write reaches the break.
            while (saveFileDialog1.ShowDialog() == true)
            {
                try
                {
                    // PathTooLongException derives from IOException, so its catch has to stay
                    // ahead of the IOException one or it would never be reached.
                    File.WriteAllText(saveFileDialog1.FileName, log);
                }
                catch (PathTooLongException)
                {
                    new PublicSpeakerSharing.MessageDialog(_nwsDataObject.ProgramUI.ReportPathTooLong, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                    continue;
                }
                catch (IOException)
                {
                    new PublicSpeakerSharing.MessageDialog(_nwsDataObject.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    new PublicSpeakerSharing.MessageDialog(_nwsDataObject.ProgramUI.FolderNotValidOrNoAccess, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                    continue;
                }

                bool? openNow = new PublicSpeakerSharing.MessageDialog4(_nwsDataObject.ProgramUI.LogFileSavedSuccessfully, _nwsDataObject.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                // Only an explicit true from the dialog opens the file; false or null skips
                // straight to the break.
                if (openNow == true)
                {
                    Process process = new Process();

                    process.StartInfo.FileName = saveFileDialog1.FileName;
                    process.StartInfo.Verb = string.Empty;
                    try
                    {
                        // The saved file's path is the process file name; if starting it throws, a
                        // message is shown instead of the exception escaping.
                        process.Start();
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new PublicSpeakerSharing.MessageDialog(_nwsDataObject.ProgramUI.ComputerCannotOpenFile, string.Empty) { Owner = Application.Current.MainWindow }.ShowDialog();
                        });
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Reads the CSV file with the existing fields
        /// </summary>
        /// <param name="fileName">Should be an existing CSV file with headers in the first row</param>
        /// <returns>A list with all returned records of the CSV file</returns>
        // Headers are matched without white space and case, so "Phone Number" is read as phonenumber.
        private static string CustomPrepareHeaderForMatch(string header) => Regex.Replace(header, @"\s", string.Empty).ToLower();

        /// <summary>
        /// Reads a CSV file into a list of dynamic records, each wrapped in CsvRecord. The file is
        /// opened twice: once to read only the first line for the delimiter, and once to read the
        /// records as UTF-8. A file with no lines returns an empty list without building a reader.
        /// </summary>
        public static List<dynamic> GetCSVRecords(string fileName, bool useSemicolon = false, bool useTab = false)
        {
            // Setting HeaderValidated, MissingFieldFound and BadDataFound to null stops CsvHelper
            // from throwing on missing headers, short rows or malformed quoting, so an import
            // keeps what it can read. ShouldSkipRecord drops any row whose first field is blank
            // after trimming, not only fully blank lines.
            var csvCongregationImportConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                PrepareHeaderForMatch = args => CustomPrepareHeaderForMatch(args.Header),
                TrimOptions = TrimOptions.Trim,
                HeaderValidated = null,
                MissingFieldFound = null,
                BadDataFound = null,
                IgnoreBlankLines = true,
                ShouldSkipRecord = args => args.Row.GetField(0).Trim() == string.Empty
            };

            string firstLine = File.ReadLines(fileName).FirstOrDefault();
            if (firstLine != null)
            {
                // An explicit semicolon request wins over tab, and with both flags off the
                // delimiter is guessed from the header line.
                if (useSemicolon)
                {
                    csvCongregationImportConfig.Delimiter = ";";
                }
                else if (useTab)
                {
                    csvCongregationImportConfig.Delimiter = "\t";
                }
                else
                {
                    var commaLine = firstLine.Split(',');
                    var semicolonLine = firstLine.Split(';');

                    // More pieces means more separators: "Name;Phone;Email" splits into one piece
                    // on commas and three on semicolons, so ";" is chosen. A tie, such as a
                    // single-column header, picks a comma.
                    if (commaLine.Length >= semicolonLine.Length)
                    {
                        csvCongregationImportConfig.Delimiter = ",";
                    }
                    else
                    {
                        csvCongregationImportConfig.Delimiter = ";";
                    }
                }

                using (var reader = new StreamReader(fileName, Encoding.UTF8))
                using (var csv = new CsvReader(reader, csvCongregationImportConfig))
                {
                    // ToList reads every record while the reader is still open; GetRecords is
                    // lazy, so returning the query itself would fail once the using blocks dispose
                    // the stream.
                    return csv.GetRecords<dynamic>().Select(record => (dynamic)new CsvRecord((IDictionary<string, object>)record)).ToList();
                }
            }
            else
            {
                return new List<dynamic>();
            }
        }

        /// <summary>
        /// The 14-digit year-month-day-hour-minute-second string fits in a long; later times are
        /// larger numbers, in the form the sharing connector's server time takes and the readers of
        /// record timestamps parse.
        /// </summary>
        public static long GetTimestampUtcNow => Int64.Parse(DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));

        /// <summary>
        /// Null, or any date in the year 2000 or earlier, counts as not valid, which also rejects
        /// default(DateTime).
        /// </summary>
        public static bool HasValidExpiryDate(this DateTime? dateTime)
        {
            if (dateTime != null)
            {
                return dateTime.Value.Year > 2000;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the value from its parts with zero milliseconds, which also drops any ticks
        /// below a millisecond, and keeps the original Kind.
        /// </summary>
        public static DateTime TrimMilliseconds(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Kind);

        }

        /// <summary>
        /// Keeps the date and Kind but replaces the time of day; parts out of range make the
        /// DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ChangeTime(DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hours, minutes, seconds, milliseconds, dateTime.Kind);
        }

        /// <summary>
        /// Returns the Monday on or before the date, with its time cleared. Going back six days and
        /// then forward to the next Monday stays inside the same Monday-started week: for a
        /// Wednesday, six days back is the Thursday before, and the next Monday from there is two
        /// days before the Wednesday. MinValue returns default at once, because AddDays(-6) on it
        /// would throw.
        /// </summary>
        public static DateTime GetMondayOfWeek(DateTime date)
        {
            if (date == DateTime.MinValue)
                return new DateTime();

            return GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday);
        }

        /// <summary>
        /// Going back one day and then forward to Saturday gives the Saturday on or after the date
        /// for Monday through Saturday, but a Sunday gives the Saturday the day before. MinValue
        /// returns default because AddDays(-1) on it would throw.
        /// </summary>
        public static DateTime GetSaturdayOfWeek(DateTime date)
        {
            if (date == DateTime.MinValue)
                return new DateTime();

            return GetNextWeekday(date.AddDays(-1), DayOfWeek.Saturday);
        }

        /// <summary>
        /// daysToAdd is from 0 to 6, so a start already on the wanted day returns that same day.
        /// From a Thursday (4) to a Monday (1) it is (1 - 4 + 7) % 7 = 4 days. The result has its
        /// time cleared and its Kind set to Unspecified.
        /// </summary>
        public static DateTime GetNextWeekday(this DateTime start, DayOfWeek day)
        {
            // The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
            int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
            DateTime returnDateTime = start.AddDays(daysToAdd).Date;
            return DateTime.SpecifyKind(returnDateTime, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Turns a week's Monday into the date and time of the midweek meeting. The congregation's
        /// day and time are the default; they switch to its next-year settings when that day falls
        /// in the calendar year after the current one, and a language group passed in or looked up
        /// by ID overrides them. An event found for the week can then move the meeting.
        /// </summary>
        public static DateTime MondayDateToCongregationMidweekMeetingDateTime(DateTime date, CongregationDataViewModel nwsDataObject, OtherGroup languageGroup = null, int languageGroupID = 0)
        {
            int ogID = languageGroupID;
            DayOfWeek day = nwsDataObject.Congregation.MidweekMeetingDay;
            DateTime time = nwsDataObject.Congregation.MidweekMeetingTime;

            // The year test uses the congregation's usual day before any override, so a Monday
            // late in December whose meeting day lands in January takes the next-year settings.
            if (GetNextWeekday(date, day).Year == (DateTime.Now.Year) + 1)
            {
                day = nwsDataObject.Congregation.MidweekMeetingDayNextYear;
                time = nwsDataObject.Congregation.MidweekMeetingTimeNextYear;
            }

            // A group whose ID is -2 is handled as if no group were given, and -2 is also the ID
            // passed to FindEventForWeek when there is no group.
            if (languageGroup != null && languageGroup.ID != -2)
            {
                day = (DayOfWeek)languageGroup.MidweekMeetingDay;
                time = languageGroup.MidweekMeetingTime;
            }
            else if (ogID > 0)
            {
                // Looking the group up by ID also sets languageGroup, so the event search below
                // uses that group's ID.
                languageGroup = nwsDataObject.OtherGroupsList.FirstOrDefault(a => a.ID == ogID);
                if (languageGroup != null)
                {
                    day = (DayOfWeek)languageGroup.MidweekMeetingDay;
                    time = languageGroup.MidweekMeetingTime;
                }
            }

            CongregationEvent tempEvent = nwsDataObject.FindEventForWeek(date, languageGroup?.ID ?? -2);
            if (tempEvent != null)
            {
                // For a circuit overseer visit, the date comes from the visit's life and ministry
                // meeting activity, or from the Tuesday on or after the event start when there is
                // none. It returns at once with the time chosen above and skips the weekday step
                // at the end.
                if (tempEvent.Type == Enums.EventTypes.CircuitOverseer)
                {
                    COVisitActivity visitActivity = PublicSpeakerSharing.COVisitScheduleViewModel.FindMeetingActivity(nwsDataObject, tempEvent, Enums.COVisitMeetingTypes.LifeAndMinistryMeeting);

                    if (visitActivity == null)
                    {
                        date = GetNextWeekday(tempEvent.StartDate.Value, DayOfWeek.Tuesday);
                    }
                    else
                    {
                        date = visitActivity.DateAndTime.Date;
                    }

                    return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                }
                else if (tempEvent.Type == Enums.EventTypes.MeetingDayChange)
                {
                    // A meeting day change keeps the week but moves to the weekday of the event
                    // start, and to the event's start time when one is set.
                    day = tempEvent.StartDate.Value.DayOfWeek;
                    if (tempEvent.StartTime != null)
                    {
                        time = tempEvent.StartTime.Value;
                    }
                }
            }

            // Picks the chosen weekday on or after the Monday; the result has Unspecified kind and
            // no milliseconds.
            date = GetNextWeekday(date, day);
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second); // Or the special meeting time
        }

        /// <summary>
        /// Weekend counterpart of the midweek method; date can be any day, because it is moved into
        /// its Monday-started week. From lowest to highest precedence come the congregation
        /// settings (or its next-year ones), then a language group, then a public speaker
        /// congregation. Events count only when no speaker congregation is given and
        /// adjustForEvents is true.
        /// </summary>
        public static DateTime SaturdayDateToCongregationWeekendMeetingDateTime(DateTime date, CongregationDataViewModel _nwsDataObject, OtherGroup languageGroup = null, PublicSpeakerCongregation publicSpeakerCongregation = null, int languageGroupID = 0, bool adjustForEvents = true)
        {
            int ogID = languageGroupID;
            DayOfWeek day = _nwsDataObject.Congregation.WeekendMeetingDay;
            DateTime time = _nwsDataObject.Congregation.WeekendMeetingTime;

            // The year test looks at the congregation's day within the Monday-started week that
            // holds date.
            if (GetNextWeekday(GetMondayOfWeek(date), day).Year == DateTime.Now.Year + 1)
            {
                day = _nwsDataObject.Congregation.WeekendMeetingDayNextYear;
                time = _nwsDataObject.Congregation.WeekendMeetingTimeNextYear;
            }
            if (languageGroup != null && languageGroup.ID != -2)
            {
                day = (DayOfWeek)languageGroup.WeekendMeetingDay;
                time = languageGroup.WeekendMeetingTime;
            }
            else if (ogID > 0)
            {
                languageGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(a => a.ID == ogID);
                if (languageGroup != null)
                {
                    day = (DayOfWeek)languageGroup.WeekendMeetingDay;
                    time = languageGroup.WeekendMeetingTime;
                }
            }

            // A speaker congregation replaces any language group's day and time, and its next-year
            // test uses the year of date itself, not that of the resulting meeting day.
            if (publicSpeakerCongregation != null)
            {
                day = publicSpeakerCongregation.WeekendMeetingDay;
                time = publicSpeakerCongregation.WeekendMeetingTime;
                if (date.Year == DateTime.Now.Year + 1)
                {
                    day = publicSpeakerCongregation.WeekendMeetingDayNextYear;
                    time = publicSpeakerCongregation.WeekendMeetingTimeNextYear;
                }
            }
            else if (adjustForEvents)
            {
                // On this branch publicSpeakerCongregation is null, so
                // FindWeekendCongregationEvent always gets null for it.
                CongregationEvent tempEvent = FindWeekendCongregationEvent(_nwsDataObject, date, languageGroup?.ID ?? -2, publicSpeakerCongregation);

                // Unlike the midweek method, a visit with no weekend meeting activity falls
                // through and keeps the normal day and time.
                if (tempEvent != null && tempEvent.Type == Enums.EventTypes.CircuitOverseer)
                {
                    COVisitActivity visitActivity = PublicSpeakerSharing.COVisitScheduleViewModel.FindMeetingActivity(_nwsDataObject, tempEvent, Enums.COVisitMeetingTypes.WeekendMeeting);

                    if (visitActivity != null)
                    {
                        date = visitActivity.DateAndTime.Date;
                        return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                    }
                }
                else if (tempEvent != null && tempEvent.Type == Enums.EventTypes.MeetingDayChange)
                {
                    day = tempEvent.StartDate.Value.DayOfWeek;
                    if (tempEvent.StartTime != null)
                    {
                        time = tempEvent.StartTime.Value;
                    }
                }
            }

            // Gives that weekday within the Monday-started week holding date: a Sunday date with a
            // Saturday meeting day yields the day before, not the next Saturday.
            date = GetNextWeekday(GetMondayOfWeek(date), day);
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second); // Or the special meeting time
        }

        /// <summary>
        /// Walks back one day at a time until the weekday matches, so a date already on that day
        /// comes back unchanged, with its time of day kept.
        /// </summary>
        internal static DateTime GetPreviousWeekday(DateTime date, DayOfWeek day)
        {
            while (date.DayOfWeek != day) date = date.AddDays(-1);
            return date;
        }

        internal static bool IsWeekend(DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
        }

        /// <summary>
        /// Compares the upper-cased, trimmed text with Core's day-name constants for each weekday,
        /// so a constant has to be in upper case to match. ToUpper uses the current culture. Sunday
        /// accepts one more spelling than the other days, and text that matches none of them falls
        /// back to Sunday.
        /// </summary>
        internal static DayOfWeek ParseDayOfWeek(string value)
        {
            if (value.ToUpper().Trim() == Core._proSun || value.ToUpper().Trim() == Core._ptSun || value.ToUpper().Trim() == Core._deSun || value.ToUpper().Trim() == Core._iSun)
            {
                return DayOfWeek.Sunday;
            }
            else if (value.ToUpper().Trim() == Core._proMon || value.ToUpper().Trim() == Core._ptMon || value.ToUpper().Trim() == Core._deMon)
            {
                return DayOfWeek.Monday;
            }
            else if (value.ToUpper().Trim() == Core._proTue || value.ToUpper().Trim() == Core._ptTue || value.ToUpper().Trim() == Core._deTue)
            {
                return DayOfWeek.Tuesday;
            }
            else if (value.ToUpper().Trim() == Core._proWed || value.ToUpper().Trim() == Core._ptWed || value.ToUpper().Trim() == Core._deWed)
            {
                return DayOfWeek.Wednesday;
            }
            else if (value.ToUpper().Trim() == Core._proThur || value.ToUpper().Trim() == Core._ptThur || value.ToUpper().Trim() == Core._deThur)
            {
                return DayOfWeek.Thursday;
            }
            else if (value.ToUpper().Trim() == Core._proFri || value.ToUpper().Trim() == Core._ptFri || value.ToUpper().Trim() == Core._deFri)
            {
                return DayOfWeek.Friday;
            }
            else if (value.ToUpper().Trim() == Core._proSat || value.ToUpper().Trim() == Core._ptSat || value.ToUpper().Trim() == Core._deSat)
            {
                return DayOfWeek.Saturday;
            }
            else
            {
                return DayOfWeek.Sunday;
            }
        }

        /// <summary>
        /// Returns which occurrence of the date's weekday this is within its month. first is the
        /// number of days from the 1st to the first day with the same weekday, and whole weeks are
        /// counted from there. If the 1st is a Monday and the date is Wednesday the 17th, first is
        /// 2, counting starts on the 3rd, the 14 days between make 2 whole weeks, and the result is
        /// 3.
        /// </summary>
        internal static int GetWeekOfMonth(DateTime date)
        {
            DateTime start = new DateTime(date.Year, date.Month, 1);
            int first = ((int)date.DayOfWeek - (int)start.DayOfWeek + 7) % 7;
            DateTime startSunday = start.AddDays(first);
            return 1 + (int)(date.Date - startSunday).TotalDays / 7;
        }

        /// <summary>
        /// Takes a date as input and returns the service year for that date.
        /// Examples: 2019-2020 service year = 2020, 2020-2021 service year = 2021
        /// </summary>
        /// <returns>The service year for that date</returns>
        public static int DateToServiceYear(DateTime date)
        {
            //Service years are autumn to autumn
            if (date.Month >= 9)
                return date.Year + 1;
            else
                return date.Year;
        }

        /// <summary>
        /// Converts the string to a DateTime object
        /// </summary>
        public static DateTime? GetNullableDateFromString(string value, string format)
        {
            // Any result equal to default(DateTime), which is what a failed parse in
            // GetDateFromString gives, becomes null; the parse log is thrown away.
            var result = HelperMethods.GetDateFromString(value, format);

            if (result.Item1 == default)
            {
                return null;
            }

            return result.Item1;

        }

        /// <summary>
        /// Returns the parsed date and a log of the fallback attempts, and an exact parse in
        /// dateFormat wins with an empty log. On failure three fallback parsers run in an order set
        /// by dateFormat: month-year formats try known, then primary, then alternate; year-month
        /// formats try primary, known, alternate; any other format tries alternate, known, primary.
        /// The first success is returned after the century correction, and if all of them fail the
        /// result is MinValue and the log says so.
        /// </summary>
        public static (DateTime dt, string log) GetDateFromString(string dateString, string dateFormat)
        {
            string importLog = string.Empty;

            // TryParseExact leaves the out value at default on failure, so the comparison with
            // default below is the failure test.
            _ = DateTime.TryParseExact(dateString, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime newDateTime);

            if (newDateTime == default)
            {
                //Try all the numbers / symbols
                importLog += "Try " + dateString + " as " + dateFormat;

                if (dateFormat == ProSortHelper._proDateFormatMY || dateFormat == ProSortHelper._proDateFormatMYdot || dateFormat == ProSortHelper._proDateFormatMYSlash)
                {
                    //Try to get the date from the string in all different month - year sorts still first in dateformat order

                    newDateTime = ParseDateWithKnownFormats(dateString);
                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for ";
                        newDateTime = ParseDateWithPrimaryFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        // A result more than three years ahead of now is pulled back a century, so
                        // a two-digit year read into the far 2000s lands in the 1900s; every
                        // success branch below repeats this correction before returning.
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }

                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for ";
                        newDateTime = ParseDateWithAlternateFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }

                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. All other dates we tried failed too." + Environment.NewLine;
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }
                }
                else if (dateFormat == ProSortHelper._proDateFormatYM || dateFormat == ProSortHelper._proDateFormatYMdot || dateFormat == ProSortHelper._proDateFormatYMSlash)
                {
                    newDateTime = ParseDateWithPrimaryFormats(dateString);
                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for " + dateString + ".";
                        newDateTime = ParseDateWithKnownFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }

                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for ";
                        newDateTime = ParseDateWithAlternateFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }

                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. All other dates we tried failed too." + Environment.NewLine;
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }
                }
                else
                {
                    newDateTime = ParseDateWithAlternateFormats(dateString);
                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for " + dateString + ".";
                        newDateTime = ParseDateWithKnownFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }

                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. Now we stop parsing for ";
                        newDateTime = ParseDateWithPrimaryFormats(dateString);
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }
                    if (newDateTime == DateTime.MinValue)
                    {
                        importLog += " ... Failed. All other dates we tried failed too." + Environment.NewLine;
                    }
                    else
                    {
                        importLog += " ... Success! : " + newDateTime.ToString(dateFormat) + Environment.NewLine;
                        if (newDateTime > DateTime.Now.AddYears(3))
                        {
                            //When the major part is two digits, it could be wrongly thought to be in the 2000's
                            newDateTime = newDateTime.AddYears(-100);
                        }
                        return (newDateTime, importLog);
                    }
                }
            }

            // Reached after a successful exact parse, or after every fallback has failed; MinValue
            // is never later than now, so it passes through unchanged.
            if (newDateTime > DateTime.Now.AddYears(3))
            {
                //When the major part is two digits, it could be wrongly thought to be in the 2000's
                newDateTime = newDateTime.AddYears(-100);
            }
            return (newDateTime, importLog);
        }

        /// <summary>
        /// Tries each ProSortHelper format and pattern in turn and keeps the first that parses.
        /// TryParseExact sets the out value to MinValue on failure, so each check lets the next
        /// format run. The order decides which reading wins when a string fits more than one
        /// format, and MinValue comes back when none match.
        /// </summary>
        internal static DateTime ParseDateWithKnownFormats(string value)
        {
            DateTime newDateTime = DateTime.MinValue;

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDateFormatMY, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDateFormatMYdot, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDateFormatMYSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDateFormatMYStrokeSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDateFormatYMStrokeSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternMYSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternMYdot, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternMYStrokeSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternYMSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternYMdot, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            if (newDateTime == DateTime.MinValue)
                _ = DateTime.TryParseExact(value, ProSortHelper._proDatePatternYMStrokeSlash, CultureInfo.InvariantCulture, DateTimeStyles.None, out newDateTime);

            return newDateTime;
        }
    }
}
