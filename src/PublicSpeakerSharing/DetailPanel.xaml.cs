using System.Windows.Controls;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for DetailPanel.xaml
    /// </summary>
    public sealed partial class DetailPanel : UserControl
    {
        public DetailPanel()
        {
            // Builds the six detail boxes declared in XAML.
            InitializeComponent();
        }
    }
}
