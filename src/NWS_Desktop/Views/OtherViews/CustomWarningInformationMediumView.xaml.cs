/*
 * Shows a warning of up to three lines in a window dragged with the left mouse button. Both extra
 * lines are explicitly set to visible or collapsed, so blank ones take no layout space whatever
 * the markup declares.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomWarningInformationMediumView.xaml
    /// </summary>
    public partial class CustomWarningInformationMediumView : Window
    {
        public CustomWarningInformationMediumView(string message1, string message2 = "", string message3 = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            // For example, a message2 of "  " counts as blank, so Message2 collapses and its text
            // is never assigned.
            if (!string.IsNullOrWhiteSpace(message2))
            {
                Message2.Text = message2;
                Message2.Visibility = Visibility.Visible;
            }
            else
                Message2.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrWhiteSpace(message3))
            {
                Message3.Text = message3;
                Message3.Visibility = Visibility.Visible;
            }
            else
                Message3.Visibility = Visibility.Collapsed;
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
