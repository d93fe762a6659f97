using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to import the territory locations.
    /// </summary>
    public partial class ImportTerritoryLocations : Window
    {
        public ImportTerritoryLocations()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
