using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for SimplePanel.xaml
    /// </summary>
    public sealed partial class SimplePanel : UserControl
    {
        /// <summary>
        /// Panel with an empty grid; no logic beyond loading its markup.
        /// </summary>
        public SimplePanel()
        {
            InitializeComponent();
        }
    }
}
