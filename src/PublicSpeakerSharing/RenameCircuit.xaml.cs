using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks before the circuit is renamed.
    /// </summary>
    public partial class RenameCircuit : Window
    {
        public RenameCircuit()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
