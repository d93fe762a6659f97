using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Lists the selected person's away periods.
    /// </summary>
    public partial class AwayPeriodDialog : Window
    {
        public AwayPeriodDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
