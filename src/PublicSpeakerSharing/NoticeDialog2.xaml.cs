using NWS_Desktop;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class NoticeDialog2 : Window
    {
        /// <summary>
        /// Closes with a positive result when its button is pressed and can be dragged with the
        /// mouse.
        /// </summary>
        public NoticeDialog2()
        {
            InitializeComponent();
        }

        // When the mouse button down, the user can drag the window freely.
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DragMove();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and returns true from ShowDialog.
            DialogResult = true;
        }
    }
}
