using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for HandlerPanel.xaml
    /// </summary>
    public sealed partial class HandlerPanel : UserControl
    {
        /// <summary>
        /// Panel with an empty grid; no logic beyond loading its markup.
        /// </summary>
        public HandlerPanel()
        {
            InitializeComponent();
        }
    }
}
