using System.Windows;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesMapFileCompressView.xaml
    /// </summary>
    public partial class TerritoriesMapFileCompressView : Window
    {
        public TerritoriesMapFileCompressView()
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
