using System.Windows;

namespace NWS_Desktop.Views.MeViews
{
    /// <summary>
    /// Interaction logic for RegistrationPurchaseConfirmView.xaml
    /// </summary>
    public partial class RegistrationPurchaseConfirmView : Window
    {
        public RegistrationPurchaseConfirmView()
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
