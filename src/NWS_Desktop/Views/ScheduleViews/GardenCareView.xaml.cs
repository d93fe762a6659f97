/*
 * Hosts the garden care schedule control. On every size change it calls RebuildSchedule when the
 * DataContext is a GardenCareScheduleViewModel. The first time the splitter reports a positive
 * column proportion, it writes that proportion back to the splitter and to
 * GardenCareSelectUserView's shared proportion.
 */
using NWS_Desktop.Helpers;
using PublicSpeakerSharing;
using System.Windows;
using System.Windows.Controls;
using GridSplitter = NWS_Desktop.Helpers.GridSplitter;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for GardenCareView.xaml
    /// </summary>
    public partial class GardenCareView : UserControl
    {
        public GardenCareView()
        {
            InitializeComponent();
        }

        private bool hasLoadedProportion = false;		
        private void GardenCare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.DataContext is GardenCareScheduleViewModel vm)
            {
                vm.RebuildSchedule();
            }

            CalendarPanel_and_EditPanel.CalendarEditPanelColumnProportion = CalendarPanel_and_EditPanel.ColumnProportion;
            // hasLoadedProportion limits the write-back to the first positive proportion; later
            // resizes only refresh CalendarEditPanelColumnProportion.
            if (!hasLoadedProportion && CalendarPanel_and_EditPanel.CalendarEditPanelColumnProportion > 0)
            {
                CalendarPanel_and_EditPanel.ColumnProportion = CalendarPanel_and_EditPanel.CalendarEditPanelColumnProportion;
                GardenCareSelectUserView.User_and_Partner_ColumnProportion = CalendarPanel_and_EditPanel.CalendarEditPanelColumnProportion;
                hasLoadedProportion = true;
            }
        }
    }
}
