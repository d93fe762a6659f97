using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the reminder to send in a quick step.
    /// </summary>
    public partial class QuickStepOptionsWindow : Window
    {
        public QuickStepOptionsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
