using System.Windows;

namespace NWS_Desktop.Views.MeViews
{
    /// <summary>
    /// Interaction logic for RegistrationLimitedFinancialMeansView.xaml
    /// </summary>
    public partial class RegistrationLimitedFinancialMeansView : Window
    {
        public RegistrationLimitedFinancialMeansView()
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
