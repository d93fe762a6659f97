/*
 * Draggable dialog window that reports success by closing with a true DialogResult when OK is
 * clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ChoiceDialog : Window
    {
        public ChoiceDialog()
        {
            InitializeComponent();
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            // Setting this closes the modal window, and ShowDialog returns true.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The left button is down inside this handler, which DragMove requires.
            this.DragMove();
        }
    }
}
