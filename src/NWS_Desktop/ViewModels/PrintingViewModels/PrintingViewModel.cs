/*
 * Fills the bound chart series for active publishers, Bible studies and midweek and weekend
 * meeting attendance from the data object given to the constructor, and sets a lower axis bound
 * for each chart group. The constructor only stores that object, so nothing is filled until
 * LoadChartData runs. LoadChartData clears and refills the existing collection instances rather
 * than replacing them, so views bound to those instances see the new points. Each property setter
 * raises its change notification only when the stored value differs.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.ViewModels.CongregationViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace NWS_Desktop.ViewModels.PrintingViewModels
{
    internal class PrintingViewModel : ObservableObject
    {
        // PRIVATE MEMBERS

        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// These collections are created once and afterwards only cleared and refilled by
        /// LoadChartData.
        /// </summary>
        public ObservableCollection<ChartModel> _activePublishersChartData = new();
        public int _activePublishersChartsMinimum;
        public ObservableCollection<ChartModel> _bibleStudiesChartData = new();
        public int _bibleStudiesChartsMinimum;
        public ObservableCollection<ChartModel> _meetingAttendanceMidweekChartData = new();
        public ObservableCollection<ChartModel> _meetingAttendanceWeekendChartData = new();
        public int _meetingAttendanceChartsMinimum;



        // PUBLIC PROPERTIES
        public ObservableCollection<ChartModel> ActivePublishersChartData
        {
            get { return _activePublishersChartData; }
            set
            {
                // For the collection properties this is a reference comparison, so assigning the
                // same instance raises no notification.
                if (_activePublishersChartData != value)
                {
                    _activePublishersChartData = value;
                    RaisePropertyChanged("ActivePublishersChartData");
                }
            }
        }

        public int ActivePublishersChartsMinimum
        {
            get { return _activePublishersChartsMinimum; }
            set
            {
                if (_activePublishersChartsMinimum != value)
                {
                    _activePublishersChartsMinimum = value;
                    RaisePropertyChanged("ActivePublishersChartsMinimum");
                }
            }
        }

        public ObservableCollection<ChartModel> BibleStudiesChartData
        {
            get { return _bibleStudiesChartData; }
            set
            {
                if (_bibleStudiesChartData != value)
                {
                    _bibleStudiesChartData = value;
                    RaisePropertyChanged("BibleStudiesChartData");
                }
            }
        }

        public int BibleStudiesChartsMinimum
        {
            get { return _bibleStudiesChartsMinimum; }
            set
            {
                if (_bibleStudiesChartsMinimum != value)
                {
                    _bibleStudiesChartsMinimum = value;
                    RaisePropertyChanged("BibleStudiesChartsMinimum");
                }
            }
        }

        public ObservableCollection<ChartModel> MeetingAttendanceMidweekChartData
        {
            get { return _meetingAttendanceMidweekChartData; }
            set
            {
                if (_meetingAttendanceMidweekChartData != value)
                {
                    _meetingAttendanceMidweekChartData = value;
                    RaisePropertyChanged("MeetingAttendanceMidweekChartData");
                }
            }
        }

        public ObservableCollection<ChartModel> MeetingAttendanceWeekendChartData
        {
            get { return _meetingAttendanceWeekendChartData; }
            set
            {
                if (_meetingAttendanceWeekendChartData != value)
                {
                    _meetingAttendanceWeekendChartData = value;
                    RaisePropertyChanged("MeetingAttendanceWeekendChartData");
                }
            }
        }

        public int MeetingAttendanceChartsMinimum
        {
            get { return _meetingAttendanceChartsMinimum; }
            set
            {
                if (_meetingAttendanceChartsMinimum != value)
                {
                    _meetingAttendanceChartsMinimum = value;
                    RaisePropertyChanged("MeetingAttendanceChartsMinimum");
                }
            }
        }

        // CONSTRUCTORS
        public PrintingViewModel(NWSDataObject nwsDataObject) : base()
        {
            _nwsDataObject = nwsDataObject;
        }
        /// <summary>
        /// Each chart gets one point per month, labelled like "Mar 24", and its minimum is derived
        /// from the smallest non-zero value among the plotted points.
        /// </summary>
        public void LoadChartData()
        {
            ActivePublishersChartData.Clear();
            BibleStudiesChartData.Clear();
            int minActivePublishers = 200;
            int minBibleStudies = 200;
            // Takes the first twelve submitted reports in the list's own order and reverses them
            // for plotting. No sort is applied here, so the chart order depends on how the list is
            // already ordered.
            foreach (var item in _nwsDataObject.CongregationFieldServiceReportsList.Where(x => x.Submitted == true).Take(12).Reverse())
            {
                string name = item.Date.ToString("MMM yy");

                int activePublishers = item.ActivePublishersCount;
                ActivePublishersChartData.Add(new ChartModel() { Name = name, Value = activePublishers });
                // Zero values are plotted but ignored for the minimum. Because the start value is
                // 200, the minimum never rises above 200.
                if (activePublishers > 0 && activePublishers < minActivePublishers)
                {
                    minActivePublishers = activePublishers;
                }
                int bibleStudies = item.TotalBibleStudies;
                BibleStudiesChartData.Add(new ChartModel() { Name = name, Value = bibleStudies });
                if (bibleStudies > 0 && bibleStudies < minBibleStudies)
                {
                    minBibleStudies = bibleStudies;
                }

            }
            // The axis starts at three quarters of the smallest value: a minimum of 41 gives
            // (int)30.75 = 30. With no usable reports, 200 gives 150.
            ActivePublishersChartsMinimum = (int)(minActivePublishers * 0.75);
            BibleStudiesChartsMinimum = (int)(minBibleStudies * 0.75);

            MeetingAttendanceMidweekChartData.Clear();
            MeetingAttendanceWeekendChartData.Clear();
            // One minimum is shared by the midweek and weekend series so both charts use the same
            // lower bound. It starts at 100 and can only go lower.
            int attendanceMinimum = 100;
            // Keeps only records with group id -2 that are dated at least one month before now. It
            // sorts them newest first, takes the newest twelve, and reverses them so they plot
            // oldest to newest.
            foreach (var item in _nwsDataObject.MeetingAttendanceRecords.Where(x => x.LanguageGroupID == -2 && x.Date <= DateTime.Now.AddMonths(-1)).OrderByDescending(x => x.Date).Take(12).Reverse())
            {
                string name = item.Date.ToString("MMM yy");

                // A missing average is still plotted as 0 so both series keep one point per month
                // with matching labels, but it does not affect the minimum.
                if (item.AverageMidweekCombined != null)
                {
                    // Math.Round on a double rounds midpoints to even: 42.5 becomes 42 and 43.5
                    // becomes 44.
                    int midweek = (int)Math.Round((double)item.AverageMidweekCombined);
                    MeetingAttendanceMidweekChartData.Add(new ChartModel() { Name = name, Value = midweek });
                    if (midweek > 0 && midweek < attendanceMinimum)
                    {
                        attendanceMinimum = midweek;
                    }
                }
                else
                {
                    MeetingAttendanceMidweekChartData.Add(new ChartModel() { Name = name, Value = 0 });
                }

                if (item.AverageWeekendCombined != null)
                {
                    int weekend = (int)Math.Round((double)item.AverageWeekendCombined);
                    MeetingAttendanceWeekendChartData.Add(new ChartModel() { Name = name, Value = weekend });
                    if (weekend > 0 && weekend < attendanceMinimum)
                    {
                        attendanceMinimum = weekend;
                    }
                }
                else
                {
                    MeetingAttendanceWeekendChartData.Add(new ChartModel() { Name = name, Value = 0 });
                }
            }
            // Integer division halves the shared minimum and drops any remainder: 75 gives 37.
            // With no qualifying records, the start value of 100 gives 50.
            MeetingAttendanceChartsMinimum = attendanceMinimum / 2;
        }
    }
}
