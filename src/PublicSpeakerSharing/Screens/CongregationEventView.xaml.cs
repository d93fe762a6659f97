using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the CongregationEventViewModel screen; all logic stands in the view model.
    /// </summary>
    public partial class CongregationEventView : UserControl
    {
        public CongregationEventView()
        {
            InitializeComponent();
        }
    }
}
