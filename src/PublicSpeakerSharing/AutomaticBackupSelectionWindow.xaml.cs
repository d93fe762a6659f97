using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Lets the user pick one of the automatic backups.
    /// </summary>
    public partial class AutomaticBackupSelectionWindow : Window
    {
        public AutomaticBackupSelectionWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
