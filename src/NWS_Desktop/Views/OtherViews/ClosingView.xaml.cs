using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for ClosingView.xaml
    /// </summary>
    public partial class ClosingView : Window
    {
        public ClosingView()
        {
            InitializeComponent();
        }
    }
}
