using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the e-mail send log.
    /// </summary>
    public partial class SendLogWindow : Window
    {
        public SendLogWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
