using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the selected task.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
