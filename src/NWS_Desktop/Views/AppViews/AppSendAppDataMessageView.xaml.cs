using System.Windows;

namespace NWS_Desktop.Views.AppViews
{
    /// <summary>
    /// Interaction logic for AppSendAppDataMessageView.xaml
    /// </summary>
    public partial class AppSendAppDataMessageView : Window
    {
        public AppSendAppDataMessageView()
        {
            InitializeComponent();
        }
    }
}
