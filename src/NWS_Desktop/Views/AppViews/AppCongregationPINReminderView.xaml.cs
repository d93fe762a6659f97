using System.Windows;

namespace NWS_Desktop.Views.AppViews
{
    /// <summary>
    /// Interaction logic for AppCongregationPINReminderView.xaml
    /// </summary>
    public partial class AppCongregationPINReminderView : Window
    {
        public AppCongregationPINReminderView()
        {
            InitializeComponent();
        }
    }
}
