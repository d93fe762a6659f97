using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the person for a Life and Ministry Meeting part.
    /// </summary>
    public partial class APPLY_ASSIGNMENTS_ASSIGN : Window
    {
        public APPLY_ASSIGNMENTS_ASSIGN()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
