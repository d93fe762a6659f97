/*
 * Confirmation window that can be dragged anywhere by its body and closes with a true DialogResult
 * on OK.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ConfirmDialog9 : Window
    {
        public ConfirmDialog9()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            // Closing with true lets the caller of ShowDialog tell OK from other closes.
            DialogResult = true;
        }
    }
}
