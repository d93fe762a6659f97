using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to export the neighbouring congregations and their speakers.
    /// </summary>
    public partial class ConfirmationDialog : Window
    {
        public ConfirmationDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
