/*
 * Backs a monthly meeting attendance view: it offers a list of months, tracks the selected month
 * and language group, finds the attendance record for that pair in the shared congregation data,
 * and can create one when none exists. The Week*Date properties derive up to five midweek and five
 * weekend dates for the selected month from the record's date and the meeting days. Nothing is
 * cached and every getter recomputes from the congregation data. For that reason each setter and
 * the create command raise change notifications for every property that may have moved, including
 * the week dates.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    internal sealed class MeetingAttendanceViewModel : MicroMvvm.ObservableObject {
        /// <summary>
        /// Shared source for records, language groups, settings and access rights; new records are
        /// also saved through it.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        
        private readonly System.Collections.Generic.List<System.DateTime> meetingAttendanceMonths;
        
        /// <summary>
        /// Starts at the first day of the current month.
        /// </summary>
        private System.DateTime selectedMonth;
        
        /// <summary>
        /// Position in LanguageGroupsAll; starts at 0, the first group.
        /// </summary>
        private int selectedLanguageGroupIndex;
        
        /// <summary>
        /// Lists 37 months, from 35 months before the current month up to the month after it.
        /// Inserting each one at index 0 leaves the newest month first. Every entry is the first
        /// day of a month, so it compares equal to the dates the create command stores.
        /// </summary>
        public MeetingAttendanceViewModel(CongregationDataViewModel congregationData) {
            this.meetingAttendanceMonths = new System.Collections.Generic.List<System.DateTime>();
            System.DateTime firstOfMonth = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
            this.selectedMonth = firstOfMonth;
            this.congregationData = congregationData;
            MeetingAttendanceMonths.Clear();
            System.DateTime lastMonth = firstOfMonth.AddMonths(1);
            for (System.DateTime month = firstOfMonth.AddMonths(-35); (month <= lastMonth); month = month.AddMonths(1)) {
                MeetingAttendanceMonths.Insert(0, month);
            }
        }
        
        public System.Collections.Generic.List<System.DateTime> MeetingAttendanceMonths {
            get {
                return this.meetingAttendanceMonths;
            }
        }
        
        /// <summary>
        /// A new month changes which record matches, so the record-dependent notifications and all
        /// week dates are raised after the field is stored.
        /// </summary>
        public System.DateTime SelectedMonth {
            get {
                return this.selectedMonth;
            }
            set {
                if ((this.selectedMonth != value)) {
                    this.selectedMonth = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280626238));
                    this.RaisePropertyChanged(StringResolver.GetString(-280666962));
                    this.RaisePropertyChanged(StringResolver.GetString(-280666988));
                    this.RaiseWeekPropertiesChanged();
                }
            }
        }
        
        /// <summary>
        /// Looks up the record on every read. The day part of its Date must equal the selected
        /// month, and its LanguageGroupID must equal the selected group's ID, or -2 when no group
        /// sits at the selected index. Returns null when nothing matches; when several match, the
        /// first one wins.
        /// </summary>
        public NWS_Desktop.Models.MeetingAttendanceRecord SelectedMeetingAttendanceRecord {
            get {
                return System.Linq.Enumerable.FirstOrDefault<NWS_Desktop.Models.MeetingAttendanceRecord>(this.congregationData.MeetingAttendanceRecords, new System.Func<NWS_Desktop.Models.MeetingAttendanceRecord, bool>(record => 
                            ((record.Date.Date == this.SelectedMonth.Date) 
                            && (record.LanguageGroupID == (this.SelectedLanguageGroup?.ID ?? -2)))));
            }
        }
        
        public bool HasSelectedMeetingAttendanceRecord {
            get {
                return (null != this.SelectedMeetingAttendanceRecord);
            }
        }
        
        /// <summary>
        /// An index outside the group list is stored as given and makes SelectedLanguageGroup null.
        /// A new index raises the group, record and week-date notifications.
        /// </summary>
        public int SelectedLanguageGroupIndex {
            get {
                return this.selectedLanguageGroupIndex;
            }
            set {
                if ((this.selectedLanguageGroupIndex != value)) {
                    this.selectedLanguageGroupIndex = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280625570));
                    this.RaisePropertyChanged(StringResolver.GetString(-280626759));
                    this.RaisePropertyChanged(StringResolver.GetString(-280666962));
                    this.RaisePropertyChanged(StringResolver.GetString(-280666988));
                    this.RaiseWeekPropertiesChanged();
                }
            }
        }
        
        /// <summary>
        /// ElementAtOrDefault yields null for an index below zero or past the end, and every caller
        /// treats null as the congregation-wide case.
        /// </summary>
        public NWS_Desktop.Models.OtherGroup SelectedLanguageGroup {
            get {
                return System.Linq.Enumerable.ElementAtOrDefault(this.congregationData.LanguageGroupsAll, this.SelectedLanguageGroupIndex);
            }
        }
        
        /// <summary>
        /// Reads and writes the shared settings object directly, so other users of the same
        /// settings see the change. Week dates are raised again because they go blank while this is
        /// off.
        /// </summary>
        public bool ShowMeetingDates {
            get {
                return this.congregationData.Settings.ShowMeetingDates;
            }
            set {
                if ((this.congregationData.Settings.ShowMeetingDates != value)) {
                    this.congregationData.Settings.ShowMeetingDates = value;
                    this.RaisePropertyChanged(StringResolver.GetString(-280838187));
                    this.RaiseWeekPropertiesChanged();
                }
            }
        }
        
        /// <summary>
        /// Each Week property is computed on read: week N searches from (N-1)*7 days after the
        /// record date.
        /// </summary>
        public string Week1MidweekDate {
            get {
                return this.GetWeekMeetingDate(1, true);
            }
        }
        
        public string Week2MidweekDate {
            get {
                return this.GetWeekMeetingDate(2, true);
            }
        }
        
        public string Week3MidweekDate {
            get {
                return this.GetWeekMeetingDate(3, true);
            }
        }
        
        public string Week4MidweekDate {
            get {
                return this.GetWeekMeetingDate(4, true);
            }
        }
        
        public string Week5MidweekDate {
            get {
                return this.GetWeekMeetingDate(5, true);
            }
        }
        
        public string Week1WeekendDate {
            get {
                return this.GetWeekMeetingDate(1, false);
            }
        }
        
        public string Week2WeekendDate {
            get {
                return this.GetWeekMeetingDate(2, false);
            }
        }
        
        public string Week3WeekendDate {
            get {
                return this.GetWeekMeetingDate(3, false);
            }
        }
        
        public string Week4WeekendDate {
            get {
                return this.GetWeekMeetingDate(4, false);
            }
        }
        
        public string Week5WeekendDate {
            get {
                return this.GetWeekMeetingDate(5, false);
            }
        }
        
        /// <summary>
        /// Returns a new command on each read. Running it saves a record for the selected month and
        /// group (-2 when none) through SaveAttendanceRecord. It then raises the record and
        /// week-date notifications again so the view picks up the new match.
        /// </summary>
        public System.Windows.Input.ICommand CreateMeetingAttendanceRecord {
            get {
                return new MicroMvvm.RelayCommand(new System.Action(() => {
                            NWS_Desktop.Models.MeetingAttendanceRecord record = new NWS_Desktop.Models.MeetingAttendanceRecord() {
                                    Date = this.SelectedMonth,
                                    LanguageGroupID = (this.SelectedLanguageGroup?.ID ?? -2),
                                };
                            this.congregationData.SaveAttendanceRecord(record, false);
                            this.RaisePropertyChanged(StringResolver.GetString(-280666962));
                            this.RaisePropertyChanged(StringResolver.GetString(-280666988));
                            this.RaiseWeekPropertiesChanged();
                        }), new System.Func<bool>(this.CanCreateMeetingAttendanceRecord));
            }
        }
        
        /// <summary>
        /// Creation is allowed only when no record exists yet for the month and group, the program
        /// status is not its default value, and the user has edit access to meeting attendance.
        /// </summary>
        private bool CanCreateMeetingAttendanceRecord() {
            return ((null == this.SelectedMeetingAttendanceRecord) 
                        && ((default(NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes) != this.congregationData.RegistrationProcessor.ProgramStatus) 
                        && (NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit == this.congregationData.UserAccess.CongregationMeetingAttendanceAccess)));
        }
        
        /// <summary>
        /// Returns an empty string unless dates are shown and a record exists. The weekday comes
        /// from the congregation when no group, or a group with ID -2, is selected; otherwise it
        /// comes from the group. Example: week 3 starts the search 14 days after the record date. A
        /// week-5 search that starts 28 days after the first of a month can land in the next month,
        /// and the month check then blanks it.
        /// </summary>
        private string GetWeekMeetingDate(int week, bool midweek) {
            if ((this.congregationData.Settings.ShowMeetingDates 
                        && (null != this.SelectedMeetingAttendanceRecord))) {
                System.DayOfWeek meetingDay;
                if (((null == this.SelectedLanguageGroup) 
                            || (-2 == this.SelectedLanguageGroup.ID))) {
                    if (midweek) {
                        meetingDay = this.congregationData.Congregation.MidweekMeetingDay;
                    }
                    else {
                        meetingDay = this.congregationData.Congregation.WeekendMeetingDay;
                    }
                }
                else {
                    if (midweek) {
                        meetingDay = ((System.DayOfWeek)(this.SelectedLanguageGroup.MidweekMeetingDay));
                    }
                    else {
                        meetingDay = ((System.DayOfWeek)(this.SelectedLanguageGroup.WeekendMeetingDay));
                    }
                }
                System.DateTime recordDate = this.SelectedMeetingAttendanceRecord.Date;
                System.DateTime meetingDate = NWS_Desktop.Helpers.HelperMethods.GetNextWeekday(recordDate.AddDays(((week - 1) 
                                * 7)), meetingDay);
                // A default DateTime from the helper yields an empty string.
                if ((meetingDate != new System.DateTime())) {
                    int meetingMonth = meetingDate.Month;
                    recordDate = this.SelectedMeetingAttendanceRecord.Date;
                    if ((meetingMonth == recordDate.Month)) {
                        // The found date is reduced to the Monday (midweek) or Saturday (weekend)
                        // of its week before the helper call. The helper's DateTime is then
                        // formatted with the settings' ShortDateFormat.
                        return (midweek ? NWS_Desktop.Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(NWS_Desktop.Helpers.HelperMethods.GetMondayOfWeek(meetingDate), this.congregationData, this.SelectedLanguageGroup, 0) : NWS_Desktop.Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(NWS_Desktop.Helpers.HelperMethods.GetSaturdayOfWeek(meetingDate), this.congregationData, this.SelectedLanguageGroup, null, 0, true)).ToString(this.congregationData.Settings.ShortDateFormat);
                    }
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Raises ten change notifications. Every setter and the create command call it, because
        /// the week dates depend on the month, the group, the record and the show-dates setting.
        /// </summary>
        private void RaiseWeekPropertiesChanged() {
            this.RaisePropertyChanged(StringResolver.GetString(-280666881));
            this.RaisePropertyChanged(StringResolver.GetString(-280666924));
            this.RaisePropertyChanged(StringResolver.GetString(-280667091));
            this.RaisePropertyChanged(StringResolver.GetString(-280667078));
            this.RaisePropertyChanged(StringResolver.GetString(-280667117));
            this.RaisePropertyChanged(StringResolver.GetString(-280667032));
            this.RaisePropertyChanged(StringResolver.GetString(-280667071));
            this.RaisePropertyChanged(StringResolver.GetString(-280667042));
            this.RaisePropertyChanged(StringResolver.GetString(-280666185));
            this.RaisePropertyChanged(StringResolver.GetString(-280666228));
        }
    }
}
