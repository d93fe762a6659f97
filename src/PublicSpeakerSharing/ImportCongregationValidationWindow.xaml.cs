using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the congregation data is imported.
    /// </summary>
    public partial class ImportCongregationValidationWindow : Window
    {
        public ImportCongregationValidationWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
