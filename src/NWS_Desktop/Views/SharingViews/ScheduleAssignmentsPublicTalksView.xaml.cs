using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.Views.SharingViews
{
    /// <summary>
    /// Interaction logic for ScheduleAssignmentsPublicTalksView.xaml
    /// </summary>
    public partial class ScheduleAssignmentsPublicTalksView : UserControl
    {
        public ScheduleAssignmentsPublicTalksView()
        {
            InitializeComponent();
        }
    }
}
