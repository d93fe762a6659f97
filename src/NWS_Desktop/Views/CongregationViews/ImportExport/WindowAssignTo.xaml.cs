using NWS_Desktop.UI_Objects.Enums;
using System.Windows;

namespace NWS_Desktop.Views.CongregationViews.ImportExport
{
    /// <summary>
    /// Interaction logic for WindowAssignTo.xaml
    /// </summary>
    public partial class WindowAssignTo : Window
    {
        public WindowAssignTo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The choice made when the dialog was confirmed; free text when no other option is ticked.
        /// </summary>
        public AssignToTypes ResultAssignToType { get; private set; } = AssignToTypes.FreeText;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (PersonRadio.IsChecked == true)
                ResultAssignToType = AssignToTypes.Person;
            else if (FieldServiceGroupRadio.IsChecked == true)
                ResultAssignToType = AssignToTypes.FieldServiceGroup;
            else if (OtherGroupRadio.IsChecked == true)
                ResultAssignToType = AssignToTypes.OtherGroup;
            DialogResult = true;
        }
    }
}
