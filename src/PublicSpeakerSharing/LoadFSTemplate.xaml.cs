using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the field service template to load.
    /// </summary>
    public partial class LoadFSTemplate : Window
    {
        public LoadFSTemplate()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
