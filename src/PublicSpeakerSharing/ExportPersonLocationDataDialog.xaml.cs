using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the export of the persons' location data.
    /// </summary>
    public partial class ExportPersonLocationDataDialog : Window
    {
        public ExportPersonLocationDataDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
