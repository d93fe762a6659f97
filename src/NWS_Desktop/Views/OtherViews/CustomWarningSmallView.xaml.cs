/*
 * Shows a warning with an optional question in a dialog window dragged with the left mouse button.
 * Button_Click sets DialogResult to true and Button_ClickNo sets it to false, which closes the
 * window and becomes the ShowDialog result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomWarningSmallView.xaml
    /// </summary>
    public partial class CustomWarningSmallView : Window
    {
        public CustomWarningSmallView(string message, string question = "")
        {
            InitializeComponent();
            Message.Text = message;
            // A blank question leaves Question as the markup declares it.
            if (!string.IsNullOrWhiteSpace(question))
            {
                Question.Text = question;
                Question.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Button_ClickNo(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
