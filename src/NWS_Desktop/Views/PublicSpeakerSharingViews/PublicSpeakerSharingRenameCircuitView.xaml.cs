using System.Windows;

namespace NWS_Desktop.Views.PublicSpeakerSharingViews
{
    /// <summary>
    /// Interaction logic for PublicSpeakerSharingRenameCircuitView.xaml
    /// </summary>
    public partial class PublicSpeakerSharingRenameCircuitView : Window
    {
        public PublicSpeakerSharingRenameCircuitView()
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
