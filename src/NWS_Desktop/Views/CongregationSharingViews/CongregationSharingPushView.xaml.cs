using System.Windows;

namespace NWS_Desktop.Views.CongregationSharingViews
{
    /// <summary>
    /// Interaction logic for CongregationSharingPushView.xaml
    /// </summary>
    public partial class CongregationSharingPushView : Window
    {
        public CongregationSharingPushView()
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
