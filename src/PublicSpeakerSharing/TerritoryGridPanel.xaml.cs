/*
 * Code-behind for a territory grid: clicking a column header asks the main view model's
 * territories view model to set the list filter matching that column, and a selection change
 * scrolls the chosen row into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NWS_Desktop.UI_Objects.Enums;


namespace PublicSpeakerSharing
{
  public sealed partial class TerritoryGridPanel : UserControl 
  {
    public TerritoryGridPanel()
    {
      this.InitializeComponent();
    }

    private void ColumnHeader_Click(object sender, RoutedEventArgs e)
    {
      if (sender is DataGridColumnHeader header)
      {
        // Columns are matched by their display position rather than by the column object, so if
        // the columns are reordered, a header sets a different filter; positions past 4 do
        // nothing.
        if (header.Column.DisplayIndex == 0)
        {
          ((MainViewModel)DataContext).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Number);
        }
        else if (header.Column.DisplayIndex == 1)
        {
          ((MainViewModel)DataContext).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Name);
        }
        else if (header.Column.DisplayIndex == 2)
        {
          ((MainViewModel)DataContext).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Type);
        }
        else if (header.Column.DisplayIndex == 3)
        {
          ((MainViewModel)DataContext).TerritoriesViewModel.SetTerritoryListFilter(MapMode.LastWorked);
        }
        else if (header.Column.DisplayIndex == 4)
        {
          ((MainViewModel)DataContext).TerritoriesViewModel.SetTerritoryListFilter(MapMode.Assignee);
        }
      }
    }

    private void TerritoryGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Scrolling is skipped when the selection is cleared, since there is no row to show.
      if (this.TerritoryGrid.SelectedItem != null)
      {
        this.TerritoryGrid.ScrollIntoView(this.TerritoryGrid.SelectedItem);
      }
    }
  }
}
