/*
 * User control code-behind whose constructor only loads the component defined in its XAML, with no
 * logic of its own.
 */
using System.Windows.Controls;



using System.Windows.Interop;



namespace PublicSpeakerSharing
{
    using System.Windows;

    using System.Windows.Controls;



    using System.Windows.Interop;



    public sealed partial class ResourceUserControl : System.Windows.Controls.UserControl
    {
        public ResourceUserControl()
        {
            InitializeComponent();
        }
    }
}
