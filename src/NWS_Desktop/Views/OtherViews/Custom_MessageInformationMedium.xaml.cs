/*
 * Shows one to three lines of information in a draggable window. The first line is always set, and
 * each later line appears only when its text is not blank.
 */
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    public partial class CustomMessageInformationMedium : Window
    {
        public CustomMessageInformationMedium(string message1, string message2 = "", string message3 = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            // Blank or whitespace-only extras keep the text and visibility the markup gives them,
            // so callers can pass fewer lines.
            if (!string.IsNullOrWhiteSpace(message2))
            {
                Message2.Text = message2;
                Message2.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrWhiteSpace(message3))
            {
                Message3.Text = message3;
                Message3.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
