/*
 * Code-behind for a dialog showing a results grid with one column that callers can hide or show.
 * The flag field lets GetColumnVisible report the last value passed to SetColumnVisible. Showing
 * the column also marks it as sorted ascending, and hiding it clears that mark. The selected row
 * is scrolled into view on filter changes and again once the grid has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for SortableGridDialog.xaml
    /// </summary>
    public partial class SortableGridDialog : Window
    {
        /// <summary>
        /// Starts true without touching the column, so until SetColumnVisible is called it reports
        /// true whatever the column's XAML state is.
        /// </summary>
        private bool isColumnVisible = true;

        public SortableGridDialog()
        {
            InitializeComponent();
        }

        public bool GetColumnVisible()
        {
            return isColumnVisible;
        }

        public void SetColumnVisible(bool isVisible)
        {
            isColumnVisible = isVisible;
            if (isVisible)
            {
                SortableColumn.Visibility = Visibility.Visible;
                SortableColumn.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            }
            else
            {
                SortableColumn.Visibility = Visibility.Collapsed;
                // A null SortDirection removes the sort indicator, so a collapsed column is not
                // shown as the sort key.
                SortableColumn.SortDirection = null;
            }
        }

        private void cboFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Although the handler belongs to the filter box, it scrolls the results grid to its
            // current selection.
            if (ResultsGrid.SelectedItem != null)
            {
                ResultsGrid.ScrollIntoView(ResultsGrid.SelectedItem);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes the dialog with DialogResult true, the same value that the other
            // dialogs' close buttons set.
            DialogResult = true;
        }

        private void datagrid_Events_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid lo_grid = sender as DataGrid;

            // With no grid or no selection there is nothing to scroll to.
            if (lo_grid == null || lo_grid.SelectedItem == null) return;

            // The work is queued at Loaded priority so it runs after pending layout; UpdateLayout
            // then forces a layout pass, so ScrollIntoView can locate the selected row.
            lo_grid.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Loaded, (Action)(()=>
                {
                    lo_grid.UpdateLayout();
                    lo_grid.ScrollIntoView(lo_grid.SelectedItem);
                }));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DragMove();
        }
    }
}
