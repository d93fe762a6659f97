using System.Windows;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for InfoDialog.xaml
    /// </summary>
    public sealed partial class InfoDialog : Window
    {
        public InfoDialog()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The OK button closes the dialog with a true result.
            DialogResult = true;
        }
    }
}
