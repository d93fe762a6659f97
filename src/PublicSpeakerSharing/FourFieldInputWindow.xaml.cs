/*
 * Window code-behind that loads its XAML and lets the user drag the window with the left mouse
 * button.
 */
using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

namespace PublicSpeakerSharing
{
    using System.Windows;

    using System.Windows.Controls;

    public sealed partial class FourFieldInputWindow : System.Windows.Window
    {
        public FourFieldInputWindow()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove needs the left button to be down, which holds inside this override.
            DragMove();
        }
    }
}
