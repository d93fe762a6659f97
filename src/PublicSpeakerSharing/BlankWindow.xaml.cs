using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the selected person's assignment history.
    /// </summary>
    public partial class BlankWindow : Window
    {
        public BlankWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
