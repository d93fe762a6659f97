using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class GardenCareScheduleView : UserControl
    {
        public GardenCareScheduleView()
        {
            InitializeComponent();
        }
    }
}
