using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for ProgramInactivityWarningView.xaml
    /// </summary>
    public partial class ProgramInactivityWarningView : Window
    {
        public ProgramInactivityWarningView()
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
