using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the persons for a duty.
    /// </summary>
    public partial class DualGridDialog : Window
    {
        public DualGridDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
