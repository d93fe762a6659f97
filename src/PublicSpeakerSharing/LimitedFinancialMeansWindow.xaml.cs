using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Confirms the conditions of the limited financial means option.
    /// </summary>
    public partial class LimitedFinancialMeansWindow : Window
    {
        public LimitedFinancialMeansWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
