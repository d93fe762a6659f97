/*
 * Code-behind for a user control that only loads its markup.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class SpacerView : UserControl
    {
        public SpacerView()
        {
            InitializeComponent();
        }
    }
}
