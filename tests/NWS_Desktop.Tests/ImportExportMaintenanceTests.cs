using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using PublicSpeakerSharing;
using Xunit;
using static NWS_Desktop.Tests.ImportExportScreen;

namespace NWS_Desktop.Tests
{
    public class ImportExportMaintenanceTests
    {
        // One congregation's "export maintenance categories and tasks to CSV" writes <path>-Categories.csv;
        // another's "import maintenance categories from CSV" button reads that file, typed into its dialog's
        // box: new names are added, a name it holds already (in any case) is not, and a deleted category never
        // leaves. Imported again, the result window shows the new import's log, not the one before.
        [Fact]
        public async Task Maintenance_categories_exported_to_CSV_are_imported_by_another_congregation()
        {
            var deleted = new MaintenanceTaskCategory { ID = 5, Name = "Old" };
            deleted.Delete(1);
            var source = Data("C1");
            source.MaintenanceTaskCategories = new ObservableCollection<MaintenanceTaskCategory> { new MaintenanceTaskCategory { ID = 3, Name = "Roof" }, new MaintenanceTaskCategory { ID = 4, Name = "Grounds" }, deleted };
            var target = TestSetup.Registered(Data("C2"));
            target.UserAccess.ScheduleMaintenanceAccess = ViewAccessTypes.Edit;
            target.MaintenanceTaskCategories.Add(new MaintenanceTaskCategory { ID = 9, Name = "roof" });
            string path = TempFile("");
            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "ExportMaintenanceCategoriesAndTasksToCSVExecute",
                new[] { typeof(string), typeof(string), typeof(string) }, path, "-Categories.csv", "-Tasks.csv"));

            var screen = new ImportExportViewModel(target, null);
            var shown = new List<string>();
            Window.Answer = dialog =>
            {
                if (dialog.GetType() == typeof(ImportFromCSVWindow))
                {
                    Assert.Contains(TestSetup.Xaml("ImportFromCSVWindow").Descendants(), e => e.Name.LocalName == "TextBox" && ((string)e.Attribute("Text") ?? "").Contains("ImportMaintenanceCategoriesFilePath"));
                    ((ImportFromModel)dialog.DataContext).ImportMaintenanceCategoriesFilePath = path + "-Categories.csv";
                    return true;
                }
                // The log the result window's box shows.
                Assert.IsType<file_import_popup_window>(dialog);
                var box = (TextBox)dialog.Content;
                shown.Add((string)dialog.DataContext.GetType().GetProperty(BindingOperations.GetBinding(box, TextBox.TextProperty).Path.Path).GetValue(dialog.DataContext));
                return true;
            };
            try
            {
                screen.ImportMaintenanceCategoriesFromCSV.Execute(null);
                await CloudFunctionsTests.Until(() => shown.Count == 1, "the first import's result");
                screen.ImportMaintenanceCategoriesFromCSV.Execute(null);
                await CloudFunctionsTests.Until(() => shown.Count == 2, "the second import's result");
            }
            finally
            {
                Window.Answer = null;
            }

            Assert.Equal(new[] { "roof", "Grounds" }, target.MaintenanceTaskCategories.Select(c => c.Name));
            Assert.NotEqual(0, target.MaintenanceTaskCategories[1].ID);
            Assert.Contains("Already Imported: Roof", shown[0]);
            Assert.Contains("Importing: Grounds", shown[0]);
            Assert.Contains("Already Imported: Grounds", shown[1]);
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

        // One congregation's "categories and tasks to NW Scheduler file", saved where its save dialog is answered,
        // read by another's "import maintenance categories and tasks from NW Scheduler file", the file typed into
        // its dialog's box as the XAML binds it: both categories and both tasks with their dates, at the next start.
        [Fact]
        public async Task Maintenance_categories_and_tasks_exported_to_an_NW_Scheduler_file_are_imported_by_another_congregation()
        {
            var source = Data("C1");
            source.MaintenanceTaskCategories.Add(new MaintenanceTaskCategory { ID = 3, Name = "Roof" });
            source.MaintenanceTaskCategories.Add(new MaintenanceTaskCategory { ID = 4, Name = "Grounds" });
            source.MaintenanceTasks.Add(new MaintenanceTask { ID = 1, CategoryID = 3, Name = "Check gutters", DatesCompleted = new() { new DateTime(2024, 3, 7), new DateTime(2023, 12, 1) } });
            source.MaintenanceTasks.Add(new MaintenanceTask { ID = 2, CategoryID = 4, Name = "Mow lawn" });
            var target = TestSetup.Registered(Data("C2"));
            target.UserAccess.ScheduleMaintenanceAccess = ViewAccessTypes.Edit;
            string file = TempFile(".nwp");
            var shown = new List<Type>();
            Microsoft.Win32.CommonDialog.Answer = dialog => { ((Microsoft.Win32.FileDialog)dialog).FileName = file; return true; };
            Window.Answer = dialog =>
            {
                shown.Add(dialog.GetType());
                if (dialog.GetType() == typeof(ImportMaintenanceCategoriesAndTasksWindow))
                {
                    var box = TestSetup.Xaml("ImportMaintenanceCategoriesAndTasksWindow").Descendants().Single(e => e.Name.LocalName == "TextBox");
                    dialog.DataContext.GetType().GetProperty(TestSetup.BindingPath(box, "Text")).SetValue(dialog.DataContext, file);
                }
                return true;
            };
            try
            {
                new ImportExportViewModel(source, null).ExportMaintenanceCategoriesAndTasksToNWScheduler.Execute(null);
                await CloudFunctionsTests.Until(() => shown.Count == 1, "the export's message");
                new ImportExportViewModel(target, null).ImportMaintenanceCategoriesAndTasksFromNWScheduler.Execute(null);
                await CloudFunctionsTests.Until(() => shown.Count == 3, "the import's result");
            }
            finally
            {
                Microsoft.Win32.CommonDialog.Answer = null;
                Window.Answer = null;
            }
            Assert.True(await target.SaveAsync());
            target.MaintenanceTaskCategories.Clear();
            target.MaintenanceTasks.Clear();
            target.LoadCategories(false);
            target.LoadTasks(false);

            Assert.Equal(new[] { typeof(MessageDialog), typeof(ImportMaintenanceCategoriesAndTasksWindow), typeof(file_import_popup_window) }, shown);
            Assert.Equal(new[] { "Grounds", "Roof" }, target.MaintenanceTaskCategories.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(new[] { ("Check gutters", "Roof", 2), ("Mow lawn", "Grounds", 0) }, target.MaintenanceTasksList.Select(t => (t.Name, target.MaintenanceTaskCategories.Single(c => c.ID == t.CategoryID).Name, t.DatesCompleted.Count)));
            Assert.Equal(new[] { new DateTime(2024, 3, 7), new DateTime(2023, 12, 1) }, target.MaintenanceTasksList[0].DatesCompleted);
        }
    }
}
