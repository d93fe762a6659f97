using System;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ImportTests
    {
        private static string WriteCsv(string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "import.csv");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void Csv_rows_are_read_by_header_and_a_row_without_its_first_field_is_rejected()
        {
            string file = WriteCsv("congregation,firstname,lastname\nHillside,Carl,Dahl\n,Gus,Holm\nHillside, Eva ,Falk\n");

            var records = HelperMethods.GetCSVRecords(file);

            Assert.Equal(new[] { "Carl", "Eva" }, records.Select(r => (string)r.firstname));
            Assert.True(HelperMethods.HasProperty(records[0], "lastname"));
            Assert.False(HelperMethods.HasProperty(records[0], "email"));
        }

        [Fact]
        public void Semicolon_separated_files_are_read_when_asked()
        {
            string file = WriteCsv("congregation;firstname\nHillside;Ida\n");

            var records = HelperMethods.GetCSVRecords(file, useSemicolon: true);

            Assert.Equal("Ida", (string)records.Single().firstname);
        }
    }
}
