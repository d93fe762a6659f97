using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class BackupRestoreView : UserControl
    {
        public BackupRestoreView()
        {
            InitializeComponent();
        }

        private BackupRestoreViewModel Screen => (BackupRestoreViewModel)DataContext;

        // The ticked data types are what the restore restores; the screen then shows what each
        // holds, and the backup's persons and territories to pick from.
        private void DataTypesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Screen.CheckedDataTypesCanRestore = new ObservableCollection<object>(DataTypesList.SelectedItems.Cast<object>());
            PersonsList.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            TerritoriesList.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            Screen.RestoreMotionAnimationCompleted();
        }

        private void PersonsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Screen.CheckedPersonsToRestore = new ObservableCollection<object>(PersonsList.SelectedItems.Cast<object>());
        }

        private void TerritoriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Screen.CheckedTerritoriesToRestore = new ObservableCollection<object>(TerritoriesList.SelectedItems.Cast<object>());
        }

        private void Everything_Checked(object sender, RoutedEventArgs e) => DataTypesList.SelectAll();

        private void Everything_Unchecked(object sender, RoutedEventArgs e) => DataTypesList.UnselectAll();
    }
}
