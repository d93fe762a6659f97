using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class TextInputDialog2 : Window
    {
        /// <summary>
        /// The name and code of the category being edited, and OK.
        /// </summary>
        public TextInputDialog2()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// No title bar, so dragging the body moves the window.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Begin dragging the window
            this.DragMove();
        }
    }
}
