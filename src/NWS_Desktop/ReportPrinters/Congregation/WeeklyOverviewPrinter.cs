/*
 * Builds a congregation overview report covering several weeks from a Word template, then saves it
 * as Word, PDF, XPS or a PNG image. It returns a success flag and a list of keys for everyone
 * given a part. SaveSchedule loads the template for the first week and appends a fresh copy of the
 * template for each later week. It fills each copy's angle-bracket placeholders from midweek
 * schedules, congregation events, assignment and duty lists, and the weekend and field-service
 * schedules. Tables whose data is missing are deleted by index, tracked with a table counter for
 * each week. Any placeholder still unfilled is stripped by a regex before the next week is
 * appended. SaveSchedule resets the instance fields at the start of each call, so an instance
 * builds one report at a time.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc.Interface;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    class WeeklyOverviewPrinter
    {
        /// <summary>
        /// Source of every list, setting, lookup and name-formatting method used while printing. It
        /// is set once in the constructor and shared by every call.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// The report being built. It is replaced at the start of each call and again when the
        /// first week's template is loaded. Every later week is appended into it, so it holds a
        /// section for each week by the time it is saved.
        /// </summary>
        private Document templateDocument;
        /// <summary>
        /// Keys made of a congregation ID, a hyphen and a person or user ID. For example,
        /// congregation ID 12 and person 34 give "12-34". The list is reset on each call and grows
        /// for every filled part, duty, cleaning, garden, talk and field-service role. It is never
        /// deduplicated, and it is returned to the caller even when saving fails.
        /// </summary>
        private List<string> personsWithPart;
        /// <summary>
        /// Language group the report is printed for. An ID above zero switches the language
        /// resources and the congregation name shown. Its ID also filters the schedules, events and
        /// weekend assignments looked up for each week.
        /// </summary>
        private OtherGroup LanguageGroup;
        /// <summary>
        /// Only stores the data object. Nothing is read until SaveSchedule runs.
        /// </summary>
        public WeeklyOverviewPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns (true, keys) after the file is written. If any step throws, it returns (false,
        /// keys collected so far); the exception is reported, not rethrown. Weeks are processed in
        /// date order whatever order the list has. includeAddresses is passed only to the
        /// field-service loader, so it has no effect when includeFieldService is false. template
        /// supplies the default file path. For paths containing "Shades", its Type and Name are
        /// also used to find single-school or double-school variants.
        /// </summary>
        public (bool, List<String>) SaveSchedule(OtherGroup selectedLanguageGroup, List<Week> weeks, bool includeFieldService, bool includeAddresses, NameFormats nameFormat, ReportTemplate template, string outputFile, ExportFormat fileFormat)
        {
            personsWithPart = new List<string>();
            // A null selection falls back to the first midweek language group. LanguageGroup is
            // dereferenced right after this, so that list must not be empty when no group is
            // passed in.
            this.LanguageGroup = selectedLanguageGroup ?? _nwsDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();
            // Defaults are the congregation's own language resources. The block below overrides
            // them only for a language group with a positive ID.
            ProgramUI UI = _nwsDataObject.CongregationLanguageUI;
            CultureInfo culture = _nwsDataObject.CongregationLanguageCultureInfo;
            // Outlines and songs follow the chosen language, so talk titles and song titles print
            // in that language.
            List<Outline> outlines = _nwsDataObject.CongregationLanguageOutlines;
            List<Song> songs = _nwsDataObject.CongregationLanguageSongs;
            string langCode = _nwsDataObject.Congregation.LanguageCode;
            // An ID of zero or below counts as the congregation itself, so the defaults above and
            // the congregation name are kept.
            if (LanguageGroup.ID > 0)
            {
                UI = LanguageGroup.LanguageUI;
                culture = LanguageGroup.LanguageCultureInfo;
                outlines = LanguageGroup.LanguageOutlines;
                langCode = LanguageGroup.LanguageCode;
                songs = LanguageGroup.LanguageSongs;
            }
            // Bracket pair wrapped around every part length. With the default pair, a 10-minute
            // talk prints as the theme, a space, an opening bracket, 10, a space, the minutes
            // abbreviation and a closing bracket. For language codes A and PR the pair becomes a
            // colon and space with nothing after, so the same part prints as the theme, colon, 10
            // and the abbreviation.
            string langOpenBracket = " (";
            string langCloseBracket = ")";
            if (langCode == "A" || langCode == "PR")
            {
                langOpenBracket = ": ";
                langCloseBracket = "";
            }

            // Progress is reset, then advanced by an equal share just before each week is
            // processed. With four weeks each share is 25, so the value reaches 100 when the last
            // week starts, not when the file is saved. An empty week list makes this a double
            // division by zero, which gives infinity without throwing; the loop then never runs.
            _nwsDataObject.WaitingProgressPercent = 0;
            double increment = 100.0 / weeks.Count();

            try
            {
                // generate weekly overview
                templateDocument = new Document();
                // Paragraph style built once before the loop. It is added only to the document
                // loaded for the first week, and every later week is appended into that same
                // document.
                ParagraphStyle style = new ParagraphStyle(templateDocument);
                style.Name = "textStyle";
                style.CharacterFormat.FontSize = 14;
                style.CharacterFormat.Bold = true;
                style.CharacterFormat.TextColor = Color.Blue;
                style.ParagraphFormat.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                // Index of the section belonging to the week being filled. It stays 0 for the
                // first week and rises by one for each appended template. The code therefore
                // relies on each template file contributing exactly one section. A template with
                // more sections would make later section lookups land on the wrong week.
                int sectionPosition = 0;
                // OrderBy is deferred, so this sequence is sorted again each time it is
                // enumerated. That includes the First() call made inside the loop for every week.
                IOrderedEnumerable<Week> orderedWeeks = weeks.OrderBy(x => x.Date);
                foreach (Week week in orderedWeeks)
                {
                    _nwsDataObject.WaitingProgressPercent += increment;
                    string templatePath = "";
                    // Midweek schedule for this week and group, matched on the calendar date only.
                    // Null means there is no midweek data for the week. In that case no midweek
                    // placeholders are filled and the midweek table is removed further down.
                    CLMSchedule scheduleMidweekRaw = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    // A variant template is chosen only when the path contains "Shades" and
                    // midweek data exists. Exactly 2 schools picks the variant with Multiple 2;
                    // any other count, such as 1 or 3, picks Multiple 1. If no template with the
                    // same Type and Name has that Multiple, the path passed in is used unchanged.
                    if (scheduleMidweekRaw != null && template.FilePath.Contains("Shades"))
                    {
                        if (scheduleMidweekRaw.SchoolsThisWeek == 2)
                        {
                            templatePath = _nwsDataObject.Templates.FirstOrDefault(x => x.Type == template.Type && x.Name == template.Name && x.Multiple == 2)?.FilePath ?? template.FilePath;
                        }
                        else
                        {
                            templatePath = _nwsDataObject.Templates.FirstOrDefault(x => x.Type == template.Type && x.Name == template.Name && x.Multiple == 1)?.FilePath ?? template.FilePath;
                        }
                    }
                    else
                    {
                        templatePath = template.FilePath;
                    }

                    
                    // The first week replaces the document with a fresh load of its template file.
                    // Every later week appends its template's content at the end of the same
                    // document and moves sectionPosition on to the new section. Week equality with
                    // the first element of the sorted sequence decides which week counts as first.
                    if(week == orderedWeeks.First())
                    {
                        templateDocument = new Document();
                        templateDocument.LoadFromFile(templatePath);
                        templateDocument.Styles.Add(style);
                    }
                    else
                    {
                        templateDocument.InsertTextFromFile(templatePath, FileFormat.Docx);
                        sectionPosition++;
                    }
                    



                    // Index of the next table to fill or delete in this week's section. It starts
                    // at 1, so table 0 of the section is never touched here. Each optional table
                    // is either kept, which advances the index, or removed, which leaves the index
                    // unchanged because the next table slides into that slot. The order of the
                    // blocks below must therefore match the order of tables in the template.
                    int tableposition = 1;
                    // ReplaceDocumentText works over the whole document, not just this week's
                    // section. That only works because each earlier week's placeholders were
                    // filled or stripped by the regex at the end of its iteration. So the newly
                    // appended copy is the only place where tags remain.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", UI.WeeklyOverview);
                    if (LanguageGroup.ID > 0)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    }
                    // The printed date is formatted with ToString without a culture, so it follows
                    // the current thread culture. The week and meeting texts use the chosen
                    // language culture instead.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", UI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.ShortDateFormat));

                    // The week label spans the seven days from week.Date to six days later. It
                    // uses the configured range format and the language culture.
                    string WeekString = HelperMethods.GetDateRangeString(week.Date, week.Date.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, culture);

                    // get congregation events this week
                    List<CongregationEvent> eventsThisWeek = _nwsDataObject.GetCongregationEventsThisWeek(week.Date, this.LanguageGroup.ID);
                    // Only the first event of each of these two types drives the meeting-time and
                    // Bible study logic below. All of the week's events still appear in the label
                    // line.
                    CongregationEvent circuitOverseerEvent = eventsThisWeek.FirstOrDefault(x => x.Type == EventTypes.CircuitOverseer);
                    CongregationEvent meetingDayChangeEvent = eventsThisWeek.FirstOrDefault(x => x.Type == EventTypes.MeetingDayChange);
                    string eventTypesText = "";
                    foreach (CongregationEvent item in eventsThisWeek)
                    {
                        // Each event's label is read from the UI array at the index the helper
                        // maps its type to. Two events give "X, Y, ", which the trims below reduce
                        // to "X, Y". The space must be trimmed first, otherwise the trailing comma
                        // would not be at the end of the string when TrimEnd(',') runs.
                        eventTypesText += UI.EventTypes[HelperMethods.EventTypeToIndex(item.Type)] + ", ";
                    }
                    eventTypesText = eventTypesText.TrimEnd(' ').TrimEnd(',');
                    // The event line is added under the date range only when the week has at least
                    // one event.
                    if (!String.IsNullOrEmpty(eventTypesText))
                    {
                        WeekString += Environment.NewLine + eventTypesText;
                    }

                    HelperMethods.ReplaceDocumentText(templateDocument, "<WEEK>", WeekString);
                    if (scheduleMidweekRaw != null)
                    {
                        // The school count drives the per-school assignment loop below. It also
                        // drove the template variant chosen above.
                        int numSchools = scheduleMidweekRaw.SchoolsThisWeek;
                        // Start from the group's regular midweek meeting day and time for this
                        // week, as computed by the helper.
                        DateTime DatemWmidweekDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(week.Date, _nwsDataObject, LanguageGroup);
                        
                        // A circuit overseer visit takes precedence over a meeting-day change,
                        // because the change is only checked in the else branch. The meeting moves
                        // to the day after week.Date, keeping the regular hour and minute with
                        // seconds zeroed. A regular 19:30 meeting later in the week is therefore
                        // shown at 19:30 on that next day.
                        if (circuitOverseerEvent != null)
                        {
                            DatemWmidweekDateTime = new DateTime(week.Date.AddDays(1).Year, week.Date.AddDays(1).Month, week.Date.AddDays(1).Day, DatemWmidweekDateTime.Hour, DatemWmidweekDateTime.Minute, 0);
                        }
                        else if (meetingDayChangeEvent != null)
                        {
                            // A meeting-day change moves the midweek meeting only when its start
                            // falls on a weekday. A weekend start is applied to the weekend
                            // meeting further down instead. StartDate.Value throws if the event
                            // has no start date, and the catch block turns that into a failed
                            // save.
                            if (!HelperMethods.IsWeekendDate(meetingDayChangeEvent.StartDate.Value))
                            {
                                DatemWmidweekDateTime = meetingDayChangeEvent.StartDate.Value;
                            }
                        }
                        // Midweek headings and labels are filled only when a schedule exists.
                        // Without one, the whole midweek table is deleted instead.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MIDWEEK_MEETING>", UI.MidweekMeeting);
                        // Time first, then the full weekday name, a comma and the configured date,
                        // all in the language culture. Spire.Doc's Replace is called directly here
                        // with both flags true, requesting case-sensitive, whole-word matching.
                        // The other direct Replace calls in this method use the same flags.
                        templateDocument.Replace("<MIDWEEK_MEETING_DAY_TIME>", DatemWmidweekDateTime.ToString(_nwsDataObject.Settings.TimeFormat, culture) + " " + DatemWmidweekDateTime.ToString("dddd, " + _nwsDataObject.Settings.DateFormat, culture), true, true);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN>", UI.Chairman);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PRAYER>", UI.Prayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OPENING_PRAYER>", UI.OpeningPrayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CLOSING_PRAYER>", UI.ClosingPrayer);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MAIN_HALL>", UI.MainHall);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_FROM_GODS_WORD>", UI.TreasuresFromGodsWord);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<APPLY_YOURSELF_TO_THE_FIELD_MINISTRY>", UI.ApplyYourselfToTheFieldMinistry);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<LIVING_AS_CHRISTIANS>", UI.LivingAsChristians);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<OPENING_COMMENTS>", UI.OpeningCommentsCLM);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<REVIEW>", UI.S140ReviewText);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR_SHORT>", UI.AuxiliaryClassroomCounselorShort);

                        // Each song line is the localised word for song followed by the number and
                        // title looked up in the chosen language's song list.
                        templateDocument.Replace("<SONG1>", UI.Song + " " + _nwsDataObject.GetSongAndTitle(scheduleMidweekRaw.Song1, songs), true, true);
                        templateDocument.Replace("<SONG2>", UI.Song + " " + _nwsDataObject.GetSongAndTitle(scheduleMidweekRaw.Song2, songs), true, true);
                        templateDocument.Replace("<SONG3>", UI.Song + " " + _nwsDataObject.GetSongAndTitle(scheduleMidweekRaw.Song3, songs), true, true);
                        // Part lengths come from the schedule and are wrapped in the bracket pair
                        // chosen at the top of the method.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TREASURES_THEME>", scheduleMidweekRaw.TreasuresTalkTheme + langOpenBracket + scheduleMidweekRaw.TreasuresTalkLength.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);

                        // Spiritual gems and the Bible reading carry the fixed part numbers 2 and
                        // 3. The reading always shows 4 minutes, whatever the schedule holds.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<DIGGING_FOR_SPIRITUAL_GEMS>", "2. " + UI.SpiritualGems + ": " + scheduleMidweekRaw.SpiritualGemsDescription + langOpenBracket + scheduleMidweekRaw.SpiritualGemsLength.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<READING>", "3. " + UI.BibleReading + langOpenBracket + "4 " + UI.MinutesAbbreviation + langCloseBracket);

                        // Apply part titles are fetched per date and language group. A blank title
                        // leaves its AP tag unfilled. The closing regex then empties that text,
                        // but the row itself is kept unless the type check further down removes
                        // it.
                        string apply1Title = _nwsDataObject.GetCLMPartTitle(scheduleMidweekRaw.Date, PartTypes.Apply1, this.LanguageGroup.ID);
                        string apply2Title = _nwsDataObject.GetCLMPartTitle(scheduleMidweekRaw.Date, PartTypes.Apply2, this.LanguageGroup.ID);
                        string apply3Title = _nwsDataObject.GetCLMPartTitle(scheduleMidweekRaw.Date, PartTypes.Apply3, this.LanguageGroup.ID);
                        string apply4Title = _nwsDataObject.GetCLMPartTitle(scheduleMidweekRaw.Date, PartTypes.Apply4, this.LanguageGroup.ID);
                        if (!String.IsNullOrWhiteSpace(apply1Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1>", apply1Title + langOpenBracket + scheduleMidweekRaw.Apply1Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        if (!String.IsNullOrWhiteSpace(apply2Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2>", apply2Title + langOpenBracket + scheduleMidweekRaw.Apply2Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        if (!String.IsNullOrWhiteSpace(apply3Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3>", apply3Title + langOpenBracket + scheduleMidweekRaw.Apply3Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        if (!String.IsNullOrWhiteSpace(apply4Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4>", apply4Title + langOpenBracket + scheduleMidweekRaw.Apply4Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        // In a circuit overseer week the Bible study slot shows the schedule's CBS
                        // description with a fixed 30 minutes, and the conductor/reader label is
                        // blanked. Otherwise it shows the part number, the study label and the
                        // scheduled length. For example, part 7 with length 30 prints "7. ", the
                        // label, then 30 and the abbreviation inside the brackets. UI.SPACECHAR
                        // separates the number from the abbreviation here instead of a plain
                        // space.
                        if (circuitOverseerEvent != null)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS>", scheduleMidweekRaw.CBSDescription + langOpenBracket + "30" + UI.SPACECHAR + UI.MinutesAbbreviation + langCloseBracket);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<COND_READ>", "");
                        }
                        else
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS>", scheduleMidweekRaw.CBSPartNumber + ". " + UI.CongregationBibleStudy + langOpenBracket + scheduleMidweekRaw.CBSLength.ToString() + UI.SPACECHAR + UI.MinutesAbbreviation + langCloseBracket);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<COND_READ>", UI.Conductor + "/" + UI.Reader);
                        }
                        // Living part titles default to the stored theme. Parts of the local-needs
                        // type take their title from GetLocalNeedsTitle instead.
                        string living1Title = scheduleMidweekRaw.Living1Theme;
                        if (scheduleMidweekRaw.Living1Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living1Title = _nwsDataObject.GetLocalNeedsTitle(scheduleMidweekRaw, PartTypes.Living1);
                        }
                        string living2Title = scheduleMidweekRaw.Living2Theme;
                        if (scheduleMidweekRaw.Living2Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living2Title = _nwsDataObject.GetLocalNeedsTitle(scheduleMidweekRaw, PartTypes.Living2);
                        }
                        string living3Title = scheduleMidweekRaw.Living3Theme;
                        if (scheduleMidweekRaw.Living3Type == (int)CLMLivingType.LocalNeeds)
                        {
                            living3Title = _nwsDataObject.GetLocalNeedsTitle(scheduleMidweekRaw, PartTypes.Living3);
                        }
                        // Rows of the midweek table are removed by fixed index in descending
                        // order: Living3's row 15 before Living2's row 14, then Apply4's row 11
                        // before Apply3's row 10. Deleting the higher index first keeps the lower
                        // indexes pointing at the same rows. Reversing the order would shift the
                        // rows and delete the wrong one. The indexes assume the template's
                        // unaltered layout of the table at tableposition, which is still 1 here.
                        if (!String.IsNullOrWhiteSpace(living3Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP3>", living3Title + langOpenBracket + scheduleMidweekRaw.Living3Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        else
                        {
                            if (templatePath.Contains("Shades"))
                            {
                                templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(15);
                            }
                            else
                            {
                                templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(15);
                            }
                        }
                        if (!String.IsNullOrWhiteSpace(living2Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP2>", living2Title + langOpenBracket + scheduleMidweekRaw.Living2Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        else
                        {
                            if (templatePath.Contains("Shades"))
                            {
                                templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(14);
                            }
                            else
                            {
                                templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(14);
                            }
                        }
                        // Living1 never has its row removed. A blank title only leaves its tag for
                        // the closing regex.
                        if (!String.IsNullOrWhiteSpace(living1Title))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<LP1>", living1Title + langOpenBracket + scheduleMidweekRaw.Living1Length.ToString() + " " + UI.MinutesAbbreviation + langCloseBracket);
                        }
                        // A type of 0 counts as no part for Apply3 and Apply4. Their rows are
                        // deleted even if a title was written into them above.
                        if (scheduleMidweekRaw.Apply4Type == 0)
                        {
                            templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(11);
                        }
                        if (scheduleMidweekRaw.Apply3Type == 0)
                        {
                            templateDocument.Sections[sectionPosition].Tables[tableposition].Rows.RemoveAt(10);
                        }
                        // Holder of each single-person part for this date and group. A value of 0
                        // means nobody is assigned. The name tag is then left for the closing
                        // regex and no key is recorded.
                        int chairmanPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Chairman, 1, this.LanguageGroup.ID);
                        int openingPrayerPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.OpeningPrayer, 1, this.LanguageGroup.ID);
                        int closingPrayerPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.ClosingPrayer, 1, this.LanguageGroup.ID);
                        int treasuresTalkPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.TreasuresTalk, 1, this.LanguageGroup.ID);
                        int spiritualGemsPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.SpiritualGems, 1, this.LanguageGroup.ID);
                        int living1PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Living1, 1, this.LanguageGroup.ID);
                        int living2PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Living2, 1, this.LanguageGroup.ID);
                        int living3PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Living3, 1, this.LanguageGroup.ID);
                        int cbsPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.CBS, 1, this.LanguageGroup.ID);
                        int cbsReaderPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.CBSReader, 1, this.LanguageGroup.ID);
                        // Every assigned part both fills its tag and records the holder's key. A
                        // person with several parts therefore appears several times in the
                        // returned list.
                        if (chairmanPersonID != 0)
                        {
                            templateDocument.Replace("<CHAIRMAN_MEM>", _nwsDataObject.GetPersonName(chairmanPersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + chairmanPersonID);
                        }
                        if (openingPrayerPersonID != 0)
                        {
                            templateDocument.Replace("<OPENINGPRAYER>", _nwsDataObject.GetPersonName(openingPrayerPersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + openingPrayerPersonID);
                        }
                        if (closingPrayerPersonID != 0)
                        {
                            templateDocument.Replace("<CLOSINGPRAYER>", _nwsDataObject.GetPersonName(closingPrayerPersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + closingPrayerPersonID);
                        }
                        if (treasuresTalkPersonID != 0)
                        {
                            templateDocument.Replace("<TREASURES_MEM>", _nwsDataObject.GetPersonName(treasuresTalkPersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + treasuresTalkPersonID);
                        }
                        if (spiritualGemsPersonID != 0)
                        {
                            templateDocument.Replace("<GEMS_MEM>", _nwsDataObject.GetPersonName(spiritualGemsPersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + spiritualGemsPersonID);
                        }
                        if (living1PersonID != 0)
                        {
                            templateDocument.Replace("<LP1_MEM>", _nwsDataObject.GetPersonName(living1PersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + living1PersonID);
                        }
                        if (living2PersonID != 0)
                        {
                            templateDocument.Replace("<LP2_MEM>", _nwsDataObject.GetPersonName(living2PersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + living2PersonID);
                        }
                        if (living3PersonID != 0)
                        {
                            templateDocument.Replace("<LP3_MEM>", _nwsDataObject.GetPersonName(living3PersonID, nameFormat, "", false), true, true);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + living3PersonID);
                        }
                        // In an overseer week the study shows the overseer's name from the
                        // schedule record. The conductor and reader fetched above are neither
                        // printed nor recorded.
                        if (circuitOverseerEvent != null)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTOR>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_READER>", "");
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_MEM>", UI.CircuitOverseerAbbreviation + ": " + scheduleMidweekRaw.COName);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_READER_MEM>", "");
                        }
                        else
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CONDUCTOR>", UI.Conductor);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CBS_READER>", UI.Reader);
                            if (cbsPersonID != 0)
                            {
                                templateDocument.Replace("<CBS_MEM>", _nwsDataObject.GetPersonName(cbsPersonID, nameFormat, "", false), true, true);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cbsPersonID);
                            }
                            if (cbsReaderPersonID != 0)
                            {
                                templateDocument.Replace("<CBS_READER_MEM>", _nwsDataObject.GetPersonName(cbsReaderPersonID, nameFormat, "", false), true, true);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cbsReaderPersonID);
                            }
                        }
                        // One pass for each school, from 1 to SchoolsThisWeek; zero schools skips
                        // the loop. Tag names embed the school number, so school 2's Apply3 holder
                        // goes to AP3S2_MEM. The template must carry a full set of tags for each
                        // school it shows.
                        for (int nowSchool = 1; nowSchool <= numSchools; nowSchool++)
                        {
                            int personID = 0;
                            // School 2 also fills the auxiliary classroom counselor line when one
                            // is assigned, and blanks its three tags otherwise.
                            if (nowSchool == 2)
                            {
                                personID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.AuxiliaryClassroomCounselor, nowSchool, this.LanguageGroup.ID);
                                if (personID != 0)
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR>", UI.AuxiliaryClassroomCounselor);
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_CLASS>", UI.AuxiliaryClassroom);
                                    string personName = _nwsDataObject.GetPersonName(personID, nameFormat, "", false);
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_MEM>", personName);
                                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + personID);
                                }
                                else
                                {
                                    string mystringa = "";
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_COUNSELOR>", mystringa);
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_CLASS>", mystringa);
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AUX_MEM>", mystringa);
                                }
                            }
                            else if (nowSchool == 3)
                            {
                                personID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.CBSReader, nowSchool, this.LanguageGroup.ID);
                            }
                            // Assignments for this school number. As above, 0 means no one is
                            // assigned.
                            int bibleReadingPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.BibleReading, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply1PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply1, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply1AssistantPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply1Assistant, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply2PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply2, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply2AssistantPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply2Assistant, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply3PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply3, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply3AssistantPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply3Assistant, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply4PersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply4, nowSchool, LanguageGroup?.ID ?? -2);
                            int apply4AssistantPersonID = _nwsDataObject.GetCLMAssignmentPersonID(scheduleMidweekRaw.Date, PartTypes.Apply4Assistant, nowSchool, LanguageGroup?.ID ?? -2);

                            if (bibleReadingPersonID != 0)
                            {
                                templateDocument.Replace("<BRS" + nowSchool + "_MEM>", _nwsDataObject.GetPersonName(bibleReadingPersonID, nameFormat, "", false), true, true);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + bibleReadingPersonID);
                            }
                            if (bibleReadingPersonID != 0)
                            {
                                templateDocument.Replace("<BRS" + nowSchool + "_MEM>", _nwsDataObject.GetPersonName(bibleReadingPersonID, nameFormat, "", false), true, true);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + bibleReadingPersonID);
                            }

                            // Each apply string is the student's name plus " & " and the
                            // assistant's name when there is one. An assistant is shown and
                            // recorded only when the main student is assigned. The strings start
                            // empty, so the AP tags below are cleared for this school even when
                            // nobody is assigned.
                            string apply1String = "";
                            string apply2String = "";
                            string apply3String = "";
                            string apply4String = "";
                            if (apply1PersonID != 0)
                            {
                                apply1String = _nwsDataObject.GetPersonName(apply1PersonID, nameFormat, "", false);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply1PersonID);
                                if (apply1AssistantPersonID != 0)
                                {
                                    apply1String += " & " + _nwsDataObject.GetPersonName(apply1AssistantPersonID, nameFormat, "", false);
                                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply1AssistantPersonID);
                                }
                            }
                            if (apply2PersonID != 0)
                            {
                                apply2String = _nwsDataObject.GetPersonName(apply2PersonID, nameFormat, "", false);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply2PersonID);
                                if (apply2AssistantPersonID != 0)
                                {
                                    apply2String += " & " + _nwsDataObject.GetPersonName(apply2AssistantPersonID, nameFormat, "", false);
                                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply2AssistantPersonID);
                                }
                            }
                            if (apply3PersonID != 0)
                            {
                                apply3String = _nwsDataObject.GetPersonName(apply3PersonID, nameFormat, "", false);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply3PersonID);
                                if (apply3AssistantPersonID != 0)
                                {
                                    apply3String += " & " + _nwsDataObject.GetPersonName(apply3AssistantPersonID, nameFormat, "", false);
                                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply3AssistantPersonID);
                                }
                            }
                            if (apply4PersonID != 0)
                            {
                                apply4String = _nwsDataObject.GetPersonName(apply4PersonID, nameFormat, "", false);
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply4PersonID);
                                if (apply4AssistantPersonID != 0)
                                {
                                    apply4String += " & " + _nwsDataObject.GetPersonName(apply4AssistantPersonID, nameFormat, "", false);
                                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + apply4AssistantPersonID);
                                }
                            }
                            // These replacements run even with empty strings, clearing this
                            // school's tags before the next school or week.
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP1S" + nowSchool + "_MEM>", apply1String);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP2S" + nowSchool + "_MEM>", apply2String);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP3S" + nowSchool + "_MEM>", apply3String);
                            HelperMethods.ReplaceDocumentText(templateDocument, "<AP4S" + nowSchool + "_MEM>", apply4String);
                        }
                        // Times come from the helper and are formatted with the short time format.
                        // Indexes 0 to 16 are read, so the list must hold at least 17 entries. A
                        // shorter list throws, and the whole save is reported as failed.
                        List<DateTime> timings = HelperMethods.GetMeetingTimes(_nwsDataObject, scheduleMidweekRaw, this.LanguageGroup, circuitOverseerEvent);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TA>", (timings)[0].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TB>", (timings)[1].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TC>", (timings)[2].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TD>", (timings)[3].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TE>", (timings)[4].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TF>", (timings)[5].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TG>", (timings)[6].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TH>", (timings)[7].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TI>", (timings)[8].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TJ>", (timings)[9].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TK>", (timings)[10].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        // TL and TM are filled only when Living2 or Living3 has a non-zero length.
                        // Otherwise their tags are left for the closing regex.
                        if (scheduleMidweekRaw.Living2Length != 0)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TL>", (timings)[11].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        }

                        if (scheduleMidweekRaw.Living3Length != 0)
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<TM>", (timings)[12].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        }

                        HelperMethods.ReplaceDocumentText(templateDocument, "<TN>", (timings)[13].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TO>", (timings)[14].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TP>", (timings)[15].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TX>", (timings)[16].ToString(_nwsDataObject.Settings.TimeFormatShort));
                        // The midweek table was kept, so the index moves to the next table.
                        tableposition += 1;
                    }
                    else
                    {
                        // No midweek schedule, so the midweek table itself is removed.
                        // tableposition stays where it is, and the next table takes over that
                        // index.
                        templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                    }
                    // When duties are grouped by week, a single combined heading is written into
                    // the weekend slot. Otherwise separate midweek and weekend headings are
                    // filled. Any heading tag not filled here is stripped at the end of the
                    // iteration.
                    if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_DUTIES>", UI.Duties);
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MIDWEEK_DUTIES>", UI.MidweekDuties);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_DUTIES>", UI.WeekendDuties);
                    }
                    // Duty column names come from congregation settings and are written every
                    // week, whether or not anyone holds the duty.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY1>", _nwsDataObject.CongregationSchedule.Duty1Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY2>", _nwsDataObject.CongregationSchedule.Duty2Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY3>", _nwsDataObject.CongregationSchedule.Duty3Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY4>", _nwsDataObject.CongregationSchedule.Duty4Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY5>", _nwsDataObject.CongregationSchedule.Duty5Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY6>", _nwsDataObject.CongregationSchedule.Duty6Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY7>", _nwsDataObject.CongregationSchedule.Duty7Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY8>", _nwsDataObject.CongregationSchedule.Duty8Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY9>", _nwsDataObject.CongregationSchedule.Duty9Name);

                    // Cleaning mode 0 writes one combined heading into the weekend slot. Any other
                    // value splits midweek and weekend cleaning.
                    if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CLEANING>", UI.Cleaning);
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MIDWEEK_CLEANING>", UI.MidweekCleaning);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CLEANING>", UI.WeekendCleaning);
                    }

                    HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE1>", _nwsDataObject.CongregationSchedule.CleaningType1);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE2>", _nwsDataObject.CongregationSchedule.CleaningType2);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE3>", _nwsDataObject.CongregationSchedule.CleaningType3);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE4>", _nwsDataObject.CongregationSchedule.CleaningType4);

                    // The midweek duty and cleaning assignments for this week and group are built
                    // every week, whatever the modes are. Weekly duty mode and cleaning mode 0
                    // read this object again for the second duties and cleaning tables further
                    // down.
                    LifeAndMinistryMeetingSchedule cLMMeetingSchedule = new LifeAndMinistryMeetingSchedule(_nwsDataObject);
                    cLMMeetingSchedule.CreateSchedule(week.Date, this.LanguageGroup.ID);

                    // Weekly duty mode has no separate midweek duties, so the table at the current
                    // index is removed. The combined duties are filled into the second duties
                    // table later.
                    if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week)
                    {
                        templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                    }
                    else
                    {
                        // Duty holder IDs are strings here, and a blank value means unassigned.
                        // Duty 4 has four holder slots; every other duty has two.
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty1P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty1P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty2P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty2P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty3P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty3P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P3ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P3ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P4ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P4ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty5P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty5P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty6P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty6P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty7P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty7P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty8P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty8P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty9P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty9P2ID);
                        }

                        // Holders are joined with " & ", skipping blank second, third or fourth
                        // holders. For example, two holders print as "Name A & Name B".
                        string duty1MidweekPersons = cLMMeetingSchedule.Duty1P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P2Name))
                        {
                            duty1MidweekPersons += " & " + cLMMeetingSchedule.Duty1P2Name;
                        }

                        string duty2MidweekPersons = cLMMeetingSchedule.Duty2P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P2Name))
                        {
                            duty2MidweekPersons += " & " + cLMMeetingSchedule.Duty2P2Name;
                        }

                        string duty3MidweekPersons = cLMMeetingSchedule.Duty3P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P2Name))
                        {
                            duty3MidweekPersons += " & " + cLMMeetingSchedule.Duty3P2Name;
                        }

                        string duty4MidweekPersons = cLMMeetingSchedule.Duty4P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P2Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P2Name;
                        }
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P3Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P3Name;
                        }
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P4Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P4Name;
                        }

                        string duty5MidweekPersons = cLMMeetingSchedule.Duty5P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P2Name))
                        {
                            duty5MidweekPersons += " & " + cLMMeetingSchedule.Duty5P2Name;
                        }

                        string duty6MidweekPersons = cLMMeetingSchedule.Duty6P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P2Name))
                        {
                            duty6MidweekPersons += " & " + cLMMeetingSchedule.Duty6P2Name;
                        }

                        string duty7MidweekPersons = cLMMeetingSchedule.Duty7P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P2Name))
                        {
                            duty7MidweekPersons += " & " + cLMMeetingSchedule.Duty7P2Name;
                        }

                        string duty8MidweekPersons = cLMMeetingSchedule.Duty8P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P2Name))
                        {
                            duty8MidweekPersons += " & " + cLMMeetingSchedule.Duty8P2Name;
                        }

                        string duty9MidweekPersons = cLMMeetingSchedule.Duty9P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P2Name))
                        {
                            duty9MidweekPersons += " & " + cLMMeetingSchedule.Duty9P2Name;
                        }

                        // A blank combined string leaves its tag for the closing regex instead of
                        // writing an empty value.
                        if (!String.IsNullOrWhiteSpace(duty1MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY1_CLM_NAMES>", duty1MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty2MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY2_CLM_NAMES>", duty2MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty3MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY3_CLM_NAMES>", duty3MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty4MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY4_CLM_NAMES>", duty4MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty5MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY5_CLM_NAMES>", duty5MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty6MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY6_CLM_NAMES>", duty6MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty7MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY7_CLM_NAMES>", duty7MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty8MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY8_CLM_NAMES>", duty8MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty9MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY9_CLM_NAMES>", duty9MidweekPersons);
                        }

                        // The midweek duties table is removed only when no duty has a name in
                        // settings. If any duty is named, the table stays even when nobody is
                        // assigned to any duty this week.
                        if (String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            // Midweek duties table kept; move on to the midweek cleaning table.
                            tableposition += 1;
                        }
                    }


                    // Cleaning mode 0 has no separate midweek cleaning, so the table at the
                    // current index is removed.
                    if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
                    {
                        templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                    }
                    else
                    {
                        // Each cleaning type joins its first and second holders with " & ". This
                        // block records no keys for midweek cleaners.
                        string cleaningType1MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType1U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType1U2Name))
                        {
                            cleaningType1MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType1U2Name;
                        }

                        string cleaningType2MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType2U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType2U2Name))
                        {
                            cleaningType2MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType2U2Name;
                        }

                        string cleaningType3MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType3U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType3U2Name))
                        {
                            cleaningType3MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType3U2Name;
                        }

                        string cleaningType4MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType4U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType4U2Name))
                        {
                            cleaningType4MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType4U2Name;
                        }

                        if (!String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE1_MW_NAMES>", cleaningType1MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE2_MW_NAMES>", cleaningType2MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE3_MW_NAMES>", cleaningType3MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE4_MW_NAMES>", cleaningType4MidweekPersonsAssigned);
                        }
                        // The midweek cleaning table is dropped when nobody is assigned to any of
                        // the four types, whichever types are named in settings. This differs from
                        // the duties rule above, which looks at configured names.
                        if (String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned) &&
                            String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            tableposition += 1;
                        }
                    }

                    // Weekend duties and cleaning are built for the Saturday the helper returns
                    // for this week, for the selected group.
                    DateTime publicTalkSpeakerDayTime = HelperMethods.GetNextWeekday(week.Date, DayOfWeek.Saturday);
                    WeekendMeetingScheduleDutiesAppObject weekendMeetingSchedule = new WeekendMeetingScheduleDutiesAppObject();
                    weekendMeetingSchedule.CreateSchedule(_nwsDataObject, publicTalkSpeakerDayTime, this.LanguageGroup, false);

                    // Weekend meeting assignments are matched on week.Date plus five days. The
                    // field-service day mapping further down also treats week.Date as the first
                    // day of a Monday-to-Sunday week.
                    DateTime weekendSaturdayDate = week.Date.AddDays(5);
                    DateTime weekendDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(weekendSaturdayDate, _nwsDataObject, this.LanguageGroup);
                    // Only a meeting-day change that falls on a weekend moves the weekend meeting.
                    // A circuit overseer visit does not change the weekend time here.
                    if (meetingDayChangeEvent != null)
                    {
                        if (HelperMethods.IsWeekendDate(meetingDayChangeEvent.StartDate.Value))
                        {
                            weekendDateTime = meetingDayChangeEvent.StartDate.Value;
                        }
                    }
                    templateDocument.Replace("<WEEKEND_MEETING_DAY_TIME>", weekendDateTime.ToString(_nwsDataObject.Settings.TimeFormat, culture) + " " + weekendDateTime.ToString("dddd, " + _nwsDataObject.Settings.DateFormat, culture), true, true);
                    // The short weekend date uses the current thread culture. The long
                    // day-and-time text above uses the language culture.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_DATE>", weekendDateTime.ToString(_nwsDataObject.Settings.ShortDateFormat));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_MEETING>", UI.WeekendMeeting);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<PUBLIC_TALK>", UI.PublicTalk);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<PUBLIC_SPEAKER>", UI.PublicSpeaker);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN>", UI.Chairman);
                    // The reader label comes from a congregation setting rather than a UI text.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<WT_READER>", _nwsDataObject.CongregationSchedule.CustomWatchtowerReader);
  
                    // Each weekend role is the first assignment matching its type, that Saturday's
                    // date and the language group. Any further match of the same type on that date
                    // is ignored.
                    Assignment publicTalkAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.LocalPublicTalk && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    Assignment chairmanAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.Chairman && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    Assignment readerAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.WatchtowerReader && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    Assignment hospitalityAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.Hospitality && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    Assignment custom1Assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.CustomWeekend1 && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    Assignment custom2Assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.CustomWeekend2 && x.Date.Date == weekendSaturdayDate.Date && x.LanguageGroupID == this.LanguageGroup.ID);
                    // The public talk key uses the speaker's own congregation ID rather than the
                    // local one, so visiting speakers keep their home congregation. It is recorded
                    // only when that ID is not blank.
                    if (publicTalkAssignment != null && !String.IsNullOrWhiteSpace(publicTalkAssignment.PublicSpeakerCongregationID))
                    {
                        personsWithPart.Add(publicTalkAssignment.PublicSpeakerCongregationID + "-" + publicTalkAssignment.UserID);
                    }
                    if (chairmanAssignment != null)
                    {
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + chairmanAssignment.UserID);
                    }
                    if (readerAssignment != null)
                    {
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + readerAssignment.UserID);
                    }
                    // Hospitality is recorded only when assigned to a person. Assignments to
                    // groups or congregations have no person key.
                    if (hospitalityAssignment != null && hospitalityAssignment.AssignTo == AssignToTypes.Person)
                    {
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + hospitalityAssignment.UserID);
                    }
                    if (custom1Assignment != null)
                    {
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + custom1Assignment.UserID);
                    }
                    if (custom2Assignment != null)
                    {
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + custom2Assignment.UserID);
                    }

                    string publicTalkTitle = "";
                    string publicSpeakerName = "";
                    if (publicTalkAssignment != null)
                    {
                        // The talk title comes from the chosen language's outline list, matched by
                        // number. If no outline matches, the name stored on the assignment is
                        // used.
                        Outline outline = outlines.FirstOrDefault(x => x.Number == publicTalkAssignment.OutlineNumber);
                        if (outline != null)
                        {
                            publicTalkTitle = outline.Title;
                        }
                        else
                        {
                            publicTalkTitle = publicTalkAssignment.OutlineName;
                        }

                        // In an overseer week the title gains a separator and the final talk theme
                        // from the event. The speaker line shows the visiting speaker's name with
                        // the circuit overseer label on the next line.
                        if (circuitOverseerEvent != null)
                        {
                            publicTalkTitle += " | " + UI.FinalTalk + ": " + circuitOverseerEvent.WeekendServiceTalkTheme;
                            publicSpeakerName = publicTalkAssignment.VisitingSpeakerName + Environment.NewLine + "(" + UI.CircuitOverseer + ")";
                        }
                        else
                        {
                            // A speaker from the local congregation is named through GetPersonName
                            // with ID 0 and the speaker ID passed as a string, with the
                            // congregation name underneath. Other speakers go through the
                            // public-speaker lookups, with their congregation name underneath.
                            if (publicTalkAssignment.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID)
                            {
                                publicSpeakerName = _nwsDataObject.GetPersonName(0, nameFormat, publicTalkAssignment.SpeakerID.ToString(), false) + Environment.NewLine + "(" + _nwsDataObject.Congregation.Name + ")";
                            }
                            else
                            {
                                publicSpeakerName = _nwsDataObject.GetPublicSpeakerName(publicTalkAssignment.SpeakerID, nameFormat, publicTalkAssignment) + Environment.NewLine + "(" + _nwsDataObject.GetPublicSpeakerCongregationName(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment) + ")";
                            }
                        }
                        // A song of 0 or null adds nothing. Otherwise the song number is appended
                        // in brackets after the title.
                        if (publicTalkAssignment.Song != 0 && publicTalkAssignment.Song != null)
                        {
                            publicTalkTitle += " (" + UI.Song + " " + publicTalkAssignment.Song + ")";
                        }
                    }
                    // Chairman and reader names are resolved only when the assignment exists;
                    // otherwise they are empty strings.
                    string chairmanString = chairmanAssignment != null ? _nwsDataObject.GetPersonName(chairmanAssignment.UserID, nameFormat, "", false) : "";
                    string readerString = readerAssignment != null ? _nwsDataObject.GetPersonName(readerAssignment.UserID, nameFormat, "", false) : "";
                    // Hospitality and custom names come from GetAssignmentName, which receives the
                    // assignment even when it is null.
                    string hospitalityString = _nwsDataObject.GetAssignmentName(hospitalityAssignment);
                    string custom1String = _nwsDataObject.GetAssignmentName(custom1Assignment);
                    string custom2String = _nwsDataObject.GetAssignmentName(custom2Assignment);
                    string awayPublicTalksString = "";
                    // Away talks are every away-talk assignment on that Saturday for another
                    // congregation. The query has no language-group filter, so the same away talks
                    // appear on each group's report.
                    var awayTalksThisWeek = _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == weekendSaturdayDate.Date && x.Type == AssignmentTypes.AwayPublicTalk && x.OutgoingTalkCongregationID != _nwsDataObject.Congregation.ID);
                    // Each entry is the speaker's name with the host congregation in brackets on
                    // the next line. A newline separates entries but none follows the last one;
                    // Last() runs the query again on each pass to find it. The speaker's key uses
                    // the local congregation ID.
                    foreach (Assignment item in awayTalksThisWeek)
                    {
                        awayPublicTalksString += _nwsDataObject.GetPersonName(item.UserID, nameFormat, "", false) + Environment.NewLine + "(" + _nwsDataObject.GetPublicSpeakerCongregationName(item.OutgoingTalkCongregationID, item) + ")";
                        if (item != awayTalksThisWeek.Last())
                        {
                            awayPublicTalksString += Environment.NewLine;
                        }
                        personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + item.UserID);
                    }
                    if (publicTalkTitle != null)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PUBLIC_TALK_WEEKEND>", publicTalkTitle);
                    }
                    if (publicSpeakerName != null)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<PUBLIC_SPEAKER_WEEKEND>", publicSpeakerName);
                    }
                    if (chairmanString != null)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<CHAIRMAN_WEEKEND>", chairmanString);
                    }
                    if (readerString != null)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<READER_WEEKEND>", readerString);
                    }
                    // Labels for hospitality, the custom assignments and away talks are written
                    // only together with a non-blank value. Without a value both tags are stripped
                    // and the line reads empty.
                    if (!string.IsNullOrWhiteSpace(hospitalityString))
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<HOSPITALITY>", UI.Hospitality);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<HOSPITALITY_WEEKEND>", hospitalityString);
                    }
                    if (!string.IsNullOrWhiteSpace(custom1String))
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CUSTOM1_NAME>", custom1String);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CUSTOM1>", _nwsDataObject.CongregationSchedule.CustomWeekendAssignment1);
                    }
                    if (!string.IsNullOrWhiteSpace(custom2String))
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CUSTOM2_NAME>", custom2String);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEEKEND_CUSTOM2>", _nwsDataObject.CongregationSchedule.CustomWeekendAssignment2);
                    }
                    if (!String.IsNullOrWhiteSpace(awayPublicTalksString))
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AWAY_WEEKEND>", awayPublicTalksString);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<AWAY>", UI.Away);
                    }

                    // The weekend meeting table is always kept, so the index always moves past it.
                    tableposition += 1;

                    // Second duties table. In weekly mode it shows the combined week duties from
                    // the midweek schedule object built earlier. Otherwise it shows the weekend
                    // schedule's duties. Both paths fill the same WE_NAMES tags and remove the
                    // table under the same rule: only when no duty is named in settings.
                    if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week)
                    {
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty1P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty1P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty2P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty2P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty3P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty3P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P3ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P3ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P4ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty4P4ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty5P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty5P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty6P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty6P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty7P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty7P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty8P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty8P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty9P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.Duty9P2ID);
                        }

                        // Same joining as the split-mode midweek block, but the results fill the
                        // WE_NAMES tags of the second duties table.
                        string duty1MidweekPersons = cLMMeetingSchedule.Duty1P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty1P2Name))
                        {
                            duty1MidweekPersons += " & " + cLMMeetingSchedule.Duty1P2Name;
                        }

                        string duty2MidweekPersons = cLMMeetingSchedule.Duty2P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty2P2Name))
                        {
                            duty2MidweekPersons += " & " + cLMMeetingSchedule.Duty2P2Name;
                        }

                        string duty3MidweekPersons = cLMMeetingSchedule.Duty3P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty3P2Name))
                        {
                            duty3MidweekPersons += " & " + cLMMeetingSchedule.Duty3P2Name;
                        }

                        string duty4MidweekPersons = cLMMeetingSchedule.Duty4P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P2Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P2Name;
                        }
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P3Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P3Name;
                        }
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty4P4Name))
                        {
                            duty4MidweekPersons += " & " + cLMMeetingSchedule.Duty4P4Name;
                        }

                        string duty5MidweekPersons = cLMMeetingSchedule.Duty5P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty5P2Name))
                        {
                            duty5MidweekPersons += " & " + cLMMeetingSchedule.Duty5P2Name;
                        }

                        string duty6MidweekPersons = cLMMeetingSchedule.Duty6P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty6P2Name))
                        {
                            duty6MidweekPersons += " & " + cLMMeetingSchedule.Duty6P2Name;
                        }

                        string duty7MidweekPersons = cLMMeetingSchedule.Duty7P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty7P2Name))
                        {
                            duty7MidweekPersons += " & " + cLMMeetingSchedule.Duty7P2Name;
                        }

                        string duty8MidweekPersons = cLMMeetingSchedule.Duty8P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty8P2Name))
                        {
                            duty8MidweekPersons += " & " + cLMMeetingSchedule.Duty8P2Name;
                        }

                        string duty9MidweekPersons = cLMMeetingSchedule.Duty9P1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.Duty9P2Name))
                        {
                            duty9MidweekPersons += " & " + cLMMeetingSchedule.Duty9P2Name;
                        }

                        if (!String.IsNullOrWhiteSpace(duty1MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY1_WE_NAMES>", duty1MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty2MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY2_WE_NAMES>", duty2MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty3MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY3_WE_NAMES>", duty3MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty4MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY4_WE_NAMES>", duty4MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty5MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY5_WE_NAMES>", duty5MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty6MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY6_WE_NAMES>", duty6MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty7MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY7_WE_NAMES>", duty7MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty8MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY8_WE_NAMES>", duty8MidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(duty9MidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY9_WE_NAMES>", duty9MidweekPersons);
                        }

                        if (String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            tableposition += 1;
                        }
                    }
                    else
                    {
                        // Weekend duty holders are recorded here only in split mode. In weekly
                        // mode their keys came from the midweek schedule object in the branch
                        // above.
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty1P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty1P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty1P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty1P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty2P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty2P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty2P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty2P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty3P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty3P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty3P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty3P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty4P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty4P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P3ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty4P3ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P4ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty4P4ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty5P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty5P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty5P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty5P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty6P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty6P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty6P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty6P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty7P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty7P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty7P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty7P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty8P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty8P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty8P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty8P2ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty9P1ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty9P1ID);
                        }

                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty9P2ID))
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.Duty9P2ID);
                        }

                        // Weekend schedule holders are joined with " & ", with up to four holders
                        // for duty 4.
                        string dutyMidweekPersons = weekendMeetingSchedule.Duty1P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty1P2Name))
                        {
                            dutyMidweekPersons += " & " + weekendMeetingSchedule.Duty1P2Name;
                        }

                        string dutyMidweekPersons2 = weekendMeetingSchedule.Duty2P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty2P2Name))
                        {
                            dutyMidweekPersons2 += " & " + weekendMeetingSchedule.Duty2P2Name;
                        }

                        string dutyMidweekPersons3 = weekendMeetingSchedule.Duty3P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty3P2Name))
                        {
                            dutyMidweekPersons3 += " & " + weekendMeetingSchedule.Duty3P2Name;
                        }

                        string dutyMidweekPersons4 = weekendMeetingSchedule.Duty4P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P2Name))
                        {
                            dutyMidweekPersons4 += " & " + weekendMeetingSchedule.Duty4P2Name;
                        }
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P3Name))
                        {
                            dutyMidweekPersons4 += " & " + weekendMeetingSchedule.Duty4P3Name;
                        }
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty4P4Name))
                        {
                            dutyMidweekPersons4 += " & " + weekendMeetingSchedule.Duty4P4Name;
                        }

                        string dutyMidweekPersons5 = weekendMeetingSchedule.Duty5P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty5P2Name))
                        {
                            dutyMidweekPersons5 += " & " + weekendMeetingSchedule.Duty5P2Name;
                        }

                        string dutyMidweekPersons6 = weekendMeetingSchedule.Duty6P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty6P2Name))
                        {
                            dutyMidweekPersons6 += " & " + weekendMeetingSchedule.Duty6P2Name;
                        }

                        string dutyMidweekPersons7 = weekendMeetingSchedule.Duty7P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty7P2Name))
                        {
                            dutyMidweekPersons7 += " & " + weekendMeetingSchedule.Duty7P2Name;
                        }

                        string dutyMidweekPersons8 = weekendMeetingSchedule.Duty8P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty8P2Name))
                        {
                            dutyMidweekPersons8 += " & " + weekendMeetingSchedule.Duty8P2Name;
                        }

                        string dutyMidweekPersons9 = weekendMeetingSchedule.Duty9P1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.Duty9P2Name))
                        {
                            dutyMidweekPersons9 += " & " + weekendMeetingSchedule.Duty9P2Name;
                        }

                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY1_WE_NAMES>", dutyMidweekPersons);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons2))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY2_WE_NAMES>", dutyMidweekPersons2);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons3))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY3_WE_NAMES>", dutyMidweekPersons3);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons4))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY4_WE_NAMES>", dutyMidweekPersons4);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons5))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY5_WE_NAMES>", dutyMidweekPersons5);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons6))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY6_WE_NAMES>", dutyMidweekPersons6);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons7))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY7_WE_NAMES>", dutyMidweekPersons7);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons8))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY8_WE_NAMES>", dutyMidweekPersons8);
                        }
                        if (!String.IsNullOrWhiteSpace(dutyMidweekPersons9))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<DUTY9_WE_NAMES>", dutyMidweekPersons9);
                        }

                        if (String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name) &&
                            String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name) && String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            tableposition += 1;
                        }
                    }

                    // Second cleaning table. Mode 0 shows the combined cleaning from the midweek
                    // schedule object; any other mode shows the weekend schedule's cleaning. Keys
                    // are recorded for the holders of types 1 and 2; types 3 and 4 are printed
                    // without keys. Cleaning IDs are integers, with 0 meaning none, unlike the
                    // string duty IDs.
                    if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
                    {
                        if (cLMMeetingSchedule.CleaningType1U1ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.CleaningType1U1ID);
                        }

                        if (cLMMeetingSchedule.CleaningType1U2ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.CleaningType1U2ID);
                        }

                        if (cLMMeetingSchedule.CleaningType2U1ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.CleaningType2U1ID);
                        }

                        if (cLMMeetingSchedule.CleaningType2U2ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + cLMMeetingSchedule.CleaningType2U2ID);
                        }
                        string cleaningType1MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType1U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType1U2Name))
                        {
                            cleaningType1MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType1U2Name;
                        }

                        string cleaningType2MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType2U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType2U2Name))
                        {
                            cleaningType2MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType2U2Name;
                        }

                        string cleaningType3MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType3U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType3U2Name))
                        {
                            cleaningType3MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType3U2Name;
                        }

                        string cleaningType4MidweekPersonsAssigned = cLMMeetingSchedule.CleaningType4U1Name;
                        if (!String.IsNullOrWhiteSpace(cLMMeetingSchedule.CleaningType4U2Name))
                        {
                            cleaningType4MidweekPersonsAssigned += " & " + cLMMeetingSchedule.CleaningType4U2Name;
                        }

                        if (!String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE1_WE_NAMES>", cleaningType1MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE2_WE_NAMES>", cleaningType2MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE3_WE_NAMES>", cleaningType3MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE4_WE_NAMES>", cleaningType4MidweekPersonsAssigned);
                        }
                        if (String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned) &&
                            String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            tableposition += 1;
                        }
                    }
                    else
                    {
                        // Weekend-schedule cleaning holders follow the same rules: integer IDs,
                        // with keys recorded for types 1 and 2.
                        if (weekendMeetingSchedule.CleaningType1U1ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.CleaningType1U1ID);
                        }

                        if (weekendMeetingSchedule.CleaningType1U2ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.CleaningType1U2ID);
                        }

                        if (weekendMeetingSchedule.CleaningType2U1ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.CleaningType2U1ID);
                        }

                        if (weekendMeetingSchedule.CleaningType2U2ID != 0)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + weekendMeetingSchedule.CleaningType2U2ID);
                        }
                        string cleaningType1MidweekPersonsAssigned = weekendMeetingSchedule.CleaningType1U1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.CleaningType1U2Name))
                        {
                            cleaningType1MidweekPersonsAssigned += " & " + weekendMeetingSchedule.CleaningType1U2Name;
                        }

                        string cleaningType2MidweekPersonsAssigned = weekendMeetingSchedule.CleaningType2U1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.CleaningType2U2Name))
                        {
                            cleaningType2MidweekPersonsAssigned += " & " + weekendMeetingSchedule.CleaningType2U2Name;
                        }

                        string cleaningType3MidweekPersonsAssigned = weekendMeetingSchedule.CleaningType3U1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.CleaningType3U2Name))
                        {
                            cleaningType3MidweekPersonsAssigned += " & " + weekendMeetingSchedule.CleaningType3U2Name;
                        }

                        string cleaningType4MidweekPersonsAssigned = weekendMeetingSchedule.CleaningType4U1Name;
                        if (!String.IsNullOrWhiteSpace(weekendMeetingSchedule.CleaningType4U2Name))
                        {
                            cleaningType4MidweekPersonsAssigned += " & " + weekendMeetingSchedule.CleaningType4U2Name;
                        }

                        if (!String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE1_WE_NAMES>", cleaningType1MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE2_WE_NAMES>", cleaningType2MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE3_WE_NAMES>", cleaningType3MidweekPersonsAssigned);
                        }
                        if (!String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            HelperMethods.ReplaceDocumentText(templateDocument, "<CLEANING_TYPE4_WE_NAMES>", cleaningType4MidweekPersonsAssigned);
                        }
                        if (String.IsNullOrWhiteSpace(cleaningType1MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType2MidweekPersonsAssigned) &&
                            String.IsNullOrWhiteSpace(cleaningType3MidweekPersonsAssigned) && String.IsNullOrWhiteSpace(cleaningType4MidweekPersonsAssigned))
                        {
                            templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                        }
                        else
                        {
                            tableposition += 1;
                        }
                    }


                    // The garden care label is always written. Its table is removed below when
                    // neither garden type has anyone.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<GARDEN_CARE>", UI.GardenCare);
                    string type1Persons = "";
                    string type2Persons = "";
                    Duty gardenCareType1U1Assignment = null;
                    Duty gardenCareType1U2Assignment = null;
                    Duty gardenCareType2U1Assignment = null;
                    Duty gardenCareType2U2Assignment = null;
                    // GardenCareAssignByPeriod == 0 looks up garden care by the week's date.
                    // Otherwise it uses the 1st of the month of each week's date, so a week
                    // starting on the 17th looks up the 1st of that month.
                    if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0)
                    {
                        // Each of the four slots is the first duty of its type on the chosen date.
                        // Duties are not filtered by language group, so each group's report shows
                        // the same garden care.
                        gardenCareType1U1Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.Type == DutyTypes.GardenCareType1U1);
                        gardenCareType1U2Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.Type == DutyTypes.GardenCareType1U2);
                        gardenCareType2U1Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.Type == DutyTypes.GardenCareType2U1);
                        gardenCareType2U2Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.Type == DutyTypes.GardenCareType2U2);
                    }
                    else
                    {
                        // A week that spans two months uses only the month of week.Date.
                        gardenCareType1U1Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(week.Date.Year, week.Date.Month, 1) && x.Type == DutyTypes.GardenCareType1U1);
                        gardenCareType1U2Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(week.Date.Year, week.Date.Month, 1) && x.Type == DutyTypes.GardenCareType1U2);
                        gardenCareType2U1Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(week.Date.Year, week.Date.Month, 1) && x.Type == DutyTypes.GardenCareType2U1);
                        gardenCareType2U2Assignment = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(week.Date.Year, week.Date.Month, 1) && x.Type == DutyTypes.GardenCareType2U2);
                    }

                    // Each garden slot names a person, a field service group, another group or,
                    // for any other assignment kind, a neighbouring congregation. Only a person
                    // adds a key. The second holder of a type is appended after " & ".
                    if (gardenCareType1U1Assignment != null)
                    {
                        if (gardenCareType1U1Assignment.AssignTo == AssignToTypes.Person)
                        {
                            type1Persons = _nwsDataObject.GetPersonName(gardenCareType1U1Assignment.UserID, nameFormat, "", false);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + gardenCareType1U1Assignment.UserID);
                        }
                        else if (gardenCareType1U1Assignment.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            type1Persons = _nwsDataObject.GetFieldServiceGroupName(gardenCareType1U1Assignment.UserID);
                        }
                        else if (gardenCareType1U1Assignment.AssignTo == AssignToTypes.OtherGroup)
                        {
                            type1Persons = _nwsDataObject.GetOtherGroupName(gardenCareType1U1Assignment.UserID);
                        }
                        else
                        {
                            type1Persons = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType1U1Assignment.NeighborCongregationID);
                        }
                    }
                    if (gardenCareType1U2Assignment != null)
                    {
                        if (gardenCareType1U2Assignment.AssignTo == AssignToTypes.Person)
                        {
                            type1Persons += " & " + _nwsDataObject.GetPersonName(gardenCareType1U2Assignment.UserID, nameFormat, "", false);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + gardenCareType1U2Assignment.UserID);
                        }
                        else if (gardenCareType1U2Assignment.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            type1Persons += " & " + _nwsDataObject.GetFieldServiceGroupName(gardenCareType1U2Assignment.UserID);
                        }
                        else if (gardenCareType1U2Assignment.AssignTo == AssignToTypes.OtherGroup)
                        {
                            type1Persons += " & " + _nwsDataObject.GetOtherGroupName(gardenCareType1U2Assignment.UserID);
                        }
                        else
                        {
                            type1Persons += " & " + _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType1U2Assignment.NeighborCongregationID);
                        }
                    }

                    if (gardenCareType2U1Assignment != null)
                    {
                        if (gardenCareType2U1Assignment.AssignTo == AssignToTypes.Person)
                        {
                            type2Persons = _nwsDataObject.GetPersonName(gardenCareType2U1Assignment.UserID, nameFormat, "", false);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + gardenCareType2U1Assignment.UserID);
                        }
                        else if (gardenCareType2U1Assignment.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            type2Persons = _nwsDataObject.GetFieldServiceGroupName(gardenCareType2U1Assignment.UserID);
                        }
                        else if (gardenCareType2U1Assignment.AssignTo == AssignToTypes.OtherGroup)
                        {
                            type2Persons = _nwsDataObject.GetOtherGroupName(gardenCareType2U1Assignment.UserID);
                        }
                        else
                        {
                            type2Persons = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType2U1Assignment.NeighborCongregationID);
                        }
                    }
                    if (gardenCareType2U2Assignment != null)
                    {
                        if (gardenCareType2U2Assignment.AssignTo == AssignToTypes.Person)
                        {
                            type2Persons += " & " + _nwsDataObject.GetPersonName(gardenCareType2U2Assignment.UserID, nameFormat, "", false);
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + gardenCareType2U2Assignment.UserID);
                        }
                        else if (gardenCareType2U2Assignment.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            type2Persons += " & " + _nwsDataObject.GetFieldServiceGroupName(gardenCareType2U2Assignment.UserID);
                        }
                        else if (gardenCareType2U2Assignment.AssignTo == AssignToTypes.OtherGroup)
                        {
                            type2Persons += " & " + _nwsDataObject.GetOtherGroupName(gardenCareType2U2Assignment.UserID);
                        }
                        else
                        {
                            type2Persons += " & " + _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType2U2Assignment.NeighborCongregationID);
                        }
                    }

                    if (!String.IsNullOrWhiteSpace(type1Persons))
                    {
                        // The type name and its holders are written together, and only when
                        // someone holds that type.
                        HelperMethods.ReplaceDocumentText(templateDocument, "<GARDEN_TYPE1>", _nwsDataObject.CongregationSchedule.GardenCareType1);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<GARDEN_TYPE1_NAMES>", type1Persons);
                    }
                    if (!String.IsNullOrWhiteSpace(type2Persons))
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<GARDEN_TYPE2>", _nwsDataObject.CongregationSchedule.GardenCareType2);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<GARDEN_TYPE2_NAMES>", type2Persons);
                    }
                    // The garden table is removed when both types are empty. Otherwise it is kept
                    // and the index moves on to the field service table.
                    if (String.IsNullOrWhiteSpace(type1Persons) && String.IsNullOrWhiteSpace(type2Persons))
                    {
                        templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                    }
                    else
                    {
                        tableposition += 1;
                    }

                    // Field service section. Day labels come from the language culture, then the
                    // week's meetings are loaded with or without addresses.
                    if (includeFieldService)
                    {
                        HelperMethods.ReplaceDocumentText(templateDocument, "<FIELD_SERVICE>", UI.FieldService);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MONDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Monday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TUESDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEDNESDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<THURSDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<FRIDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Friday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SATURDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SUNDAY>", culture.DateTimeFormat.GetDayName(DayOfWeek.Sunday));
                        FieldServiceMeetingSchedule fieldServiceSchedule = new FieldServiceMeetingSchedule();
                        fieldServiceSchedule.LoadMeetings(_nwsDataObject, week.Date, includeAddresses);
                        // Keys are recorded only for meetings within the seven days from
                        // week.Date, for conductor and custom-assignment holders. Both are string
                        // IDs, with blank meaning none. Sorting by time of day only sets the order
                        // in which keys are added.
                        foreach (AssignmentRecord meeting in fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date >= week.Date.Date && x.Date.Date <= week.Date.AddDays(6).Date).OrderBy(x => x.Date.TimeOfDay))
                        {
                            if (!string.IsNullOrWhiteSpace(meeting.ConductorPersonID))
                            {
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + meeting.ConductorPersonID);
                            }
                            if (!string.IsNullOrWhiteSpace(meeting.CustomAssignmentPersonID))
                            {
                                personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + meeting.CustomAssignmentPersonID);
                            }
                        }
                        // Each day's summary is built from meetings on week.Date plus 0 to 6 days.
                        // The summaries go into the Monday-to-Sunday tags in that order, so the
                        // mapping matches only when week.Date is a Monday.
                        string FieldServiceMeetingsToday = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.Date).ToList());
                        string FieldServiceMeetingsDay1 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(1).Date).ToList());
                        string FieldServiceMeetingsDay2 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(2).Date).ToList());
                        string FieldServiceMeetingsDay3 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(3).Date).ToList());
                        string FieldServiceMeetingsDay4 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(4).Date).ToList());
                        string FieldServiceMeetingsDay5 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(5).Date).ToList());
                        string FieldServiceMeetingsDay6 = HelperMethods.BuildFieldServiceSummary(_nwsDataObject, fieldServiceSchedule.FieldServiceMeetings.Where(x => x.Date.Date == week.Date.AddDays(6).Date).ToList());
                        HelperMethods.ReplaceDocumentText(templateDocument, "<MONDAY_FS>", FieldServiceMeetingsToday);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<TUESDAY_FS>", FieldServiceMeetingsDay1);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<WEDNESDAY_FS>", FieldServiceMeetingsDay2);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<THURSDAY_FS>", FieldServiceMeetingsDay3);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<FRIDAY_FS>", FieldServiceMeetingsDay4);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SATURDAY_FS>", FieldServiceMeetingsDay5);
                        HelperMethods.ReplaceDocumentText(templateDocument, "<SUNDAY_FS>", FieldServiceMeetingsDay6);

                    }
                    else
                    {
                        // Without field service, the table at the current index is removed. It is
                        // the last table handled each week, so the index is not used again.
                        templateDocument.Sections[sectionPosition].Tables.RemoveAt(tableposition);
                    }
                    // Strip every tag left anywhere in the document, including unfilled ones in
                    // this week. The next week's appended template is then the only source of
                    // tags. The lazy pattern ends each match at the first closing bracket, so "<A>
                    // x <B>" becomes " x " instead of losing the text between the tags. Any data
                    // text inside angle brackets is removed as well.
                    Regex regexTag = new Regex(@"<.*?>");
                    templateDocument.Replace(regexTag, "");
                }
                // The file is saved once, after all weeks. Image output renders only page index 0
                // as a bitmap and writes it as PNG, so later pages are not included. Any other
                // format value writes nothing but still returns true.
                if (fileFormat == ExportFormat.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);

                }
                else if (fileFormat == ExportFormat.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ExportFormat.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ExportFormat.Image)
                {
                    templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                }
                templateDocument.Close();
                return (true, personsWithPart);

            }
            catch (Exception ex)
            {
                // Errors are reported with the congregation's ProgramUI, not the language group's
                // UI. The keys gathered up to the failure are still returned with false.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }

        }


    }
}
