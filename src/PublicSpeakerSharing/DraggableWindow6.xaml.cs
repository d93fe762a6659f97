using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows a tip on start.
    /// </summary>
    public partial class DraggableWindow6 : Window
    {
        public DraggableWindow6()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
