/*
 * User control with no logic of its own; InitializeComponent loads its markup-defined content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class SharedDataTypePanel : UserControl
    {
        public SharedDataTypePanel()
        {
            this.InitializeComponent();
        }
    }
}
