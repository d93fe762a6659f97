/*
 * Text edit dialog whose constructor preloads uptodateTextBox with the given text, using an empty
 * string for null.
 */
using System.Windows;

namespace PublicSpeakerSharing
{
    public sealed partial class TextEditDialog : Window
    {
        public TextEditDialog(string AddressText)
        {
            InitializeComponent();
            uptodateTextBox.Text = AddressText ?? string.Empty;
        }
    }
}
