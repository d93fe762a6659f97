using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class MaintenanceScheduleView : UserControl
    {
        public MaintenanceScheduleView()
        {
            InitializeComponent();
        }
    }
}
