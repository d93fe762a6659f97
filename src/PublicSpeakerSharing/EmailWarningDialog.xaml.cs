using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Warns about the e-mail settings before they are saved.
    /// </summary>
    public partial class EmailWarningDialog : Window
    {
        public EmailWarningDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
