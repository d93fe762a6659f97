using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.Views.ScheduleViews
{
    public partial class EditNotesView : Window
    {
        public EditNotesView(string title)
        {
            InitializeComponent();
            // TitleLabel is set by InitializeComponent, so this must follow it.
            TitleLabel.Content = title;
        }

        /// <summary>
        /// The notes reach the view model only here, so Cancel leaves SelectedNotes as it was when
        /// the dialog opened.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NotesTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            DialogResult = true;
        }
    }
}
