using System.Diagnostics;
using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// The program's main window. It is Application.Current.MainWindow before the main view model
    /// is built, since that view model hooks the window's Loaded and Closing in its constructor.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>Started with the program; the startup log reads its elapsed time.</summary>
        public static readonly Stopwatch stopwatch = Stopwatch.StartNew();

        /// <summary>The data of the congregation open in this session.</summary>
        public static CongregationDataViewModel CongregationDataForCurrentSession { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            // The public speaker sharing screen's view model stands in the global namespace, which
            // XAML cannot name, so its template is keyed by the type here.
            Resources.Add(new DataTemplateKey(typeof(PublicSpeakerSharingViewModel2)), Resources["PublicSpeakerSharingScreen"]);
            Application.Current.MainWindow = this;
            MainViewModel mainViewModel = new MainViewModel();
            DataContext = mainViewModel;
            CongregationDataForCurrentSession = mainViewModel.NWSDataObject;
            ((NwsApplication)Application.Current).NWSDataObject = mainViewModel.NWSDataObject;
        }

        /// <summary>The program password box's text is the main view model's Password, which its button checks.</summary>
        private void ProgramPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)DataContext).Password = ProgramPassword.Password;
        }
    }
}
