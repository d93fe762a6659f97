using PublicSpeakerSharing;
using System;
using System.Windows;

namespace NWS_Desktop.Views.SharingViews
{
    /// <summary>
    /// Interaction logic for ScheduleTicketsRemovalOptionView.xaml
    /// </summary>
    public partial class ScheduleTicketsRemovalOptionView : Window
    {
        public ScheduleTicketsRemovalOptionView(int dayOfWeek, DateTime earliestDate, DateTime latestDate)
        {
            InitializeComponent();
            DateRangeText.Text = earliestDate.ToShortDateString() + " - " + latestDate.ToShortDateString();
        }

        public RemoveTicketsOnceOptions RemoveTicketsOnceDesired =>
            HaveNotYetRadio.IsChecked == true ? RemoveTicketsOnceOptions.HaveNotYet : RemoveTicketsOnceOptions.AutomaticPastElementsRemovedAfterXDate;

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
