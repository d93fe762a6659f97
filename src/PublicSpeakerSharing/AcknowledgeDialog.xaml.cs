/*
 * Shows a window whose OK button sets DialogResult to true, which closes it when opened with
 * ShowDialog; pressing the left mouse button anywhere on it drags the window.
 */
using NWS_Desktop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class AcknowledgeDialog : Window
    {
        public AcknowledgeDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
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
