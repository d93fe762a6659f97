using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Lets the user pick the person who becomes the delegate.
    /// </summary>
    public partial class AppApprovePersonsSelectDelegateDialogBox : Window
    {
        public AppApprovePersonsSelectDelegateDialogBox()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
