/*
 * Shows an information message in a window dragged with the left mouse button, with a second line
 * that is made visible only when one is supplied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomMessageInformationBig.xaml
    /// </summary>
    public partial class CustomMessageInformationBig : Window
    {
        public CustomMessageInformationBig(string message1,string message2 ="")
        {
            InitializeComponent();
            Message1.Text = message1;
            // When message2 is null, empty or whitespace, Message2 keeps the text and visibility
            // set in the markup.
            if (!string.IsNullOrWhiteSpace(message2))
            {
                Message2.Text = message2;
                Message2.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
