using System.Windows;

namespace NWS_Desktop.Views.PersonsViews
{
    /// <summary>
    /// Interaction logic for PersonSelectView.xaml
    /// </summary>
    public partial class PersonSelectView : Window
    {
        public PersonSelectView()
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
