using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for PublicTalksLocalAssignmentsAutoAssignView.xaml
    /// </summary>
    public partial class PublicTalksLocalAssignmentsAutoAssignView : Window
    {
        public PublicTalksLocalAssignmentsAutoAssignView()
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
