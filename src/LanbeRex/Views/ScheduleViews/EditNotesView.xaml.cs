using System.Windows;

namespace LanbeRex.Views.ScheduleViews
{
    public partial class EditNotesView : Window
    {
        public EditNotesView(string title)
        {
            InitializeComponent();
            // TitleLabel is set by InitializeComponent, so this must follow it.
            TitleLabel.Content = title;
        }
    }
}
