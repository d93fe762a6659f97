/*
 * Builds chart images as PNG byte arrays from the meeting attendance records, field service
 * reports and territory assignments held by the view model given to the constructor. Each Render
 * method picks and orders records, turns them into LiveCharts value lists with one date label per
 * value, and builds a white, non-animated CartesianChart in code. It then lays that chart out
 * inside a Viewbox and forces an update before passing it to RenderToPng. Small private filter
 * classes carry a date or group in a public field that the caller sets, and often moves forward in
 * a loop, before their predicate is handed to LINQ. The view model field is the only state shared
 * between calls, and each call builds its own chart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LiveCharts;
using LiveCharts.Wpf;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Viewbox = System.Windows.Controls.Viewbox;

/// <summary>
/// Holds no state besides the view model, and every Render method starts from fresh lists and a
/// fresh chart.
/// </summary>
public sealed class ReportChartRenderer
{
    /// <summary>
    /// Supplies every record list, the culture used to format axis labels, and the localized series
    /// and axis titles. It is set once in the constructor and only read afterwards.
    /// </summary>
    private readonly CongregationDataViewModel congregationData;

    public ReportChartRenderer(CongregationDataViewModel viewModel)
    {
        congregationData = viewModel;
    }

    /// <summary>
    /// Draws two column series, midweek and weekend, with one column pair per attendance record.
    /// Records are those RecentGroupFilter accepts: dated from about 13 months before now up to,
    /// but not including, the day one month before now, for the given group.
    /// </summary>
    public byte[] RenderMeetingAttendanceChart(OtherGroup group)
    {
        var filter = new RecentGroupFilter();
        filter.Group = group;
        var weekendValues = new ChartValues<double>();
        var midweekValues = new ChartValues<double>();
        var labels = new List<string>();
        // Sorting by date keeps the three lists in step, so that value i and label i always belong
        // to the same record.
        var records = from record in congregationData.MeetingAttendanceRecords
                      where filter.IsRecentGroupRecord(record)
                      orderby record.Date.Date
                      select record;

        foreach (var record in records)
        {
            // A missing average counts as 0 through GetValueOrDefault, and the in-person and
            // online averages are added before rounding. Math.Round rounds a midpoint to the even
            // neighbour: 40.2 + 12.3 = 52.5 gives 52, while 82.4 + 10.3 = 92.7 gives 93.
            weekendValues.Add(Math.Round(record.AverageWeekend.GetValueOrDefault() + record.AverageWeekendOnline.GetValueOrDefault()));
            midweekValues.Add(Math.Round(record.AverageMidweek.GetValueOrDefault() + record.AverageMidweekOnline.GetValueOrDefault()));
            // The "d/M/yy" pattern gives day, month and a two-digit year with no leading zeros.
            // The congregation culture is passed in as the format provider.
            labels.Add(record.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
        }

        // Midweek is added before weekend, so it is drawn first in each pair and listed first in
        // the bottom legend.
        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                Title = congregationData.ProgramUI.MidweekMeeting,
                Values = midweekValues,
                Fill = (Brush)new BrushConverter().ConvertFrom("#8ca2ff")
            },

            new ColumnSeries
            {
                Title = congregationData.ProgramUI.WeekendMeeting,
                Values = weekendValues,
                Fill = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
            }
        };

        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = 740,
            Height = 320,
            Series = series,
            LegendLocation = LegendLocation.Bottom,
            AxisX = new AxesCollection
            {
                new Axis
                {
                    // A 20 degree tilt keeps adjacent date labels from overlapping. Separator Step
                    // 1 asks for a label at every column, and StrokeThickness 0 hides the vertical
                    // grid lines.
                    LabelsRotation = 20,
                    Labels = labels,
                    Position = AxisPosition.LeftBottom,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#52575C"),
                    FontSize = 12,

                    Separator = new Separator
                    {
                        StrokeThickness = 0,
                        Step = 1
                    }
                }
            },

            AxisY = new AxesCollection
            {
                new Axis
                {
                    FontSize = 14,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#52575C")
                }
            }
        };

        // The chart is never placed in a window, so this Measure/Arrange pass inside a Viewbox,
        // the forced Update and UpdateLayout are what give it its ActualWidth, ActualHeight and
        // drawn series. RenderToPng sizes its bitmap from those two values, so this sequence must
        // run before it.
        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Draws one column series of midweek attendance over two service years, one column per record.
    /// A schoolYear of Y covers dates from 1 September of Y−2 up to, but not including, 1 September
    /// of Y.
    /// </summary>
    public byte[] RenderMidweekAttendanceChart(MeetingAttendanceType attendanceType, OtherGroup group, int schoolYear)
    {
        var year = schoolYear;
        var languageGroup = group;
        var width = 730.0;
        var height = 480.0;
        var labelsRotation = 20.0;
        var values = new ChartValues<double>();
        var labels = new List<string>();

        // The group test matches records whose LanguageGroupID equals the group's ID. When group
        // is null it matches -2 instead.
        var records = from record in congregationData.MeetingAttendanceRecords
                      where record.Date.Date >= new DateTime(year - 2, 9, 1) && record.Date.Date < new DateTime(year, 9, 1) && record.LanguageGroupID == (languageGroup?.ID ?? -2)
                      orderby record.Date.Date
                      select record;

        foreach (var record in records)
        {
            // Workbook adds in-person and online averages, and In_Person takes the in-person
            // average alone. Any other attendance type falls through to the online average alone.
            // Each value is rounded to the even neighbour on a midpoint.
            if (attendanceType == MeetingAttendanceType.Workbook)
            {
                values.Add(Math.Round(record.AverageMidweek.GetValueOrDefault() + record.AverageMidweekOnline.GetValueOrDefault()));
            }
            else if (attendanceType == MeetingAttendanceType.In_Person)
            {
                values.Add(Math.Round(record.AverageMidweek.GetValueOrDefault()));
            }
            else
            {
                values.Add(Math.Round(record.AverageMidweekOnline.GetValueOrDefault()));
            }

            labels.Add(record.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
        }

        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                Title = congregationData.ProgramUI.MidweekMeeting,
                Values = values,
                Fill = (Brush)new BrushConverter().ConvertFrom("#8ca2ff")
            }
        };

        // LegendLocation None means the series title does not appear in the image. The Y axis is
        // left to LiveCharts defaults.
        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = width,
            Height = height,
            Series = series,
            LegendLocation = LegendLocation.None,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = labelsRotation,
                    Labels = labels,
                    Position = AxisPosition.LeftBottom,

                    Separator = new Separator
                    {
                        Step = 1
                    }
                }
            }
        };

        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Does the same as RenderMidweekAttendanceChart, but reads the weekend averages and uses the
    /// weekend title and colour. It covers the same two-year window and applies the same group
    /// test.
    /// </summary>
    public byte[] RenderWeekendAttendanceChart(MeetingAttendanceType attendanceType, OtherGroup group, int schoolYear)
    {
        var year = schoolYear;
        var languageGroup = group;
        var width = 730.0;
        var height = 480.0;
        var labelsRotation = 20.0;
        var values = new ChartValues<double>();
        var labels = new List<string>();

        var records = from record in congregationData.MeetingAttendanceRecords
                      where record.Date.Date >= new DateTime(year - 2, 9, 1) && record.Date.Date < new DateTime(year, 9, 1) && record.LanguageGroupID == (languageGroup?.ID ?? -2)
                      orderby record.Date.Date
                      select record;

        foreach (var record in records)
        {
            // The attendanceType cases are the same as for midweek: Workbook is the sum, In_Person
            // is in-person only, and any other type is online only.
            if (attendanceType == MeetingAttendanceType.Workbook)
            {
                values.Add(Math.Round(record.AverageWeekend.GetValueOrDefault() + record.AverageWeekendOnline.GetValueOrDefault()));
            }
            else if (attendanceType == MeetingAttendanceType.In_Person)
            {
                values.Add(Math.Round(record.AverageWeekend.GetValueOrDefault()));
            }
            else
            {
                values.Add(Math.Round(record.AverageWeekendOnline.GetValueOrDefault()));
            }

            labels.Add(record.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
        }

        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                Title = congregationData.ProgramUI.WeekendMeeting,
                Values = values,
                Fill = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
            }
        };

        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = width,
            Height = height,
            Series = series,
            LegendLocation = LegendLocation.None,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = labelsRotation,
                    Labels = labels,
                    Position = AxisPosition.LeftBottom,

                    Separator = new Separator
                    {
                        Step = 1
                    }
                }
            }
        };

        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Plots three column series of Bible studies over 13 monthly points ending at the reference
    /// month. It returns an empty array when month is DateTime.MinValue.
    /// </summary>
    public byte[] RenderBibleStudiesChart(DateTime month)
    {
        var filter = new SubmittedMonthFilter();
        filter.ReferenceDate = month;

        if (filter.ReferenceDate == DateTime.MinValue)
        {
            return Array.Empty<byte>();
        }

        var publisherStudies = new ChartValues<double>();
        var pioneerStudies = new ChartValues<double>();
        var totalStudies = new ChartValues<double>();
        var labels = new List<string>();

        // A reference month that has no submitted report dated its first day is stepped back one
        // month. The chart then ends on a month that has data.
        if (!congregationData.CongregationFieldServiceReports.Any(filter.IsSubmittedInMonth))
        {
            filter.ReferenceDate = filter.ReferenceDate.AddMonths(-1);
        }

        var monthFilter = new ServiceMonthFilter();
        // Starting 12 months back and looping while the date is not past the reference gives 12
        // steps plus the end point, so 13 labels.
        monthFilter.ReferenceMonth = filter.ReferenceDate.AddMonths(-12);

        while (monthFilter.ReferenceMonth <= filter.ReferenceDate)
        {
            // A report is found only if its date falls on exactly the same calendar day as the
            // stepped ReferenceMonth and it is submitted. FirstOrDefault takes the first such
            // report.
            var report = congregationData.CongregationFieldServiceReports.FirstOrDefault(monthFilter.IsSubmittedOnMonth);

            if (report != null)
            {
                // The publisher figure adds publishers and auxiliary pioneers. The pioneer figure
                // adds regular pioneers, special pioneers and field missionaries. The total is
                // read from the report rather than summed here.
                publisherStudies.Add(report.PublishersBibleStudies + report.AuxiliaryPioneersBibleStudies);
                pioneerStudies.Add(report.RegularPioneersBibleStudies + report.SpecialPioneersBibleStudies +
                                   report.FieldMissionariesBibleStudies);
                totalStudies.Add(report.TotalBibleStudies);
            }
            else
            {
                // NaN placeholders for a month with no report keep every series the same length as
                // labels, so later months stay under their own labels.
                publisherStudies.Add(double.NaN);
                pioneerStudies.Add(double.NaN);
                totalStudies.Add(double.NaN);
            }

            labels.Add(monthFilter.ReferenceMonth.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
            monthFilter.ReferenceMonth = monthFilter.ReferenceMonth.AddMonths(1);
        }

        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                // Each title joins the localized Bible studies word, a category word and a colon,
                // and the bottom legend shows it.
                Title = congregationData.CongregationLanguageUI.BibleStudies + " " + congregationData.CongregationLanguageUI.Publishers +
                        ":",
                Values = publisherStudies,
                Fill = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
            },

            new ColumnSeries
            {
                Title = congregationData.CongregationLanguageUI.BibleStudies + " " + congregationData.CongregationLanguageUI.AllPioneers +
                        ":",
                Values = pioneerStudies,
                Fill = (Brush)new BrushConverter().ConvertFrom("#4362FF")
            },

            new ColumnSeries
            {
                Title = congregationData.CongregationLanguageUI.BibleStudies + " " + congregationData.CongregationLanguageUI.Total + ":",
                Values = totalStudies,
                Fill = Brushes.Black
            }
        };

        // Unlike the attendance charts, the X axis sets no Position and neither axis sets a
        // Foreground, so both use LiveCharts defaults.
        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = 740,
            Height = 320,
            Series = series,
            LegendLocation = LegendLocation.Bottom,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = 20,
                    Labels = labels,
                    FontSize = 12,

                    Separator = new Separator
                    {
                        StrokeThickness = 0,
                        Step = 1
                    }
                }
            },

            AxisY = new AxesCollection { new Axis { FontSize = 14 } }
        };
        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Plots average hours per auxiliary pioneer and their Bible study count over 13 monthly
    /// points. It returns an empty array when month is DateTime.MinValue. Setting compact shrinks
    /// the image from 740×340 to 650×280 and lays the labels flat.
    /// </summary>
    public byte[] RenderAuxiliaryPioneerHoursChart(DateTime month, bool compact)
    {
        var filter = new ReportMonthFilter();
        filter.MonthReference = month;

        if (filter.MonthReference == DateTime.MinValue)
        {
            return Array.Empty<byte>();
        }

        var width = 740.0;
        var height = 340.0;
        var labelsRotation = 20.0;

        if (compact)
        {
            width = 650.0;
            height = 280.0;
            labelsRotation = 0.0;
        }

        var hoursValues = new ChartValues<double>();
        var studiesValues = new ChartValues<double>();
        var labels = new List<string>();

        // A reference month that has no submitted report dated its first day is stepped back one
        // month, as in the Bible studies chart.
        if (!congregationData.CongregationFieldServiceReports.Any(filter.IsSubmittedInReferenceMonth))
        {
            filter.MonthReference = filter.MonthReference.AddMonths(-1);
        }

        var dayFilter = new ReportDayFilter();
        dayFilter.ReportDate = filter.MonthReference.AddMonths(-12);

        while (dayFilter.ReportDate <= filter.MonthReference)
        {
            var report = congregationData.CongregationFieldServiceReports.FirstOrDefault(dayFilter.IsReportOnDate);

            // The count check guards the division. Months with no report, or with zero auxiliary
            // pioneers, get NaN in both series.
            if (report != null && report.AuxiliaryPioneersCount > 0)
            {
                // The cast makes the division fractional: 100 hours over 3 pioneers gives about
                // 33.33, not 33.
                hoursValues.Add((double)report.AuxiliaryPioneersHours / report.AuxiliaryPioneersCount);
                studiesValues.Add(report.AuxiliaryPioneersBibleStudies);
            }
            else
            {
                hoursValues.Add(double.NaN);
                studiesValues.Add(double.NaN);
            }

            labels.Add(dayFilter.ReportDate.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
            dayFilter.ReportDate = dayFilter.ReportDate.AddMonths(1);
        }

        // The Bible studies axis takes its maximum from this value: 20 × 1.3 = 26.
        var maxValue = 20;
        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                // Hours are drawn as outlined columns with a transparent fill on axis 0. Studies
                // are a straight line, with LineSmoothness 0, on axis 1, which sits on the right.
                Values = hoursValues,
                ScalesYAt = 0,
                PointGeometry = null,
                Fill = Brushes.Transparent,
                StrokeThickness = 3,
                Stroke = (Brush)new BrushConverter().ConvertFrom("#8ca2ff")
            },

            new LineSeries
            {
                Values = studiesValues,
                ScalesYAt = 1,
                LineSmoothness = 0,
                PointGeometry = null,
                Fill = Brushes.Transparent,
                StrokeThickness = 3,
                Stroke = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
            }
        };

        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = width,
            Height = height,
            Series = series,
            LegendLocation = LegendLocation.None,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = labelsRotation,
                    Labels = labels,
                    FontSize = 12,

                    Separator = new Separator
                    {
                        StrokeThickness = 0,
                        Step = 1
                    }
                }
            },

            AxisY = new AxesCollection
            {
                new Axis
                {
                    // The hours axis is pinned to start at 0 and shows no horizontal grid lines.
                    // The studies axis caps its maximum at 26 and keeps its minimum automatic.
                    Title = congregationData.CongregationLanguageUI.Hours,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#101010"),
                    FontSize = 14,
                    MinValue = 0,

                    Separator = new Separator
                    {
                        StrokeThickness = 0
                    }
                },

                new Axis
                {
                    Title = congregationData.CongregationLanguageUI.BibleStudies + " " +
                            congregationData.CongregationLanguageUI.Total + ":",
                    MaxValue = maxValue * 1.3,
                    Position = AxisPosition.RightTop,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#C0E8F9"),
                    FontSize = 14
                }
            }
        };
        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Plots average hours per regular pioneer and their Bible study count over 13 monthly points
    /// ending at the reference month. Both are lines with smoothness 0.5. It returns an empty array
    /// when month is DateTime.MinValue, and compact shrinks the size the same way as for auxiliary
    /// pioneers.
    /// </summary>
    public byte[] RenderRegularPioneerHoursChart(DateTime month, bool compact)
    {
        var referenceMonth = month;

        if (referenceMonth == DateTime.MinValue)
        {
            return Array.Empty<byte>();
        }

        var width = 740.0;
        var height = 340.0;
        var labelsRotation = 20.0;
        var lineSmoothness = 0.5;

        if (compact)
        {
            width = 650.0;
            height = 280.0;
            labelsRotation = 0.0;
        }

        var hoursValues = new ChartValues<double>();
        var studiesValues = new ChartValues<double>();
        var labels = new List<string>();

        // Uses an inline lambda with the same test as SubmittedMonthFilter: a submitted report
        // dated the first of the reference month. If none exists, the chart ends one month
        // earlier.
        if (!congregationData.CongregationFieldServiceReports.Any(report =>
                report.Date.Date == new DateTime(referenceMonth.Year, referenceMonth.Month, 1) && report.Submitted))
        {
            referenceMonth = referenceMonth.AddMonths(-1);
        }

        var dateFilter = new ReportDateFilter();
        dateFilter.ReferenceDate = referenceMonth.AddMonths(-12);

        while (dateFilter.ReferenceDate <= referenceMonth)
        {
            var report = congregationData.CongregationFieldServiceReports.FirstOrDefault(dateFilter.IsSubmittedOnDate);

            // A zero regular pioneer count yields NaN in both series, which avoids a division by
            // zero. For example, 150 hours over 2 pioneers plots as 75.
            if (report != null && report.RegularPioneersCount > 0)
            {
                hoursValues.Add((double)report.RegularPioneersHours / report.RegularPioneersCount);
                studiesValues.Add(report.RegularPioneersBibleStudies);
            }
            else
            {
                hoursValues.Add(double.NaN);
                studiesValues.Add(double.NaN);
            }

            labels.Add(dateFilter.ReferenceDate.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
            dateFilter.ReferenceDate = dateFilter.ReferenceDate.AddMonths(1);
        }

        var series = new SeriesCollection
        {
            new LineSeries
            {
                Values = hoursValues,
                ScalesYAt = 0,
                LineSmoothness = lineSmoothness,
                PointGeometry = null,
                Fill = Brushes.Transparent,
                StrokeThickness = 3,
                Stroke = (Brush)new BrushConverter().ConvertFrom("#8ca2ff")
            },

            new LineSeries
            {
                Values = studiesValues,
                ScalesYAt = 1,
                LineSmoothness = lineSmoothness,
                PointGeometry = null,
                Fill = Brushes.Transparent,
                StrokeThickness = 3,
                Stroke = (Brush)new BrushConverter().ConvertFrom("#4362FF")
            }
        };

        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = width,
            Height = height,
            Series = series,
            LegendLocation = LegendLocation.None,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = labelsRotation,
                    Labels = labels,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#52575C"),
                    FontSize = 12,

                    Separator = new Separator
                    {
                        StrokeThickness = 0,
                        Step = 1
                    }
                }
            },

            AxisY = new AxesCollection
            {
                new Axis
                {
                    // The left axis holds hours, and the right axis holds studies with its grid
                    // lines hidden. Neither axis sets a fixed range.
                    Title = congregationData.CongregationLanguageUI.Hours,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#52575C"),
                    FontSize = 14
                },

                new Axis
                {
                    Title = congregationData.CongregationLanguageUI.BibleStudies + " " +
                            congregationData.CongregationLanguageUI.Total + ":",
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#101010"),
                    FontSize = 14,
                    Position = AxisPosition.RightTop,

                    Separator = new Separator
                    {
                        StrokeThickness = 0
                    }
                }
            }
        };
        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Charts territory completion month by month, from the first of the current month one year ago
    /// through the current month, which gives 13 points. Each month shows the number of assignments
    /// completed in it as a column and the running percentage of distinct territories completed as
    /// a line.
    /// </summary>
    public byte[] RenderTerritoryCompletionChart()
    {
        var filter = new CompletedInMonthFilter();
        var width = 730.0;
        var height = 480.0;
        var labelsRotation = 20.0;
        var completedCounts = new ChartValues<double>();
        var completedPercentages = new ChartValues<double>();
        var labels = new List<string>();
        var now = DateTime.Now;

        var yearAgo = now.AddYears(-1);

        // This list grows across loop passes and never resets, which makes the percentage
        // cumulative. A territory completed in several months counts once.
        var completedTerritoryIds = new List<int>();
        filter.MonthStart = new DateTime(yearAgo.Year, yearAgo.Month, 1);

        // The first day of each month is compared with the current time, so the current month is
        // always included.
        while (filter.MonthStart <= DateTime.Now)
        {
            var assignments = from assignment in congregationData.TerritoryAssignmentsList
                              where filter.IsCompletedInMonth(assignment)
                              select assignment;

            foreach (var assignment in assignments)
            {
                if (!completedTerritoryIds.Contains(assignment.TerritoryID))
                {
                    completedTerritoryIds.Add(assignment.TerritoryID);
                }
            }

            // A running share: 10 distinct territories out of 40 gives 10 / 40 × 100 = 25. An
            // empty TerritoriesList makes this a floating-point division by zero, which gives NaN
            // or infinity rather than an exception.
            completedPercentages.Add((double)completedTerritoryIds.Count / congregationData.TerritoriesList.Count * 100);
            // Unlike the percentage, this counts every completed assignment in the month, so two
            // completions of one territory count as 2.
            completedCounts.Add(congregationData.TerritoryAssignmentsList.Count(filter.IsCompletedInMonthForCount));
            labels.Add(filter.MonthStart.Date.ToString("d/M/yy", congregationData.CongregationLanguageCultureInfo));
            filter.MonthStart = filter.MonthStart.AddMonths(1);
        }

        var series = new SeriesCollection
        {
            new ColumnSeries
            {
                Title = congregationData.ProgramUI.TerritoriesCompleted,
                Values = completedCounts,
                ScalesYAt = 0,
                Fill = (Brush)new BrushConverter().ConvertFrom("#8ca2ff")
            },

            new LineSeries
            {
                Title = congregationData.ProgramUI.PercentageCompleted,
                Values = completedPercentages,
                ScalesYAt = 1,
                LineSmoothness = 0,
                Fill = Brushes.Transparent,
                StrokeThickness = 3,
                Stroke = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
            }
        };

        var chart = new CartesianChart
        {
            DisableAnimations = true,
            Background = Brushes.White,
            Width = width,
            Height = height,
            Series = series,
            LegendLocation = LegendLocation.Bottom,

            AxisX = new AxesCollection
            {
                new Axis
                {
                    LabelsRotation = labelsRotation,
                    Labels = labels,
                    Position = AxisPosition.LeftBottom,

                    Separator = new Separator
                    {
                        Step = 1
                    }
                }
            },

            AxisY = new AxesCollection
            {
                new Axis
                {
                    // The count axis starts at 0, uses the column colour for its text and hides
                    // its grid lines.
                    MinValue = 0,
                    Title = congregationData.ProgramUI.TerritoriesCompleted,
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#8ca2ff"),

                    Separator = new Separator
                    {
                        StrokeThickness = 0
                    }
                },

                new Axis
                {
                    MinValue = 0,
                    MaxValue = 105,
                    Title = "%",
                    Foreground = (Brush)new BrushConverter().ConvertFrom("#C0E8F9"),
                    Position = AxisPosition.RightTop,

                    Sections = new SectionsCollection
                    {
                        new AxisSection
                        {
                            // A section at 100 draws a horizontal line in the line colour.
                            // MaxValue 105 keeps that line just below the top edge.
                            Value = 100,
                            Fill = Brushes.Transparent,
                            StrokeThickness = 3,
                            Stroke = (Brush)new BrushConverter().ConvertFrom("#C0E8F9")
                        }
                    }
                }
            }
        };

        var viewbox = new Viewbox { Child = chart };
        viewbox.Measure(chart.RenderSize);
        viewbox.Arrange(new Rect(new Point(0, 0), chart.RenderSize));
        chart.Update(true, true);
        viewbox.UpdateLayout();
        return RenderToPng(chart);
    }

    /// <summary>
    /// Renders an element that has already been laid out into a 32-bit premultiplied-alpha bitmap
    /// at 96 DPI, so one pixel matches one device-independent unit. It then encodes that bitmap as
    /// a single PNG frame. ActualWidth and ActualHeight are truncated to whole pixels, so 740.6
    /// becomes 740.
    /// </summary>
    public byte[] RenderToPng(FrameworkElement element)
    {
        var encoder = new PngBitmapEncoder();
        var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(element);
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        var stream = new MemoryStream();

        try
        {
            encoder.Save(stream);
            // ToArray copies the encoded bytes out of the stream, so the returned array stays
            // valid after the finally block disposes the stream.
            return stream.ToArray();
        }
        finally
        {
            ((IDisposable)stream).Dispose();
        }
    }

    /// <summary>
    /// Matches a submitted report dated the first day of ReferenceDate's month. The time of day is
    /// ignored on the report side.
    /// </summary>
    private sealed class SubmittedMonthFilter
    {
        public DateTime ReferenceDate;

        internal bool IsSubmittedInMonth(CongregationFieldServiceReport report)
        {
            return report.Date.Date == new DateTime(ReferenceDate.Year, ReferenceDate.Month, 1) && report.Submitted;
        }
    }

    /// <summary>
    /// Matches a submitted report whose calendar day equals ReferenceDate's calendar day exactly.
    /// The regular pioneer loop steps this date by one month at a time.
    /// </summary>
    private sealed class ReportDateFilter
    {
        public DateTime ReferenceDate;

        internal bool IsSubmittedOnDate(CongregationFieldServiceReport report)
        {
            return report.Date.Date == ReferenceDate.Date && report.Submitted;
        }
    }

    /// <summary>
    /// Accepts records of the chosen group, or of ID -2 when Group is null. A record must be dated
    /// on or after the moment 13 months before now and strictly before the date one month ago. The
    /// lower bound keeps the current time of day, so a record on that first day itself falls
    /// outside.
    /// </summary>
    private sealed class RecentGroupFilter
    {
        public OtherGroup Group;

        internal bool IsRecentGroupRecord(MeetingAttendanceRecord record)
        {
            return record.Date.Date >= DateTime.Now.AddMonths(-13) && record.Date.Date < DateTime.Now.AddMonths(-1).Date && record.LanguageGroupID == (Group?.ID ?? -2);
        }
    }

    /// <summary>
    /// Matches a submitted report on exactly ReportDate's calendar day. The auxiliary pioneer loop
    /// moves ReportDate one month at a time.
    /// </summary>
    private sealed class ReportDayFilter
    {
        public DateTime ReportDate;

        internal bool IsReportOnDate(CongregationFieldServiceReport report)
        {
            return report.Date.Date == ReportDate.Date && report.Submitted;
        }
    }

    /// <summary>
    /// Matches a submitted report on exactly ReferenceMonth's calendar day. The Bible studies loop
    /// moves ReferenceMonth one month at a time.
    /// </summary>
    private sealed class ServiceMonthFilter
    {
        public DateTime ReferenceMonth;

        internal bool IsSubmittedOnMonth(CongregationFieldServiceReport report)
        {
            return report.Date.Date == ReferenceMonth.Date && report.Submitted;
        }
    }

    /// <summary>
    /// Tests whether an assignment was completed in the half-open range from MonthStart up to the
    /// same day a month later. An assignment without a DateCompleted never matches.
    /// </summary>
    private sealed class CompletedInMonthFilter
    {
        public DateTime MonthStart;

        /// <summary>
        /// Feeds the distinct territory list that the cumulative percentage is built from.
        /// </summary>
        internal bool IsCompletedInMonth(TerritoryAssignment assignment)
        {
            if (assignment.DateCompleted != null)
            {
                return assignment.DateCompleted.Value.Date >= MonthStart.Date && assignment.DateCompleted.Value.Date < MonthStart.AddMonths(1).Date;
            }

            return false;
        }

        /// <summary>
        /// Applies the same range test as IsCompletedInMonth, but the territory chart uses it to
        /// count every completed assignment in the month.
        /// </summary>
        internal bool IsCompletedInMonthForCount(TerritoryAssignment assignment)
        {
            if (assignment.DateCompleted != null)
            {
                return assignment.DateCompleted.Value.Date >= MonthStart.Date && assignment.DateCompleted.Value.Date < MonthStart.AddMonths(1).Date;
            }

            return false;
        }
    }

    /// <summary>
    /// Matches a submitted report dated the first day of MonthReference's month. The auxiliary
    /// pioneer chart uses it to decide whether to step its end month back by one.
    /// </summary>
    private sealed class ReportMonthFilter
    {
        public DateTime MonthReference;

        internal bool IsSubmittedInReferenceMonth(CongregationFieldServiceReport report)
        {
            return report.Date.Date == new DateTime(MonthReference.Year, MonthReference.Month, 1) && report.Submitted;
        }
    }
}
