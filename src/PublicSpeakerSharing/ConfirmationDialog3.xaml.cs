/*
 * Code-behind for a dialog window that closes with a true result from its button and can be
 * dragged from anywhere on its body.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for ConfirmationDialog3.xaml
    /// </summary>
    public sealed partial class ConfirmationDialog3 : Window
    {
        public ConfirmationDialog3()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        #region Overrides

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DragMove();
        }

        #endregion Overrides
    }
}
