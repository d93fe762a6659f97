using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomErrorMediumView.xaml
    /// </summary>
    public partial class CustomErrorMediumView : Window
    {
        public CustomErrorMediumView(string message1, string message2 = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            // A blank second line stays collapsed, as in the other medium views.
            if (!string.IsNullOrWhiteSpace(message2))
            {
                Message2.Text = message2;
                Message2.Visibility = Visibility.Visible;
            }
        }
    }
}
