/*
 * Backs the midweek schedule screen: it lists candidate weeks, tracks the selected week, language
 * group and school, and looks up the matching schedule in the shared congregation data held by
 * appContext. The constructor fills the week list before wrapping it in a grouped collection view.
 * It loads the languages before choosing the import language, and that choice loads the meeting
 * data. Changing the week or the language group goes through NotifyScheduleChanged, which
 * re-raises the dependent properties and refreshes this week's events and assignments. Flags that
 * change a stored schedule (draft, no meeting, living part types) only take effect after the user
 * confirms a dialog. Person selection rebuilds and filters candidate lists from the chosen part,
 * school and filter indexes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing {
    public sealed partial class MidweekScheduleViewModel : ObservableObject {
        /// <summary>
        /// Shared congregation data: the schedules, language groups, field service groups, settings
        /// and UI strings are all read from and written to this object.
        /// </summary>
        private readonly CongregationDataViewModel appContext;
        /// <summary>
        /// Grouped view over midweekMeetingWeeks, created once in the constructor after the list is
        /// filled.
        /// </summary>
        private readonly ICollectionView weekCollectionView = null;
        /// <summary>
        /// The Mondays offered for selection, in ascending order, filled only by the constructor.
        /// </summary>
        private readonly List<DateTime> midweekMeetingWeeks = new List<DateTime>();
        /// <summary>
        /// The default week comes from the helper's Monday search starting four days before now.
        /// .Date drops the time of day so it can match the midnight dates in the week list.
        /// </summary>
        private DateTime selectedWeek = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-4), System.DayOfWeek.Monday).Date;
        /// <summary>
        /// Index into appContext.LanguageGroupsMidweekMeeting; index 0 counts as no language group
        /// selected.
        /// </summary>
        private int selectedLanguageGroupIndex;
        private List<LanguageInfo> midweekMeetingLanguages = new List<LanguageInfo>();
        private List<MidweekMeetingData> midweekMeetingDataItems = new List<MidweekMeetingData>();
        private LanguageInfo automaticImportLanguage = null;
        private PartTypes selectedPartType;
        private ApplyPartTypes selectedApplyPartType;
        private string selectedPartTitle = string.Empty;
        private string selectedPartDescription = string.Empty;
        /// <summary>
        /// Starts at the main hall, which is also where SelectedLanguageGroupIndex resets it
        /// whenever a group above index 0 is chosen.
        /// </summary>
        private HallSites selectedCLMSchool = HallSites.Main;
        private Person selectedPerson = null;
        private SelectCLMPersonItem selectedCLMPersonItem = null;
        /// <summary>
        /// Candidates for the part being assigned. It stays null until a rebuild assigns it, and
        /// FilteredSelectCLMPersonsList reads it.
        /// </summary>
        private List<SelectCLMPersonItem> selectCLMPersonsList = null;
        private string filterText = string.Empty;
        private bool assignJWStream = false;
        private bool assignNone = false;
        private bool assignOnline = false;
        private List<CongregationEvent> congregationEventsThisWeek = new List<CongregationEvent>();
        private CongregationEvent coEventThisWeek = null;
        private LocalNeed selectedLocalNeed = null;
        /// <summary>
        /// Labels behind SelectedShowPersonTypeIndex; their positions must line up with
        /// PersonFilterType.
        /// </summary>
        private List<string> showPersonTypes = null;
        private int selectedShowPersonTypeIndex = 0;
        /// <summary>
        /// Labels behind SelectedRecentTypeIndex; their positions are cast to PartOrdinal.
        /// </summary>
        private List<string> recentTypes = null;
        private int selectedRecentTypeIndex = 0;
        private bool isUpdating = false;
        private CLMAssignment chairmanAssignment = null;
        private CLMAssignment clmAssignment02 = null;
        private CLMAssignment clmAssignment03 = null;
        private CLMAssignment clmAssignment04 = null;
        private CLMAssignment clmAssignment05 = null;
        private CLMAssignment clmAssignment06 = null;
        private CLMAssignment clmAssignment07 = null;
        private CLMAssignment clmAssignment08 = null;
        private CLMAssignment cbsAssignment = null;
        private CLMAssignment cbsReaderAssignment = null;
        private CLMAssignment auxiliaryCounselorAssignment = null;
        private CLMAssignment bibleReadingAssignment = null;
        private CLMAssignment apply1Assignment = null;
        private CLMAssignment apply2Assignment = null;
        private CLMAssignment apply3Assignment = null;
        private CLMAssignment apply4Assignment = null;
        private CLMAssignment apply1AssistantAssignment = null;
        private CLMAssignment apply2AssistantAssignment = null;
        private CLMAssignment apply3AssistantAssignment = null;
        private CLMAssignment apply4AssistantAssignment = null;
        /// <summary>
        /// Auto-assign options. Only the main hall starts enabled; every other scope and part
        /// option starts off.
        /// </summary>
        private bool autoAssignMainHall = true;
        private bool autoAssignAuxiliaryClassroom1 = false;
        private bool autoAssignAuxiliaryClassroom2 = false;
        private bool autoAssignAllNonSchoolParts = false;
        private bool autoAssignAllSchoolParts = false;
        private bool autoAssignChairman = false;
        private bool autoAssignPrayers = false;
        private bool autoAssignTreasuresTalk = false;
        private bool autoAssignDiggingForSpiritualGems = false;
        private bool autoAssignLivingParts = false;
        private bool autoAssignCongregationBibleStudy = false;
        private bool autoAssignCBSReader = false;
        private bool autoAssignAuxiliaryCounselor = false;
        private bool autoAssignBibleReading = false;
        private bool autoAssignSchoolParts = false;
        private bool autoAssignSchoolPartsAssistants = false;
        private bool autoAssignOption = false;
        /// <summary>
        /// Past assignments for the selected person, shown alongside the selection and refreshed
        /// through UpdateAssignmentHistory.
        /// </summary>
        private List<CLMAssignment> clmAssignmentHistoryList = new List<CLMAssignment>();

        #region CLM
        /// <summary>
        /// Initiate Class
        /// </summary>
        public MidweekScheduleViewModel(CongregationDataViewModel a) {
            // Stored first, because the week, language and schedule properties used below all read
            // from it.
            this.appContext = a;

            this.MidweekMeetingWeeks.Clear();
            // The range starts on the first day of the month eight months back.
            DateTime startDate = new DateTime((System.DateTime.Today).Year, (System.DateTime.Today).Month, 1).AddMonths(-8);
            // The current month is rounded down to an odd month, and the end is that month's first
            // day plus seven months. For month 4: 4 - (3 % 2) = 3, and 3 + 7 gives month 10. For
            // month 12: 12 - 1 = 11, which rolls into month 6 of the next year. The month never
            // drops below 1.
            DateTime endDate = new DateTime((System.DateTime.Today).Year, (System.DateTime.Today).Month - ((System.DateTime.Today).Month - 1) % 2, 1).AddMonths(7);

            // Both bounds are first days of months and the test is inclusive, so the end month is
            // included. Month 4 yields months 8 through 12 of the prior year plus months 1 through
            // 10, fifteen months in all.
            for (DateTime dt = startDate; dt <= endDate; dt = dt.AddMonths(1)) {
                // Each month contributes the Mondays whose date falls inside it, so every week
                // appears once, under the month its Monday belongs to.
                for (DateTime day = HelperMethods.GetNextWeekday(dt, System.DayOfWeek.Monday); day.Month == dt.Month && day.Year == dt.Year; day = day.AddDays(7)) {
                    this.MidweekMeetingWeeks.Add(day);
                }
            }

            // The view is taken after the list is complete. List<T> raises no change
            // notifications, so the view would not see later additions on its own.
            this.weekCollectionView = CollectionViewSource.GetDefaultView(this.MidweekMeetingWeeks);
            // Weeks are grouped by the property path StringResolver returns, with
            // MonthStartConverter mapping each date to its group key.
            this.MidweekMeetingWeeksCollection.GroupDescriptions.Add(new PropertyGroupDescription(StringResolver.GetString(-280892894), new MonthStartConverter()));

            // Must leave MidweekMeetingLanguageList non-empty, because the fallback below uses
            // First, which throws InvalidOperationException on an empty list.
            this.LoadMidweekLanguages();

            // Prefers the language whose code matches the congregation's language code, otherwise
            // the first listed. The setter then loads that language's meeting data.
            this.AutomaticallyImportMeetingDataLanguage = this.MidweekMeetingLanguageList.FirstOrDefault(ex => ex.Code == appContext.Congregation.LanguageCode)
                ?? this.MidweekMeetingLanguageList.First();

            // Raises the initial round of notifications and loads this week's events and
            // assignments for the default week.
            this.NotifyScheduleChanged();

            // PropertyChangedEventManager subscribes weakly and for one property name only, so
            // appContext holds no strong reference to this view model through the subscription.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(appContext, this.OnSourcePropertyChanged, StringResolver.GetString(-280823805));
        }

        public ICollectionView MidweekMeetingWeeksCollection {
            get { return this.weekCollectionView; }
        }

        public List<DateTime> MidweekMeetingWeeks {
            get { return this.midweekMeetingWeeks; }
        }

        public System.DateTime SelectedWeek {
            get {
                return this.selectedWeek;
            }
            set {
                // Setting the same date again raises nothing and skips the schedule refresh.
                if (this.selectedWeek != value) {
                    this.selectedWeek = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697841));

                    this.NotifyScheduleChanged();
                }
            }
        }

        public string DisplayDate {
            get {
                // Formats the selected day through six days later, using the user's date range
                // format and the program culture.
                return HelperMethods.GetDateRangeString(this.SelectedWeek.Date, this.SelectedWeek.Date.AddDays(6), this.appContext.Settings.DateRangeFormat, this.appContext.ProgramLanguageCultureInfo, false, false);
            }
        }

        public bool IsLanguageGroupSelected {
            get {
                // Index 0 is treated as the congregation itself, so only indexes above it count as
                // a language group.
                return this.SelectedLanguageGroupIndex > 0;
            }
        }

        public OtherGroup SelectedLanguageGroup {
            get {
                // ElementAtOrDefault yields null for an index past the end instead of throwing.
                return this.appContext.LanguageGroupsMidweekMeeting.ElementAtOrDefault(this.SelectedLanguageGroupIndex);
            }
        }

        public int SelectedLanguageGroupIndex {
            get {
                return this.selectedLanguageGroupIndex;
            }
            set {
                if (this.selectedLanguageGroupIndex != value) {
                    // An index with no matching group is rejected without storing the value or
                    // raising a notification.
                    OtherGroup lg = this.appContext.LanguageGroupsMidweekMeeting.ElementAtOrDefault(value);
                    if (lg == null)
                        return;

                    this.selectedLanguageGroupIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280625570));
                    this.RaisePropertyChanged(StringResolver.GetString(-280626759));
                    this.RaisePropertyChanged(StringResolver.GetString(-280626787));
                    // Replaces the meeting data loaded for the import language with the data for
                    // the group's language code.
                    this.MidweekMeetingDataList = DataFileLoader.LoadMidweekMeetingData(lg.LanguageCode);

                    // A language group only uses the main hall, so the auxiliary school selection
                    // is reset.
                    if (value > 0)
                        this.SelectedCLMSchool = HallSites.Main;

                    this.NotifyScheduleChanged();
                }
            }
        }

        public CLMSchedule SelectedCLMSchedule {
            get {
                // Matches on calendar date and language group ID. With no group the ID compared is
                // -2. The list is searched on every read, and the Has… properties read it again.
                return this.appContext.CLMSchedulesList.FirstOrDefault(a => a.Date.Date == this.SelectedWeek.Date && a.LanguageGroupID == (this.SelectedLanguageGroup?.ID ?? -2));
            }
        }

        public bool HasSelectedCLMSchedule {
            get {
                return this.SelectedCLMSchedule != null;
            }
        }

        public bool HasCLMScheduleMeetingData {
            get {
                return this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.HasMeetingData;
            }
        }

        /// <summary>
        /// Run after the week or the language group changes. The order matters: the plain
        /// notifications come first, then the events for the new week are reloaded, and finally the
        /// assignment properties are re-raised.
        /// </summary>
        private void NotifyScheduleChanged() {
            this.RaisePropertyChanged(StringResolver.GetString(-280697832));
            this.RaisePropertyChanged(StringResolver.GetString(-280697742));
            this.RaisePropertyChanged(StringResolver.GetString(-280697775));

            this.RaisePropertyChanged(StringResolver.GetString(-280696911));
            this.RaisePropertyChanged(StringResolver.GetString(-280696931));
            this.RaisePropertyChanged(StringResolver.GetString(-280696849));
            this.RaisePropertyChanged(StringResolver.GetString(-280696884));
            this.RaisePropertyChanged(StringResolver.GetString(-280697047));
            this.RefreshCongregationEvents();

            this.RaiseAssignmentPropertiesChanged();
        }

        public List<LanguageInfo> MidweekMeetingLanguageList {
            get {
                return this.midweekMeetingLanguages;
            }
            set {
                if (this.midweekMeetingLanguages != value) {
                    this.midweekMeetingLanguages = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697065));
                }
            }
        }

        public List<MidweekMeetingData> MidweekMeetingDataList {
            get {
                return this.midweekMeetingDataItems;
            }
            set {
                if (this.midweekMeetingDataItems != value) {
                    this.midweekMeetingDataItems = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280696970));
                    this.RaisePropertyChanged(StringResolver.GetString(-280696911));
                }
            }
        }

        public bool HasMidweekMeetingDataThisWeek {
            get {
                // Any meeting data entry that IsMeetingInSelectedWeek accepts makes this true; an
                // empty list gives false.
                return this.MidweekMeetingDataList.Any(this.IsMeetingInSelectedWeek);
            }
        }

        public bool SelectedCLMScheduleDraft {
            get {
                return this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.Draft;
            }
            set {
                // Without a schedule, or when the value is unchanged, nothing happens.
                if (this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.Draft != value) {
                    string message = value ? this.appContext.ProgramUI.CLMScheduleCheckDraftExplanation : this.appContext.ProgramUI.CLMScheduleUncheckDraftExplanation;
                    var dialog = new MessageDialog5(message, this.appContext.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this };
                    // Only a confirmed dialog changes the schedule flag and the draft state of all
                    // its assignments. If the user cancels, nothing is stored and no notification
                    // is raised.
                    if (dialog.ShowDialog() == true) {
                        this.SelectedCLMSchedule.Draft = value;
                        this.SetDraftForAllAssignments(value);
                        this.RaisePropertyChanged(StringResolver.GetString(-280696849));
                        this.RaisePropertyChanged(StringResolver.GetString(-280697047));
                    }
                }
            }
        }

        public bool SelectedCLMScheduleNoMeeting {
            get {
                return this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.NoMeeting;
            }
            set {
                // Like the draft setter, the flag is written only after the user confirms the
                // dialog.
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.NoMeeting != value) {
                    var dialog = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                    if (dialog.ShowDialog() == true) {
                        this.SelectedCLMSchedule.NoMeeting = value;
                        this.RaisePropertyChanged(StringResolver.GetString(-280696884));
                        this.RaisePropertyChanged(StringResolver.GetString(-280697047));
                    }
                }
            }
        }

        public Brush DraftOrNoMeetingBackgroundBrush {
            get {
                // White is used for no schedule, or for a schedule that is neither draft nor
                // marked as no meeting. Otherwise the brush is converted from a resolved string,
                // building a new BrushConverter on each read.
                if (this.SelectedCLMSchedule == null || (!this.SelectedCLMSchedule.Draft && !this.SelectedCLMSchedule.NoMeeting))
                    return Brushes.White;

                return (Brush)new BrushConverter().ConvertFrom(StringResolver.GetString(-280697003));
            }
        }

        public LanguageInfo AutomaticallyImportMeetingDataLanguage {
            get {
                return this.automaticImportLanguage;
            }
            set {
                if (this.automaticImportLanguage != value) {
                    this.automaticImportLanguage = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280696997));
                    if (value != null)
                        this.MidweekMeetingDataList = DataFileLoader.LoadMidweekMeetingData(this.AutomaticallyImportMeetingDataLanguage.Code);
                }
            }
        }

        public PartTypes SelectedPartType {
            get {
                return this.selectedPartType;
            }
            set {
                // This setter and the three after it store the value without raising a
                // notification. Other code reads them, for example BuildPersonCandidates takes
                // SelectedPartType.
                this.selectedPartType = value;
            }
        }

        public ApplyPartTypes SelectedApplyPartType {
            get {
                return this.selectedApplyPartType;
            }
            set {
                this.selectedApplyPartType = value;
            }
        }

        public string SelectedPartTitle {
            get {
                return this.selectedPartTitle;
            }
            set {
                this.selectedPartTitle = value;
            }
        }

        public string SelectedPartDescription {
            get {
                return this.selectedPartDescription;
            }
            set {
                this.selectedPartDescription = value;
            }
        }

        public bool HasSchool2 {
            get {
                // The second school exists when the schedule counts more than one school this
                // week; the third school's check below needs more than two.
                return this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.SchoolsThisWeek > 1;
            }
        }

        public bool HasSchool3 {
            get {
                return this.HasSelectedCLMSchedule && this.SelectedCLMSchedule.SchoolsThisWeek > 2;
            }
        }

        public int UsualSchools {
            get {
                return this.appContext.CongregationSchedule.UsualSchools;
            }
            set {
                // Writes the congregation-wide default and then has UpdateSchoolsThisWeek
                // recompute the per-week counts.
                if (this.appContext.CongregationSchedule.UsualSchools != value) {
                    this.appContext.CongregationSchedule.UsualSchools = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280787957));
                    this.UpdateSchoolsThisWeek();
                }
            }
        }

        public HallSites SelectedCLMSchool {
            get {
                return this.selectedCLMSchool;
            }
            set {
                if (this.selectedCLMSchool != value) {
                    this.selectedCLMSchool = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697202));
                    this.RaisePropertyChanged(StringResolver.GetString(-280697114));
                    // Assignments differ per school, so all assignment properties are re-raised
                    // for the newly selected hall.
                    this.RaiseAssignmentPropertiesChanged();
                }
            }
        }

        public bool IsAuxiliarySchoolSelected {
            get {
                return this.SelectedCLMSchool != HallSites.Main;
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup {
            get {
                if (this.SelectedCLMSchedule != null) {
                    if (this.SelectedCLMSchool == HallSites.Auxiliary1) {
                        // Only the two auxiliary classrooms have an attendance group. The main
                        // hall, or a missing schedule, gives null.
                        return this.appContext.FieldServiceGroupsWithNone.FirstOrDefault(this.IsSchool1AttendanceGroup);
                    } else if (this.SelectedCLMSchool == HallSites.Auxiliary2) {
                        return this.appContext.FieldServiceGroupsWithNone.FirstOrDefault(a => a.ID == this.SelectedCLMSchedule.School2AttendanceGroupID);
                    }
                }
                return null;
            }
            set {
                // Null values are ignored, and with the main hall selected nothing is written,
                // although the notification is still raised.
                if (this.SelectedCLMSchedule != null && value != null) {
                    if (this.SelectedCLMSchool == HallSites.Auxiliary1) {
                        this.SelectedCLMSchedule.School1AttendanceGroupID = value.ID;
                    } else if (this.SelectedCLMSchool == HallSites.Auxiliary2) {
                        this.SelectedCLMSchedule.School2AttendanceGroupID = value.ID;
                    }

                    this.RaisePropertyChanged(StringResolver.GetString(-280822711));

                }
            }
        }

        public Person SelectedPerson {
            get {
                return this.selectedPerson;
            }
            set {
                if (this.selectedPerson != value) {
                    this.selectedPerson = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280633595));

                    // Reloads the history list for the newly selected person.
                    this.UpdateAssignmentHistory();
                }
            }
        }

        public SelectCLMPersonItem SelectedCLMPersonItem {
            get {
                return this.selectedCLMPersonItem;
            }
            set {
                if (this.selectedCLMPersonItem != value) {
                    this.selectedCLMPersonItem = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697146));

                    // Keeps SelectedPerson in step with the chosen list item.
                    this.UpdateSelectedPerson();
                }
            }
        }

        public List<SelectCLMPersonItem> SelectCLMPersonsList {
            get {
                return this.selectCLMPersonsList;
            }
            set {
                if (this.selectCLMPersonsList != value) {
                    this.selectCLMPersonsList = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697126));
                    this.RaisePropertyChanged(StringResolver.GetString(-280697281));
                }
            }
        }

        public List<SelectCLMPersonItem> FilteredSelectCLMPersonsList {
            get {
                // Matching is case-insensitive because both sides are upper-cased, and it matches
                // substrings of the first or last name. A filter of "an" matches any name
                // containing "AN" after upper-casing. An empty filter returns the same list
                // instance unchanged, null included.
                if (this.FilterText != string.Empty) {
                    // filter List
                    return this.SelectCLMPersonsList.Where(a =>
                        a.FirstName.ToUpper().Contains(this.FilterText.ToUpper()) ||
                        a.LastName.ToUpper().Contains(this.FilterText.ToUpper())
                    ).ToList();
                }
                return this.SelectCLMPersonsList;
            }
        }

        public string FilterText {
            get {
                return this.filterText;
            }
            set {
                if (this.filterText != value) {
                    this.filterText = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697320));
                    this.RaisePropertyChanged(StringResolver.GetString(-280697281));
                }
            }
        }

        public bool AssignJWStream {
            get {
                return this.assignJWStream;
            }
            set {
                if (this.assignJWStream != value) {
                    this.assignJWStream = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697237));

                    // This flag and AssignNone exclude each other and the chosen person. Turning
                    // one on clears the other two, while turning it off changes nothing else. The
                    // nested setter gets false, so the two setters do not call each other
                    // endlessly.
                    if (value) {
                        this.SelectedCLMPersonItem = null;
                        this.AssignNone = false;
                    }
                }
            }
        }

        public bool AssignNone {
            get {
                return this.assignNone;
            }
            set {
                if (this.assignNone != value) {
                    this.assignNone = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697274));

                    if (value) {
                        this.SelectedCLMPersonItem = null;
                        this.AssignJWStream = false;
                    }
                }
            }
        }

        public bool AssignOnline {
            get {
                return this.assignOnline;
            }
            set {
                if (this.assignOnline != value) {
                    this.assignOnline = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280697263));
                }
            }
        }

        public int SelectedCLMScheduleLiving1Type {
            get {
                // With no schedule, 2 is returned. HasLiving2 and HasLiving3 treat a type of 2 as
                // no part.
                return this.SelectedCLMSchedule == null ? 2 : this.SelectedCLMSchedule.Living1Type;
            }
            set {
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living1Type != value) {
                    var dialog = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                    // After confirmation the type is stored first. The part's existing assignments
                    // are then cleared and all assignment properties are re-raised, so the view
                    // never shows assignments made under the old type.
                    if (dialog.ShowDialog() == true) {
                        this.SelectedCLMSchedule.Living1Type = value;
                        this.RaisePropertyChanged(StringResolver.GetString(-280698462));
                        this.ClearLiving1Assignments();
                        this.RaiseAssignmentPropertiesChanged();
                    }
                }
            }
        }

        public int SelectedCLMScheduleLiving2Type {
            get {
                return this.SelectedCLMSchedule == null ? 2 : this.SelectedCLMSchedule.Living2Type;
            }
            set {
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living2Type != value) {
                    var dialog = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                    if (dialog.ShowDialog() == true) {
                        this.SelectedCLMSchedule.Living2Type = value;
                        this.RaisePropertyChanged(StringResolver.GetString(-280698487));
                        this.ClearLiving2Assignments();
                        this.RaiseAssignmentPropertiesChanged();
                    }
                }
            }
        }

        public int SelectedCLMScheduleLiving3Type {
            get {
                return this.SelectedCLMSchedule == null ? 2 : this.SelectedCLMSchedule.Living3Type;
            }
            set {
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living3Type != value) {
                    var dialog = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                    if (dialog.ShowDialog() == true) {
                        this.SelectedCLMSchedule.Living3Type = value;
                        this.RaisePropertyChanged(StringResolver.GetString(-280698380));
                        this.ClearLiving3Assignments();
                        this.RaiseAssignmentPropertiesChanged();
                    }
                }
            }
        }

        public string SelectedCLMScheduleLiving1LocalNeedsTitle {
            get {
                // A local needs ID of 0 or less means no local need is linked, so the title is
                // empty.
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living1LocalNeedsID > 0)
                    return this.appContext.GetLocalNeedTitle(this.SelectedCLMSchedule, PartTypes.Living1);
                return string.Empty;
            }
        }

        public string SelectedCLMScheduleLiving2LocalNeedsTitle {
            get {
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living2LocalNeedsID > 0)
                    return this.appContext.GetLocalNeedTitle(this.SelectedCLMSchedule, PartTypes.Living2);
                return string.Empty;
            }
        }

        public string SelectedCLMScheduleLiving3LocalNeedsTitle {
            get {
                if (this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living3LocalNeedsID > 0)
                    return this.appContext.GetLocalNeedTitle(this.SelectedCLMSchedule, PartTypes.Living3);
                return string.Empty;
            }
        }

        public bool HasLiving2 {
            get {
                return this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living2Type != 2;
            }
        }

        public bool HasLiving3 {
            get {
                return this.SelectedCLMSchedule != null && this.SelectedCLMSchedule.Living3Type != 2;
            }
        }

        public List<CongregationEvent> CongregationEventsThisWeek {
            get {
                return this.congregationEventsThisWeek;
            }
            set {
                if (this.congregationEventsThisWeek != value) {
                    // One change invalidates four dependent properties, such as the event names
                    // and the event flag.
                    this.congregationEventsThisWeek = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698413));
                    this.RaisePropertyChanged(StringResolver.GetString(-280698574));
                    this.RaisePropertyChanged(StringResolver.GetString(-280813452));
                    this.RaisePropertyChanged(StringResolver.GetString(-280698600));
                }
            }
        }

        public CongregationEvent COEventThisWeek {
            get {
                return this.coEventThisWeek;
            }
            set {
                if (this.coEventThisWeek != value) {
                    this.coEventThisWeek = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698511));
                    this.RaisePropertyChanged(StringResolver.GetString(-280813452));
                }
            }
        }

        public LocalNeed SelectedLocalNeed {
            get {
                return this.selectedLocalNeed;
            }
            set {
                if (this.selectedLocalNeed != value) {
                    this.selectedLocalNeed = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698545));
                }
            }
        }

        public string CongregationEventsThisWeekNames {
            get {
                // Each event's type name is looked up through EventTypeToIndex and followed by a
                // resolved separator. Trailing spaces and then commas are trimmed from the end. No
                // events gives an empty string.
                string eventTypes = string.Empty;
                foreach (CongregationEvent c in this.CongregationEventsThisWeek) {
                    eventTypes += this.appContext.ProgramUI.EventTypes[NWS_Desktop.Helpers.HelperMethods.EventTypeToIndex(c.Type)] + StringResolver.GetString(-280914452);
                }
                return eventTypes.TrimEnd(' ').TrimEnd(',');
            }
        }

        public bool IsCOVisit {
            get {
                // A visit is recognised only by a stored event of that kind for the week, not from
                // the event list itself.
                return this.COEventThisWeek != null;
            }
        }

        public bool HasEventThisWeek {
            get {
                return this.CongregationEventsThisWeek.Count > 0;
            }
        }

        public List<string> ShowPersonTypes {
            get {
                return this.showPersonTypes;
            }
            set {
                if (this.showPersonTypes != value) {
                    this.showPersonTypes = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698713));
                }
            }
        }

        public int SelectedShowPersonTypeIndex {
            get {
                return this.selectedShowPersonTypeIndex;
            }
            set {
                if (this.selectedShowPersonTypeIndex != value) {
                    this.selectedShowPersonTypeIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698691));
                    this.RaisePropertyChanged(StringResolver.GetString(-280821785));
                    // The candidate list is rebuilt from the selected schedule, part type and
                    // filter. The school is passed as its numeric value plus one.
                    this.SelectCLMPersonsList = this.BuildPersonCandidates(this.SelectedCLMSchedule, this.SelectedPartType, (int)this.SelectedCLMSchool + 1, this.SelectedPersonFilter, false);
                }
            }
        }

        public PersonFilterType SelectedPersonFilter {
            get {
                // The cast depends on the list positions matching the enum order, so index 3 gives
                // Unfiltered. No range check is made.
                return (PersonFilterType)this.SelectedShowPersonTypeIndex;
            }
        }

        public List<string> RecentTypes {
            get {
                return this.recentTypes;
            }
            set {
                if (this.recentTypes != value) {
                    this.recentTypes = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698721));
                }
            }
        }

        public int SelectedRecentTypeIndex {
            get {
                return this.selectedRecentTypeIndex;
            }
            set {
                if (this.selectedRecentTypeIndex != value) {
                    this.selectedRecentTypeIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280698647));
                    this.RaisePropertyChanged(StringResolver.GetString(-280698673));
                    // Changing the recent-part filter rebuilds the candidates in the same way as
                    // the person-type filter.
                    this.SelectCLMPersonsList = this.BuildPersonCandidates(this.SelectedCLMSchedule, this.SelectedPartType, (int)this.SelectedCLMSchool + 1, this.SelectedPersonFilter, false);
                }
            }
        }

        public PartOrdinal SelectedRecentCLMFilterType {
            get {
                // Index-to-enum cast; positions in RecentTypes must match the PartOrdinal order.
                return (PartOrdinal)this.SelectedRecentTypeIndex;
            }
        }
        #endregion
    }

    /// <summary>
    /// The persons offered for a part, in the order of ShowPersonTypes: those who may take the
    /// part, brothers, sisters, everyone.
    /// </summary>
    public enum PersonFilterType
    {
        /// <summary>
        /// Part is 0, the default for selectedShowPersonTypeIndex, so the candidate list starts out
        /// limited to persons who may take the part.
        /// </summary>
        Part,
        MaleOnly,
        FemaleOnly,
        Unfiltered
    }
}
