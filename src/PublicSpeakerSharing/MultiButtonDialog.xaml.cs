/*
 * Dialog window whose return button closes it with a true result, and which the user can drag by
 * pressing the left mouse button on its surface.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public partial class MultiButtonDialog : Window
    {
        public MultiButtonDialog()
        {
            InitializeComponent();
        }

        private void Return_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

    }
}
