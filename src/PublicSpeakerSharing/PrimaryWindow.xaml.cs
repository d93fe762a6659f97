using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the notification e-mail message.
    /// </summary>
    public partial class PrimaryWindow : Window
    {
        public PrimaryWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
