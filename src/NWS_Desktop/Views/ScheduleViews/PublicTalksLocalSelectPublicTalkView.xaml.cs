using System.Windows;

namespace NWS_Desktop.Views.ScheduleViews
{
    /// <summary>
    /// Interaction logic for PublicTalksLocalSelectPublicTalkView.xaml
    /// </summary>
    public partial class PublicTalksLocalSelectPublicTalkView : Window
    {
        public PublicTalksLocalSelectPublicTalkView()
        {
            InitializeComponent();
        }
    }
}
