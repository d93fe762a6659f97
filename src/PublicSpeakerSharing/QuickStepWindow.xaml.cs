using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the month for a quick step.
    /// </summary>
    public partial class QuickStepWindow : Window
    {
        public QuickStepWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
