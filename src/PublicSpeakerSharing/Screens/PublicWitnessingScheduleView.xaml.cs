using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The public witnessing schedule screen of PublicWitnessingScheduleViewModel.</summary>
    public partial class PublicWitnessingScheduleView : UserControl
    {
        public PublicWitnessingScheduleView()
        {
            InitializeComponent();
        }
    }
}
