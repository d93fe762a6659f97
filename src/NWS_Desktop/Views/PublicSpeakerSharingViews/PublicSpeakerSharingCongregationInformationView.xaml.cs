using System.Windows;

namespace NWS_Desktop.Views.PublicSpeakerSharingViews
{
    /// <summary>
    /// Interaction logic for PublicSpeakerSharingCongregationInformationView.xaml
    /// </summary>
    public partial class PublicSpeakerSharingCongregationInformationView : Window
    {
        public PublicSpeakerSharingCongregationInformationView()
        {
            InitializeComponent();
        }
    }
}
