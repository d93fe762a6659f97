using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the public witnessing template to load.
    /// </summary>
    public partial class SelectPublicWitnessingTemplate : Window
    {
        public SelectPublicWitnessingTemplate()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
