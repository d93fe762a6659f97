/*
 * Builds a one-week overview of a congregation's schedule for display: the midweek program, the
 * weekend meeting, duties, cleaning, field service meetings and congregation events. Two dates
 * drive it all, weekStartDate and weekendDate. The constructor seeds them from today, and the
 * previous and next week commands move them together by seven days. Each change of week or
 * language group calls RefreshSchedules, which rebuilds the schedule objects, fills plain string
 * properties from the lists held by the CongregationDataViewModel, and raises change notifications
 * in bulk, because those properties' private setters raise none.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model for one week. Most values are worked out only inside RefreshSchedules and the
    /// Set* helpers it calls. The Visibility, day-name and event-name getters are the exception:
    /// they read mw live on each access.
    /// </summary>
    internal sealed class MeetingScheduleViewModel : ObservableObject
    {

        /// <summary>
        /// The CongregationDataViewModel passed to the constructor. Every list, setting, culture
        /// and name lookup in this class goes through it, so what is shown reflects its contents at
        /// the time of the last refresh.
        /// </summary>
        private readonly CongregationDataViewModel mw;
        public MeetingScheduleViewModel(CongregationDataViewModel mw)
        {
            this.mw = mw;
            // The constructor loads nothing. Schedules stay null and the strings stay empty until
            // RefreshSchedules is called. Because selectedLanguageGroupIndex starts at 0, setting
            // SelectedLanguageGroupIndex to 0 does not trigger a refresh. The start of the week
            // comes from GetNextWeekday, searching for a Monday from six days before today.
            this.weekStartDate = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddDays(-6), DayOfWeek.Monday);
            // The weekend date is found the same way: GetNextWeekday is asked for a Saturday
            // starting one day before today. From here on, the two dates change only together, in
            // seven-day steps.
            this.weekendDate = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddDays(-1), DayOfWeek.Saturday);
        }

        /// <summary>
        /// These twelve strings must match the weekend property names exactly.
        /// SetPublicWeekendMeetingDetails raises a change for each one on every path, including its
        /// early returns. A property renamed without updating this list would stop refreshing in
        /// the view, with no compile error.
        /// </summary>
        private static readonly string[] congregationWeekendSchedulePropertyNames = { "PublicTalkTitle", "PublicTalkOpeningSongTitle", "PublicSpeakerName", "PublicSpeakerCongregation", "WeekendFinalTalk", "WeekendClosingSongTitle", "WeekendAwaySpeakersNames", "WeekendChairmanName", "WeekendReaderName", "WeekendHospitalityName", "WeekendCustom1Name", "WeekendCustom2Name" };
        /// <summary>
        /// Twenty duty property names, raised after SetDutiesDetails fills them. Duty 4 has four
        /// entries (P1 to P4); every other duty has two. The entries must match the property names
        /// exactly.
        /// </summary>
        private static readonly string[] congregationDutiesPropertyNames = { "Duty1P1Name", "Duty1P2Name",
            "Duty2P1Name", "Duty2P2Name",
            "Duty3P1Name", "Duty3P2Name",
            "Duty4P1Name", "Duty4P2Name", "Duty4P3Name", "Duty4P4Name",
            "Duty5P1Name", "Duty5P2Name",
            "Duty6P1Name", "Duty6P2Name",
            "Duty7P1Name", "Duty7P2Name",
            "Duty8P1Name", "Duty8P2Name",
            "Duty9P1Name", "Duty9P2Name"
        };
        /// <summary>
        /// Eight cleaning property names, two for each of the four cleaning types.
        /// SetCleaningDetails raises a change for each after filling them. They must match the
        /// property names.
        /// </summary>
        private static readonly string[] congregationCleaningPropertyNames = { "CleaningType1U1Name", "CleaningType1U2Name",
            "CleaningType2U1Name", "CleaningType2U2Name",
            "CleaningType3U1Name", "CleaningType3U2Name",
            "CleaningType4U1Name", "CleaningType4U2Name",
        };

        /// <summary>
        /// Index into mw.LanguageGroupsAll. Changing it notifies the two properties derived from it
        /// as well as itself, and then rebuilds the whole week.
        /// </summary>
        public int SelectedLanguageGroupIndex
        {
            get { return selectedLanguageGroupIndex; }
            set
            {
                // Assigning the current value does nothing, so no refresh runs.
                if (selectedLanguageGroupIndex != value)
                {
                    selectedLanguageGroupIndex = value;
                    RaisePropertyChanged("SelectedLanguageGroupIndex");
                    RaisePropertyChanged("SelectedLanguageGroup");
                    RaisePropertyChanged("IsLanguageGroupSelected");

                    // The refresh runs after the notifications, so bindings first see the new
                    // group and then the schedules recomputed for it.
                    RefreshSchedules();
                }
            }
        }
        public OtherGroup SelectedLanguageGroup
        {
            // ElementAtOrDefault returns null instead of throwing when the index is negative or at
            // least the list's count. Code reading this property must handle null;
            // RefreshSchedules does so with ?. and ??.
            get { return mw.LanguageGroupsAll.ElementAtOrDefault(SelectedLanguageGroupIndex); }
        }
        public bool IsLanguageGroupSelected
        {
            get
            {
                // This is a lifted comparison: a null group gives null > 0, which is false. So
                // only a group that exists and has a positive ID counts as selected. An ID of 0 or
                // a negative ID gives false.
                return SelectedLanguageGroup?.ID > 0;
            }
        }
        public LifeAndMinistryMeetingSchedule LifeAndMinistryMeetingSchedule
        {
            get { return lifeAndMinistryMeetingSchedule; }
            set
            {
                // Reference comparison. RefreshSchedules always assigns a fresh instance, so this
                // setter always raises there, even before the new object has been filled.
                if (lifeAndMinistryMeetingSchedule != value)
                {
                    lifeAndMinistryMeetingSchedule = value;
                    RaisePropertyChanged("LifeAndMinistryMeetingSchedule");
                }
            }
        }
        public FieldServiceMeetingSchedule FieldServiceSchedule
        {
            get { return fieldServiceSchedule; }
            set
            {
                if (fieldServiceSchedule != value)
                {
                    fieldServiceSchedule = value;
                    RaisePropertyChanged("FieldServiceSchedule");
                }
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null. That lets HasCongregationEventsThisWeek and
        /// CongregationEventsThisWeekNames work before the first refresh.
        /// </summary>
        private List<CongregationEvent> congregationEventsThisWeek = new List<CongregationEvent>();
        public List<CongregationEvent> CongregationEventsThisWeek
        {
            get { return congregationEventsThisWeek; }
            set
            {
                // Reference check only. Adding to or removing from the current list in place
                // raises nothing; a new list must be assigned for the view to update.
                if (congregationEventsThisWeek != value)
                {
                    congregationEventsThisWeek = value;
                    // The two derived properties are computed from this list on read, so they are
                    // notified alongside it.
                    RaisePropertyChanged("CongregationEventsThisWeekNames");
                    RaisePropertyChanged("HasCongregationEventsThisWeek");
                    RaisePropertyChanged("CongregationEventsThisWeek");
                }
            }
        }
        public string CongregationEventsThisWeekNames
        {
            get
            {
                string congregationEventsThisWeekNames = string.Empty;
                foreach (CongregationEvent congregationEvent in CongregationEventsThisWeek)
                {
                    // Each event's Type is turned into an index into mw.ProgramUI.EventTypes to
                    // get its display text. Every name gets ", " appended, including the last.
                    congregationEventsThisWeekNames += mw.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(congregationEvent.Type)] + ", ";
                }
                // This strips the trailing separator. For example, events "A" and "B" give "A, B,
                // ", which becomes "A, B," after trimming spaces and then "A, B" after trimming
                // commas. An empty list gives an empty string.
                return congregationEventsThisWeekNames.TrimEnd(' ').TrimEnd(',');
            }
        }
        public bool HasCongregationEventsThisWeek
        {
            get { return CongregationEventsThisWeek.Count > 0; }
        }

        private string displayDate = string.Empty;
        public string DisplayDate
        {
            get { return displayDate; }
            set
            {
                if (displayDate != value)
                {
                    displayDate = value;
                    RaisePropertyChanged("DisplayDate");
                }
            }
        }

        /// <summary>
        /// The Monday-based week shown, and the weekend meeting date inside it. Both are moved only
        /// by the week commands, always by the same number of days, so they keep their offset from
        /// each other.
        /// </summary>
        private DateTime weekStartDate;
        private DateTime weekendDate;

        /// <summary>
        /// Defaults to 0, the first entry of mw.LanguageGroupsAll.
        /// </summary>
        private int selectedLanguageGroupIndex;

        private LifeAndMinistryMeetingSchedule lifeAndMinistryMeetingSchedule;

        private FieldServiceMeetingSchedule fieldServiceSchedule;

        private string publicTalkTitle = string.Empty;
        /// <summary>
        /// This and the other weekend strings have private setters that raise nothing.
        /// SetPublicWeekendMeetingDetails assigns them all and then raises the names in
        /// congregationWeekendSchedulePropertyNames.
        /// </summary>
        public string PublicTalkTitle
        {
            get { return publicTalkTitle; }
            private set { publicTalkTitle = value; }
        }

        private string publicTalkOpeningSongTitle = string.Empty;
        public string PublicTalkOpeningSongTitle
        {
            get { return publicTalkOpeningSongTitle; }
            private set { publicTalkOpeningSongTitle = value; }
        }

        private string publicSpeakerName = string.Empty;
        public string PublicSpeakerName
        {
            get { return publicSpeakerName; }
            private set { publicSpeakerName = value; }
        }

        private string publicSpeakerCongregation = string.Empty;
        public string PublicSpeakerCongregation
        {
            get { return publicSpeakerCongregation; }
            private set { publicSpeakerCongregation = value; }
        }

        private string weekendFinalTalk = string.Empty;
        public string WeekendFinalTalk
        {
            get { return weekendFinalTalk; }
            private set { weekendFinalTalk = value; }
        }

        private string weekendClosingSongTitle = string.Empty;
        public string WeekendClosingSongTitle
        {
            get { return weekendClosingSongTitle; }
            private set { weekendClosingSongTitle = value; }
        }

        private string weekendAwaySpeakersNames = string.Empty;
        public string WeekendAwaySpeakersNames
        {
            get { return weekendAwaySpeakersNames; }
            private set { weekendAwaySpeakersNames = value; }
        }

        private string weekendChairmanName = string.Empty;
        public string WeekendChairmanName
        {
            get { return weekendChairmanName; }
            private set { weekendChairmanName = value; }
        }

        private string weekendReaderName = string.Empty;
        public string WeekendReaderName
        {
            get { return weekendReaderName; }
            private set { weekendReaderName = value; }
        }

        private string weekendCustom1Name = string.Empty;
        public string WeekendCustom1Name
        {
            get { return weekendCustom1Name; }
            private set { weekendCustom1Name = value; }
        }

        private string weekendCustom2Name = string.Empty;
        public string WeekendCustom2Name
        {
            get { return weekendCustom2Name; }
            private set { weekendCustom2Name = value; }
        }

        private string weekendHospitalityName = string.Empty;
        public string WeekendHospitalityName
        {
            get { return weekendHospitalityName; }
            private set { weekendHospitalityName = value; }
        }

        public Visibility WeekendAssignmentCustom1Visibility
        {
            get
            {
                // Collapsed when the congregation has no label for the first custom weekend
                // assignment. WeekendCustom1Name is still computed either way.
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CustomWeekendAssignment1))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility WeekendAssignmentCustom2Visibility
        {
            get
            {
                // Same rule as the first custom assignment, using the second custom label.
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CustomWeekendAssignment2))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Duty name backing fields follow the same pattern as the weekend strings: private setters
        /// with no notification. SetDutiesDetails raises them through
        /// congregationDutiesPropertyNames.
        /// </summary>
        private string duty1P1Name = string.Empty;
        public string Duty1P1Name
        {
            get { return duty1P1Name; }
            private set { duty1P1Name = value; }
        }

        private string duty1P2Name = string.Empty;
        public string Duty1P2Name
        {
            get { return duty1P2Name; }
            private set { duty1P2Name = value; }
        }

        private string duty2P1Name = string.Empty;
        public string Duty2P1Name
        {
            get { return duty2P1Name; }
            private set { duty2P1Name = value; }
        }

        private string duty2P2Name = string.Empty;
        public string Duty2P2Name
        {
            get { return duty2P2Name; }
            private set { duty2P2Name = value; }
        }

        private string duty3P1Name = string.Empty;
        public string Duty3P1Name
        {
            get { return duty3P1Name; }
            private set { duty3P1Name = value; }
        }

        private string duty3P2Name = string.Empty;
        public string Duty3P2Name
        {
            get { return duty3P2Name; }
            private set { duty3P2Name = value; }
        }

        private string duty4P1Name = string.Empty;
        public string Duty4P1Name
        {
            get { return duty4P1Name; }
            private set { duty4P1Name = value; }
        }

        private string duty4P2Name = string.Empty;
        public string Duty4P2Name
        {
            get { return duty4P2Name; }
            private set { duty4P2Name = value; }
        }

        private string duty4P3Name = string.Empty;
        public string Duty4P3Name
        {
            get { return duty4P3Name; }
            private set { duty4P3Name = value; }
        }

        private string duty4P4Name = string.Empty;
        public string Duty4P4Name
        {
            get { return duty4P4Name; }
            private set { duty4P4Name = value; }
        }

        private string duty5P1Name = string.Empty;
        public string Duty5P1Name
        {
            get { return duty5P1Name; }
            private set { duty5P1Name = value; }
        }

        private string duty5P2Name = string.Empty;
        public string Duty5P2Name
        {
            get { return duty5P2Name; }
            private set { duty5P2Name = value; }
        }

        private string duty6P1Name = string.Empty;
        public string Duty6P1Name
        {
            get { return duty6P1Name; }
            private set { duty6P1Name = value; }
        }

        private string duty6P2Name = string.Empty;
        public string Duty6P2Name
        {
            get { return duty6P2Name; }
            private set { duty6P2Name = value; }
        }

        private string duty7P1Name = string.Empty;
        public string Duty7P1Name
        {
            get { return duty7P1Name; }
            private set { duty7P1Name = value; }
        }

        private string duty7P2Name = string.Empty;
        public string Duty7P2Name
        {
            get { return duty7P2Name; }
            private set { duty7P2Name = value; }
        }

        private string duty8P1Name = string.Empty;
        public string Duty8P1Name
        {
            get { return duty8P1Name; }
            private set { duty8P1Name = value; }
        }

        private string duty8P2Name = string.Empty;
        public string Duty8P2Name
        {
            get { return duty8P2Name; }
            private set { duty8P2Name = value; }
        }

        private string duty9P1Name = string.Empty;
        public string Duty9P1Name
        {
            get { return duty9P1Name; }
            private set { duty9P1Name = value; }
        }

        private string duty9P2Name = string.Empty;
        public string Duty9P2Name
        {
            get { return duty9P2Name; }
            private set { duty9P2Name = value; }
        }

        public Visibility PerMeetingDutiesVisibility
        {
            get
            {
                // Visible only when DutiesAssignByPeriod is exactly 1. SetDutiesDetails separately
                // uses the value 0 to choose a Monday lookup date. Any other value looks up duties
                // on the weekend date.
                if (mw.CongregationSchedule.DutiesAssignByPeriod != 1)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty1Visibility
        {
            get
            {
                // A duty row is hidden when its name is blank in the congregation schedule. The
                // person names for hidden duties are still looked up and raised.
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty1Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty2Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty2Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty3Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty3Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty4Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty4Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty5Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty5Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty6Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty6Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty7Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty7Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty8Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty8Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Duty9Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.Duty9Name))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Cleaning backing fields, filled by SetCleaningDetails and raised through
        /// congregationCleaningPropertyNames. Their setters raise nothing.
        /// </summary>
        private string cleaningType1U1Name = string.Empty;
        public string CleaningType1U1Name
        {
            get { return cleaningType1U1Name; }
            private set { cleaningType1U1Name = value; }
        }

        private string cleaningType1U2Name = string.Empty;
        public string CleaningType1U2Name
        {
            get { return cleaningType1U2Name; }
            private set { cleaningType1U2Name = value; }
        }

        private string cleaningType2U1Name = string.Empty;
        public string CleaningType2U1Name
        {
            get { return cleaningType2U1Name; }
            private set { cleaningType2U1Name = value; }
        }

        private string cleaningType2U2Name = string.Empty;
        public string CleaningType2U2Name
        {
            get { return cleaningType2U2Name; }
            private set { cleaningType2U2Name = value; }
        }

        private string cleaningType3U1Name = string.Empty;
        public string CleaningType3U1Name
        {
            get { return cleaningType3U1Name; }
            private set { cleaningType3U1Name = value; }
        }

        private string cleaningType3U2Name = string.Empty;
        public string CleaningType3U2Name
        {
            get { return cleaningType3U2Name; }
            private set { cleaningType3U2Name = value; }
        }

        private string cleaningType4U1Name = string.Empty;
        public string CleaningType4U1Name
        {
            get { return cleaningType4U1Name; }
            private set { cleaningType4U1Name = value; }
        }

        private string cleaningType4U2Name = string.Empty;
        public string CleaningType4U2Name
        {
            get { return cleaningType4U2Name; }
            private set { cleaningType4U2Name = value; }
        }

        public Visibility PerMeetingCleaningVisibility
        {
            get
            {
                // Visible only when CleaningAssignByPeriod is exactly 1. SetCleaningDetails uses
                // the value 0 to pick its Monday lookup date.
                if (mw.CongregationSchedule.CleaningAssignByPeriod != 1)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Cleaning1Visibility
        {
            get
            {
                // Hidden when the congregation has not named this cleaning type. Its two names are
                // still computed.
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CleaningType1))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Cleaning2Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CleaningType2))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Cleaning3Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CleaningType3))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility Cleaning4Visibility
        {
            get
            {
                if (string.IsNullOrWhiteSpace(mw.CongregationSchedule.CleaningType4))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public string MondayText
        {
            // DateTimeFormatInfo.DayNames starts with Sunday at index 0, so Monday is 1 and
            // Saturday is 6. Day names come from the congregation's language culture, while
            // DisplayDate uses the program's language culture.
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[1]; }
        }
        public string TuesdayText
        {
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[2]; }
        }
        public string WednesdayText
        {
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[3]; }
        }
        public string ThursdayText
        {
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[4]; }
        }
        public string FridayText
        {
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[5]; }
        }
        public string SaturdayText
        {
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[6]; }
        }
        public string SundayText
        {
            // Sunday is index 0 in DayNames but is the seventh day of this Monday-based week.
            // SundayFSMeetingsText correspondingly uses weekStartDate plus 6.
            get { return mw.CongregationLanguageCultureInfo.DateTimeFormat.DayNames[0]; }
        }

        /// <summary>
        /// These per-day field service texts start as null, unlike the other strings here. They are
        /// set only by SetFieldServiceMeetingDetails, through setters that raise their own
        /// notifications.
        /// </summary>
        private string mondayFSMeetingsText;
        public string MondayFSMeetingsText
        {
            get { return mondayFSMeetingsText; }
            set
            {
                if (mondayFSMeetingsText != value)
                {
                    mondayFSMeetingsText = value;
                    RaisePropertyChanged("MondayFSMeetingsText");
                }
            }
        }

        private string tuesdayFSMeetingsText;
        public string TuesdayFSMeetingsText
        {
            get { return tuesdayFSMeetingsText; }
            set
            {
                if (tuesdayFSMeetingsText != value)
                {
                    tuesdayFSMeetingsText = value;
                    RaisePropertyChanged("TuesdayFSMeetingsText");
                }
            }
        }

        private string wednesdayFSMeetingsText;
        public string WednesdayFSMeetingsText
        {
            get { return wednesdayFSMeetingsText; }
            set
            {
                if (wednesdayFSMeetingsText != value)
                {
                    wednesdayFSMeetingsText = value;
                    RaisePropertyChanged("WednesdayFSMeetingsText");
                }
            }
        }

        private string thursdayFSMeetingsText;
        public string ThursdayFSMeetingsText
        {
            get { return thursdayFSMeetingsText; }
            set
            {
                if (thursdayFSMeetingsText != value)
                {
                    thursdayFSMeetingsText = value;
                    RaisePropertyChanged("ThursdayFSMeetingsText");
                }
            }
        }

        private string fridayFSMeetingsText;
        public string FridayFSMeetingsText
        {
            get { return fridayFSMeetingsText; }
            set
            {
                if (fridayFSMeetingsText != value)
                {
                    fridayFSMeetingsText = value;
                    RaisePropertyChanged("FridayFSMeetingsText");
                }
            }
        }

        private string saturdayFSMeetingsText;
        public string SaturdayFSMeetingsText
        {
            get { return saturdayFSMeetingsText; }
            set
            {
                if (saturdayFSMeetingsText != value)
                {
                    saturdayFSMeetingsText = value;
                    RaisePropertyChanged("SaturdayFSMeetingsText");
                }
            }
        }

        private string sundayFSMeetingsText;
        public string SundayFSMeetingsText
        {
            get { return sundayFSMeetingsText; }
            set
            {
                if (sundayFSMeetingsText != value)
                {
                    sundayFSMeetingsText = value;
                    RaisePropertyChanged("SundayFSMeetingsText");
                }
            }
        }

        /// <summary>
        /// Rebuilds everything for the current weekStartDate, weekendDate and language group. It is
        /// called on each group change and week step, and may be called from outside after data
        /// changes. The order matters: new schedule objects are created first, each section is
        /// filled from mw, and the schedule properties are re-raised at the end.
        /// </summary>
        public void RefreshSchedules()
        {
            // New instances on every refresh, so nothing from the previous week or group survives.
            // The setters notify while these objects are still empty; the raises at the end of
            // this method notify again once they are filled.
            LifeAndMinistryMeetingSchedule = new LifeAndMinistryMeetingSchedule(mw);
            FieldServiceSchedule = new FieldServiceMeetingSchedule();

            UpdateDisplayDate();
            // When no group is selected, -2 is passed for the group ID. The same value goes to
            // CreateSchedule on the next line.
            CongregationEventsThisWeek = mw.GetEventsForWeek(weekStartDate, SelectedLanguageGroup?.ID ?? -2);
            LifeAndMinistryMeetingSchedule.CreateSchedule(weekStartDate, SelectedLanguageGroup?.ID ?? -2);
            SetPublicWeekendMeetingDetails();
            SetDutiesDetails();
            SetCleaningDetails();
            // LoadMeetings has to run before SetFieldServiceMeetingDetails, which filters
            // FieldServiceSchedule.FieldServiceMeetings by day.
            FieldServiceSchedule.LoadMeetings(mw, weekStartDate, false);
            SetFieldServiceMeetingDetails();

            // Raised again because the setters above fired before CreateSchedule and LoadMeetings
            // filled the new objects.
            RaisePropertyChanged("LifeAndMinistryMeetingSchedule");
            RaisePropertyChanged("FieldServiceSchedule");
            RaisePropertyChanged("CongregationEvents");
            RaisePropertyChanged("PublicTalkTitle");
            RaisePropertyChanged("PublicTalkOpeningSongTitle");
            RaisePropertyChanged("PublicSpeakerName");
            RaisePropertyChanged("PublicSpeakerCongregation");
            RaisePropertyChanged("WeekendFinalTalk");
            RaisePropertyChanged("WeekendClosingSongTitle");
            RaisePropertyChanged("WeekendAwaySpeakersNames");
            RaisePropertyChanged("WeekendChairmanName");
            RaisePropertyChanged("WeekendReaderName");
            RaisePropertyChanged("WeekendCustom1Name");
            RaisePropertyChanged("WeekendCustom2Name");
            RaisePropertyChanged("WeekendHospitalityName");
            RaisePropertyChanged("Duty1Name");

        }
        /// <summary>
        /// Fills the weekend meeting strings for weekendDate and the selected language group from
        /// mw's weekend schedules and assignments, then raises all twelve names. Missing data
        /// leaves the matching string empty.
        /// </summary>
        private void SetPublicWeekendMeetingDetails()
        {
            // Clearing everything first means that any early return below shows blanks rather than
            // the previous week's or group's values.
            PublicTalkTitle = string.Empty;
            PublicTalkOpeningSongTitle = string.Empty;
            PublicSpeakerName = string.Empty;
            PublicSpeakerCongregation = string.Empty;
            WeekendFinalTalk = string.Empty;
            WeekendClosingSongTitle = string.Empty;
            WeekendAwaySpeakersNames = string.Empty;
            WeekendChairmanName = string.Empty;
            WeekendReaderName = string.Empty;
            WeekendCustom1Name = string.Empty;
            WeekendCustom2Name = string.Empty;
            WeekendHospitalityName = string.Empty;

            OtherGroup selectedLanguage = this.SelectedLanguageGroup;
            // With no usable date or no selected group, nothing can be matched. The cleared values
            // are published and the method stops.
            if (weekendDate == DateTime.MinValue || selectedLanguage == null)
            {
                foreach (string propertyName in congregationWeekendSchedulePropertyNames)
                {
                    RaisePropertyChanged(propertyName);
                }
                return;
            }

            int selectedLanguageGroupID = selectedLanguage.ID;
            // Outlines and songs default to the congregation's language. A group with a positive
            // ID replaces both with its own lists, so talk titles and song labels appear in that
            // group's language.
            List<Outline> talks = mw.CongregationLanguageOutlines;
            List<Song> songs = mw.CongregationLanguageSongs;

            if (selectedLanguageGroupID > 0)
            {
                talks = selectedLanguage.LanguageOutlines;
                songs = selectedLanguage.LanguageSongs;
            }

            // The first schedule matching both the date (time of day ignored) and the group ID.
            // Null if there is none.
            WeekendMeetingSchedule weekendMeetingSchedule = mw.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID);
            // A schedule marked NoMeeting publishes blanks and stops. A missing schedule does not
            // stop the method: the assignment lookups below still run, and only the talk theme and
            // song titles stay empty.
            if (weekendMeetingSchedule?.NoMeeting == true)
            {
                foreach (string propertyName in congregationWeekendSchedulePropertyNames)
                {
                    RaisePropertyChanged(propertyName);
                }
                return;
            }
            if (weekendMeetingSchedule != null)
            {
                WeekendFinalTalk = weekendMeetingSchedule.ServiceTalkTheme;
                // ClosingSong uses 0 to mean no song, and OpeningSong uses null to mean none. Both
                // are turned into labels from the language-specific song list chosen above.
                WeekendClosingSongTitle = weekendMeetingSchedule.ClosingSong != 0 ? mw.FormatSongLabel(weekendMeetingSchedule.ClosingSong, songs) : string.Empty;
                PublicTalkOpeningSongTitle = weekendMeetingSchedule.OpeningSong != null ? mw.FormatSongLabel(weekendMeetingSchedule.OpeningSong.Value, songs) : string.Empty;
            }

            // Each lookup takes the first assignment of its type on the weekend date for this
            // group, or null. These are all separate linear scans of mw.AssignmentsList.
            Assignment publicTalkAssignment = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.PublicTalk && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));
            Assignment congregationChairmanAssignment = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.Chairman && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));
            Assignment watchtowerReaderAssignment = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.WatchtowerReader && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));
            Assignment customeWeekendAssignment1 = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.CustomWeekend1 && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));
            Assignment customeWeekendAssignment2 = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.CustomWeekend2 && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));
            Assignment hospitalityAssignment = mw.AssignmentsList.FirstOrDefault(a => a.Type == AssignmentTypes.Hospitality && (a.Date.Date == weekendDate.Date && a.LanguageGroupID == selectedLanguageGroupID));

            if (publicTalkAssignment != null)
            {
                // The title comes from the outline list by outline number. If the list is null, or
                // no outline has that number, the assignment's own OutlineName is used.
                if (talks == null)
                    PublicTalkTitle = publicTalkAssignment.OutlineName;
                else
                    PublicTalkTitle = talks.FirstOrDefault(a => a.Number == publicTalkAssignment.OutlineNumber)?.Title ?? publicTalkAssignment.OutlineName;
                // A speaker from the congregation itself is labelled from its own person records.
                // Speakers from other congregations go through GetSpeakerDisplayName, which is
                // given the congregation ID and the assignment.
                if (publicTalkAssignment.PublicSpeakerCongregationID == mw.Congregation.ID)
                    PublicSpeakerName = mw.GetPersonLabel(publicTalkAssignment.UserID, NameFormat.FirstNameFirstLettersLastName, false);
                else
                    PublicSpeakerName = mw.GetSpeakerDisplayName(publicTalkAssignment.UserID, publicTalkAssignment.PublicSpeakerCongregationID, NameFormat.FirstNameFirstLettersLastName, publicTalkAssignment);
                PublicSpeakerCongregation = mw.GetCongregationNameForAssignment(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment);
            }
            // Chairman, reader and hospitality use the assignee name when an assignment exists,
            // and an empty string otherwise.
            WeekendChairmanName = congregationChairmanAssignment != null ? mw.GetAssignmentAssigneeName(congregationChairmanAssignment) : string.Empty;
            WeekendReaderName = watchtowerReaderAssignment != null ? mw.GetAssignmentAssigneeName(watchtowerReaderAssignment) : string.Empty;
            // Custom assignments may hold either a person or free text. See
            // ParseCustomWeekendAssignment.
            WeekendCustom1Name = ParseCustomWeekendAssignment(customeWeekendAssignment1);
            WeekendCustom2Name = ParseCustomWeekendAssignment(customeWeekendAssignment2);
            WeekendHospitalityName = hospitalityAssignment != null ? mw.GetAssignmentAssigneeName(hospitalityAssignment) : string.Empty;

            List<string> awaySpeakerNames = new List<string>();
            // Away talks are matched by date and type only. Unlike the lookups above, they are not
            // filtered by language group. Entries whose UserID equals PERSON_ID_PENDING are
            // skipped.
            IEnumerable<Assignment> awaySpeakerAssignments = mw.AssignmentsList.Where(a => a.Date.Date == weekendDate.Date && a.Type == AssignmentTypes.AwayPublicTalk);
            foreach (Assignment a in awaySpeakerAssignments.Where(a => a.UserID != ProgramConstants.PERSON_ID_PENDING))
            {
                // Each entry takes two lines. For two away speakers the result reads: name,
                // newline, (congregation), newline, name, newline, (congregation).
                awaySpeakerNames.Add(mw.GetPersonLabel(a.UserID, NameFormat.FirstNameFirstLettersLastName, false) + Environment.NewLine + "(" + mw.GetCongregationNameForAssignment(a.OutgoingTalkCongregationID, a) + ")");
            }
            WeekendAwaySpeakersNames = string.Join(Environment.NewLine, awaySpeakerNames);

            // Raised on the normal path too. The private setters above notified nothing.
            foreach (string propertyName in congregationWeekendSchedulePropertyNames)
            {
                RaisePropertyChanged(propertyName);
            }
        }
        /// <summary>
        /// Returns an empty string for a missing assignment. A nonzero UserID gives the resolved
        /// assignee name. A UserID of 0 falls back to the free-text UserName, with blank or
        /// whitespace returned as empty.
        /// </summary>
        private string ParseCustomWeekendAssignment(Assignment a)
        {
            if (a == null)
                return string.Empty;
            if (a.UserID != 0)
                return mw.GetAssignmentAssigneeName(a);
            else
            {
                if (string.IsNullOrWhiteSpace(a.UserName))
                    return string.Empty;
                return a.UserName;
            }
        }

        private void SetDutiesDetails()
        {
            // Duties are stored either per meeting or per week. When DutiesAssignByPeriod is 0,
            // the lookup date becomes GetNextWeekday's Monday counted from six days before
            // weekendDate. Any other value uses weekendDate itself.
            DateTime dutyDate = weekendDate;

            if (mw.CongregationSchedule.DutiesAssignByPeriod == 0)
                dutyDate = HelperMethods.GetNextWeekday(weekendDate.AddDays(-6), DayOfWeek.Monday);

            // Every slot is looked up, including slots for duties the congregation has not named
            // and whose rows are collapsed.
            Duty1P1Name = GetDuty(DutyTypes.Duty1P1, dutyDate);
            Duty1P2Name = GetDuty(DutyTypes.Duty1P2, dutyDate);
            Duty2P1Name = GetDuty(DutyTypes.Duty2P1, dutyDate);
            Duty2P2Name = GetDuty(DutyTypes.Duty2P2, dutyDate);
            Duty3P1Name = GetDuty(DutyTypes.Duty3P1, dutyDate);
            Duty3P2Name = GetDuty(DutyTypes.Duty3P2, dutyDate);
            Duty4P1Name = GetDuty(DutyTypes.Duty4P1, dutyDate);
            Duty4P2Name = GetDuty(DutyTypes.Duty4P2, dutyDate);
            Duty4P3Name = GetDuty(DutyTypes.Duty4P3, dutyDate);
            Duty4P4Name = GetDuty(DutyTypes.Duty4P4, dutyDate);
            Duty5P1Name = GetDuty(DutyTypes.Duty5P1, dutyDate);
            Duty5P2Name = GetDuty(DutyTypes.Duty5P2, dutyDate);
            Duty6P1Name = GetDuty(DutyTypes.Duty6P1, dutyDate);
            Duty6P2Name = GetDuty(DutyTypes.Duty6P2, dutyDate);
            Duty7P1Name = GetDuty(DutyTypes.Duty7P1, dutyDate);
            Duty7P2Name = GetDuty(DutyTypes.Duty7P2, dutyDate);
            Duty8P1Name = GetDuty(DutyTypes.Duty8P1, dutyDate);
            Duty8P2Name = GetDuty(DutyTypes.Duty8P2, dutyDate);
            Duty9P1Name = GetDuty(DutyTypes.Duty9P1, dutyDate);
            Duty9P2Name = GetDuty(DutyTypes.Duty9P2, dutyDate);

            foreach (string propertyName in congregationDutiesPropertyNames)
            {
                RaisePropertyChanged(propertyName);
            }
        }
        private string GetDuty(DutyTypes type, DateTime date)
        {
            // Only duties assigned to a person with a positive UserID count. Duties given to other
            // assignee kinds, or left unassigned, show as empty here. If several records match,
            // the first one wins.
            Duty duty = mw.DutiesList.FirstOrDefault(a => a.Type == type && a.Date.Date == date.Date && a.UserID > 0 && a.AssignTo == AssignToTypes.Person);
            if (duty == null)
                return string.Empty;
            return mw.GetPersonLabel(duty.UserID, NameFormat.FirstNameFirstLettersLastName, false);
        }

        /// <summary>
        /// Mirrors SetDutiesDetails for cleaning: the date is chosen by CleaningAssignByPeriod (0
        /// means the computed Monday, otherwise weekendDate), then eight slots are filled and
        /// raised.
        /// </summary>
        private void SetCleaningDetails()
        {
            DateTime cleaningDate = weekendDate;
            if (mw.CongregationSchedule.CleaningAssignByPeriod == 0)
                cleaningDate = HelperMethods.GetNextWeekday(weekendDate.AddDays(-6), DayOfWeek.Monday);

            CleaningType1U1Name = GetCleaning(DutyTypes.CleaningType1U1, cleaningDate);
            CleaningType1U2Name = GetCleaning(DutyTypes.CleaningType1U2, cleaningDate);
            CleaningType2U1Name = GetCleaning(DutyTypes.CleaningType2U1, cleaningDate);
            CleaningType2U2Name = GetCleaning(DutyTypes.CleaningType2U2, cleaningDate);
            CleaningType3U1Name = GetCleaning(DutyTypes.CleaningType3U1, cleaningDate);
            CleaningType3U2Name = GetCleaning(DutyTypes.CleaningType3U2, cleaningDate);
            CleaningType4U1Name = GetCleaning(DutyTypes.CleaningType4U1, cleaningDate);
            CleaningType4U2Name = GetCleaning(DutyTypes.CleaningType4U2, cleaningDate);

            foreach (string propertyName in congregationCleaningPropertyNames)
            {
                RaisePropertyChanged(propertyName);
            }
        }
        private string GetCleaning(DutyTypes type, DateTime date)
        {
            // Cleaning accepts a wider set of assignees than GetDuty: a person ID, a neighbouring
            // congregation ID, or a free-text name. The result is null when nothing matches and is
            // passed to GetAssigneeName as is.
            Duty duty = mw.DutiesList.FirstOrDefault(a => a.Date.Date == date.Date && a.Type == type && (a.UserID != 0 || !string.IsNullOrWhiteSpace(a.NeighborCongregationID) || !string.IsNullOrWhiteSpace(a.UserName)));
            return mw.GetAssigneeName(duty, NameFormat.FirstNameFirstLettersLastName);
        }

        public void UpdateDisplayDate()
        {
            // Covers seven days, from weekStartDate to weekStartDate plus 6, formatted with the
            // user's range format and the program's language culture.
            DisplayDate = HelperMethods.GetDateRangeString(weekStartDate, weekStartDate.Date.AddDays(6), mw.Settings.DateRangeFormat, mw.ProgramLanguageCultureInfo, false, false);
        }
        private void SetFieldServiceMeetingDetails()
        {
            // Each day gets the meetings whose date (time ignored) equals weekStartDate plus an
            // offset from 0 to 6. Monday is offset 0, so the day labels line up only while
            // weekStartDate falls on a Monday.
            MondayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.Date).ToList());
            TuesdayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(1).Date).ToList());
            WednesdayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(2).Date).ToList());
            ThursdayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(3).Date).ToList());
            FridayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(4).Date).ToList());
            SaturdayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(5).Date).ToList());
            SundayFSMeetingsText = HelperMethods.BuildFieldServiceSummary(mw, FieldServiceSchedule.FieldServiceMeetings.Where(a => a.Date.Date == weekStartDate.AddDays(6).Date).ToList());
        }

        /// <summary>
        /// A new RelayCommand is returned on every read. Bindings that read it once keep working,
        /// because the command only calls the method below.
        /// </summary>
        public ICommand WeeklyOverviewPreviousWeek
        {
            get { return new RelayCommand(PerformWeeklyOverviewPreviousWeek); }
        }
        private void PerformWeeklyOverviewPreviousWeek()
        {
            // Both dates move by the same amount so the weekend stays inside the displayed week.
            // Then the whole week is rebuilt.
            weekStartDate = weekStartDate.AddDays(-7);
            weekendDate = weekendDate.AddDays(-7);
            RefreshSchedules();
        }
        public ICommand WeeklyOverviewNextWeek
        {
            get { return new RelayCommand(PerformWeeklyOverviewNextWeek); }
        }
        private void PerformWeeklyOverviewNextWeek()
        {
            // Mirror of the previous-week step: both dates move forward seven days before the full
            // refresh.
            weekStartDate = weekStartDate.AddDays(7);
            weekendDate = weekendDate.AddDays(7);
            RefreshSchedules();
        }
    }
}
