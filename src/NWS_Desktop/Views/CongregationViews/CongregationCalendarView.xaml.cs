/*
 * Fits a calendar's height to this view and calls its DrawDays after option changes. After the
 * first Loaded it sets the height, then recomputes it on every resize and after the calendar
 * captures the mouse. The height goes to a view model reached through DataContext, which must be a
 * MainViewModel.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.Views.CongregationViews
{
    public partial class CongregationCalendarView : UserControl
    {
        public CongregationCalendarView()
        {
            InitializeComponent();
            Loaded += MyLoadedRoutedEventHandler;
        }

        private void MyLoadedRoutedEventHandler(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first keeps these handlers from being attached again if Loaded fires
            // more than once.
            Loaded -= MyLoadedRoutedEventHandler;
            AdjustCalendarHeight();
            SizeChanged += UserControl_SizeChanged;
            Calendar.GotMouseCapture += Calendar_MouseDown;
        }

        private void UserControl_SizeChanged(object sender, RoutedEventArgs e)
        {
            AdjustCalendarHeight();
        }

        private async void Calendar_MouseDown(object sender, EventArgs e)
        {
            // Waiting 100 ms lets the click be processed before CurrentDate is read.
            await Task.Delay(100);
            AdjustCalendarHeight();
        }

        private void AdjustCalendarHeight()
        {
            // Months of five or fewer week rows get ActualHeight times 1.154, and six-row months
            // get ActualHeight minus 10. For example, a height of 500 gives 577 or 490.
            if (GetWeekRows(Calendar.CurrentDate.Year, Calendar.CurrentDate.Month) <= 5)
            {
                ((PublicSpeakerSharing.MainViewModel)DataContext).CongregationCalendarViewModel.CalendarHeight = (int)(ActualHeight * 1.154);
            }
            else
            {
                ((PublicSpeakerSharing.MainViewModel)DataContext).CongregationCalendarViewModel.CalendarHeight = (int)ActualHeight - 10;
            }
        }

        public int GetWeekRows(int year, int month)
        {
            DateTime startDate = new(year, month, 1);
            DateTime endDate = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);

            System.Globalization.Calendar calendar = Thread.CurrentThread.CurrentCulture.Calendar;
            // Weeks start on Monday, so a 31-day month beginning on a Sunday spans 6 rows.
            int endWeek = calendar.GetWeekOfYear(endDate, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            int startWeek = calendar.GetWeekOfYear(startDate, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            return endWeek - startWeek + 1;
        }

        private async void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            // Same 100 ms delay before DrawDays is called.
            await Task.Delay(100);
            Calendar.DrawDays();
        }

        private async void ComboBoxAdv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await Task.Delay(100);
            Calendar.DrawDays();
        }
    }
}
