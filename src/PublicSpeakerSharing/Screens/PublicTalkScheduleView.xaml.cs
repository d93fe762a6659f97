using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The local public talks screen of PublicTalkScheduleViewModel.</summary>
    public partial class PublicTalkScheduleView : UserControl
    {
        public PublicTalkScheduleView()
        {
            InitializeComponent();
        }
    }
}
