using System.Windows;

namespace NWS_Desktop.Views.CongregationSharingViews
{
    /// <summary>
    /// Interaction logic for CongregationSharingPullView.xaml
    /// </summary>
    public partial class CongregationSharingPullView : Window
    {
        public CongregationSharingPullView()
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
