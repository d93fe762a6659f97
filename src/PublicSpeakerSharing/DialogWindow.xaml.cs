/*
 * Dialog window that closes with a true result from its close button and can be dragged by
 * pressing the left mouse button on it.
 */
using System.Windows;

using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class DialogWindow : System.Windows.Window
    {
        public DialogWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true; WPF throws if the window was opened with Show.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
