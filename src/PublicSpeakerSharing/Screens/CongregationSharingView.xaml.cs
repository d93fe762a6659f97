using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class CongregationSharingView : UserControl
    {
        public CongregationSharingView()
        {
            InitializeComponent();
        }
    }
}
