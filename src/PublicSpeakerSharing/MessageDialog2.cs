/*
 * Message window that puts the given text into its text block after InitializeComponent creates
 * it, and drags the window on a left mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class MessageDialog2 : Window
    {
        public MessageDialog2(string txtMessage)
        {
            InitializeComponent();

            messageTextBlock.Text = txtMessage;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DragMove();
        }
    }
}
