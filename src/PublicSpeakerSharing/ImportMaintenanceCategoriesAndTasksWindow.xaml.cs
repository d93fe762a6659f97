using System.Windows;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks for the maintenance categories and tasks file to import.
    /// </summary>
    public partial class ImportMaintenanceCategoriesAndTasksWindow : Window
    {
        /// <summary>
        /// The import and export view model that opened the window.
        /// </summary>
        public ImportExportViewModel ViewModel { get; set; }

        public ImportMaintenanceCategoriesAndTasksWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
