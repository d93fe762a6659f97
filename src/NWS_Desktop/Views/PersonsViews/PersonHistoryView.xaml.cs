using System.Windows;

namespace NWS_Desktop.Views.PersonsViews
{
    /// <summary>
    /// Interaction logic for PersonHistoryView.xaml
    /// </summary>
    public partial class PersonHistoryView : Window
    {
        public PersonHistoryView()
        {
            InitializeComponent();
        }
    }
}
