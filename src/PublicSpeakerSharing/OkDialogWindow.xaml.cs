using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the shared data is pulled.
    /// </summary>
    public partial class OkDialogWindow : Window
    {
        public OkDialogWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
