using System.Windows;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesPhoneNumberAddEditView.xaml
    /// </summary>
    public partial class TerritoriesPhoneNumberAddEditView : Window
    {
        public TerritoriesPhoneNumberAddEditView()
        {
            InitializeComponent();
        }
    }
}
