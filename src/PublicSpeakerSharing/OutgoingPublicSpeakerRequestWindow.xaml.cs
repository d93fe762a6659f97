using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits an outgoing public speaker request.
    /// </summary>
    public partial class OutgoingPublicSpeakerRequestWindow : Window
    {
        public OutgoingPublicSpeakerRequestWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
