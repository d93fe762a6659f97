using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The field service schedule screen: the week's meetings of FieldServiceScheduleViewModel2.</summary>
    public partial class FieldServiceScheduleView : UserControl
    {
        public FieldServiceScheduleView()
        {
            InitializeComponent();
        }
    }
}
