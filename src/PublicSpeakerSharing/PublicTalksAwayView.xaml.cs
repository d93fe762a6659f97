/*
 * Code-behind for a data grid of away public-talk schedules. Once the grid has loaded, it scrolls
 * to the entry dated this week's Saturday. It also keeps the selected row in view and hands the
 * first newly selected cell to the view model. The cell handler casts DataContext straight to
 * MainViewModel.
 */
using NWS_Desktop.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicTalksAwayView : UserControl
    {
        public PublicTalksAwayView()
        {
            InitializeComponent();
        }

        private void PublicTalksAwayDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Dispatcher delay needed because grid may not have fully rendered its visual elements yet.
            PublicTalksAwayDataGrid.Dispatcher.BeginInvoke(new Action(GetCurrentWeekScheduleToScrollIntoView),
                                                           System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void PublicTalksAwayDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PublicTalksAwayDataGrid.SelectedItem != null)
            {
                PublicTalksAwayDataGrid.ScrollIntoView(PublicTalksAwayDataGrid.SelectedItem);
            }
        }

        private void PublicTalksAwayDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var addedCells = e.AddedCells;
            // Only additions update the view model, so removing cells from the selection leaves
            // the stored cell unchanged.
            if (addedCells.Count > 0)
            {
                ((MainViewModel)DataContext).PublicTalksAwayViewModel.SelectedCell = addedCells.FirstOrDefault();
            }
        }

        private void GetCurrentWeekScheduleToScrollIntoView()
        {
            // The queued call can run after the control has unloaded or before a MainViewModel is
            // set, and then it does nothing.
            if (!IsLoaded || DataContext is not MainViewModel mainViewModel)
            {
                return;
            }

            // Only the date parts are compared, so any time of day on either value is ignored.
            var saturday = HelperMethods.GetSaturdayOfWeek(DateTime.Today);
            var scheduleToDisplay = mainViewModel.PublicTalksAwayViewModel.PublicTalkAwaySchedule
                .FirstOrDefault(a => a.Date.Date == saturday.Date);
            if (scheduleToDisplay != null)
            {
                // This just incase the items havent been "generated" for scroll into view a refresh needs to be send to get if it has.
                PublicTalksAwayDataGrid.UpdateLayout();
                PublicTalksAwayDataGrid.ScrollIntoView(scheduleToDisplay);
            }
        }
    }
}
