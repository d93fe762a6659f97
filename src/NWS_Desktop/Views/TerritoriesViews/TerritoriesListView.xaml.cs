/*
 * Code-behind for the territory list. A click on a header of the large grid passes a MapMode,
 * chosen by the column's display position, to the TerritoriesViewModel of the MainViewModel held
 * in DataContext. A change of selection scrolls the grid so the selected row stays visible.
 */
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesListView.xaml
    /// </summary>
    public partial class TerritoriesListView : UserControl
    {
        public TerritoriesListView()
        {
            InitializeComponent();
        }

        private void DataGridLargeColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a DataGridColumnHeader gives null here, and the click does
            // nothing.
            DataGridColumnHeader column = sender as DataGridColumnHeader;
            if (column != null)
            {
                int columnIndex = column.Column.DisplayIndex;
                // Mapping by on-screen position: 0 is Number, 1 Name, 2 Publisher, and both 3 and
                // 4 are LastWorked. Other positions leave the list unchanged. Because DisplayIndex
                // follows the visible order, reordering the columns changes which mode a given
                // column picks.
                switch (columnIndex)
                {
                    case 0:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Number);
                        break;
                    case 1:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Name);
                        break;
                    case 2:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Publisher);
                        break;
                    case 3:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
                        break;
                    case 4:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
        }

        // when the selection changes, scroll the TerritoriesDataGrid.SelectedItem into view
        private void TerritoriesListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null and there is no row to bring
            // into view, so scrolling is skipped.
            if (TerritoriesDataGrid.SelectedItem != null)
            {
                TerritoriesDataGrid.ScrollIntoView(TerritoriesDataGrid.SelectedItem);
            }
        }
    }
}
