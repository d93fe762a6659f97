using System.Windows;

namespace NWS_Desktop.Views.CongregationViews
{
    /// <summary>
    /// Interaction logic for CongregationDeleteView.xaml
    /// </summary>
    public partial class CongregationDeleteView : Window
    {
        public CongregationDeleteView()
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
