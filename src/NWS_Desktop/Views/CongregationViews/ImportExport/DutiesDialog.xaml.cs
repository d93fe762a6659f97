using System.Windows;

namespace NWS_Desktop.Views.CongregationViews.ImportExport
{
    /// <summary>
    /// Interaction logic for DutiesDialog.xaml
    /// </summary>
    public partial class DutiesDialog : Window
    {
        public DutiesDialog()
        {
            InitializeComponent();
        }
    }
}
