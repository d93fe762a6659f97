/*
 * User control whose code-behind only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class TextInputPanel : UserControl
    {
        public TextInputPanel()
        {
            InitializeComponent();
        }
    }
}
