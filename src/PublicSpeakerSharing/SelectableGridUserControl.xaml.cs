/*
 * Code-behind for a user control whose item grid scrolls the selected item into view whenever the
 * selection changes.
 */
namespace PublicSpeakerSharing
{
    public sealed partial class SelectableGridUserControl
    {
        public SelectableGridUserControl()
        {
            this.InitializeComponent();
        }

        private void OnPublicTalkListSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _ = ((MainViewModel)this.DataContext).PublicTalksLocalViewModel;

            // The selection can be cleared to null, and scrolling is skipped in that case.
            if (this.ItemsGrid.SelectedItem != null)
            {
                this.ItemsGrid.ScrollIntoView(this.ItemsGrid.SelectedItem);
            }
        }
    }
}
