using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to import the territory addresses.
    /// </summary>
    public partial class ImportAlba : Window
    {
        public ImportAlba()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
