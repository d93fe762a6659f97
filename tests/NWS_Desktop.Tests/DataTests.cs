using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class DataTests
    {
        // The data object as its constructor makes it (with its FileWriter, FileReader and
        // DataService), given the config and settings the start loads.
        private static (CongregationDataViewModel data, FileWriter writer, FileReader reader) NewData()
        {
            var data = new CongregationDataViewModel();
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy" };
            data.Settings = new Settings();
            var writer = data.FileWriter;
            var reader = data.FileReader;
            return (data, writer, reader);
        }

        [Fact]
        public void A_changed_person_is_saved_by_the_data_object_and_read_back()
        {
            var (data, writer, reader) = NewData();
            data.Persons = new ObservableCollection<Person>();
            writer.WriteCongregation(new Congregation { Name = "Lakeside" });
            writer.WritePersons(new List<Person> { new Person { ID = 7, FirstName = "Anna", LastName = "Berg" } });

            data.LoadCongregation(false);
            Assert.True(data.LoadPersons(false).Item1);
            data.Persons.Single().LastName = "Dahl";
            data.SavePersons();

            Assert.Equal("Lakeside", data.Congregation.Name);
            Assert.Equal("Dahl", reader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).Single().LastName);
        }

        [Fact]
        public void The_meeting_times_of_an_other_group_survive_its_data_file()
        {
            var (data, _, reader) = NewData();
            data.OtherGroups = new ObservableCollection<OtherGroup>
            {
                new OtherGroup { ID = 3, Name = "Sign language", WeekendMeetingTime = new DateTime(2024, 1, 7, 10, 30, 0), MidweekMeetingTime = new DateTime(2024, 1, 3, 19, 15, 0) },
            };

            data.SaveOtherGroups();

            var group = reader.LoadOtherGroups(ProgramConstants.MY_DATA_FOLDER, false).Single();
            Assert.Equal((3, new TimeSpan(10, 30, 0), new TimeSpan(19, 15, 0)), (group.ID, group.WeekendMeetingTime.TimeOfDay, group.MidweekMeetingTime.TimeOfDay));
        }

        [Fact]
        public void An_automatic_backup_is_written_offered_for_restore_and_read_back()
        {
            var (data, writer, reader) = NewData();
            data.Config.DATA_KEY = "data key";
            data.Config.ZIP_KEY = "zip key";
            // Every data set the backup writes starts empty, as in a new congregation.
            foreach (var property in typeof(CongregationDataViewModel).GetProperties())
            {
                if (property.CanWrite && property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>) && property.GetValue(data) == null)
                    property.SetValue(data, Activator.CreateInstance(property.PropertyType));
            }
            // The tests share one data folder: the backup is found by its congregation's own name.
            string name = "Lakeside" + Guid.NewGuid().ToString("N");
            data.Congregation = new Congregation { Name = name };
            data.Persons.Add(new Person { ID = 7, FirstName = "Anna", LastName = "Berg" });

            writer.WriteAutomaticBackup(false, throwOnError: true);
            var backup = data.DataService.LoadAutomaticBackups().Single(a => a.FileName.Contains("_" + name + "_"));
            data.DataService.RestoreBackup(backup.FilePath, false, true);

            string restored = ProgramConstants.TEMP_FOLDER + Path.DirectorySeparatorChar;
            Assert.EndsWith("_" + name + "_" + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION, backup.FileName);
            Assert.Equal(name, reader.LoadCongregation(restored, true).Name);
            Assert.Equal("Anna", reader.LoadPersons(restored, true).Single().FirstName);
        }
    }
}
