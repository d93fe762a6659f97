using System.Windows;

namespace NWS_Desktop.Views.CongregationSharingViews
{
    /// <summary>
    /// Interaction logic for CongregationSharingRestoreSharedPersonsView.xaml
    /// </summary>
    public partial class CongregationSharingRestoreSharedPersonsView : Window
    {
        public CongregationSharingRestoreSharedPersonsView()
        {
            InitializeComponent();
        }
    }
}
