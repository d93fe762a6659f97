using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the maintenance task categories.
    /// </summary>
    public partial class CategoryListDialog : Window
    {
        public CategoryListDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
