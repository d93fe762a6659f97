using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Tells the user that the purchase failed.
    /// </summary>
    public partial class CloseDialogWindow : Window
    {
        public CloseDialogWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
