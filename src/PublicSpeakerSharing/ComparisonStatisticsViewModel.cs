/*
 * Computes congregation statistics for a WPF view from the person, family, field service group and
 * report lists held by a shared CongregationDataViewModel. Each current count is compared against
 * a submitted congregation field service report from 3, 6 or 12 months back. Every statistic is
 * recalculated each time its getter is read. The view therefore sees new values only after
 * RefreshAll raises change notifications for them. RefreshAll also refills the age and family
 * chart collections in place and rebuilds the recent-changes text for the chosen period. Changing
 * SelectedComparisonPeriodTypeIndex sets the period and then calls RefreshAll. Difference strings
 * and brushes fall back to empty text and black when there is no comparison report.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Caches no statistics. Its only mutable state is the period index, the two chart collections
    /// and the four recent-change strings, and RefreshAll rewrites all of them except the index.
    /// </summary>
    internal sealed class ComparisonStatisticsViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Every count, chart and text reads its data through this instance. The reference is set
        /// once, in the constructor.
        /// </summary>
        private readonly CongregationDataViewModel _data;
        /// <summary>
        /// Backing field for the period selector. It starts at 1, which _comparisonMonths maps to 6
        /// months. The field is public, so writing it directly skips both the notifications and
        /// RefreshAll.
        /// </summary>
        public int ComparisonPeriodIndex = 1;
        /// <summary>
        /// RefreshCharts clears and refills these same instances, so bound charts update through
        /// collection notifications unless a setter swaps in a new collection.
        /// </summary>
        public ObservableCollection<ColorOption> AgeChartItems = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> FamiliesChartItems = new ObservableCollection<ColorOption>();


        /// <summary>
        /// Only stores the data reference and runs no refresh. The four recent-change texts stay
        /// null and the charts stay empty until RefreshAll or the period setter runs.
        /// </summary>
        public ComparisonStatisticsViewModel(CongregationDataViewModel congregationData)
        {
            _data = congregationData;
        }


        public int SelectedComparisonPeriodTypeIndex
        {
            get => ComparisonPeriodIndex;
            set
            {
                // Selecting the index that is already set does nothing, so no recalculation or
                // notification happens.
                if (ComparisonPeriodIndex != value)
                {
                    ComparisonPeriodIndex = value;
                    // These two notifications are raised before RefreshAll. RaiseStatisticsChanged
                    // raises the second identifier again.
                    RaisePropertyChanged(StringResolver.GetString(-280626443));
                    RaisePropertyChanged(StringResolver.GetString(-280626467));
                    // Every count, chart and recent-change list depends on the period, so all of
                    // them are refreshed together.
                    RefreshAll();
                }
            }
        }


        /// <summary>
        /// Maps the selector index to a number of months: 0 gives 3, 1 gives 6, and any other
        /// value, including negative ones, gives 12. The comparison report lookup,
        /// GetComparisonStartDate, RemovedDifference and IsRecentlyRemoved all read it.
        /// </summary>
        public int _comparisonMonths
        {
            get
            {
                if (SelectedComparisonPeriodTypeIndex == 0)
                    return 3;
                else if (SelectedComparisonPeriodTypeIndex == 1)
                    return 6;
                else
                    return 12;
            }
        }


        public CongregationFieldServiceReport _comparisonCongregationFieldServiceReport
        {
            get
            {
                // Sorts reports newest first, skips _comparisonMonths entries, then takes the
                // first submitted report from that point on. With 6 months and one report per
                // month, the seventh newest report is the first candidate; if it is unsubmitted,
                // older ones are tried. Because the skip counts list entries rather than calendar
                // months, gaps in the list change which date is compared. The result is null when
                // the list is too short or nothing there is submitted. The query runs again on
                // every access.
                return _data.CongregationFieldServiceReports.OrderByDescending(a => a.Date).Skip(_comparisonMonths).FirstOrDefault(a => a.Submitted);
            }
        }

        public int ActivePublishersCount
        {
            get
            {
                // Active publishers who report here. This is the denominator for most percentage
                // texts.
                return _data.PersonsListHere.Count(a => a.Active && !a.DoesNotReportHere);
            }
        }

        public int UnbaptizedPublishersCount
        {
            get
            {
                // Counts Privilege.UBP with no Active or DoesNotReportHere filter, unlike the
                // publisher counts above it.
                return _data.PersonsListHere.Count(a => a.Privilege == Privilege.UBP);
            }
        }

        public int RegularPublishersCount
        {
            get
            {
                // Regular and irregular counts split the active, reporting-here set by the Regular
                // flag, so together they add up to ActivePublishersCount.
                return _data.PersonsListHere.Count(a => a.Active && a.Regular && !a.DoesNotReportHere);
            }
        }

        public int IrregularPublishersCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.Active && !a.Regular && !a.DoesNotReportHere);
            }
        }

        public int InactivePublishersCount
        {
            get
            {
                // Inactive persons with Privilege.No are left out, as are those who do not report
                // here.
                return _data.PersonsListHere.Count(a => !a.Active && a.Privilege != Privilege.No && !a.DoesNotReportHere);
            }
        }

        public string RegularPublishersText
        {
            get
            {
                // The count is followed by the helper's percentage of active publishers. For
                // example, 30 regular out of 40 active gives "30" plus the formatted 30/40.
                return RegularPublishersCount.ToString() + HelperMethods.FormatPercentage(RegularPublishersCount, ActivePublishersCount);
            }
        }

        public string IrregularPublishersText
        {
            get
            {
                return IrregularPublishersCount.ToString() + HelperMethods.FormatPercentage(IrregularPublishersCount, ActivePublishersCount);
            }
        }

        public string InactivePublishersText
        {
            get
            {
                // The denominator is active plus inactive, so 5 inactive and 45 active gives 5 out
                // of 50, not 5 out of 45.
                return InactivePublishersCount.ToString() + HelperMethods.FormatPercentage(InactivePublishersCount, ActivePublishersCount + InactivePublishersCount);
            }
        }

        public string ActivePublishersDifference
        {
            get
            {
                // Without a comparison report there is nothing to subtract, so the view shows
                // blank text.
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                // Current count minus the past count, formatted with the resolved numeric format
                // string. A drop gives a negative number.
                return (ActivePublishersCount - _comparisonCongregationFieldServiceReport.ActivePublishersCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string UnbaptizedPublishersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (UnbaptizedPublishersCount - _comparisonCongregationFieldServiceReport.UnbaptizedPublishersCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string RegularPublishersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                // Both sides work out regular publishers as active minus irregular, using the
                // report's active and irregular fields. For example, 40 active and 10 irregular
                // now is 30; 38 and 12 before is 26; the result is 4.
                return (ActivePublishersCount - IrregularPublishersCount - (_comparisonCongregationFieldServiceReport.ActivePublishersCount - _comparisonCongregationFieldServiceReport.IrregularPublishersCount)).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string IrregularPublishersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (IrregularPublishersCount - _comparisonCongregationFieldServiceReport.IrregularPublishersCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string InactivePublishersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (InactivePublishersCount - _comparisonCongregationFieldServiceReport.InactivePublishersCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public Brush ActivePublishersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                // Rising active publishers show green, falling ones show red and no change shows
                // black.
                return GetIncreaseBrush(ActivePublishersCount - _comparisonCongregationFieldServiceReport.ActivePublishersCount);
            }
        }


        public Brush UnbaptizedPublishersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(UnbaptizedPublishersCount - _comparisonCongregationFieldServiceReport.UnbaptizedPublishersCount);
            }
        }


        public Brush RegularPublishersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(ActivePublishersCount - IrregularPublishersCount - (_comparisonCongregationFieldServiceReport.ActivePublishersCount - _comparisonCongregationFieldServiceReport.IrregularPublishersCount));
            }
        }


        public Brush IrregularPublishersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                // Irregular and inactive counts use the inverted brush, so a decrease shows green.
                return GetDecreaseBrush(IrregularPublishersCount - _comparisonCongregationFieldServiceReport.IrregularPublishersCount);
            }
        }


        public Brush InactivePublishersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetDecreaseBrush(InactivePublishersCount - _comparisonCongregationFieldServiceReport.InactivePublishersCount);
            }
        }


        public int EldersCount
        {
            get
            {
                // Privilege.E and Privilege.MS are counted with no Active or DoesNotReportHere
                // filter.
                return _data.PersonsListHere.Count(a => a.Privilege == Privilege.E);
            }
        }

        public int MinisterialServantsCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.Privilege == Privilege.MS);
            }
        }

        public int SpecialPioneersCount
        {
            get
            {
                // Special pioneers and field missionaries are counted together.
                // SpecialPioneersDifference subtracts both of the report's fields to match this.
                return _data.PersonsListHere.Count(a => a.PioneerStatus == PioneerStatusTypes.SpecialPioneer || a.PioneerStatus == PioneerStatusTypes.FieldMissionary);
            }
        }

        public int RegularPioneersCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.PioneerStatus == PioneerStatusTypes.RegularPioneer);
            }
        }

        public int DifferentAPsCount
        {
            get
            {
                DateTime _comparisonDateTime = GetComparisonStartDate();

                // Looks at reports from the first day of the comparison start month up to, but not
                // including, today. Grouping by PersonID counts people, not reports, so someone
                // with AP set in three months counts once.
                return _data.PublisherReportsList.Where(a => a.Date.Date >= _comparisonDateTime.Date && a.Date.Date < DateTime.Now.Date && a.AP).GroupBy(a => a.PersonID).Select(a => a.FirstOrDefault()).Count();
            }
        }

        public string DifferentAPsText
        {
            get
            {
                // The denominator is active publishers minus UBP, special pioneer and regular
                // pioneer counts. Those three counts are not limited to active persons, so it can
                // reach zero or go negative.
                return DifferentAPsCount.ToString() + HelperMethods.FormatPercentage(DifferentAPsCount, ActivePublishersCount - UnbaptizedPublishersCount - SpecialPioneersCount - RegularPioneersCount);
            }
        }

        public string EldersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (EldersCount - _comparisonCongregationFieldServiceReport.Elders).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string MinisterialServantsDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (MinisterialServantsCount - _comparisonCongregationFieldServiceReport.MS).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string SpecialPioneersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                // The report keeps special pioneers and field missionaries in separate fields.
                // Both are subtracted so the comparison matches the combined current count.
                return (SpecialPioneersCount - _comparisonCongregationFieldServiceReport.SpecialPioneersCount - _comparisonCongregationFieldServiceReport.FieldMissionariesCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public string RegularPioneersDifference
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return String.Empty;

                return (RegularPioneersCount - _comparisonCongregationFieldServiceReport.RegularPioneersCount).ToString(StringResolver.GetString(-280626635));
            }
        }


        public Brush EldersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(EldersCount - _comparisonCongregationFieldServiceReport.Elders);
            }
        }


        public Brush MinisterialServantsDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(MinisterialServantsCount - _comparisonCongregationFieldServiceReport.MS);
            }
        }


        public Brush SpecialPioneersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(SpecialPioneersCount - _comparisonCongregationFieldServiceReport.SpecialPioneersCount - _comparisonCongregationFieldServiceReport.FieldMissionariesCount);
            }
        }


        public Brush RegularPioneersDifferenceColor
        {
            get
            {
                if (_comparisonCongregationFieldServiceReport == null)
                    return Brushes.Black;

                return GetIncreaseBrush(RegularPioneersCount - _comparisonCongregationFieldServiceReport.RegularPioneersCount);
            }
        }


        public int FieldServiceGroupsCount
        {
            get
            {
                // Counts every entry in the group list, including groups with no members.
                return _data.FieldServiceGroupsList.Count();
            }
        }

        public int CLMStudentsCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.CLMStudent);
            }
        }

        public int ElderlyCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.ElderlyInfirm);
            }
        }

        public int ChildCount
        {
            get
            {
                return _data.PersonsListHere.Count(a => a.Child);
            }
        }

        public int RemovedCount
        {
            get
            {
                // Reads the full PersonsList rather than PersonsListHere, and leaves out persons
                // marked Moved.
                return _data.PersonsList.Count(a => !a.Moved && a.Removed);
            }
        }

        public string FieldServiceGroupsText
        {
            get
            {
                // Shows the group count followed by the average number of active publishers per
                // group, which FormatPersonsPerGroup builds.
                return FieldServiceGroupsCount.ToString() + FormatPersonsPerGroup(FieldServiceGroupsCount, ActivePublishersCount);
            }
        }

        public string CLMStudentsText
        {
            get
            {
                return CLMStudentsCount.ToString() + HelperMethods.FormatPercentage(CLMStudentsCount, ActivePublishersCount);
            }
        }

        public string ElderlyText
        {
            get
            {
                return ElderlyCount.ToString() + HelperMethods.FormatPercentage(ElderlyCount, ActivePublishersCount);
            }
        }

        public string ChildText
        {
            get
            {
                // Unlike the other percentages, the base here is every person in PersonsListHere,
                // not active publishers.
                return ChildCount.ToString() + HelperMethods.FormatPercentage(ChildCount, _data.PersonsListHere.Count());
            }
        }

        public string RemovedDifference
        {
            get
            {
                // Counts removal dates inside a window that runs back _comparisonMonths from the
                // current moment. GetComparisonStartDate instead starts at the first of a month.
                // The Removed flag is not checked, so a person who was later reinstated but still
                // has a removal date is counted.
                return _data.PersonsList.Count(a => a.DateOfRemoved != null && a.DateOfRemoved.Value.Date >= DateTime.Now.AddMonths(-_comparisonMonths)).ToString(StringResolver.GetString(-280626635));
            }
        }


        public Brush RemovedDifferenceColor
        {
            get
            {
                // The count cannot be negative, so the inverted brush only gives black for zero
                // removals and red for any removal.
                return GetDecreaseBrush(_data.PersonsList.Count(a => IsRecentlyRemoved(a)));
            }
        }


        public ObservableCollection<ColorOption> AgeChartData
        {
            get => AgeChartItems;
            // Replacing the whole collection raises a notification so bindings move to the new
            // instance. Clearing and refilling it does not need this setter.
            set
            {
                if (AgeChartItems != value)
                {
                    AgeChartItems = value;
                    RaisePropertyChanged(StringResolver.GetString(-280626631));
                }
            }
        }


        public ObservableCollection<ColorOption> FamiliesChartData
        {
            get => FamiliesChartItems;
            set
            {
                if (FamiliesChartItems != value)
                {
                    FamiliesChartItems = value;
                    RaisePropertyChanged(StringResolver.GetString(-280626678));
                }
            }
        }

        /// <summary>
        /// Public backing fields for the recent-change properties. Assigning them directly skips
        /// the change notification.
        /// </summary>
        public string BaptizedText;
        public string ReactivatedText;
        public string RemovedText;
        public string ReinstatedText;


        public string RecentlyBaptizedText
        {
            get
            {
                return BaptizedText;
            }

            set
            {
                // Notifies only on a real change. Setting the same string again leaves the view
                // alone.
                if (BaptizedText != value)
                {
                    BaptizedText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280626590));
                }
            }
        }


        public string RecentlyReactivatedText
        {
            get
            {
                return ReactivatedText;
            }

            set
            {
                if (ReactivatedText != value)
                {
                    ReactivatedText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280626617));
                }
            }
        }


        public string RecentlyRemovedText
        {
            get
            {
                return RemovedText;
            }

            set
            {
                if (RemovedText != value)
                {
                    RemovedText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280631899));
                }
            }
        }


        public string RecentlyReinstatedText
        {
            get
            {
                return ReinstatedText;
            }

            set
            {
                if (ReinstatedText != value)
                {
                    ReinstatedText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280631873));
                }
            }
        }


        private string FormatPersonsPerGroup(int groupsCount, int personsCount)
        {
            // Works out the average as a double before checking the count. For example, 42 persons
            // in 6 groups gives 7, which is formatted with the resolved format string.
            double e = (double)personsCount / (double)groupsCount;

            // Builds the resolved prefix, the formatted average, a space, the Persons label and
            // the resolved suffix. When personsCount is zero or less, an empty string is returned
            // and only the group count is shown.
            if (personsCount > 0)
                return StringResolver.GetString(-280916585) + e.ToString(StringResolver.GetString(-280913978)) + _data.ProgramUI.SPACECHAR + _data.ProgramUI.Persons + StringResolver.GetString(-280914433);
            else
                return String.Empty;
        }


        /// <summary>
        /// Runs three steps that each update their own properties: notify every computed statistic,
        /// refill both charts, then rebuild the four recent-change texts.
        /// </summary>
        public void RefreshAll()
        {
            RaiseStatisticsChanged();
            RefreshCharts();
            RefreshRecentChanges();
        }


        private void RefreshRecentChanges()
        {
            // The first day of the month _comparisonMonths ago, so baptisms, removals,
            // reinstatements and reactivations are all judged from the same start.
            DateTime _comparisonDateTime = GetComparisonStartDate();


            // Clears all four texts before appending, so entries from the previous period do not
            // pile up. Each setter raises its own notification.
            RecentlyBaptizedText = RecentlyReactivatedText = RecentlyRemovedText = RecentlyReinstatedText = String.Empty;




            // Reads the whole PersonsList, so baptisms of people no longer listed here still
            // appear, newest first. Each line is the full name label, the resolved prefix, the
            // date in ShortDateFormat and the resolved suffix.
            foreach (Person _person in _data.PersonsList.Where(a => a.DateOfBaptism.HasValue && a.DateOfBaptism.Value.Date >= _comparisonDateTime.Date).OrderByDescending(a => a.DateOfBaptism))
            {
                RecentlyBaptizedText = RecentlyBaptizedText + _data.GetPersonLabel(_person.ID, NameFormat.FullName, false) + StringResolver.GetString(-280916585) + _person.DateOfBaptism.Value.ToString(_data.Settings.ShortDateFormat) + StringResolver.GetString(-280914433) + Environment.NewLine;
            }

            // Removes the newline after the last entry so the text block does not end with a blank
            // line.
            RecentlyBaptizedText = RecentlyBaptizedText.TrimEnd('\r', '\n');


            // Reactivations come from the free-text lists on submitted congregation reports in the
            // window. They are appended in list order, not sorted by date.
            foreach (CongregationFieldServiceReport _cfsrFRS in _data.CongregationFieldServiceReports.Where(a => a.Date.Date >= _comparisonDateTime.Date && a.Submitted == true))
            {
                if (string.IsNullOrWhiteSpace(_cfsrFRS.ReactivatedPublishersList) == false)
                    RecentlyReactivatedText += _cfsrFRS.ReactivatedPublishersList + Environment.NewLine;
            }

            RecentlyReactivatedText = RecentlyReactivatedText.TrimEnd('\r', '\n');


            // Requires the Removed flag as well as a recent removal date, so reinstated persons
            // are left out here.
            foreach (Person _person in _data.PersonsList.Where(a => a.Removed && a.DateOfRemoved != null && a.DateOfRemoved.Value.Date >= _comparisonDateTime.Date).OrderByDescending(a => a.DateOfRemoved))
            {
                RecentlyRemovedText = RecentlyRemovedText + _data.GetPersonLabel(_person.ID, NameFormat.FullName, false) + StringResolver.GetString(-280916585) + _person.DateOfRemoved.Value.ToString(_data.Settings.ShortDateFormat) + StringResolver.GetString(-280914433) + Environment.NewLine;
            }

            RecentlyRemovedText = RecentlyRemovedText.TrimEnd('\r', '\n');


            // Only persons who are not currently removed and who have a recent reinstatement date
            // are listed.
            foreach (Person _person in _data.PersonsList.Where(a => a.Removed == false && a.DateReinstated != null && a.DateReinstated.Value.Date >= _comparisonDateTime.Date).OrderByDescending(a => a.DateReinstated))
            {
                RecentlyReinstatedText = RecentlyReinstatedText + _data.GetPersonLabel(_person.ID, NameFormat.FullName, false) + StringResolver.GetString(-280916585) + _person.DateReinstated.Value.ToString(_data.Settings.ShortDateFormat) + StringResolver.GetString(-280914433) + Environment.NewLine;
            }

            RecentlyReinstatedText = RecentlyReinstatedText.TrimEnd('\r', '\n');


            // An empty or whitespace-only list is replaced by the ProgramUI.None label.
            if (String.IsNullOrWhiteSpace(RecentlyBaptizedText))
                RecentlyBaptizedText = _data.ProgramUI.None;

            if (String.IsNullOrWhiteSpace(RecentlyReactivatedText))
                RecentlyReactivatedText = _data.ProgramUI.None;

            if (String.IsNullOrWhiteSpace(RecentlyRemovedText))
                RecentlyRemovedText = _data.ProgramUI.None;

            if (String.IsNullOrWhiteSpace(RecentlyReinstatedText))
                RecentlyReinstatedText = _data.ProgramUI.None;
        }


        private void RefreshCharts()
        {
            // Clears and refills the same collection. It has nine age bands, each counted from
            // PersonsListHere.
            AgeChartData.Clear();

            // Bands are inclusive decades: age 9 falls in the first band and age 10 in the second.
            // Ages below zero fall in no band, and everyone 80 or older goes into the last band.
            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631918), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 0 && a.AgeYearsNumber <= 9) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631836), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 10 && a.AgeYearsNumber <= 19) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631832), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 20 && a.AgeYearsNumber <= 29) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631812), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 30 && a.AgeYearsNumber <= 39) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631872), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 40 && a.AgeYearsNumber <= 49) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631852), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 50 && a.AgeYearsNumber <= 59) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280631848), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 60 && a.AgeYearsNumber <= 69) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280632020), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 70 && a.AgeYearsNumber <= 79) });

            AgeChartData.Add(new ColorOption() { Name = StringResolver.GetString(-280632016), Value = _data.PersonsListHere.Count(a => a.AgeYearsNumber >= 80) });




            FamiliesChartData.Clear();

            // Only families with a positive ID take part in the family-type counts.
            List<Family> _familiesFrs = _data.FamiliesList.Where(a => a.ID > 0).ToList();

            // The first slice adds type-0 families to persons here with FamilyID 0. For example, 3
            // such families and 12 persons with no family gives 15.
            int _activeFamilyMembersCount = _familiesFrs.Count(a => a.FamilyType == 0) + _data.PersonsListHere.Count(a => a.FamilyID == 0);

            // The check uses the unfiltered FamiliesList. With no families at all the chart stays
            // empty, even when persons with FamilyID 0 exist.
            if (_data.FamiliesList.Count > 0)
            {
                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.Single, Value = _activeFamilyMembersCount });

                // Family types 1 to 5 each get one slice. Types outside 0 to 5 are not shown.
                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.Couple, Value = _familiesFrs.Count(a => a.FamilyType == 1) });

                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.Family, Value = _familiesFrs.Count(a => a.FamilyType == 2) });

                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.SingleParentFamily, Value = _familiesFrs.Count(a => a.FamilyType == 3) });

                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.UnbelievingSpouse, Value = _familiesFrs.Count(a => a.FamilyType == 4) });

                FamiliesChartData.Add(new ColorOption() { Name = _data.ProgramUI.Widow, Value = _familiesFrs.Count(a => a.FamilyType == 5) });
            }
        }


        /// <summary>
        /// The statistics are computed in their getters, so these notifications are what make the
        /// view read them again. A new computed property has to be added here to refresh with the
        /// rest.
        /// </summary>
        private void RaiseStatisticsChanged()
        {
            RaisePropertyChanged(StringResolver.GetString(-280632006));
            RaisePropertyChanged(StringResolver.GetString(-280626467));
            RaisePropertyChanged(StringResolver.GetString(-280782256));
            RaisePropertyChanged(StringResolver.GetString(-280787694));
            RaisePropertyChanged(StringResolver.GetString(-280631958));
            RaisePropertyChanged(StringResolver.GetString(-280787669));
            RaisePropertyChanged(StringResolver.GetString(-280787522));
            RaisePropertyChanged(StringResolver.GetString(-280631991));
            RaisePropertyChanged(StringResolver.GetString(-280632147));
            RaisePropertyChanged(StringResolver.GetString(-280632189));
            RaisePropertyChanged(StringResolver.GetString(-280632090));
            RaisePropertyChanged(StringResolver.GetString(-280632127));
            RaisePropertyChanged(StringResolver.GetString(-280632276));
            RaisePropertyChanged(StringResolver.GetString(-280632306));
            RaisePropertyChanged(StringResolver.GetString(-280632214));
            RaisePropertyChanged(StringResolver.GetString(-280632233));
            RaisePropertyChanged(StringResolver.GetString(-280631363));
            RaisePropertyChanged(StringResolver.GetString(-280631321));
            RaisePropertyChanged(StringResolver.GetString(-280631348));
            RaisePropertyChanged(StringResolver.GetString(-280631497));
            RaisePropertyChanged(StringResolver.GetString(-280631521));
            RaisePropertyChanged(StringResolver.GetString(-280631447));
            RaisePropertyChanged(StringResolver.GetString(-280781932));
            RaisePropertyChanged(StringResolver.GetString(-280782789));
            RaisePropertyChanged(StringResolver.GetString(-280631474));
            RaisePropertyChanged(StringResolver.GetString(-280631642));
            RaisePropertyChanged(StringResolver.GetString(-280631617));
            RaisePropertyChanged(StringResolver.GetString(-280631653));
            RaisePropertyChanged(StringResolver.GetString(-280631557));
            RaisePropertyChanged(StringResolver.GetString(-280631589));
            RaisePropertyChanged(StringResolver.GetString(-280631745));
            RaisePropertyChanged(StringResolver.GetString(-280631706));
            RaisePropertyChanged(StringResolver.GetString(-280631731));
            RaisePropertyChanged(StringResolver.GetString(-280632920));
            RaisePropertyChanged(StringResolver.GetString(-280787779));
            RaisePropertyChanged(StringResolver.GetString(-280632946));
            RaisePropertyChanged(StringResolver.GetString(-280632933));
            RaisePropertyChanged(StringResolver.GetString(-280632854));
            RaisePropertyChanged(StringResolver.GetString(-280632889));
            RaisePropertyChanged(StringResolver.GetString(-280632870));
            RaisePropertyChanged(StringResolver.GetString(-280633040));
            RaisePropertyChanged(StringResolver.GetString(-280633086));
            RaisePropertyChanged(StringResolver.GetString(-280633070));
            RaisePropertyChanged(StringResolver.GetString(-280632982));
        }


        private DateTime GetComparisonStartDate()
        {
            // Goes back _comparisonMonths and snaps to day 1 of that month. For example, a call
            // during the ninth month of a year with 6 months gives the first day of the third
            // month.
            return new DateTime(DateTime.Now.AddMonths(-_comparisonMonths).Year, DateTime.Now.AddMonths(-_comparisonMonths).Month, 1);
        }


        /// <summary>
        /// Green for a positive difference, red for a negative one, black for zero. Used where
        /// growth is good.
        /// </summary>
        private Brush GetIncreaseBrush(int difference)
        {
            if (difference == 0)
                return Brushes.Black;
            else if (difference > 0)
                return Brushes.DarkGreen;
            else
                return Brushes.Red;
        }


        /// <summary>
        /// The inverse of GetIncreaseBrush. A negative difference is green, so it suits counts
        /// where a drop is good.
        /// </summary>
        private Brush GetDecreaseBrush(int difference)
        {
            if (difference == 0)
                return Brushes.Black;
            else if (difference < 0)
                return Brushes.DarkGreen;
            else
                return Brushes.Red;
        }


        /// <summary>
        /// Uses the same rolling window as RemovedDifference. Persons with no removal date never
        /// count.
        /// </summary>
        private bool IsRecentlyRemoved(Person person)
        {
            if (person.DateOfRemoved != null)
                return person.DateOfRemoved.Value.Date >= DateTime.Now.AddMonths(-_comparisonMonths);
            else
                return false;
        }
    }
}
