/*
 * Fills a Word template with the congregation's name, localized labels and print dates, then lists
 * every territory that is not checked out in a table before saving the result as Word, PDF, HTML
 * or an image. Its single method does all of the work and reports failures through the return
 * value instead of throwing.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;

internal sealed class TerritoryReportWriter
{
	private readonly CongregationDataViewModel congregationData;

	public TerritoryReportWriter(CongregationDataViewModel congregationData)
	{
		this.congregationData = congregationData;
	}

	/// <summary>
	/// Returns true once the save finishes; any exception is passed to
	/// HelperMethods.ReportException and turns into false.
	/// </summary>
	public bool SaveTerritoryReport(string templatePath, string outputPath, ExportFormat format)
	{
		try
		{
			var document = new Document();
			document.LoadFromFile(templatePath);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), congregationData.Congregation.Name);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), congregationData.CongregationLanguageUI.AvailableTerritories);
			document.Replace(StringResolver.GetString(-280869338), DateTime.Now.ToString(congregationData.Settings.DateFormat, congregationData.CongregationLanguageCultureInfo), true, true);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280873269), congregationData.CongregationLanguageUI.Area);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280873250), congregationData.CongregationLanguageUI.Number);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280873425), congregationData.CongregationLanguageUI.DateCompleted);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), congregationData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(congregationData.Settings.DateFormat));

			// Uses the second table of the first section; row 0 is left unchanged and data starts
			// at row 1.
			var table = document.Sections[0].Tables[1] as Table;
			int row = 1;
			// Territories that were never completed come first, because a null DateTime? sorts
			// before any date; ties are ordered by area name.
			var territories = congregationData.TerritoriesList
				.OrderBy(territory => congregationData.GetLatestTerritoryCompleteDateWithHistorical(territory.ID))
				.ThenBy(territory => congregationData.GetTerritoryAreaName(territory.AreaID));

			foreach (Territory territory in territories)
			{
				// Skips any territory that has a current checkout date, so only territories that
				// are available get rows.
				if (!congregationData.GetCurrentTerritoryCheckoutDate(territory.ID, true).HasValue)
				{
					string areaName = congregationData.TerritoryAreasList.FirstOrDefault(area => area.ID == territory.AreaID)?.Name ?? string.Empty;
					string number = congregationData.GetDbTerritoryDisplayNumberById(0, territory);
					DateTime? lastCompleted = congregationData.GetLatestTerritoryCompleteDateWithHistorical(territory.ID);

					// The template already provides row 1, so its existing first paragraphs are
					// overwritten, while each later territory appends a row and adds new
					// paragraphs; a territory with no completion date leaves its date cell empty.
					if (row == 1)
					{
						table.Rows[row].Cells[0].Paragraphs[0].Text = areaName;
						table.Rows[row].Cells[1].Paragraphs[0].Text = number;
						if (lastCompleted.HasValue)
							table.Rows[row].Cells[2].Paragraphs[0].Text = lastCompleted.Value.ToString(congregationData.Settings.DateFormat);
					}
					else
					{
						table.AddRow(true);
						table.Rows[row].Cells[0].AddParagraph().Text = areaName;
						table.Rows[row].Cells[1].AddParagraph().Text = number;
						if (lastCompleted.HasValue)
							table.Rows[row].Cells[2].AddParagraph().Text = lastCompleted.Value.ToString(congregationData.Settings.DateFormat);
					}
					row++;
				}
			}

			if (format == ExportFormat.Word)
			{
				document.SaveToFile(outputPath, FileFormat.Docx);
			}
			else if (format == ExportFormat.PDF)
			{
				document.SaveToFile(outputPath, FileFormat.PDF);
			}
			else if (format == ExportFormat.Html)
			{
				document.SaveToFile(outputPath, FileFormat.Html);
			}
			else if (format == ExportFormat.Image)
			{
				// Only page 0 is rendered, and it is written to disk as PNG.
				System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
			}
			document.Close();
			return true;
		}
		catch (Exception ex)
		{
			HelperMethods.ReportException(ex, congregationData.ProgramUI);
			return false;
		}
	}
}
