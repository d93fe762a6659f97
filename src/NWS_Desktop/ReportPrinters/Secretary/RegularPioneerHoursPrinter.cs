/*
 * Fills a Word template with a one-row-per-person summary of regular pioneer hours for one service
 * year, then saves it as Word, PDF, XPS or a PNG image of the first page. The constructor keeps
 * the data object. SaveSchedule replaces the template's placeholder tags with congregation and
 * localized label text. It then takes each regular pioneer's publisher reports inside a counting
 * window, totals them, and measures the average against a goal of 50 hours per counted month.
 * GetNumberColor chooses the colour of each average figure.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Interface;
using Spire.Doc;
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using NWS_Desktop.Helpers;
using Style = Spire.Doc.Documents.Style;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    class RegularPioneerHoursPrinter
    {
        /// <summary>
        /// Single source for persons, publisher reports, settings, culture and localized labels.
        /// Every value printed in the report comes from here.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public RegularPioneerHoursPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true when the file was written. On any exception it reports the error through
        /// ReportException and returns false, so callers never see the exception.
        /// </summary>
        public bool SaveSchedule(Year serviceYear, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // create a new document
                var document = new Document();

                // Load the document from disk
                document.LoadFromFile(templateFilePath);

                // define style
                var style = new ParagraphStyle(document)
                    { Name = "textStyle" };

                // set character format
                style.CharacterFormat.FontSize = 12;

                // set center alignment
                style.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                // set regular style
                var regularColorStyle = style;

                // add style to document
                document.Styles.Add(style);

                // current date
                var nowDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                // serviceYearStartMonth
                var serviceYearStartMonth = new DateTime(serviceYear.Number - 1, 9, 1);

                // serviceYearEndMonth
                var serviceYearEndMonth = new DateTime(serviceYear.Number, 8, 1);

                // Service year N runs from September of N-1 to August of N. For example, Number
                // 2024 gives "September 2023 - August 2024", with month names taken from the
                // congregation's culture.
                var periodText =
                    $"{serviceYearStartMonth.Date.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo)} - {serviceYearEndMonth.Date.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo)}";

                // The angle-bracket tags are literal markers that the template is expected to
                // contain. Each one is replaced with congregation or localized label text.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>",
                    _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>",
                    _nwsDataObject.CongregationLanguageUI.RegularPioneerHours);
                HelperMethods.ReplaceDocumentText(document, "<DATE_PERIOD>",
                    periodText);

                HelperMethods.ReplaceDocumentText(document, "<START_DATE>",
                    _nwsDataObject.CongregationLanguageUI.StartDate);
                HelperMethods.ReplaceDocumentText(document, "<HOURS>",
                    _nwsDataObject.CongregationLanguageUI.Hours);
                HelperMethods.ReplaceDocumentText(document, "<CREDIT>",
                    _nwsDataObject.CongregationLanguageUI.Credit);
                HelperMethods.ReplaceDocumentText(document, "<TOTAL>",
                    _nwsDataObject.CongregationLanguageUI.Total);
                HelperMethods.ReplaceDocumentText(document, "<AVERAGE>",
                    _nwsDataObject.CongregationLanguageUI.Average);
                HelperMethods.ReplaceDocumentText(document, "<REMAINING_HOURS>",
                    _nwsDataObject.CongregationLanguageUI.RemainingHours);
                HelperMethods.ReplaceDocumentText(document, "<REMAINING_AVERAGE>",
                    _nwsDataObject.CongregationLanguageUI.RemainingAverage);

                // The printed stamp uses the current local time in the settings' DateFormat,
                // independent of the service year chosen.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>",
                    $"{_nwsDataObject.CongregationLanguageUI.Printed} {DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat)}");

                // Expects the pioneer table to be the second table of the first section, with a
                // header row at index 0. If the table is missing or of another type, the row
                // access below throws and the method returns false.
                var pRpTable = document.Sections[0].Tables[1] as Table;

                // Row 1 is the data row already present in the template. It is filled in place,
                // and every later pioneer gets a newly appended row.
                var currentRow = 1;

                // Pioneers are listed in the order of PersonsListHere. Only those whose status is
                // RegularPioneer are included.
                foreach (var person in _nwsDataObject.PersonsListHere.Where(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer))
                {
                    // Counting starts at the service year's first month unless the appointment
                    // date is later.
                    var countFromDate = serviceYearStartMonth;

                    var personName = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                    // Infirm pioneers get the localized infirm label in parentheses after their
                    // name.
                    personName = $"{personName}{(person.InfirmRP ? $" ({_nwsDataObject.CongregationLanguageUI.InfirmPioneer})" : "")}";

                    var dateOfRp = "";

                    if (person.DateOfRP != null)
                    {
                        dateOfRp = person.DateOfRP.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);

                        // Example: a DateOfRP of 15 November 2023 in service year 2024 moves the
                        // start to that date. Only its year and month matter in the month counts
                        // below, but the full date still bounds which reports qualify.
                        if (person.DateOfRP.Value.Date > countFromDate)
                            countFromDate = person.DateOfRP.Value;
                    }

                    // This is a lazy query, so each Sum below re-runs it. A report is kept when it
                    // belongs to this person and is dated from the counting start up to 1 August
                    // of the end year, inclusive.
                    var pubRecords = _nwsDataObject.PublisherReportsList.Where(x =>
                        (person.DateOfRP == null || person.DateOfRP.Value.Date <= x.Date.Date)
                        && x.PersonID == person.ID
                        && x.Date.Date >= countFromDate.Date
                        && x.Date.Date <= serviceYearEndMonth.Date);

                    // Months in the window, counting both ends. From November 2023 to August 2024
                    // this is 12 + (8 - 11) + 1 = 10.
                    var countOfMonths = (serviceYearEndMonth.Year - countFromDate.Year) * 12
                                        + (serviceYearEndMonth.Month - countFromDate.Month) + 1;

                    // Elapsed months, excluding the current month. If the clock reads March 2024
                    // and counting starts in September 2023, this is 12 + (3 - 9) = 6. The value
                    // is capped below so that past years count their whole window.
                    var countOfMonthsUntilNow = (nowDate.Year - countFromDate.Year) * 12
                                                + (nowDate.Month - countFromDate.Month);

                    if (countOfMonthsUntilNow > countOfMonths)
                        countOfMonthsUntilNow = countOfMonths;

                    // Remaining months, including the current month. March 2024 to August 2024
                    // gives 5 + 1 = 6. For a past service year the value is zero or negative.
                    var countOfMonthsRemaining = (serviceYearEndMonth.Year - nowDate.Year) * 12
                                                 + (serviceYearEndMonth.Month - nowDate.Month) + 1;

                    // Credit hours count toward the total alongside field hours.
                    var totalHours = pubRecords.Sum(x => x.Hours) + pubRecords.Sum(x => x.Credit);
                    // The divisor is at least 1, so a pioneer whose counting has not yet started
                    // still gets an average instead of a division by zero.
                    var average = totalHours / Math.Max(countOfMonthsUntilNow, 1);
                    var remainingHours = "";
                    // The goal is 50 per counted month, so a 10-month window needs 500.
                    var goal = countOfMonths * 50;
                    var remainingAverage = "";

                    // The remaining-hours cell stays blank once the goal is reached or passed.
                    if (goal - totalHours > 0)
                    {
                        remainingHours = (goal - totalHours).ToString();
                    }

                    // When no months remain, there is no average to reach and the cell stays
                    // blank.
                    if (countOfMonthsRemaining > 0)
                    {
                        // Example: a goal of 500, a total of 320 and 6 months remaining give 30
                        // per month, shown without decimals.
                        var goalAverage = (goal - totalHours) / countOfMonthsRemaining;
                        // Only a positive requirement is printed. A null result fails this test
                        // and leaves the cell blank.
                        if (goalAverage > 0)
                        {
                            remainingAverage = goalAverage.Value.ToString("0");
                        }
                    }

                    // The template's existing row already has a paragraph in each cell, so the
                    // first pioneer overwrites that paragraph's text.
                    if (currentRow == 1)
                    {
                        pRpTable.Rows[currentRow].Cells[0].Paragraphs[0].Text = personName;
                        pRpTable.Rows[currentRow].Cells[1].Paragraphs[0].Text = dateOfRp;
                        pRpTable.Rows[currentRow].Cells[2].Paragraphs[0].Text = pubRecords.Sum(x => x.Hours).ToString();
                        pRpTable.Rows[currentRow].Cells[3].Paragraphs[0].Text = pubRecords.Sum(x => x.Credit).ToString();
                        pRpTable.Rows[currentRow].Cells[4].Paragraphs[0].Text = totalHours.ToString();
                        // The average is written as an appended run so it can be bold and coloured
                        // on its own. One decimal place is shown.
                        var averageCell = pRpTable.Rows[currentRow].Cells[5].Paragraphs[0];
                        averageCell.ApplyStyle(regularColorStyle.Name);
                        var averageValue = averageCell.AppendText($"{average.Value:0.0}");
                        averageValue.CharacterFormat.Bold = true;
                        averageValue.CharacterFormat.TextColor = GetNumberColor(average);
                        pRpTable.Rows[currentRow].Cells[6].Paragraphs[0].Text = remainingHours;
                        pRpTable.Rows[currentRow].Cells[7].Paragraphs[0].Text = remainingAverage;
                    }
                    else
                    {
                        // Appends a row that copies the formatting of the table's rows.
                        // Rows[currentRow] refers to this new row only because the template table
                        // starts with exactly the header and one data row.
                        var row = pRpTable.AddRow(true);
                        // Each new cell gets its own paragraph with the shared centered 12-point
                        // style.
                        var nameCell = pRpTable.Rows[currentRow].Cells[0].AddParagraph();
                        nameCell.ApplyStyle(regularColorStyle.Name);
                        nameCell.Text = personName;
                        
                        // Only the name is left-aligned; every other cell keeps the style's center
                        // alignment.
                        nameCell.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        

                        var decimationDateCell = pRpTable.Rows[currentRow].Cells[1].AddParagraph();
                        decimationDateCell.ApplyStyle(regularColorStyle.Name);
                        decimationDateCell.Text = dateOfRp;
                        
                        var hoursCell = pRpTable.Rows[currentRow].Cells[2].AddParagraph();
                        hoursCell.ApplyStyle(regularColorStyle.Name);
                        hoursCell.Text = pubRecords.Sum(x => x.Hours).ToString();
                        
                        var creditCell = pRpTable.Rows[currentRow].Cells[3].AddParagraph();
                        creditCell.ApplyStyle(regularColorStyle.Name);
                        creditCell.Text = pubRecords.Sum(x => x.Credit).ToString();
                        
                        var totalHoursCell = pRpTable.Rows[currentRow].Cells[4].AddParagraph();
                        totalHoursCell.ApplyStyle(regularColorStyle.Name);
                        totalHoursCell.Text = totalHours.ToString();
                        
                        // Same bold, colour-coded average as in the first row.
                        var averageCell = pRpTable.Rows[currentRow].Cells[5].AddParagraph();
                        averageCell.ApplyStyle(regularColorStyle.Name);
                        var averageValue = averageCell.AppendText($"{average.Value:0.0}");
                        averageValue.CharacterFormat.Bold = true;
                        averageValue.CharacterFormat.TextColor = GetNumberColor(average);

                        var remainingHoursCell = pRpTable.Rows[currentRow].Cells[6].AddParagraph();
                        remainingHoursCell.ApplyStyle(regularColorStyle.Name);
                        remainingHoursCell.Text = remainingHours;

                        var remainingAverageCell = pRpTable.Rows[currentRow].Cells[7].AddParagraph();
                        remainingAverageCell.ApplyStyle(regularColorStyle.Name);
                        remainingAverageCell.Text = remainingAverage;
                    }

                    // Keeps currentRow equal to the index of the next row to fill.
                    currentRow++;
                }

                // A format value not handled below saves nothing, yet the method still returns
                // true.
                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page index 0 is rendered. It is drawn as a bitmap and written to disk
                    // in PNG format.
                    Image image = document.SaveToImages(0, ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                // Skipped when an exception occurs, because control jumps straight to the catch
                // block.
                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Reports the error to the user through the program's UI object.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);

                return false;
            }
        }

        /// <summary>
        /// Picks the average's colour: red for a known value below the 50-hour monthly goal, such
        /// as 49.9. Exactly 50 or more, and also null, give dark green.
        /// </summary>
        private Color GetNumberColor(double? number)
        {
            if (number != null && number < 50)
                return Color.Red;

            return Color.DarkGreen;
        }
    }
}
