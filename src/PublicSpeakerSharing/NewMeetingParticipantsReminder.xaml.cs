/*
 * A reminder window the user can drag, whose button closes it with a positive result.
 */
namespace PublicSpeakerSharing {
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NewMeetingParticipantsReminder.xaml
    /// </summary>
    public partial class NewMeetingParticipantsReminder : Window {
        public NewMeetingParticipantsReminder() {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {

            // Setting DialogResult closes the window and makes ShowDialog return true; this works
            // only when the window was opened with ShowDialog.
            DialogResult = true;
        }
    }
}
