using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows a warning: a description and the message under it.
    /// </summary>
    public partial class WarningDialog : Window
    {
        public WarningDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
