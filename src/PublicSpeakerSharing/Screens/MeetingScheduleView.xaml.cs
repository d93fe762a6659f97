using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class MeetingScheduleView : UserControl
    {
        public MeetingScheduleView()
        {
            InitializeComponent();
        }
    }
}
