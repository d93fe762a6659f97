using System.Windows;

namespace NWS_Desktop.Views.PersonsViews
{
    /// <summary>
    /// Interaction logic for PersonSelectEmergencyContactView.xaml
    /// </summary>
    public partial class PersonSelectEmergencyContactView : Window
    {
        public PersonSelectEmergencyContactView()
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
