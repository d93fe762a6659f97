/*
 * Shows a confirmation window whose confirm button makes ShowDialog return true; closing it any
 * other way returns false, and left-button presses drag the window.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ConfirmDialog2 : Window
    {
        public ConfirmDialog2()
        {
            InitializeComponent();
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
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
