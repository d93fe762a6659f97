using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows the information about the language group.
    /// </summary>
    public partial class SimpleDialog2 : Window
    {
        public SimpleDialog2()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
