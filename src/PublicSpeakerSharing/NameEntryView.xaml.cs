/*
 * Filters typing into InputBox. The space key is swallowed in PreviewKeyDown, and text input that
 * matches isalpha is marked handled, which keeps it out of the box.
 */
namespace PublicSpeakerSharing
{
    public sealed partial class NameEntryView : System.Windows.Controls.UserControl
    {
        public NameEntryView()
        {
            InitializeComponent();
        }

        private static readonly System.Text.RegularExpressions.Regex isalpha = new System.Text.RegularExpressions.Regex(StringResolver.GetString(-280731876));
        private void InputBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs ert)
        {
            // Spaces are blocked here because a TextBox does not raise PreviewTextInput for the
            // space key.
            ert.Handled = ert.Key == System.Windows.Input.Key.Space;
        }

        private void InputBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = isalpha.IsMatch(e.Text);
        }
    }
}
