using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class CongregationInformationView : UserControl
    {
        public CongregationInformationView()
        {
            InitializeComponent();
        }
    }
}
