/*
 * Shows a single warning message in a window the user can drag with the left mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomWarningInformationView.xaml
    /// </summary>
    public partial class CustomWarningInformationView : Window
    {
        public CustomWarningInformationView(string message)
        {
            InitializeComponent();
            // Message is set only here, and nothing in this class changes it after construction.
            Message.Text = message;
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
