/*
 * Shows a single information message in a window the user can drag with the left mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomMessageInformationSmallView.xaml
    /// </summary>
    public partial class CustomMessageInformationSmallView : Window
    {
        public CustomMessageInformationSmallView(string message)
        {
            InitializeComponent();
            Message.Text = message;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove needs the left button to be held, which is true while this press handler
            // runs.
            this.DragMove();
        }
    }
}
