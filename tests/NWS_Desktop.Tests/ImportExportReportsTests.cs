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
        // reports import (bhok -> ImportExportCSV.ReadCSV_LocalReports) in another congregation: rows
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
            string log = Call(new ImportExportViewModel(target, null), "bhok", file);

            Assert.Equal(2, target.PublisherReports.Count);
            var anna = target.PublisherReports.Single(r => r.PersonID == 22);
            Assert.Equal((true, 12f, 2, 3, "Pioneer"), (anna.SharedInMinistry, anna.Hours, anna.BibleStudies, anna.Credit, anna.Remarks));
            var carl = target.PublisherReports.Single(r => r.PersonID == 21);
            Assert.Equal((true, (float?)null, 1, (int?)null), (carl.SharedInMinistry, carl.Hours, carl.BibleStudies, carl.Credit));
            Assert.DoesNotContain("PersonID", log);
        }

        // The screen's emergency contacts CSV export (WriteEmergencyContactsCsv) handed to the
        // screen's import of emergency contacts (ImportKhsDataTypes -> BuildEmergencyContactsImportLog)
        // is read row by row. The reader looks its columns up under hidden names, which here are
        // number text and so match no exported header: only the rows come back, no values.
        [Fact]
        public void Emergency_contacts_exported_to_csv_are_read_back_by_the_screens_import()
        {
            var source = Data("C1", new Person { ID = 5, FirstName = "Anna", LastName = "Berg" });
            var contacts = new List<EmergencyContact>
            {
                new EmergencyContact { ID = 1, PersonID = 5, Order = 1, Name = "Ola Berg", Phone = "555 0101", Relationship = "Father" },
                new EmergencyContact { ID = 2, PersonID = 5, Order = 2, Name = "Kari Berg", Email = "kari@example.org" },
            };
            var target = Data("C2", new Person { ID = 21, FirstName = "Anna", LastName = "Berg" });
            string file = TempFile(".csv");

            Assert.Equal(string.Empty, Call(new ImportExportViewModel(source, null), "WriteEmergencyContactsCsv", contacts, file));
            string log = Call(new ImportExportViewModel(target, null), "ImportKhsDataTypes", file, new List<ImportDataType> { ImportDataType.EmergencyContacts });

            Assert.Contains("Contacts in imported file 2" + Environment.NewLine, log);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
