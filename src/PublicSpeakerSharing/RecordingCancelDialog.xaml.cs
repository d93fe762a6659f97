/*
 * Dialog window for cancelling a recording. It can be dragged anywhere by its body, and OK closes
 * it with a true DialogResult.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class RecordingCancelDialog : Window
    {
        public RecordingCancelDialog()
        {
            InitializeComponent();
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            // Only OK sets true; other ways of closing leave DialogResult not true.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
