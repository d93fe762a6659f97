/*
 * Fills a Word template with the activities of one circuit overseer visit and saves the result as
 * Word, PDF, XPS or a PNG image. Each public method follows the same path. It loads the template
 * into the shared `wordDoc` field and replaces the `{…}` tokens with localized text. It then picks
 * the event's activities by event ID and inclusive date range, sorted by time, and writes them
 * either into a grid table or as a dated list of paragraphs. Both methods raise
 * `windowManager.WaitingProgressPercent` per activity, strip leftover tokens and save. Errors are
 * reported and turned into a `false` result rather than thrown.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using NWS_Desktop.UI_Objects.Enums;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

/// <summary>
/// Exports one visit per call. It keeps no state between calls except the reference to
/// `windowManager`.
/// </summary>
sealed class VisitScheduleExporter
{
    /// <summary>
    /// Replaced at the start of each Fill call and used until that call saves. Two calls on the
    /// same instance must therefore not overlap.
    /// </summary>
    private Document wordDoc;
    /// <summary>
    /// Supplies every localized string, the settings formats, the activity, person, location and
    /// schedule lists, and the progress value that the export updates.
    /// </summary>
    private readonly CongregationDataViewModel windowManager;

    public VisitScheduleExporter(CongregationDataViewModel windowManager)
    {
        this.windowManager = windowManager;
    }

    /// <summary>
    /// Builds the grid version: dates across the columns, time categories down the rows. It returns
    /// true once the file is written. It returns false when the visit has no activities or when any
    /// step throws.
    /// </summary>
    public bool FillVisitScheduleTable(CongregationEvent circuitOverseerVisitEvent, bool includeAddressesInDocument, NameFormat uiBackground, string oldFilePath, string newFilePath, ExportFormat fileFormat)
    {
        try
        {
            wordDoc = new Document();
            // `oldFilePath` is the template. A missing or locked file raises IOException, which
            // the first catch below turns into the "file already exists, please close" dialog.
            wordDoc.LoadFromFile(oldFilePath);

            HelperMethods.ReplaceDocumentText(wordDoc, "{circuitOverseerVisitSchedule}", windowManager.CongregationLanguageUI.CircuitOverseerVisitSchedule);
            HelperMethods.ReplaceDocumentText(wordDoc, "{congregationName}", windowManager.Congregation.Name);
            HelperMethods.ReplaceDocumentText(wordDoc, "{COName}", circuitOverseerVisitEvent.COName);

            // `StartDate` and `EndDate` are read with `.Value`, so an event without either date
            // throws InvalidOperationException, which ends in the general catch.
            var dateRangeString = HelperMethods.GetDateRangeString(circuitOverseerVisitEvent.StartDate.Value, circuitOverseerVisitEvent.EndDate.Value,
                windowManager.Settings.DateRangeFormat, windowManager.CongregationLanguageCultureInfo, false, false);

            // The token text must match the template exactly as written, including its spelling;
            // otherwise the token is left for the final regex to blank out.
            HelperMethods.ReplaceDocumentText(wordDoc, "{stardEndDates}", dateRangeString);
            // The six weekday tokens are filled with the real weekday of `StartDate` plus 0 to 5
            // days, not with fixed names. `DayNames` is indexed by `DayOfWeek`, where Sunday is 0.
            // For example, a visit starting on a Tuesday puts Tuesday's localized name in
            // `{monday}` and Sunday's in `{saturday}`.
            HelperMethods.ReplaceDocumentText(wordDoc, "{monday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(0).DayOfWeek));
            HelperMethods.ReplaceDocumentText(wordDoc, "{tuesday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(1).DayOfWeek));
            HelperMethods.ReplaceDocumentText(wordDoc, "{wednesday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(2).DayOfWeek));
            HelperMethods.ReplaceDocumentText(wordDoc, "{thursday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(3).DayOfWeek));
            HelperMethods.ReplaceDocumentText(wordDoc, "{friday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(4).DayOfWeek));
            HelperMethods.ReplaceDocumentText(wordDoc, "{saturday}", windowManager.CongregationLanguageCultureInfo.DateTimeFormat.DayNames.ElementAtOrDefault((int)circuitOverseerVisitEvent.StartDate.Value.AddDays(5).DayOfWeek));

            // These tokens label the time-category rows. Their order in the template is expected
            // to match the `TimeCategory` enum used for `rowIndex` below.
            HelperMethods.ReplaceDocumentText(wordDoc, "{morningActivityTimeVAR}", windowManager.CongregationLanguageUI.Morning);
            HelperMethods.ReplaceDocumentText(wordDoc, "{lunchActivityTimeVAR}", windowManager.CongregationLanguageUI.Lunch);
            HelperMethods.ReplaceDocumentText(wordDoc, "{afternoonActivityTimeVAR}", windowManager.CongregationLanguageUI.Afternoon);
            HelperMethods.ReplaceDocumentText(wordDoc, "{dinnerActivityTimeVAR}", windowManager.CongregationLanguageUI.Dinner);
            HelperMethods.ReplaceDocumentText(wordDoc, "{eveningActivityTimeVAR}", windowManager.CongregationLanguageUI.Evening);

            // The date uses `Settings.DateFormat` with the thread's current culture, not the
            // congregation culture used for the other dates.
            HelperMethods.ReplaceDocumentText(wordDoc, "{printDate}", $"{windowManager.CongregationLanguageUI.Printed}: {DateTime.Now.ToString(windowManager.Settings.DateFormat)}");

            // The grid is the third table in the first section. `as Table` yields null when that
            // element is not a Table, and the first cell access then throws into the general
            // catch.
            var table = wordDoc.Sections[0].Tables[2] as Table;

            // The query is deferred. `Count()` and every `First()` call re-run it over
            // `COVisitActivitiesList`, so the list must not change while the export runs. Only the
            // date part is compared, so an activity late on `EndDate` is still included.
            var visitItems = windowManager.COVisitActivitiesList.Where(a => a.EventID == circuitOverseerVisitEvent.ID && a.DateAndTime.Date >= circuitOverseerVisitEvent.StartDate.Value.Date && a.DateAndTime.Date <= circuitOverseerVisitEvent.EndDate.Value.Date).OrderBy(a => a.DateAndTime);

            // With no activities nothing is saved. The user sees a "not scheduled" message and the
            // caller gets false.
            if (visitItems.Count() == 0)
            {
                // `Dispatcher.Invoke` runs the dialog on the UI thread and waits for it to close
                // before returning.
                Application.Current.Dispatcher.Invoke(() => { new MessageDialog(windowManager.ProgramUI.CircuitOverseerVisitNotScheduled, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                return false;
            }
            else
            {
                // Progress is reset and then advanced by an equal share per activity. With 8
                // activities each share is 12.5, so the value reaches 100 after the last one.
                windowManager.WaitingProgressPercent = 0;
                double percentLeftPerActivity = 100d / visitItems.Count();

                // These seed values let the first loop pass compare against itself. The explicit
                // `First()` check in the condition covers that first item anyway.
                DateTime currentDate = visitItems.First().DateAndTime;
                COVisitTimeCategories currentTimeCategory = visitItems.First().TimeCategory;

                foreach (var visitItem in visitItems)
                {
                    windowManager.WaitingProgressPercent += percentLeftPerActivity;

                    // Column = day offset from the visit start, plus one, so column 0 is never
                    // written. Example: start on the 10th, activity on the 12th gives (12−10)+1 =
                    // 3. A visit longer than the template's day columns indexes past the table and
                    // fails into the general catch.
                    int columnIndex = (visitItem.DateAndTime.Date - circuitOverseerVisitEvent.StartDate.Value.Date).Days + 1;
                    // Row = `TimeCategory` enum value plus one, which skips header row 0. The
                    // template needs a row for every category value.
                    int rowIndex = ((int)visitItem.TimeCategory) + 1;

                    // Create dynamic paragraphs structures
                    if (visitItem == visitItems.First() || currentDate.Date != visitItem.DateAndTime.Date || currentTimeCategory != visitItem.TimeCategory)
                    {
                        // This branch runs when the activity starts a new cell, meaning its date
                        // or time category differs from the previous item. It overwrites the
                        // cell's first paragraph. Later items in the same cell take the else
                        // branch and append paragraphs. Because only the previous item is
                        // compared, a cell is overwritten again if its activities are not
                        // consecutive in time order.
                        string dateAndTimeString = "";

                        // A "no arrangements" entry shows only that label, with no time.
                        if (visitItem.Type == COVisitActivityTypes.NoArrangements)
                            dateAndTimeString = windowManager.CongregationLanguageUI.NoArrangements;
                        else
                        {
                            dateAndTimeString = visitItem.DateAndTime.ToString(windowManager.Settings.TimeFormat, windowManager.CongregationLanguageCultureInfo) + "\n";

                            // The localized name lists are indexed by enum value, so their order
                            // must match the enums. An index past the end gives null, which
                            // concatenates as an empty string. Meal and Other entries show only
                            // the time.
                            if (visitItem.Type == COVisitActivityTypes.Meeting)
                                dateAndTimeString += windowManager.CongregationLanguageUI.COVisitMeetingTypes.ElementAtOrDefault((int)visitItem.MeetingType);
                            else if (visitItem.Type != COVisitActivityTypes.Meal && visitItem.Type != COVisitActivityTypes.Other)
                                dateAndTimeString += windowManager.CongregationLanguageUI.COVisitActivitiesList.ElementAtOrDefault((int)visitItem.Type);
                        }

                        // The template cell must already hold at least one paragraph. Setting
                        // `Text` replaces whatever placeholder text it held.
                        table.Rows[rowIndex].Cells[columnIndex].Paragraphs[0].Text = dateAndTimeString;
                    }
                    else
                    {
                        // A further activity in an already started cell gets its own left-aligned,
                        // bold paragraph. The leading spaces indent it slightly.
                        var dateAndTimeParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                        dateAndTimeParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        string dateAndTimeString = " " + visitItem.DateAndTime.ToString(windowManager.Settings.TimeFormat, windowManager.CongregationLanguageCultureInfo) + "\n";

                        if (visitItem.Type == COVisitActivityTypes.Meeting)
                            dateAndTimeString += " " + windowManager.CongregationLanguageUI.COVisitMeetingTypes.ElementAtOrDefault((int)visitItem.MeetingType);
                        else if (visitItem.Type != COVisitActivityTypes.Meal && visitItem.Type != COVisitActivityTypes.Other)
                            dateAndTimeString += windowManager.CongregationLanguageUI.COVisitActivitiesList.ElementAtOrDefault((int)visitItem.Type);

                        // `AppendTextToParagraph` can return null, so formatting is applied only
                        // when a text range came back. The same guard is repeated for every append
                        // below.
                        var dateAndTimeParagraphText = HelperMethods.AppendTextToParagraph(dateAndTimeParagraph, dateAndTimeString);

                        if (dateAndTimeParagraphText != null)
                            dateAndTimeParagraphText.CharacterFormat.Bold = true;
                    }

                    // The full date and time is stored, but only its date part and the category
                    // take part in the next comparison.
                    currentDate = visitItem.DateAndTime;
                    currentTimeCategory = visitItem.TimeCategory;

                    // A "no arrangements" entry gets no location, people or notes.
                    if (visitItem.Type != COVisitActivityTypes.NoArrangements)
                    {
                        // A `LocationID` of 0 means no location. Shepherding entries never show
                        // one, even when one is set.
                        if (visitItem.LocationID != 0 && visitItem.Type != COVisitActivityTypes.Shepherding)
                        {
                            var locationParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                            locationParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            // The address is added to the location text only when the caller asked
                            // for addresses.
                            locationParagraph.Text = windowManager.GetLocationDisplayText(visitItem.LocationID, includeAddressesInDocument);
                        }

                        // Field service lists the overseer's partners and his wife's partners.
                        // Each group gets an underlined heading paragraph, then a paragraph with
                        // the comma-joined names. A group with no names adds nothing.
                        if (visitItem.Type == COVisitActivityTypes.FieldService)
                        {
                            string publishersString = string.Empty;
                            // Every label is followed by ", " and `TrimEnd` removes the trailing
                            // separator. IDs 5 and 9 give "A, B, " and then "A, B". `TrimEnd`
                            // would also strip commas or spaces at the end of the last label
                            // itself.
                            foreach (var COPartnerID in visitItem.COPartnersIDs)
                                publishersString += windowManager.GetPersonLabel(COPartnerID, uiBackground, false) + ", ";
                            publishersString = publishersString.TrimEnd(new char[] { ',', ' ' });
                            // When there are no IDs, or all labels are blank, the string is empty
                            // and neither the heading nor the names are added.
                            if (!string.IsNullOrWhiteSpace(publishersString))
                            {
                                var publishersParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                                publishersParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                                var paragraphText = HelperMethods.AppendTextToParagraph(publishersParagraph, windowManager.CongregationLanguageUI.COPartner);
                                if (paragraphText != null)
                                    paragraphText.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;

                                publishersParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                                publishersParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                publishersParagraph.Text = publishersString;
                            }

                            // Same build-and-trim as the partner list, using `COWifePartnersIDs`
                            // and the wife-partner heading.
                            string wifePartnersString = string.Empty;
                            foreach (var COWifePartnerID in visitItem.COWifePartnersIDs)
                                wifePartnersString += windowManager.GetPersonLabel(COWifePartnerID, uiBackground, false) + ", ";
                            wifePartnersString = wifePartnersString.TrimEnd(new char[] { ',', ' ' });
                            if (!string.IsNullOrWhiteSpace(wifePartnersString))
                            {
                                var publishersParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                                publishersParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                                var paragraphText = HelperMethods.AppendTextToParagraph(publishersParagraph, windowManager.CongregationLanguageUI.COWifePartner);
                                if (paragraphText != null)
                                    paragraphText.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;

                                publishersParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                                publishersParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                publishersParagraph.Text = wifePartnersString;
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Shepherding && visitItem.COPartnersIDs.Count > 0)
                        {
                            // Only the first partner ID is shown for shepherding. The enclosing
                            // condition guarantees there is at least one.
                            var publisherParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                            publisherParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            publisherParagraph.Text = windowManager.GetPersonLabel(visitItem.COPartnersIDs.FirstOrDefault(), uiBackground, false);
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Meal)
                        {
                            // The meal host is found by `PublisherID` through
                            // `MatchesPersonIDOrID`. When no person matches, the meal shows only
                            // its time line.
                            var personAtVisit = windowManager.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(visitItem.PublisherID));

                            if (personAtVisit != null)
                            {
                                var publishersParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                                publishersParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                                string nameString = personAtVisit.DisplayName;
                                // With addresses enabled the host's address follows the name,
                                // separated by a comma.
                                if (includeAddressesInDocument)
                                    nameString += ", " + windowManager.GetPersonAddress(personAtVisit);

                                HelperMethods.AppendTextToParagraph(publishersParagraph, nameString);
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Meeting)
                        {
                            // This paragraph is added before it is known whether any schedule text
                            // exists. A midweek meeting with no matching schedule therefore leaves
                            // an empty paragraph in the cell.
                            var meetingParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                            meetingParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                            if (visitItem.MeetingType == COVisitMeetingTypes.LifeAndMinistryMeeting)
                            {
                                // A Sunday date is moved one day forward before the Monday lookup,
                                // so it is matched with the schedule of the week starting the next
                                // day. Any other day is looked up as is.
                                DateTime weekDate = visitItem.DateAndTime.DayOfWeek != DayOfWeek.Sunday ? visitItem.DateAndTime : visitItem.DateAndTime.AddDays(1);
                                DateTime mondayDate = HelperMethods.GetMondayOfWeek(weekDate);
                                // A schedule matches only when both its Monday date and the
                                // event's language group agree.
                                var schedule = windowManager.CLMSchedulesList.FirstOrDefault(a => a.Date.Date == mondayDate.Date && a.LanguageGroupID == circuitOverseerVisitEvent.LanguageGroupID);

                                if (schedule != null)
                                    HelperMethods.AppendTextToParagraph(meetingParagraph, $"{windowManager.CongregationLanguageUI.ServiceTalk}: {schedule.CBSDescription}");
                            }
                            else if (visitItem.MeetingType == COVisitMeetingTypes.WeekendMeeting)
                            {
                                // The weekend schedule is matched by the Saturday of the
                                // activity's week and by language group. It may be null.
                                DateTime saturdayDate = HelperMethods.GetSaturdayOfWeek(visitItem.DateAndTime);
                                var schedule = windowManager.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == saturdayDate.Date && a.LanguageGroupID == circuitOverseerVisitEvent.LanguageGroupID);

                                // When no schedule exists, the text is still written. The service
                                // talk theme comes out empty and the closing song as 0. The public
                                // talk line comes from `GetOutlineDisplayText` for the Saturday
                                // regardless of the schedule.
                                HelperMethods.AppendTextToParagraph(meetingParagraph, $"{windowManager.CongregationLanguageUI.PublicTalk}: {windowManager.GetOutlineDisplayText(saturdayDate, null, true, false)}\n{windowManager.CongregationLanguageUI.ServiceTalk}: {schedule?.ServiceTalkTheme}\n{windowManager.CongregationLanguageUI.ClosingSong}: {schedule?.ClosingSong ?? 0}.");
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Other)
                        {
                            // "Other" entries show the person given by `PublisherID`, using the
                            // caller's name format.
                            var publisherParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                            publisherParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            publisherParagraph.Text = windowManager.GetPersonLabel(visitItem.PublisherID, uiBackground, false);
                        }

                        // Notes are added in italics for every type except shepherding.
                        if (visitItem.Type != COVisitActivityTypes.Shepherding && (visitItem.Notes != string.Empty))
                        {
                            var notesParagraph = table.Rows[rowIndex].Cells[columnIndex].AddParagraph();
                            notesParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                            var notesParagraphText = HelperMethods.AppendTextToParagraph(notesParagraph, visitItem.Notes);
                            if (notesParagraphText != null)
                                notesParagraphText.CharacterFormat.Italic = true;
                        }
                    }
                }

                // The lazy pattern removes each `{…}` separately, so "{a} x {b}" leaves " x ". It
                // runs after all cell text has been written, so braces inside names, locations or
                // notes are removed as well.
                Regex regex = new Regex(@"\{.*?\}");     // remove unused template elements
                wordDoc.Replace(regex, string.Empty);

                // save file
                if (fileFormat == ExportFormat.Word)
                    wordDoc.SaveToFile(newFilePath, FileFormat.Docx);
                else if (fileFormat == ExportFormat.PDF)
                    wordDoc.SaveToFile(newFilePath, FileFormat.PDF);
                else if (fileFormat == ExportFormat.XPS)
                    wordDoc.SaveToFile(newFilePath, FileFormat.XPS);
                else if (fileFormat == ExportFormat.Image)
                {
                    // Image export renders only the first page as a bitmap and saves it as PNG.
                    // Later pages are not saved.
                    Image image = wordDoc.SaveToImages(0, ImageType.Bitmap);
                    image.Save(newFilePath, System.Drawing.Imaging.ImageFormat.Png);
                }

                // This line is reached for any format. If `fileFormat` matches none of the
                // branches, nothing is written but the method still returns true.
                wordDoc.Close();

                return true;
            }
        }
        catch (IOException)
        {
            // Any IOException lands here, whether from loading the template or saving the output,
            // and is shown as the "file exists, please close it" message.
            Application.Current.Dispatcher.Invoke(() => { new MessageDialog(windowManager.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
            return false;
        }
        catch (Exception ex)
        {
            // The stack trace is built with file information. Its last frame is the outermost
            // frame recorded for the exception, which is this method. Its line number is 0 when no
            // debug symbols are present.
            var st = new StackTrace(ex, true);
            var line = st.GetFrame(st.FrameCount - 1).GetFileLineNumber();

            // The message shows that line number and the full exception text in an error window on
            // the UI thread.
            Application.Current.Dispatcher.Invoke(() => { new ErrorMessageWindow("Error: Please take a screenshot and send the developer the following information" + Environment.NewLine + line.ToString() + Environment.NewLine + ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
            return false;
        }
    }

    /// <summary>
    /// Builds the list version. Each date becomes a bold heading, followed by one paragraph per
    /// activity, written into the template's second section. Tokens, filtering and saving are the
    /// same as in the table export. Every exception goes to `ReportException` and the method
    /// returns false.
    /// </summary>
    public bool FillVisitScheduleList(CongregationEvent circuitOverseerVisitEvent, bool includeAddressesInDocument, NameFormat uiBackground, string oldFilePath, string newFilePath, ExportFormat fileFormat)
    {
        try
        {
            wordDoc = new Document();
            wordDoc.LoadFromFile(oldFilePath);

            HelperMethods.ReplaceDocumentText(wordDoc, "{circuitOverseerVisitSchedule}", windowManager.CongregationLanguageUI.CircuitOverseerVisitSchedule);
            HelperMethods.ReplaceDocumentText(wordDoc, "{congregationName}", windowManager.Congregation.Name);
            HelperMethods.ReplaceDocumentText(wordDoc, "{COName}", circuitOverseerVisitEvent.COName);

            var dateRangeString = HelperMethods.GetDateRangeString(circuitOverseerVisitEvent.StartDate.Value, circuitOverseerVisitEvent.EndDate.Value,
                windowManager.Settings.DateRangeFormat, windowManager.CongregationLanguageCultureInfo, false, false);

            HelperMethods.ReplaceDocumentText(wordDoc, "{stardEndDates}", dateRangeString);

            HelperMethods.ReplaceDocumentText(wordDoc, "{printDate}", $"{windowManager.CongregationLanguageUI.Printed}: {DateTime.Now.ToString(windowManager.Settings.DateFormat)}");

            // The template must have a second section whose first paragraph exists. The first date
            // heading is written into that paragraph rather than into a new one.
            var summaryInfoParagraph = wordDoc.Sections[1].Paragraphs[0];

            // This flag makes only the first date heading reuse the template paragraph. Every
            // later heading adds a new paragraph.
            bool firstParagraph = true;

            var visitItems = windowManager.COVisitActivitiesList.Where(a => a.EventID == circuitOverseerVisitEvent.ID && a.DateAndTime.Date >= circuitOverseerVisitEvent.StartDate.Value.Date && a.DateAndTime.Date <= circuitOverseerVisitEvent.EndDate.Value.Date).OrderBy(a => a.DateAndTime);

            if (visitItems.Count() == 0)
            {
                Application.Current.Dispatcher.Invoke(() => { new MessageDialog(windowManager.ProgramUI.CircuitOverseerVisitNotScheduled, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                return false;
            }
            else
            {
                windowManager.WaitingProgressPercent = 0;
                // Integer division truncates. With 3 activities each step is 33 and the bar ends
                // at 99. With more than 100 activities each step is 0 and the bar never moves.
                int percentLeftPerActivity = 100 / visitItems.Count();

                DateTime currentDate = visitItems.First().DateAndTime;

                foreach (var visitItem in visitItems)
                {
                    windowManager.WaitingProgressPercent += percentLeftPerActivity;

                    // A new date starts a heading paragraph. That activity's text is then appended
                    // to the same paragraph after the heading, while further activities on the
                    // same date each get a fresh paragraph.
                    if (visitItem == visitItems.First() || currentDate.Date != visitItem.DateAndTime.Date)
                    {
                        if (firstParagraph)
                        {
                            firstParagraph = false;

                            summaryInfoParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            // The heading uses a fixed pattern in the congregation culture, not
                            // the date format from settings. For example, it shows the weekday, "
                            // - ", two-digit day, month name and year, followed by a colon.
                            var dateText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, visitItem.DateAndTime.ToString("dddd - dd MMMM yyyy", windowManager.CongregationLanguageCultureInfo) + ":");
                            if (dateText != null)
                            {
                                dateText.CharacterFormat.Bold = true;
                                dateText.CharacterFormat.FontSize = 14;
                            }
                        }
                        else
                        {
                            // Later headings start with a line break, which leaves a blank line
                            // between date groups.
                            summaryInfoParagraph = wordDoc.Sections[1].AddParagraph();
                            summaryInfoParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            var dateText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, $"\n{visitItem.DateAndTime.ToString("dddd - dd MMMM yyyy", windowManager.CongregationLanguageCultureInfo)}:");
                            if (dateText != null)
                            {
                                dateText.CharacterFormat.Bold = true;
                                dateText.CharacterFormat.FontSize = 14;
                            }
                        }
                    }
                    else
                    {
                        // Same date as the previous activity: a new, unformatted paragraph
                        // receives this activity's text.
                        summaryInfoParagraph = wordDoc.Sections[1].AddParagraph();
                    }

                    currentDate = visitItem.DateAndTime;

                    // `locationString` stays empty unless a matching location is found. It is
                    // still appended, as an empty run, just below.
                    string timeString = string.Empty;
                    string locationString = string.Empty;

                    if (visitItem.Type == COVisitActivityTypes.NoArrangements)
                    {
                        // A "no arrangements" entry shows its time-category name in bold at size
                        // 12, then the label after a tab at size 11.
                        var par2RangeWithSpecialText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, windowManager.CongregationLanguageUI.COVisitTimeCategories.ElementAtOrDefault((int)visitItem.TimeCategory));
                        if (par2RangeWithSpecialText != null)
                        {
                            par2RangeWithSpecialText.CharacterFormat.Bold = true;
                            par2RangeWithSpecialText.CharacterFormat.FontSize = 12;
                        }

                        var par2RangeWithSpecialText2 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + windowManager.CongregationLanguageUI.NoArrangements);
                        if (par2RangeWithSpecialText2 != null)
                        {
                            par2RangeWithSpecialText2.CharacterFormat.Bold = false;
                            par2RangeWithSpecialText2.CharacterFormat.FontSize = 11;
                        }
                    }
                    else
                    {
                        // Unlike the table export, Meal entries here do get the activity type
                        // name. Only Other is left with the bare time.
                        timeString = visitItem.DateAndTime.ToString(windowManager.Settings.TimeFormat, windowManager.CongregationLanguageCultureInfo) + "\n";

                        if (visitItem.Type == COVisitActivityTypes.Meeting)
                            timeString += windowManager.CongregationLanguageUI.COVisitMeetingTypes.ElementAtOrDefault((int)visitItem.MeetingType);
                        else if (visitItem.Type != COVisitActivityTypes.Other)
                            timeString += windowManager.CongregationLanguageUI.COVisitActivitiesList.ElementAtOrDefault((int)visitItem.Type);

                        var par2RangeWithSpecialText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, timeString);
                        if (par2RangeWithSpecialText != null)
                        {
                            par2RangeWithSpecialText.CharacterFormat.Bold = true;
                            par2RangeWithSpecialText.CharacterFormat.FontSize = 12;
                        }

                        // The location is looked up directly in `FieldServiceLocationsList`, not
                        // through `GetLocationDisplayText`. An unknown ID leaves the location
                        // empty.
                        if (visitItem.LocationID != 0 && visitItem.Type != COVisitActivityTypes.Shepherding)
                        {
                            var location = windowManager.FieldServiceLocationsList.FirstOrDefault(a => a.ID == visitItem.LocationID);
                            if (location != null)
                            {
                                locationString = "\t" + location.Name;
                                if (includeAddressesInDocument)
                                    locationString += ", " + location.Address;
                            }
                        }

                        var par2RangeWithSpecialText2 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, locationString);
                        if (par2RangeWithSpecialText2 != null)
                        {
                            par2RangeWithSpecialText2.CharacterFormat.Bold = false;
                            par2RangeWithSpecialText2.CharacterFormat.FontSize = 11;
                        }

                        // Partners and wife partners are appended inline after tabs. The heading
                        // is underlined and the names are explicitly not underlined, so the
                        // underline does not carry over.
                        if (visitItem.Type == COVisitActivityTypes.FieldService)
                        {
                            string publishersString = string.Empty;
                            foreach (var COPartnerID in visitItem.COPartnersIDs)
                                publishersString += windowManager.GetPersonLabel(COPartnerID, uiBackground, false) + ", ";
                            // Same trim as in the table export: "A, B, " becomes "A, B".
                            publishersString = publishersString.TrimEnd(new char[] { ',', ' ' });
                            if (!string.IsNullOrWhiteSpace(publishersString))
                            {
                                par2RangeWithSpecialText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + windowManager.CongregationLanguageUI.COPartner + ": ");
                                if (par2RangeWithSpecialText != null)
                                    par2RangeWithSpecialText.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;

                                par2RangeWithSpecialText2 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, " " + publishersString);
                                if (par2RangeWithSpecialText2 != null)
                                    par2RangeWithSpecialText2.CharacterFormat.UnderlineStyle = UnderlineStyle.None;
                            }

                            string wifePartnersString = string.Empty;
                            foreach (var COWifePartnerID in visitItem.COWifePartnersIDs)
                                wifePartnersString += windowManager.GetPersonLabel(COWifePartnerID, uiBackground, false) + ", ";
                            wifePartnersString = wifePartnersString.TrimEnd(new char[] { ',', ' ' });
                            if (!string.IsNullOrWhiteSpace(wifePartnersString))
                            {
                                par2RangeWithSpecialText = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + windowManager.CongregationLanguageUI.COWifePartner + ": ");
                                if (par2RangeWithSpecialText != null)
                                    par2RangeWithSpecialText.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;

                                par2RangeWithSpecialText2 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, " " + wifePartnersString);
                                if (par2RangeWithSpecialText2 != null)
                                    par2RangeWithSpecialText2.CharacterFormat.UnderlineStyle = UnderlineStyle.None;
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Shepherding && visitItem.COPartnersIDs.Count > 0)
                        {
                            // Only the first partner is listed for shepherding. The enclosing
                            // condition guarantees at least one ID.
                            var par2RangeWithSpecialText3 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + windowManager.GetPersonLabel(visitItem.COPartnersIDs.FirstOrDefault(), uiBackground, false));
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Meal)
                        {
                            // Same host lookup as the table export. The address is tab-separated
                            // here instead of comma-separated.
                            var personAtVisit = windowManager.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(visitItem.PublisherID));

                            if (personAtVisit != null)
                            {
                                string nameString = personAtVisit.DisplayName;
                                if (includeAddressesInDocument)
                                    nameString += "\t" + windowManager.GetPersonAddress(personAtVisit);

                                var par2RangeWithSpecialText3 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + nameString);
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Meeting)
                        {
                            if (visitItem.MeetingType == COVisitMeetingTypes.LifeAndMinistryMeeting)
                            {
                                // A Sunday date is moved to the following Monday before the week's
                                // midweek schedule is looked up.
                                DateTime weekDate = visitItem.DateAndTime.DayOfWeek != DayOfWeek.Sunday ? visitItem.DateAndTime : visitItem.DateAndTime.AddDays(1);
                                DateTime mondayDate = HelperMethods.GetMondayOfWeek(weekDate);
                                var schedule = windowManager.CLMSchedulesList.FirstOrDefault(a => a.Date.Date == mondayDate.Date && a.LanguageGroupID == circuitOverseerVisitEvent.LanguageGroupID);

                                if (schedule != null)
                                    HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + $"{windowManager.CongregationLanguageUI.ServiceTalk}: {schedule.CBSDescription}");
                            }
                            else if (visitItem.MeetingType == COVisitMeetingTypes.WeekendMeeting)
                            {
                                DateTime saturdayDate = HelperMethods.GetSaturdayOfWeek(visitItem.DateAndTime);
                                var schedule = windowManager.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == saturdayDate.Date && a.LanguageGroupID == circuitOverseerVisitEvent.LanguageGroupID);

                                // The public talk, service talk and closing song are joined with
                                // tabs on one line. A missing schedule gives an empty theme and
                                // song 0.
                                HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + $"{windowManager.CongregationLanguageUI.PublicTalk}: {windowManager.GetOutlineDisplayText(saturdayDate, null, true, false)}" + "\t" + $"{windowManager.CongregationLanguageUI.ServiceTalk}: {schedule?.ServiceTalkTheme}" + "\t" + $"{windowManager.CongregationLanguageUI.ClosingSong}: {schedule?.ClosingSong ?? 0}.");
                            }
                        }
                        else if (visitItem.Type == COVisitActivityTypes.Other)
                        {
                            // "Other" entries list the person given by `PublisherID` after a tab.
                            var par2RangeWithSpecialText3 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + windowManager.GetPersonLabel(visitItem.PublisherID, uiBackground, false));
                        }

                        if (visitItem.Type != COVisitActivityTypes.Shepherding && (visitItem.Notes != string.Empty))
                        {
                            // Notes go in italics after a tab. Shepherding entries never show
                            // notes.
                            var par2RangeWithSpecialText3 = HelperMethods.AppendTextToParagraph(summaryInfoParagraph, "\t" + visitItem.Notes);
                            if (par2RangeWithSpecialText3 != null)
                                par2RangeWithSpecialText3.CharacterFormat.Italic = true;
                        }
                    }
                }

                // Runs last, so it removes any leftover template tokens and also any `{…}` text
                // that came from user data.
                Regex regex = new Regex(@"\{.*?\}");     // remove unused template elements
                wordDoc.Replace(regex, string.Empty);

                // save file
                if (fileFormat == ExportFormat.Word)
                    wordDoc.SaveToFile(newFilePath, FileFormat.Docx);
                else if (fileFormat == ExportFormat.PDF)
                    wordDoc.SaveToFile(newFilePath, FileFormat.PDF);
                else if (fileFormat == ExportFormat.XPS)
                    wordDoc.SaveToFile(newFilePath, FileFormat.XPS);
                else if (fileFormat == ExportFormat.Image)
                {
                    // Only the first page is exported as a PNG.
                    Image image = wordDoc.SaveToImages(0, ImageType.Bitmap);
                    image.Save(newFilePath, System.Drawing.Imaging.ImageFormat.Png);
                }

                wordDoc.Close();

                return true;
            }
        }
        catch (Exception exp)
        {
            // Unlike the table export, IOException gets no separate message here. All failures are
            // passed to `ReportException`.
            HelperMethods.ReportException(exp, windowManager.ProgramUI);
            return false;
        }
    }
}
