using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the code that resets the user access.
    /// </summary>
    public partial class ResetAccessCodeDialog : Window
    {
        public ResetAccessCodeDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
