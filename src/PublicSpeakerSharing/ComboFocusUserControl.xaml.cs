/*
 * Code-behind for a user control that moves keyboard focus into its category combo box once the
 * control has loaded.
 */
namespace PublicSpeakerSharing
{
    public sealed partial class ComboFocusUserControl
    {
        public ComboFocusUserControl()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, System.EventArgs e)
        {
            this.CategoryComboBox.Focus();
        }
    }
}
