using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Sends a beta test report.
    /// </summary>
    public partial class ConfirmDialog7 : Window
    {
        public ConfirmDialog7()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
