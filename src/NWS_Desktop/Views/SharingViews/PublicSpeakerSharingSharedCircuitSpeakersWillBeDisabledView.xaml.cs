using System.Windows;

namespace NWS_Desktop.Views.SharingViews
{
    /// <summary>
    /// Interaction logic for PublicSpeakerSharingSharedCircuitSpeakersWillBeDisabledView.xaml
    /// </summary>
    public partial class PublicSpeakerSharingSharedCircuitSpeakersWillBeDisabledView : Window
    {
        public PublicSpeakerSharingSharedCircuitSpeakersWillBeDisabledView(string note)
        {
            InitializeComponent();
            Note.Text = note;
        }

        public string Username { get; set; }

        /// <summary>
        /// The account password the entry is checked against before the change is confirmed.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Only the matching password confirms; a wrong one leaves the dialog open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (PasswordInput.Password == Password)
            {
                DialogResult = true;
            }
        }
    }
}
