using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Manages the field service locations.
    /// </summary>
    public partial class TextEntryDialog : Window
    {
        public TextEntryDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
