/*
 * User control whose code only loads its XAML layout; all content comes from the markup.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class StaticPanel : UserControl
    {
        public StaticPanel()
        {
            InitializeComponent();
        }
    }
}
