using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the territory the selected address moves to.
    /// </summary>
    public partial class MoveTerritoryAddressBox : Window
    {
        public MoveTerritoryAddressBox()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
