using System.Windows;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the CSV file and the options of a territory or maintenance import.
    /// </summary>
    public partial class ImportFromCSVWindow : Window
    {
        /// <summary>
        /// The import and export view model that opened the window.
        /// </summary>
        public ImportExportViewModel ViewModel { get; set; }

        public ImportFromCSVWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
