/*
 * Note window that can be dragged by its body and closes with a true DialogResult when OK is
 * pressed.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class NoteDialog : Window
    {
        public NoteDialog()
        {
            InitializeComponent();
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            // Closes the modal window so that ShowDialog returns true.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
