using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the local needs part chosen for the Life and Ministry schedule.
    /// </summary>
    public partial class LocalNeedsModal : Window
    {
        public LocalNeedsModal()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
