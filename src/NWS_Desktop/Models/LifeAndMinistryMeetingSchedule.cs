/*
 * Holds one week's midweek meeting programme as a bindable model that is also read from and
 * written to JSON. CreateSchedule, the only method, reads the shared data object given at
 * construction. It first resolves the language group name and the week's event, then, when a
 * schedule exists for that day and group, copies texts, songs and lengths and looks up each part's
 * assigned person by part type and school number. Duties, cleaning, garden care, classroom
 * audiences and the service talk theme change only through their own setters, for example when
 * read from JSON. Most display values notify on change, while IDs, the event type and the school
 * count do not.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One week's midweek meeting programme, bound to the screen through change notifications and
    /// saved as JSON under the short keys given in each JsonProperty. Display names and person IDs
    /// are stored side by side, and the class never keeps the two in step. Setting a name does not
    /// change its ID, and setting an ID does not change its name.
    /// </summary>
    public class LifeAndMinistryMeetingSchedule : ObservableObject
    {
        /// <summary>
        /// The passed object is only stored in a readonly field. No member shown reads it, so it
        /// may be null here without any shown member failing.
        /// </summary>
        public LifeAndMinistryMeetingSchedule(CongregationDataViewModel brilevioDataObject) { m_brilevioDataObject = brilevioDataObject; }

        /// <summary>
        /// Fills the week's programme from the midweek schedule and the part assignments stored
        /// for that Monday and language group: texts and lengths from the schedule, each part's
        /// person name and ID (as text) by part and school (1 main hall, 2 and 3 the auxiliary
        /// classrooms). With no schedule for the week only the group and event are set.
        /// </summary>
        public void CreateSchedule(DateTime weekStartDate, int languageGroupID)
        {
            // CreateSchedule reads every lookup list through this data object, so the object
            // passed to the constructor must be non-null before this method is called. With null,
            // the first member access below throws a NullReferenceException.
            var data = m_brilevioDataObject;
            // The group ID is stored as decimal text, so 4 becomes "4". It is written before the
            // schedule check, so it changes even in a week that has no schedule.
            LanguageGroupID = languageGroupID.ToString();
            // The first group whose ID matches supplies the name. When no group matches, the
            // null-conditional access yields null and the name falls back to an empty string,
            // replacing any name left from an earlier call.
            LanguageGroupName = data.LanguageGroupsAll.FirstOrDefault(a => a.ID == languageGroupID)?.Name ?? string.Empty;
            // When GetEventThisMidweek returns null for a week without an event, the
            // null-conditional access gives EventTypes.None. The value goes through a setter that
            // raises no notification.
            EventType = data.GetEventThisMidweek(weekStartDate, languageGroupID)?.Type ?? EventTypes.None;
            // IsCOVisit is computed here and nowhere else, from the event just read. Nothing keeps
            // the two in step afterwards, so assigning EventType later leaves IsCOVisit at the
            // value computed in this call.
            IsCOVisit = EventType == EventTypes.CircuitOverseer;

            // Only the calendar day is compared on both sides, so a weekStartDate at 18:30 still
            // matches a schedule stored at midnight of the same day. If several schedules share a
            // day and group, the first in list order is used.
            var schedule = data.CLMSchedulesList.FirstOrDefault(a => a.Date.Date == weekStartDate.Date && a.LanguageGroupID == languageGroupID);
            // Returning here skips every assignment below, including all the person lookups. On a
            // fresh object the skipped properties keep their field start values, such as empty
            // text and the preset lengths. On an object filled before, they keep the earlier
            // week's values.
            if (schedule == null) return;

            // Schools is copied as a plain count with no notification, so a view bound to it is
            // not refreshed by this assignment.
            Schools = schedule.SchoolsThisWeek;
            // A null song on the schedule becomes an empty string, so this method never hands null
            // to any of the three song properties.
            Song1 = schedule.Song1?.ToString() ?? string.Empty;
            Song2 = schedule.Song2?.ToString() ?? string.Empty;
            Song3 = schedule.Song3?.ToString() ?? string.Empty;
            // Themes and labels are copied as they stand, with no empty-string fallback like the
            // songs have. A null on the schedule therefore reaches the property unchanged.
            TreasuresTheme = schedule.TreasuresTalkTheme;
            TreasuresTalkLength = schedule.TreasuresTalkLength;
            SpiritualGemsLength = schedule.SpiritualGemsLength;
            // The four labels are copied first. The visibilities of the third and fourth parts are
            // then computed straight from the schedule's titles, not from these label properties.
            Apply1Label = schedule.Apply1Title;
            Apply2Label = schedule.Apply2Title;
            Apply3Label = schedule.Apply3Title;
            Apply4Label = schedule.Apply4Title;
            // A null, empty or whitespace-only title collapses the part. For example, a title of "
            // " gives Collapsed and "Talk" gives Visible. The first and second applying parts have
            // no visibility property in this class.
            Apply3Visibilty = string.IsNullOrWhiteSpace(schedule.Apply3Title) ? Visibility.Collapsed : Visibility.Visible;
            Apply4Visibilty = string.IsNullOrWhiteSpace(schedule.Apply4Title) ? Visibility.Collapsed : Visibility.Visible;
            // These assignments go through the theme setters, which also raise Living2Visibility
            // and Living3Visibility. The second and third living rows therefore show or hide as
            // part of this call.
            Living1Theme = schedule.Living1Theme;
            Living2Theme = schedule.Living2Theme;
            Living3Theme = schedule.Living3Theme;
            // The schedule's lengths replace the start values. The first living part's 15 survives
            // only on an object that no schedule has filled.
            Living1Length = schedule.Living1Length;
            Living2Length = schedule.Living2Length;
            Living3Length = schedule.Living3Length;
            // The part number is converted to text here. The property itself keeps whatever string
            // it is given.
            CBSPartNumber = schedule.CBSPartNumber.ToString();
            CBSLength = schedule.CBSLength;
            // The overseer's name is copied in every week that has a schedule, whether or not
            // IsCOVisit was set true above.
            COName = schedule.COName;

            (string, string) Part(PartTypes part, int school)
            {
                // Each lookup matches the calendar day, language group, part type and school
                // number together. When two assignments match, the first in list order wins. Each
                // call scans the whole assignment list, and the method makes 39 such calls.
                var assignment = data.CLMAssignmentsList.FirstOrDefault(a => a.Date.Date == weekStartDate.Date && a.LanguageGroupID == languageGroupID && a.PartType == part && a.School == school);
                // With no matching assignment, name and ID both become empty strings, which clears
                // any value left from an earlier call. For school 2's counselor, that empty name
                // also collapses the auxiliary classroom. Otherwise the name comes from
                // GetPersonLabel in display-name form, and the ID is the person ID as text, so a
                // numeric ID of 27 gives "27".
                return assignment == null ? (string.Empty, string.Empty) : (data.GetPersonLabel(assignment.PersonID, NameFormat.DisplayName, false), assignment.PersonID.ToString());
            }

            (CLMChairmanName, CLMChairmanPersonID) = Part(PartTypes.Chairman, 1);
            (AuxCounselorName, AuxCounselorPersonID) = Part(PartTypes.AuxiliaryClassroomCounselor, 2);
            (Aux2CounselorName, Aux2CounselorPersonID) = Part(PartTypes.AuxiliaryClassroomCounselor, 3);
            (OpeningPrayerName, OpeningPrayerPersonID) = Part(PartTypes.OpeningPrayer, 1);
            (ClosingPrayerName, ClosingPrayerPersonID) = Part(PartTypes.ClosingPrayer, 1);
            (TreasuresName, TreasuresPersonID) = Part(PartTypes.TreasuresTalk, 1);
            (GemsName, GemsPersonID) = Part(PartTypes.SpiritualGems, 1);
            (BibleReadingMainName, BibleReadingMainPersonID) = Part(PartTypes.BibleReading, 1);
            (BibleReadingAuxName, BibleReadingAuxPersonID) = Part(PartTypes.BibleReading, 2);
            (BibleReadingAux2Name, BibleReadingAux2PersonID) = Part(PartTypes.BibleReading, 3);
            (Apply1MainName, Apply1MainPersonID) = Part(PartTypes.Apply1, 1);
            (Apply1MainAssistName, Apply1MainAssistPersonID) = Part(PartTypes.Apply1Assistant, 1);
            (Apply1AuxName, Apply1AuxPersonID) = Part(PartTypes.Apply1, 2);
            (Apply1AuxAssistName, Apply1AuxAssistPersonID) = Part(PartTypes.Apply1Assistant, 2);
            (Apply1Aux2Name, Apply1Aux2PersonID) = Part(PartTypes.Apply1, 3);
            (Apply1Aux2AssistName, Apply1Aux2AssistPersonID) = Part(PartTypes.Apply1Assistant, 3);
            (Apply2MainName, Apply2MainPersonID) = Part(PartTypes.Apply2, 1);
            (Apply2MainAssistName, Apply2MainAssistPersonID) = Part(PartTypes.Apply2Assistant, 1);
            (Apply2AuxName, Apply2AuxPersonID) = Part(PartTypes.Apply2, 2);
            (Apply2AuxAssistName, Apply2AuxAssistPersonID) = Part(PartTypes.Apply2Assistant, 2);
            (Apply2Aux2Name, Apply2Aux2PersonID) = Part(PartTypes.Apply2, 3);
            (Apply2Aux2AssistName, Apply2Aux2AssistPersonID) = Part(PartTypes.Apply2Assistant, 3);
            (Apply3MainName, Apply3MainPersonID) = Part(PartTypes.Apply3, 1);
            (Apply3MainAssistName, Apply3MainAssistPersonID) = Part(PartTypes.Apply3Assistant, 1);
            (Apply3AuxName, Apply3AuxPersonID) = Part(PartTypes.Apply3, 2);
            (Apply3AuxAssistName, Apply3AuxAssistPersonID) = Part(PartTypes.Apply3Assistant, 2);
            (Apply3Aux2Name, Apply3Aux2PersonID) = Part(PartTypes.Apply3, 3);
            (Apply3Aux2AssistName, Apply3Aux2AssistPersonID) = Part(PartTypes.Apply3Assistant, 3);
            (Apply4MainName, Apply4MainPersonID) = Part(PartTypes.Apply4, 1);
            (Apply4MainAssistName, Apply4MainAssistPersonID) = Part(PartTypes.Apply4Assistant, 1);
            (Apply4AuxName, Apply4AuxPersonID) = Part(PartTypes.Apply4, 2);
            (Apply4AuxAssistName, Apply4AuxAssistPersonID) = Part(PartTypes.Apply4Assistant, 2);
            (Apply4Aux2Name, Apply4Aux2PersonID) = Part(PartTypes.Apply4, 3);
            (Apply4Aux2AssistName, Apply4Aux2AssistPersonID) = Part(PartTypes.Apply4Assistant, 3);
            (Living1Name, Living1PersonID) = Part(PartTypes.Living1, 1);
            (Living2Name, Living2PersonID) = Part(PartTypes.Living2, 1);
            (Living3Name, Living3PersonID) = Part(PartTypes.Living3, 1);
            (CBSName, CBSPersonID) = Part(PartTypes.CBS, 1);
            (CBSReaderName, CBSReaderPersonID) = Part(PartTypes.CBSReader, 1);
        }

        /// <summary>
        /// The JsonProperty names are the keys in saved files. Renaming one means values already
        /// saved under the old key are no longer read back into this property. The DefaultValue
        /// attributes only take effect when the serializer settings use a DefaultValueHandling
        /// other than Include.
        /// </summary>
        [DefaultValue(EventTypes.None)]
        [JsonProperty(PropertyName = "eT")]
        public EventTypes EventType
        {
            // CreateSchedule sets this from the week's event. IsCOVisit is derived from it only
            // during that call, so writing EventType afterwards does not change IsCOVisit.
            get { return m_eventType; }
            // No change notification is raised here, so a binding to EventType is not refreshed
            // when the value is replaced.
            set { m_eventType = value; }
        }

        /// <summary>
        /// This flag is never saved. After loading it keeps its field default of false until
        /// something sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsCOVisit
        {
            // Within this class only CreateSchedule assigns this flag, making it true exactly when
            // the week's event type is CircuitOverseer.
            get { return m_isCOVisit; }
            // Notifying only on a real change keeps two-way bindings from echoing the same value
            // back and forth.
            set { if (m_isCOVisit != value) {m_isCOVisit = value; RaisePropertyChanged("IsCOVisit");} }
        }

        /// <summary>
        /// The group ID is saved but raises no notification. Only the group name below updates the
        /// screen.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "lGID")]
        public string LanguageGroupID
        {
            // CreateSchedule writes the group's numeric ID as text. The setter accepts any string
            // without checking that it parses as a number.
            get { return m_languageGroupID; }
            set { m_languageGroupID = value; }
        }

        /// <summary>
        /// CreateSchedule resolves the name from the group list, giving empty text when the ID
        /// matches no group. When read from a file, name and ID come from their own keys, and
        /// nothing checks that they agree.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "lGN")]
        public string LanguageGroupName
        {
            get { return m_languageGroupName; }
            set { if (m_languageGroupName != value) {m_languageGroupName = value; RaisePropertyChanged("LanguageGroupName");} }
        }

        /// <summary>
        /// Schools has no DefaultValue attribute and no notification. For the serializer's default
        /// handling it counts as default at 0, which is also its field start value.
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public int Schools
        {
            // CreateSchedule copies the schedule's count of schools here. Assignments are still
            // looked up for school numbers 1, 2 and 3 whatever this value is, so it does not limit
            // which auxiliary parts are filled.
            get { return m_schools; }
            set { m_schools = value; }
        }

        /// <summary>
        /// The three songs follow one pattern: text made by CreateSchedule from the schedule's song
        /// values, with empty text for a missing song, saved under s1, s2 and s3.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "s1")]
        public string Song1
        {
            get { return m_song1; }
            // The comparison is ordinal string equality. Assigning the same text again raises no
            // event, while a change of case such as "12a" to "12A" does raise one.
            set { if (m_song1 != value) {m_song1 = value; RaisePropertyChanged("Song1");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "s2")]
        public string Song2
        {
            get { return m_song2; }
            set { if (m_song2 != value) {m_song2 = value; RaisePropertyChanged("Song2");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "s3")]
        public string Song3
        {
            get { return m_song3; }
            set { if (m_song3 != value) {m_song3 = value; RaisePropertyChanged("Song3");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cCN")]
        public string CLMChairmanName
        {
            // The chairman is looked up for school 1 only. CreateSchedule sets this name together
            // with CLMChairmanPersonID from the same assignment.
            get { return m_clmChairmanName; }
            // The names passed to RaisePropertyChanged are string literals. Renaming this property
            // without changing the literal would leave bindings to the new name unrefreshed, and
            // the same holds for every setter in this class.
            set { if (m_clmChairmanName != value) {m_clmChairmanName = value; RaisePropertyChanged("CLMChairmanName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1CN")]
        public string AuxCounselorName
        {
            // CreateSchedule fills this from the counselor assignment for school 2 and writes
            // empty text when that school has none.
            get { return m_auxCounselorName; }
            set { if (m_auxCounselorName != value) {m_auxCounselorName = value; RaisePropertyChanged("AuxCounselorName"); RaisePropertyChanged("AuxiliaryClassroomVisibility");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2CN")]
        public string Aux2CounselorName
        {
            // The school 3 counselor uses the same lookup as school 2, but no visibility property
            // is derived from this name, so the setter raises only its own name.
            get { return m_aux2CounselorName; }
            set { if (m_aux2CounselorName != value) {m_aux2CounselorName = value; RaisePropertyChanged("Aux2CounselorName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1SA")]
        public string Aux1SchoolAudience
        {
            // CreateSchedule assigns neither audience text. They change only through their
            // setters, for example when read back from the keys a1SA and a2SA.
            get { return m_aux1SchoolAudience; }
            set { if (m_aux1SchoolAudience != value) {m_aux1SchoolAudience = value; RaisePropertyChanged("Aux1SchoolAudience");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2SA")]
        public string Aux2SchoolAudience
        {
            get { return m_aux2SchoolAudience; }
            set { if (m_aux2SchoolAudience != value) {m_aux2SchoolAudience = value; RaisePropertyChanged("Aux2SchoolAudience");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "oPN")]
        public string OpeningPrayerName
        {
            // The opening and closing prayers are both looked up for school 1 only. Each is stored
            // with its own ID property.
            get { return m_openingPrayerName; }
            set { if (m_openingPrayerName != value) {m_openingPrayerName = value; RaisePropertyChanged("OpeningPrayerName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cPN")]
        public string ClosingPrayerName
        {
            get { return m_closingPrayerName; }
            set { if (m_closingPrayerName != value) {m_closingPrayerName = value; RaisePropertyChanged("ClosingPrayerName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "tT")]
        public string TreasuresTheme
        {
            // CreateSchedule copies the treasures theme from the schedule's TreasuresTalkTheme
            // with no fallback for null.
            get { return m_treasuresTheme; }
            set { if (m_treasuresTheme != value) {m_treasuresTheme = value; RaisePropertyChanged("TreasuresTheme");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "tN")]
        public string TreasuresName
        {
            // The treasures speaker comes from a single school 1 assignment of type TreasuresTalk,
            // so this model holds one treasures talk per week.
            get { return m_treasuresName; }
            set { if (m_treasuresName != value) {m_treasuresName = value; RaisePropertyChanged("TreasuresName");} }
        }

        /// <summary>
        /// The field starts at 10, but with no DefaultValue attribute the serializer treats 0 as
        /// the default. Under DefaultValueHandling.Ignore, 10 is therefore still written out, and a
        /// missing key under Populate gives 0 rather than 10.
        /// </summary>
        [JsonProperty(PropertyName = "tTL")]
        public int TreasuresTalkLength
        {
            // CreateSchedule replaces the start value of 10 with the schedule's length, so 10
            // remains only on an object that no schedule has filled.
            get { return m_treasuresTalkLength; }
            set { if (m_treasuresTalkLength != value) {m_treasuresTalkLength = value; RaisePropertyChanged("TreasuresTalkLength");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gN")]
        public string GemsName
        {
            // The gems name and GemsPersonID both come from one school 1 assignment of type
            // SpiritualGems.
            get { return m_gemsName; }
            set { if (m_gemsName != value) {m_gemsName = value; RaisePropertyChanged("GemsName");} }
        }

        /// <summary>
        /// Same case as TreasuresTalkLength: the field starts at 10, while the serializer's implied
        /// default is 0.
        /// </summary>
        [JsonProperty(PropertyName = "sGL")]
        public int SpiritualGemsLength
        {
            // As with the treasures length, the schedule's value overwrites the start value
            // whenever a schedule exists for the week.
            get { return m_spiritualGemsLength; }
            set { if (m_spiritualGemsLength != value) {m_spiritualGemsLength = value; RaisePropertyChanged("SpiritualGemsLength");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bRN")]
        public string BibleReadingMainName
        {
            // The three Bible reading names map to school numbers 1, 2 and 3 in that order: main
            // hall, first auxiliary and second auxiliary.
            get { return m_bibleReadingMainName; }
            set { if (m_bibleReadingMainName != value) {m_bibleReadingMainName = value; RaisePropertyChanged("BibleReadingMainName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bR1N")]
        public string BibleReadingAuxName
        {
            // The Bible reading has no assistant slot, unlike the applying parts, so it needs only
            // three name and ID pairs.
            get { return m_bibleReadingAuxName; }
            set { if (m_bibleReadingAuxName != value) {m_bibleReadingAuxName = value; RaisePropertyChanged("BibleReadingAuxName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bR2N")]
        public string BibleReadingAux2Name
        {
            get { return m_bibleReadingAux2Name; }
            set { if (m_bibleReadingAux2Name != value) {m_bibleReadingAux2Name = value; RaisePropertyChanged("BibleReadingAux2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1L")]
        public string Apply1Label
        {
            // The applying-part labels hold the schedule's titles for parts 1 to 4 and are saved
            // under a1L to a4L.
            get { return m_apply1Label; }
            set { if (m_apply1Label != value) {m_apply1Label = value; RaisePropertyChanged("Apply1Label");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2L")]
        public string Apply2Label
        {
            get { return m_apply2Label; }
            set { if (m_apply2Label != value) {m_apply2Label = value; RaisePropertyChanged("Apply2Label");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3L")]
        public string Apply3Label
        {
            // The third and fourth labels sit beside Apply3Visibilty and Apply4Visibilty, but
            // setting a label does not recompute either one. Only CreateSchedule sets them, from
            // the schedule's titles.
            get { return m_apply3Label; }
            set { if (m_apply3Label != value) {m_apply3Label = value; RaisePropertyChanged("Apply3Label");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4L")]
        public string Apply4Label
        {
            get { return m_apply4Label; }
            set { if (m_apply4Label != value) {m_apply4Label = value; RaisePropertyChanged("Apply4Label");} }
        }

        /// <summary>
        /// This value is computed from AuxCounselorName and never stored. It is Visible for any
        /// value that is not exactly string.Empty, so whitespace or null also shows the classroom.
        /// It raises no notification of its own and is refreshed through the AuxCounselorName
        /// setter.
        /// </summary>
        [JsonIgnore]
        public Visibility AuxiliaryClassroomVisibility
        {
            get { return (AuxCounselorName != string.Empty) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// This value is not saved. The field starts at the Visibility enum's zero value, Visible,
        /// so the third part shows until something collapses it.
        /// </summary>
        [JsonIgnore]
        public Visibility Apply3Visibilty
        {
            // These visibilities are stored values, not computed ones like the living-part
            // visibilities. Editing Apply3Label later does not hide or show the part.
            get { return m_apply3Visibilty; }
            set { if (m_apply3Visibilty != value) { m_apply3Visibilty = value; RaisePropertyChanged("Apply3Visibilty"); } }
        }

        /// <summary>
        /// This value is not saved. Like Apply3Visibilty, it starts as Visible.
        /// </summary>
        [JsonIgnore]
        public Visibility Apply4Visibilty
        {
            get { return m_apply4Visibilty; }
            set { if (m_apply4Visibilty != value) { m_apply4Visibilty = value; RaisePropertyChanged("Apply4Visibilty"); } }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1MN")]
        public string Apply1MainName
        {
            // Each applying part has six person slots: a main person and an assistant in each of
            // schools 1, 2 and 3. CreateSchedule fills all six for each part, 24 name and ID pairs
            // across the four parts.
            get { return m_apply1MainName; }
            set { if (m_apply1MainName != value) {m_apply1MainName = value; RaisePropertyChanged("Apply1MainName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2MN")]
        public string Apply2MainName
        {
            // The main-hall name for each applying part comes from its school 1 assignment.
            get { return m_apply2MainName; }
            // This setter behaves the same as the one-line setters around it. It is only laid out
            // over several lines.
            set { 
                if (m_apply2MainName != value) {
                    m_apply2MainName = value; 
                    RaisePropertyChanged("Apply2MainName");
                } 
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3MN")]
        public string Apply3MainName
        {
            get { return m_apply3MainName; }
            set { if (m_apply3MainName != value) {m_apply3MainName = value; RaisePropertyChanged("Apply3MainName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4MN")]
        public string Apply4MainName
        {
            get { return m_apply4MainName; }
            set { if (m_apply4MainName != value) {m_apply4MainName = value; RaisePropertyChanged("Apply4MainName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1AN")]
        public string Apply1AuxName
        {
            // Aux names take school 2 and Aux2 names take school 3, matching the Bible reading and
            // counselor lookups.
            get { return m_apply1AuxName; }
            set { if (m_apply1AuxName != value) {m_apply1AuxName = value; RaisePropertyChanged("Apply1AuxName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2AN")]
        public string Apply2AuxName
        {
            get { return m_apply2AuxName; }
            set { if (m_apply2AuxName != value) {m_apply2AuxName = value; RaisePropertyChanged("Apply2AuxName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3AN")]
        public string Apply3AuxName
        {
            get { return m_apply3AuxName; }
            set { if (m_apply3AuxName != value) {m_apply3AuxName = value; RaisePropertyChanged("Apply3AuxName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4AN")]
        public string Apply4AuxName
        {
            get { return m_apply4AuxName; }
            set { if (m_apply4AuxName != value) {m_apply4AuxName = value; RaisePropertyChanged("Apply4AuxName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A2N")]
        public string Apply1Aux2Name
        {
            // The Aux2 names read school 3. Their saved keys insert A2, for example a1A2N for part
            // 1.
            get { return m_apply1Aux2Name; }
            set { if (m_apply1Aux2Name != value) {m_apply1Aux2Name = value; RaisePropertyChanged("Apply1Aux2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A2N")]
        public string Apply2Aux2Name
        {
            get { return m_apply2Aux2Name; }
            set { if (m_apply2Aux2Name != value) {m_apply2Aux2Name = value; RaisePropertyChanged("Apply2Aux2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A2N")]
        public string Apply3Aux2Name
        {
            get { return m_apply3Aux2Name; }
            set { if (m_apply3Aux2Name != value) {m_apply3Aux2Name = value; RaisePropertyChanged("Apply3Aux2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A2N")]
        public string Apply4Aux2Name
        {
            get { return m_apply4Aux2Name; }
            set { if (m_apply4Aux2Name != value) {m_apply4Aux2Name = value; RaisePropertyChanged("Apply4Aux2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1MAN")]
        public string Apply1MainAssistName
        {
            // Assistant names come from the separate Apply1Assistant to Apply4Assistant part
            // types, not from the main part type, so a main person and their assistant are two
            // different assignments.
            get { return m_apply1MainAssistName; }
            set { if (m_apply1MainAssistName != value) {m_apply1MainAssistName = value; RaisePropertyChanged("Apply1MainAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2MAN")]
        public string Apply2MainAssistName
        {
            get { return m_apply2MainAssistName; }
            set { if (m_apply2MainAssistName != value) {m_apply2MainAssistName = value; RaisePropertyChanged("Apply2MainAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3MAN")]
        public string Apply3MainAssistName
        {
            get { return m_apply3MainAssistName; }
            set { if (m_apply3MainAssistName != value) {m_apply3MainAssistName = value; RaisePropertyChanged("Apply3MainAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4MAN")]
        public string Apply4MainAssistName
        {
            get { return m_apply4MainAssistName; }
            set { if (m_apply4MainAssistName != value) {m_apply4MainAssistName = value; RaisePropertyChanged("Apply4MainAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1AAN")]
        public string Apply1AuxAssistName
        {
            // The auxiliary assistant name uses key a1AAN, while its ID uses a1A1AID. Names and
            // IDs do not share one key pattern, so check each key on its own when editing.
            get { return m_apply1AuxAssistName; }
            set { if (m_apply1AuxAssistName != value) {m_apply1AuxAssistName = value; RaisePropertyChanged("Apply1AuxAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2AAN")]
        public string Apply2AuxAssistName
        {
            get { return m_apply2AuxAssistName; }
            set { if (m_apply2AuxAssistName != value) {m_apply2AuxAssistName = value; RaisePropertyChanged("Apply2AuxAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3AAN")]
        public string Apply3AuxAssistName
        {
            get { return m_apply3AuxAssistName; }
            set { if (m_apply3AuxAssistName != value) {m_apply3AuxAssistName = value; RaisePropertyChanged("Apply3AuxAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4AAN")]
        public string Apply4AuxAssistName
        {
            get { return m_apply4AuxAssistName; }
            set { if (m_apply4AuxAssistName != value) {m_apply4AuxAssistName = value; RaisePropertyChanged("Apply4AuxAssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A2AN")]
        public string Apply1Aux2AssistName
        {
            // If school 3 holds no assistant assignment, CreateSchedule writes empty text here and
            // in the matching ID property.
            get { return m_apply1Aux2AssistName; }
            set { if (m_apply1Aux2AssistName != value) {m_apply1Aux2AssistName = value; RaisePropertyChanged("Apply1Aux2AssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A2AN")]
        public string Apply2Aux2AssistName
        {
            get { return m_apply2Aux2AssistName; }
            set { if (m_apply2Aux2AssistName != value) {m_apply2Aux2AssistName = value; RaisePropertyChanged("Apply2Aux2AssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A2AN")]
        public string Apply3Aux2AssistName
        {
            get { return m_apply3Aux2AssistName; }
            set { if (m_apply3Aux2AssistName != value) {m_apply3Aux2AssistName = value; RaisePropertyChanged("Apply3Aux2AssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A2AN")]
        public string Apply4Aux2AssistName
        {
            get { return m_apply4Aux2AssistName; }
            set { if (m_apply4Aux2AssistName != value) {m_apply4Aux2AssistName = value; RaisePropertyChanged("Apply4Aux2AssistName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l1N")]
        public string Living1Name
        {
            // Each of the three living parts takes a single school 1 assignment, with no
            // assistants and no auxiliary schools.
            get { return m_living1Name; }
            set { if (m_living1Name != value) {m_living1Name = value; RaisePropertyChanged("Living1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l2N")]
        public string Living2Name
        {
            // Living2Name has no link to Living2Visibility, which depends only on the theme. A
            // name can therefore be held for a row that stays collapsed.
            get { return m_living2Name; }
            set { if (m_living2Name != value) {m_living2Name = value; RaisePropertyChanged("Living2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l3N")]
        public string Living3Name
        {
            get { return m_living3Name; }
            set { if (m_living3Name != value) {m_living3Name = value; RaisePropertyChanged("Living3Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l1T")]
        public string Living1Theme
        {
            // The first living theme has no visibility property, so only the second and third rows
            // can be hidden by a blank theme.
            get { return m_living1Theme; }
            set { if (m_living1Theme != value) {m_living1Theme = value; RaisePropertyChanged("Living1Theme"); } }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l2T")]
        public string Living2Theme
        {
            get { return m_living2Theme; }
            // Living2Visibility is derived from this theme, so its notification has to be raised
            // here as well. Without it, the row would not appear or hide when the theme is typed
            // or cleared.
            set { if (m_living2Theme != value) {m_living2Theme = value; RaisePropertyChanged("Living2Theme"); RaisePropertyChanged("Living2Visibility"); } }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l3T")]
        public string Living3Theme
        {
            get { return m_living3Theme; }
            // Living3Visibility depends on this theme, which is why both names are notified.
            set { if (m_living3Theme != value) {m_living3Theme = value; RaisePropertyChanged("Living3Theme"); RaisePropertyChanged("Living3Visibility"); } }
        }

        /// <summary>
        /// This value is not saved. A null, empty or whitespace-only theme collapses the second
        /// living part, for example "  " gives Collapsed. It is refreshed only through the
        /// Living2Theme setter.
        /// </summary>
        [JsonIgnore]
        public Visibility Living2Visibility
        {
            get { return !string.IsNullOrWhiteSpace(Living2Theme) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// This value is not saved. It uses the same blank rule as Living2Visibility and is
        /// refreshed only through the Living3Theme setter.
        /// </summary>
        [JsonIgnore]
        public Visibility Living3Visibility
        {
            get { return !string.IsNullOrWhiteSpace(Living3Theme) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The field starts at 15, while the serializer's implied default for an int without a
        /// DefaultValue attribute is 0.
        /// </summary>
        [JsonProperty(PropertyName = "l1L")]
        public int Living1Length
        {
            // CreateSchedule overwrites 15 with the schedule's first living length whenever a
            // schedule exists.
            get { return m_living1Length; }
            set { if (m_living1Length != value) {m_living1Length = value; RaisePropertyChanged("Living1Length");} }
        }

        /// <summary>
        /// Unlike the first living part, this length starts at 0.
        /// </summary>
        [JsonProperty(PropertyName = "l2L")]
        public int Living2Length
        {
            get { return m_living2Length; }
            set { if (m_living2Length != value) {m_living2Length = value; RaisePropertyChanged("Living2Length");} }
        }

        [JsonProperty(PropertyName = "l3L")]
        public int Living3Length
        {
            // The third living length starts at 0 like the second, and the schedule's value
            // overwrites it.
            get { return m_living3Length; }
            set { if (m_living3Length != value) {m_living3Length = value; RaisePropertyChanged("Living3Length");} }
        }

        /// <summary>
        /// The part number is kept as a string, so whatever text is entered is saved unchanged and
        /// no numeric check is made here.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cBSPN")]
        public string CBSPartNumber
        {
            // A schedule part number of 5, for example, arrives here as "5" from CreateSchedule.
            get { return m_cbsPartNumber; }
            set { if (m_cbsPartNumber != value) {m_cbsPartNumber = value; RaisePropertyChanged("CBSPartNumber");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cBSN")]
        public string CBSName
        {
            // The study conductor and the reader are separate school 1 assignments, of types CBS
            // and CBSReader. Their backing fields use longer names than the properties.
            get { return m_congregationBibleStudyName; }
            set { if (m_congregationBibleStudyName != value) {m_congregationBibleStudyName = value; RaisePropertyChanged("CBSName"); } }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cBSRN")]
        public string CBSReaderName
        {
            get { return m_congregationBibleStudyReaderName; }
            set { if (m_congregationBibleStudyReaderName != value) {m_congregationBibleStudyReaderName = value; RaisePropertyChanged("CBSReaderName"); } }
        }

        /// <summary>
        /// The field starts at 30, while the serializer's implied default is 0.
        /// </summary>
        [JsonProperty(PropertyName = "cBSL")]
        public int CBSLength
        {
            // CreateSchedule overwrites the start value of 30 with the schedule's length.
            get { return m_cbsLength; }
            set { if (m_cbsLength != value) {m_cbsLength = value; RaisePropertyChanged("CBSLength");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1N")]
        public string Duty1P1Name
        {
            // CreateSchedule assigns none of the duty names or IDs. Each changes only through its
            // own setter, for example when the JSON keys d1P1N to d9P2N are read.
            get { return m_duty1P1Name; }
            set { if (m_duty1P1Name != value) {m_duty1P1Name = value; RaisePropertyChanged("Duty1P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P2N")]
        public string Duty1P2Name
        {
            // Duties 1 to 3 and 5 to 9 have two person slots each. Duty 4 has four, P1 to P4.
            get { return m_duty1P2Name; }
            set { if (m_duty1P2Name != value) {m_duty1P2Name = value; RaisePropertyChanged("Duty1P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1N")]
        public string Duty2P1Name
        {
            get { return m_duty2P1Name; }
            set { if (m_duty2P1Name != value) {m_duty2P1Name = value; RaisePropertyChanged("Duty2P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2N")]
        public string Duty2P2Name
        {
            get { return m_duty2P2Name; }
            set { if (m_duty2P2Name != value) {m_duty2P2Name = value; RaisePropertyChanged("Duty2P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1N")]
        public string Duty3P1Name
        {
            get { return m_duty3P1Name; }
            set { if (m_duty3P1Name != value) {m_duty3P1Name = value; RaisePropertyChanged("Duty3P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2N")]
        public string Duty3P2Name
        {
            get { return m_duty3P2Name; }
            set { if (m_duty3P2Name != value) {m_duty3P2Name = value; RaisePropertyChanged("Duty3P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1N")]
        public string Duty4P1Name
        {
            get { return m_duty4P1Name; }
            set { if (m_duty4P1Name != value) {m_duty4P1Name = value; RaisePropertyChanged("Duty4P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2N")]
        public string Duty4P2Name
        {
            get { return m_duty4P2Name; }
            set { if (m_duty4P2Name != value) {m_duty4P2Name = value; RaisePropertyChanged("Duty4P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3N")]
        public string Duty4P3Name
        {
            // Duty 4's third and fourth slots use the keys d4P3N and d4P4N, with IDs under d4P3ID
            // and d4P4ID.
            get { return m_duty4P3Name; }
            set { if (m_duty4P3Name != value) {m_duty4P3Name = value; RaisePropertyChanged("Duty4P3Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4N")]
        public string Duty4P4Name
        {
            get { return m_duty4P4Name; }
            set { if (m_duty4P4Name != value) {m_duty4P4Name = value; RaisePropertyChanged("Duty4P4Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1N")]
        public string Duty5P1Name
        {
            get { return m_duty5P1Name; }
            set { if (m_duty5P1Name != value) {m_duty5P1Name = value; RaisePropertyChanged("Duty5P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2N")]
        public string Duty5P2Name
        {
            get { return m_duty5P2Name; }
            set { if (m_duty5P2Name != value) {m_duty5P2Name = value; RaisePropertyChanged("Duty5P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1N")]
        public string Duty6P1Name
        {
            get { return m_duty6P1Name; }
            set { if (m_duty6P1Name != value) {m_duty6P1Name = value; RaisePropertyChanged("Duty6P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2N")]
        public string Duty6P2Name
        {
            get { return m_duty6P2Name; }
            set { if (m_duty6P2Name != value) {m_duty6P2Name = value; RaisePropertyChanged("Duty6P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1N")]
        public string Duty7P1Name
        {
            get { return m_duty7P1Name; }
            set { if (m_duty7P1Name != value) {m_duty7P1Name = value; RaisePropertyChanged("Duty7P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2N")]
        public string Duty7P2Name
        {
            get { return m_duty7P2Name; }
            set { if (m_duty7P2Name != value) {m_duty7P2Name = value; RaisePropertyChanged("Duty7P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1N")]
        public string Duty8P1Name
        {
            get { return m_duty8P1Name; }
            set { if (m_duty8P1Name != value) {m_duty8P1Name = value; RaisePropertyChanged("Duty8P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2N")]
        public string Duty8P2Name
        {
            get { return m_duty8P2Name; }
            set { if (m_duty8P2Name != value) {m_duty8P2Name = value; RaisePropertyChanged("Duty8P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1N")]
        public string Duty9P1Name
        {
            get { return m_duty9P1Name; }
            set { if (m_duty9P1Name != value) {m_duty9P1Name = value; RaisePropertyChanged("Duty9P1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2N")]
        public string Duty9P2Name
        {
            get { return m_duty9P2Name; }
            set { if (m_duty9P2Name != value) {m_duty9P2Name = value; RaisePropertyChanged("Duty9P2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G1N")]
        public string CleaningType1U1Name
        {
            // The cleaning keys use G where the property names use U, so CleaningType1U1Name is
            // saved as cT1G1N. The key, not the property name, is what a file must contain.
            get { return m_cleaningType1U1Name; }
            set { if (m_cleaningType1U1Name != value) {m_cleaningType1U1Name = value; RaisePropertyChanged("CleaningType1U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G2N")]
        public string CleaningType1U2Name
        {
            // Four cleaning types with two slots each give eight name properties, matched by eight
            // int ID properties further down.
            get { return m_cleaningType1U2Name; }
            set { if (m_cleaningType1U2Name != value) {m_cleaningType1U2Name = value; RaisePropertyChanged("CleaningType1U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G1N")]
        public string CleaningType2U1Name
        {
            get { return m_cleaningType2U1Name; }
            set { if (m_cleaningType2U1Name != value) {m_cleaningType2U1Name = value; RaisePropertyChanged("CleaningType2U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G2N")]
        public string CleaningType2U2Name
        {
            get { return m_cleaningType2U2Name; }
            set { if (m_cleaningType2U2Name != value) {m_cleaningType2U2Name = value; RaisePropertyChanged("CleaningType2U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G1N")]
        public string CleaningType3U1Name
        {
            get { return m_cleaningType3U1Name; }
            set { if (m_cleaningType3U1Name != value) {m_cleaningType3U1Name = value; RaisePropertyChanged("CleaningType3U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G2N")]
        public string CleaningType3U2Name
        {
            get { return m_cleaningType3U2Name; }
            set { if (m_cleaningType3U2Name != value) {m_cleaningType3U2Name = value; RaisePropertyChanged("CleaningType3U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G1N")]
        public string CleaningType4U1Name
        {
            get { return m_cleaningType4U1Name; }
            set { if (m_cleaningType4U1Name != value) {m_cleaningType4U1Name = value; RaisePropertyChanged("CleaningType4U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G2N")]
        public string CleaningType4U2Name
        {
            get { return m_cleaningType4U2Name; }
            set { if (m_cleaningType4U2Name != value) {m_cleaningType4U2Name = value; RaisePropertyChanged("CleaningType4U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U1N")]
        public string GardenCareType1U1Name
        {
            // The garden-care name keys follow the property names, gCT1U1N for
            // GardenCareType1U1Name, unlike the cleaning keys.
            get { return m_gardenCareType1U1Name; }
            set { if (m_gardenCareType1U1Name != value) {m_gardenCareType1U1Name = value; RaisePropertyChanged("GardenCareType1U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U2N")]
        public string GardenCareType1U2Name
        {
            get { return m_gardenCareType1U2Name; }
            set { if (m_gardenCareType1U2Name != value) {m_gardenCareType1U2Name = value; RaisePropertyChanged("GardenCareType1U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U1N")]
        public string GardenCareType2U1Name
        {
            get { return m_gardenCareType2U1Name; }
            set { if (m_gardenCareType2U1Name != value) {m_gardenCareType2U1Name = value; RaisePropertyChanged("GardenCareType2U1Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U2N")]
        public string GardenCareType2U2Name
        {
            get { return m_gardenCareType2U2Name; }
            set { if (m_gardenCareType2U2Name != value) {m_gardenCareType2U2Name = value; RaisePropertyChanged("GardenCareType2U2Name");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cON")]
        public string COName
        {
            // CreateSchedule copies this from the schedule in every week that has one, whatever
            // the event type.
            get { return m_coName; }
            set { if (m_coName != value) {m_coName = value; RaisePropertyChanged("COName");} }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cOT")]
        public string COServiceTalkTheme
        {
            // CreateSchedule does not assign the service talk theme, so it changes only through
            // its setter.
            get { return m_coServiceTalkTheme; }
            set { if (m_coServiceTalkTheme != value) {m_coServiceTalkTheme = value; RaisePropertyChanged("COServiceTalkTheme");} }
        }

        /// <summary>
        /// Person-ID properties from here on raise no change notification. They exist for saving
        /// and linking, so a binding to them is not refreshed when they change.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cID")]
        public string CLMChairmanPersonID
        {
            // CreateSchedule stores the chairman's person ID as text in the same step as
            // CLMChairmanName, or empty text when no chairman assignment exists.
            get { return m_clmChairmanPersonID; }
            set { m_clmChairmanPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "acID")]
        public string AuxCounselorPersonID
        {
            // The counselor ID keys acID and ac2ID follow neither the name keys a1CN and a2CN nor
            // the applying-part ID pattern.
            get { return m_auxCounselorPersonID; }
            set { m_auxCounselorPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "ac2ID")]
        public string Aux2CounselorPersonID
        {
            get { return m_aux2CounselorPersonID; }
            set { m_aux2CounselorPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "oPID")]
        public string OpeningPrayerPersonID
        {
            // Because IDs are text, an empty string stands for no person here, both at start and
            // after CreateSchedule finds no assignment.
            get { return m_openingPrayerPersonID; }
            set { m_openingPrayerPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cPID")]
        public string ClosingPrayerPersonID
        {
            get { return m_closingPrayerPersonID; }
            set { m_closingPrayerPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "tID")]
        public string TreasuresPersonID
        {
            get { return m_treasuresPersonID; }
            set { m_treasuresPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "gID")]
        public string GemsPersonID
        {
            get { return m_gemsPersonID; }
            set { m_gemsPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bRID")]
        public string BibleReadingMainPersonID
        {
            // The Bible reading ID keys bRID, bR1ID and bR2ID run parallel to the name keys bRN,
            // bR1N and bR2N.
            get { return m_bibleReadingMainPersonID; }
            set { m_bibleReadingMainPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bR1ID")]
        public string BibleReadingAuxPersonID
        {
            get { return m_bibleReadingAuxPersonID; }
            set { m_bibleReadingAuxPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "bR2ID")]
        public string BibleReadingAux2PersonID
        {
            get { return m_bibleReadingAux2PersonID; }
            set { m_bibleReadingAux2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1MID")]
        public string Apply1MainPersonID
        {
            // The main-hall applying IDs, a1MID to a4MID, are filled alongside the main names from
            // the school 1 assignments.
            get { return m_apply1MainPersonID; }
            set { m_apply1MainPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2MID")]
        public string Apply2MainPersonID
        {
            get { return m_apply2MainPersonID; }
            set { m_apply2MainPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3MID")]
        public string Apply3MainPersonID
        {
            get { return m_apply3MainPersonID; }
            set { m_apply3MainPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4MID")]
        public string Apply4MainPersonID
        {
            get { return m_apply4MainPersonID; }
            set { m_apply4MainPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A1ID")]
        public string Apply1AuxPersonID
        {
            // Auxiliary applying IDs come from school 2 and are stored in the same CreateSchedule
            // step as Apply1AuxName to Apply4AuxName.
            get { return m_apply1AuxPersonID; }
            set { m_apply1AuxPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A1ID")]
        public string Apply2AuxPersonID
        {
            get { return m_apply2AuxPersonID; }
            set { m_apply2AuxPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A1ID")]
        public string Apply3AuxPersonID
        {
            get { return m_apply3AuxPersonID; }
            set { m_apply3AuxPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A1ID")]
        public string Apply4AuxPersonID
        {
            get { return m_apply4AuxPersonID; }
            set { m_apply4AuxPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A2ID")]
        public string Apply1Aux2PersonID
        {
            // School 3 applying IDs use keys such as a1A2ID, which sits beside the name key a1A2N.
            get { return m_apply1Aux2PersonID; }
            set { m_apply1Aux2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A2ID")]
        public string Apply2Aux2PersonID
        {
            get { return m_apply2Aux2PersonID; }
            set { m_apply2Aux2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A2ID")]
        public string Apply3Aux2PersonID
        {
            get { return m_apply3Aux2PersonID; }
            set { m_apply3Aux2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A2ID")]
        public string Apply4Aux2PersonID
        {
            get { return m_apply4Aux2PersonID; }
            set { m_apply4Aux2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1MAID")]
        public string Apply1MainAssistPersonID
        {
            // Assistant IDs come from the assistant assignments, not from the main part's
            // assignment, so they can differ independently of the main IDs.
            get { return m_apply1MainAssistPersonID; }
            set { m_apply1MainAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2MAID")]
        public string Apply2MainAssistPersonID
        {
            get { return m_apply2MainAssistPersonID; }
            set { m_apply2MainAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3MAID")]
        public string Apply3MainAssistPersonID
        {
            get { return m_apply3MainAssistPersonID; }
            set { m_apply3MainAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4MAID")]
        public string Apply4MainAssistPersonID
        {
            get { return m_apply4MainAssistPersonID; }
            set { m_apply4MainAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A1AID")]
        public string Apply1AuxAssistPersonID
        {
            get { return m_apply1AuxAssistPersonID; }
            set { m_apply1AuxAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A1AID")]
        public string Apply2AuxAssistPersonID
        {
            get { return m_apply2AuxAssistPersonID; }
            set { m_apply2AuxAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A1AID")]
        public string Apply3AuxAssistPersonID
        {
            get { return m_apply3AuxAssistPersonID; }
            set { m_apply3AuxAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A1AID")]
        public string Apply4AuxAssistPersonID
        {
            get { return m_apply4AuxAssistPersonID; }
            set { m_apply4AuxAssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a1A2AID")]
        public string Apply1Aux2AssistPersonID
        {
            get { return m_apply1Aux2AssistPersonID; }
            set { m_apply1Aux2AssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a2A2AID")]
        public string Apply2Aux2AssistPersonID
        {
            get { return m_apply2Aux2AssistPersonID; }
            set { m_apply2Aux2AssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a3A2AID")]
        public string Apply3Aux2AssistPersonID
        {
            get { return m_apply3Aux2AssistPersonID; }
            set { m_apply3Aux2AssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a4A2AID")]
        public string Apply4Aux2AssistPersonID
        {
            get { return m_apply4Aux2AssistPersonID; }
            set { m_apply4Aux2AssistPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l1ID")]
        public string Living1PersonID
        {
            // The living-part IDs come from the same school 1 lookups as the living names.
            get { return m_living1PersonID; }
            set { m_living1PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l2ID")]
        public string Living2PersonID
        {
            get { return m_living2PersonID; }
            set { m_living2PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l3ID")]
        public string Living3PersonID
        {
            get { return m_living3PersonID; }
            set { m_living3PersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cBSID")]
        public string CBSPersonID
        {
            // The study conductor and reader IDs are saved under cBSID and cBSRID.
            get { return m_cbsPersonID; }
            set { m_cbsPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "cBSRID")]
        public string CBSReaderPersonID
        {
            get { return m_cbsReaderPersonID; }
            set { m_cbsReaderPersonID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1ID")]
        public string Duty1P1ID
        {
            // Duty ID keys append ID to the slot code, so d1P1ID sits beside the name key d1P1N
            // and each duty's two values are saved under parallel keys.
            get { return m_duty1P1ID; }
            set { m_duty1P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P2ID")]
        public string Duty1P2ID
        {
            get { return m_duty1P2ID; }
            set { m_duty1P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1ID")]
        public string Duty2P1ID
        {
            get { return m_duty2P1ID; }
            set { m_duty2P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2ID")]
        public string Duty2P2ID
        {
            get { return m_duty2P2ID; }
            set { m_duty2P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1ID")]
        public string Duty3P1ID
        {
            get { return m_duty3P1ID; }
            set { m_duty3P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2ID")]
        public string Duty3P2ID
        {
            get { return m_duty3P2ID; }
            set { m_duty3P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1ID")]
        public string Duty4P1ID
        {
            // Duty 4 again has four ID slots, P1 to P4, matching its four name slots.
            get { return m_duty4P1ID; }
            set { m_duty4P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2ID")]
        public string Duty4P2ID
        {
            get { return m_duty4P2ID; }
            set { m_duty4P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3ID")]
        public string Duty4P3ID
        {
            get { return m_duty4P3ID; }
            set { m_duty4P3ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4ID")]
        public string Duty4P4ID
        {
            get { return m_duty4P4ID; }
            set { m_duty4P4ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1ID")]
        public string Duty5P1ID
        {
            get { return m_duty5P1ID; }
            set { m_duty5P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2ID")]
        public string Duty5P2ID
        {
            get { return m_duty5P2ID; }
            set { m_duty5P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1ID")]
        public string Duty6P1ID
        {
            get { return m_duty6P1ID; }
            set { m_duty6P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2ID")]
        public string Duty6P2ID
        {
            get { return m_duty6P2ID; }
            set { m_duty6P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1ID")]
        public string Duty7P1ID
        {
            get { return m_duty7P1ID; }
            set { m_duty7P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2ID")]
        public string Duty7P2ID
        {
            get { return m_duty7P2ID; }
            set { m_duty7P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1ID")]
        public string Duty8P1ID
        {
            get { return m_duty8P1ID; }
            set { m_duty8P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2ID")]
        public string Duty8P2ID
        {
            get { return m_duty8P2ID; }
            set { m_duty8P2ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1ID")]
        public string Duty9P1ID
        {
            get { return m_duty9P1ID; }
            set { m_duty9P1ID = value; }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2ID")]
        public string Duty9P2ID
        {
            get { return m_duty9P2ID; }
            set { m_duty9P2ID = value; }
        }

        /// <summary>
        /// Cleaning and garden assignments store int IDs rather than the string IDs used for the
        /// other duties. 0 is both the field start value and the serializer's implied default.
        /// </summary>
        [JsonProperty(PropertyName = "cT1G1ID")]
        public int CleaningType1U1ID
        {
            get { return m_cleaningType1U1ID; }
            set { m_cleaningType1U1ID = value; }
        }

        [JsonProperty(PropertyName = "cT1G2ID")]
        public int CleaningType1U2ID
        {
            // Each cleaning ID key uses the same G spelling as its name key, so cT1G2ID sits
            // beside cT1G2N.
            get { return m_cleaningType1U2ID; }
            set { m_cleaningType1U2ID = value; }
        }

        [JsonProperty(PropertyName = "cT2G1ID")]
        public int CleaningType2U1ID
        {
            get { return m_cleaningType2U1ID; }
            set { m_cleaningType2U1ID = value; }
        }

        [JsonProperty(PropertyName = "cT2G2ID")]
        public int CleaningType2U2ID
        {
            get { return m_cleaningType2U2ID; }
            set { m_cleaningType2U2ID = value; }
        }

        [JsonProperty(PropertyName = "cT3G1ID")]
        public int CleaningType3U1ID
        {
            get { return m_cleaningType3U1ID; }
            set { m_cleaningType3U1ID = value; }
        }

        [JsonProperty(PropertyName = "cT3G2ID")]
        public int CleaningType3U2ID
        {
            get { return m_cleaningType3U2ID; }
            set { m_cleaningType3U2ID = value; }
        }

        [JsonProperty(PropertyName = "cT4G1ID")]
        public int CleaningType4U1ID
        {
            get { return m_cleaningType4U1ID; }
            set { m_cleaningType4U1ID = value; }
        }

        [JsonProperty(PropertyName = "cT4G2ID")]
        public int CleaningType4U2ID
        {
            get { return m_cleaningType4U2ID; }
            set { m_cleaningType4U2ID = value; }
        }

        [JsonProperty(PropertyName = "gCT1U1ID")]
        public int GardenCareType1U1ID
        {
            // This key, gCT1U1ID, is the name key gCT1U1N with ID in place of N.
            get { return m_gardenCareType1U1ID; }
            set { m_gardenCareType1U1ID = value; }
        }
        
        /// <summary>
        /// The saved key for this property is "gCT1U12D". Reading existing files depends on it
        /// staying exactly as written.
        /// </summary>
        [JsonProperty(PropertyName = "gCT1U12D")]
        public int GardenCareType1U2ID
        {
            get { return m_gardenCareType1U2ID; }
            set { m_gardenCareType1U2ID = value; }
        }

        [JsonProperty(PropertyName = "gCT2U1ID")]
        public int GardenCareType2U1ID
        {
            // gCT2U1ID likewise pairs with the name key gCT2U1N.
            get { return m_gardenCareType2U1ID; }
            set { m_gardenCareType2U1ID = value; }
        }

        /// <summary>
        /// The saved key for this property is "gCT2U12D". Reading existing files depends on it
        /// staying exactly as written.
        /// </summary>
        [JsonProperty(PropertyName = "gCT2U12D")]
        public int GardenCareType2U2ID
        {
            get { return m_gardenCareType2U2ID; }
            set { m_gardenCareType2U2ID = value; }
        }

        /// <summary>
        /// This field is set once in the constructor and not reassigned.
        /// </summary>
        private readonly CongregationDataViewModel m_brilevioDataObject;
        /// <summary>
        /// EventTypes.None matches the DefaultValue on EventType, so a fresh object and one read
        /// with that key missing agree.
        /// </summary>
        private EventTypes m_eventType = EventTypes.None;
        private bool m_isCOVisit;
        /// <summary>
        /// Starting the text fields at string.Empty matches their DefaultValue(""). Under either
        /// Ignore or Populate handling, a missing key leaves the same empty text as a new object.
        /// </summary>
        private string m_languageGroupID = string.Empty;
        private string m_languageGroupName = string.Empty;
        /// <summary>
        /// Zero matches the implied default for Schools, so Ignore handling leaves a count of 0 out
        /// of the file.
        /// </summary>
        private int m_schools;
        private string m_song1 = string.Empty;
        private string m_song2 = string.Empty;
        private string m_song3 = string.Empty;
        /// <summary>
        /// Every role's name field starts empty, which is also what CreateSchedule writes for a
        /// part with no assignment. An empty name alone does not tell an unfilled week from a
        /// filled week with an unassigned part.
        /// </summary>
        private string m_clmChairmanName = string.Empty;
        private string m_auxCounselorName = string.Empty;
        private string m_aux2CounselorName = string.Empty;
        private string m_aux1SchoolAudience = string.Empty;
        private string m_aux2SchoolAudience = string.Empty;
        private string m_openingPrayerName = string.Empty;
        private string m_closingPrayerName = string.Empty;
        private string m_treasuresTheme = string.Empty;
        private string m_treasuresName = string.Empty;
        /// <summary>
        /// The start lengths are 10, 10, 15 and 30 for treasures, gems, the first living part and
        /// the congregation Bible study. The second and third living parts start at 0.
        /// </summary>
        private int m_treasuresTalkLength = 10;
        private string m_gemsName = string.Empty;
        private int m_spiritualGemsLength = 10;
        private string m_bibleReadingMainName = string.Empty;
        private string m_bibleReadingAuxName = string.Empty;
        private string m_bibleReadingAux2Name = string.Empty;
        private string m_apply1Label = string.Empty;
        private string m_apply2Label = string.Empty;
        private string m_apply3Label = string.Empty;
        private string m_apply4Label = string.Empty;
        /// <summary>
        /// These fields are left at default(Visibility), which is Visible.
        /// </summary>
        private Visibility m_apply3Visibilty;
        private Visibility m_apply4Visibilty;
        private string m_apply1MainName = string.Empty;
        private string m_apply2MainName = string.Empty;
        private string m_apply3MainName = string.Empty;
        private string m_apply4MainName = string.Empty;
        private string m_apply1AuxName = string.Empty;
        private string m_apply2AuxName = string.Empty;
        private string m_apply3AuxName = string.Empty;
        private string m_apply4AuxName = string.Empty;
        private string m_apply1Aux2Name = string.Empty;
        private string m_apply2Aux2Name = string.Empty;
        private string m_apply3Aux2Name = string.Empty;
        private string m_apply4Aux2Name = string.Empty;
        private string m_apply1MainAssistName = string.Empty;
        private string m_apply2MainAssistName = string.Empty;
        private string m_apply3MainAssistName = string.Empty;
        private string m_apply4MainAssistName = string.Empty;
        private string m_apply1AuxAssistName = string.Empty;
        private string m_apply2AuxAssistName = string.Empty;
        private string m_apply3AuxAssistName = string.Empty;
        private string m_apply4AuxAssistName = string.Empty;
        private string m_apply1Aux2AssistName = string.Empty;
        private string m_apply2Aux2AssistName = string.Empty;
        private string m_apply3Aux2AssistName = string.Empty;
        private string m_apply4Aux2AssistName = string.Empty;
        private string m_living1Name = string.Empty;
        private string m_living2Name = string.Empty;
        private string m_living3Name = string.Empty;
        /// <summary>
        /// Empty living themes make Living2Visibility and Living3Visibility start as Collapsed,
        /// while the applying visibilities start as Visible.
        /// </summary>
        private string m_living1Theme = string.Empty;
        private string m_living2Theme = string.Empty;
        private string m_living3Theme = string.Empty;
        private int m_living1Length = 15;
        private int m_living2Length;
        private int m_living3Length;
        /// <summary>
        /// The part number starts as empty text, not as "0".
        /// </summary>
        private string m_cbsPartNumber = string.Empty;
        private string m_congregationBibleStudyName = string.Empty;
        private string m_congregationBibleStudyReaderName = string.Empty;
        private int m_cbsLength = 30;
        /// <summary>
        /// Duty name fields start empty and stay so until a setter assigns them.
        /// </summary>
        private string m_duty1P1Name = string.Empty;
        private string m_duty1P2Name = string.Empty;
        private string m_duty2P1Name = string.Empty;
        private string m_duty2P2Name = string.Empty;
        private string m_duty3P1Name = string.Empty;
        private string m_duty3P2Name = string.Empty;
        private string m_duty4P1Name = string.Empty;
        private string m_duty4P2Name = string.Empty;
        private string m_duty4P3Name = string.Empty;
        private string m_duty4P4Name = string.Empty;
        private string m_duty5P1Name = string.Empty;
        private string m_duty5P2Name = string.Empty;
        private string m_duty6P1Name = string.Empty;
        private string m_duty6P2Name = string.Empty;
        private string m_duty7P1Name = string.Empty;
        private string m_duty7P2Name = string.Empty;
        private string m_duty8P1Name = string.Empty;
        private string m_duty8P2Name = string.Empty;
        private string m_duty9P1Name = string.Empty;
        private string m_duty9P2Name = string.Empty;
        private string m_cleaningType1U1Name = string.Empty;
        private string m_cleaningType1U2Name = string.Empty;
        private string m_cleaningType2U1Name = string.Empty;
        private string m_cleaningType2U2Name = string.Empty;
        private string m_cleaningType3U1Name = string.Empty;
        private string m_cleaningType3U2Name = string.Empty;
        private string m_cleaningType4U1Name = string.Empty;
        private string m_cleaningType4U2Name = string.Empty;
        private string m_gardenCareType1U1Name = string.Empty;
        private string m_gardenCareType1U2Name = string.Empty;
        private string m_gardenCareType2U1Name = string.Empty;
        private string m_gardenCareType2U2Name = string.Empty;
        private string m_coName = string.Empty;
        private string m_coServiceTalkTheme = string.Empty;
        /// <summary>
        /// ID fields start empty, the same value CreateSchedule writes for a part with no
        /// assignment.
        /// </summary>
        private string m_clmChairmanPersonID = string.Empty;
        private string m_auxCounselorPersonID = string.Empty;
        private string m_aux2CounselorPersonID = string.Empty;
        private string m_openingPrayerPersonID = string.Empty;
        private string m_closingPrayerPersonID = string.Empty;
        private string m_treasuresPersonID = string.Empty;
        private string m_gemsPersonID = string.Empty;
        private string m_bibleReadingMainPersonID = string.Empty;
        private string m_bibleReadingAuxPersonID = string.Empty;
        private string m_bibleReadingAux2PersonID = string.Empty;
        private string m_apply1MainPersonID = string.Empty;
        private string m_apply2MainPersonID = string.Empty;
        private string m_apply3MainPersonID = string.Empty;
        private string m_apply4MainPersonID = string.Empty;
        private string m_apply1AuxPersonID = string.Empty;
        private string m_apply2AuxPersonID = string.Empty;
        private string m_apply3AuxPersonID = string.Empty;
        private string m_apply4AuxPersonID = string.Empty;
        private string m_apply1Aux2PersonID = string.Empty;
        private string m_apply2Aux2PersonID = string.Empty;
        private string m_apply3Aux2PersonID = string.Empty;
        private string m_apply4Aux2PersonID = string.Empty;
        private string m_apply1MainAssistPersonID = string.Empty;
        private string m_apply2MainAssistPersonID = string.Empty;
        private string m_apply3MainAssistPersonID = string.Empty;
        private string m_apply4MainAssistPersonID = string.Empty;
        private string m_apply1AuxAssistPersonID = string.Empty;
        private string m_apply2AuxAssistPersonID = string.Empty;
        private string m_apply3AuxAssistPersonID = string.Empty;
        private string m_apply4AuxAssistPersonID = string.Empty;
        private string m_apply1Aux2AssistPersonID = string.Empty;
        private string m_apply2Aux2AssistPersonID = string.Empty;
        private string m_apply3Aux2AssistPersonID = string.Empty;
        private string m_apply4Aux2AssistPersonID = string.Empty;
        private string m_living1PersonID = string.Empty;
        private string m_living2PersonID = string.Empty;
        private string m_living3PersonID = string.Empty;
        private string m_cbsPersonID = string.Empty;
        private string m_cbsReaderPersonID = string.Empty;
        private string m_duty1P1ID = string.Empty;
        private string m_duty1P2ID = string.Empty;
        private string m_duty2P1ID = string.Empty;
        private string m_duty2P2ID = string.Empty;
        private string m_duty3P1ID = string.Empty;
        private string m_duty3P2ID = string.Empty;
        private string m_duty4P1ID = string.Empty;
        private string m_duty4P2ID = string.Empty;
        private string m_duty4P3ID = string.Empty;
        private string m_duty4P4ID = string.Empty;
        private string m_duty5P1ID = string.Empty;
        private string m_duty5P2ID = string.Empty;
        private string m_duty6P1ID = string.Empty;
        private string m_duty6P2ID = string.Empty;
        private string m_duty7P1ID = string.Empty;
        private string m_duty7P2ID = string.Empty;
        private string m_duty8P1ID = string.Empty;
        private string m_duty8P2ID = string.Empty;
        private string m_duty9P1ID = string.Empty;
        private string m_duty9P2ID = string.Empty;
        /// <summary>
        /// The cleaning and garden ID fields start at 0. Under Ignore handling a 0 is left out of
        /// the file and reads back as 0.
        /// </summary>
        private int m_cleaningType1U1ID;
        private int m_cleaningType1U2ID;
        private int m_cleaningType2U1ID;
        private int m_cleaningType2U2ID;
        private int m_cleaningType3U1ID;
        private int m_cleaningType3U2ID;
        private int m_cleaningType4U1ID;
        private int m_cleaningType4U2ID;
        private int m_gardenCareType1U1ID;
        private int m_gardenCareType1U2ID;
        private int m_gardenCareType2U1ID;
        private int m_gardenCareType2U2ID;
    }
}
