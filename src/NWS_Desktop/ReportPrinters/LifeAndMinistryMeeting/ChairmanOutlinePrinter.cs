/*
 * Fills a Word template with one midweek meeting chairman outline per selected week and saves it
 * as Word, PDF, XPS or a PNG image, either as one combined document or as one file per week named
 * after that week's chairman. SaveSchedule walks the selected weeks in date order and skips weeks
 * that have no schedule or that have an assembly, memorial or no-meeting event. For each week it
 * prints, it loads or appends the template, replaces its tags with labels, themes, times and
 * assigned names, and removes table rows for parts that do not take place. The Document held in a
 * field carries over from one week to the next in combined mode, and a counter tracks which
 * section is the newest copy. The method returns whether anything was produced, plus
 * congregation-and-person IDs for each chairman found.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting
{
    /// <summary>
    /// Holds the data object for one run and the document and language group set by SaveSchedule.
    /// Create it once per export, because the fields are overwritten on each call.
    /// </summary>
    class ChairmanOutlinePrinter
    {
        /// <summary>
        /// Source of schedules, events, settings, translated labels and assigned names; set once in
        /// the constructor.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// The document being filled. In combined mode it keeps growing across loop iterations. In
        /// individual mode it is replaced and closed for every week.
        /// </summary>
        private Document templateDocument;
        /// <summary>
        /// The language group being printed, set at the start of SaveSchedule; an ID above zero
        /// means a group other than the congregation itself.
        /// </summary>
        private OtherGroup LanguageGroup;
        public ChairmanOutlinePrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        /// <summary>
        /// Returns (false, ids) when no week was printed or an exception was caught, otherwise
        /// (true, ids). With sendIndividually, outputFile is ignored and each file goes to the
        /// attachments folder; otherwise every week goes into one document saved at outputFile.
        /// </summary>
        public (bool, List<string>) SaveSchedule(OtherGroup selectedLanguageGroup, List<Week> weeks, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            // Gets one "congregationID-personID" entry per printed week that has a chairman, so a
            // person who chairs two of the weeks appears twice.
            var attachmentPersonIDs = new List<string>();
            // A null selection falls back to the first midweek language group in the data object.
            LanguageGroup = selectedLanguageGroup ?? _nwsDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();
            // The default midweek meeting printing values.
            ProgramUI programUi = _nwsDataObject.CongregationLanguageUI;
            _ = _nwsDataObject.CongregationLanguageCultureInfo;
            // Song list for titles; swapped below together with the labels so that song titles and
            // labels use the same language.
            var songs = _nwsDataObject.CongregationLanguageSongs;
            // If a language group other than the congregation is being printed, switch to the values for the language group selected.
            if (LanguageGroup.ID > 0)
            {
                programUi = LanguageGroup.LanguageUI;
                _ = LanguageGroup.LanguageCultureInfo;
                songs = LanguageGroup.LanguageSongs;
            }
            // Wraps part lengths as " (10 min.)" by default. The language codes checked below use
            // ": 10 min." instead, with no closing bracket.
            string inGroupStart = " (";
            string inGroupEnd = ")";
            if (LanguageGroup.LanguageCode == "A" || LanguageGroup.LanguageCode == "PR")
            {
                inGroupStart = ": ";
                inGroupEnd = "";
            }
            _nwsDataObject.WaitingProgressPercent = 0;
            // The step is based on all weeks passed in, selected or not. With 4 weeks of which 2
            // are selected, each printed week adds 25 and the bar ends at 50.
            double onePercent = 100d / weeks.Count();
            try
            {
                // In combined mode this counts the copies already in the document and serves as
                // the section index of the newest copy. In either mode, zero after the loop means
                // nothing was printed.
                var documentCounter = 0;
                // Date order sets the order of the weeks in the combined document and in the
                // attachment ID list.
                foreach (var week in weeks.Where(x => x.IsSelected).OrderBy(x => x.Date).ToList())
                {
                    _nwsDataObject.WaitingProgressPercent += onePercent;
                    // Matches on the calendar date only, ignoring time of day, and on the current
                    // language group. Weeks with no schedule are skipped silently.
                    var clmSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    if (clmSchedule is null)
                        continue;
                    var eventThisCurrentMidweek = _nwsDataObject.GetEventThisMidweek(clmSchedule.Date, LanguageGroup.ID);
                    // If no event, then just print the outline.
                    if (eventThisCurrentMidweek is null || (eventThisCurrentMidweek.Type != EventTypes.Assembly && eventThisCurrentMidweek.Type != EventTypes.Memorial && eventThisCurrentMidweek.Type != EventTypes.NoMeeting))
                    {
                        // Default meeting date. A circuit overseer week moves it to the day after
                        // the schedule date, and a meeting day change uses the event's own start
                        // date when it has one.
                        var midweekMeetingDateTimeThisBlank = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmSchedule.Date, _nwsDataObject, LanguageGroup);

                        if (eventThisCurrentMidweek is not null)
                        {
                            if (eventThisCurrentMidweek.Type == EventTypes.CircuitOverseer)
                                midweekMeetingDateTimeThisBlank = clmSchedule.Date.AddDays(1);
                            else if (eventThisCurrentMidweek.Type == EventTypes.MeetingDayChange)
                            {
                                if (eventThisCurrentMidweek.StartDate.HasValue)
                                    midweekMeetingDateTimeThisBlank = eventThisCurrentMidweek.StartDate.Value;
                            }
                        }

                        // The first printed week, and every week in individual mode, starts from a
                        // fresh copy of the template. The counter is reset to 0 so that section 0
                        // is the one edited.
                        if (documentCounter == 0 || sendIndividually)
                        {
                            templateDocument = new Document();
                            templateDocument.LoadFromFile(templateFilePath);
                            documentCounter = 0;
                        }
                        else
                        {
                            // Later weeks append the template's content to the same document; the
                            // table lookup below relies on this copy landing at section index
                            // documentCounter.
                            templateDocument.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                        }

                        // Each replacement is given the whole document, so it can only affect the
                        // newest copy as long as earlier copies no longer hold these tags after
                        // their own pass.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", programUi.ChairmanOutline);

                        // A language group prints its own name in place of the congregation's
                        // name.
                        if (LanguageGroup.ID > 0)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                        else
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                        // Footer text joins the translated "printed by" label, the program name
                        // and today's date in the user's short date format.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", programUi.PrintedBy + " NWS Desktop " + DateTime.Now.ToString(_nwsDataObject.Settings.ShortDateFormat));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TIME>", programUi.Time);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN>", programUi.Chairman);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SONG>", programUi.Song);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PRAYER>", programUi.Prayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OPENING_COMMENTS>", programUi.OpeningComments);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_FROM_GODS_WORD>", programUi.TreasuresFromGodsWord);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<APPLY_YOURSELF_TO_THE_FIELD_MINISTRY>", programUi.ApplyYourselfToTheFieldMinistry);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LIVING_AS_CHRISTIANS>", programUi.LivingAsChristians);

                        // If Circuit Overseer visit, then a different CBS theme is needed.
                        if (eventThisCurrentMidweek is not null && eventThisCurrentMidweek.Type == EventTypes.CircuitOverseer)
                        {
                            // A circuit overseer week shows the study description with the
                            // overseer note on a new line. It fills the concluding comments tag
                            // with an empty string, so the later Review replacement finds nothing
                            // there.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_THEME>", clmSchedule.CBSDescription + Environment.NewLine + "(" + programUi.CircuitOverseerNote + ")");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONCLUDING_COMMENTS>", "");
                            // Sets the fixed time at the congregation's midweek start plus 67
                            // minutes, e.g. 19:00 gives 20:07. Because this runs first, the later
                            // <TN> replacement from the timing list has no tag left to replace.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TN>", _nwsDataObject.Congregation.MidweekMeetingTime.AddMinutes(67).ToString(_nwsDataObject.Settings.TimeFormatShort));
                        }
                        else
                        {
                            // A normal week prefixes the study with its part number and the
                            // translated label, e.g. "7. " followed by the label and then the
                            // description on the next line.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_THEME>", clmSchedule.CBSPartNumber + ". " + programUi.CongregationBibleStudy + Environment.NewLine + clmSchedule.CBSDescription);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTOR>", programUi.Conductor + ": ");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<READER>", programUi.Reader + ": ");
                        }

                        // Has no effect in circuit overseer weeks because the tag was already
                        // emptied above.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CONCLUDING_COMMENTS>", programUi.Review);
                        // A null label leaves the tag in place for RemoveUnreplacedTags to deal
                        // with.
                        if (programUi.AnnouncementsLettersNotes is not null)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<ANNOUNCEMENTS/LETTERS/NOTES>", programUi.AnnouncementsLettersNotes); // In case if needed.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<NEXT_WEEK>", programUi.NextWeek);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SCRIPTURES>", clmSchedule.SpiritualGemsDescription);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<DATE>", midweekMeetingDateTimeThisBlank.ToString(_nwsDataObject.Settings.DateFormat));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SONG1>", _nwsDataObject.GetSongAndTitle(clmSchedule.Song1, songs));
                        // With the default wrappers, theme "X", length 10 and abbreviation "min."
                        // give "X (10 min.)"; with the alternative wrappers the result is "X: 10
                        // min.".
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_THEME>", clmSchedule.TreasuresTalkTheme + inGroupStart + clmSchedule.TreasuresTalkLength + " " + programUi.MinutesAbbreviation + inGroupEnd);
                        // The numbers 2. and 3. are fixed in the text here, while the treasures
                        // talk theme carries no number.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<DIGGING_FOR_SPIRITUAL_GEMS>", "2. " + programUi.SpiritualGems + " " + clmSchedule.SpiritualGemsDescription + inGroupStart + clmSchedule.SpiritualGemsLength + " " + programUi.MinutesAbbreviation + inGroupEnd);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<BR_THEME>", "3. " + programUi.BibleReading + " " + clmSchedule.BibleReadingDescription);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP1_THEME>", clmSchedule.Apply1Title + Environment.NewLine + clmSchedule.Apply1Description);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP2_THEME>", clmSchedule.Apply2Title + Environment.NewLine + clmSchedule.Apply2Description);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP3_THEME>", clmSchedule.Apply3Title + Environment.NewLine + clmSchedule.Apply3Description);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP4_THEME>", clmSchedule.Apply4Title + Environment.NewLine + clmSchedule.Apply4Description);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SONG2>", _nwsDataObject.GetSongAndTitle(clmSchedule.Song2, songs));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SONG3>", _nwsDataObject.GetSongAndTitle(clmSchedule.Song3, songs));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN_NOTES>", clmSchedule.ChairmanNotes);

                        // Indexes 0 to 15 are read below, so the list must hold at least 16 times.
                        // Entries from 11 on may be DateTime.MinValue, which leaves their tag
                        // unreplaced.
                        List<DateTime> meetingTIming = HelperMethods.GetMeetingTimes(_nwsDataObject, clmSchedule, LanguageGroup, eventThisCurrentMidweek);

                        HelperMethods.ReplaceDocumentText(templateDocument, "<TA>", meetingTIming[0].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TB>", meetingTIming[1].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TC>", meetingTIming[2].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TD>", meetingTIming[3].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TE>", meetingTIming[4].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TF>", meetingTIming[5].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TG>", meetingTIming[6].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TH>", meetingTIming[7].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TI>", meetingTIming[8].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TJ>", meetingTIming[9].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TK>", meetingTIming[10].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        // The Living 2 time also needs a non-zero Living 2 length, so a part that
                        // is listed but has no length shows no time.
                        if (meetingTIming[11] != DateTime.MinValue && clmSchedule.Living2Length > 0)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TL>", meetingTIming[11].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        if (meetingTIming[12] != DateTime.MinValue)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TM>", meetingTIming[12].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        if (meetingTIming[13] != DateTime.MinValue)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TN>", meetingTIming[13].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        if (meetingTIming[14] != DateTime.MinValue)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TO>", meetingTIming[14].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        if (meetingTIming[15] != DateTime.MinValue)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TP>", meetingTIming[15].ToString(_nwsDataObject.Settings.TimeFormatShort));

                        // Takes the second table of the newest section, before any row is removed.
                        // Every row index below refers to the template's layout, which is why
                        // templates whose path contains "Notes" use different indexes.
                        Table table = templateDocument.Sections[documentCounter].Tables[1] as Table;

                        string living1Theme = clmSchedule.Living1Theme;
                        // Local needs parts take their title from the data object rather than from
                        // the stored theme.
                        if (clmSchedule.Living1Type == (int)CLMLivingType.LocalNeeds)
                            living1Theme = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living1);

                        // The first living part is always printed and always uses " (" and ")",
                        // whatever the language group's wrappers are.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP1_THEME>", living1Theme + " (" + clmSchedule.Living1Length + " " + programUi.MinutesAbbreviation + ")");
                        string living3Theme = clmSchedule.Living3Theme;
                        if (clmSchedule.Living3Type == (int)CLMLivingType.LocalNeeds)
                            living3Theme = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living3);
                        // Living 3 is handled before Living 2 because rows are removed from the
                        // highest index down. Removing row 25 (or 20) first keeps row 24 (or 19)
                        // pointing at the Living 2 row.
                        if (!string.IsNullOrWhiteSpace(living3Theme))
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP3_THEME>", living3Theme + " (" + clmSchedule.Living3Length + " " + programUi.MinutesAbbreviation + ")");
                        else if (templateFilePath.Contains("Notes"))
                        {
                            // In the Notes layout, row 25 is the Living 3 row.
                            table.Rows.RemoveAt(25);
                        }
                        else
                        {
                            // In the standard layout, the Living 3 row is at index 20.
                            table.Rows.RemoveAt(20);
                        }

                        string living2Theme = clmSchedule.Living2Theme;
                        if (clmSchedule.Living2Type == (int)CLMLivingType.LocalNeeds)
                            living2Theme = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living2);
                        // A blank Living 2 theme removes its row, which is one index above the
                        // Living 3 row.
                        if (!string.IsNullOrWhiteSpace(living2Theme))
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP2_THEME>", living2Theme + " (" + clmSchedule.Living2Length + " " + programUi.MinutesAbbreviation + ")");
                        else if (templateFilePath.Contains("Notes"))
                        {
                            table.Rows.RemoveAt(24);
                        }
                        else
                        {
                            table.Rows.RemoveAt(19);
                        }

                        // Apply 4 is removed before Apply 3 to keep the descending order. The
                        // Notes layout has two rows per part, and the higher row of each pair is
                        // removed first: 18 then 17, 16 then 15. The standard layout has one row
                        // per part, 14 then 13.
                        if (HelperMethods.GetApplyPartType(PartTypes.Apply4, clmSchedule) == ApplyPartTypes.None)
                        {
                            if (templateFilePath.Contains("Notes"))
                            {
                                table.Rows.RemoveAt(18);
                                table.Rows.RemoveAt(17);
                            }
                            else
                            {
                                table.Rows.RemoveAt(14);
                            }
                        }
                        // Same rule as for Apply 4, one part lower in the table, so it must run
                        // after the Apply 4 removal.
                        if (HelperMethods.GetApplyPartType(PartTypes.Apply3, clmSchedule) == ApplyPartTypes.None)
                        {
                            if (templateFilePath.Contains("Notes"))
                            {
                                table.Rows.RemoveAt(16);
                                table.Rows.RemoveAt(15);
                            }
                            else
                            {
                                table.Rows.RemoveAt(13);
                            }
                        }

                        // Auxiliary classroom text is built only when there are two or more
                        // schools. Counselor slot 2 belongs to the first auxiliary class and slot
                        // 3 to the second. With exactly one school, row 7 is removed, which is the
                        // lowest index touched, so it comes last.
                        if (clmSchedule.SchoolsThisWeek > 1)
                        {
                            var firstAssistantAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.AuxiliaryClassroomCounselor, 2, LanguageGroup?.ID ?? -2, nameFormat);
                            var secondAssistantAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.AuxiliaryClassroomCounselor, 3, LanguageGroup?.ID ?? -2, nameFormat);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DISMISS_AUXILIARY_CLASSES>", programUi.ReminderDismissAuxiliaryClasses);
                            // For three schools with attendance groups, the result has four lines:
                            // first auxiliary and its counselor, attendance group, second
                            // auxiliary and its counselor, attendance group. A group that is not
                            // found just drops its attendance line.
                            var auxiliaryText = programUi.Auxiliary1Short + ": " + firstAssistantAppName;
                            var group = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == clmSchedule.School1AttendanceGroupID);
                            if (group is not null)
                                auxiliaryText += Environment.NewLine + programUi.Attendance + ": " + group.Name;
                            if (clmSchedule.SchoolsThisWeek > 2)
                            {
                                auxiliaryText += Environment.NewLine + programUi.Auxiliary2Short + ": " + secondAssistantAppName;
                                group = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == clmSchedule.School2AttendanceGroupID);
                                if (group is not null)
                                    auxiliaryText += Environment.NewLine + programUi.Attendance + ": " + group.Name;
                            }
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_TEXT>", auxiliaryText);
                        }
                        else
                            table.Rows.RemoveAt(7);

                        // Zero means no chairman is assigned. Such a week is still printed, but it
                        // adds no attachment ID and, in individual mode, writes no file.
                        var chairmanID = _nwsDataObject.GetCLMAssignmentPersonID(clmSchedule.Date, PartTypes.Chairman, 1, LanguageGroup?.ID ?? -2);
                        if (chairmanID != 0)
                            attachmentPersonIDs.Add(_nwsDataObject.Congregation.ID + "-" + chairmanID.ToString());

                        string chairmanMemorial = "";
                        string openingPrayerMemorial = "";
                        string closingPrayerMemorial = "";
                        string treasuresTalkMemorial = "";
                        string diggingForGemsMemorial = "";
                        string living1Memorial = "";
                        string living2Memorial = "";
                        string living3Memorial = "";
                        string cboMemorial = "";
                        string cboReaderMemorial = "";

                        // Each name is looked up for school slot 1 of this week's date and group,
                        // formatted with the chosen name format.
                        chairmanMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Chairman, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        openingPrayerMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.OpeningPrayer, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        closingPrayerMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.ClosingPrayer, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        treasuresTalkMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.TreasuresTalk, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        diggingForGemsMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.SpiritualGems, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        living1Memorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Living1, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        living2Memorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Living2, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        living3Memorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Living3, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        cboMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.CBS, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        cboReaderMemorial = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.CBSReader, 1, LanguageGroup?.ID ?? -2, nameFormat);

                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN_MEM>", chairmanMemorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OP_MEM>", openingPrayerMemorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CP_MEM>", closingPrayerMemorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_MEM>", treasuresTalkMemorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<DIGGING_MEM>", diggingForGemsMemorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP1_MEM>", living1Memorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP2_MEM>", living2Memorial);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LP3_MEM>", living3Memorial);
                        // A circuit overseer week shows the overseer's abbreviation and name from
                        // the schedule instead of the assigned study conductor. The reader tag is
                        // then left for RemoveUnreplacedTags.
                        if (eventThisCurrentMidweek is not null && eventThisCurrentMidweek.Type == EventTypes.CircuitOverseer)
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_MEM>", programUi.CircuitOverseerAbbreviation + ": " + clmSchedule.COName);
                        else
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_MEM>", cboMemorial);
                        // Equivalent to "not a circuit overseer week"; the null check in the
                        // second half is always true when it is reached.
                        if (eventThisCurrentMidweek is null || (eventThisCurrentMidweek is not null && eventThisCurrentMidweek.Type != EventTypes.CircuitOverseer))
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_READER_MEM>", cboReaderMemorial);

                        string bibleReadingStudentAppName = "";
                        string apply1AppName = "";
                        string apply1AssAppName = "";
                        string apply2AppName = "";
                        string apply2AssAppName = "";
                        string apply3AppName = "";
                        string apply3AssAppName = "";
                        string apply4AppName = "";
                        string apply4AssAppName = "";

                        // Main-school students and assistants for this week, all for slot 1.
                        bibleReadingStudentAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.BibleReading, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply1AppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply1, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply1AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply1Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply2AppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply2, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply2AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply2Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply3AppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply3, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply3AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply3Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply4AppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply4, 1, LanguageGroup?.ID ?? -2, nameFormat);
                        apply4AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply4Assistant, 1, LanguageGroup?.ID ?? -2, nameFormat);

                        string apply1 = "";
                        string apply2 = "";
                        string apply3 = "";
                        string apply4 = "";

                        // Joins each student and assistant as "Student & Assistant". An assistant
                        // is shown only when a student is assigned, and a part with no student
                        // stays empty.
                        if (!string.IsNullOrWhiteSpace(apply1AppName))
                        {
                            apply1 = apply1AppName;
                            if (!string.IsNullOrWhiteSpace(apply1AssAppName))
                                apply1 += " & " + apply1AssAppName;
                        }
                        if (!string.IsNullOrWhiteSpace(apply2AppName))
                        {
                            apply2 = apply2AppName;
                            if (!string.IsNullOrWhiteSpace(apply2AssAppName))
                                apply2 += " & " + apply2AssAppName;
                        }
                        if (!string.IsNullOrWhiteSpace(apply3AppName))
                        {
                            apply3 = apply3AppName;
                            if (!string.IsNullOrWhiteSpace(apply3AssAppName))
                                apply3 += " & " + apply3AssAppName;
                        }
                        if (!string.IsNullOrWhiteSpace(apply4AppName))
                        {
                            apply4 = apply4AppName;
                            if (!string.IsNullOrWhiteSpace(apply4AssAppName))
                                apply4 += " & " + apply4AssAppName;
                        }

                        HelperMethods.ReplaceDocumentText(templateDocument, "<BR_MEM>", bibleReadingStudentAppName);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP1_MEMS>", apply1);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP2_MEMS>", apply2);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP3_MEMS>", apply3);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AP4_MEMS>", apply4);

                        // Next week is found by adding exactly 7 days to this schedule's date
                        // within the same language group. If none exists, the main and next-week
                        // tags stay for RemoveUnreplacedTags.
                        CLMSchedule nextMidweekMeeting = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == clmSchedule.Date.Date.AddDays(7) && x.LanguageGroupID == LanguageGroup.ID);
                        if (nextMidweekMeeting is not null)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<MAIN>", programUi.Main + ":");
                            // One summary line per school of next week. Slot i picks the main
                            // class (1) or an auxiliary class (2 or 3); slots above 3 are built
                            // but not written anywhere.
                            for (int i = 1; i <= nextMidweekMeeting.SchoolsThisWeek; i++)
                            {

                                // Reset for each school so that names from the previous slot
                                // cannot carry over.
                                var lastMemorial = "";

                                bibleReadingStudentAppName = "";
                                apply1AppName = "";
                                apply1AssAppName = "";
                                apply2AppName = "";
                                apply2AssAppName = "";
                                apply3AppName = "";
                                apply3AssAppName = "";
                                apply4AppName = "";
                                apply4AssAppName = "";

                                bibleReadingStudentAppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.BibleReading, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply1AppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply1AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply2AppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply2AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply3AppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply3AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply4AppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply4AssAppName = _nwsDataObject.GetCLMAssignmentPersonName(nextMidweekMeeting.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);

                                apply1 = "";
                                apply2 = "";
                                apply3 = "";
                                apply4 = "";

                                if (!string.IsNullOrWhiteSpace(apply1AppName))
                                {
                                    apply1 = apply1AppName;
                                    if (!string.IsNullOrWhiteSpace(apply1AssAppName))
                                        apply1 += " & " + apply1AssAppName;
                                }
                                if (!string.IsNullOrWhiteSpace(apply2AppName))
                                {
                                    apply2 = apply2AppName;
                                    if (!string.IsNullOrWhiteSpace(apply2AssAppName))
                                        apply2 += " & " + apply2AssAppName;
                                }
                                if (!string.IsNullOrWhiteSpace(apply3AppName))
                                {
                                    apply3 = apply3AppName;
                                    if (!string.IsNullOrWhiteSpace(apply3AssAppName))
                                        apply3 += " & " + apply3AssAppName;
                                }
                                if (!string.IsNullOrWhiteSpace(apply4AppName))
                                {
                                    apply4 = apply4AppName;
                                    if (!string.IsNullOrWhiteSpace(apply4AssAppName))
                                        apply4 += " & " + apply4AssAppName;
                                }

                                // Builds "BR: Ann | Part1: Bea & Cy | Part2: Dan | " in the same
                                // way as for this week. Apply 3 and 4 are added only when next
                                // week's stored apply type is not None.
                                lastMemorial += programUi.BibleReadingShort + ": " + bibleReadingStudentAppName + " | ";
                                lastMemorial += _nwsDataObject.GetCLMPartTitle(nextMidweekMeeting.Date, PartTypes.Apply1, LanguageGroup.ID) + ": " + apply1 + " | ";
                                lastMemorial += _nwsDataObject.GetCLMPartTitle(nextMidweekMeeting.Date, PartTypes.Apply2, LanguageGroup.ID) + ": " + apply2 + " | ";
                                if (nextMidweekMeeting.Apply3Type != (int)ApplyTypes.None)
                                    lastMemorial += _nwsDataObject.GetCLMPartTitle(nextMidweekMeeting.Date, PartTypes.Apply3, LanguageGroup.ID) + ": " + apply3 + " | ";
                                if (nextMidweekMeeting.Apply4Type != (int)ApplyTypes.None)
                                    lastMemorial += _nwsDataObject.GetCLMPartTitle(nextMidweekMeeting.Date, PartTypes.Apply4, LanguageGroup.ID) + ": " + apply4 + " | ";
                                // Trims the trailing separator and spaces, then adds one leading
                                // space. "BR: Ann | Part2: Dan | " becomes " BR: Ann | Part2:
                                // Dan". If the last part has no names, it ends as "Part2:".
                                lastMemorial = " " + lastMemorial.TrimEnd('|', ' ');

                                if (i == 1)
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<NEXT_WEEK_MAIN>", lastMemorial);
                                else if (i == 2)
                                {
                                    // The auxiliary labels are filled only when next week actually
                                    // has that school, so unused label tags are left for removal.
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX1>", programUi.Auxiliary1Short + ":");
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<NEXT_WEEK_AUX1>", lastMemorial);
                                }
                                else if (i == 3)
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX2>", programUi.Auxiliary2Short + ":");
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<NEXT_WEEK_AUX2>", lastMemorial);
                                }
                            }
                        }

                        // Must run before the next week's copy is appended, so that whole-document
                        // replacements in the next pass find no leftover tags in this copy.
                        HelperMethods.RemoveUnreplacedTags(templateDocument);

                        // In individual mode each week is saved and closed here, and the next
                        // iteration loads a fresh template.
                        if (sendIndividually)
                        {
                            if (chairmanID != 0)
                            {
                                var partID = _nwsDataObject.Congregation.ID + "-" + chairmanID.ToString();
                                // File name is "congregationID-personID_yyyyMMdd_Name" followed by
                                // the outline label. The date uses the invariant culture so digits
                                // and order do not depend on user settings, e.g.
                                // "12-34_20240108_Name Label".
                                var filename = partID + "_" + midweekMeetingDateTimeThisBlank.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "_" + _nwsDataObject.GetPersonName(chairmanID, nameFormat) + " " + programUi.ChairmanOutline;
                                // The cleaned name plus the extension for the chosen format
                                // becomes the path inside the attachments folder, replacing the
                                // outputFile parameter for this week.
                                filename = HelperMethods.CleanFileName(filename) + HelperMethods.GetAttachmentExtension(fileFormat);
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + filename;

                                if (fileFormat == ExportFormat.Word)
                                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                                else if (fileFormat == ExportFormat.PDF)
                                {
                                    // Individual PDFs embed their fonts in the file.
                                    templateDocument.EmbedFontsInFile = true;
                                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                                }
                                else if (fileFormat == ExportFormat.XPS)
                                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                                else if (fileFormat == ExportFormat.Image)
                                {

                                    // Only page index 0 is rendered, and the bitmap is written in
                                    // PNG format.
                                    var imagesLocal = templateDocument.SaveToImages(0, ImageType.Bitmap);
                                    imagesLocal.Save(outputFile, ImageFormat.Png);
                                }
                            }

                            // Closed whether or not a file was written, since weeks without a
                            // chairman are not saved.
                            templateDocument.Close();
                        }

                        // In individual mode this only ever moves from 0 to 1, because the counter
                        // is reset at the top of each printed week; it still marks that something
                        // was printed.
                        documentCounter += 1;
                    }
                }
                // Nothing printed: every selected week lacked a schedule or had an event that
                // suppresses the outline.
                if (documentCounter == 0)
                {
                    // The warning is shown through the application dispatcher, so the dialog runs
                    // on the UI thread whatever thread called this method, and the call waits
                    // until the user closes it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CustomWarningInformationView warningView = new(_nwsDataObject.ProgramUI.NoInformationToPrintCheckEvents)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        warningView.ShowDialog();
                    });
                    return (false, attachmentPersonIDs);
                }
                // Combined mode saves once, after all weeks have been appended to the single
                // document.
                if (!sendIndividually)
                {
                    if (fileFormat == ExportFormat.Word)
                        templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                    else if (fileFormat == ExportFormat.PDF)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ExportFormat.XPS)
                        templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                    else if (fileFormat == ExportFormat.Image)
                    {
                        // As in individual mode, only the first page is rendered, so a combined
                        // image shows only the first week's outline.
                        var imagesLocal = templateDocument.SaveToImages(0, ImageType.Bitmap);
                        imagesLocal.Save(outputFile, ImageFormat.Png);
                    }

                    templateDocument.Close();
                }
                return (true, attachmentPersonIDs);
            }
            catch (Exception error)
            {
                // Any failure while loading, filling or saving is reported through the helper and
                // turns into (false, ids), keeping the IDs gathered before the failure.
                HelperMethods.ReportException(error, _nwsDataObject.ProgramUI);
                return (false, attachmentPersonIDs);
            }
        }
    }
}
