/*
 * User control that scrolls ItemsGrid so the selected row stays visible whenever the selection
 * changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class ScrollingGridView2 : UserControl
    {
        public ScrollingGridView2()
        {
            InitializeComponent();
        }

        private void ItemsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection raises this event too, and nothing needs scrolling then.
            if (ItemsGrid.SelectedItem != null)
            {
                ItemsGrid.ScrollIntoView(ItemsGrid.SelectedItem);
            }
        }
    }
}
