using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class CleaningScheduleView2 : UserControl
    {
        public CleaningScheduleView2()
        {
            InitializeComponent();
        }
    }
}
