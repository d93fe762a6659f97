using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// The backup reminder at the start: OK backs up all data now.
    /// </summary>
    public partial class PasswordPromptWindow : Window
    {
        public PasswordPromptWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
