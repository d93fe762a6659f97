using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Picks the month and the weeks for a quick step.
    /// </summary>
    public partial class MonthSelectionWindow : Window
    {
        public MonthSelectionWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
