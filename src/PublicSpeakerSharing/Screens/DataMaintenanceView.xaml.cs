using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class DataMaintenanceView : UserControl
    {
        public DataMaintenanceView()
        {
            InitializeComponent();
        }
    }
}
