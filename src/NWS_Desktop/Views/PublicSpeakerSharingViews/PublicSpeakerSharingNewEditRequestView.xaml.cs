using System.Windows;

namespace NWS_Desktop.Views.PublicSpeakerSharingViews
{
    /// <summary>
    /// Interaction logic for PublicSpeakerSharingNewEditRequestView.xaml
    /// </summary>
    public partial class PublicSpeakerSharingNewEditRequestView : Window
    {
        public PublicSpeakerSharingNewEditRequestView()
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
