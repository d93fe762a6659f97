using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the MeetingAttendanceViewModel screen; all logic stands in the view model.
    /// </summary>
    public partial class MeetingAttendanceView : UserControl
    {
        public MeetingAttendanceView()
        {
            InitializeComponent();
        }
    }
}
