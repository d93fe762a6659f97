using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class DashboardShiftManagerView : UserControl
    {
        public DashboardShiftManagerView()
        {
            InitializeComponent();
        }
    }
}
