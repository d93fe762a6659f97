using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the sender of the e-mails.
    /// </summary>
    public partial class SenderSettingsDialog : Window
    {
        public SenderSettingsDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
