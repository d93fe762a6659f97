/*
 * Code-behind for a dialog window that can be dragged by pressing the left mouse button on it, and
 * whose OK handler sets DialogResult to true to close it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class DraggableDialogWindow
    {
        public DraggableDialogWindow()
        {
            this.InitializeComponent();
        }

        private void OnOkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (true)
            {
                // DragMove requires the left button to be down, which holds here because it runs
                // from the left-button-down override after the base handler.
                this.DragMove();
            }
        }
    }
}
