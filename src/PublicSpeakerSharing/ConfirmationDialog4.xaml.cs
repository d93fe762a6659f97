using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks the user for feedback on start.
    /// </summary>
    public partial class ConfirmationDialog4 : Window
    {
        public ConfirmationDialog4()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
