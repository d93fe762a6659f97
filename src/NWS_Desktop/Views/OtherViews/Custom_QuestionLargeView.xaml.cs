using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    public partial class CustomQuestionLargeView : Window
    {
        /// <summary>
        /// Asks the user to confirm after up to five message lines and an optional question, in a
        /// draggable window. Each optional text is shown only when it is not blank, and the button
        /// handler reports acceptance through DialogResult.
        /// </summary>
        public CustomQuestionLargeView(string message1, string message2 = "", string message3 = "", string message4 = "", string message5 = "", string question = "")
        {
            InitializeComponent();
            // Message1 is set even when empty, unlike the optional lines below.
            Message1.Text = message1;
            // Each optional line is checked on its own, so a blank line in the middle is skipped
            // while later ones still show.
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
            if (!string.IsNullOrWhiteSpace(message4))
            {
                Message4.Text = message4;
                Message4.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrWhiteSpace(message5))
            {
                Message5.Text = message5;
                Message5.Visibility = Visibility.Visible;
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
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true; a window opened with Show would throw here instead.
            DialogResult = true;
        }

    }
}
