using System.Windows;

namespace NWS_Desktop.Views.AppViews
{
    /// <summary>
    /// Interaction logic for AppDataPendingView.xaml
    /// </summary>
    public partial class AppDataPendingView : Window
    {
        public AppDataPendingView()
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
