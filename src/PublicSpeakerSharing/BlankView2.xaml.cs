/*
 * User control whose code-behind does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class BlankView2 : UserControl
    {
        public BlankView2()
        {
            InitializeComponent();
        }
    }
}
