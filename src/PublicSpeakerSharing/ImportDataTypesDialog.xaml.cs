using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the data file and the kinds of data to import from it.
    /// </summary>
    public partial class ImportDataTypesDialog : Window
    {
        public ImportDataTypesDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
