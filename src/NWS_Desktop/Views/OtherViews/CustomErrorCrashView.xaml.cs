/*
 * Shows one crash message in a window the user can drag with the left mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomErrorCrashView.xaml
    /// </summary>
    public partial class CustomErrorCrashView : Window
    {
        public CustomErrorCrashView(string message)
        {
            InitializeComponent();
            // Message exists only once InitializeComponent has loaded the markup, so this must
            // follow it.
            Message.Text = message;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
