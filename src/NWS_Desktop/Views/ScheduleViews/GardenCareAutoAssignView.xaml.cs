using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for GardenCareAutoAssignView.xaml
    /// </summary>
    public partial class GardenCareAutoAssignView : Window
    {
        public GardenCareAutoAssignView()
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
