using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class CongregationResponsibilitiesView : UserControl
    {
        public CongregationResponsibilitiesView()
        {
            InitializeComponent();
        }
    }
}
