using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to export the maintenance data.
    /// </summary>
    public partial class ExportMaintenanceAssignmentsWindow : Window
    {
        public ExportMaintenanceAssignmentsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
