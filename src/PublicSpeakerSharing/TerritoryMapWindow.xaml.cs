using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the territory map is shared.
    /// </summary>
    public partial class TerritoryMapWindow : Window
    {
        public TerritoryMapWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
