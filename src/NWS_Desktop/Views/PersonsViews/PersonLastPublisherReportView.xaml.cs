using System.Windows;

namespace NWS_Desktop.Views.PersonsViews
{
    /// <summary>
    /// Interaction logic for PersonLastPublisherReportView.xaml
    /// </summary>
    public partial class PersonLastPublisherReportView : Window
    {
        public PersonLastPublisherReportView()
        {
            InitializeComponent();
        }
    }
}
