using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for InfoDialog.xaml
    /// </summary>
    public sealed partial class InfoDialog : Window
    {
        public InfoDialog()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // All five buttons share this handler, so every one of them closes the dialog with a
            // true result.
            DialogResult = true;
        }

        #region Overrides

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Dragging anywhere on the window moves it.
            DragMove();
        }

        #endregion Overrides
    }
}
