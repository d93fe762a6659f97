using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ModelTests
    {
        // The settings FileWriter serializes every data file with.
        private static readonly JsonSerializerSettings DataFileSettings =
            (JsonSerializerSettings)typeof(FileWriter).GetField("IgnoreDefaultsSettings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static T RoundTrip<T>(T value) =>
            JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, DataFileSettings), DataFileSettings);

        [Fact]
        public void Groups_and_families_read_back_as_they_were_written_and_persons_read_from_a_data_file()
        {
            var groups = new List<FieldServiceGroup> { new FieldServiceGroup { ID = 2, Name = "North" } };
            var families = new List<Family> { new Family { ID = 3, Name = "Berg", FamilyHeadID = 8 } };
            // A person's display name reads the running application, so persons are read from a
            // data file's text (under its stored keys) rather than written first.
            const string personsFile = "[{\"ID\":7,\"a\":\"Anna\",\"b\":\"Berg\",\"f\":3,\"ax\":2}]";

            var groupsRead = RoundTrip(groups);
            var familiesRead = RoundTrip(families);
            var personRead = JsonConvert.DeserializeObject<List<Person>>(personsFile, DataFileSettings).Single();

            Assert.Equal((2, "North"), (groupsRead.Single().ID, groupsRead.Single().Name));
            Assert.Equal((3, "Berg", 8), (familiesRead.Single().ID, familiesRead.Single().Name, familiesRead.Single().FamilyHeadID));
            Assert.Equal((7, "Anna", "Berg", 3, 2), (personRead.ID, personRead.FirstName, personRead.LastName, personRead.FamilyID, personRead.FieldServiceGroupID));
        }

        [Theory]
        [InlineData("{\"ID\":42}", 42, false)]
        [InlineData("{\"ID\":\"P-0042\"}", 42, true)]
        [InlineData("{\"ID\":\"abc\"}", 0, true)]
        [InlineData("{\"ID\":null}", 0, false)]
        public void A_stored_person_id_of_another_json_type_is_recovered_from_its_digits(string json, int id, bool converted)
        {
            var person = JsonConvert.DeserializeObject<Person>(json, DataFileSettings);

            Assert.Equal(id, person.ID);
            Assert.Equal(converted, person.WasLegacyConverted);
        }
    }
}
