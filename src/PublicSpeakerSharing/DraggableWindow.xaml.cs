/*
 * Code-behind for a window that the user can drag by pressing the left mouse button anywhere on
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class DraggableWindow
    {
        public DraggableWindow()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (true)
            {
                // DragMove requires the left button to be down, which this override guarantees.
                DragMove();
            }
        }
    }
}
