using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for InternetConnectionProblemView.xaml
    /// </summary>
    public partial class InternetConnectionProblemView : Window
    {
        public InternetConnectionProblemView()
        {
            InitializeComponent();
        }
    }
}
