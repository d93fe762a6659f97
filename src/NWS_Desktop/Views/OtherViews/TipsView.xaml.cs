using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for TipsView.xaml
    /// </summary>
    public partial class TipsView : Window
    {
        public TipsView()
        {
            InitializeComponent();
        }
    }
}
