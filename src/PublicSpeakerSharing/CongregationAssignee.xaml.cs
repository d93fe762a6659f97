using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the person for a congregation assignment.
    /// </summary>
    public partial class CongregationAssignee : Window
    {
        public CongregationAssignee()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
