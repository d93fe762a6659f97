using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Edits the text of a master map label.
    /// </summary>
    public partial class TerritoryLabelEditorWindow : Window
    {
        public TerritoryLabelEditorWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
