using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the person this computer belongs to.
    /// </summary>
    public partial class SelectSharedPersonDialog : Window
    {
        public SelectSharedPersonDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
