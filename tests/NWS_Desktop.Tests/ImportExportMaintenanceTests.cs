using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using Xunit;
using static NWS_Desktop.Tests.ImportExportScreen;

namespace NWS_Desktop.Tests
{
    public class ImportExportMaintenanceTests
    {
        // One congregation's "export maintenance categories and tasks to CSV" writes <path>-Categories.csv;
        // another's "import maintenance categories from CSV" reads that file: new names are added,
        // a name it holds already (in any case) is not, and a deleted category never leaves.
        [Fact]
        public void Maintenance_categories_exported_to_CSV_are_imported_by_another_congregation()
        {
            var deleted = new MaintenanceTaskCategory { ID = 5, Name = "Old" };
            deleted.Delete(1);
            var source = Data("C1");
            source.MaintenanceTaskCategories = new ObservableCollection<MaintenanceTaskCategory> { new MaintenanceTaskCategory { ID = 3, Name = "Roof" }, new MaintenanceTaskCategory { ID = 4, Name = "Grounds" }, deleted };
            var target = Data("C2");
            target.MaintenanceTaskCategories.Add(new MaintenanceTaskCategory { ID = 9, Name = "roof" });
            string path = TempFile("");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "ExportMaintenanceCategoriesAndTasksToCSVExecute",
                new[] { typeof(string), typeof(string), typeof(string) }, path, "-Categories.csv", "-Tasks.csv"));
            string log = Call(new ImportExportViewModel(target, null), "ImportMaintenanceCategories", new[] { typeof(string) }, path + "-Categories.csv");

            Assert.Equal(new[] { "roof", "Grounds" }, target.MaintenanceTaskCategories.Select(c => c.Name));
            Assert.NotEqual(0, target.MaintenanceTaskCategories[1].ID);
            Assert.Contains("Already Imported: Roof", log);
        }
    }
}
