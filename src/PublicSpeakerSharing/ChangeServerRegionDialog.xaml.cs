using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the congregation moves to another server region.
    /// </summary>
    public partial class ChangeServerRegionDialog : Window
    {
        public ChangeServerRegionDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
