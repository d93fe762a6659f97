using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the selected territory address.
    /// </summary>
    public partial class TerritoryAddressBox : Window
    {
        public TerritoryAddressBox()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
