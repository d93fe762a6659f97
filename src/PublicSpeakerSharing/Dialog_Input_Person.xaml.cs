using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks a person of the congregation as emergency contact.
    /// </summary>
    public partial class Dialog_Input_Person : Window
    {
        public Dialog_Input_Person()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
