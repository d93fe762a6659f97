/*
 * Builds chart data from the lists held by the CongregationDataViewModel passed to the
 * constructor, which is read only when RebuildCharts runs. Each chart pairs an
 * ObservableCollection of ColorOption points, labelled with a "MMM yyyy" month, with an integer
 * lower bound derived from the data. RebuildCharts clears and refills the existing collections in
 * place, so bound views see item changes rather than a new collection, then sets the lower bounds
 * through their properties. RebuildCharts must be called again whenever the source lists change.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PublicSpeakerSharing {
    internal sealed class ServiceChartsViewModel : ObservableObject {
        private readonly CongregationDataViewModel _mv;

        public ServiceChartsViewModel(CongregationDataViewModel MV) {
            _mv = MV;
        }

        #region OBJECTS

        /// <summary>
        /// Each public field is the storage behind the property that follows it; assigning the
        /// field directly changes the value without RaisePropertyChanged, so bound views are not
        /// told.
        /// </summary>
        public ObservableCollection<ColorOption> ActivePublishersSeries = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> ActivePublishersChartData {
            get { return ActivePublishersSeries; }
            set {
                if (ActivePublishersSeries != value) {
                    ActivePublishersSeries = value;
                    RaisePropertyChanged(nameof(ActivePublishersChartData));
                }
            }
        }

        public int ActivePublishersMinimum;
        public int ActivePublishersChartsMinimum {
            get { return ActivePublishersMinimum; }
            set {
                if (ActivePublishersMinimum != value) {
                    ActivePublishersMinimum = value;
                    RaisePropertyChanged(nameof(ActivePublishersChartsMinimum));
                }
            }
        }

        public ObservableCollection<ColorOption> BibleStudiesSeries = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> BibleStudiesChartData {
            get { return BibleStudiesSeries; }
            set {
                if (BibleStudiesSeries != value) {
                    BibleStudiesSeries = value;
                    RaisePropertyChanged(nameof(BibleStudiesChartData));
                }
            }
        }

        public int BibleStudiesMinimum;
        public int BibleStudiesChartsMinimum {
            get { return BibleStudiesMinimum; }
            set {
                if (BibleStudiesMinimum != value) {
                    BibleStudiesMinimum = value;
                    RaisePropertyChanged(nameof(BibleStudiesChartsMinimum));
                }
            }
        }

        public ObservableCollection<ColorOption> MidweekAttendanceSeries = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> MeetingAttendanceMidweekChartData {
            get { return MidweekAttendanceSeries; }
            set {
                if (MidweekAttendanceSeries != value) {
                    MidweekAttendanceSeries = value;
                    RaisePropertyChanged(nameof(MeetingAttendanceMidweekChartData));
                }
            }
        }

        public ObservableCollection<ColorOption> WeekendAttendanceSeries = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> MeetingAttendanceWeekendChartData {
            get { return WeekendAttendanceSeries; }
            set {
                if (WeekendAttendanceSeries != value) {
                    WeekendAttendanceSeries = value;
                    RaisePropertyChanged(nameof(MeetingAttendanceWeekendChartData));
                }
            }
        }

        public int AttendanceMinimum;
        public int MeetingAttendanceChartsMinimum {
            get { return AttendanceMinimum; }
            set {
                if (AttendanceMinimum != value) {
                    AttendanceMinimum = value;
                    RaisePropertyChanged(nameof(MeetingAttendanceChartsMinimum));
                }
            }
        }

        #endregion

        #region FUNCTIONS

        public void RebuildCharts() {
            ActivePublishersChartData.Clear();
            BibleStudiesChartData.Clear();

            // Starting at 200 means a count lowers the minimum only if it is positive and below
            // 200; when no such count exists the minimum stays 200 and the bound becomes 150.
            int minActivePublishers = 200;
            int minBibleStudies = 200;

            // Takes the first twelve submitted reports in the list's own order, then reverses them
            // so the last of those twelve is plotted first.
            foreach (var report in _mv.CongregationFieldServiceReportsList.Where(a => a.Submitted).Take(12).Reverse()) {
                string monthLabel = report.Date.ToString("MMM yyyy");

                var activeCount = report.ActivePublishersCount;
                ActivePublishersChartData.Add(new ColorOption {
                    Name = monthLabel,
                    Value = activeCount
                });
                // Zero counts are still plotted but never become the minimum, so an empty month
                // cannot pull the bound down to 0.
                if (activeCount > 0 && activeCount < minActivePublishers) {
                    minActivePublishers = activeCount;
                }

                var bibleStudiesCount = report.TotalBibleStudies;
                BibleStudiesChartData.Add(new ColorOption {
                    Name = monthLabel,
                    Value = bibleStudiesCount
                });
                if (bibleStudiesCount > 0 && bibleStudiesCount < minBibleStudies) {
                    minBibleStudies = bibleStudiesCount;
                }
            }

            // Truncating cast: a lowest count of 40 gives 30, and 45 gives 33.75, cut to 33.
            ActivePublishersChartsMinimum = (int)(minActivePublishers * 0.75);
            BibleStudiesChartsMinimum = (int)(minBibleStudies * 0.75);

            // ---------------------------------------------------------
            // MEETING ATTENDANCE CHARTS
            // ---------------------------------------------------------
            MeetingAttendanceMidweekChartData.Clear();
            MeetingAttendanceWeekendChartData.Clear();

            // One minimum is shared by the midweek and weekend series, so both attendance charts
            // get the same lower bound.
            int minMeetingAttendance = 100;

            // Keeps only records with LanguageGroupID -2 dated at least one month before now,
            // orders them newest first, takes twelve, then reverses them so the chart runs oldest
            // to newest.
            foreach (var record in _mv.MeetingAttendanceRecords
                .Where(a =>
                    a.LanguageGroupID == -2 &&
                    a.Date <= DateTime.Now.AddMonths(-1))
                .OrderByDescending(a => a.Date)
                .Take(12)
                .Reverse()) {

                var monthLabel = record.Date.ToString("MMM yyyy");

                if (record.AverageMidweekCombined.HasValue) {
                    // Math.Round uses banker's rounding by default, so an average of 42.5 becomes
                    // 42 and 43.5 becomes 44.
                    var midweekCount = (int)Math.Round(record.AverageMidweekCombined.Value);
                    MeetingAttendanceMidweekChartData.Add(new ColorOption {
                        Name = monthLabel,
                        Value = midweekCount
                    });
                    if (midweekCount > 0 && midweekCount < minMeetingAttendance) {
                        minMeetingAttendance = midweekCount;
                    }
                }
                else {
                    // A month with no midweek average still gets a zero point, so both series keep
                    // one entry per month with matching labels; the zero does not affect the
                    // minimum.
                    MeetingAttendanceMidweekChartData.Add(new ColorOption {
                        Name = monthLabel,
                        Value = 0
                    });
                }

                if (record.AverageWeekendCombined.HasValue) {
                    var weekendCount = (int)Math.Round(record.AverageWeekendCombined.Value);
                    MeetingAttendanceWeekendChartData.Add(new ColorOption {
                        Name = monthLabel,
                        Value = weekendCount
                    });
                    if (weekendCount > 0 && weekendCount < minMeetingAttendance) {
                        minMeetingAttendance = weekendCount;
                    }
                }
                else {
                    // Same as the midweek case: a missing weekend average is plotted as 0 to keep
                    // the months aligned.
                    MeetingAttendanceWeekendChartData.Add(new ColorOption {
                        Name = monthLabel,
                        Value = 0
                    });
                }
            }

            // Integer division halves the shared minimum: 75 gives 37, and with no positive value
            // under 100 the starting 100 gives 50.
            MeetingAttendanceChartsMinimum = minMeetingAttendance / 2;
        }

        #endregion
    }
}
