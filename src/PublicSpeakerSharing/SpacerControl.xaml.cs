using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for SpacerControl.xaml
    /// </summary>
    public sealed partial class SpacerControl : UserControl
    {
        /// <summary>
        /// The markup holds only an empty Grid; this control only occupies space.
        /// </summary>
        public SpacerControl()
        {
            InitializeComponent();
        }
    }
}
