using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for TestInternetConnectionView.xaml
    /// </summary>
    public partial class TestInternetConnectionView : Window
    {
        public TestInternetConnectionView()
        {
            InitializeComponent();
        }
    }
}
