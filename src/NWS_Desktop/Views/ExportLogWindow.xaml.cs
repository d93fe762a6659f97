using System.Windows;

namespace NWS_Desktop.Views
{
    /// <summary>
    /// Interaction logic for ExportLogWindow.xaml
    /// </summary>
    public partial class ExportLogWindow : Window
    {
        public ExportLogWindow(string log, string title, string note)
        {
            InitializeComponent();
            Title = title;
            LogTextBox.Text = log;
            NoteText.Text = note;
        }
    }
}
