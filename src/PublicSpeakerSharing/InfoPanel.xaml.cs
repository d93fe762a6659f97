/*
 * Code-behind for a user control with no logic of its own.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for InfoPanel.xaml
    /// </summary>
    public sealed partial class InfoPanel : UserControl
    {
        #region ctor

        public InfoPanel()
        {
            // Loads the XAML markup; without this call the control shows nothing.
            InitializeComponent();
        }

        #endregion ctor
    }
}
