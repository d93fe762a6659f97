using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels.CongregationViewModels;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ImportExportTests
    {
        // The import/export screen's export of territory assignments (ExportTerritoryAssignmentsToCSV
        // asks for the file, then writes it through this method).
        [Fact]
        public void Territory_assignments_export_writes_each_territorys_history_oldest_first_in_category_order()
        {
            var data = (CongregationDataViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CongregationDataViewModel));
            data.Settings = new Settings { ShortDateFormat = "yyyy-MM-dd" };
            data.ProgramUI = new ProgramUI();
            data.CongregationLanguageUI = new ProgramUI();
            data.ProgramLanguageCultureInfo = CultureInfo.InvariantCulture;
            data.Congregation = new Congregation { ID = "C1", Name = "Riverside" };
            data.Persons = new ObservableCollection<Person> { new Person { ID = 1, FirstName = "Anna", LastName = "Berg" } };
            data.FieldServiceGroups = new ObservableCollection<FieldServiceGroup> { new FieldServiceGroup { ID = 3, Name = "North" } };
            data.TerritoryCategories = new ObservableCollection<TerritoryCategory>
            {
                new TerritoryCategory { ID = 1, Name = "Town", Code = "T" },
                new TerritoryCategory { ID = 2, Name = "Business", Code = "B" },
            };
            data.Territories = new ObservableCollection<Territory>
            {
                new Territory { ID = 10, CategoryID = 1, Number = 4 },
                new Territory { ID = 11, CategoryID = 2, Number = 9 },
            };
            data.TerritoryAssignments = new ObservableCollection<TerritoryAssignment>
            {
                new TerritoryAssignment { ID = 1, TerritoryID = 10, AssignedPublisherID = 1, DateAssigned = new DateTime(2024, 5, 2) },
                new TerritoryAssignment { ID = 2, TerritoryID = 10, AssignedPublisherID = 1, DateAssigned = new DateTime(2024, 1, 5), DateCompleted = new DateTime(2024, 3, 1) },
                new TerritoryAssignment { ID = 3, TerritoryID = 11, AssignedFieldServiceGroupID = 3, DateAssigned = new DateTime(2024, 2, 1) },
            };
            var screen = new ImportExportViewModel(data, null);
            string file = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".csv");
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            var export = typeof(ImportExportViewModel).GetMethod("ExportTerritoryAssignmentsToCSVExecute", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(string) });
            string error = (string)export.Invoke(screen, new object[] { file });

            Assert.Equal(string.Empty, error);
            var rows = HelperMethods.GetCSVRecords(file);
            Assert.Equal(new[] { "B-9", "T-4", "T-4" }, rows.Select(r => (string)r.territorynumber));
            Assert.Equal(new[] { "3", "1", "1" }, rows.Select(r => (string)r.personid));
            Assert.Equal(new[] { "1", "0", "0" }, rows.Select(r => (string)r.assignmenttype));
            Assert.Equal(new[] { "North", "2024-01-05", "2024-03-01" }, new[] { (string)rows[0].personname, (string)rows[1].startdate, (string)rows[1].enddate });
            Assert.Equal(string.Empty, (string)rows[2].enddate);
        }
    }
}
