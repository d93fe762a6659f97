using System.Windows;

namespace NWS_Desktop.Views.CongregationViews.ImportExport
{
    /// <summary>
    /// Interaction logic for window_myMeetingsCLMSchedule.xaml
    /// </summary>
    public partial class window_myMeetingsCLMSchedule : Window
    {
        public window_myMeetingsCLMSchedule()
        {
            InitializeComponent();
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
