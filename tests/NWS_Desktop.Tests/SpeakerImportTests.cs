using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class SpeakerImportTests
    {
        // The data object, given what the importer reads.
        private static (CongregationDataViewModel data, string file) Prepare(string csv)
        {
            var data = new CongregationDataViewModel();
            data.PublicSpeakers = new ObservableCollection<Person>();
            data.PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>
            {
                new PublicSpeakerCongregation { ID = "1000001", Name = "Hillside" },
            };
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "speakers.csv");
            File.WriteAllText(file, csv);
            return (data, file);
        }

        [Fact]
        public void Public_speakers_are_imported_from_csv_into_their_congregation()
        {
            var (data, file) = Prepare("congregation,firstname,lastname,email,privilege\nHillside,Carl,Dahl,carl@example.org,Ministerial servant\nhillside,Eva,Falk,,\n");

            var (_, speakers) = DataImporterCSV.ImportPublicSpeakersFromCSV(data, null, file);

            Assert.Equal(new[] { "Carl Dahl", "Eva Falk" }, speakers.Select(s => s.FirstName + " " + s.LastName));
            Assert.All(speakers, s => Assert.Equal("1000001", s.CongregationID));
            Assert.Equal(Privilege.MS, speakers[0].Privilege);
            Assert.Equal(Privilege.E, speakers[1].Privilege);
        }

        [Fact]
        public void A_speaker_row_without_a_congregation_is_rejected()
        {
            var (data, file) = Prepare("firstname,lastname,congregation\nGus,Holm,\nIda,Juhl,Hillside\n");

            var (log, speakers) = DataImporterCSV.ImportPublicSpeakersFromCSV(data, null, file);

            Assert.Equal("Ida", speakers.Single().FirstName);
            Assert.Contains("Cannot add Public Speaker", log);
        }
    }
}
