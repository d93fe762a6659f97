using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the public talk e-mail to send in a quick step.
    /// </summary>
    public partial class PublicTalkQuickStepDialog : Window
    {
        public PublicTalkQuickStepDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
