using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Exports the congregation data for LibreOffice.
    /// </summary>
    public partial class ExportDataToLiberOfficeWindow : Window
    {
        private readonly CongregationDataViewModel congregationData;

        public ExportDataToLiberOfficeWindow(CongregationDataViewModel congregationData)
        {
            InitializeComponent();
            this.congregationData = congregationData;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
