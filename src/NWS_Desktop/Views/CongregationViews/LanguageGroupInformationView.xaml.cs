using System.Windows;

namespace NWS_Desktop.Views.CongregationViews
{
    /// <summary>
    /// Interaction logic for LanguageGroupInformationView.xaml
    /// </summary>
    public partial class LanguageGroupInformationView : Window
    {
        public LanguageGroupInformationView()
        {
            InitializeComponent();
        }
    }
}
