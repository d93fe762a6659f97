using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Lists the persons of one kind with their hours and Bible studies.
    /// </summary>
    public partial class ReportListWindow : Window
    {
        public ReportListWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
