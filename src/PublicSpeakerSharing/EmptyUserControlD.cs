/*
 * Declares a user control whose code only loads its markup.
 */
namespace PublicSpeakerSharing {
    public sealed partial class EmptyUserControlD : System.Windows.Controls.UserControl {
        
        public EmptyUserControlD() {
            InitializeComponent();
        }
    }
}
