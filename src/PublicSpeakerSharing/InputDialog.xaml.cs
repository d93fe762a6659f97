using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the selected territory address.
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
