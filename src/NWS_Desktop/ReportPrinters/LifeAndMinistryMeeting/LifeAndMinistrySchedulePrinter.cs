/*
 * Builds a midweek meeting schedule document from a Word template and saves it as Word, PDF, XPS
 * or a PNG image. SaveSchedule first resolves the language group and its texts, culture, songs and
 * bracket style, and picks a template variant. It loads the template and fills the header
 * placeholders. Each week then fills the placeholders for its page slot, or removes that slot's
 * table when the week has no meeting, and drops table rows for parts that are absent. A fresh
 * template copy is appended whenever a page's slots are used up. Afterwards it trims unused
 * trailing tables, erases leftover placeholders, writes the file and returns a success flag with
 * the keys of everyone who holds a part.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting
{
    /// <summary>
    /// Keeps the working document, the resolved group and the assignee list in fields that each
    /// SaveSchedule call sets again before using them.
    /// </summary>
    internal class LifeAndMinistrySchedulePrinter
    {
        #region Fields
        /// <summary>
        /// Source of everything read here (congregation, language resources, schedules, events,
        /// assignments, templates and settings) and the target of the progress percentage this
        /// class updates.
        /// </summary>
        private readonly NWSDataObject _brilevioDataObject;
        /// <summary>
        /// Keys of assigned people, each built as congregation ID, a dash, then person ID. The list
        /// is recreated on each call once the early checks pass, and it is returned in the tuple.
        /// </summary>
        List<string> personsWithPart;
        /// <summary>
        /// Document being built. It starts as the loaded template and grows by one appended
        /// template copy for each further page.
        /// </summary>
        Document templateDocument;
        /// <summary>
        /// Group whose schedules are printed. An ID above zero selects the group's own language
        /// resources and name; otherwise the congregation's defaults stay in use.
        /// </summary>
        OtherGroup LanguageGroup;
        #endregion

        /// <summary>
        /// Only stores the data object; all document work happens in SaveSchedule.
        /// </summary>
        public LifeAndMinistrySchedulePrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }
        #region Methods
        /// <summary>
        /// Returns (true, persons) once the file has been written. It returns (false, empty list)
        /// when none of the requested weeks has a schedule for the group, and false after any
        /// exception, which is reported rather than thrown. The weeks are printed in the order
        /// given, and the first week also sets the month header, so the list must not be empty.
        /// </summary>
        public (bool success, List<string> persons) SaveSchedule(OtherGroup selectedLanguageGroup, List<Week> weeks, NameFormats nameFormat, ReportTemplate template, string outputFile, ExportFormat fileFormat)
        {
            // Everything from group resolution to saving runs inside this try, so a failure at any
            // step ends in the catch below instead of reaching the caller.
            try
            {
                // A null selection falls back to the first midweek language group held by the data
                // object; the rest of the method reads LanguageGroup.ID directly.
                LanguageGroup = selectedLanguageGroup ?? _brilevioDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();

                // Defaults come from the congregation: UI texts, culture for date formatting, song
                // list and language code.
                ProgramUI selectedUI = _brilevioDataObject.CongregationLanguageUI;
                System.Globalization.CultureInfo selectedLanguageInformation = _brilevioDataObject.CongregationLanguageCultureInfo;
                List<Song> languageSongs = _brilevioDataObject.CongregationLanguageSongs;
                string languageCode = _brilevioDataObject.Congregation.LanguageCode;
                // A positive group ID swaps all four defaults for the group's own values, so every
                // label, date, song title and bracket style below follows the group's language.
                if (LanguageGroup.ID > 0)
                {
                    selectedUI = LanguageGroup.LanguageUI;
                    selectedLanguageInformation = LanguageGroup.LanguageCultureInfo;
                    languageSongs = LanguageGroup.LanguageSongs;
                    languageCode = LanguageGroup.LanguageCode;
                }
                // Every minutes suffix is wrapped in this pair. For example, a four-minute reading
                // prints as the title, then " (4 ", the minutes abbreviation and ")".
                string startBracket = " (";
                string endBracket = ")";
                // For language codes A and PR the pair becomes ": " and an empty string, so the
                // same reading prints as the title followed by ": 4 " and the abbreviation.
                if (languageCode == "A" || languageCode == "PR")
                {
                    startBracket = ": ";
                    endBracket = "";
                }
                // From here on, the layout is recognised only by substrings of this path, such as
                // Simple, Shades, Landscape, 1 Week, 2 Weeks, 4 Weeks, S-140 and Alternate.
                string licenceBackgroundPath = "";
                // Lazily filtered: schedules whose date matches any requested week and whose group
                // ID equals the resolved group's. The query runs again at each Any or Count call;
                // it only chooses the template variant and decides the early exit, while the loop
                // looks each week's schedule up again.
                IEnumerable<CLMSchedule> CLMSchedules = _brilevioDataObject.CLMSchedulesList.Where(x => weeks.Any(y => x.Date.Date == y.Date.Date) && x.LanguageGroupID == LanguageGroup.ID);
                // Simple and Shades templates exist in variants told apart by Multiple, matched on
                // the same Type and Name as the chosen template. Other templates are used exactly
                // as given.
                if (template.FilePath.Contains("Simple") || template.FilePath.Contains("Shades"))
                {
                    // A single selected week with SchoolsThisWeek equal to 2 is enough to switch
                    // the whole document to the two-school variant.
                    if (CLMSchedules.Any(x => x.SchoolsThisWeek == 2))
                    {
                        // When no variant with the wanted Multiple exists, the null-conditional
                        // chain falls back to the chosen template's own path.
                        licenceBackgroundPath = _brilevioDataObject.Templates.FirstOrDefault(x => x.Type == template.Type && x.Name == template.Name && x.Multiple == 2)?.FilePath ?? template.FilePath;
                    }
                    else
                    {
                        licenceBackgroundPath = _brilevioDataObject.Templates.FirstOrDefault(x => x.Type == template.Type && x.Name == template.Name && x.Multiple == 1)?.FilePath ?? template.FilePath;
                    }
                }
                else
                {
                    licenceBackgroundPath = template.FilePath;
                }

                // Recreated before the emptiness check, so even the early false result carries a
                // fresh empty list.
                personsWithPart = new List<string>();

                // No schedule for any requested week: nothing is loaded or written.
                if (CLMSchedules.Count() == 0)
                {
                    return (false, personsWithPart);
                }
                // The template is loaded once here; later pages are appended from the same path
                // inside the loop.
                templateDocument = new Document();
                templateDocument.LoadFromFile(licenceBackgroundPath);
                // The first page's header is filled here. Each appended page brings its own copies
                // of these placeholders, and the loop fills them the same way.
                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", selectedUI.MidweekMeetingSchedule);

                // The congregation-name slot shows the language group's name for a positive group
                // ID, and the congregation's name otherwise.
                if (LanguageGroup.ID > 0)
                {
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                }
                // The month header always uses the first week's date in the chosen culture. The
                // "MMMM yyyy" format gives the full month name and a four-digit year, and every
                // later page repeats this same month.
                templateDocument.Replace("<MONTH>", weeks.First().Date.ToString("MMMM yyyy", selectedLanguageInformation), true, true);
                // The printed stamp is the UI word for printed, a space, and the current date in
                // the settings' short date format.
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", selectedUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.ShortDateFormat));
                // Progress rises by an equal share per week. Four weeks add 25 each and end at
                // 100; three weeks add about 33.3 each.
                _brilevioDataObject.WaitingProgressPercent = 0;
                double progress = 100d / weeks.Count();
                // printCounter is the index of the section being filled, starting at section 0. It
                // rises by one with each appended page.
                int printCounter = 0;
                // counter is the week's slot on the current page, starting at 1, and forms the W1,
                // W2 and later suffixes of every per-week placeholder name.
                int counter = 1;
                // waitingWeek is the index of the current week's table within the section. It
                // starts at 1, so table 0 is never touched as a week table.
                int waitingWeek = 1;

                foreach (Week week in weeks)
                {
                    _brilevioDataObject.WaitingProgressPercent = _brilevioDataObject.WaitingProgressPercent + progress;
                    // When a page is full, slot and table index return to 1: after one week for 1
                    // Week paths, after two for 2 Weeks and S-140, and after four for 4 Weeks.
                    // Paths matching none of these, such as Alternate, never reset and keep every
                    // week on one page. Example with 2 Weeks and five weeks: counter runs 1, 2, 1,
                    // 2, 1, so new pages start at the third and fifth week.
                    if (counter > 1 && licenceBackgroundPath.Contains("1 Week"))
                    {
                        counter = 1;
                        waitingWeek = 1;
                    }
                    else if (counter > 2 && (licenceBackgroundPath.Contains("2 Weeks") || licenceBackgroundPath.Contains("S-140")))
                    {
                        counter = 1;
                        waitingWeek = 1;
                    }
                    else if (counter > 4 && licenceBackgroundPath.Contains("4 Weeks"))
                    {
                        counter = 1;
                        waitingWeek = 1;
                    }
                    // A page is appended whenever the slot is back at 1 after the first week.
                    // Using printCounter as the section index relies on each appended copy adding
                    // exactly one section.
                    if (week != weeks.First() && counter == 1)
                    {
                        // The same file the first page came from is appended as Docx, so the new
                        // page has the same tables and placeholders.
                        templateDocument.InsertTextFromFile(licenceBackgroundPath, FileFormat.Docx);
                        printCounter++;
                        // The new page's header is filled just like the first page, including the
                        // first week's month.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", selectedUI.MidweekMeetingSchedule);
                        if (LanguageGroup.ID > 0)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                        }
                        else
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                        }
                        templateDocument.Replace("<MONTH>", weeks.First().Date.ToString("MMMM yyyy", selectedLanguageInformation), true, true);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", selectedUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.ShortDateFormat));
                    }
                    // The meeting date defaults to the helper's conversion of the week date for
                    // this group; the midweek events below can change it.
                    DateTime thisWeekCongregationDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(week.Date, _brilevioDataObject, LanguageGroup);


                    // Stays null for a normal week. Once set, it marks the week as having no
                    // meeting, and its Name becomes part of the week title.
                    CongregationEvent noMeeting = null;

                    // Looks up the midweek event for this week date and group ID; null when there
                    // is none.
                    CongregationEvent thisWeek = _brilevioDataObject.GetEventThisMidweek(week.Date, LanguageGroup.ID);
                    if (thisWeek != null)
                    {
                        // A NextWeek event moves the date to one day after week.Date. Later, the
                        // same check changes the CBS line and replaces the conductor names.
                        if (thisWeek.Type == EventTypes.NextWeek)
                        {
                            thisWeekCongregationDateTime = week.Date.AddDays(1);
                        }
                        else
                        {
                            // MeetingDayChange takes the event's StartDate when one is set and
                            // otherwise keeps the default date.
                            if (thisWeek.Type == EventTypes.MeetingDayChange)
                            {
                                if (thisWeek.StartDate.HasValue) { thisWeekCongregationDateTime = thisWeek.StartDate.Value; }
                            }
                            else if (thisWeek.Type == EventTypes.Memorial)
                            {
                                noMeeting = thisWeek;
                            }
                            else if (thisWeek.Type == EventTypes.NoMeeting)
                            {
                                noMeeting = thisWeek;
                            }
                        }
                    }

                    // Checks the event on the first Saturday the helper finds from week.Date for
                    // this group.
                    CongregationEvent weekendEvent = HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, HelperMethods.GetNextWeekday(week.Date, DayOfWeek.Saturday), LanguageGroup.ID);
                    if (weekendEvent != null)
                    {
                        // A Convention or Assembly cancels the midweek meeting only when no
                        // midweek event has already done so, so a Memorial or NoMeeting name takes
                        // priority in the title.
                        switch (weekendEvent.Type)
                        {
                            case EventTypes.Convention:
                                if (noMeeting == null) { noMeeting = weekendEvent; }
                                break;
                            case EventTypes.Assembly:
                                if (noMeeting == null) { noMeeting = weekendEvent; }
                                break;
                        }
                    }


                    // Looked up again from the full list, not from CLMSchedules. The first match
                    // on date and group is used, and the result is null when this week has no
                    // schedule.
                    CLMSchedule schedule = _brilevioDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    // Any one of three conditions prints the week as cancelled: no schedule, a
                    // schedule flagged NoMeeting, or a cancelling event. The week's table is
                    // removed, and for most layouts the title reappears as a separate red
                    // paragraph.
                    if (schedule == null || schedule.NoMeeting || noMeeting != null)
                    {
                        // The base title is the meeting date in the settings' date format and the
                        // chosen culture. A missing schedule with no event leaves just this date.
                        string weekTitle = thisWeekCongregationDateTime.ToString(_brilevioDataObject.Settings.DateFormat, selectedLanguageInformation);
                        // The schedule's own flag is checked first, so its UI no-meeting text wins
                        // over an event name when both apply. Either is joined to the date with "
                        // | ".
                        if (schedule != null && schedule.NoMeeting)
                        {
                            weekTitle = weekTitle + " | " + selectedUI.NoMeeting;
                        }
                        else if (noMeeting != null)
                        {
                            weekTitle = weekTitle + " | " + noMeeting.Name;
                        }
                        // The slot's title placeholder is filled before its table is removed.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEK_TITLEW" + counter.ToString() + ">", weekTitle);
                        // 1 Week: the single week table is removed. waitingWeek is not lowered
                        // here because the slot resets on the next week anyway.
                        if (licenceBackgroundPath.Contains("1 Week"))
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(waitingWeek);
                        }
                        else if (licenceBackgroundPath.Contains("2 Weeks") || licenceBackgroundPath.Contains("S-140"))
                        {
                            // 2 Weeks and S-140: removing the table shifts the next week's table
                            // down to this index. Example: if slot 1 is cancelled, table 1 goes,
                            // slot 2's table becomes table 1, and the decrement below plus the
                            // increment at the loop's end keep waitingWeek at 1 for it.
                            templateDocument.Sections[printCounter].Tables.RemoveAt(waitingWeek);
                            // Only the Simple and Shades forms of this layout add the title back
                            // as a paragraph.
                            if (licenceBackgroundPath.Contains("Simple") || licenceBackgroundPath.Contains("Shades"))
                            {
                                // The paragraph holds the title between two line breaks, in red at
                                // 12 points.
                                Paragraph paragraph = new Paragraph(templateDocument);
                                Spire.Doc.Fields.TextRange range = paragraph.AppendText(Environment.NewLine + weekTitle + Environment.NewLine);
                                range.CharacterFormat.TextColor = System.Drawing.Color.Red;
                                range.CharacterFormat.FontSize = 12;
                                // Inserted at paragraph index waitingWeek + 3 of the current
                                // section.
                                templateDocument.Sections[printCounter].Paragraphs.Insert(waitingWeek + 3, paragraph);
                            }
                            waitingWeek--;
                        }
                        else if (licenceBackgroundPath.Contains("4 Weeks") || licenceBackgroundPath.Contains("Alternate"))
                        {
                            // 4 Weeks and Alternate always add the red title paragraph. The
                            // paragraph is inserted at waitingWeek + 3 before the table is removed
                            // and before the index is lowered.
                            Paragraph paragraph = new Paragraph(templateDocument);
                            Spire.Doc.Fields.TextRange range = paragraph.AppendText(Environment.NewLine + weekTitle + Environment.NewLine);
                            range.CharacterFormat.TextColor = System.Drawing.Color.Red;
                            range.CharacterFormat.FontSize = 12;
                            templateDocument.Sections[printCounter].Paragraphs.Insert(waitingWeek + 3, paragraph);
                            templateDocument.Sections[printCounter].Tables.RemoveAt(waitingWeek);
                            // Lowered so that the next week, after the increment at the loop's
                            // end, uses this same index for the table that slid into place.
                            waitingWeek--;
                        }
                    }
                    else
                    {
                        // For a meeting week the title comes in two forms, and each template uses
                        // whichever placeholder it contains. This is the one-line form: date, " |
                        // ", spiritual gems description.
                        templateDocument.Replace("<WEEK_TITLEW" + counter.ToString() + ">", thisWeekCongregationDateTime.ToString(_brilevioDataObject.Settings.DateFormat, selectedLanguageInformation) + " | " + schedule.SpiritualGemsDescription, true, true);
                        // Two-line form: the same date and description separated by a line break
                        // instead of " | ".
                        templateDocument.Replace("<WEEK_TITLE_2L_W" + counter.ToString() + ">", thisWeekCongregationDateTime.ToString(_brilevioDataObject.Settings.DateFormat, selectedLanguageInformation) + Environment.NewLine + schedule.SpiritualGemsDescription, true, true);


                        // Placeholders with a W and slot number only touch the current slot. The
                        // plain labels that follow carry no slot number and are written again for
                        // each meeting week, which also reaches the copies on appended pages.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SCRIPTURESW" + counter.ToString() + ">", schedule.SpiritualGemsDescription);

                        // Example: the part number "2. ", the UI gems label, ": ", then the week's
                        // gems description.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SPIRITUALGEMSW" + counter.ToString() + ">", "2. " + selectedUI.SpiritualGems + ": " + schedule.SpiritualGemsDescription);

                        HelperMethods.ReplaceDocumentText(templateDocument, "<CLM_TITLE>", selectedUI.LifeAndMinistryMeeting);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN>", selectedUI.Chairman);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PRAYER>", selectedUI.Prayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OPENING_PRAYER>", selectedUI.OpeningPrayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CLOSING_PRAYER>", selectedUI.ClosingPrayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_FROM_GODS_WORD>", selectedUI.TreasuresFromGodsWord);
                        // Bible reading is always labelled part 3 with a fixed four minutes, using
                        // the bracket pair chosen for the language. Two placeholder names receive
                        // the same text.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<BIBLEREADING>", "3. " + selectedUI.BibleReading + startBracket + "4 " + selectedUI.MinutesAbbreviation + endBracket);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<READING>", "3. " + selectedUI.BibleReading + startBracket + "4 " + selectedUI.MinutesAbbreviation + endBracket);
                        // Per-slot form without a duration: "3. " followed by the UI Bible reading
                        // label.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<READ_THEMEW" + counter.ToString() + ">", "3. " + selectedUI.BibleReading);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<APPLY_YOURSELF_TO_THE_FIELD_MINISTRY>", selectedUI.ApplyYourselfToTheFieldMinistry);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LIVING_AS_CHRISTIANS>", selectedUI.LivingAsChristians);
                        // The Treasures label gets the part number "1. " in this short
                        // placeholder, while TREASURES_FROM_GODS_WORD above gets the plain label.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES>", "1. " + selectedUI.TreasuresFromGodsWord);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<APPLY>", selectedUI.ApplyYourselfToTheFieldMinistry);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LIVING>", selectedUI.LivingAsChristians);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MAIN_HALL>", selectedUI.MainHall);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_CLASS>", selectedUI.AuxiliaryClassroom);
                        // Classroom labels come from the one UI text with " 1" or " 2" appended.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_CLASS1>", selectedUI.AuxiliaryClassroom + " 1");
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_CLASS2>", selectedUI.AuxiliaryClassroom + " 2");
                        HelperMethods.ReplaceDocumentText(templateDocument, "<COUNSELOR>", selectedUI.Counselor);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<STUDENT>", selectedUI.Student);
                        // Role labels pair two UI words with a slash, for example student and
                        // assistant.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<STUD_ASST>", selectedUI.Student + "/" + selectedUI.AssistantCLM);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTOR_READER>", selectedUI.Conductor + "/" + selectedUI.Reader);
                        // These optional labels are written only when the UI text is not blank.
                        // Otherwise the placeholder stays and is erased by the closing regex.
                        if (!string.IsNullOrWhiteSpace(selectedUI.OpeningCommentsCLM))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<OPENING_COMMENTS>", selectedUI.OpeningCommentsCLM);
                        }
                        if (!string.IsNullOrWhiteSpace(selectedUI.S140ReviewText))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<REVIEW>", selectedUI.S140ReviewText);
                        }
                        if (!string.IsNullOrWhiteSpace(selectedUI.TreasuresFromGodsWordShort))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_SHORT>", selectedUI.TreasuresFromGodsWordShort);
                        }
                        if (!string.IsNullOrWhiteSpace(selectedUI.ApplyYourselfToTheFieldMinistryShort))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<APPLY_SHORT>", selectedUI.ApplyYourselfToTheFieldMinistryShort);
                        }
                        if (!string.IsNullOrWhiteSpace(selectedUI.LivingAsChristians))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LIVING_SHORT>", selectedUI.LivingAsChristians);
                        }
                        if (!string.IsNullOrWhiteSpace(selectedUI.S140TemplateVersion))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TEMPLATE_VERSION>", selectedUI.S140TemplateVersion);
                        }

                        // Each song line is the UI word for song, a space, then the number and
                        // title the data object looks up in this language's song list.
                        templateDocument.Replace("<SONG1W" + counter.ToString() + ">", selectedUI.Song + " " + _brilevioDataObject.GetSongAndTitle(schedule.Song1, languageSongs), true, true);
                        templateDocument.Replace("<SONG2W" + counter.ToString() + ">", selectedUI.Song + " " + _brilevioDataObject.GetSongAndTitle(schedule.Song2, languageSongs), true, true);
                        templateDocument.Replace("<SONG3W" + counter.ToString() + ">", selectedUI.Song + " " + _brilevioDataObject.GetSongAndTitle(schedule.Song3, languageSongs), true, true);
                        // Example: theme T with TreasuresTalkLength 10 prints T, then " (10 ", the
                        // abbreviation and ")" under the default brackets.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_THEMEW" + counter.ToString() + ">", schedule.TreasuresTalkTheme + startBracket + schedule.TreasuresTalkLength.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket);
                        // Gems text: part number 2, the UI label, the description, then the length
                        // in the language's bracket style.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<DIGGING_FOR_SPIRITUAL_GEMSW" + counter.ToString() + ">", "2. " + selectedUI.SpiritualGems + " " + schedule.SpiritualGemsDescription + startBracket + schedule.SpiritualGemsLength.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket);

                        // Each Apply title comes from the data object for this date, part and
                        // group, with the part's length and the abbreviation appended inside the
                        // bracket pair.
                        string applyPartOneTitle = _brilevioDataObject.GetCLMPartTitle(schedule.Date, PartTypes.Apply1, LanguageGroup.ID) + startBracket + schedule.Apply1Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket;
                        string applyPartTwoTitle = _brilevioDataObject.GetCLMPartTitle(schedule.Date, PartTypes.Apply2, LanguageGroup.ID) + startBracket + schedule.Apply2Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket;
                        string applyPartThreeTitle = _brilevioDataObject.GetCLMPartTitle(schedule.Date, PartTypes.Apply3, LanguageGroup.ID) + startBracket + schedule.Apply3Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket;
                        string applyPartFourTitle = _brilevioDataObject.GetCLMPartTitle(schedule.Date, PartTypes.Apply4, LanguageGroup.ID) + startBracket + schedule.Apply4Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket;


                        if (!string.IsNullOrWhiteSpace(applyPartOneTitle))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1W" + counter.ToString() + ">", applyPartOneTitle);
                        }
                        if (!string.IsNullOrWhiteSpace(applyPartTwoTitle))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2W" + counter.ToString() + ">", applyPartTwoTitle);
                        }
                        // Apply 3 and Apply 4 are also skipped when their schedule type is N_A;
                        // their rows are removed further down.
                        if (!string.IsNullOrWhiteSpace(applyPartThreeTitle) && schedule.Apply3Type != (int)ApplySelectionTypes.N_A)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3W" + counter.ToString() + ">", applyPartThreeTitle);
                        }
                        if (!string.IsNullOrWhiteSpace(applyPartFourTitle) && schedule.Apply4Type != (int)ApplySelectionTypes.N_A)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4W" + counter.ToString() + ">", applyPartFourTitle);
                        }
                        // Attendance group for school 1, found by ID. When it exists, it changes
                        // the counselor label here and the counselor cell near the end of the
                        // week.
                        FieldServiceGroup school1Group = _brilevioDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == schedule.School1AttendanceGroupID);
                        if (school1Group != null)
                        {
                            // With a group found, the counselor label becomes the counselor word,
                            // " / " and the attendance word.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR>", selectedUI.AuxiliaryClassroomCounselor + " / " + selectedUI.Attendance);
                        }

                        // On a NextWeek week the CBS slot prints schedule.CBSDescription with a
                        // fixed 30 minutes, and the conductor and reader labels are blanked.
                        if (thisWeek != null && thisWeek.Type == EventTypes.NextWeek)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBSW" + counter.ToString() + ">", schedule.CBSDescription + startBracket + "30" + selectedUI.SPACECHAR + selectedUI.MinutesAbbreviation + endBracket);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<COND_READW" + counter.ToString() + ">", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTORW" + counter.ToString() + ">", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<READERW" + counter.ToString() + ">", "");
                        }
                        else
                        {
                            // Normal weeks print part number, ". ", the CBS label and the length,
                            // e.g. part 7 lasting 30 minutes gives "7. " + label + " (30" +
                            // SPACECHAR + abbreviation + ")", followed by the conductor and reader
                            // labels.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBSW" + counter.ToString() + ">", schedule.CBSPartNumber.ToString() + ". " + selectedUI.CongregationBibleStudy + startBracket + schedule.CBSLength.ToString() + selectedUI.SPACECHAR + selectedUI.MinutesAbbreviation + endBracket);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<COND_READW" + counter.ToString() + ">", selectedUI.Conductor + "/" + selectedUI.Reader);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTORW" + counter.ToString() + ">", selectedUI.Conductor);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<READERW" + counter.ToString() + ">", selectedUI.Reader);
                        }
                        // Where the attendance variant above already replaced the counselor
                        // placeholder, it is gone, so this plain label only lands where the
                        // placeholder still remains.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR>", selectedUI.AuxiliaryClassroomCounselor);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR_SHORT>", selectedUI.AuxiliaryClassroomCounselorShort);

                        // Each living part shows its theme, unless its type is LocalNeeds, in
                        // which case the data object supplies the local-needs title for that part.
                        string living1PartTitle = schedule.Living1Theme;
                        if (schedule.Living1Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living1PartTitle = _brilevioDataObject.GetLocalNeedsTitle(schedule, PartTypes.Living1);
                        }

                        string living2PartTitle = schedule.Living2Theme;
                        if (schedule.Living2Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living2PartTitle = _brilevioDataObject.GetLocalNeedsTitle(schedule, PartTypes.Living2);
                        }

                        string living3PartTitle = schedule.Living3Theme;
                        if (schedule.Living3Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living3PartTitle = _brilevioDataObject.GetLocalNeedsTitle(schedule, PartTypes.Living3);
                        }

                        // Living part 1 has no row removal: with a blank title its placeholder
                        // stays until the closing regex clears it.
                        if (!string.IsNullOrWhiteSpace(living1PartTitle))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP1W" + counter.ToString() + ">", living1PartTitle + startBracket + schedule.Living1Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket);
                        }
                        // Row removals run only when the section still has a table at waitingWeek.
                        // Indices are fixed per layout and applied from higher to lower, so each
                        // one still points at its row in the untouched table. Example, a 1 Week
                        // path without Simple, Shades or Landscape, normal week, no Living 3, no
                        // Apply 4, one school: rows 18, 17, 12, 6 and 2 go in that order.
                        if (waitingWeek < templateDocument.Sections[printCounter].Tables.Count)
                        {
                            // The table is fetched once, and every removal below acts on this same
                            // table.
                            Spire.Doc.Table table = templateDocument.Sections[printCounter].Tables[waitingWeek] as Spire.Doc.Table;
                            // One row goes in every week except in Simple layouts. Which row
                            // depends on whether the week has a NextWeek event. 4 Weeks and
                            // Alternate paths match no branch here and keep the row.
                            if (thisWeek != null && thisWeek.Type == EventTypes.NextWeek)
                            {
                                if (!licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (licenceBackgroundPath.Contains("Shades"))
                                    {
                                        table.Rows.RemoveAt(18);
                                    }
                                    else if (licenceBackgroundPath.Contains("Landscape"))
                                    {
                                        table.Rows.RemoveAt(17);
                                    }
                                    else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                    {
                                        table.Rows.RemoveAt(21);
                                    }
                                    else if (licenceBackgroundPath.Contains("S-140"))
                                    {
                                        table.Rows.RemoveAt(19);
                                    }
                                }
                            }
                            else
                            {
                                // Same layouts as above, each removing a lower row for a normal
                                // week.
                                if (!licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (licenceBackgroundPath.Contains("Shades"))
                                    {
                                        table.Rows.RemoveAt(16);
                                    }
                                    else if (licenceBackgroundPath.Contains("Landscape"))
                                    {
                                        table.Rows.RemoveAt(15);
                                    }
                                    else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                    {
                                        table.Rows.RemoveAt(18);
                                    }
                                    else if (licenceBackgroundPath.Contains("S-140"))
                                    {
                                        table.Rows.RemoveAt(17);
                                    }
                                }
                            }
                            // Living 3 is handled before Living 2 because its row sits further
                            // down, so removing it first keeps Living 2's index valid.
                            if (!string.IsNullOrWhiteSpace(living3PartTitle))
                            {
                                HelperMethods.ReplaceDocumentText(templateDocument, "<LP3W" + counter.ToString() + ">", living3PartTitle + startBracket + schedule.Living3Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket);
                            }
                            else
                            {
                                // Absent Living 3: its row is removed. Simple layouts use an index
                                // one higher when SchoolsThisWeek is not 1.
                                if (licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (schedule.SchoolsThisWeek == 1)
                                    {
                                        table.Rows.RemoveAt(14);
                                    }
                                    else
                                    {
                                        table.Rows.RemoveAt(15);
                                    }
                                }
                                else if (licenceBackgroundPath.Contains("Shades"))
                                {
                                    table.Rows.RemoveAt(15);
                                }
                                else if (licenceBackgroundPath.Contains("Landscape"))
                                {
                                    table.Rows.RemoveAt(14);
                                }
                                else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                {
                                    table.Rows.RemoveAt(17);
                                }
                                else if (licenceBackgroundPath.Contains("4 Weeks"))
                                {
                                    table.Rows.RemoveAt(11);
                                }
                                else if (licenceBackgroundPath.Contains("S-140"))
                                {
                                    table.Rows.RemoveAt(16);
                                }
                            }
                            // Living 2 follows the same pattern, one row above Living 3 in every
                            // layout.
                            if (!string.IsNullOrWhiteSpace(living2PartTitle))
                            {
                                HelperMethods.ReplaceDocumentText(templateDocument, "<LP2W" + counter.ToString() + ">", living2PartTitle + startBracket + schedule.Living2Length.ToString() + " " + selectedUI.MinutesAbbreviation + endBracket);
                            }
                            else
                            {
                                if (licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (schedule.SchoolsThisWeek == 1)
                                    {
                                        table.Rows.RemoveAt(13);
                                    }
                                    else
                                    {
                                        table.Rows.RemoveAt(14);
                                    }
                                }
                                else if (licenceBackgroundPath.Contains("Shades"))
                                {
                                    table.Rows.RemoveAt(14);
                                }
                                else if (licenceBackgroundPath.Contains("Landscape"))
                                {
                                    table.Rows.RemoveAt(13);
                                }
                                else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                {
                                    table.Rows.RemoveAt(16);
                                }
                                else if (licenceBackgroundPath.Contains("4 Weeks"))
                                {
                                    table.Rows.RemoveAt(10);
                                }
                                else if (licenceBackgroundPath.Contains("S-140"))
                                {
                                    table.Rows.RemoveAt(15);
                                }
                            }
                            // Apply 4 and then Apply 3 lose their rows when the helper reports N_A
                            // for them, again removing the higher row first.
                            if (HelperMethods.GetApplyPartType(PartTypes.Apply4, schedule) == ApplySelectionTypes.N_A)
                            {
                                // As with the living rows, the Simple index is one higher when
                                // SchoolsThisWeek is not 1.
                                if (licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (schedule.SchoolsThisWeek == 1)
                                    {
                                        table.Rows.RemoveAt(10);
                                    }
                                    else
                                    {
                                        table.Rows.RemoveAt(11);
                                    }
                                }
                                else if (licenceBackgroundPath.Contains("Shades"))
                                {
                                    table.Rows.RemoveAt(11);
                                }
                                else if (licenceBackgroundPath.Contains("Landscape"))
                                {
                                    table.Rows.RemoveAt(10);
                                }
                                else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                {
                                    table.Rows.RemoveAt(12);
                                }
                                else if (licenceBackgroundPath.Contains("4 Weeks"))
                                {
                                    table.Rows.RemoveAt(8);
                                }
                                else if (licenceBackgroundPath.Contains("S-140"))
                                {
                                    table.Rows.RemoveAt(11);
                                }
                            }
                            if (HelperMethods.GetApplyPartType(PartTypes.Apply3, schedule) == ApplySelectionTypes.N_A)
                            {
                                if (licenceBackgroundPath.Contains("Simple"))
                                {
                                    if (schedule.SchoolsThisWeek == 1)
                                    {
                                        table.Rows.RemoveAt(9);
                                    }
                                    else
                                    {
                                        table.Rows.RemoveAt(10);
                                    }
                                }
                                else if (licenceBackgroundPath.Contains("Shades"))
                                {
                                    table.Rows.RemoveAt(10);
                                }
                                else if (licenceBackgroundPath.Contains("Landscape"))
                                {
                                    table.Rows.RemoveAt(9);
                                }
                                else if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks"))
                                {
                                    table.Rows.RemoveAt(11);
                                }
                                else if (licenceBackgroundPath.Contains("4 Weeks"))
                                {
                                    table.Rows.RemoveAt(7);
                                }
                                else if (licenceBackgroundPath.Contains("S-140"))
                                {
                                    table.Rows.RemoveAt(10);
                                }
                            }
                            // With fewer than two schools, the extra-school rows go. S-140, Simple
                            // and Shades keep theirs.
                            if (schedule.SchoolsThisWeek < 2)
                            {
                                if (!licenceBackgroundPath.Contains("S-140"))
                                {
                                    if (licenceBackgroundPath.Contains("Landscape"))
                                    {
                                        // Landscape drops a single row, 4.
                                        table.Rows.RemoveAt(4);
                                    }
                                    else if (!licenceBackgroundPath.Contains("Simple") && !licenceBackgroundPath.Contains("Shades"))
                                    {
                                        if (licenceBackgroundPath.Contains("1 Week") || licenceBackgroundPath.Contains("2 Weeks") || licenceBackgroundPath.Contains("S-140"))
                                        {
                                            // 1 Week and 2 Weeks drop two rows, 6 before 2, so the
                                            // second index is not shifted by the first removal.
                                            table.Rows.RemoveAt(6);
                                            table.Rows.RemoveAt(2);
                                        }
                                        else if (licenceBackgroundPath.Contains("4 Weeks"))
                                        {
                                            // 4 Weeks drops a single row, 3.
                                            table.Rows.RemoveAt(3);
                                        }
                                        else if (licenceBackgroundPath.Contains("Alternate"))
                                        {
                                            // Alternate keeps its row and only blanks the slot's
                                            // counselor cell.
                                            HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELORW" + counter.ToString() + ">", "");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With two or more schools, Alternate labels its per-slot
                                // counselor cell instead.
                                if (licenceBackgroundPath.Contains("Alternate"))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELORW" + counter.ToString() + ">", selectedUI.AuxiliaryClassroomCounselor);
                                }
                            }
                        }

                        // The helper returns the part start times for this schedule, group and
                        // event. Indices 0 to 16 fill placeholders TA through TP and then TX for
                        // this slot.
                        List<DateTime> meetingTimings = HelperMethods.GetMeetingTimes(_brilevioDataObject, schedule, LanguageGroup, thisWeek);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TA" + counter.ToString() + ">", meetingTimings[0].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TB" + counter.ToString() + ">", meetingTimings[1].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TC" + counter.ToString() + ">", meetingTimings[2].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TD" + counter.ToString() + ">", meetingTimings[3].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TE" + counter.ToString() + ">", meetingTimings[4].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TF" + counter.ToString() + ">", meetingTimings[5].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TG" + counter.ToString() + ">", meetingTimings[6].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TH" + counter.ToString() + ">", meetingTimings[7].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TI" + counter.ToString() + ">", meetingTimings[8].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TJ" + counter.ToString() + ">", meetingTimings[9].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TK" + counter.ToString() + ">", meetingTimings[10].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        // TL and TM are filled only when Living 2 or Living 3 has a positive
                        // length; otherwise they are left for the closing regex.
                        if (schedule.Living2Length > 0)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TL" + counter.ToString() + ">", meetingTimings[11].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        }
                        if (schedule.Living3Length > 0)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TM" + counter.ToString() + ">", meetingTimings[12].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        }
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TN" + counter.ToString() + ">", meetingTimings[13].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TO" + counter.ToString() + ">", meetingTimings[14].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TP" + counter.ToString() + ">", meetingTimings[15].ToString(_brilevioDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TX" + counter.ToString() + ">", meetingTimings[16].ToString(_brilevioDataObject.Settings.TimeFormatShort));

                        // Stays empty unless one of the branches below sets the CBS cell text.
                        string conductorReader = "";
                        // Names are read by date, part type, school number and group ID, with -2
                        // when LanguageGroup is null. The matching person ID is read right after
                        // each name.
                        string chairman = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Chairman, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        int tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Chairman, 1, LanguageGroup?.ID ?? -2);
                        // Only positive IDs are recorded, e.g. congregation 7 and person 42 give
                        // "7-42". The list is not deduplicated, so a person with two parts appears
                        // twice.
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string openingPrayer = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.OpeningPrayer, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.OpeningPrayer, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string closingPrayer = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.ClosingPrayer, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.ClosingPrayer, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string treasuresTalk = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.TreasuresTalk, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.TreasuresTalk, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string spiritualGems = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.SpiritualGems, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.SpiritualGems, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string living1 = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Living1, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Living1, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string living2 = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Living2, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Living2, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string living3 = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Living3, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Living3, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        // Conductor and reader names are kept separately because they feed several
                        // CBS placeholders and the NextWeek override below.
                        string cbsConductor = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.CBS, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.CBS, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string cbsReader = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.CBSReader, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.CBSReader, 1, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        // Auxiliary counselors are read for school numbers 2 and 3, the same
                        // numbering the school loops pass as i.
                        string auxCounselor1 = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.AuxiliaryClassroomCounselor, 2, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.AuxiliaryClassroomCounselor, 2, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }
                        string auxCounselor2 = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.AuxiliaryClassroomCounselor, 3, LanguageGroup?.ID ?? -2, nameFormat);
                        tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.AuxiliaryClassroomCounselor, 3, LanguageGroup?.ID ?? -2);
                        if (tempPersonID > 0)
                        {
                            personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                        }

                        // Alternate puts all schools of a part into one cell. Its CBS cell is two
                        // labelled lines: conductor, then reader.
                        if (licenceBackgroundPath.Contains("Alternate"))
                        {
                            conductorReader = selectedUI.Conductor + ": " + _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.CBS, 1, LanguageGroup?.ID ?? -2, nameFormat) + Environment.NewLine + selectedUI.Reader + ": " + _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.CBSReader, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            string allReaders = "";
                            // School 1 names are read once before the loop and stand without a
                            // prefix. Their IDs join the list like every other assignee.
                            string reading = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.BibleReading, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.BibleReading, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply1s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply1Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1Assistant, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply2s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply2Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2Assistant, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply3s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply3Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3Assistant, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply4s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }
                            string allApply4Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                            tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4Assistant, 1, LanguageGroup?.ID ?? -2);
                            if (tempPersonID > 0)
                            {
                                personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                            }

                            // Each part's student and assistant are joined with " & ". An
                            // assistant without a student is left out.
                            string r1a1 = "";
                            string r1a2 = "";
                            string r1a3 = "";
                            string r1a4 = "";
                            if (!string.IsNullOrWhiteSpace(reading))
                            {
                                allReaders = reading;
                            }
                            if (!string.IsNullOrWhiteSpace(allApply1s))
                            {
                                r1a1 = allApply1s;
                                if (!string.IsNullOrWhiteSpace(allApply1Assts))
                                {
                                    r1a1 = r1a1 + " & " + allApply1Assts;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(allApply2s))
                            {
                                r1a2 = allApply2s;
                                if (!string.IsNullOrWhiteSpace(allApply2Assts))
                                {
                                    r1a2 = r1a2 + " & " + allApply2Assts;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(allApply3s))
                            {
                                r1a3 = allApply3s;
                                if (!string.IsNullOrWhiteSpace(allApply3Assts))
                                {
                                    r1a3 = r1a3 + " & " + allApply3Assts;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(allApply4s))
                            {
                                r1a4 = allApply4s;
                                if (!string.IsNullOrWhiteSpace(allApply4Assts))
                                {
                                    r1a4 = r1a4 + " & " + allApply4Assts;
                                }
                            }


                            // Schools 2 and 3 are appended on new lines with the Auxiliary1Short
                            // or Auxiliary2Short prefix, e.g. with two schools Apply 1 reads as
                            // school 1's pair, a line break, then the prefix, ": " and school 2's
                            // pair. A school number above 3 gets an empty prefix.
                            for (int i = 2; i <= schedule.SchoolsThisWeek; i++)
                            {
                                string beginningOfString = "";
                                if (i == 2)
                                {
                                    beginningOfString = selectedUI.Auxiliary1Short;
                                }
                                else if (i == 3)
                                {
                                    beginningOfString = selectedUI.Auxiliary2Short;
                                }
                                // The same variables are reused for each school, so they hold only
                                // school i's names at the point they are appended.
                                reading = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.BibleReading, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.BibleReading, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply1s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply1Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply2s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply2Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply3s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply3Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply4s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                allApply4Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                // A school with no name adds nothing. If school 1 had no name but
                                // school 2 does, the cell starts with a line break.
                                if (!string.IsNullOrWhiteSpace(reading))
                                {
                                    allReaders = allReaders + System.Environment.NewLine + beginningOfString + ": " + reading;
                                }
                                if (!string.IsNullOrWhiteSpace(allApply1s))
                                {
                                    r1a1 = r1a1 + System.Environment.NewLine + beginningOfString + ": " + allApply1s;
                                    if (!string.IsNullOrWhiteSpace(allApply1Assts))
                                    {
                                        r1a1 = r1a1 + " & " + allApply1Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply2s))
                                {
                                    r1a2 = r1a2 + System.Environment.NewLine + beginningOfString + ": " + allApply2s;
                                    if (!string.IsNullOrWhiteSpace(allApply2Assts))
                                    {
                                        r1a2 = r1a2 + " & " + allApply2Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply3s))
                                {
                                    r1a3 = r1a3 + System.Environment.NewLine + beginningOfString + ": " + allApply3s;
                                    if (!string.IsNullOrWhiteSpace(allApply3Assts))
                                    {
                                        r1a3 = r1a3 + " & " + allApply3Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply4s))
                                {
                                    r1a4 = r1a4 + System.Environment.NewLine + beginningOfString + ": " + allApply4s;
                                    if (!string.IsNullOrWhiteSpace(allApply4Assts))
                                    {
                                        r1a4 = r1a4 + " & " + allApply4Assts;
                                    }
                                }
                            }
                            // The aggregated cells use _MEM placeholders that carry no school
                            // number.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<READINGW" + counter.ToString() + "_MEM>", allReaders);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1W" + counter.ToString() + "_MEM>", r1a1);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2W" + counter.ToString() + "_MEM>", r1a2);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3W" + counter.ToString() + "_MEM>", r1a3);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4W" + counter.ToString() + "_MEM>", r1a4);
                        }
                        else
                        {
                            // Other layouts give every school its own cells, keyed by slot and
                            // school, e.g. slot 2 school 1 writes BRW2S1_MEM, AP1W2S1_MEM and so
                            // on.
                            for (int i = 1; i <= schedule.SchoolsThisWeek; i++)
                            {
                                // These per-school names are locals of the loop. Their IDs join
                                // the list as in the Alternate branch.
                                var allReaders = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.BibleReading, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.BibleReading, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply1s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply1Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply2s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply2Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply3s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply3Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply4s = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }
                                var allApply4Assts = _brilevioDataObject.GetCLMAssignmentPersonName(schedule.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                tempPersonID = _brilevioDataObject.GetCLMAssignmentPersonID(schedule.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2);
                                if (tempPersonID > 0)
                                {
                                    personsWithPart.Add(_brilevioDataObject.Congregation.ID + "-" + tempPersonID);
                                }

                                // The reading cell is written only when a name exists; an unfilled
                                // one is blanked after the loop.
                                if (!string.IsNullOrWhiteSpace(allReaders))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<BRW" + counter.ToString() + "S" + i.ToString() + "_MEM>", allReaders);
                                }
                                // Pairs are built the same way as in the Alternate branch but stay
                                // within one school.
                                string r1a1 = "";
                                string r1a2 = "";
                                string r1a3 = "";
                                string r1a4 = "";
                                if (!string.IsNullOrWhiteSpace(allApply1s))
                                {
                                    r1a1 = allApply1s;
                                    if (!string.IsNullOrWhiteSpace(allApply1Assts))
                                    {
                                        r1a1 = r1a1 + " & " + allApply1Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply2s))
                                {
                                    r1a2 = allApply2s;
                                    if (!string.IsNullOrWhiteSpace(allApply2Assts))
                                    {
                                        r1a2 = r1a2 + " & " + allApply2Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply3s))
                                {
                                    r1a3 = allApply3s;
                                    if (!string.IsNullOrWhiteSpace(allApply3Assts))
                                    {
                                        r1a3 = r1a3 + " & " + allApply3Assts;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(allApply4s))
                                {
                                    r1a4 = allApply4s;
                                    if (!string.IsNullOrWhiteSpace(allApply4Assts))
                                    {
                                        r1a4 = r1a4 + " & " + allApply4Assts;
                                    }
                                }
                                // S-140 joins student and assistant with a slash, e.g. "Student &
                                // Assistant" becomes "Student/Assistant".
                                if (licenceBackgroundPath.Contains("S-140"))
                                {
                                    r1a1 = r1a1.Replace(" & ", "/");
                                    r1a2 = r1a2.Replace(" & ", "/");
                                    r1a3 = r1a3.Replace(" & ", "/");
                                    r1a4 = r1a4.Replace(" & ", "/");
                                }
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP1W" + counter.ToString() + "S" + i.ToString() + "_MEM>", r1a1);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP2W" + counter.ToString() + "S" + i.ToString() + "_MEM>", r1a2);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP3W" + counter.ToString() + "S" + i.ToString() + "_MEM>", r1a3);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP4W" + counter.ToString() + "S" + i.ToString() + "_MEM>", r1a4);
                            }
                            // School 1 and 2 cells that were not filled are blanked here. Filled
                            // cells no longer contain the placeholder, so these calls only reach
                            // missing names or schools beyond SchoolsThisWeek. School 3 cells are
                            // left to the closing regex.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<BRW" + counter.ToString() + "S1_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1W" + counter.ToString() + "S1_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2W" + counter.ToString() + "S1_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3W" + counter.ToString() + "S1_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4W" + counter.ToString() + "S1_MEM>", "");

                            HelperMethods.ReplaceDocumentText(templateDocument, "<BRW" + counter.ToString() + "S2_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1W" + counter.ToString() + "S2_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2W" + counter.ToString() + "S2_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3W" + counter.ToString() + "S2_MEM>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4W" + counter.ToString() + "S2_MEM>", "");

                            // The CBS cell is "conductor/reader", or the conductor alone when no
                            // reader is assigned.
                            if (!string.IsNullOrWhiteSpace(cbsReader))
                            {
                                conductorReader = cbsConductor + "/" + cbsReader;
                            }
                            else
                            {
                                conductorReader = cbsConductor;
                            }
                        }
                        // Chairman and prayer cells are filled the same way in every layout.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMANW" + counter.ToString() + ">", chairman);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OPENINGPRAYERW" + counter.ToString() + ">", openingPrayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CLOSINGPRAYERW" + counter.ToString() + ">", closingPrayer);
                        // Landscape has one cell per auxiliary counselor. Other layouts share a
                        // single cell.
                        if (licenceBackgroundPath.Contains("Landscape"))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AUX1W" + counter.ToString() + ">", auxCounselor1);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AUX2W" + counter.ToString() + ">", auxCounselor2);
                        }
                        else
                        {
                            // With a second counselor the shared cell reads "1: " + first + ", 2:
                            // " + second; otherwise it is the first name alone.
                            string combinedText = auxCounselor1;
                            if (!string.IsNullOrWhiteSpace(auxCounselor2))
                            {
                                combinedText = "1: " + combinedText + ", 2: " + auxCounselor2;
                            }
                            // When school 1's attendance group was found, " / " and its name are
                            // appended.
                            if (school1Group != null)
                            {
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AUXW" + counter.ToString() + ">", combinedText + " / " + school1Group.Name);
                            }
                            else
                            {
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AUXW" + counter.ToString() + ">", combinedText);
                            }
                        }
                        // Per-part assignee cells for the current slot; an empty name leaves an
                        // empty cell.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURESW" + counter.ToString() + "_MEM>", treasuresTalk);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<GEMSW" + counter.ToString() + "_MEM>", spiritualGems);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP1W" + counter.ToString() + "_MEM>", living1);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP2W" + counter.ToString() + "_MEM>", living2);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP3W" + counter.ToString() + "_MEM>", living3);
                        // On a NextWeek week, the CircuitOverseerAbbreviation label, ": " and the
                        // trimmed COName replace both the combined CBS cell and the conductor
                        // cell, and the reader cell is cleared. The CBS assignees read above stay
                        // in the person list.
                        if (thisWeek != null && thisWeek.Type == EventTypes.NextWeek)
                        {
                            conductorReader = selectedUI.CircuitOverseerAbbreviation + ": " + schedule.COName.Trim();
                            cbsConductor = selectedUI.CircuitOverseerAbbreviation + ": " + schedule.COName.Trim();
                            cbsReader = "";
                        }
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CBSW" + counter.ToString() + "_MEMS>", conductorReader);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CBSCONDUCTW" + counter.ToString() + ">", cbsConductor);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CBSREADERW" + counter.ToString() + ">", cbsReader);
                    }
                    // Moves on to the next slot and table; after a removed table, the earlier
                    // decrement makes this a net zero.
                    waitingWeek++;
                    counter++;
                }
                // After all weeks, unused week tables on the last page are removed from the end.
                // For 2 Weeks and S-140 with 1, 3 or 5 weeks, the last page holds one week, and
                // the last table goes if the section still has three.
                if (licenceBackgroundPath.Contains("2 Weeks") || licenceBackgroundPath.Contains("S-140"))
                {
                    if ((weeks.Count == 1 || weeks.Count == 3 || weeks.Count == 5) && templateDocument.Sections[printCounter].Tables.Count == 3)
                    {
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                    }
                }
                else if (licenceBackgroundPath.Contains("4 Weeks"))
                {
                    // 4 Weeks cuts tables from the end, checking the counts in descending order so
                    // that one pass can remove several. One or five weeks leave at most two
                    // tables, two weeks at most three, three weeks at most four. Example, five
                    // weeks: the second page holds week 5 and goes from five tables to two.
                    if (weeks.Count == 1 || weeks.Count == 5)
                    {
                        if (templateDocument.Sections[printCounter].Tables.Count == 5)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                        if (templateDocument.Sections[printCounter].Tables.Count == 4)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                        if (templateDocument.Sections[printCounter].Tables.Count == 3)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                    }
                    else if (weeks.Count == 2)
                    {
                        if (templateDocument.Sections[printCounter].Tables.Count == 5)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                        if (templateDocument.Sections[printCounter].Tables.Count == 4)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                    }
                    else if (weeks.Count == 3)
                    {
                        if (templateDocument.Sections[printCounter].Tables.Count == 5)
                        {
                            templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        }
                    }
                }
                else if (licenceBackgroundPath.Contains("Alternate"))
                {
                    // Alternate keeps every week on one page and removes 5 minus the week count
                    // trailing tables: four for one week, down to one for four weeks.
                    if (weeks.Count == 1)
                    {
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                    }
                    else if (weeks.Count == 2)
                    {
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                    }
                    else if (weeks.Count == 3)
                    {
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                    }
                    else if (weeks.Count == 4)
                    {
                        templateDocument.Sections[printCounter].Tables.RemoveAt(templateDocument.Sections[printCounter].Tables.Count - 1);
                    }
                }

                // The lazy pattern removes each remaining angle-bracket placeholder on its own, so
                // unfilled slots, skipped labels and unused school cells print empty. It also
                // removes any angle-bracketed text that came in with the data.
                var rgx = new System.Text.RegularExpressions.Regex("<.*?>");
                templateDocument.Replace(rgx, "");
                // Word, PDF and XPS save the whole document. For any other format value no file is
                // written, yet the method still returns true.
                if (fileFormat == ExportFormat.Word)
                {
                    templateDocument.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == ExportFormat.PDF)
                {
                    templateDocument.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == ExportFormat.XPS)
                {
                    templateDocument.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == ExportFormat.Image)
                {
                    // Image renders only the first page as a bitmap and saves it as PNG, whatever
                    // the number of pages.
                    System.Drawing.Image image = templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                // The document is closed only on this success path.
                templateDocument.Close();

                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // The exception is reported with the program's UI texts and turned into false. The
                // returned list is whatever this call built so far, or the field's earlier value
                // if the failure came before the list was recreated.
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
        #endregion
    }
}
