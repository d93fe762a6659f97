/*
 * Modal window that closes with a true result from its OK button and can be dragged by holding the
 * left mouse button anywhere on it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ConfirmationDialog2 : Window
    {
        public ConfirmationDialog2()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = new System.Nullable<bool>(true);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();  // needed to move window along with mouse
        }
    }
}
