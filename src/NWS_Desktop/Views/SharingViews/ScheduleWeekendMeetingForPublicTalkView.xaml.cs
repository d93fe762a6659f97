using System;
using System.Windows;

namespace NWS_Desktop.Views.SharingViews
{
    /// <summary>
    /// Interaction logic for ScheduleWeekendMeetingForPublicTalkView.xaml
    /// </summary>
    public partial class ScheduleWeekendMeetingForPublicTalkView : Window
    {
        public ScheduleWeekendMeetingForPublicTalkView(int dayOfWeek, DateTime scheduleDate, bool noMeeting)
        {
            InitializeComponent();
            ScheduleDateText.Text = scheduleDate.ToShortDateString();
            NewDatePicker.DisplayDate = scheduleDate;
            if (noMeeting)
            {
                NoMeetingText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads and writes the date picker, so a date set by the caller is shown and the picked
        /// one is returned; with no date picked it is DateTime.MinValue.
        /// </summary>
        public DateTime NewDate
        {
            get => NewDatePicker.SelectedDate ?? DateTime.MinValue;
            set => NewDatePicker.SelectedDate = value;
        }

        /// <summary>
        /// Setting DialogResult closes the window opened with ShowDialog; true is the confirmed
        /// answer, while Cancel or closing the window gives false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
