using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for PublicTalksLocalEnterPastHistoryView.xaml
    /// </summary>
    public partial class PublicTalksLocalEnterPastHistoryView : Window
    {
        public PublicTalksLocalEnterPastHistoryView()
        {
            InitializeComponent();
        }
    }
}
