using System;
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
    public class ImportExportTerritoriesTests
    {
        // A territory's addresses exported by one congregation's import/export screen (ExportTerritory,
        // which its export commands hand the chosen file to) are imported by another's CSV address
        // import (TerritoryProcessor) into its territory of the same category and number.
        [Fact]
        public void Territory_addresses_exported_to_csv_are_imported_into_the_matching_territory_of_another_congregation()
        {
            var territory = new Territory { ID = 7, CategoryID = 1, Number = 4, Suffix = "A" };
            var source = Data("C1");
            source.TerritoryCategories.Add(new TerritoryCategory { ID = 1, Name = "Town", Code = "T" });
            source.Territories.Add(territory);
            source.TerritoryAddresses.Add(new TerritoryAddress
            {
                ID = 101, TerritoryID = 7, Number = "12", Street = "Main St", Suburb = "Riverside", PostalCode = "4000", State = "QLD",
                Name = "Smith", Phone = "555 0101", Notes = "Dog", AddressType = (int)TerritoryAddressTypes.Business,
                Status = (int)AddressVisitStatuses.NotHome, NotHomeAttempt = 2, Date1 = new DateTime(2024, 5, 2), Date2 = new DateTime(2024, 6, 1),
            });
            source.TerritoryAddresses.Add(new TerritoryAddress { ID = 102, TerritoryID = 7, Number = "5", Street = "High St", Suburb = "Riverside", AddressType = (int)TerritoryAddressTypes.Apartment });
            source.TerritoryAddressApartments.Add(new TerritoryAddressApartment { ID = 103, TerritoryID = 7, TerritoryAddressID = 102, Number = "2B", Name = "Lee", Status = (int)AddressVisitStatuses.DoNotCall, Date1 = new DateTime(2024, 4, 3) });
            var target = Data("C2");
            target.TerritoryCategories.Add(new TerritoryCategory { ID = 5, Name = "Town", Code = "T" });
            target.Territories.Add(new Territory { ID = 9, CategoryID = 5, Number = 4, Suffix = "A" });
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "ExportTerritory", territory, file));
            new TerritoryProcessor(target).ImportTerritoryAddressesByExcelFile(file, string.Empty);

            Assert.Single(target.Territories);
            var house = target.TerritoryAddresses.Single(a => a.Street == "Main St");
            Assert.Equal((9, "12", "Riverside", "4000", "QLD"), (house.TerritoryID, house.Number, house.Suburb, house.PostalCode, house.State));
            Assert.Equal(("Smith", "555 0101", "Dog"), (house.Name, house.Phone, house.Notes));
            Assert.Equal((int)TerritoryAddressTypes.Business, house.AddressType);
            Assert.Equal((int)AddressVisitStatuses.NotHome, house.Status);
            Assert.Equal((new DateTime(2024, 5, 2), new DateTime(2024, 6, 1)), (house.Date1, house.Date2));
            var building = target.TerritoryAddresses.Single(a => a.Street == "High St");
            Assert.Equal(("5", (int)TerritoryAddressTypes.Apartment), (building.Number, building.AddressType));
            var apartment = target.TerritoryAddressApartments.Single();
            Assert.Equal((building.ID, 9, "2B", "Lee"), (apartment.TerritoryAddressID, apartment.TerritoryID, apartment.Number, apartment.Name));
            Assert.Equal((int)AddressVisitStatuses.DoNotCall, apartment.Status);
            Assert.Equal(new DateTime(2024, 4, 3), apartment.Date1);
        }

        // Territory Helper's territories (GeoJSON), as its import reads the downloaded file, again: a
        // feature whose boundary is a plain Polygon (not read) updates the territory and leaves its map.
        [Fact]
        public void A_territory_imported_again_keeps_its_stored_boundary_when_the_files_boundary_is_not_read()
        {
            var data = Data("C1");
            data.TerritoryCategories.Add(new TerritoryCategory { ID = 1, Name = "Town", Code = "T" });
            data.Territories.Add(new Territory { ID = 7, CategoryID = 1, Number = 4, MapPolygon = "POLYGON((0 0,0 1,1 1,0 0))", CenterLatitude = 0.5, CenterLongitude = 0.5 });
            string file = TempFile(".json");
            File.WriteAllText(file, "{\"features\":[{\"properties\":{\"name\":\"4\",\"category_code\":\"T\",\"extra\":\"Gate\"},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0,0],[0,1],[1,1],[0,0]]]}}]}");

            TerritoryImporter2.ImportTerritoriesFromJson(file, data);

            var territory = Assert.Single(data.Territories);
            Assert.Equal(("Gate", "POLYGON((0 0,0 1,1 1,0 0))", 0.5, 0.5), (territory.CustomNotes1, territory.MapPolygon, territory.CenterLatitude, territory.CenterLongitude));
        }

        // Territory Helper's addresses (CSV), as its import reads the downloaded file: rows of territory
        // "12-A" in a category the congregation doesn't have yet all go into one new territory 12 A.
        [Fact]
        public void Addresses_of_a_new_category_and_a_numbered_territory_with_a_suffix_go_into_one_territory()
        {
            var data = Data("C1");
            string file = TempFile(".csv");
            File.WriteAllText(file, "Category,Number,Street\nTown,12-A,Main St\nTown,12-A,High St\n");

            TerritoryImporter2.ImportAddressesFromCsv(HelperMethods.GetCSVRecords(file), data, null);

            var territory = Assert.Single(data.Territories);
            Assert.Equal((12, "A"), (territory.Number, territory.Suffix));
            Assert.Equal(new[] { "High St", "Main St" }, data.TerritoryAddresses.Where(a => a.TerritoryID == territory.ID).Select(a => a.Street).OrderBy(a => a));
        }

        // Territory Assistant's territories (CSV), as the import screen hands the chosen file to TerritoryProcessor:
        // rows of territory 12 without a category but with suffixes A and B make two territories, 12 A and 12 B,
        // each with its own assignment.
        [Fact]
        public void Territory_assistant_rows_of_one_number_with_different_suffixes_make_separate_territories()
        {
            var data = Data("C1");
            string file = TempFile(".csv");
            File.WriteAllText(file, "TerritoryNumber,Suffix,AssignedTo,LastAssigned,LastReturned\n12,A,Ann Lee,2024-01-05,2024-02-01\n12,B,Ann Lee,2024-03-05,2024-04-01\n");

            new TerritoryProcessor(data).ImportTerritoryAddressesFromTerritoryAssistantFile(file);

            Assert.Equal(new[] { (12, "A"), (12, "B") }, data.Territories.Select(t => (t.Number, t.Suffix)).OrderBy(t => t.Suffix));
            Assert.Equal(new (string, DateTime?)[] { ("A", new DateTime(2024, 1, 5)), ("B", new DateTime(2024, 3, 5)) },
                data.TerritoryAssignments.Select(a => (data.Territories.Single(t => t.ID == a.TerritoryID).Suffix, a.DateAssigned)).OrderBy(a => a.Item1));
        }
    }
}
