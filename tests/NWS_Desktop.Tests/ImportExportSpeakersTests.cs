using System;
using System.IO;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using Xunit;
using static NWS_Desktop.Tests.ImportExportScreen;

namespace NWS_Desktop.Tests
{
    public class ImportExportSpeakersTests
    {
        // A congregation's speakers exported for NW Scheduler (ExportPublicSpeakersToNWScheduler hands
        // its file to SavePublicSpeakersCopy) are imported by a neighbour
        // (ImportNeighborCongregationsAndPublicSpeakersFromNWScheduler hands it to
        // BuildPublicSpeakersImportLog): the neighbour's older copy of that congregation is replaced.
        [Fact]
        public void Speakers_exported_for_NW_Scheduler_replace_the_neighbours_copy_of_their_congregation()
        {
            var source = Data("C1",
                new Person { ID = 5, CongregationID = "C1", FirstName = "Tom", LastName = "Berg", Privilege = Privilege.E, PhoneMobile = "555-0101", Email = "tom@example.org", PublicTalksCanGive = "12, 45", UseForPublicTalksAway = true },
                new Person { ID = 6, CongregationID = "C1", FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.MS, PublicTalksCanGive = "7" });
            var riverside = new PublicSpeakerCongregation
            {
                ID = "C1", Name = "Riverside", CircuitID = ProgramConstants.PUBLIC_TALK_YOUR_CIRCUIT, KingdomHallAddress = "1 River Road",
                WeekendMeetingDay = DayOfWeek.Sunday, WeekendMeetingTime = new DateTime(2000, 1, 1, 10, 0, 0), PTCFirstName = "Tom", PTCEmail = "tom@example.org", Shared = true,
            };
            source.Congregation.Name = "Riverside";
            var target = Data("C2");
            target.PublicSpeakerCongregations.Add(new PublicSpeakerCongregation { ID = "C1", Name = "Riverside", CircuitID = ProgramConstants.PUBLIC_TALK_YOUR_CIRCUIT, KingdomHallAddress = "Old Hall" });
            target.PublicSpeakers.Add(new Person { ID = 9, FirstName = "Old", LastName = "Speaker", CongregationID = "C1" });
            string file = TempFile(".nws");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "SavePublicSpeakersCopy", file, source.PersonsListHere, riverside));
            Call(new ImportExportViewModel(target, null), "BuildPublicSpeakersImportLog", file);

            var congregation = Assert.Single(target.PublicSpeakerCongregationsList);
            Assert.Equal(("C1", "Riverside", "1 River Road", DayOfWeek.Sunday, 10, "tom@example.org", false),
                (congregation.ID, congregation.Name, congregation.KingdomHallAddress, congregation.WeekendMeetingDay, congregation.WeekendMeetingTime.Hour, congregation.PTCEmail, congregation.Shared));
            var speakers = target.PublicSpeakersList.OrderBy(p => p.ID).ToList();
            Assert.Equal(new[] { "Tom Berg", "Carl Dahl" }, speakers.Select(p => p.FirstName + " " + p.LastName));
            Assert.All(speakers, p => Assert.Equal(("C1", true), (p.CongregationID, p.UseForPublicTalksAway)));
            Assert.Equal((Privilege.E, "555-0101", "tom@example.org", "12, 45"), (speakers[0].Privilege, speakers[0].PhoneMobile, speakers[0].Email, speakers[0].PublicTalksCanGive));
            Assert.Equal("7", speakers[1].PublicTalksCanGive);
        }

        // A file that is no NW Scheduler speaker package, such as the CSV the import's file dialog
        // offers first, ends in the import's log with the reader's message; nothing is imported.
        [Fact]
        public void A_file_that_is_no_speaker_package_is_reported_in_the_import_log()
        {
            var target = Data("C2");
            string file = TempFile(".csv");
            File.WriteAllText(file, "Congregation_Name,Circuit_Name\nNorth,CA-1\n");

            string log = Call(new ImportExportViewModel(target, null), "BuildPublicSpeakersImportLog", file);

            Assert.Contains("Exception", log);
            Assert.Empty(target.PublicSpeakerCongregationsList);
        }
    }
}
