using System.Windows;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesAddressEditView.xaml
    /// </summary>
    public partial class TerritoriesAddressEditView : Window
    {
        public TerritoriesAddressEditView()
        {
            InitializeComponent();
        }
    }
}
