using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the text of a territory map label.
    /// </summary>
    public partial class TerritoryLabelDialog : Window
    {
        public TerritoryLabelDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
