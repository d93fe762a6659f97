using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to export the congregation.
    /// </summary>
    public partial class CongregationExportOptionsDialog : Window
    {
        public CongregationExportOptionsDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
