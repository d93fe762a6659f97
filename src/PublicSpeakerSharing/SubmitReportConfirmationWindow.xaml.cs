using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the congregation report is submitted.
    /// </summary>
    public partial class SubmitReportConfirmationWindow : Window
    {
        public SubmitReportConfirmationWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
