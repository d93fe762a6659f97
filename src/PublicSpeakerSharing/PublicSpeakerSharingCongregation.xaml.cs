using System.Windows;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the information a circuit shares about a congregation.
    /// </summary>
    public partial class PublicSpeakerSharingCongregation : Window
    {
        public PublicSpeakerSharingCongregation(object congregationInformation, PublicSpeakerCongregation publicSpeakerCongregation)
        {
            InitializeComponent();
            InformationContent.Content = congregationInformation;
            CongregationContent.Content = publicSpeakerCongregation;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
