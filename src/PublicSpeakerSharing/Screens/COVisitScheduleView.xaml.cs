using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The circuit overseer visit screen of COVisitScheduleViewModel.</summary>
    public partial class COVisitScheduleView : UserControl
    {
        public COVisitScheduleView()
        {
            InitializeComponent();
        }
    }
}
