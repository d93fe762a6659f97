using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class MidweekScheduleView : UserControl
    {
        public MidweekScheduleView()
        {
            InitializeComponent();
        }
    }
}
