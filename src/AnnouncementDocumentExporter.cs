/*
 * Fills a Word template with a congregation's current announcements and saves the result as Word,
 * PDF, XPS or a PNG image. The template's placeholders are replaced with the congregation name, a
 * localized title and today's date. Then one paragraph is appended for each announcement that
 * shows today, in display order. Any exception is reported and turns into a false return value.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Linq;
internal sealed class AnnouncementDocumentExporter
{
	private readonly CongregationDataViewModel viewModel;
	public AnnouncementDocumentExporter(CongregationDataViewModel viewModel)
	{
		this.viewModel = viewModel;
	}
	/// <summary>
	/// Returns true once the chosen format is written. A format value that matches no case below
	/// writes no file but still returns true.
	/// </summary>
	public bool ExportAnnouncements(string templatePath, string outputPath, ExportFormat format)
	{
		bool result;
		try
		{
			Document document = new Document();
			document.LoadFromFile(templatePath);
			HelperMethods.ReplaceDocumentText(document, "NWSLogo", this.viewModel.Congregation.Name);
			HelperMethods.ReplaceDocumentText(document, "titleText", this.viewModel.CongregationLanguageUI.CongregationAnnouncements);
			// The header date and the printed stamp both use the date format from settings, so the
			// two dates read alike.
			HelperMethods.ReplaceDocumentText(document, "subheaderText", DateTime.Now.ToString(this.viewModel.Settings.DateFormat));
			HelperMethods.ReplaceDocumentText(document, "lastText", this.viewModel.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(this.viewModel.Settings.DateFormat));
			DateTime today = DateTime.Now.Date;
			// Start dates compare by day only, so an announcement set to show later today is
			// already included. One with no start date shows at once. One with no expiry date is
			// always included. The expiry day itself still counts. The query is deferred and runs
			// twice, once for the count and once for the loop.
			IOrderedEnumerable<CongregationAnnouncement> source = from a in this.viewModel.CongregationAnnouncementsList
			where (a.DisplayAfterDateAndTime == null || a.DisplayAfterDateAndTime.Value.Date <= today) && (a.ExpiryDate == null || today <= a.ExpiryDate)
			orderby a.Order
			select a;
			// With no current announcements, one line with the localized text from None is added
			// instead, so the body is not left empty.
			if (source.Count<CongregationAnnouncement>() == 0)
			{
				Spire.Doc.Documents.Paragraph paragraph = document.Sections[0].AddParagraph();
				TextRange textRange = paragraph.AppendText(this.viewModel.CongregationLanguageUI.None);
				textRange.CharacterFormat.FontSize = 12f;
			}
			else
			{
				foreach (CongregationAnnouncement congregationAnnouncement in source)
				{
					Spire.Doc.Documents.Paragraph paragraph = document.Sections[0].AddParagraph();
					// Title and body share one paragraph. The newline puts the title on its own
					// line in bold at 14 points, with the body at 12 points below it.
					TextRange textRange = paragraph.AppendText(congregationAnnouncement.Title + ":\n");
					textRange.CharacterFormat.Bold = true;
					textRange.CharacterFormat.FontSize = 14f;
					textRange = paragraph.AppendText(congregationAnnouncement.Announcement);
					textRange.CharacterFormat.Bold = false;
					textRange.CharacterFormat.FontSize = 12f;
				}
			}
			switch (format)
			{
			case ExportFormat.Word:
				document.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
				break;
			case ExportFormat.PDF:
				document.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
				break;
			case ExportFormat.XPS:
				document.SaveToFile(outputPath, Spire.Doc.FileFormat.XPS);
				break;
			case ExportFormat.Image:
			{
				// Only the first page is rendered to the PNG, so text that runs onto a later page
				// is left out of the image.
				System.Drawing.Image image = document.SaveToImages(0, (Spire.Doc.Documents.ImageType)7);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
				break;
			}
			}
			document.Close();
			result = true;
		}
		catch (Exception ex)
		{
			HelperMethods.ReportException(ex, this.viewModel.ProgramUI);
			result = false;
		}
		return result;
	}
}
