using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class TextInputDialog2 : Window
    {
        /// <summary>
        /// Holds two text boxes and no buttons; the caller reads the inputs.
        /// </summary>
        public TextInputDialog2()
        {
            InitializeComponent();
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
