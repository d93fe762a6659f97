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

        // The same export's <path>-Tasks.csv read by another congregation's "import maintenance tasks
        // from CSV" (ImportMaintenanceTasks): each task comes back with its name, notes, link and
        // completed dates, under a category of its category's name that the import creates.
        [Fact]
        public void Maintenance_tasks_exported_to_CSV_are_imported_with_their_fields_by_another_congregation()
        {
            var source = Data("C1");
            source.MaintenanceTaskCategories.Add(new MaintenanceTaskCategory { ID = 3, Name = "Roof" });
            source.MaintenanceTasks.Add(new MaintenanceTask { ID = 1, CategoryID = 3, Name = "Check gutters", Description = "Clear the leaves", Link = "https://example.org/gutters", DatesCompleted = new() { new DateTime(2024, 3, 7), new DateTime(2023, 12, 1) } });
            var target = Data("C2");
            string path = TempFile("");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "ExportMaintenanceCategoriesAndTasksToCSVExecute",
                new[] { typeof(string), typeof(string), typeof(string) }, path, "-Categories.csv", "-Tasks.csv"));
            Call(new ImportExportViewModel(target, null), "ImportMaintenanceTasks", new[] { typeof(string) }, path + "-Tasks.csv");

            var task = Assert.Single(target.MaintenanceTasks);
            Assert.Equal(("Check gutters", "Clear the leaves", "https://example.org/gutters", "Roof"), (task.Name, task.Description, task.Link, target.MaintenanceTaskCategories.Single(c => c.ID == task.CategoryID).Name));
            Assert.Equal(new[] { new DateTime(2024, 3, 7), new DateTime(2023, 12, 1) }, task.DatesCompleted);
        }
    }
}
