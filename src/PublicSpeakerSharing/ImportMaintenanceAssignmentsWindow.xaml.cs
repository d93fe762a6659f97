using System.Windows;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the maintenance assignments file to import.
    /// </summary>
    public partial class ImportMaintenanceAssignmentsWindow : Window
    {
        /// <summary>
        /// The import and export view model that opened the window.
        /// </summary>
        public ImportExportViewModel ViewModel { get; set; }

        public ImportMaintenanceAssignmentsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
