using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for TextEntryPanel.xaml
    /// </summary>
    public sealed partial class TextEntryPanel : UserControl
    {
        /// <summary>
        /// Panel holding two text boxes; no logic beyond loading its markup.
        /// </summary>
        public TextEntryPanel()
        {
            InitializeComponent();
        }
    }
}
