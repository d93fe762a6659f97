/*
 * Asks the user to confirm through a main message plus an optional second message and optional
 * question text, each optional line made visible only when it is not blank. Button_Click accepts,
 * and closing the window any other way makes ShowDialog return false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomQuestionMediumView.xaml
    /// </summary>
    public partial class CustomQuestionMediumView : Window
    {
        public CustomQuestionMediumView(string message1, string message2 = "", string question = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            if (!string.IsNullOrWhiteSpace(message2))
            {
                Message2.Text = message2;
                Message2.Visibility = Visibility.Visible;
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
            this.DragMove();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, but it throws on a
            // window opened with Show.
            DialogResult = true;
        }
    }
}
