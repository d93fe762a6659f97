/*
 * Borderless dialog window that can be dragged by its body and closes with a true result when its
 * button is pressed.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing {
    public sealed partial class DialogWindow3 : Window {
        public DialogWindow3() {
            this.InitializeComponent();
        }

        private void DialogButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            // Lets a left press anywhere not handled by a child control drag the window.
            this.DragMove();
        }
    }
}
