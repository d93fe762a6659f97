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

        /// <summary>The number typed for a person or group (0 when no number was typed).</summary>
        public int ResultLookupAssignToID { get; private set; }

        /// <summary>The text typed for a free-text assignee.</summary>
        public string ResultAssignToText { get; private set; } = string.Empty;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ResultAssignToText = AssignToText.Text.Trim();
            ResultLookupAssignToID = int.TryParse(ResultAssignToText, out int id) ? id : 0;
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
