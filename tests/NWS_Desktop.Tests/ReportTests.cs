using System;
using System.IO;
using NWS_Desktop.Helpers;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ReportTests
    {
        [Fact]
        public void A_shipped_report_template_gets_its_placeholders_filled_and_saved()
        {
            string template = Path.Combine(AppContext.BaseDirectory, "Templates", "en", "CongregationAnnouncements", "Default.docx");
            string output = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".docx");
            Directory.CreateDirectory(Path.GetDirectoryName(output));

            var document = new Spire.Doc.Document();
            document.LoadFromFile(template);
            document.ReplaceDocumentText("NWSLogo", "Riverside");
            document.ReplaceDocumentText("titleText", "Announcements\r\nfor May");
            document.SaveToFile(output, Spire.Doc.FileFormat.Docx);

            string text = new Spire.Doc.Document(output).GetText();
            Assert.Contains("Riverside", text);
            Assert.Contains("Announcements" + Environment.NewLine + "for May", text);
            Assert.DoesNotContain("titleText", text);
        }
    }
}
