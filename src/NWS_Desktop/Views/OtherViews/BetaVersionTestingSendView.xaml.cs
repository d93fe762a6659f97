using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for BetaVersionTestingSendView.xaml
    /// </summary>
    public partial class BetaVersionTestingSendView : Window
    {
        public BetaVersionTestingSendView()
        {
            InitializeComponent();
        }
    }
}
