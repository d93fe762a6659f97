using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for GardenCareSelectUserView.xaml
    /// </summary>
    public partial class GardenCareSelectUserView : Window
    {
        public GardenCareSelectUserView()
        {
            InitializeComponent();
            // The proportion comes from the garden care view, so the first column keeps the
            // width ratio of its calendar panel; zero leaves both columns equal.
            if (User_and_Partner_ColumnProportion > 0)
            {
                UserColumn.Width = new GridLength(User_and_Partner_ColumnProportion, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Star width of the first column against the second (which is 1), set by the garden care
        /// view from its own splitter.
        /// </summary>
        public static double User_and_Partner_ColumnProportion { get; set; }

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
