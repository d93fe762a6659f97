/*
 * Code-behind for a view that only loads its XAML content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing {
    public sealed partial class ReservedView : UserControl {
        public ReservedView() {
            InitializeComponent();
        }
    }
}
