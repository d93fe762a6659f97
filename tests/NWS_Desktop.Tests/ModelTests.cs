using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ModelTests
    {
        // The settings FileWriter serializes every data file with.
        private static readonly JsonSerializerSettings DataFileSettings =
            (JsonSerializerSettings)typeof(FileWriter).GetField("IgnoreDefaultsSettings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        [Fact]
        public void Persons_groups_and_families_are_written_by_the_data_writer_and_read_back_equal()
        {
            var data = new CongregationDataViewModel();
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy" };
            var writer = new FileWriter(data);
            var reader = new FileReader(data);

            writer.WritePersons(new List<Person> { new Person { ID = 7, FirstName = "Anna", LastName = "Berg", FamilyID = 3, FieldServiceGroupID = 2 } });
            writer.WriteFieldServiceGroups(new List<FieldServiceGroup> { new FieldServiceGroup { ID = 2, Name = "North" } });
            writer.WriteFamilies(new List<Family> { new Family { ID = 3, Name = "Berg", FamilyHeadID = 7 } });

            var person = reader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).Single();
            var group = reader.LoadFieldServiceGroups(ProgramConstants.MY_DATA_FOLDER, false).Single();
            var family = reader.LoadFamilies(ProgramConstants.MY_DATA_FOLDER, false).Single();
            Assert.Equal((7, "Anna", "Berg", 3, 2), (person.ID, person.FirstName, person.LastName, person.FamilyID, person.FieldServiceGroupID));
            Assert.Equal((2, "North"), (group.ID, group.Name));
            Assert.Equal((3, "Berg", 7), (family.ID, family.Name, family.FamilyHeadID));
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
