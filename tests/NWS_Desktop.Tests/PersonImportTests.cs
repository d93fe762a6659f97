using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class PersonImportTests
    {
        // The importer compares its column headers with hidden strings, which read as their own
        // numbers: name, address, home phone, mobile phone, email, elder, servant, status, group.
        private const string Header = "-280996488,-280941444,-280996536,-280996517,-280996684,-280996677,-280961166,-280996733,-280996708";

        private static (string log, List<FieldServiceGroup> groups, List<Person> persons) Import(string rows)
        {
            var data = new CongregationDataViewModel();
            data.Congregation = new Congregation { ID = "500" };
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "persons.csv");
            File.WriteAllText(file, Header + "\n" + rows);
            return new PersonImporter2(data).ImportFromCsv(file);
        }

        [Fact]
        public void Persons_are_imported_from_a_csv_with_their_fields_privileges_and_groups()
        {
            var (log, groups, persons) = Import(
                "Dahl Carl,\"1 Main St, Town\",555-0101,555-0102,carl@example.org,x,,,North\n" +
                "Falk Erik,2 Elm St,,555-0202,,,x,,South\n" +
                "Holm Ida,,,,ida@example.org,,,-280913978,North\n" +
                "Juhl Eva,,,,,,,,\n");

            Assert.Equal(string.Empty, log);
            Assert.Equal(new[] { (10002, "North"), (10003, "South") }, groups.Select(g => (g.ID, g.Name)));
            Assert.Equal(new[] { (1, "Carl", "Dahl"), (2, "Erik", "Falk"), (3, "Ida", "Holm"), (4, "Eva", "Juhl") }, persons.Select(p => (p.ID, p.FirstName, p.LastName)));
            Assert.All(persons, p => Assert.Equal("500", p.CongregationID));
            Assert.Equal(("1 Main St, Town", "555-0101", "555-0102", "carl@example.org"), (persons[0].Address, persons[0].PhoneHome, persons[0].PhoneMobile, persons[0].Email));
            Assert.Equal(new[] { (Gender.Male, Privilege.E, 10002), (Gender.Male, Privilege.MS, 10003), (Gender.Female, Privilege.No, 10002), (Gender.Female, Privilege.PUB, 0) },
                persons.Select(p => (p.Gender, p.Privilege, p.FieldServiceGroupID)));
        }

        // The name is the one column the importer always reads, "Last First"; a row whose name is
        // blank gives no person, as in the program's person reader.
        [Theory]
        [InlineData("Dahl Carl Otto", "Carl", "Dahl")]
        [InlineData("Dahl", "", "Dahl")]
        [InlineData("", null, null)]
        public void The_name_cell_is_read_last_name_first_and_a_blank_one_gives_no_person(string name, string firstName, string lastName)
        {
            var (_, _, persons) = Import(name + ",1 Main St,,,,,,,\n");

            var expected = lastName == null ? new (string, string, string)[0] : new[] { (firstName, lastName, "1 Main St") };
            Assert.Equal(expected, persons.Select(p => (p.FirstName, p.LastName, p.Address)));
        }

        // A Deckhand persons file, as the import screen hands it on once its open dialog is answered:
        // the status column (CA) gives the pioneer status, with no privilege column (CP) in the file;
        // a blank group cell (CFN) leaves the person in no group and makes no group.
        [Fact]
        public void A_deckhand_persons_files_status_column_gives_the_pioneer_status()
        {
            var data = TestSetup.Registered(new CongregationDataViewModel { Congregation = new Congregation { ID = "500" } });
            string file = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".csv");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "C_FNForName,C_LNForName,CA,CFN\nAnna,Berg,regular,\nCarl,Dahl,auxiliary,North\n");

            NWS_Desktop.Helpers.ImportExportExecution.ImportPersonsFromDeckhand(data.Congregation, file, data);

            Assert.Equal(new[] { ("Anna", PioneerStatusTypes.RegularPioneer), ("Carl", PioneerStatusTypes.AuxiliaryPioneer) },
                data.PersonsList.OrderBy(p => p.FirstName).Select(p => (p.FirstName, p.PioneerStatus)));
            var north = Assert.Single(data.FieldServiceGroupsList);
            Assert.Equal("North", north.Name);
            Assert.Equal(new[] { ("Anna", 0), ("Carl", north.ID) }, data.PersonsList.OrderBy(p => p.FirstName).Select(p => (p.FirstName, p.FieldServiceGroupID)));
        }
    }
}
