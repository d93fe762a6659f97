/*
 * Modal search window that focuses its online text box on opening, keeps the selected result row
 * scrolled into view, can be dragged with the left mouse button and closes with a true result from
 * OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class SearchDialog : Window
    {
        public SearchDialog()
        {
            this.InitializeComponent();
            this.OnlineTextBox.Focus();
        }

        private void ResultsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null once the selection is cleared, and there is then nothing to
            // scroll to.
            if (ResultsDataGrid.SelectedItem != null)
            {
                ResultsDataGrid.ScrollIntoView(ResultsDataGrid.SelectedItem);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();  // needed to move window along with mouse
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = new System.Nullable<bool>(true);
        }
    }
}
