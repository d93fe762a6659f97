using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the automatic backup is restored.
    /// </summary>
    public partial class RestoreConfirmDialog : Window
    {
        public RestoreConfirmDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
