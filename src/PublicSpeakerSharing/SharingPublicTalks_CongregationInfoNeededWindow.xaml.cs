using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Tells the user that the congregation information is needed before public talks are shared.
    /// </summary>
    public partial class SharingPublicTalks_CongregationInfoNeededWindow : Window
    {
        public SharingPublicTalks_CongregationInfoNeededWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
