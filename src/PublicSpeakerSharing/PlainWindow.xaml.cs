using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the registration types.
    /// </summary>
    public partial class PlainWindow : Window
    {
        public PlainWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
