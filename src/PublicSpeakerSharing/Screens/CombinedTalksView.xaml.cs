using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The combined public talks screen: local and away talks of the main view model.</summary>
    public partial class CombinedTalksView : UserControl
    {
        public CombinedTalksView()
        {
            InitializeComponent();
        }
    }
}
