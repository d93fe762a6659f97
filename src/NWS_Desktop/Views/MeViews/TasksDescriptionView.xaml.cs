using System.Windows;

namespace NWS_Desktop.Views.MeViews
{
    /// <summary>
    /// Interaction logic for TasksDescriptionView.xaml
    /// </summary>
    public partial class TasksDescriptionView : Window
    {
        public TasksDescriptionView()
        {
            InitializeComponent();
        }
    }
}
