using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before data is imported.
    /// </summary>
    public partial class PromptDialog3 : Window
    {
        public PromptDialog3()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
