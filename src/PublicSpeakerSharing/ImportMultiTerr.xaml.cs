using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to import the territory addresses.
    /// </summary>
    public partial class ImportMultiTerr : Window
    {
        public ImportMultiTerr()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
