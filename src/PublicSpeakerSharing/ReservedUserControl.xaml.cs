/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing {
    public sealed partial class ReservedUserControl : UserControl {
        public ReservedUserControl() {
            InitializeComponent();
        }
    }
}
