/*
 * Input filtering for an entry panel. Typed text is rejected if it contains any character that is
 * not an ASCII letter or digit. The space key is also blocked in a separate key handler.
 */
using NWS_Desktop.UI_Objects;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThinkGeo.UI.Wpf;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for NumericEntryPanel.xaml
    /// </summary>
    public sealed partial class NumericEntryPanel : UserControl
    {
        public NumericEntryPanel()
        {
            InitializeComponent();
        }

        private static readonly Regex _regex = new Regex(@"[^a-zA-Z0-9]");
        private void TextBoxOnlyTakesNumbers_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space does not reach PreviewTextInput in a WPF TextBox, so it has to be caught here
            // as a key.
            e.Handled = e.Key == Key.Space;
        }

        private void PreviewTextInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true cancels the input. For example, "7" or "b" is accepted,
            // while "-" or "é" is refused.
            e.Handled = _regex.IsMatch(e.Text);
        }
    }
}
