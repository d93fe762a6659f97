/*
 * Code-behind for the away-periods window. Its button handler runs the view model's NewAwayPeriod
 * command, then selects the last row, scrolls it into view and gives that row an arrow cursor.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.ViewModels;
using PublicSpeakerSharing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Views.PersonsViews
{
    /// <summary>
    /// Interaction logic for PersonAwayView.xaml
    /// </summary>
    public partial class PersonAwayView : Window
    {
        public PersonAwayView()
        {
            InitializeComponent();
        }

        private void NewAwayPeriodButton_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null for any other DataContext type. No period is added then, but
            // the last existing row is still selected.
            var viewModel = (DataContext as PersonEditorViewModel);
            if (viewModel != null)
            {
                viewModel.NewAwayPeriod.Execute(null);
            }

            // UpdateLayout forces the list to generate its rows, so ScrollIntoView and
            // ContainerFromIndex can reach the selected row's ListViewItem.
            this.AwayPeroidsListView.SelectedIndex = AwayPeroidsListView.Items.Count - 1;
            this.AwayPeroidsListView.UpdateLayout();
            if (this.AwayPeroidsListView.SelectedIndex >= 0)
            {
                this.AwayPeroidsListView.ScrollIntoView(this.AwayPeroidsListView.Items[this.AwayPeroidsListView.SelectedIndex]);
                this.AwayPeroidsListView.UpdateLayout();
                var item = (ListViewItem)(AwayPeroidsListView.ItemContainerGenerator.ContainerFromIndex(AwayPeroidsListView.SelectedIndex));
                item.ForceCursor = true;
                item.Cursor = Cursors.Arrow;
            }
        }
    }
}
