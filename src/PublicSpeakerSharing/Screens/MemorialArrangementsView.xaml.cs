using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>The memorial arrangements screen of MemorialArrangementsViewModel.</summary>
    public partial class MemorialArrangementsView : UserControl
    {
        public MemorialArrangementsView()
        {
            InitializeComponent();
        }
    }
}
