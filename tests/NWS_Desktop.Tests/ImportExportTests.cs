using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using Xunit;
using static NWS_Desktop.Tests.ImportExportScreen;

namespace NWS_Desktop.Tests
{
    public class ImportExportTests
    {
        // Persons exported by one congregation's import/export screen (its person transfer file) are
        // imported by another's: added under new IDs where theirs are taken, their reports with them.
        [Fact]
        public void Persons_exported_with_their_reports_are_imported_by_another_congregation()
        {
            var anna = new Person { ID = 5, FirstName = "Anna", LastName = "Berg" };
            var source = Data("C1", anna, new Person { ID = 6, FirstName = "Carl", LastName = "Dahl" });
            source.PublisherReports.Add(new PublisherReport { ID = 1, PersonID = 5, Date = new DateTime(2024, 3, 1), Hours = 12 });
            var target = Data("C2", new Person { ID = 5, FirstName = "Eva", LastName = "Falk" });
            string file = TempFile(".nws");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null) { PersonsIncludePublisherReports = true }, "WriteNWSchedulerFile", file, source.Persons.ToList()));
            Call(new ImportExportViewModel(target, null), "ImportKhsFile", file);

            Assert.Equal(new[] { "Anna", "Carl", "Eva" }, target.Persons.Select(p => p.FirstName).OrderBy(n => n));
            var imported = target.Persons.Single(p => p.FirstName == "Anna");
            Assert.NotEqual(5, imported.ID);
            Assert.Equal("C2", imported.CongregationID);
            Assert.Equal(12, target.PublisherReports.Single().Hours);
            Assert.Equal(imported.ID, target.PublisherReports.Single().PersonID);
        }

        // The screen's TSWin import (RunTsWinImport, handed the folder its dialog picks) updates a publisher
        // already there from Publishers.xml, which holds no pioneer status, anointed flag, first month,
        // middle name, phones or email; its city, postal code and address info belong to the address.
        [Fact]
        public void A_publisher_imported_again_from_tswin_keeps_his_pioneer_status_anointed_and_first_month()
        {
            var first = new DateTime(2020, 9, 1);
            var target = Data("C1", new Person { ID = 1, CongregationID = "C1", FirstName = "Anna", LastName = "Berg", PioneerStatus = PioneerStatusTypes.RegularPioneer, Anointed = true, DateOfFirstMonth = first,
                MiddleName = "Maria", PhoneHome = "555-0101", PhoneMobile = "555-0102", PhoneWork = "555-0103", Email = "anna@example.org" });
            string folder = Directory.CreateDirectory(TempFile("")).FullName;
            File.WriteAllText(Path.Combine(folder, "Publishers.xml"), "<TSWIN><PUBLISHERLIST><PUBLISHER><FIRSTNAME>Anna</FIRSTNAME><LASTNAME>Berg</LASTNAME>" +
                "<ADDRESS>1 Main St</ADDRESS><CITY>Town</CITY><ZIP>12345</ZIP><ADDRESSINFO>Flat 2</ADDRESSINFO><NICKNAME>Annie</NICKNAME></PUBLISHER></PUBLISHERLIST></TSWIN>");

            Call(new ImportExportViewModel(target, null), "RunTsWinImport", folder);

            var anna = Assert.Single(target.Persons);
            Assert.Equal((PioneerStatusTypes.RegularPioneer, true, (DateTime?)first), (anna.PioneerStatus, anna.Anointed, anna.DateOfFirstMonth));
            Assert.Equal("1 Main St, Town, 12345, Flat 2", anna.Address);
            Assert.Equal(("Maria", "555-0101", "555-0102", "555-0103", "anna@example.org"), (anna.MiddleName, anna.PhoneHome, anna.PhoneMobile, anna.PhoneWork, anna.Email));
        }

        // The import/export screen's export of territory assignments (ExportTerritoryAssignmentsToCSV
        // asks for the file, then writes it through this method).
        [Fact]
        public void Territory_assignments_export_writes_each_territorys_history_oldest_first_in_category_order()
        {
            var data = Data("C1", new Person { ID = 1, FirstName = "Anna", LastName = "Berg" });
            data.FieldServiceGroups.Add(new FieldServiceGroup { ID = 3, Name = "North" });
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
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(data, null), "ExportTerritoryAssignmentsToCSVExecute", new[] { typeof(string) }, file));
            var rows = HelperMethods.GetCSVRecords(file);
            Assert.Equal(new[] { "B-9", "T-4", "T-4" }, rows.Select(r => (string)r.territorynumber));
            Assert.Equal(new[] { "3", "1", "1" }, rows.Select(r => (string)r.personid));
            Assert.Equal(new[] { "1", "0", "0" }, rows.Select(r => (string)r.assignmenttype));
            Assert.Equal(new[] { "North", "2024-01-05", "2024-03-01" }, new[] { (string)rows[0].personname, (string)rows[1].startdate, (string)rows[1].enddate });
            Assert.Equal(string.Empty, (string)rows[2].enddate);
        }

        // The screen's export for the circuit overseer's program (ExportForCircuitOverseerTimothy asks
        // for the file, then writes it through this method): baptized are publishers, servants and
        // elders, and each pioneer kind is flagged as itself.
        [Fact]
        public void Persons_exported_for_the_circuit_overseer_are_flagged_baptized_and_field_missionary_as_they_are()
        {
            var data = Data("C1",
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.UBP, PioneerStatus = PioneerStatusTypes.SpecialPioneer },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, PioneerStatus = PioneerStatusTypes.FieldMissionary },
                new Person { ID = 3, FirstName = "Eva", LastName = "Falk", Privilege = Privilege.PUB });
            string file = TempFile(".json");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(data, null), "ExportPersonsToJson", file));
            var rows = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(file));
            Assert.Equal(new[] { false, true, true }, rows.Select(r => (bool)r["isBaptized"]));
            Assert.Equal(new[] { false, true, false }, rows.Select(r => (bool)r["privilegeFieldMissionary"]));
        }
    }
}
