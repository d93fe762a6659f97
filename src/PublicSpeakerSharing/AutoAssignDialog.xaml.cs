using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Options for automatically assigning the weekend meeting parts.
    /// </summary>
    public partial class AutoAssignDialog : Window
    {
        public AutoAssignDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
