/*
 * Shows a draggable window with a title and optional detail, where OK or Cancel sets DialogResult
 * to true or false, closing a window opened with ShowDialog.
 */
namespace PublicSpeakerSharing
{
    using System.Windows;
    using System.Windows.Input;

    public sealed partial class MessageDialog5 :
        Window
    {
        public MessageDialog5(
      string title,
      string detail = "")
        {
            InitializeComponent();
            TitleText.Text = title;
            // Empty or whitespace detail stays hidden, so the default argument shows only the
            // title.
            if (!string.IsNullOrWhiteSpace(detail))
            {
                DetailText.Text = detail;
                DetailText.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(
      MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A left press anywhere on the window starts dragging it.
            DragMove();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
