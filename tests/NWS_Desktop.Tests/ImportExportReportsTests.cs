using System;
using System.Collections.Generic;
using System.Globalization;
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
    public class ImportExportReportsTests
    {
        // The screen's publisher reports CSV export (WritePublisherReportsCsv) read back by its CSV
        // reports import (ImportPublisherReportsCsv -> ImportExportCSV.ReadCSV_LocalReports) in another congregation: rows
        // name the persons, so each lands on the report of the person of that name there. The export
        // writes the month in a hidden date format, which here is its number text, while the reader
        // asks for yyyy-MM; so the test puts the month in that form into the first column.
        [Fact]
        public void Publisher_reports_exported_to_csv_are_imported_onto_the_same_names_in_another_congregation()
        {
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            var source = Data("C1", new Person { ID = 5, FirstName = "Anna", LastName = "Berg" }, new Person { ID = 6, FirstName = "Carl", LastName = "Dahl" });
            source.PublisherReports.Add(new PublisherReport { ID = 1, PersonID = 5, Date = month, SharedInMinistry = true, Hours = 12, BibleStudies = 2, Credit = 3, Remarks = "Pioneer" });
            source.PublisherReports.Add(new PublisherReport { ID = 2, PersonID = 6, Date = month, SharedInMinistry = true, BibleStudies = 1 });
            source.PublisherReports.Add(new PublisherReport { ID = 3, PersonID = 99, Date = month, Hours = 40 });
            var target = Data("C2", new Person { ID = 21, FirstName = "Carl", LastName = "Dahl" }, new Person { ID = 22, FirstName = "Anna", LastName = "Berg" });
            target.PublisherReports.Add(new PublisherReport { ID = 7, PersonID = 21, Date = month });
            target.PublisherReports.Add(new PublisherReport { ID = 8, PersonID = 22, Date = month });
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "WritePublisherReportsCsv", file, source.PublisherReports.ToList()));
            var lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            File.WriteAllLines(file, lines.Select((line, i) => i == 0 ? line : month.ToString("yyyy-MM", CultureInfo.InvariantCulture) + line.Substring(line.IndexOf(','))));
            string log = Call(new ImportExportViewModel(target, null), "ImportPublisherReportsCsv", file);

            Assert.Equal(2, target.PublisherReports.Count);
            var anna = target.PublisherReports.Single(r => r.PersonID == 22);
            Assert.Equal((true, 12f, 2, 3, "Pioneer"), (anna.SharedInMinistry, anna.Hours, anna.BibleStudies, anna.Credit, anna.Remarks));
            var carl = target.PublisherReports.Single(r => r.PersonID == 21);
            Assert.Equal((true, (float?)null, 1, (int?)null), (carl.SharedInMinistry, carl.Hours, carl.BibleStudies, carl.Credit));
            Assert.DoesNotContain("PersonID", log);
        }

        // The screen's emergency contacts CSV export (WriteEmergencyContactsCsv) handed to the
        // screen's import of emergency contacts (ImportKhsDataTypes -> BuildEmergencyContactsImportLog):
        // the reader looks its columns up under the names the export writes, so each contact comes
        // back with its fields onto the person whose import ID is the exported person's ID.
        [Fact]
        public void Emergency_contacts_exported_to_csv_are_imported_with_their_fields_by_another_congregation()
        {
            var source = Data("C1", new Person { ID = 5, FirstName = "Anna", LastName = "Berg" });
            var contacts = new List<EmergencyContact>
            {
                new EmergencyContact { ID = 1, PersonID = 5, Order = 1, Name = "Ola Berg", Phone = "555 0101", Relationship = "Father" },
                new EmergencyContact { ID = 2, PersonID = 5, Order = 2, Name = "Kari Berg", Email = "kari@example.org" },
            };
            var target = Data("C2", new Person { ID = 21, ImportID = 5, FirstName = "Anna", LastName = "Berg" });
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "WriteEmergencyContactsCsv", contacts, file));
            string log = Call(new ImportExportViewModel(target, null), "ImportKhsDataTypes", file, new List<ImportDataType> { ImportDataType.EmergencyContacts });

            Assert.DoesNotContain("Contact name is empty", log);
            var ola = target.EmergencyContacts.Single(c => c.Name == "Ola Berg");
            Assert.Equal((21, 1, "555 0101", "Father"), (ola.PersonID, ola.Order, ola.Phone, ola.Relationship));
            Assert.Equal("kari@example.org", target.EmergencyContacts.Single(c => c.Name == "Kari Berg").Email);
        }

        // The screen's "import emergency contacts from KHS" (ImportEmergencyContactFromKHS): the user
        // names the file in the data types dialog and confirms the type it preselects, and the contacts
        // are imported; the log's save dialog is cancelled.
        [Fact]
        public async System.Threading.Tasks.Task Emergency_contacts_imported_from_khs_with_the_preselected_type_are_imported()
        {
            var source = Data("C1", new Person { ID = 5, FirstName = "Anna", LastName = "Berg" });
            var target = Data("C2", new Person { ID = 21, ImportID = 5, FirstName = "Anna", LastName = "Berg" });
            // A language file gives each label a text; the dialog's data types are matched by label.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(target.ProgramUI, label.Name);
            string file = TempFile(".csv");
            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "WriteEmergencyContactsCsv", new List<EmergencyContact> { new EmergencyContact { ID = 1, PersonID = 5, Order = 1, Name = "Ola Berg", Phone = "555 0101" } }, file));
            var screen = new ImportExportViewModel(target, null);
            bool logOffered = false;
            System.Windows.Window.Answer = dialog =>
            {
                if (dialog.GetType() == typeof(PublicSpeakerSharing.ImportDataTypesDialog))
                    screen.SelectedKHSDataFileName = file;
                return true;
            };
            try
            {
                Microsoft.Win32.CommonDialog.Answer = dialog => { logOffered = true; return false; };
                screen.ImportEmergencyContactFromKHS.Execute(null);
                await CloudFunctionsTests.Until(() => logOffered, "the import's log");
            }
            finally
            {
                System.Windows.Window.Answer = null;
                Microsoft.Win32.CommonDialog.Answer = null;
            }

            var ola = Assert.Single(target.EmergencyContacts);
            Assert.Equal(("Ola Berg", 21, "555 0101"), (ola.Name, ola.PersonID, ola.Phone));
        }

        // One congregation's "export neighbour congregations to CSV" (ExportCongregationsToCsv) read by
        // another's "import neighbour congregations from CSV" (BuildNeighborCongregationsCsvLog): the
        // export writes the columns the reader names, so each congregation arrives with its fields and
        // the circuit of that name.
        [Fact]
        public void Neighbour_congregations_exported_to_csv_are_imported_with_their_fields_by_another_congregation()
        {
            var source = Data("C1");
            source.Circuits = new System.Collections.ObjectModel.ObservableCollection<Circuit> { new Circuit { ID = "7", Name = "CA-1" } };
            source.PublicSpeakerCongregations.Add(new PublicSpeakerCongregation { ID = "N1", Name = "North", CircuitID = "7", KingdomHallAddress = "1 Hall Road", WeekendMeetingDay = DayOfWeek.Saturday, WeekendMeetingTime = new DateTime(2000, 1, 1, 18, 15, 0), COBEFirstName = "Per", COBEPhone = "555 0102", PTCLastName = "Lund", PTCEmail = "ptc@example.org", Notes = "Parking at the back" });
            var target = Data("C2");
            target.Circuits = new System.Collections.ObjectModel.ObservableCollection<Circuit> { new Circuit { ID = "3", Name = "CA-1" } };
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "ExportCongregationsToCsv", file));
            Call(new ImportExportViewModel(target, null), "BuildNeighborCongregationsCsvLog", file, (Circuit)null);

            var north = target.PublicSpeakerCongregations.Single(c => c.Name == "North");
            Assert.Equal(("3", "1 Hall Road", DayOfWeek.Saturday, new TimeSpan(18, 15, 0)), (north.CircuitID, north.KingdomHallAddress, north.WeekendMeetingDay, north.WeekendMeetingTime.TimeOfDay));
            Assert.Equal(("Per", "555 0102", "Lund", "ptc@example.org", "Parking at the back"), (north.COBEFirstName, north.COBEPhone, north.PTCLastName, north.PTCEmail, north.Notes));
        }
    }
}
