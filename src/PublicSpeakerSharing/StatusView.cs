/*
 * User control with no logic of its own; InitializeComponent loads its markup-defined content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class StatusView : UserControl
    {
        public StatusView()
        {
            this.InitializeComponent();
        }
    }
}
