using System.Windows;

namespace NWS_Desktop.Views.CongregationViews.ImportExport
{
    /// <summary>
    /// Interaction logic for InformationMessageBox.xaml
    /// </summary>
    public partial class InformationMessageBox : Window
    {
        public InformationMessageBox(string message)
        {
            InitializeComponent();
            Message.Text = message;
        }
    }
}
