using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Tells the user that the saved file could not be opened.
    /// </summary>
    public partial class SavedSuccessfullyNotFoundWindow : Window
    {
        public SavedSuccessfullyNotFoundWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
