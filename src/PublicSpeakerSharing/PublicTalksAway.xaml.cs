using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing {
    /// <summary>
    /// Interaction logic for PublicTalksAway.xaml
    /// </summary>
    public sealed partial class PublicTalksAway : UserControl {
        public PublicTalksAway() {
            InitializeComponent();
        }

        // Scroll the selected row of the Congregations DataGrid into view.
        private void Congregations_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (Congregations.SelectedItem != null) {
                Congregations.ScrollIntoView(Congregations.SelectedItem);
            }
        }

        // Scroll the selected row of the talks away DataGrid into view.
        private void History_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (TalksAwayCellGrid.SelectedItem != null) {
                TalksAwayCellGrid.ScrollIntoView(TalksAwayCellGrid.SelectedItem);
            }
        }

        // Pass the first newly selected cell to the view model.
        private void TalksAwayCellGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
            // Only cells newly added to the selection are passed on; a change that only removes
            // cells leaves the view model's SelectedCell unchanged.
            IList<DataGridCellInfo> addedCells = e.AddedCells;
            if (addedCells.Count > 0) {
                ((MainViewModel)DataContext).PublicTalksAwayViewModel.SelectedCell = addedCells.FirstOrDefault();
            }
        }
    }
}
