using System.Windows;

namespace NWS_Desktop.Views.MeViews
{
    /// <summary>
    /// Interaction logic for QuickStepOptionsView.xaml
    /// </summary>
    public partial class QuickStepOptionsView : Window
    {
        public QuickStepOptionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes the window opened with ShowDialog; true is the confirmed
        /// answer, while Cancel or closing the window gives false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
