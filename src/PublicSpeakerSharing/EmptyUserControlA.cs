/*
 * Declares a user control whose code only loads its markup.
 */
namespace PublicSpeakerSharing {
    public sealed partial class EmptyUserControlA : System.Windows.Controls.UserControl {
        
        public EmptyUserControlA() {
            InitializeComponent();
        }
    }
}
