/*
 * Declares a user control whose code only loads its markup.
 */
namespace PublicSpeakerSharing {
    public sealed partial class EmptyUserControlB : System.Windows.Controls.UserControl {
        
        public EmptyUserControlB() {
            InitializeComponent();
        }
    }
}
