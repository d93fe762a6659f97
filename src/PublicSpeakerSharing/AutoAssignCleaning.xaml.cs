using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Options for automatically assigning the cleaning schedule.
    /// </summary>
    public partial class AutoAssignCleaning : Window
    {
        public AutoAssignCleaning()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
