using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for MaintenanceTaskCategoriesView.xaml
    /// </summary>
    public partial class MaintenanceTaskCategoriesView : Window
    {
        public MaintenanceTaskCategoriesView()
        {
            InitializeComponent();
        }
    }
}
