using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the weeks for a quick step.
    /// </summary>
    public partial class QuickStepDialog : Window
    {
        public QuickStepDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
