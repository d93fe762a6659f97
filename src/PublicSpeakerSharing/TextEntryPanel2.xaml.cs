/*
 * Code-behind for a user control with no state or handlers.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for TextEntryPanel2.xaml
    /// </summary>
    public sealed partial class TextEntryPanel2 : UserControl
    {
        #region ctor

        public TextEntryPanel2()
        {
            // Loads the XAML markup; without it the panel stays empty and its named elements stay
            // null.
            InitializeComponent();
        }

        #endregion ctor
    }
}
