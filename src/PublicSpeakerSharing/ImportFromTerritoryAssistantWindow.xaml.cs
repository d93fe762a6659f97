using System.Windows;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the Territory Assistant file to import.
    /// </summary>
    public partial class ImportFromTerritoryAssistantWindow : Window
    {
        /// <summary>
        /// The import and export view model that opened the window.
        /// </summary>
        public ImportExportViewModel ViewModel { get; set; }

        public ImportFromTerritoryAssistantWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
