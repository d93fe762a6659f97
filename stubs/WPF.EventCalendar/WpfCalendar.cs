// Stand-in for the WPF.EventCalendar library: a date picker calendar over the WPF Calendar.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WPF.EventCalendar
{
    public enum WeekHeaderStyle
    {
        Short2Letters,
    }

    /// <summary>
    /// Shows a WPF Calendar: FocusedDate is the month shown and IsMultiSelectMode lets several
    /// dates be chosen. The other settings are held as given.
    /// </summary>
    public class WpfCalendar : UserControl
    {
        private readonly Calendar calendar = new Calendar();

        public WpfCalendar()
        {
            Content = calendar;
        }

        public DateTime FocusedDate
        {
            get => calendar.DisplayDate;
            set => calendar.DisplayDate = value;
        }

        public bool IsMultiSelectMode
        {
            get => calendar.SelectionMode == CalendarSelectionMode.MultipleRange;
            set => calendar.SelectionMode = value ? CalendarSelectionMode.MultipleRange : CalendarSelectionMode.SingleDate;
        }

        public bool EnableMonthControl { get; set; }

        public HorizontalAlignment YearAndMonthControlPosition { get; set; }

        public WeekHeaderStyle CalendarWeekHeaderStyle { get; set; }

        public bool SelectNextAfterClick { get; set; }

        public object NowButtonContent { get; set; }

        public object TodayButtonContent { get; set; }

        public IList<DateTime> BoldAdditionalDates { get; set; }

        public IList<DateTime> SelectedDates { get; set; }
    }
}
