/*
 * Fills a Word template with a regular pioneer service report and saves it as Word, PDF, XPS or a
 * PNG of the first page. ExportReport replaces the template's placeholder words with congregation
 * and language strings, then writes one table row per person whose PioneerStatus is
 * RegularPioneer, with hours, credit, total, average and what remains for the service year.
 * TextColorForAverage colours the average cell. UnderlyingNameContractResolver is a separate
 * Json.NET resolver that serializes every property under its member name.
 */
#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

#nullable enable

#region Main Global Methods
internal sealed class ServiceReportExporter(CongregationDataViewModel global)
{
    /// <summary>
    /// Supplies the congregation, language strings, settings, people, reports and the UI used for
    /// error reporting.
    /// </summary>
    readonly CongregationDataViewModel Global = global;

    /// <summary>
    /// Returns true once the document is built and saved, and false after any exception, which is
    /// passed to HelperMethods.ReportException instead of being thrown.
    /// </summary>
    public bool ExportReport(NumberedSelection serviceYear, NameFormat nameFormat, string templatePath, string filePath, ExportFormat exportFormat)
    {
        try
        {
            Document document = new();
            document.LoadFromFile(templatePath);

            // Registers a named 12-point centered style so each cell paragraph below can apply it
            // by name.
            ParagraphStyle centeredStyle = new(document);
            centeredStyle.Name = "TextPreserved";
            centeredStyle.CharacterFormat.FontSize = 12;
            centeredStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            document.Styles.Add(centeredStyle);

            // Truncated to the first of the month so the month arithmetic below ignores the day.
            DateTime currentMonth = new(DateTime.Now.Year, DateTime.Now.Month, 1);
            // The service year runs from September of the previous year through August.
            DateTime startAt = new(serviceYear.Number - 1, 9, 1);
            // For serviceYear 2024 this gives a start of 2023-09-01 and an end of 2024-08-01.
            DateTime endAt = new(serviceYear.Number, 8, 1);
            // Joins the two-digit start and end month numbers with the program's minus character.
            string dateRange = startAt.Date.ToString("MM", Global.CongregationLanguageCultureInfo) + NWS_Desktop.UI_Objects.ProgramConstants.MINUSCHAR + endAt.Date.ToString("MM", Global.CongregationLanguageCultureInfo);

            HelperMethods.ReplaceDocumentText(document, "congregation", Global.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "regularPioneerHours", Global.CongregationLanguageUI.RegularPioneerHours);
            HelperMethods.ReplaceDocumentText(document, "dateRange", dateRange);
            HelperMethods.ReplaceDocumentText(document, "startDate", Global.CongregationLanguageUI.StartDate);
            HelperMethods.ReplaceDocumentText(document, "hours", Global.CongregationLanguageUI.Hours);
            HelperMethods.ReplaceDocumentText(document, "credit", Global.CongregationLanguageUI.Credit);
            HelperMethods.ReplaceDocumentText(document, "total", Global.CongregationLanguageUI.Total);
            HelperMethods.ReplaceDocumentText(document, "average", Global.CongregationLanguageUI.Average);
            HelperMethods.ReplaceDocumentText(document, "remainingHours", Global.CongregationLanguageUI.RemainingHours);
            HelperMethods.ReplaceDocumentText(document, "remainingAverage", Global.CongregationLanguageUI.RemainingAverage);
            HelperMethods.ReplaceDocumentText(document, "printed", Global.CongregationLanguageUI.Printed + NWS_Desktop.UI_Objects.ProgramConstants.WHITESPACECHAR + DateTime.Now.ToString(Global.Settings.DateFormat));

            int counter = 1;
            // Rows are written into the second table of the first section.
            Spire.Doc.Table table = (Spire.Doc.Table)document.Sections[0].Tables[1];
            IEnumerable<Person> Publishers = Global.PersonsListHere.Where(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer);
            using var enumerator = Publishers.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Person regularPioneer = enumerator.Current;
                DateTime periodStart = startAt;
                // Adds the localized infirm label in parentheses when InfirmRP is set.
                string fullName = Global.GetPersonLabel(regularPioneer.ID, nameFormat, false) + (regularPioneer.InfirmRP ? " (" + Global.CongregationLanguageUI.Infirm + ")" : string.Empty);
                string startDate = string.Empty;
                if (regularPioneer.DateOfRP != null)
                {
                    startDate = ((DateTime)regularPioneer.DateOfRP).ToString(Global.Settings.ShortDateFormat);
                    // The start date should be treated as the first day to count from.
                    if (((DateTime)regularPioneer.DateOfRP).Date > periodStart) periodStart = (DateTime)regularPioneer.DateOfRP;
                }
                // This query is deferred, so each Sum below enumerates it again.
                var reports = from x in Global.PublisherReportsList
                              where (regularPioneer.DateOfRP == null || ((DateTime)regularPioneer.DateOfRP).Date <= x.Date.Date) &&
                              regularPioneer.MatchesPersonIDOrID(x.PersonID) &&     // Either an ID number or a Person ID
                              x.Date.Date >= periodStart.Date &&                     // Only the ones that aren't earlier than the start date
                              x.Date.Date <= endAt.Date                              // Only the ones that aren't later than the end date
                              select x;

                // Months elapsed from the period start up to the current month. Example: start
                // 2023-09-01 in March 2024 gives 12 + 3 - 9 = 6.
                int months = ((currentMonth.Year - periodStart.Year) * 12) + currentMonth.Month - periodStart.Month;
                // Months in the counted period, both ends included: 12 + 8 - 9 + 1 = 12 for a full
                // year, or 10 for a pioneer starting in November.
                int monthsInPeriod = ((endAt.Year - periodStart.Year) * 12) + endAt.Month - periodStart.Month + 1;
                // Caps elapsed months for past service years; viewing 2023 in March 2024 gives 18,
                // which drops to 12.
                if (months > monthsInPeriod) months = monthsInPeriod;
                // Months left including the current one: March 2024 against August 2024 gives 8 -
                // 3 + 1 = 6.
                int monthsRemaining = ((endAt.Year - currentMonth.Year) * 12) + endAt.Month - currentMonth.Month + 1;
                float? hours = reports.Sum(x => x.Hours);
                int? credit = reports.Sum(x => x.Credit);
                float? total = hours + credit;
                // If months is zero, as in the first month of the period, the total is divided by
                // one month so the average stays a finite value.
                float? average = total / Math.Max(months, 1);
                double preciseAverage = (float)average;
                string remainingHours = string.Empty;
                // The target is 50 hours for each month in the period, so a full year with 300
                // hours leaves 600 - 300 = 300.
                float? totalRemaining = monthsInPeriod * 50 - total;
                // Left blank once the target is met or passed.
                if (totalRemaining > 0) remainingHours = totalRemaining.ToString();
                string remainingAverage = string.Empty;
                float? remainingAverageFloat = totalRemaining / monthsRemaining;
                double preciseRemainingAverage = (float)remainingAverageFloat;
                // Shown with one decimal only while months remain and hours are still owed; 300
                // hours over 6 months shows 50.0.
                if (monthsRemaining > 0 && preciseRemainingAverage > 0) remainingAverage = preciseRemainingAverage.ToString("F1");

                // The first person reuses the template's existing row and paragraphs, keeping
                // their formatting.
                if (counter == 1)
                {
                    ((Spire.Doc.Body)table.Rows[counter].Cells[0]).Paragraphs[0].Text = fullName;
                    ((Spire.Doc.Body)table.Rows[counter].Cells[1]).Paragraphs[0].Text = startDate;
                    ((Spire.Doc.Body)table.Rows[counter].Cells[2]).Paragraphs[0].Text = hours.ToString();
                    ((Spire.Doc.Body)table.Rows[counter].Cells[3]).Paragraphs[0].Text = credit.ToString();
                    ((Spire.Doc.Body)table.Rows[counter].Cells[4]).Paragraphs[0].Text = total.ToString();
                    // Only the average cell gets the centered style and a bold coloured run
                    // appended to its paragraph.
                    Paragraph p5 = ((Spire.Doc.Body)table.Rows[counter].Cells[5]).Paragraphs[0];
                    p5.ApplyStyle(centeredStyle.Name);
                    TextRange t5 = p5.AppendText(preciseAverage.ToString("F2"));
                    t5.CharacterFormat.Bold = true;
                    t5.CharacterFormat.TextColor = TextColorForAverage(preciseAverage);
                    ((Spire.Doc.Body)table.Rows[counter].Cells[6]).Paragraphs[0].Text = remainingHours;
                    ((Spire.Doc.Body)table.Rows[counter].Cells[7]).Paragraphs[0].Text = remainingAverage;
                }
                else
                {
                    // Every later person gets a newly added row, and the code relies on it landing
                    // at index counter.
                    table.AddRow(true);
                    Paragraph p0 = ((Spire.Doc.Body)table.Rows[counter].Cells[0]).AddParagraph();
                    p0.ApplyStyle(centeredStyle.Name);
                    p0.Text = fullName;
                    // The name cell takes the centered style for its font size but is then set
                    // back to left alignment.
                    p0.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    Paragraph p1 = ((Spire.Doc.Body)table.Rows[counter].Cells[1]).AddParagraph();
                    p1.ApplyStyle(centeredStyle.Name);
                    p1.Text = startDate;
                    Paragraph p2 = ((Spire.Doc.Body)table.Rows[counter].Cells[2]).AddParagraph();
                    p2.ApplyStyle(centeredStyle.Name);
                    p2.Text = hours.ToString();
                    Paragraph p3 = ((Spire.Doc.Body)table.Rows[counter].Cells[3]).AddParagraph();
                    p3.ApplyStyle(centeredStyle.Name);
                    p3.Text = credit.ToString();
                    Paragraph p4 = ((Spire.Doc.Body)table.Rows[counter].Cells[4]).AddParagraph();
                    p4.ApplyStyle(centeredStyle.Name);
                    p4.Text = total.ToString();
                    Paragraph p5 = ((Spire.Doc.Body)table.Rows[counter].Cells[5]).AddParagraph();
                    p5.ApplyStyle(centeredStyle.Name);
                    TextRange t5 = p5.AppendText(preciseAverage.ToString("F2"));
                    t5.CharacterFormat.Bold = true;
                    t5.CharacterFormat.TextColor = TextColorForAverage(preciseAverage);
                    Paragraph p6 = ((Spire.Doc.Body)table.Rows[counter].Cells[6]).AddParagraph();
                    p6.ApplyStyle(centeredStyle.Name);
                    p6.Text = remainingHours;
                    Paragraph p7 = ((Spire.Doc.Body)table.Rows[counter].Cells[7]).AddParagraph();
                    p7.ApplyStyle(centeredStyle.Name);
                    p7.Text = remainingAverage;
                }
                counter++;
            }

            if (exportFormat == ExportFormat.Word)
                document.SaveToFile(filePath, FileFormat.Docx);
            else if (exportFormat == ExportFormat.PDF)
                document.SaveToFile(filePath, FileFormat.PDF);
            else if (exportFormat == ExportFormat.XPS)
                document.SaveToFile(filePath, FileFormat.XPS);
            else if (exportFormat == ExportFormat.Png)
            {
                // Only the first page is rendered to a bitmap, which is then written in PNG
                // format.
                Image image = document.SaveToImages(0, ImageType.Bitmap);
                image.Save(filePath, ImageFormat.Png);
            }
            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, Global.ProgramUI);
            return false;
        }
    }
    /// <summary>
    /// Averages below 50, or a null average, show red; 50 and above show dark green.
    /// </summary>
    Color TextColorForAverage(double? average) => average == null || average < 50 ? Color.Red : Color.DarkGreen;
}

/// <summary>
/// Makes Json.NET use each member's own name and include every property the base resolver finds.
/// </summary>
internal sealed class UnderlyingNameContractResolver : DefaultContractResolver
{
    protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
    {
        var props = base.CreateProperties(type, memberSerialization);
        foreach (var prop in props)
        {
            // Overrides any ignore marker, so properties the base resolver would skip are
            // serialized too.
            prop.Ignored = false;
            // Drops any per-property converter, so values use the default conversion.
            prop.Converter = null;
            prop.PropertyName = prop.UnderlyingName;
        }
        return props;
    }
}
#endregion

#pragma warning restore CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
