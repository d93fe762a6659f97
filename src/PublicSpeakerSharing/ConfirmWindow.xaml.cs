/*
 * Code-behind for a window whose OK handler sets DialogResult to true, which closes the window
 * when it was opened with ShowDialog and makes that call return true.
 */
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class ConfirmWindow
    {
        public ConfirmWindow()
        {
            this.InitializeComponent();
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
