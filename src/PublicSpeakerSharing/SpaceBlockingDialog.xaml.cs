/*
 * Dialog window whose text box will not take the space key. It closes with a true result on OK and
 * can be dragged with the left mouse button.
 */
using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class SpaceBlockingDialog : System.Windows.Window
    {
        public SpaceBlockingDialog()
        {
            InitializeComponent();
        }

        private void InputTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking the key handled in the preview stage stops the text box from getting it, so
            // pressing Space types nothing.
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog when it was shown with ShowDialog and makes
            // that call return true.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove needs the left button to be down, which holds inside this override.
            DragMove();
        }
    }
}
