using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Options for automatically assigning the garden care schedule.
    /// </summary>
    public partial class ConfirmDialog6 : Window
    {
        public ConfirmDialog6()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
