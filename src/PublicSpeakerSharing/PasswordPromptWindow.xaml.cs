using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the password before a pending restore runs.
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
