/*
 * Lets the user pick a month and a language group and finds the matching meeting attendance record
 * in the shared NWSDataObject. When meeting dates are enabled in settings, it also shows the
 * midweek and weekend meeting date for each of five weeks of that month. Changing the month or the
 * group raises change notifications for the record, then calls RefreshData, which makes bindings
 * re-read all ten date strings through GetMeetingDate. The record lookup, the create command and
 * the date calculation all key on the same month start and group ID, with -2 used when no group is
 * selected. A new record is added through the data object only when none exists for that pair.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    internal class MeetingAttendanceViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;
        public MeetingAttendanceViewModel(NWSDataObject nwsDataObject)
        {
            MeetingAttendanceMonths = new List<DateTime>();
            // Starts on the first day of the current month, so the selection equals one entry of
            // the month list and matches records created for it, which also carry a first-of-month
            // date.
            _selectedMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            this._nwsDataObject = nwsDataObject;

            MeetingAttendanceMonths.Clear();
            // Builds the list from 35 months back to next month, 37 entries in all; inserting each
            // at index 0 puts next month first and the oldest month last.
            var startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-35);
            var endDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
            for (var month = startDate; month <= endDate; month = month.AddMonths(1))
            {
                MeetingAttendanceMonths.Insert(0, month);
            }
        }
        public List<DateTime> MeetingAttendanceMonths { get; }
        private DateTime _selectedMonth;
        public DateTime SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                if (_selectedMonth != value)
                {
                    _selectedMonth = value;
                    RaisePropertyChanged(nameof(SelectedMonth));
                    // The record and its flag depend on the month, so both are re-announced before
                    // RefreshData updates the week dates.
                    RaisePropertyChanged(nameof(SelectedMeetingAttendanceRecord));
                    RaisePropertyChanged(nameof(HasSelectedMeetingAttendanceRecord));
                    RefreshData();
                }
            }
        }
        public MeetingAttendanceRecord? SelectedMeetingAttendanceRecord
        {
            get
            {
                // Matches on both the calendar date and the group ID, so a record for the same
                // month but another group is not returned; with no group selected, only records
                // with ID -2 match.
                return _nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == this.SelectedMonth.Date && x.LanguageGroupID == (this.SelectedLanguageGroup?.ID ?? -2));
            }
        }
        public bool HasSelectedMeetingAttendanceRecord
        {
            get
            {
                return this.SelectedMeetingAttendanceRecord != null;
            }
        }
        private int _selectedLanguageGroupIndex;
        public int SelectedLanguageGroupIndex
        {
            get { return _selectedLanguageGroupIndex; }
            set
            {
                if (_selectedLanguageGroupIndex != value)
                {
                    _selectedLanguageGroupIndex = value;
                    RaisePropertyChanged(nameof(SelectedLanguageGroupIndex));
                    RaisePropertyChanged(nameof(SelectedLanguageGroup));
                    RaisePropertyChanged(nameof(SelectedMeetingAttendanceRecord));
                    RaisePropertyChanged(nameof(HasSelectedMeetingAttendanceRecord));
                    RefreshData();
                }
            }
        }
        public OtherGroup? SelectedLanguageGroup
        {
            get
            {
                // ElementAtOrDefault returns null for an index out of range, for example -1 or
                // past the end, and the lookups then fall back to group ID -2.
                return _nwsDataObject.LanguageGroupsAll.ElementAtOrDefault(this.SelectedLanguageGroupIndex);
            }
        }

        public bool ShowMeetingDates
        {
            // Reads and writes the shared Settings object directly, so the value is held in the
            // data object rather than in this view model.
            get { return _nwsDataObject.Settings.ShowMeetingDates; }
            set
            {
                if (_nwsDataObject.Settings.ShowMeetingDates != value)
                {
                    _nwsDataObject.Settings.ShowMeetingDates = value;
                    RaisePropertyChanged(nameof(ShowMeetingDates));
                    RefreshData();
                }
            }
        }
        /// <summary>
        /// All ten week properties delegate to GetMeetingDate, each with a week number from 1 to 5
        /// and a midweek or weekend flag.
        /// </summary>
        public string Week1MidweekDate
        {
            get
            {
                return GetMeetingDate(1, true);
            }
        }
        public string Week2MidweekDate
        {
            get
            {
                return GetMeetingDate(2, true);
            }
        }
        public string Week3MidweekDate
        {
            get
            {
                return GetMeetingDate(3, true);
            }
        }
        public string Week4MidweekDate
        {
            get
            {
                return GetMeetingDate(4, true);
            }
        }
        public string Week5MidweekDate
        {
            get
            {
                return GetMeetingDate(5, true);
            }
        }
        public string Week1WeekendDate
        {
            get
            {
                return GetMeetingDate(1, false);
            }
        }
        public string Week2WeekendDate
        {
            get
            {
                return GetMeetingDate(2, false);
            }
        }
        public string Week3WeekendDate
        {
            get
            {
                return GetMeetingDate(3, false);
            }
        }
        public string Week4WeekendDate
        {
            get
            {
                return GetMeetingDate(4, false);
            }
        }
        public string Week5WeekendDate
        {
            get
            {
                return GetMeetingDate(5, false);
            }
        }
        /// <summary>
        /// A new RelayCommand is built on every read of this property.
        /// </summary>
        public ICommand CreateMeetingAttendanceRecord { get { return new RelayCommand(CreateMeetingAttendanceRecordExecute, CanCreateMeetingAttendanceRecordExecute); } }
        private bool CanCreateMeetingAttendanceRecordExecute()
        {
            // Creation is allowed only when no record exists for the selected month and group, the
            // program status is not Free, and the user has Edit access to meeting attendance.
            return SelectedMeetingAttendanceRecord == null && _nwsDataObject.RegistrationProcessor.ProgramStatus != HelperMethods.ProgramStatuses.Free &&
                _nwsDataObject.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit;
        }
        private void CreateMeetingAttendanceRecordExecute()
        {
            MeetingAttendanceRecord meetingAttendanceRecord = new MeetingAttendanceRecord()
            {
                Date = this.SelectedMonth,
                LanguageGroupID = (this.SelectedLanguageGroup?.ID ?? -2),
            };

            _nwsDataObject.AddUpdateMeetingAttendanceRecord(meetingAttendanceRecord, false);

            // The lookup is computed on each read, so these notifications make bindings find the
            // record just added, and RefreshData then fills in its week dates.
            RaisePropertyChanged(nameof(SelectedMeetingAttendanceRecord));
            RaisePropertyChanged(nameof(HasSelectedMeetingAttendanceRecord));

            RefreshData();
        }
        private string GetMeetingDate(int week, bool midweekMeeting)
        {
            // Returns the empty string unless dates are switched on and a record exists for the
            // current selection.
            if (_nwsDataObject.Settings.ShowMeetingDates && this.SelectedMeetingAttendanceRecord != null)
            {
                DayOfWeek meetingDayOfWeek;

                // With no group, or the group whose ID is -2, the congregation's meeting days
                // apply; otherwise the group's own days are cast to DayOfWeek.
                if (this.SelectedLanguageGroup == null || SelectedLanguageGroup.ID == -2)
                {
                    if (midweekMeeting)
                    {
                        meetingDayOfWeek = _nwsDataObject.Congregation.MidweekMeetingDay;
                    }
                    else
                    {
                        meetingDayOfWeek = _nwsDataObject.Congregation.WeekendMeetingDay;
                    }
                }
                else
                {
                    if (midweekMeeting)
                    {
                        meetingDayOfWeek = (DayOfWeek)this.SelectedLanguageGroup.MidweekMeetingDay;
                    }
                    else
                    {
                        meetingDayOfWeek = (DayOfWeek)this.SelectedLanguageGroup.WeekendMeetingDay;
                    }
                }

                // Week n starts (n-1)*7 days after the record date, so week 3 adds 14 days; that
                // start and the meeting day are passed to GetNextWeekday.
                var meetingDate = (this.SelectedMeetingAttendanceRecord.Date.AddDays(((week - 1) * 7))).GetNextWeekday(meetingDayOfWeek);

                // A default result, or one that lands in another month, yields the empty string;
                // week 5 in particular can run past the end of the month.
                if (meetingDate != default && meetingDate.Month == this.SelectedMeetingAttendanceRecord.Date.Month)
                {
                    // Formatted with the short date format from the shared settings.
                    return meetingDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                }
            }

            return "";
        }
        /// <summary>
        /// Raises change notifications for all ten date properties so bindings call GetMeetingDate
        /// again; it runs after any change to the month, group, ShowMeetingDates or a new record.
        /// </summary>
        private void RefreshData()
        {
            RaisePropertyChanged(nameof(Week1MidweekDate));
            RaisePropertyChanged(nameof(Week2MidweekDate));
            RaisePropertyChanged(nameof(Week3MidweekDate));
            RaisePropertyChanged(nameof(Week4MidweekDate));
            RaisePropertyChanged(nameof(Week5MidweekDate));
            RaisePropertyChanged(nameof(Week1WeekendDate));
            RaisePropertyChanged(nameof(Week2WeekendDate));
            RaisePropertyChanged(nameof(Week3WeekendDate));
            RaisePropertyChanged(nameof(Week4WeekendDate));
            RaisePropertyChanged(nameof(Week5WeekendDate));
        }
    }
}
