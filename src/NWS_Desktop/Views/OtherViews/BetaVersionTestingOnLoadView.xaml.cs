using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for BetaVersionTestingOnLoadView.xaml
    /// </summary>
    public partial class BetaVersionTestingOnLoadView : Window
    {
        public BetaVersionTestingOnLoadView()
        {
            InitializeComponent();
        }
    }
}
