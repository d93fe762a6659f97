using System.Windows;

namespace NWS_Desktop.Views.CongregationSharingViews
{
    /// <summary>
    /// Interaction logic for CongregationSharingAddSharedPersonView.xaml
    /// </summary>
    public partial class CongregationSharingAddSharedPersonView : Window
    {
        public CongregationSharingAddSharedPersonView()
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
