using System.Windows;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the KML file and the options of a territory import.
    /// </summary>
    public partial class ImportFromKMLWindow : Window
    {
        /// <summary>
        /// The import and export view model that opened the window.
        /// </summary>
        public ImportExportViewModel ViewModel { get; set; }

        public ImportFromKMLWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
