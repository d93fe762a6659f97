using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class CongregationView : UserControl
    {
        public CongregationView()
        {
            InitializeComponent();
        }
    }
}
