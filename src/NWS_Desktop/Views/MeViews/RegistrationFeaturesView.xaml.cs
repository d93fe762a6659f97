using System.Windows;

namespace NWS_Desktop.Views.MeViews
{
    /// <summary>
    /// Interaction logic for RegistrationFeaturesView.xaml
    /// </summary>
    public partial class RegistrationFeaturesView : Window
    {
        public RegistrationFeaturesView()
        {
            InitializeComponent();
        }
    }
}
