using System;
using System.Collections.ObjectModel;
using System.IO;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ReportTests
    {
        [Fact]
        public void Congregation_announcements_print_the_current_ones_into_the_template()
        {
            var data = TestCongregation.Create("Riverside");
            data.CongregationAnnouncements = new ObservableCollection<CongregationAnnouncement>
            {
                new CongregationAnnouncement { ID = 1, Order = 1, Title = "Hall cleaning", Announcement = "Saturday at nine", ExpiryDate = DateTime.Today.AddDays(7) },
                new CongregationAnnouncement { ID = 2, Order = 2, Title = "Assembly", Announcement = "Last month", ExpiryDate = DateTime.Today.AddDays(-1) },
            };
            string output = Path.Combine(TestCongregation.NewFolder(), "announcements.docx");

            bool saved = new AnnouncementDocumentExporter(data).ExportAnnouncements(TestCongregation.Template("CongregationAnnouncements"), output, ExportFormat.Word);

            Assert.True(saved);
            string text = new Spire.Doc.Document(output).GetText();
            Assert.Contains("Riverside", text);
            Assert.Contains("Hall cleaning", text);
            Assert.Contains("Saturday at nine", text);
            Assert.DoesNotContain("Last month", text);
        }
    }
}
