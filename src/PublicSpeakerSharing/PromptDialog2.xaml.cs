using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the data file to import.
    /// </summary>
    public partial class PromptDialog2 : Window
    {
        public PromptDialog2()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
