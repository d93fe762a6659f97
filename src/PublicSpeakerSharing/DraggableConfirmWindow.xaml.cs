/*
 * Code-behind for a confirmation window that can be dragged by pressing the left mouse button on
 * it, and whose OK handler sets DialogResult to true to close it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class DraggableConfirmWindow
    {
        public DraggableConfirmWindow()
        {
            this.InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (true)
            {
                // DragMove requires the left button to be down, which holds here because it runs
                // from the left-button-down override after the base handler.
                DragMove();
            }
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
