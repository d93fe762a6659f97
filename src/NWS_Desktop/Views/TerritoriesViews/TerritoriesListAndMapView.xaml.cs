/*
 * Code-behind for a territory view that pairs a list with a map. It forwards splitter moves and
 * header clicks to the TerritoriesViewModel reached through the control's DataContext, which must
 * be a MainViewModel or each handler throws. A splitter change records the middle column's width.
 * A header click in either grid turns the clicked column's position into a MapMode, which it
 * passes to SetTerritoryListFilter.
 */
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesListAndMapView.xaml
    /// </summary>
    public partial class TerritoriesListAndMapView : UserControl
    {
        public TerritoriesListAndMapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the laid-out width of MiddleColumn into TerritoriesCenterColumnWidth, so the view
        /// model holds the width the user dragged the splitter to.
        /// </summary>
        private void LeftGridSplitter_Changed(object sender, EventArgs e)
        {
            (DataContext as MainViewModel).TerritoriesViewModel.TerritoriesCenterColumnWidth = (double)MiddleColumn.ActualWidth;
        }

        private void DataGridSmallColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a DataGridColumnHeader gives null here, and the click is
            // ignored.
            DataGridColumnHeader column = sender as DataGridColumnHeader;
            if (column != null)
            {
                // DisplayIndex is the column's current on-screen position, not its declared order,
                // so the mode follows whatever column sits at that position.
                int columnIndex = column.Column.DisplayIndex;
                // The small grid has only two sortable positions: 0 sorts by number, 1 by
                // completion.
                switch (columnIndex)
                {
                    case 0:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Number);
                        break;
                    case 1:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
                        break;
                    // Positions other than 0 and 1 leave the list mode unchanged.
                    default:
                        //do nothing
                        break;
                }
            }
        }

        private void DataGridLargeColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader column = sender as DataGridColumnHeader;
            if (column != null)
            {
                int columnIndex = column.Column.DisplayIndex;
                // Same position-to-mode mapping as the large grid in TerritoriesListView: for
                // example, a click on the third visible header (index 2) selects Publisher.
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
                    // Positions 3 and 4 both select MapMode.LastWorked.
                    case 3:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
                        break;
                    case 4:
                        (DataContext as MainViewModel).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
                        break;
                    // Any position from 5 up is ignored.
                    default:
                        //do nothing
                        break;
                }
            }
        }
    }
}
