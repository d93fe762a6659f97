using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for LocationsView.xaml
    /// </summary>
    public partial class LocationsView : Window
    {
        public LocationsView()
        {
            InitializeComponent();
        }
    }
}
