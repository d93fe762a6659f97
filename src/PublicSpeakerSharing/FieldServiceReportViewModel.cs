/*
 * Builds the monthly congregation field service report screen for the month in SelectedMonth. Once
 * that month's CongregationFieldServiceReport is submitted, its stored figures are shown; before
 * that, the figures are computed live from Main's publisher reports and person lists. Update
 * drives the live path: one filtered report list passes through six category methods that fill
 * name, hours and Bible study strings plus totals, then status counts are refreshed and
 * notifications raised. Submitting copies the computed figures onto the report, applies status
 * classifications to the Person objects and marks it submitted; undoing clears it and recomputes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Works in two modes per month, chosen by whether SelectedCongregationFieldServiceReport
    /// exists and is Submitted: submitted figures are read back from the report, unsubmitted ones
    /// are rebuilt by Update. When no report exists for the month, the category methods assign
    /// nothing and the Show commands are disabled.
    /// </summary>
    public sealed class FieldServiceReportViewModel : ObservableObject
    {
        /// <summary>
        /// Parent view model that owns the lists this class reads or changes (persons, publisher
        /// reports, congregation reports, attendance records), plus settings, user access and
        /// localized UI strings. It is set once in the constructor and used without null checks, so
        /// the constructor argument must not be null.
        /// </summary>
        private readonly CongregationDataViewModel Main;
        private DateTime _selectedMonth;
        /// <summary>
        /// Months offered for selection, newest first; filled once by the constructor and not
        /// refreshed afterwards.
        /// </summary>
        public List<DateTime> PublisherRecordMonths { get; } = new List<DateTime>();
        /// <summary>
        /// A change raises SelectedMonth and SelectedMonthName, then runs Update, which re-resolves
        /// the month's congregation report and reloads or recomputes the figures. Assigning the
        /// same value does nothing, so rebinding the current month triggers no recomputation.
        /// </summary>
        public DateTime SelectedMonth
        {
            get
            {
                return _selectedMonth;
            }
            set
            {
                if (_selectedMonth != value)
                {
                    _selectedMonth = value;
                    RaisePropertyChanged(nameof(SelectedMonth));
                    RaisePropertyChanged(nameof(SelectedMonthName));
                    Update();
                }
            }
        }
        /// <summary>
        /// Looked up afresh on every read by comparing calendar dates only, so times of day are
        /// ignored and the first match wins if two reports share a date. Because it is not cached,
        /// each read during Update scans Main.CongregationFieldServiceReports again, and a report
        /// added to that list is seen on the next read.
        /// </summary>
        public CongregationFieldServiceReport SelectedCongregationFieldServiceReport => Main.CongregationFieldServiceReports.FirstOrDefault(a => a.Date.Date == SelectedMonth.Date);
        public bool HasSelectedCongregationFieldServiceReport => SelectedCongregationFieldServiceReport != null;
        /// <summary>
        /// Formats with the program's chosen culture rather than the thread culture: the full month
        /// name, a comma and the four-digit year. CopyListData puts this text at the top of the
        /// clipboard.
        /// </summary>
        public string SelectedMonthName => SelectedMonth.Date.ToString("MMMM, yyyy", Main.ProgramLanguageCultureInfo);
        /// <summary>
        /// A missing report and an unsubmitted one both give NotSubmitted; only a submitted report
        /// gives Submitted.
        /// </summary>
        public string SubmittedMessage => !HasSelectedCongregationFieldServiceReport || !SelectedCongregationFieldServiceReport.Submitted ? Main.ProgramUI.NotSubmitted : Main.ProgramUI.Submitted;
        /// <summary>
        /// Comparing the null-conditional result with true makes a missing report behave like an
        /// unsubmitted one, so the message stays red until submission.
        /// </summary>
        public Brush SubmittedMessageColour => SelectedCongregationFieldServiceReport?.Submitted == true ? Brushes.DarkGreen : Brushes.Red;
        /// <summary>
        /// Same rule as the colour: the button offers undo only for a submitted report and shows
        /// the submit caption otherwise.
        /// </summary>
        public string SubmittedButtonText => SelectedCongregationFieldServiceReport?.Submitted == true ? Main.ProgramUI.UndoSubmit : Main.ProgramUI.SubmittedToBranch;

        /// <summary>
        /// Newline-separated names of counted publishers in GetPublisherReports order, with a
        /// localized late marker on lines that come from late reports. Each line pairs by index
        /// with a line of PublishersBSList, which CopyListData relies on.
        /// </summary>
        private string _publishersList = string.Empty;
        public string PublishersList
        {
            get
            {
                return _publishersList;
            }
            set
            {
                if (_publishersList != value)
                {
                    _publishersList = value;
                    RaisePropertyChanged(nameof(PublishersList));
                }
            }
        }
        /// <summary>
        /// Equals the number of lines added to PublishersList, so a person with two qualifying
        /// reports, such as their own and a late one, is counted twice.
        /// </summary>
        private int _publishersCount;
        public int PublishersCount
        {
            get
            {
                return _publishersCount;
            }
            set
            {
                if (_publishersCount != value)
                {
                    _publishersCount = value;
                    RaisePropertyChanged(nameof(PublishersCount));
                }
            }
        }
        private int _publishersBibleStudies;
        public int PublishersBibleStudies
        {
            get
            {
                return _publishersBibleStudies;
            }
            set
            {
                if (_publishersBibleStudies != value)
                {
                    _publishersBibleStudies = value;
                    RaisePropertyChanged(nameof(PublishersBibleStudies));
                }
            }
        }
        /// <summary>
        /// When computed, one Bible study count is written per line in the same loop step as each
        /// PublishersList line, so the two stay aligned; a report without a value writes 0.
        /// </summary>
        private string _publishersBSList = string.Empty;
        public string PublishersBSList
        {
            get
            {
                return _publishersBSList;
            }
            set
            {
                _publishersBSList = value;
            }
        }
        private string _auxiliaryPioneersList = string.Empty;
        public string AuxiliaryPioneersList
        {
            get
            {
                return _auxiliaryPioneersList;
            }
            set
            {
                if (_auxiliaryPioneersList != value)
                {
                    _auxiliaryPioneersList = value;
                    RaisePropertyChanged(nameof(AuxiliaryPioneersList));
                }
            }
        }
        private int _auxiliaryPioneersCount;
        public int AuxiliaryPioneersCount
        {
            get
            {
                return _auxiliaryPioneersCount;
            }
            set
            {
                if (_auxiliaryPioneersCount != value)
                {
                    _auxiliaryPioneersCount = value;
                    RaisePropertyChanged(nameof(AuxiliaryPioneersCount));
                }
            }
        }
        /// <summary>
        /// Sum of the counted reports' hours, rounded to one decimal by UpdateAuxiliaryPioneersData
        /// or copied from the submitted report.
        /// </summary>
        private float _auxiliaryPioneersHours;
        public float AuxiliaryPioneersHours
        {
            get
            {
                return _auxiliaryPioneersHours;
            }
            set
            {
                if (_auxiliaryPioneersHours != value)
                {
                    _auxiliaryPioneersHours = value;
                    RaisePropertyChanged(nameof(AuxiliaryPioneersHours));
                }
            }
        }
        private int _auxiliaryPioneersBibleStudies;
        public int AuxiliaryPioneersBibleStudies
        {
            get
            {
                return _auxiliaryPioneersBibleStudies;
            }
            set
            {
                if (_auxiliaryPioneersBibleStudies != value)
                {
                    _auxiliaryPioneersBibleStudies = value;
                    RaisePropertyChanged(nameof(AuxiliaryPioneersBibleStudies));
                }
            }
        }
        /// <summary>
        /// One hours value per line, aligned with AuxiliaryPioneersList; null hours write 0, and
        /// string concatenation formats the number with the current culture.
        /// </summary>
        private string _auxiliaryPioneersHoursList = string.Empty;
        public string AuxiliaryPioneersHoursList
        {
            get
            {
                return _auxiliaryPioneersHoursList;
            }
            set
            {
                _auxiliaryPioneersHoursList = value;
            }
        }
        private string _auxiliaryPioneersBSList = string.Empty;
        public string AuxiliaryPioneersBSList
        {
            get
            {
                return _auxiliaryPioneersBSList;
            }
            set
            {
                _auxiliaryPioneersBSList = value;
            }
        }
        /// <summary>
        /// Filled from regular pioneers whose DateOfRP is unset or on or before the report date;
        /// see UpdateRegularPioneersData.
        /// </summary>
        private string _regularPioneersList = string.Empty;
        public string RegularPioneersList
        {
            get
            {
                return _regularPioneersList;
            }
            set
            {
                if (_regularPioneersList != value)
                {
                    _regularPioneersList = value;
                    RaisePropertyChanged(nameof(RegularPioneersList));
                }
            }
        }
        private int _regularPioneersCount;
        public int RegularPioneersCount
        {
            get
            {
                return _regularPioneersCount;
            }
            set
            {
                if (_regularPioneersCount != value)
                {
                    _regularPioneersCount = value;
                    RaisePropertyChanged(nameof(RegularPioneersCount));
                }
            }
        }
        private float _regularPioneersHours;
        public float RegularPioneersHours
        {
            get
            {
                return _regularPioneersHours;
            }
            set
            {
                if (_regularPioneersHours != value)
                {
                    _regularPioneersHours = value;
                    RaisePropertyChanged(nameof(RegularPioneersHours));
                }
            }
        }
        private int _regularPioneersBibleStudies;
        public int RegularPioneersBibleStudies
        {
            get
            {
                return _regularPioneersBibleStudies;
            }
            set
            {
                if (_regularPioneersBibleStudies != value)
                {
                    _regularPioneersBibleStudies = value;
                    RaisePropertyChanged(nameof(RegularPioneersBibleStudies));
                }
            }
        }
        private string _regularPioneersHoursList = string.Empty;
        public string RegularPioneersHoursList
        {
            get
            {
                return _regularPioneersHoursList;
            }
            set
            {
                _regularPioneersHoursList = value;
            }
        }
        private string _regularPioneersBSList = string.Empty;
        public string RegularPioneersBSList
        {
            get
            {
                return _regularPioneersBSList;
            }
            set
            {
                _regularPioneersBSList = value;
            }
        }
        /// <summary>
        /// Filled only from persons whose PioneerStatus is SpecialPioneer; the AP flag on their
        /// reports is not checked.
        /// </summary>
        private string _specialPioneersList = string.Empty;
        public string SpecialPioneersList
        {
            get
            {
                return _specialPioneersList;
            }
            set
            {
                if (_specialPioneersList != value)
                {
                    _specialPioneersList = value;
                    RaisePropertyChanged(nameof(SpecialPioneersList));
                }
            }
        }
        private int _specialPioneersCount;
        public int SpecialPioneersCount
        {
            get
            {
                return _specialPioneersCount;
            }
            set
            {
                if (_specialPioneersCount != value)
                {
                    _specialPioneersCount = value;
                    RaisePropertyChanged(nameof(SpecialPioneersCount));
                }
            }
        }
        private float _specialPioneersHours;
        public float SpecialPioneersHours
        {
            get
            {
                return _specialPioneersHours;
            }
            set
            {
                if (_specialPioneersHours != value)
                {
                    _specialPioneersHours = value;
                    RaisePropertyChanged(nameof(SpecialPioneersHours));
                }
            }
        }
        private int _specialPioneersBibleStudies;
        public int SpecialPioneersBibleStudies
        {
            get
            {
                return _specialPioneersBibleStudies;
            }
            set
            {
                if (_specialPioneersBibleStudies != value)
                {
                    _specialPioneersBibleStudies = value;
                    RaisePropertyChanged(nameof(SpecialPioneersBibleStudies));
                }
            }
        }
        private string _specialPioneersHoursList = string.Empty;
        public string SpecialPioneersHoursList
        {
            get
            {
                return _specialPioneersHoursList;
            }
            set
            {
                _specialPioneersHoursList = value;
            }
        }
        private string _specialPioneersBSList = string.Empty;
        public string SpecialPioneersBSList
        {
            get
            {
                return _specialPioneersBSList;
            }
            set
            {
                _specialPioneersBSList = value;
            }
        }
        /// <summary>
        /// Filled only from persons whose PioneerStatus is FieldMissionary, with the same counting
        /// rule as special pioneers.
        /// </summary>
        private string _fieldMissionariesList = string.Empty;
        public string FieldMissionariesList
        {
            get
            {
                return _fieldMissionariesList;
            }
            set
            {
                if (_fieldMissionariesList != value)
                {
                    _fieldMissionariesList = value;
                    RaisePropertyChanged(nameof(FieldMissionariesList));
                }
            }
        }
        private int _fieldMissionariesCount;
        public int FieldMissionariesCount
        {
            get
            {
                return _fieldMissionariesCount;
            }
            set
            {
                if (_fieldMissionariesCount != value)
                {
                    _fieldMissionariesCount = value;
                    RaisePropertyChanged(nameof(FieldMissionariesCount));
                }
            }
        }
        private float _fieldMissionariesHours;
        public float FieldMissionariesHours
        {
            get
            {
                return _fieldMissionariesHours;
            }
            set
            {
                if (_fieldMissionariesHours != value)
                {
                    _fieldMissionariesHours = value;
                    RaisePropertyChanged(nameof(FieldMissionariesHours));
                }
            }
        }
        private int _fieldMissionariesBibleStudies;
        public int FieldMissionariesBibleStudies
        {
            get
            {
                return _fieldMissionariesBibleStudies;
            }
            set
            {
                if (_fieldMissionariesBibleStudies != value)
                {
                    _fieldMissionariesBibleStudies = value;
                    RaisePropertyChanged(nameof(FieldMissionariesBibleStudies));
                }
            }
        }
        private string _fieldMissionariesHoursList = string.Empty;
        public string FieldMissionariesHoursList
        {
            get
            {
                return _fieldMissionariesHoursList;
            }
            set
            {
                _fieldMissionariesHoursList = value;
            }
        }
        private string _fieldMissionariesBSList = string.Empty;
        public string FieldMissionariesBSList
        {
            get
            {
                return _fieldMissionariesBSList;
            }
            set
            {
                _fieldMissionariesBSList = value;
            }
        }
        /// <summary>
        /// Names of persons flagged DoesNotReportHere who have counted reports here. This category
        /// has no hours, so ShowReportsToBranch sends an empty HoursList and a zero HoursTotal.
        /// </summary>
        private string _reportsToBranchList = string.Empty;
        public string ReportsToBranchList
        {
            get
            {
                return _reportsToBranchList;
            }
            set
            {
                if (_reportsToBranchList != value)
                {
                    _reportsToBranchList = value;
                    RaisePropertyChanged(nameof(ReportsToBranchList));
                }
            }
        }
        private int _reportsToBranchCount;
        public int ReportsToBranchCount
        {
            get
            {
                return _reportsToBranchCount;
            }
            set
            {
                if (_reportsToBranchCount != value)
                {
                    _reportsToBranchCount = value;
                    RaisePropertyChanged(nameof(ReportsToBranchCount));
                }
            }
        }
        private int _reportsToBranchBibleStudies;
        public int ReportsToBranchBibleStudies
        {
            get
            {
                return _reportsToBranchBibleStudies;
            }
            set
            {
                if (_reportsToBranchBibleStudies != value)
                {
                    _reportsToBranchBibleStudies = value;
                    RaisePropertyChanged(nameof(ReportsToBranchBibleStudies));
                }
            }
        }
        private string _reportsToBranchBSList = string.Empty;
        public string ReportsToBranchBSList
        {
            get
            {
                return _reportsToBranchBSList;
            }
            set
            {
                _reportsToBranchBSList = value;
            }
        }
        /// <summary>
        /// Before submission this is the sum of the six category counts: for example 40 publishers,
        /// 3 auxiliary, 5 regular, 0 special, 0 missionaries and 1 reporting to the branch give 49.
        /// After submission the stored total is shown, so later data edits do not move it.
        /// </summary>
        public int TotalCount => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted ? SelectedCongregationFieldServiceReport.TotalCount : PublishersCount + AuxiliaryPioneersCount + RegularPioneersCount + SpecialPioneersCount + FieldMissionariesCount + ReportsToBranchCount;
        /// <summary>
        /// Chooses between stored and live values the same way as TotalCount, summing the six Bible
        /// study totals.
        /// </summary>
        public int TotalBibleStudies => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted ? SelectedCongregationFieldServiceReport.TotalBibleStudies : PublishersBibleStudies + AuxiliaryPioneersBibleStudies + RegularPioneersBibleStudies + SpecialPioneersBibleStudies + FieldMissionariesBibleStudies + ReportsToBranchBibleStudies;
        /// <summary>
        /// Number of persons in ActiveList; UpdatePublisherStatusCountsData decides who qualifies.
        /// </summary>
        private int _activePublishersCount;
        public int ActivePublishersCount
        {
            get
            {
                return _activePublishersCount;
            }
            set
            {
                if (_activePublishersCount != value)
                {
                    _activePublishersCount = value;
                    RaisePropertyChanged(nameof(ActivePublishersCount));
                }
            }
        }
        /// <summary>
        /// Three cases: a submitted report gives its stored average; an unsubmitted report gives
        /// the sum of all attendance records dated exactly on the report's date, each
        /// AverageWeekendCombined rounded to a whole number first; no report gives 0. Math.Round
        /// rounds midpoints to even, so records of 45.5 and 50.6 give 46 + 51 = 97, and a single
        /// 87.5 gives 88.
        /// </summary>
        public int AverageWeekendMeetingAttendance
        {
            get
            {
                if (HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted)
                {
                    return SelectedCongregationFieldServiceReport.AverageWeekendMeetingAttendance;
                }
                else if (HasSelectedCongregationFieldServiceReport)
                {
                    int amt = 0;
                    foreach (var marr in Main.MeetingAttendanceRecords.Where(a=>a.Date.Date == SelectedCongregationFieldServiceReport.Date.Date))
                    {
                        amt += (int)Math.Round(marr.AverageWeekendCombined.Value);
                    }
                    return amt;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Null until the report is submitted, because these status counts are set only by
        /// SubmitReport; the list commands turn null into 0 for display.
        /// </summary>
        public int? IrregularPublishersCount => !HasSelectedCongregationFieldServiceReport || !SelectedCongregationFieldServiceReport.Submitted ? null : (int?)SelectedCongregationFieldServiceReport.IrregularPublishersCount;
        public int? InactivePublishersCount => !HasSelectedCongregationFieldServiceReport || !SelectedCongregationFieldServiceReport.Submitted ? null : (int?)SelectedCongregationFieldServiceReport.InactivePublishersCount;
        public int? NewInactivePublishersCount => !HasSelectedCongregationFieldServiceReport || !SelectedCongregationFieldServiceReport.Submitted ? null : (int?)SelectedCongregationFieldServiceReport.NewInactivePublishersCount;
        public int? ReactivatedPublishersCount => !HasSelectedCongregationFieldServiceReport || !SelectedCongregationFieldServiceReport.Submitted ? null : (int?)SelectedCongregationFieldServiceReport.ReactivatedPublishersCount;
        /// <summary>
        /// Names of active persons, one per line, in PersonsListHere order rather than sorted like
        /// the category lists.
        /// </summary>
        private string _activeList = string.Empty;
        public string ActiveList
        {
            get
            {
                return _activeList;
            }
            set
            {
                if (_activeList != value)
                {
                    _activeList = value;
                    RaisePropertyChanged(nameof(ActiveList));
                }
            }
        }
        /// <summary>
        /// Like the other three status lists, this is copied from a submitted report by
        /// UpdatePublisherStatusListsData or rebuilt by UpdatePublisherStatusLists during
        /// submission. While the report is unsubmitted it keeps its last value, and the command
        /// that shows it is disabled.
        /// </summary>
        private string _irregularList = string.Empty;
        public string IrregularList
        {
            get
            {
                return _irregularList;
            }
            set
            {
                if (_irregularList != value)
                {
                    _irregularList = value;
                    RaisePropertyChanged(nameof(IrregularList));
                }
            }
        }
        private string _inactiveList = string.Empty;
        public string InactiveList
        {
            get
            {
                return _inactiveList;
            }
            set
            {
                if (_inactiveList != value)
                {
                    _inactiveList = value;
                    RaisePropertyChanged(nameof(InactiveList));
                }
            }
        }
        private string _newInactiveList = string.Empty;
        public string NewInactiveList
        {
            get
            {
                return _newInactiveList;
            }
            set
            {
                if (_newInactiveList != value)
                {
                    _newInactiveList = value;
                    RaisePropertyChanged(nameof(NewInactiveList));
                }
            }
        }
        private string _reactivatedList = string.Empty;
        public string ReactivatedList
        {
            get
            {
                return _reactivatedList;
            }
            set
            {
                if (_reactivatedList != value)
                {
                    _reactivatedList = value;
                    RaisePropertyChanged(nameof(ReactivatedList));
                }
            }
        }
        /// <summary>
        /// Multi-line summary of the status changes a submission would apply, built by
        /// SubmitFieldServiceReport before the confirmation window opens with this view model as
        /// DataContext.
        /// </summary>
        public string PublishersStatusUpdatedList { get; set; } = string.Empty;
        /// <summary>
        /// Shared by all list windows: each Show command overwrites these, then opens a modal
        /// window with this view model as DataContext. They raise no change notification, so they
        /// must be set before the window is created, which every Show command does.
        /// </summary>
        public string ListName { get; set; } = string.Empty;
        public string PersonsList { get; set; } = string.Empty;
        public string HoursList { get; set; } = string.Empty;
        public string BSList { get; set; } = string.Empty;
        public float CountTotal { get; set; }
        public float HoursTotal { get; set; }
        public float BSTotal { get; set; }

        /// <summary>
        /// Steps one month at a time from ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE while
        /// the date is earlier than one month from now, inserting each at index 0. With a start on
        /// the 1st and today 20 November, the steps reach 1 December (earlier than 20 December) and
        /// stop at 1 January, so next month's entry is first in the list.
        /// </summary>
        public FieldServiceReportViewModel(CongregationDataViewModel main)
        {
            Main = main;
            PublisherRecordMonths.Clear();
            DateTime date = ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE;
            while (date < DateTime.Now.AddMonths(1))
            {
                PublisherRecordMonths.Insert(0, date);
                date = date.AddMonths(1);
            }
        }
        /// <summary>
        /// Recomputes the month in a fixed order. The six category methods fill counts and lists,
        /// the status methods follow, and only then are notifications raised for computed
        /// properties such as TotalCount, which read the category values just written. Runs after
        /// month changes, report creation, submission and undo.
        /// </summary>
        public void Update()
        {
            // Only an unsubmitted report needs raw data: reports dated on the report's date, plus
            // late reports that PublisherReportMeetsRequirements assigns to this month. A
            // submitted or missing report gets an empty list, because the category methods then
            // read stored values or do nothing. ToList fixes the set before the six passes over
            // it.
            var data = HasSelectedCongregationFieldServiceReport && !SelectedCongregationFieldServiceReport.Submitted ? Main.PublisherReportsList.Where(pr => pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport)).ToList() : new List<PublisherReport>();
            UpdatePublishersData(data);
            UpdateAuxiliaryPioneersData(data);
            UpdateRegularPioneersData(data);
            UpdateSpecialPioneersData(data);
            UpdateFieldMissionariesData(data);
            UpdateReportsToBranchData(data);
            // Status counts come after the categories and before UpdateTotalCountsData, so the
            // notifications raised there see every value already assigned.
            UpdatePublisherStatusCountsData();
            UpdatePublisherStatusListsData();
            UpdateTotalCountsData();
            RaisePropertyChanged(nameof(AverageWeekendMeetingAttendance));
        }
        /// <summary>
        /// Pairs every report with every person, keeps the pairs where the person matches the
        /// report's PersonID, sorts by FullNameReverse or FirstName according to
        /// DisplayLastNameFirstName, and returns only the reports. Work grows with reports times
        /// persons, and the query runs when the caller enumerates it. Reports without a matching
        /// person are dropped; a person with several reports yields each one.
        /// </summary>
        private IEnumerable<PublisherReport> GetPublisherReports(IEnumerable<PublisherReport> data, IEnumerable<Person> persons)
        {
            return data.SelectMany(pr => persons, (pr, person) => new { publisherReport = pr, person }).Where(i => i.person.MatchesPersonIDOrID(i.publisherReport.PersonID)).OrderBy(i => Main.Settings.DisplayLastNameFirstName ? i.person.FullNameReverse : i.person.FirstName).Select(i => i.publisherReport);
        }
        /// <summary>
        /// Counts non-AP reports from persons who were not yet regular pioneers in the selected
        /// month and writes their names and Bible studies as aligned lines. A submitted report is
        /// copied back instead; with no report nothing is assigned.
        /// </summary>
        private void UpdatePublishersData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    PublishersList = SelectedCongregationFieldServiceReport.PublishersList;
                    PublishersBSList = SelectedCongregationFieldServiceReport.PublishersBSList;
                    PublishersCount = SelectedCongregationFieldServiceReport.PublishersCount;
                    PublishersBibleStudies = SelectedCongregationFieldServiceReport.PublishersBibleStudies;
                }
                else
                {
                    int amt = 0;
                    int bstotal = 0;
                    // Keeps the default pioneer status, auxiliary pioneers, and regular pioneers
                    // whose DateOfRP is later than the report date. With a report dated 1 March, a
                    // regular pioneer whose DateOfRP is 15 March is still a publisher here for
                    // March and moves to the regular pioneer list from April. A regular pioneer
                    // with no DateOfRP is excluded here and counted as regular.
                    List<Person> pp = Main.PersonsListReportHere.Where(a => a.PioneerStatus == default(PioneerStatusTypes) || a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer ||
                    (a.PioneerStatus == PioneerStatusTypes.RegularPioneer && a.DateOfRP != null && a.DateOfRP.Value.Date > SelectedCongregationFieldServiceReport.Date.Date)).ToList();
                    // Both strings start empty because the loop appends with +=, and every append
                    // goes through the setter, raising a notification for PublishersList.
                    PublishersList = PublishersBSList = string.Empty;
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        // Uses the same predicate on the same list as GetPublisherReports, so a
                        // person is found for every returned report; when several match, the first
                        // supplies the name.
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            // Evaluated once and used twice: to admit a report dated in another
                            // month, and to append the late marker.
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            // A report counts when it is not AP, shows shared ministry or positive
                            // hours, and is either dated on the report's date or late for it. With
                            // SharedInMinistry false and Hours null the check fails, since a null
                            // comparison with 0 is false.
                            if (!pr.AP && (pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    PublishersList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    PublishersList += person.FullName;
                                }
                                if (late)
                                {
                                    // The localized late word follows a space, then a soft hyphen
                                    // (U+00AD), which shows only where a line breaks, then the
                                    // line break.
                                    PublishersList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    PublishersList += Environment.NewLine;
                                }
                                // Written for every counted report, so this line always pairs with
                                // the name line just added; a missing BibleStudies value writes 0.
                                PublishersBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    // Assigned after the loop, so the count equals the number of lines appended.
                    PublishersCount = amt;
                    PublishersBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// Uses the same person filter as UpdatePublishersData but keeps only reports with AP set,
        /// so each report from those persons lands in exactly one of the two lists. It also builds
        /// an hours list and a one-decimal hours total.
        /// </summary>
        private void UpdateAuxiliaryPioneersData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    AuxiliaryPioneersList = SelectedCongregationFieldServiceReport.AuxiliaryPioneersList;
                    AuxiliaryPioneersHoursList = SelectedCongregationFieldServiceReport.AuxiliaryPioneersHoursList;
                    AuxiliaryPioneersBSList = SelectedCongregationFieldServiceReport.AuxiliaryPioneersBSList;
                    AuxiliaryPioneersCount = SelectedCongregationFieldServiceReport.AuxiliaryPioneersCount;
                    AuxiliaryPioneersHours = SelectedCongregationFieldServiceReport.AuxiliaryPioneersHours;
                    AuxiliaryPioneersBibleStudies = SelectedCongregationFieldServiceReport.AuxiliaryPioneersBibleStudies;
                }
                else
                {
                    // All three lists are cleared together because they are appended line by line
                    // in step.
                    AuxiliaryPioneersHoursList = AuxiliaryPioneersBSList = AuxiliaryPioneersList = string.Empty;
                    int amt = 0;
                    int bstotal = 0;
                    float htotal = 0;
                    var pp = Main.PersonsListReportHere.Where(a => a.PioneerStatus == default(PioneerStatusTypes) || a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer ||
                    (a.PioneerStatus == PioneerStatusTypes.RegularPioneer && a.DateOfRP != null && a.DateOfRP.Value.Date > SelectedCongregationFieldServiceReport.Date.Date)).ToList();
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            if (pr.AP && (pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    AuxiliaryPioneersList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    AuxiliaryPioneersList += person.FullName;
                                }
                                if (late)
                                {
                                    AuxiliaryPioneersList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    AuxiliaryPioneersList += Environment.NewLine;
                                }
                                AuxiliaryPioneersHoursList += pr.Hours.GetValueOrDefault() + Environment.NewLine;
                                AuxiliaryPioneersBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                htotal += pr.Hours.GetValueOrDefault();
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    AuxiliaryPioneersCount = amt;
                    // Hours are summed as float and rounded to one decimal only at the end: 1.5 +
                    // 2.33 gives about 3.83, stored as 3.8.
                    AuxiliaryPioneersHours = (float)Math.Round(htotal, 1);
                    AuxiliaryPioneersBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// Counts regular pioneers whose start date is unset or on or before the report date. The
        /// AP flag is not checked, so an AP-marked report from such a person is counted here as
        /// regular.
        /// </summary>
        private void UpdateRegularPioneersData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    RegularPioneersList = SelectedCongregationFieldServiceReport.RegularPioneersList;
                    RegularPioneersHoursList = SelectedCongregationFieldServiceReport.RegularPioneersHoursList;
                    RegularPioneersBSList = SelectedCongregationFieldServiceReport.RegularPioneersBSList;
                    RegularPioneersCount = SelectedCongregationFieldServiceReport.RegularPioneersCount;
                    RegularPioneersHours = SelectedCongregationFieldServiceReport.RegularPioneersHours;
                    RegularPioneersBibleStudies = SelectedCongregationFieldServiceReport.RegularPioneersBibleStudies;
                }
                else
                {
                    RegularPioneersHoursList = RegularPioneersBSList = RegularPioneersList = string.Empty;
                    int amt = 0;
                    int bstotal = 0;
                    float htotal = 0;
                    // The complement of the regular pioneer clause in the publisher filter. For a
                    // report dated 1 March, a DateOfRP of 1 March is counted here and a DateOfRP
                    // of 2 March is not.
                    var pp = Main.PersonsListReportHere.Where(a => a.PioneerStatus == PioneerStatusTypes.RegularPioneer && (a.DateOfRP == null || (a.DateOfRP != null && a.DateOfRP.Value.Date <= SelectedCongregationFieldServiceReport.Date.Date))).ToList();
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            if ((pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    RegularPioneersList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    RegularPioneersList += person.FullName;
                                }
                                if (late)
                                {
                                    RegularPioneersList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    RegularPioneersList += Environment.NewLine;
                                }
                                RegularPioneersHoursList += pr.Hours.GetValueOrDefault() + Environment.NewLine;
                                RegularPioneersBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                htotal += pr.Hours.GetValueOrDefault();
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    RegularPioneersCount = amt;
                    RegularPioneersHours = (float)Math.Round(htotal, 1);
                    RegularPioneersBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// Same pattern as the regular pioneers, restricted to PioneerStatus SpecialPioneer, with
        /// no date condition and no AP check.
        /// </summary>
        private void UpdateSpecialPioneersData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    SpecialPioneersList = SelectedCongregationFieldServiceReport.SpecialPioneersList;
                    SpecialPioneersHoursList = SelectedCongregationFieldServiceReport.SpecialPioneersHoursList;
                    SpecialPioneersBSList = SelectedCongregationFieldServiceReport.SpecialPioneersBSList;
                    SpecialPioneersCount = SelectedCongregationFieldServiceReport.SpecialPioneersCount;
                    SpecialPioneersHours = SelectedCongregationFieldServiceReport.SpecialPioneersHours;
                    SpecialPioneersBibleStudies = SelectedCongregationFieldServiceReport.SpecialPioneersBibleStudies;
                }
                else
                {
                    SpecialPioneersHoursList = SpecialPioneersBSList = SpecialPioneersList = string.Empty;
                    int amt = 0;
                    int bstotal = 0;
                    float htotal = 0;
                    var pp = Main.PersonsListReportHere.Where(a => a.PioneerStatus == PioneerStatusTypes.SpecialPioneer).ToList();
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            if ((pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    SpecialPioneersList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    SpecialPioneersList += person.FullName;
                                }
                                if (late)
                                {
                                    SpecialPioneersList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    SpecialPioneersList += Environment.NewLine;
                                }
                                SpecialPioneersHoursList += pr.Hours.GetValueOrDefault() + Environment.NewLine;
                                SpecialPioneersBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                htotal += pr.Hours.GetValueOrDefault();
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    SpecialPioneersCount = amt;
                    SpecialPioneersHours = (float)Math.Round(htotal, 1);
                    SpecialPioneersBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// Same pattern again for PioneerStatus FieldMissionary, with no date condition and no AP
        /// check.
        /// </summary>
        private void UpdateFieldMissionariesData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    FieldMissionariesList = SelectedCongregationFieldServiceReport.FieldMissionariesList;
                    FieldMissionariesHoursList = SelectedCongregationFieldServiceReport.FieldMissionariesHoursList;
                    FieldMissionariesBSList = SelectedCongregationFieldServiceReport.FieldMissionariesBSList;
                    FieldMissionariesCount = SelectedCongregationFieldServiceReport.FieldMissionariesCount;
                    FieldMissionariesHours = SelectedCongregationFieldServiceReport.FieldMissionariesHours;
                    FieldMissionariesBibleStudies = SelectedCongregationFieldServiceReport.FieldMissionariesBibleStudies;
                }
                else
                {
                    FieldMissionariesHoursList = FieldMissionariesBSList = FieldMissionariesList = string.Empty;
                    int amt = 0;
                    int bstotal = 0;
                    float htotal = 0;
                    var pp = Main.PersonsListReportHere.Where(a => a.PioneerStatus == PioneerStatusTypes.FieldMissionary).ToList();
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            if ((pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    FieldMissionariesList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    FieldMissionariesList += person.FullName;
                                }
                                if (late)
                                {
                                    FieldMissionariesList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    FieldMissionariesList += Environment.NewLine;
                                }
                                FieldMissionariesHoursList += pr.Hours.GetValueOrDefault() + Environment.NewLine;
                                FieldMissionariesBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                htotal += pr.Hours.GetValueOrDefault();
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    FieldMissionariesCount = amt;
                    FieldMissionariesHours = (float)Math.Round(htotal, 1);
                    FieldMissionariesBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// Draws persons from PersonsListHere flagged DoesNotReportHere rather than from
        /// PersonsListReportHere, which the other categories use. It records Bible studies but no
        /// hours.
        /// </summary>
        private void UpdateReportsToBranchData(IEnumerable<PublisherReport> data)
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    ReportsToBranchList = SelectedCongregationFieldServiceReport.ReportsToBranchList;
                    ReportsToBranchBSList = SelectedCongregationFieldServiceReport.ReportsToBranchBSList;
                    ReportsToBranchCount = SelectedCongregationFieldServiceReport.ReportsToBranchCount;
                    ReportsToBranchBibleStudies = SelectedCongregationFieldServiceReport.ReportsToBranchBibleStudies;
                }
                else
                {
                    ReportsToBranchList = ReportsToBranchBSList = string.Empty;
                    int amt = 0;
                    int bstotal = 0;
                    var pp = Main.PersonsListHere.Where(a => a.DoesNotReportHere).ToList();
                    foreach (var pr in GetPublisherReports(data, pp))
                    {
                        Person person = pp.FirstOrDefault(@in => @in.MatchesPersonIDOrID(pr.PersonID));
                        if (person != null)
                        {
                            bool late = PublisherReportMeetsRequirements(pr, SelectedCongregationFieldServiceReport);
                            if ((pr.SharedInMinistry || pr.Hours > 0) && (pr.Date.Date == SelectedCongregationFieldServiceReport.Date.Date || late))
                            {
                                if (Main.Settings.DisplayLastNameFirstName)
                                {
                                    ReportsToBranchList += person.FullNameReverseComma;
                                }
                                else
                                {
                                    ReportsToBranchList += person.FullName;
                                }
                                if (late)
                                {
                                    ReportsToBranchList += " " + Main.ProgramUI.Late + "\u00AD" + Environment.NewLine;
                                }
                                else
                                {
                                    ReportsToBranchList += Environment.NewLine;
                                }
                                ReportsToBranchBSList += pr.BibleStudies.GetValueOrDefault() + Environment.NewLine;
                                ++amt;
                                bstotal += pr.BibleStudies.GetValueOrDefault();
                            }
                        }
                    }
                    ReportsToBranchCount = amt;
                    ReportsToBranchBibleStudies = bstotal;
                }
            }
        }
        /// <summary>
        /// A submitted report supplies the active count and list. Otherwise a person is active when
        /// their Privilege is not No, they report here, and any of their reports in the six months
        /// ending with the report's month shows activity. It searches all of
        /// Main.PublisherReportsList, not the filtered data used by the categories.
        /// </summary>
        private void UpdatePublisherStatusCountsData()
        {
            if (HasSelectedCongregationFieldServiceReport)
            {
                if (SelectedCongregationFieldServiceReport.Submitted)
                {
                    ActivePublishersCount = SelectedCongregationFieldServiceReport.ActivePublishersCount;
                    ActiveList = SelectedCongregationFieldServiceReport.ActiveList;
                }
                else
                {
                    // Cost grows with persons times reports times six month checks; the names keep
                    // PersonsListHere order.
                    var data = Main.PersonsListHere.Where(a => a.Privilege != Privilege.No && !a.DoesNotReportHere && Main.PublisherReportsList.Any(pr => a.MatchesPersonIDOrID(pr.PersonID) && HasRecentActivity(pr))).ToList();
                    ActivePublishersCount = data.Count();
                    string activeSB = string.Empty;
                    foreach (var person in data)
                    {
                        if (Main.Settings.DisplayLastNameFirstName)
                        {
                            activeSB += person.FullNameReverseComma + Environment.NewLine;
                        }
                        else
                        {
                            activeSB += person.FullName + Environment.NewLine;
                        }
                    }
                    ActiveList = activeSB;
                }
            }
        }
        /// <summary>
        /// True when the report's date equals the selected report's date or one of the five
        /// month-steps before it, and the report shows shared ministry or positive hours. For a
        /// report dated 1 June the accepted dates are 1 June, 1 May, 1 April, 1 March, 1 February
        /// and 1 January; a mid-month date matches none. It reads
        /// SelectedCongregationFieldServiceReport, so it must run only while one exists.
        /// </summary>
        private bool HasRecentActivity(PublisherReport publisherReport)
        {
            for (int monthsBack = 0; monthsBack <= 5; ++monthsBack)
            {
                if (publisherReport.Date.Date == SelectedCongregationFieldServiceReport.Date.AddMonths(-monthsBack).Date && (publisherReport.SharedInMinistry || publisherReport.Hours > 0))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies the four status lists back only from a submitted report; otherwise they keep
        /// their last values, which no enabled command shows.
        /// </summary>
        private void UpdatePublisherStatusListsData()
        {
            if (HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted)
            {
                IrregularList = SelectedCongregationFieldServiceReport.IrregularList;
                InactiveList = SelectedCongregationFieldServiceReport.InactiveList;
                NewInactiveList = SelectedCongregationFieldServiceReport.NewInactivePublishersList;
                ReactivatedList = SelectedCongregationFieldServiceReport.ReactivatedPublishersList;
            }
        }
        /// <summary>
        /// Assigns nothing; it raises notifications for the computed properties that depend on the
        /// selected report or the category values, so bindings re-read them after Submitted or the
        /// report list changes.
        /// </summary>
        private void UpdateTotalCountsData()
        {
            RaisePropertyChanged(nameof(SelectedCongregationFieldServiceReport));
            RaisePropertyChanged(nameof(HasSelectedCongregationFieldServiceReport));
            RaisePropertyChanged(nameof(SubmittedMessage));
            RaisePropertyChanged(nameof(SubmittedMessageColour));
            RaisePropertyChanged(nameof(SubmittedButtonText));
            RaisePropertyChanged(nameof(TotalCount));
            RaisePropertyChanged(nameof(TotalBibleStudies));
            RaisePropertyChanged(nameof(IrregularPublishersCount));
            RaisePropertyChanged(nameof(InactivePublishersCount));
            RaisePropertyChanged(nameof(NewInactivePublishersCount));
            RaisePropertyChanged(nameof(ReactivatedPublishersCount));
        }
        /// <summary>
        /// Freezes the month. It recomputes through Update while the report is still unsubmitted,
        /// copies the computed category and status figures onto the given report, and counts roles
        /// and monthly events from the person lists. It applies the status lists when all four are
        /// given, marks the report Submitted, stores the summed attendance, and then clears
        /// LateTickedDate on accessible late reports. The values come from the selected month, so
        /// the argument should be that month's report, as SubmitFieldServiceReport passes.
        /// </summary>
        public void SubmitReport(CongregationFieldServiceReport selectedFieldServiceReport, List<Person> reactivatedPublishersList, List<Person> regularPublishersList, List<Person> irregularPublishersList, List<Person> newInactivePublishersList)
        {
            // Must run first: with Submitted still false it rebuilds the category values from
            // current data, so the copies below match the data at submission.
            Update();
            selectedFieldServiceReport.PublishersList = PublishersList;
            selectedFieldServiceReport.PublishersBSList = PublishersBSList;
            selectedFieldServiceReport.PublishersCount = PublishersCount;
            selectedFieldServiceReport.PublishersBibleStudies = PublishersBibleStudies;
            selectedFieldServiceReport.AuxiliaryPioneersList = AuxiliaryPioneersList;
            selectedFieldServiceReport.AuxiliaryPioneersHoursList = AuxiliaryPioneersHoursList;
            selectedFieldServiceReport.AuxiliaryPioneersBSList = AuxiliaryPioneersBSList;
            selectedFieldServiceReport.AuxiliaryPioneersCount = AuxiliaryPioneersCount;
            selectedFieldServiceReport.AuxiliaryPioneersHours = AuxiliaryPioneersHours;
            selectedFieldServiceReport.AuxiliaryPioneersBibleStudies = AuxiliaryPioneersBibleStudies;
            selectedFieldServiceReport.RegularPioneersList = RegularPioneersList;
            selectedFieldServiceReport.RegularPioneersHoursList = RegularPioneersHoursList;
            selectedFieldServiceReport.RegularPioneersBSList = RegularPioneersBSList;
            selectedFieldServiceReport.RegularPioneersCount = RegularPioneersCount;
            selectedFieldServiceReport.RegularPioneersHours = RegularPioneersHours;
            selectedFieldServiceReport.RegularPioneersBibleStudies = RegularPioneersBibleStudies;
            selectedFieldServiceReport.SpecialPioneersList = SpecialPioneersList;
            selectedFieldServiceReport.SpecialPioneersHoursList = SpecialPioneersHoursList;
            selectedFieldServiceReport.SpecialPioneersBSList = SpecialPioneersBSList;
            selectedFieldServiceReport.SpecialPioneersCount = SpecialPioneersCount;
            selectedFieldServiceReport.SpecialPioneersHours = SpecialPioneersHours;
            selectedFieldServiceReport.SpecialPioneersBibleStudies = SpecialPioneersBibleStudies;
            selectedFieldServiceReport.FieldMissionariesList = FieldMissionariesList;
            selectedFieldServiceReport.FieldMissionariesHoursList = FieldMissionariesHoursList;
            selectedFieldServiceReport.FieldMissionariesBSList = FieldMissionariesBSList;
            selectedFieldServiceReport.FieldMissionariesCount = FieldMissionariesCount;
            selectedFieldServiceReport.FieldMissionariesHours = FieldMissionariesHours;
            selectedFieldServiceReport.FieldMissionariesBibleStudies = FieldMissionariesBibleStudies;
            selectedFieldServiceReport.ReportsToBranchList = ReportsToBranchList;
            selectedFieldServiceReport.ReportsToBranchBSList = ReportsToBranchBSList;
            selectedFieldServiceReport.ReportsToBranchCount = ReportsToBranchCount;
            selectedFieldServiceReport.ReportsToBranchBibleStudies = ReportsToBranchBibleStudies;
            // The Total row's live sums of the six categories, which the screen and the printers
            // read from the report once it is submitted.
            selectedFieldServiceReport.TotalCount = TotalCount;
            selectedFieldServiceReport.TotalBibleStudies = TotalBibleStudies;
            // The active count and list were set by Update's status step just above, from the
            // six-month activity rule.
            selectedFieldServiceReport.ActivePublishersCount = ActivePublishersCount;
            selectedFieldServiceReport.ActiveList = ActiveList;
            // Unbaptized publishers, baptisms and removals count only persons reporting here,
            // while elders, ministerial servants, students, elderly or infirm persons and children
            // count everyone in PersonsListHere.
            selectedFieldServiceReport.UnbaptizedPublishersCount = Main.PersonsListReportHere.Count(a => a.Privilege == Privilege.UBP);
            selectedFieldServiceReport.Elders = Main.PersonsListHere.Count(a => a.Privilege == Privilege.E);
            selectedFieldServiceReport.MS = Main.PersonsListHere.Count(a => a.Privilege == Privilege.MS);
            // Half-open window of one calendar month from the report's date: for a report dated 1
            // May, a baptism on 31 May counts and one on 1 June does not. Removals use the same
            // window and also require the Removed flag.
            selectedFieldServiceReport.Baptized = Main.PersonsListReportHere.Count(a => a.DateOfBaptism != null && a.DateOfBaptism.Value.Date >= selectedFieldServiceReport.Date.Date && a.DateOfBaptism.Value.Date < selectedFieldServiceReport.Date.Date.AddMonths(1));
            selectedFieldServiceReport.Removed = Main.PersonsListReportHere.Count(a => a.Removed && a.DateOfRemoved != null && a.DateOfRemoved.Value.Date >= selectedFieldServiceReport.Date.Date && a.DateOfRemoved.Value.Date < selectedFieldServiceReport.Date.Date.AddMonths(1));
            selectedFieldServiceReport.FSGroups = Main.FieldServiceGroupsList.Count();
            selectedFieldServiceReport.CLMStudentsCount = Main.PersonsListHere.Count(a => a.CLMStudent);
            selectedFieldServiceReport.ElderlyInfirmCount = Main.PersonsListHere.Count(a => a.ElderlyInfirm);
            selectedFieldServiceReport.ChildrenCount = Main.PersonsListHere.Count(a => a.Child);
            // The status lists are applied only when all four are supplied. Otherwise the report
            // keeps its earlier status lists and its reactivated and newly inactive counts, while
            // the two counts below are still recomputed from current flags.
            if (reactivatedPublishersList != null && regularPublishersList != null && irregularPublishersList != null && newInactivePublishersList != null)
            {
                UpdatePublisherStatusLists(reactivatedPublishersList, regularPublishersList, irregularPublishersList, newInactivePublishersList);
                selectedFieldServiceReport.IrregularList = IrregularList;
                selectedFieldServiceReport.InactiveList = InactiveList;
                selectedFieldServiceReport.NewInactivePublishersList = NewInactiveList;
                selectedFieldServiceReport.ReactivatedPublishersList = ReactivatedList;
                selectedFieldServiceReport.ReactivatedPublishersCount = reactivatedPublishersList.Count;
                selectedFieldServiceReport.NewInactivePublishersCount = newInactivePublishersList.Count;
            }
            // Computed after UpdatePublisherStatusLists so the flags it just changed are
            // reflected; a person moved to newly inactive raises this count by one.
            selectedFieldServiceReport.InactivePublishersCount = Main.PersonsListReportHere.Count(a => !a.Active);
            selectedFieldServiceReport.IrregularPublishersCount = Main.PersonsListReportHere.Count(a => a.Active && !a.Regular);
            selectedFieldServiceReport.Submitted = true;
            int amt = 0;
            DateTime selectedDate = selectedFieldServiceReport.Date.Date;
            // A null attendance collection is treated as empty, and null entries are skipped by
            // the null-conditional date check. Each average is rounded before summing, as in
            // AverageWeekendMeetingAttendance.
            var meeetingAttendanceRecordsForSelectedMonth = (Main.MeetingAttendanceRecords ?? new ObservableCollection<NWS_Desktop.Models.MeetingAttendanceRecord>()).Where(a => a?.Date.Date == selectedDate).ToList();
            foreach (var marr in meeetingAttendanceRecordsForSelectedMonth)
            {
                amt += (int)Math.Round(marr.AverageWeekendCombined.Value);
            }
            selectedFieldServiceReport.AverageWeekendMeetingAttendance = amt;

            // PublisherReportMeetsRequirements places late reports by LateTickedDate: a report
            // ticked in April counts for March, and also for April once March is submitted.
            // Resetting the date to MinValue here keeps it from counting again in a later month.
            // Only reports the user may access are reset, and ToList snapshots the set before the
            // loop changes the property the filter tests.
            foreach (var pr in Main.PublisherReportsList.Where(a => a.Late && a.LateTickedDate != DateTime.MinValue && AccessRules.CanAccessPublisherReport(Main, a)).ToList())
            {
                pr.LateTickedDate = DateTime.MinValue;
            }
        }
        /// <summary>
        /// Clears the stored values with ClearValues, sets Submitted false and reruns Update so the
        /// screen falls back to live figures; with a null report only Update runs.
        /// </summary>
        public void UndoSubmission(CongregationFieldServiceReport selectedFieldServiceReport)
        {
            if (selectedFieldServiceReport != null)
            {
                selectedFieldServiceReport.ClearValues();
                selectedFieldServiceReport.Submitted = false;
            }
            Update();
        }
        /// <summary>
        /// Sorts each person reporting here into reactivated, newly regular, newly irregular or
        /// newly inactive for the given month, from their reports in the six months ending then.
        /// Apart from one flag set for reactivated persons it only reads data;
        /// UpdatePublisherStatusLists applies the results.
        /// </summary>
        private (List<Person> reactivatedPublishersList, List<Person> regularPublishersList, List<Person> irregularPublishersList, List<Person> newInactivePublishersList) GetReactivatedRegularIrregulaNewInactivePublishersLists(DateTime date)
        {
            List<Person> reactivatedPublishersList = new List<Person>();
            List<Person> regularPublishersList = new List<Person>();
            List<Person> irregularPublishersList = new List<Person>();
            List<Person> newInactivePublishersList = new List<Person>();
            foreach (Person person in Main.PersonsListReportHere)
            {
                // heardReport has three states. It becomes true once any report in the window
                // shows activity or predates the person's first month. It becomes null when a
                // report falls in a month without a counted congregation report and nothing has
                // made it true. It stays false otherwise, including when the window holds no
                // reports. Once true it is never reset, so report order does not change the
                // result.
                bool? heardReport = false;
                bool noReport = false;
                bool reinstatedFutureMonth = false;
                bool regularFutureMonth = false;
                // The window is six months inclusive, compared as full DateTime values: for 1 June
                // it runs from 1 January to 1 June.
                foreach (PublisherReport pr in Main.PublisherReportsList.Where(prr => person.MatchesPersonIDOrID(prr.PersonID) && prr.Date >= date.AddMonths(-5) && prr.Date <= date))
                {
                    CongregationFieldServiceReport fsr = Main.CongregationFieldServiceReports.FirstOrDefault(let => let.Date.Date == pr.Date.Date);
                    // A month counts when a congregation report exists for it and it is either the
                    // month being submitted or already submitted.
                    bool countedMonth = fsr != null && (fsr.Date.Date == date.Date || fsr.Submitted);
                    if (!countedMonth && heardReport != true)
                    {
                        heardReport = null;
                    }
                    // First months are taken as the 1st of their month: a first month of 10 March
                    // makes a February report heard, but not a March one.
                    if (person.DateOfFirstMonth != null && new DateTime(person.DateOfFirstMonth.Value.Year, person.DateOfFirstMonth.Value.Month, 1).Date > pr.Date.Date)
                    {
                        heardReport = true;
                    }
                    else if (pr.SharedInMinistry || pr.Hours > 0)
                    {
                        heardReport = true;
                    }
                    // Only counted months set the other flags, in priority order: a first month
                    // later than that month sets regularFutureMonth, else a reinstatement later
                    // than it sets reinstatedFutureMonth, else a report with no ministry and no
                    // positive hours sets noReport.
                    if (countedMonth)
                    {
                        if (person.DateOfFirstMonth != null && new DateTime(person.DateOfFirstMonth.Value.Year, person.DateOfFirstMonth.Value.Month, 1).Date > fsr.Date.Date)
                        {
                            regularFutureMonth = true;
                        }
                        else if (person.DateReinstated != null && new DateTime(person.DateReinstated.Value.Year, person.DateReinstated.Value.Month, 1).Date > fsr.Date.Date)
                        {
                            reinstatedFutureMonth = true;
                        }
                        else if (!pr.SharedInMinistry && (pr.Hours == null || pr.Hours <= 0))
                        {
                            noReport = true;
                        }
                    }
                }
                // Reactivation requires activity in the month itself and a first month at least
                // six months earlier, or none recorded.
                bool reactivated = Main.PublisherReportsList.Any(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date == date.Date && (a.SharedInMinistry || a.Hours > 0)) && (person.DateOfFirstMonth == null || new DateTime(person.DateOfFirstMonth.Value.Year, person.DateOfFirstMonth.Value.Month, 1).Date <= date.AddMonths(-6).Date);
                // Each of the six previous months must also have a submitted congregation report
                // and at least one report from the person, none showing activity; the loop stops
                // at the first month that fails. For July, January through June must all pass.
                for (int cnt = 1; cnt <= 6 && reactivated; ++cnt)
                {
                    DateTime dateForReport = date.AddMonths(-cnt).Date;
                    var publisherReportsForDate = Main.PublisherReportsList.Where(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date == dateForReport).ToList();
                    reactivated = Main.CongregationFieldServiceReports.Any(a => a.Date.Date == dateForReport && a.Submitted) && CollectionHelpers.HasElements(publisherReportsForDate) && !publisherReportsForDate.Any(a => a.SharedInMinistry || a.Hours > 0);
                }
                if (reactivated)
                {
                    // Regular is set here while the lists are being built, before the confirmation
                    // in SubmitFieldServiceReport is answered.
                    if (reinstatedFutureMonth)
                    {
                        person.Regular = true;
                    }
                    reactivatedPublishersList.Add(person);
                }
                else if (person.Active)
                {
                    // For active persons false is checked first: every report in the window sat in
                    // a counted month with no activity, or there were no reports, so the person
                    // becomes newly inactive. A null value only rules out this branch.
                    if (heardReport == false)
                    {
                        newInactivePublishersList.Add(person);
                    }
                    else if (person.Regular && noReport)
                    {
                        // Example: a regular person with activity in May but an empty June report
                        // in a counted June has heardReport true and noReport true, so they become
                        // irregular.
                        irregularPublishersList.Add(person);
                    }
                    else if (!person.Regular && !noReport)
                    {
                        // A person not marked regular with no empty report in any counted month of
                        // the window becomes regular again.
                        regularPublishersList.Add(person);
                    }
                }
                else if (heardReport == true && regularFutureMonth)
                {
                    // A person who is neither active nor reactivated becomes regular only with
                    // activity in the window and a counted month earlier than their first month.
                    regularPublishersList.Add(person);
                }
            }
            return (reactivatedPublishersList, regularPublishersList, irregularPublishersList, newInactivePublishersList);
        }
        /// <summary>
        /// Applies the classification to the Person objects: reactivated and newly regular persons
        /// become Active, regular ones also Regular, irregular ones lose Regular, and newly
        /// inactive ones lose Active. The reactivated and newly inactive lists show only this
        /// month's changes. The inactive and irregular lists are rebuilt from all persons reporting
        /// here after the flags change.
        /// </summary>
        private void UpdatePublisherStatusLists(List<Person> reactivatedPublishersList, List<Person> regularPublishersList, List<Person> irregularPublishersList, List<Person> newInactivePublishersList)
        {
            NewInactiveList = ReactivatedList = IrregularList = InactiveList = string.Empty;
            foreach (Person person in reactivatedPublishersList)
            {
                person.Active = true;
                ReactivatedList += person.DisplayName + Environment.NewLine;
            }
            foreach (Person person in regularPublishersList)
            {
                person.Active = true;
                person.Regular = true;
            }
            foreach (Person person in irregularPublishersList)
            {
                person.Regular = false;
            }
            foreach (Person person in newInactivePublishersList)
            {
                person.Active = false;
                NewInactiveList += person.DisplayName + Environment.NewLine;
            }
            // Runs after the loops above so the list reflects the flags they changed.
            foreach (Person person in Main.PersonsListReportHere.Where(a => !a.Active))
            {
                InactiveList += person.DisplayName + Environment.NewLine;
            }
            foreach (Person person in Main.PersonsListReportHere.Where(a => a.Active && !a.Regular))
            {
                IrregularList += person.DisplayName + Environment.NewLine;
            }
        }
        /// <summary>
        /// Decides by LateTickedDate alone whether a late report belongs to the given month; the
        /// report's own date is not checked. It is true when the tick falls in that month and the
        /// previous month's report is submitted, or when the tick falls in the following month.
        /// Reports not marked late, and null or MinValue ticks, give false. For March, a tick in
        /// April gives true; a tick in March gives true only if February is submitted.
        /// </summary>
        private bool PublisherReportMeetsRequirements(PublisherReport publisherReport, CongregationFieldServiceReport fsr)
        {
            if (publisherReport.Late)
            {
                if (publisherReport.LateTickedDate != null && publisherReport.LateTickedDate != DateTime.MinValue && publisherReport.LateTickedDate.Value.Year == fsr.Date.Year && publisherReport.LateTickedDate.Value.Month == fsr.Date.Month)
                {
                    // If the previous month's report is missing or unsubmitted, a report ticked
                    // this month is left to that earlier month, whose check accepts ticks from the
                    // following month.
                    var submittedFSR = Main.CongregationFieldServiceReports.FirstOrDefault(a => a.Date.Date == fsr.Date.AddMonths(-1).Date);
                    if (submittedFSR != null && submittedFSR.Submitted)
                    {
                        return true;
                    }
                }
                else if (publisherReport.LateTickedDate != null && publisherReport.LateTickedDate != DateTime.MinValue && publisherReport.LateTickedDate.Value.AddMonths(-1).Year == fsr.Date.Year && publisherReport.LateTickedDate.Value.AddMonths(-1).Month == fsr.Date.Month)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates and saves a report for SelectedMonth with the expiry date from HelperMethods,
        /// then raises and recomputes so the new unsubmitted report shows live figures. It can run
        /// only when the month has no report yet, the program status is not Expired, and the user
        /// has Edit access to congregation reports.
        /// </summary>
        public ICommand CreateCongregationFieldServiceReport => new RelayCommand(() =>
        {
            CongregationFieldServiceReport fsr = new CongregationFieldServiceReport() { Date = SelectedMonth, ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(SelectedMonth) };
            Main.SaveFieldServiceReport(fsr, false);
            RaisePropertyChanged(nameof(SelectedCongregationFieldServiceReport));
            RaisePropertyChanged(nameof(SubmittedMessageColour));
            Update();
        }, () => { return SelectedCongregationFieldServiceReport == null && Main.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && Main.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.Edit; });
        /// <summary>
        /// Each category command copies one category into the shared window properties before
        /// opening the window; publishers have no hours, so HoursList is empty and HoursTotal is 0.
        /// Enabled whenever the month has a report, submitted or not.
        /// </summary>
        public ICommand ShowPublishers => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.Publishers;
            PersonsList = PublishersList;
            HoursList = string.Empty;
            BSList = PublishersBSList;
            CountTotal = PublishersCount;
            HoursTotal = 0;
            BSTotal = PublishersBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        public ICommand ShowAuxiliaryPioneers => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.AuxiliaryPioneers;
            PersonsList = AuxiliaryPioneersList;
            HoursList = AuxiliaryPioneersHoursList;
            BSList = AuxiliaryPioneersBSList;
            CountTotal = AuxiliaryPioneersCount;
            HoursTotal = AuxiliaryPioneersHours;
            BSTotal = AuxiliaryPioneersBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        public ICommand ShowRegularPioneers => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.RegularPioneers;
            PersonsList = RegularPioneersList;
            HoursList = RegularPioneersHoursList;
            BSList = RegularPioneersBSList;
            CountTotal = RegularPioneersCount;
            HoursTotal = RegularPioneersHours;
            BSTotal = RegularPioneersBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        public ICommand ShowSpecialPioneers => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.SpecialPioneers;
            PersonsList = SpecialPioneersList;
            HoursList = SpecialPioneersHoursList;
            BSList = SpecialPioneersBSList;
            CountTotal = SpecialPioneersCount;
            HoursTotal = SpecialPioneersHours;
            BSTotal = SpecialPioneersBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        public ICommand ShowFieldMissionaries => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.FieldMissionaries;
            PersonsList = FieldMissionariesList;
            HoursList = FieldMissionariesHoursList;
            BSList = FieldMissionariesBSList;
            CountTotal = FieldMissionariesCount;
            HoursTotal = FieldMissionariesHours;
            BSTotal = FieldMissionariesBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        public ICommand ShowReportsToBranch => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.ReportsDirectlyToBranch;
            PersonsList = ReportsToBranchList;
            HoursList = string.Empty;
            BSList = ReportsToBranchBSList;
            CountTotal = ReportsToBranchCount;
            HoursTotal = 0;
            BSTotal = ReportsToBranchBibleStudies;
            ReportListWindow vr = new ReportListWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        /// <summary>
        /// Opens a LicenseWindow rather than a ReportListWindow, as the four status list commands
        /// below also do, with empty hours and Bible study columns.
        /// </summary>
        public ICommand ShowActivePublishers => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.ActivePublishers;
            PersonsList = ActiveList;
            CountTotal = ActivePublishersCount;
            HoursList = BSList = string.Empty;
            HoursTotal = BSTotal = 0;
            LicenseWindow vr = new LicenseWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport);
        /// <summary>
        /// The four status list commands are enabled only for a submitted report, since the lists
        /// and counts they show are filled only then; a null count shows as 0.
        /// </summary>
        public ICommand ShowIrregularList => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.IrregularPublishers;
            PersonsList = IrregularList;
            CountTotal = IrregularPublishersCount ?? 0;
            HoursList = BSList = string.Empty;
            HoursTotal = BSTotal = 0;
            LicenseWindow vr = new LicenseWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted);
        public ICommand ShowInactiveList => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.InactivePublishers;
            PersonsList = InactiveList;
            CountTotal = InactivePublishersCount ?? 0;
            HoursList = BSList = string.Empty;
            HoursTotal = BSTotal = 0;
            LicenseWindow vr = new LicenseWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted);
        public ICommand ShowNewInactiveList => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.NewInactivePublishers;
            PersonsList = NewInactiveList;
            CountTotal = NewInactivePublishersCount ?? 0;
            HoursList = BSList = string.Empty;
            HoursTotal = BSTotal = 0;
            LicenseWindow vr = new LicenseWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted);
        public ICommand ShowReactivatedList => new RelayCommand(() =>
        {
            ListName = Main.ProgramUI.ReactivatedPublishers;
            PersonsList = ReactivatedList;
            CountTotal = ReactivatedPublishersCount ?? 0;
            HoursList = BSList = string.Empty;
            HoursTotal = BSTotal = 0;
            LicenseWindow vr = new LicenseWindow() { Owner = Application.Current.MainWindow, DataContext = this };
            vr.ShowDialog();
        }, () => HasSelectedCongregationFieldServiceReport && SelectedCongregationFieldServiceReport.Submitted);
        /// <summary>
        /// Copies the list currently loaded in the shared properties as tab-separated rows under
        /// the month name and list title, then shows a confirmation dialog. Any exception, such as
        /// one from the clipboard, is caught and ignored, and then no dialog appears.
        /// </summary>
        public ICommand CopyListData => new RelayCommand(() =>
        {
            try
            {
                string s = string.Empty;
                // Splitting on each character of Environment.NewLine with RemoveEmptyEntries gives
                // one entry per line and drops blank lines. The columns line up because each list
                // holds exactly one non-empty line per counted report.
                string[] pl = PersonsList.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] hl = HoursList.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] bs1l = BSList.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < pl.Length; ++i)
                {
                    // Rows follow the names list, and ElementAtOrDefault yields null for a missing
                    // entry, which concatenates as empty. For names A and B, no hours and studies
                    // 2 and 0, the rows are A, two tabs, 2 and B, two tabs, 0. A late marker stays
                    // in the name column.
                    s += pl.ElementAtOrDefault(i) + "\t" + hl.ElementAtOrDefault(i) + "\t" + bs1l.ElementAtOrDefault(i) + Environment.NewLine;
                }
                Clipboard.SetText(SelectedMonthName + Environment.NewLine + ListName + Environment.NewLine + s);
                MessageDialog2 vr = new MessageDialog2(Main.ProgramUI.CopiedClipboard) { Owner = Application.Current.MainWindow, DataContext = this };
                vr.ShowDialog();
            }
            catch { }
        });
        /// <summary>
        /// Toggles the selected report: an unsubmitted one is classified, summarized and submitted
        /// after confirmation; a submitted one is reverted after a confirmation dialog. Enabled
        /// with a report present, a program status that is not Expired, and Edit access.
        /// </summary>
        public ICommand SubmitFieldServiceReport => new RelayCommand(() =>
        {
            if (!SelectedCongregationFieldServiceReport.Submitted)
            {
                // Reset so each attempt builds a fresh summary. The classification runs before the
                // dialog so it can list who will change, each section showing tab-indented names
                // or the localized None.
                PublishersStatusUpdatedList = string.Empty;
                (List<Person> reactivatedPublishersList, List<Person> regularPublishersList, List<Person> irregularPublishersList, List<Person> newInactivePublishersList) lists = GetReactivatedRegularIrregulaNewInactivePublishersLists(SelectedCongregationFieldServiceReport.Date);
                List<Person> reactivatedPublishersList = lists.reactivatedPublishersList;
                List<Person> regularPublishersList = lists.regularPublishersList;
                List<Person> irregularPublishersList = lists.irregularPublishersList;
                List<Person> newInactivePublishersList = lists.newInactivePublishersList;

                PublishersStatusUpdatedList += Main.ProgramUI.ReactivatedPublishers + Environment.NewLine;
                if (reactivatedPublishersList.Count > 0)
                {
                    foreach (Person person in reactivatedPublishersList)
                    {
                        PublishersStatusUpdatedList += "\t" + person.DisplayName + Environment.NewLine;
                    }
                }
                else
                {
                    PublishersStatusUpdatedList += "\t" + Main.ProgramUI.None + Environment.NewLine;
                }
                PublishersStatusUpdatedList += Environment.NewLine + Main.ProgramUI.NewRegularPublishers + Environment.NewLine;
                if (regularPublishersList.Count > 0)
                {
                    foreach (Person person in regularPublishersList)
                    {
                        PublishersStatusUpdatedList += "\t" + person.DisplayName + Environment.NewLine;
                    }
                }
                else
                {
                    PublishersStatusUpdatedList += "\t" + Main.ProgramUI.None + Environment.NewLine;
                }
                PublishersStatusUpdatedList += Environment.NewLine + Main.ProgramUI.NewIrregularPublishers + Environment.NewLine;
                if (irregularPublishersList.Count > 0)
                {
                    foreach (Person person in irregularPublishersList)
                    {
                        PublishersStatusUpdatedList += "\t" + person.DisplayName + Environment.NewLine;
                    }
                }
                else
                {
                    PublishersStatusUpdatedList += "\t" + Main.ProgramUI.None + Environment.NewLine;
                }
                PublishersStatusUpdatedList += Environment.NewLine + Main.ProgramUI.NewInactivePublishers + Environment.NewLine;
                if (newInactivePublishersList.Count > 0)
                {
                    foreach (Person person in newInactivePublishersList)
                    {
                        PublishersStatusUpdatedList += "\t" + person.DisplayName + Environment.NewLine;
                    }
                }
                else
                {
                    PublishersStatusUpdatedList += "\t" + Main.ProgramUI.None + Environment.NewLine;
                }

                // Only a true dialog result submits; any other result leaves the report as it was.
                SubmitReportConfirmationWindow vr = new SubmitReportConfirmationWindow() { Owner = Application.Current.MainWindow, DataContext = this };
                if (vr.ShowDialog() == true)
                {
                    SubmitReport(SelectedCongregationFieldServiceReport, reactivatedPublishersList, regularPublishersList, irregularPublishersList, newInactivePublishersList);
                    // Raised again because SubmitReport's internal Update ran before Submitted
                    // became true; this refresh lets the message, colour, button text and counts
                    // show the submitted state.
                    UpdateTotalCountsData();
                }
            }
            else
            {
                NoticeDialog vr = new NoticeDialog(Main.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                if (vr.ShowDialog() == true)
                {
                    UndoSubmission(SelectedCongregationFieldServiceReport);
                    // Refreshes the same properties after undo, once the report's Submitted flag
                    // is false.
                    UpdateTotalCountsData();
                }
            }
        }, () => HasSelectedCongregationFieldServiceReport && Main.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && Main.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.Edit);
    }
}
