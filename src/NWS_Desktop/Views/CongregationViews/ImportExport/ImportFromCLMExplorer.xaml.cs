using System.Windows;

namespace NWS_Desktop.Views.CongregationViews.ImportExport
{
    /// <summary>
    /// Interaction logic for ImportFromCLMExplorer.xaml
    /// </summary>
    public partial class ImportFromCLMExplorer : Window
    {
        public ImportFromCLMExplorer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes the window opened with ShowDialog; true is the confirmed
        /// answer, while Cancel or closing the window gives false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
