using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// The window App.xaml starts with: it shows while the main window and its view model are
    /// built, then hands over to the main window and closes.
    /// </summary>
    public partial class InitialStartupWindow : Window
    {
        public InitialStartupWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            Close();
        }
    }
}
