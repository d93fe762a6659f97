/*
 * Fills a Word template with one day's congregation field service summary and saves it as Word,
 * PDF, HTML or a PNG image. ExportReport loads the template and keeps the view model's submitted
 * reports, one per calendar day: the one with the latest timestamp. It then finds the entry for
 * the selected item's date and swaps text markers in the template for localized labels. It writes
 * that day's figures beside 3-, 6- and 12-month averages into five tables, filling each per-person
 * ratio cell only when its divisor is nonzero. An optional graph image goes into a sixth table
 * before saving, and any exception is reported and turned into a false return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

/// <summary>
/// Holds only the congregation view model. All report data, labels and settings are read from it at
/// export time, so each export reflects the collection as it stands when ExportReport is called.
/// </summary>
internal sealed class FieldServiceReportExporter3
{
	/// <summary>
	/// Stores the view model used by every export; nothing is read from it until ExportReport runs.
	/// </summary>
	public FieldServiceReportExporter3(CongregationDataViewModel congregationData)
	{
		this.congregationData = congregationData;
	}

	/// <summary>
	/// Returns true once the filled template has been saved in the requested format. Returns false
	/// after reporting the problem when anything throws: template loading, a missing selection, no
	/// submitted report for the date, a template with too few tables, rows or cells, or saving. The
	/// graph image is optional, and a null or empty array leaves the graph marker blank.
	/// </summary>
	public bool ExportReport(SelectableItem2 selectedItem, byte[] graphImage, string templatePath, string outputPath, ExportFormat format)
	{
		// Set on both the success and catch paths, so the single return at the end always has a
		// value.
		bool result;
		// One try block covers the whole export, so the caller never sees an exception, only the
		// boolean.
		try
		{
			// The template is loaded before the selection is checked, so an unreadable template
			// path fails first even when no item is selected.
			Document document = new Document();
			document.LoadFromFile(templatePath);
			// A null selection is turned into an exception so it takes the same
			// report-and-return-false path as every other failure.
			if (selectedItem == null)
			{
				throw new InvalidOperationException(StringResolver.GetString(-280881068));
			}
			// The selected date is compared by its Date part throughout, so any time of day on the
			// selection is ignored.
			DateTime reportDate = selectedItem.Date;
			// Drops unsubmitted reports, then groups the rest by calendar day and keeps the newest
			// by Timestamp in each group. For example, two submitted entries dated the same day
			// with timestamps 09:00 and 14:00 leave only the 14:00 one. ToList materializes the
			// result once, because the window queries below enumerate it dozens of times.
			IEnumerable<CongregationFieldServiceReport> reports = this.congregationData.CongregationFieldServiceReports
				.Where(r => r.Submitted)
				.GroupBy(r => r.Date.Date)
				.Select(g => g.OrderByDescending(r => r.Timestamp).First())
				.ToList();
			// Picks the deduplicated entry whose day equals the selected day. Because the list
			// already holds at most one submitted report per day, this finds either that single
			// entry or nothing.
			CongregationFieldServiceReport report = reports
				.Where(r => r.Date.Date == reportDate.Date && r.Submitted)
				.OrderByDescending(r => r.Timestamp)
				.FirstOrDefault();
			// With no report for that day the export stops here, and the message includes the date
			// in the same format used for the date marker below.
			if (report == null)
			{
				throw new InvalidOperationException(StringResolver.GetString(-280880209) + reportDate.ToString(StringResolver.GetString(-280908459)) + StringResolver.GetString(-280892894));
			}
			// Each call swaps one template marker, resolved from StringResolver, for a value from
			// the view model. The markers must match text in the template or the label stays
			// unreplaced.
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), this.congregationData.Congregation.Name);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), this.congregationData.CongregationLanguageUI.CongregationFieldServiceSummary);
			// The selected date is written twice, here and in the next call, with two different
			// resolved format strings into two different markers.
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864204), selectedItem.Date.ToString(StringResolver.GetString(-280908459)));
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280870346), reportDate.ToString(StringResolver.GetString(-280911684)));
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869843), this.congregationData.CongregationLanguageUI.ThreeMonthAvg);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869831), this.congregationData.CongregationLanguageUI.SixMonthAvg);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869867), this.congregationData.CongregationLanguageUI.TwelveMonthAvg);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880156), this.congregationData.CongregationLanguageUI.AveragePerPerson);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880135), this.congregationData.CongregationLanguageUI.SharedInMinistry);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868983), this.congregationData.CongregationLanguageUI.Hours);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868961), this.congregationData.CongregationLanguageUI.BibleStudies);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869762), this.congregationData.CongregationLanguageUI.Publishers);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869418), this.congregationData.CongregationLanguageUI.AuxiliaryPioneers);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869589), this.congregationData.CongregationLanguageUI.RegularPioneers);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869813), this.congregationData.CongregationLanguageUI.SpecialPioneersAndFieldMissionaries);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869692), this.congregationData.CongregationLanguageUI.Total);
			// The printed-on stamp joins a localized label, a resolved separator and the current
			// local time formatted with the user's date format setting.
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), this.congregationData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(this.congregationData.Settings.DateFormat));

			// Tables are addressed by position in the first section: indexes 1 to 5 hold the
			// figures and 6 holds the graph. Index 0 is never touched, so the template's table
			// order is part of the contract. In each figures table, row 1 holds counts. Columns 1
			// to 4 are the selected day, then the 3-, 6- and 12-month averages, and column 0 is
			// left as the template has it.
			Table table = document.Sections[0].Tables[1] as Table;
			// Row 1 gets the raw count for the day and the three window averages, each written
			// with the same resolved number format.
			int publishersCount = report.PublishersCount;
			// Each window keeps days after the date N months back and up to the selected day,
			// inclusive. For reports dated on the 1st with the selected day on 1 March, the
			// 3-month cut-off is 1 December, exclusive, so 1 January, 1 February and 1 March are
			// averaged. The selected report always falls inside its own window, so Average never
			// sees an empty sequence.
			double publishersAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersCount);
			double publishersAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersCount);
			double publishersAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersCount);
			((Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = publishersCount.ToString();
			((Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = publishersAvg3.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = publishersAvg6.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[4]).Paragraphs[0].Text = publishersAvg12.ToString(StringResolver.GetString(-280913978));
			// Bible studies form row 2 of this table; the row shows the study figure followed by
			// studies per publisher.
			int publishersBibleStudies = report.PublishersBibleStudies;
			double publishersStudiesAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersBibleStudies);
			double publishersStudiesAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersBibleStudies);
			double publishersStudiesAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.PublishersBibleStudies);
			// The ratio cell is written only when its divisor is nonzero; otherwise the template's
			// text stays in that cell. The float casts avoid integer division. For example, 12
			// studies and 40 publishers give 0.3, whereas int division would give 0. The number
			// and ratio are joined by two resolved strings and a resolved ratio format.
			if (publishersCount != 0)
			{
				((Body)table.Rows[2].Cells[1]).Paragraphs[0].Text = publishersBibleStudies.ToString() + StringResolver.GetString(-280916585) + ((float)publishersBibleStudies / (float)publishersCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			// The window ratios divide the average studies by the average publisher count for the
			// same window. A zero average means every day in that window had zero publishers, and
			// the cell is skipped.
			if (publishersAvg3 != 0.0)
			{
				((Body)table.Rows[2].Cells[2]).Paragraphs[0].Text = publishersStudiesAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (publishersStudiesAvg3 / (float)publishersAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (publishersAvg6 != 0.0)
			{
				((Body)table.Rows[2].Cells[3]).Paragraphs[0].Text = publishersStudiesAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (publishersStudiesAvg6 / (float)publishersAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (publishersAvg12 != 0.0)
			{
				((Body)table.Rows[2].Cells[4]).Paragraphs[0].Text = publishersStudiesAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (publishersStudiesAvg12 / (float)publishersAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}

			// The second figures table has three rows of data: count in row 1, hours with hours
			// per pioneer in row 2, and studies with studies per pioneer in row 3.
			table = document.Sections[0].Tables[2] as Table;
			// The count and its averages are computed first because they are the divisors for both
			// the hours and the studies ratios below.
			int auxiliaryPioneersCount = report.AuxiliaryPioneersCount;
			double auxiliaryAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersCount);
			double auxiliaryAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersCount);
			double auxiliaryAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersCount);
			((Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = auxiliaryPioneersCount.ToString();
			((Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = auxiliaryAvg3.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = auxiliaryAvg6.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[4]).Paragraphs[0].Text = auxiliaryAvg12.ToString(StringResolver.GetString(-280913978));
			// Hours are floats. Average over float values returns a float, so these averages stay
			// float unlike the int-based ones, which are doubles. The day's own hours in column 1
			// use the default ToString, not the resolved number format.
			float auxiliaryPioneersHours = report.AuxiliaryPioneersHours;
			float auxiliaryHoursAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersHours);
			float auxiliaryHoursAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersHours);
			float auxiliaryHoursAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersHours);
			// Guarding on the pioneer count avoids dividing hours by zero. For example, 30 hours
			// and 2 pioneers give 15 per pioneer, and 0 pioneers leaves the template cell
			// unchanged.
			if (auxiliaryPioneersCount != 0)
			{
				((Body)table.Rows[2].Cells[1]).Paragraphs[0].Text = auxiliaryPioneersHours.ToString() + StringResolver.GetString(-280916585) + (auxiliaryPioneersHours / (float)auxiliaryPioneersCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			// Each window's hours ratio uses the matching window's average count as its divisor,
			// and the cell is skipped when that average is zero.
			if (auxiliaryAvg3 != 0.0)
			{
				((Body)table.Rows[2].Cells[2]).Paragraphs[0].Text = auxiliaryHoursAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryHoursAvg3 / (float)auxiliaryAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (auxiliaryAvg6 != 0.0)
			{
				((Body)table.Rows[2].Cells[3]).Paragraphs[0].Text = auxiliaryHoursAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryHoursAvg6 / (float)auxiliaryAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (auxiliaryAvg12 != 0.0)
			{
				((Body)table.Rows[2].Cells[4]).Paragraphs[0].Text = auxiliaryHoursAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryHoursAvg12 / (float)auxiliaryAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			// Studies go in row 3 of the same table and reuse the count guards from the hours row.
			// A day with pioneers but no studies still gets a 0 ratio written.
			int auxiliaryPioneersBibleStudies = report.AuxiliaryPioneersBibleStudies;
			double auxiliaryStudiesAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersBibleStudies);
			double auxiliaryStudiesAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersBibleStudies);
			double auxiliaryStudiesAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.AuxiliaryPioneersBibleStudies);
			if (auxiliaryPioneersCount != 0)
			{
				((Body)table.Rows[3].Cells[1]).Paragraphs[0].Text = auxiliaryPioneersBibleStudies.ToString() + StringResolver.GetString(-280916585) + ((float)auxiliaryPioneersBibleStudies / (float)auxiliaryPioneersCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (auxiliaryAvg3 != 0.0)
			{
				((Body)table.Rows[3].Cells[2]).Paragraphs[0].Text = auxiliaryStudiesAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryStudiesAvg3 / (float)auxiliaryAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (auxiliaryAvg6 != 0.0)
			{
				((Body)table.Rows[3].Cells[3]).Paragraphs[0].Text = auxiliaryStudiesAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryStudiesAvg6 / (float)auxiliaryAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (auxiliaryAvg12 != 0.0)
			{
				((Body)table.Rows[3].Cells[4]).Paragraphs[0].Text = auxiliaryStudiesAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (auxiliaryStudiesAvg12 / (float)auxiliaryAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}

			// The third figures table uses the same three-row layout and the same zero guards as
			// the previous one, fed from the regular pioneer fields.
			table = document.Sections[0].Tables[3] as Table;
			int regularPioneersCount = report.RegularPioneersCount;
			double regularAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersCount);
			double regularAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersCount);
			double regularAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersCount);
			((Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = regularPioneersCount.ToString();
			((Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = regularAvg3.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = regularAvg6.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[4]).Paragraphs[0].Text = regularAvg12.ToString(StringResolver.GetString(-280913978));
			// Hours and window hours averages are float, and the day's hours are printed
			// unformatted, as in the previous table.
			float regularPioneersHours = report.RegularPioneersHours;
			float regularHoursAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersHours);
			float regularHoursAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersHours);
			float regularHoursAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersHours);
			if (regularPioneersCount != 0)
			{
				((Body)table.Rows[2].Cells[1]).Paragraphs[0].Text = regularPioneersHours.ToString() + StringResolver.GetString(-280916585) + (regularPioneersHours / (float)regularPioneersCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg3 != 0.0)
			{
				((Body)table.Rows[2].Cells[2]).Paragraphs[0].Text = regularHoursAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularHoursAvg3 / (float)regularAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg6 != 0.0)
			{
				((Body)table.Rows[2].Cells[3]).Paragraphs[0].Text = regularHoursAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularHoursAvg6 / (float)regularAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg12 != 0.0)
			{
				((Body)table.Rows[2].Cells[4]).Paragraphs[0].Text = regularHoursAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularHoursAvg12 / (float)regularAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			// Study ratios divide by the regular pioneer count or its window average, never by the
			// hours.
			int regularPioneersBibleStudies = report.RegularPioneersBibleStudies;
			double regularStudiesAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersBibleStudies);
			double regularStudiesAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersBibleStudies);
			double regularStudiesAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.RegularPioneersBibleStudies);
			if (regularPioneersCount != 0)
			{
				((Body)table.Rows[3].Cells[1]).Paragraphs[0].Text = regularPioneersBibleStudies.ToString() + StringResolver.GetString(-280916585) + ((float)regularPioneersBibleStudies / (float)regularPioneersCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg3 != 0.0)
			{
				((Body)table.Rows[3].Cells[2]).Paragraphs[0].Text = regularStudiesAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularStudiesAvg3 / (float)regularAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg6 != 0.0)
			{
				((Body)table.Rows[3].Cells[3]).Paragraphs[0].Text = regularStudiesAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularStudiesAvg6 / (float)regularAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (regularAvg12 != 0.0)
			{
				((Body)table.Rows[3].Cells[4]).Paragraphs[0].Text = regularStudiesAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (regularStudiesAvg12 / (float)regularAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}

			// The fourth table merges two groups: every figure here is the sum of the special
			// pioneer field and the field missionary field for the same report.
			table = document.Sections[0].Tables[4] as Table;
			// For example, 2 special pioneers and 1 field missionary give 3. The sum is computed
			// per report before averaging, so window averages are averages of these sums.
			int specialCount = report.SpecialPioneersCount + report.FieldMissionariesCount;
			double specialAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersCount + r.FieldMissionariesCount);
			double specialAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersCount + r.FieldMissionariesCount);
			double specialAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersCount + r.FieldMissionariesCount);
			((Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = specialCount.ToString();
			((Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = specialAvg3.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = specialAvg6.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[4]).Paragraphs[0].Text = specialAvg12.ToString(StringResolver.GetString(-280913978));
			// Hours are summed the same way, and the per-person ratio below divides that sum by
			// the combined count.
			float specialHours = report.SpecialPioneersHours + report.FieldMissionariesHours;
			float specialHoursAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersHours + r.FieldMissionariesHours);
			float specialHoursAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersHours + r.FieldMissionariesHours);
			float specialHoursAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersHours + r.FieldMissionariesHours);
			if (specialCount != 0)
			{
				((Body)table.Rows[2].Cells[1]).Paragraphs[0].Text = specialHours.ToString() + StringResolver.GetString(-280916585) + (specialHours / (float)specialCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg3 != 0.0)
			{
				((Body)table.Rows[2].Cells[2]).Paragraphs[0].Text = specialHoursAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialHoursAvg3 / (float)specialAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg6 != 0.0)
			{
				((Body)table.Rows[2].Cells[3]).Paragraphs[0].Text = specialHoursAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialHoursAvg6 / (float)specialAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg12 != 0.0)
			{
				((Body)table.Rows[2].Cells[4]).Paragraphs[0].Text = specialHoursAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialHoursAvg12 / (float)specialAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			// Combined studies go in row 3, guarded by the combined count and its window averages.
			int specialBibleStudies = report.SpecialPioneersBibleStudies + report.FieldMissionariesBibleStudies;
			double specialStudiesAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersBibleStudies + r.FieldMissionariesBibleStudies);
			double specialStudiesAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersBibleStudies + r.FieldMissionariesBibleStudies);
			double specialStudiesAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.SpecialPioneersBibleStudies + r.FieldMissionariesBibleStudies);
			if (specialCount != 0)
			{
				((Body)table.Rows[3].Cells[1]).Paragraphs[0].Text = specialBibleStudies.ToString() + StringResolver.GetString(-280916585) + ((float)specialBibleStudies / (float)specialCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg3 != 0.0)
			{
				((Body)table.Rows[3].Cells[2]).Paragraphs[0].Text = specialStudiesAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialStudiesAvg3 / (float)specialAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg6 != 0.0)
			{
				((Body)table.Rows[3].Cells[3]).Paragraphs[0].Text = specialStudiesAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialStudiesAvg6 / (float)specialAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (specialAvg12 != 0.0)
			{
				((Body)table.Rows[3].Cells[4]).Paragraphs[0].Text = specialStudiesAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (specialStudiesAvg12 / (float)specialAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}

			// The fifth table has only two data rows: the total count in row 1 and total studies
			// with studies per person in row 2. No hours row is written.
			table = document.Sections[0].Tables[5] as Table;
			int totalCount = report.TotalCount;
			double totalAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalCount);
			double totalAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalCount);
			double totalAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalCount);
			((Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = totalCount.ToString();
			((Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = totalAvg3.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = totalAvg6.ToString(StringResolver.GetString(-280913978));
			((Body)table.Rows[1].Cells[4]).Paragraphs[0].Text = totalAvg12.ToString(StringResolver.GetString(-280913978));
			// Uses the report's own TotalCount and TotalBibleStudies values and does not add up
			// the tables above.
			int totalBibleStudies = report.TotalBibleStudies;
			double totalStudiesAvg3 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-3).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalBibleStudies);
			double totalStudiesAvg6 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-6).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalBibleStudies);
			double totalStudiesAvg12 = reports.Where(r => r.Date.Date > reportDate.AddMonths(-12).Date && r.Date.Date <= reportDate.Date).Average(r => r.TotalBibleStudies);
			if (totalCount != 0)
			{
				((Body)table.Rows[2].Cells[1]).Paragraphs[0].Text = totalBibleStudies.ToString() + StringResolver.GetString(-280916585) + ((float)totalBibleStudies / (float)totalCount).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (totalAvg3 != 0.0)
			{
				((Body)table.Rows[2].Cells[2]).Paragraphs[0].Text = totalStudiesAvg3.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (totalStudiesAvg3 / (float)totalAvg3).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (totalAvg6 != 0.0)
			{
				((Body)table.Rows[2].Cells[3]).Paragraphs[0].Text = totalStudiesAvg6.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (totalStudiesAvg6 / (float)totalAvg6).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}
			if (totalAvg12 != 0.0)
			{
				((Body)table.Rows[2].Cells[4]).Paragraphs[0].Text = totalStudiesAvg12.ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280916585) + (totalStudiesAvg12 / (float)totalAvg12).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
			}

			// The graph table is looked up whether or not an image was supplied, so the template
			// must contain it in either case.
			table = document.Sections[0].Tables[6] as Table;
			// A null or zero-length array counts as no graph.
			if (graphImage != null && graphImage.Length != 0)
			{
				// The graph heading is built from two localized words joined by the view model's
				// space character.
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868875), this.congregationData.CongregationLanguageUI.BibleStudies + this.congregationData.CongregationLanguageUI.SPACECHAR + this.congregationData.CongregationLanguageUI.Graph);
				Paragraph paragraph = ((Body)table.Rows[0].Cells[0]).Paragraphs[0];
				// The image bytes are decoded through a memory stream and appended to the first
				// paragraph of the table's first cell, after any text already there.
				paragraph.AppendPicture(System.Drawing.Image.FromStream(new MemoryStream(graphImage)));
			}
			else
			{
				// Without a graph the marker is replaced with an empty string so no placeholder
				// text is left in the output.
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868875), string.Empty);
			}
			// Word, PDF and HTML save the whole document in that format. Any other value of the
			// enum saves nothing, yet the method still returns true.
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
				// The Image format renders only page 0 as a bitmap and writes it as PNG, so later
				// pages do not appear in the image output.
				System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
			}
			// Reached only after a successful save, so the success result is set after the
			// document is closed.
			document.Close();
			result = true;
		}
		catch (Exception ex)
		{
			// Every exception in the try block, including the ones thrown deliberately above, ends
			// here. It is handed to the program UI, and the method returns false.
			HelperMethods.ReportException(ex, this.congregationData.ProgramUI);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The one source of reports, localized labels, settings and the UI used for error reporting;
	/// assigned once in the constructor.
	/// </summary>
	private readonly CongregationDataViewModel congregationData;
}
