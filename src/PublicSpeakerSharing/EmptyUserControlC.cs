/*
 * Declares a user control whose code only loads its markup.
 */
namespace PublicSpeakerSharing {
    public sealed partial class EmptyUserControlC : System.Windows.Controls.UserControl {
        
        public EmptyUserControlC() {
            InitializeComponent();
        }
    }
}
