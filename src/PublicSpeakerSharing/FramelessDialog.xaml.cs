/*
 * Borderless dialog window that the user can drag by pressing the left mouse button anywhere on
 * it; passing true enlarges it to 600 by 555 and shows its message block.
 */
#pragma warning disable 1591

using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for FramelessDialog.xaml
    /// </summary>
    public partial class FramelessDialog : Window
    {
        public FramelessDialog(bool a_showMessage = false)
        {
            InitializeComponent();
            if (a_showMessage)
            {
                Width = 600;
                Height = 555;
                MessageBlock.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
#pragma warning restore 1591
