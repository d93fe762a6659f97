/*
 * Backs a view that lists the publisher reports of one selected month, narrowed by field service
 * group, a filter index and an inactive switch, and sorted by first name or by reversed full name.
 * The selected month arrives through the parent view model's PropertyChanged event and is copied
 * into SelectedCongregationFieldServiceReport. Each filter setter raises its notifications and
 * then calls RefreshPublishersReports. That method rebuilds PublishersReports as a new list from
 * the person and report lists held by the CongregationDataViewModel. Nothing is listed until a
 * month is selected, because the refresh returns early while it is null.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Every public setter ignores an assignment of the current value, so a binding that writes
    /// back the same value causes no notification and no refresh.
    /// </summary>
    sealed class FieldServiceReportViewModel2 : ObservableObject
    {
        /// <summary>
        /// Holds the exact delegate subscribed to the parent's PropertyChanged, so the same
        /// instance can be passed to -= to detach it.
        /// </summary>
        readonly PropertyChangedEventHandler ParentPropertyChanged;
        readonly FieldServiceReportViewModel ParentViewModel;
        /// <summary>
        /// Source of the settings, culture, group list, person list and report list that every
        /// filter reads.
        /// </summary>
        readonly CongregationDataViewModel Parent;

        CongregationFieldServiceReport _SelectedCongregationFieldServiceReport;
        bool _SortByFirstName;
        List<PublisherReport> _PublishersReports;
        int _SelectedFieldServiceGroupIndex;
        int _SelectedFilterIndex;
        bool _IncludeInactive;

        public FieldServiceReportViewModel2(CongregationDataViewModel parent, FieldServiceReportViewModel parentViewModel)
        {
            Parent = parent;
            ParentViewModel = parentViewModel;

            ParentPropertyChanged = new PropertyChangedEventHandler(ParentViewModel_PropertyChanged);
            // From here on the parent's month selection drives this object; see
            // ParentViewModel_PropertyChanged.
            parentViewModel.PropertyChanged += ParentPropertyChanged;

            // Inverts the name-order setting: when names are shown last name first, sorting uses
            // FullNameReverse. If this changes the field, the setter's refresh does nothing yet,
            // because no month is selected.
            SortByFirstName = !Parent.Settings.DisplayLastNameFirstName;
        }

        public CongregationFieldServiceReport SelectedCongregationFieldServiceReport
        {
            get
            {
                return _SelectedCongregationFieldServiceReport;
            }
            set
            {
                if (_SelectedCongregationFieldServiceReport != value)
                {
                    _SelectedCongregationFieldServiceReport = value;
                    RaisePropertyChanged(nameof(SelectedCongregationFieldServiceReport));
                    // SelectedMonthName is derived from this report, so its binding is told to
                    // re-read it too.
                    RaisePropertyChanged(nameof(SelectedMonthName));

                    RefreshPublishersReports();
                }
            }
        }

        public bool SortByFirstName
        {
            get { return _SortByFirstName; }
            set
            {
                if (_SortByFirstName != value)
                {
                    _SortByFirstName = value;
                    RaisePropertyChanged(nameof(SortByFirstName));
                    RefreshPublishersReports();
                }
            }
        }

        public List<PublisherReport> PublishersReports
        {
            get { return _PublishersReports; }
            set
            {
                // Reference comparison; RefreshPublishersReports always builds a new list, so each
                // refresh raises a change even when the contents are identical.
                if (_PublishersReports != value)
                {
                    _PublishersReports = value;
                    RaisePropertyChanged(nameof(PublishersReports));
                }
            }
        }

        public string SelectedMonthName
        {
            get
            {
                if (SelectedCongregationFieldServiceReport == null)
                    return string.Empty;

                // Full month name, a comma, then the four-digit year, in the program's culture
                // rather than the thread's culture.
                return SelectedCongregationFieldServiceReport.Date.ToString("MMMM, yyyy", Parent.ProgramLanguageCultureInfo);
            }
        }

        public int SelectedFieldServiceGroupIndex
        {
            get { return _SelectedFieldServiceGroupIndex; }
            set
            {
                if (_SelectedFieldServiceGroupIndex != value)
                {
                    _SelectedFieldServiceGroupIndex = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroupIndex));
                    // SelectedFieldServiceGroup is derived from the index, so its binding is
                    // refreshed as well.
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                    RefreshPublishersReports();
                }
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get
            {
                // ElementAtOrDefault covers both an index past the end of the list and a null
                // entry, and either way a placeholder with ID 0 is returned. The filters treat
                // only ID -1 as every group, so the placeholder matches only persons whose
                // FieldServiceGroupID is 0.
                if (Parent.FieldServiceGroupsListWithAll.ElementAtOrDefault(_SelectedFieldServiceGroupIndex) == null)
                    return new FieldServiceGroup() { ID = 0 };

                return Parent.FieldServiceGroupsListWithAll[_SelectedFieldServiceGroupIndex];
            }
        }

        public int SelectedFilterIndex
        {
            get { return _SelectedFilterIndex; }
            set
            {
                if (_SelectedFilterIndex != value)
                {
                    _SelectedFilterIndex = value;
                    RaisePropertyChanged(nameof(SelectedFilterIndex));
                    RefreshPublishersReports();
                }
            }
        }

        public bool IncludeInactive
        {
            get { return _IncludeInactive; }
            set
            {
                if (_IncludeInactive != value)
                {
                    _IncludeInactive = value;
                    RaisePropertyChanged(nameof(IncludeInactive));
                    RefreshPublishersReports();
                }
            }
        }

        /// <summary>
        /// Reads all filter properties at call time, so it can also be called directly after the
        /// underlying person or report lists change.
        /// </summary>
        public void RefreshPublishersReports()
        {
            // With no month selected the previous list is left as it is.
            if (SelectedCongregationFieldServiceReport == null)
                return;

            {
                List<PublisherReport> personsListReportHereOnly = new List<PublisherReport>();

                // Index 1 keeps reports with nothing entered: not shared in ministry, no hours and
                // blank remarks. With IncludeInactive the person's Active flag is not checked;
                // otherwise PublishersWithNoHoursOrRemarksAndNoShareInMinistry requires it. Both
                // require the person's group to match and their DateOfFirstMonth, if set, to be on
                // or before the report's date.
                if (SelectedFilterIndex == 1 && IncludeInactive)
                {
                    personsListReportHereOnly = Parent.PublisherReportsList.Where(a => a.Date.Date == SelectedCongregationFieldServiceReport.Date.Date
                                                     && Parent.PersonsListReportHere.Where(FieldServiceGroupChecker).Any((Person x) => x.MatchesPersonIDOrID(a.PersonID) && (!x.DateOfFirstMonth.HasValue || (x.DateOfFirstMonth.HasValue && x.DateOfFirstMonth.Value.Date <= SelectedCongregationFieldServiceReport.Date.Date)))
                                                     && !a.SharedInMinistry
                                                     && !a.Hours.HasValue
                                                     && string.IsNullOrWhiteSpace(a.Remarks)).ToList();
                }
                else if (SelectedFilterIndex == 1)
                {
                    personsListReportHereOnly = Parent.PublisherReportsList.Where(PublishersWithNoHoursOrRemarksAndNoShareInMinistry).ToList();
                }
                else
                {
                    // Any other index keeps every report of the month whose person is in the
                    // selected group, requiring Active unless IncludeInactive is set. The
                    // privilege or pioneer narrowing happens in the person list below.
                    if (IncludeInactive)
                        personsListReportHereOnly = Parent.PublisherReportsList.Where(PublishersWithHoursChecker).ToList(); //INACTIVE PUBS WITH HOURS
                    else
                        personsListReportHereOnly = Parent.PublisherReportsList.Where(PublishersHoursRecordsOnlyPublishersReport).ToList(); //ACTIVE PUBS WITH HOURS
                }

                // Indexes 0, 1, 6 and any unmatched value use the full person list; 2 to 5 narrow
                // by Privilege and 7 to 9 by PioneerStatus.
                List<Person> selectedFilteredPersonsList = Parent.PersonsListReportHere;

                if (SelectedFilterIndex == 2)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.Privilege == Privilege.E; }).ToList();
                }
                else if (SelectedFilterIndex == 3)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.Privilege == Privilege.MS; }).ToList();
                }
                else if (SelectedFilterIndex == 4)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.Privilege == Privilege.PUB; }).ToList();
                }
                else if (SelectedFilterIndex == 5)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.Privilege == Privilege.UBP; }).ToList();
                }
                else if (SelectedFilterIndex == 7)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.PioneerStatus == PioneerStatusTypes.RegularPioneer; }).ToList();
                }
                else if (SelectedFilterIndex == 8)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.PioneerStatus == PioneerStatusTypes.SpecialPioneer; }).ToList();
                }
                else if (SelectedFilterIndex == 9)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere.Where((Person a) => { return a.PioneerStatus == PioneerStatusTypes.FieldMissionary; }).ToList();
                }

                // Index 6 keeps a pairing when the person has auxiliary pioneer status or the
                // report's AP flag is set. A report marked AP is therefore kept whatever the
                // person's status.
                if (SelectedFilterIndex == 6)
                {
                    selectedFilteredPersonsList = Parent.PersonsListReportHere;
                    PublishersReports = personsListReportHereOnly.SelectMany(a => selectedFilteredPersonsList, (a, d) => (option: a, Kind: d))
                        .Where(a => a.Kind.MatchesPersonIDOrID(a.option.PersonID) && (a.Kind.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || a.option.AP))
                        .OrderBy(((PublisherReport option, Person Kind) a) =>
                        {
                            return SortByFirstName ? a.Kind.FirstName : a.Kind.FullNameReverse;
                        })
                        .Select(((PublisherReport option, Person Kind) a) => a.option).ToList();
                    // Returns so the general join below does not overwrite the auxiliary pioneer
                    // list.
                    return;
                }


                // Joins by pairing every report with every person and keeping pairs whose person
                // matches the report's PersonID; 3 reports and 40 persons give 120 pairs to test.
                // A report appears once for each person it matches, and reports matching no person
                // in the list drop out. OrderBy is stable, so reports with equal sort keys keep
                // their order from PublisherReportsList.
                PublishersReports = personsListReportHereOnly.SelectMany(a => selectedFilteredPersonsList, (a, d) => (option: a, Kind: d))
                    .Where(a => a.Kind.MatchesPersonIDOrID(a.option.PersonID))
                    .OrderBy(ResolveSortBy)
                    .Select(((PublisherReport option, Person Kind) a) => a.option).ToList();

            }
        }

        //Check for Selected Groups
        bool FieldServiceGroupChecker(Person a)
        {
            // ID -1 stands for all groups, so any person passes; otherwise the person's group must
            // equal the selected one. Active is not checked here.
            return a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1;
        }

        //Where Lambda Conditional
        bool PublishersWithNoHoursOrRemarksAndNoShareInMinistry(PublisherReport a)
        {
            // A person with no DateOfFirstMonth counts for every month. A person whose first month
            // is after the report's date is excluded even if they have a report for that date.
            if (a.Date.Date == SelectedCongregationFieldServiceReport.Date.Date
                && Parent.PersonsListReportHere.Where(x => x.Active && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID ||
                SelectedFieldServiceGroup.ID == -1)).Any((Person y) =>
                    y.MatchesPersonIDOrID(a.PersonID) && (!y.DateOfFirstMonth.HasValue ||
                    (y.DateOfFirstMonth.HasValue && y.DateOfFirstMonth.Value.Date <= SelectedCongregationFieldServiceReport.Date.Date))) &&
                !a.SharedInMinistry &&
                !a.Hours.HasValue &&
                string.IsNullOrWhiteSpace(a.Remarks))
            {
                return true;
            }
            return false;
        }

        // INACTIVE PUBS WITH HOURS
        bool PublishersWithHoursChecker(PublisherReport a)
        {
            // Ignores Active and DateOfFirstMonth, so any report of the month whose person is in
            // the selected group passes, whether or not hours were entered.
            return a.Date.Date == SelectedCongregationFieldServiceReport.Date.Date && Parent.PersonsListReportHere.Where((Person i) => { return i.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1; }).Any((Person x) =>
            {
                return x.MatchesPersonIDOrID(a.PersonID);
            });
        }

        // ACTIVE PUBS WITH HOURS
        bool PublishersHoursRecordsOnlyPublishersReport(PublisherReport a)
        {
            // Adds the Active requirement to the test in PublishersWithHoursChecker;
            // DateOfFirstMonth is still not checked.
            return a.Date.Date == SelectedCongregationFieldServiceReport.Date.Date && Parent.PersonsListReportHere.Where((Person i) => { return i.Active && (i.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1); }).Any((Person x) =>
            {
                return x.MatchesPersonIDOrID(a.PersonID);
            });
        }

        //Resolve sort key
        string ResolveSortBy((PublisherReport option, Person Kind) a)
        {
            // Same key as the inline sort in the index 6 branch, read from the person side of the
            // pair.
            return SortByFirstName ? a.Kind.FirstName : a.Kind.FullNameReverse;
        }
        void ParentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the month selection is mirrored. Going through the setter means an unchanged
            // report does not trigger a second refresh.
            if (e.PropertyName == nameof(FieldServiceReportViewModel.SelectedCongregationFieldServiceReport))
            {
                SelectedCongregationFieldServiceReport = ParentViewModel.SelectedCongregationFieldServiceReport;
            }
        }
    }
}
