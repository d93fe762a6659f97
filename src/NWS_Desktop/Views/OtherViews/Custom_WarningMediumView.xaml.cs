/*
 * Shows a warning of up to three message lines and an optional question in a draggable window, and
 * returns true from ShowDialog when its button is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    public partial class CustomWarningMediumView : Window
    {
        public CustomWarningMediumView(string message1, string message2 = "", string message3 = "", string question = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            // Each optional line is filled and shown only when its text is not null, empty or
            // whitespace.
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

            if (!string.IsNullOrWhiteSpace(question))
            {
                Question.Text = question;
                Question.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with a true result; the caller sees false if it is closed another
            // way.
            DialogResult = true;
        }

    }
}
