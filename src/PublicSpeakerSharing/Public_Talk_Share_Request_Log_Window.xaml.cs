using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the log of the selected public talk request.
    /// </summary>
    public partial class Public_Talk_Share_Request_Log_Window : Window
    {
        public Public_Talk_Share_Request_Log_Window()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
