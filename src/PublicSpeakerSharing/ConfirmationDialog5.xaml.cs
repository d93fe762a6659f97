/*
 * Confirmation window: its button handler sets DialogResult to true, which closes a window opened
 * with ShowDialog and makes that call return true; left-button presses drag it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ConfirmationDialog5 : Window
    {
        public ConfirmationDialog5()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        base.OnMouseLeftButtonDown(e);
        DragMove();
    }
    }
}
