/*
 * Prompt window that can be dragged with the left mouse button and closes with a true DialogResult
 * when OK is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class PromptDialog4 : Window
    {
        public PromptDialog4()
        {
            InitializeComponent();
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            // Closes the modal window, and ShowDialog returns true to the caller.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
