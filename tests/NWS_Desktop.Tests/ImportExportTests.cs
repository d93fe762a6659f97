using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ImportExportTests
    {
        // A congregation's data object as the import/export screen reads it; its constructor can't
        // run here (see DataTests), so its writer, reader, licence state and save timer are set as it sets them.
        private static CongregationDataViewModel Data(string id, params Person[] persons)
        {
            var data = (CongregationDataViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CongregationDataViewModel));
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy", ZIP_KEY = "zip key", PERSONS_TRANSFER_KEY = "transfer key" };
            data.Settings = new Settings { ShortDateFormat = "yyyy-MM-dd" };
            data.ProgramUI = new ProgramUI();
            data.CongregationLanguageUI = new ProgramUI();
            data.ProgramLanguageCultureInfo = CultureInfo.InvariantCulture;
            data.Congregation = new Congregation { ID = id, Name = id };
            data.CongregationApp = new CongregationApp();
            data.Persons = new ObservableCollection<Person>(persons);
            data.PublisherReports = new ObservableCollection<PublisherReport>();
            data.EmergencyContacts = new ObservableCollection<EmergencyContact>();
            data.SharedPersons = new ObservableCollection<SharedPerson>();
            data.DataTimestamps = new DataTimestamps();
            data.UserAccess = new UserAccess { PersonPublisherRecordsAccess = ViewAccessTypes.Edit, PublisherRecordsGroupID = -1 };
            typeof(CongregationDataViewModel).GetField(nameof(CongregationDataViewModel.FileWriter)).SetValue(data, new FileWriter(data));
            typeof(CongregationDataViewModel).GetField(nameof(CongregationDataViewModel.DataService)).SetValue(data, new DataFileLoader(data));
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            typeof(CongregationDataViewModel).GetField("ConnectionTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new System.Windows.Threading.DispatcherTimer());
            return data;
        }

        private static string Call(ImportExportViewModel screen, string method, params object[] arguments) =>
            (string)typeof(ImportExportViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, arguments);

        // Persons exported by one congregation's import/export screen (its person transfer file) are
        // imported by another's: added under new IDs where theirs are taken, their reports with them.
        [Fact]
        public void Persons_exported_with_their_reports_are_imported_by_another_congregation()
        {
            var anna = new Person { ID = 5, FirstName = "Anna", LastName = "Berg" };
            var source = Data("C1", anna, new Person { ID = 6, FirstName = "Carl", LastName = "Dahl" });
            source.PublisherReports.Add(new PublisherReport { ID = 1, PersonID = 5, Date = new DateTime(2024, 3, 1), Hours = 12 });
            var target = Data("C2", new Person { ID = 5, FirstName = "Eva", LastName = "Falk" });
            string file = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".nws");
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null) { PersonsIncludePublisherReports = true }, "WriteNWSchedulerFile", file, source.Persons.ToList()));
            Call(new ImportExportViewModel(target, null), "ImportKhsFile", file);

            Assert.Equal(new[] { "Anna", "Carl", "Eva" }, target.Persons.Select(p => p.FirstName).OrderBy(n => n));
            var imported = target.Persons.Single(p => p.FirstName == "Anna");
            Assert.NotEqual(5, imported.ID);
            Assert.Equal("C2", imported.CongregationID);
            Assert.Equal(12, target.PublisherReports.Single().Hours);
            Assert.Equal(imported.ID, target.PublisherReports.Single().PersonID);
        }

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
