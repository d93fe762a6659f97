/*
 * Window logic that focuses the search box on opening, keeps the selected grid row in view, and
 * lets a left-button press anywhere drag the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.ScheduleViews
{
    public partial class ScheduleSelectOnePersonView : Window
    {
        public ScheduleSelectOnePersonView()
        {
            InitializeComponent();
            // SearchBox can be used only after InitializeComponent has built the XAML tree.
            SearchBox.Focus();
        }

        private void SelectPersonDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectPersonDataGrid.SelectedItem != null)
            {
                SelectPersonDataGrid.ScrollIntoView(SelectPersonDataGrid.SelectedItem);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove requires the left button to be held down, which is true inside this
            // handler.
            this.DragMove();
        }
    }
}
