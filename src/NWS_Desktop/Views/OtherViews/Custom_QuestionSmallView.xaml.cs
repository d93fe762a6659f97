/*
 * Shows one message and an optional question in a draggable window, and reports through
 * DialogResult when its button is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    public partial class CustomQuestionSmallView : Window
    {
        public CustomQuestionSmallView(string message, string question = "")
        {
            InitializeComponent();
            Message.Text = message;
            // A blank question leaves the question text untouched.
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
            // ShowDialog returns true after this; closing the window any other way gives false.
            DialogResult = true;
        }
    }
}
