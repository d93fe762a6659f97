using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Updates the public talk of the selected weekend.
    /// </summary>
    public partial class UpdatePublicSpeakerTalkWindow : Window
    {
        public UpdatePublicSpeakerTalkWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
