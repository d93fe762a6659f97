using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the ways to import the public talk schedule.
    /// </summary>
    public partial class ConfirmWindow2 : Window
    {
        public ConfirmWindow2()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
