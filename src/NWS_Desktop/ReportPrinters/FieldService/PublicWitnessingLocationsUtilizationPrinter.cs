/*
 * Builds a report of how fully each public witnessing location's shifts were booked in the current
 * month and the three months before it, then saves it as Word, PDF, XPS or a PNG image. Save loads
 * a template and fills its header placeholders. For each location it clones the second table of
 * the first section and writes one row per shift with a booking percentage for each month,
 * followed by a bold total row. It then removes the original table and strips any leftover
 * angle-bracket placeholders before saving. Progress goes to the shared data object's
 * WaitingProgressPercent. On failure, Save shows a modal dialog and returns false instead of
 * throwing.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.FieldService
{
    /// <summary>
    /// Holds one data object and the document being built; a new document is loaded on each Save
    /// call.
    /// </summary>
    internal class PublicWitnessingLocationsUtilizationPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Reassigned on every Save, so one instance builds one report at a time.
        /// </summary>
        private Document templateDocument;

        public PublicWitnessingLocationsUtilizationPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the branch for the chosen format has run, and false after showing an
        /// error dialog for any exception.
        /// </summary>
        public bool Save(string templateFilePath, string outputFile, UI_Objects.Enums.ReportFileFormats fileFormat)
        {
            _nwsDataObject.WaitingProgressPercent = 0;
            // Progress step per location, e.g. 4 locations give 25 per step; this is double
            // division, so a count of 0 yields infinity, not an exception.
            var percentOfEachListRecord = 100d / _nwsDataObject.PublicWitnessingLocationsList.Count();

            try
            {
                // A fresh document per call means nothing carries over from an earlier Save.
                templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                #region Replace Fields

                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicWitnessingLocationsUtilization);
                HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);


                //Add Data for each month
                var month1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // Each month is the first day of an earlier month, and AddMonths crosses year
                // ends: when run in February, the columns are Feb, Jan, Dec and Nov, the last two
                // in the previous year.
                var month2 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
                var month3 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
                var month4 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-3);

                // The second table of the first section is only a pattern: placeholders are
                // replaced on each clone, so the pattern keeps them until it is removed after the
                // loop.
                var tableTemplate = templateDocument.Sections[0].Tables[1] as Table;
                foreach (var location in _nwsDataObject.PublicWitnessingLocations)
                {
                    _nwsDataObject.WaitingProgressPercent += percentOfEachListRecord;

                    // Each location gets its own copy, appended after the existing tables.
                    var table = tableTemplate.Clone();

                    templateDocument.Sections[0].Tables.Add(table);
                    // Adds an empty paragraph after each clone so the next clone does not directly
                    // follow it.
                    templateDocument.Sections[0].AddParagraph();

                    //Replace Fields
                    table.Replace("<LOCATION>", _nwsDataObject.GetLocationName(location.LocationID, false),
                        true, true);
                    // "MMM yy" gives the abbreviated month name and two-digit year in the
                    // congregation's culture.
                    table.Replace("<MONTH1>", month1.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                        true, true);
                    table.Replace("<MONTH2>", month2.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                        true, true);
                    table.Replace("<MONTH3>", month3.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                        true, true);
                    table.Replace("<MONTH4>", month4.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                        true, true);

                    // Capacity sums for the location. The names are offset from the reservation
                    // sums below: totalShiftThisMonth pairs with totalReservation1MonthAgo
                    // (month1), totalShift1MonthAgo pairs with totalReservation2MonthAgo (month2),
                    // and so on.
                    var totalShiftThisMonth = 0;
                    var totalShift1MonthAgo = 0;
                    var totalShift2MonthAgo = 0;
                    var totalShift3MonthAgo = 0;

                    var totalReservation1MonthAgo = 0;
                    var totalReservation2MonthAgo = 0;
                    var totalReservation3MonthAgo = 0;
                    var totalReservation4MonthAgo = 0;

                    // Row 1 of the template table is the first data row; the first shift writes
                    // into it, and each later shift appends a row.
                    var addRow = true;
                    var rowIndex = 1;
                    // Shifts are ordered by day of week, whose numeric value is cast to
                    // System.DayOfWeek (Sunday is 0), then by start time.
                    foreach (var shift in location.PublicWitnessingShifts.OrderBy(x => x.DayOfWeek).ThenBy(x => x.StartTime))
                    {
                        // A shift without a start or end time gets no row, and neither its
                        // capacity nor its bookings enter the location totals.
                        if (shift.StartTime == null || shift.EndTime == null)
                        {
                            continue;
                        }

                        // Row label: localized day name plus start and end time in the user's time
                        // format.
                        var shiftName = _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(((DayOfWeek)shift.DayOfWeek)) + " " + shift.StartTime.Value.ToString(_nwsDataObject.Settings.TimeFormat) + " - " + shift.EndTime.Value.ToString(_nwsDataObject.Settings.TimeFormat);

                        #region This Month

                        // Capacity is MaxPersons for each date of this weekday in the month. For
                        // example, MaxPersons 3 and four Tuesdays, one of them disabled, give 9.
                        var totalMaxReservation = 0;

                        // Walks the month in 7-day steps and stops as soon as the date's month
                        // differs from month1's month.
                        for (var dateOfShift = HelperMethods.GetNextWeekday(month1, (DayOfWeek)shift.DayOfWeek); dateOfShift.Month == month1.Month; dateOfShift = dateOfShift.AddDays(7))
                        {
                            // Both availability bounds are inclusive and compared on the date
                            // only; a disabled date matches on its date part alone.
                            if (dateOfShift.Date >= location.AvailableFrom.Date &&
                                dateOfShift.Date <= location.AvailableTo.Date &&
                                !location.DisabledDates.Any(x => x.Date == dateOfShift.Date))
                            {
                                totalMaxReservation += shift.MaxPersons;
                                totalShiftThisMonth += shift.MaxPersons;
                            }
                        }

                        // Counts this shift's reservations whose year and month equal month1's.
                        // Availability and disabled dates are not checked here, so bookings can
                        // exceed capacity and the percentage can pass 100%.
                        var totalReservation = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.ShiftID == shift.ID).Count(x => (x.Date.ToString("yyyy-MM") == month1.ToString("yyyy-MM")));
                        totalReservation1MonthAgo += totalReservation;

                        // Computed before the zero check: with zero capacity the double division
                        // gives NaN or infinity, and the next lines replace it with "-".
                        // Math.Round rounds half to even, so 7 of 9 gives 77.8 and shows "78%",
                        // while 62.5 shows "62%".
                        var percentThisMonth = (Math.Round((((double)totalReservation / (double)totalMaxReservation) * 100)) + "%");
                        if (totalMaxReservation == 0)
                        {
                            percentThisMonth = "-";
                        }

                        #endregion
                        #region Month2

                        var totalMaxReservationMonth2 = 0;

                        // Same calculation for the previous month, feeding totalShift1MonthAgo and
                        // totalReservation2MonthAgo.
                        for (var dateOfShift = HelperMethods.GetNextWeekday(month2, (DayOfWeek)shift.DayOfWeek); dateOfShift.Month == month2.Month; dateOfShift = dateOfShift.AddDays(7))
                        {
                            if (dateOfShift.Date >= location.AvailableFrom.Date && dateOfShift.Date <= location.AvailableTo.Date && !location.DisabledDates.Any(x => x.Date == dateOfShift.Date))
                            {
                                totalMaxReservationMonth2 += shift.MaxPersons;

                                totalShift1MonthAgo += shift.MaxPersons;
                            }
                        }

                        var totalReservationMonth2 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.ShiftID == shift.ID).Count(x => (x.Date.ToString("yyyy-MM") == month2.ToString("yyyy-MM")));
                        totalReservation2MonthAgo += totalReservationMonth2;

                        var percentMonth2 = (Math.Round((((double)totalReservationMonth2 / (double)totalMaxReservationMonth2) * 100)) + "%");
                        if (totalMaxReservationMonth2 == 0)
                        {
                            percentMonth2 = "-";
                        }

                        #endregion
                        #region Month3

                        var totalMaxReservationMonth3 = 0;

                        // Two months back, feeding totalShift2MonthAgo and
                        // totalReservation3MonthAgo.
                        for (var dateOfShift = HelperMethods.GetNextWeekday(month3, (DayOfWeek)shift.DayOfWeek); dateOfShift.Month == month3.Month; dateOfShift = dateOfShift.AddDays(7))
                        {
                            if (dateOfShift.Date >= location.AvailableFrom.Date && dateOfShift.Date <= location.AvailableTo.Date && !location.DisabledDates.Any(x => x.Date == dateOfShift.Date))
                            {
                                totalMaxReservationMonth3 += shift.MaxPersons;
                                totalShift2MonthAgo += shift.MaxPersons;
                            }
                        }

                        var totalReservationMonth3 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.ShiftID == shift.ID).Count(x => (x.Date.ToString("yyyy-MM") == month3.ToString("yyyy-MM")));
                        totalReservation3MonthAgo += totalReservationMonth3;

                        var percentMonth3 = (Math.Round((((double)totalReservationMonth3 / (double)totalMaxReservationMonth3) * 100)) + "%");
                        if (totalMaxReservationMonth3 == 0)
                        {
                            percentMonth3 = "-";
                        }

                        #endregion
                        #region Month4

                        var totalMaxReservationMonth4 = 0;

                        // Three months back, feeding totalShift3MonthAgo and
                        // totalReservation4MonthAgo.
                        for (var dateOfShift = HelperMethods.GetNextWeekday(month4, (DayOfWeek)shift.DayOfWeek); dateOfShift.Month == month4.Month; dateOfShift = dateOfShift.AddDays(7))
                        {
                            if (dateOfShift.Date >= location.AvailableFrom.Date && dateOfShift.Date <= location.AvailableTo.Date && !location.DisabledDates.Any(x => x.Date == dateOfShift.Date))
                            {
                                totalMaxReservationMonth4 += shift.MaxPersons;
                                totalShift3MonthAgo += shift.MaxPersons;
                            }
                        }

                        var totalReservationMonth4 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.ShiftID == shift.ID).Count(x => (x.Date.ToString("yyyy-MM") == month4.ToString("yyyy-MM")));
                        totalReservation4MonthAgo += totalReservationMonth4;

                        var percentMonth4 = (Math.Round((((double)totalReservationMonth4 / (double)totalMaxReservationMonth4) * 100)) + "%");
                        if (totalMaxReservationMonth4 == 0)
                        {
                            percentMonth4 = "-";
                        }

                        #endregion

                        // The first shift overwrites the text of the template row's existing
                        // paragraphs, so that row keeps the template's own alignment and
                        // formatting.
                        if (addRow)
                        {
                            addRow = false;

                            table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = shiftName;
                            table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = percentThisMonth;
                            table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = percentMonth2;
                            table.Rows[rowIndex].Cells[3].Paragraphs[0].Text = percentMonth3;
                            table.Rows[rowIndex].Cells[4].Paragraphs[0].Text = percentMonth4;
                        }
                        else
                        {
                            // Later rows copy the row format, but their text goes into new
                            // paragraphs, so centering is set explicitly on each percentage cell.
                            table.AddRow(isCopyFormat: true);
                            table.Rows[rowIndex].Cells[0].AddParagraph().Text = shiftName;
                            var paragraph2 = table.Rows[rowIndex].Cells[1].AddParagraph(); paragraph2.Text = percentThisMonth; paragraph2.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            var paragraph3 = table.Rows[rowIndex].Cells[2].AddParagraph(); paragraph3.Text = percentMonth2; paragraph3.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            var paragraph4 = table.Rows[rowIndex].Cells[3].AddParagraph(); paragraph4.Text = percentMonth3; paragraph4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            var paragraph5 = table.Rows[rowIndex].Cells[4].AddParagraph(); paragraph5.Text = percentMonth4; paragraph5.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }
                        // rowIndex always points at the row the next shift (or the total) will
                        // fill.
                        rowIndex++;
                    }

                    // Location totals are total bookings over total capacity, not an average of
                    // the row percentages: rows of 5/10 and 1/2 give 6/12, or 50%, and zero total
                    // capacity shows "-".
                    var totalPercentMonth1 = (Math.Round((((double)totalReservation1MonthAgo / (double)totalShiftThisMonth) * 100)) + "%");
                    if (totalShiftThisMonth == 0)
                    {
                        totalPercentMonth1 = "-";
                    }
                    var totalPercentMonth2 = (Math.Round((((double)totalReservation2MonthAgo / (double)totalShift1MonthAgo) * 100)) + "%");
                    if (totalShift1MonthAgo == 0)
                    {
                        totalPercentMonth2 = "-";
                    }
                    var totalPercentMonth3 = (Math.Round((((double)totalReservation3MonthAgo / (double)totalShift2MonthAgo) * 100)) + "%");
                    if (totalShift2MonthAgo == 0)
                    {
                        totalPercentMonth3 = "-";
                    }
                    var totalPercentMonth4 = (Math.Round((((double)totalReservation4MonthAgo / (double)totalShift3MonthAgo) * 100)) + "%");
                    if (totalShift3MonthAgo == 0)
                    {
                        totalPercentMonth4 = "-";
                    }

                    // The appended total row lines up with rowIndex only while the template table
                    // has just a header row and one data row.
                    table.AddRow(isCopyFormat: true);
                    // AppendText returns the text run, which is what makes the label bold.
                    table.Rows[rowIndex].Cells[0].AddParagraph().AppendText(_nwsDataObject.CongregationLanguageUI.Total).CharacterFormat.Bold = true;
                    var paragraphTotal2 = table.Rows[rowIndex].Cells[1].AddParagraph(); paragraphTotal2.AppendText(totalPercentMonth1).CharacterFormat.Bold = true; paragraphTotal2.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                    var paragraphTotal3 = table.Rows[rowIndex].Cells[2].AddParagraph(); paragraphTotal3.AppendText(totalPercentMonth2).CharacterFormat.Bold = true; paragraphTotal3.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                    var paragraphTotal4 = table.Rows[rowIndex].Cells[3].AddParagraph(); paragraphTotal4.AppendText(totalPercentMonth3).CharacterFormat.Bold = true; paragraphTotal4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                    var paragraphTotal5 = table.Rows[rowIndex].Cells[4].AddParagraph(); paragraphTotal5.AppendText(totalPercentMonth4).CharacterFormat.Bold = true; paragraphTotal5.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;



                }
                // Removing the pattern table last leaves only the filled clones in the output.
                templateDocument.Sections[0].Tables.Remove(tableTemplate);

                #endregion

                //Print Date
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                var pattern = "<.*?>"; // matches anything between < and >, inclusive
                var regex = new Regex(pattern);
                // This also removes any angle-bracketed text that came from data, such as a
                // location name containing "<" and ">".
                templateDocument.Replace(regex, "");

                // A format other than these four writes no file, and Save still returns true.
                if (fileFormat == UI_Objects.Enums.ReportFileFormats.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.Image)
                {
                    // Only the first page is rendered, and it is saved as PNG whatever the output
                    // file's extension.
                    var image = templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                return true;
            }
            catch (IOException)
            {
                // IOException, such as a locked output file, gets a short message;
                // Dispatcher.Invoke shows the dialog on the UI thread, so Save may run on a
                // background thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new Views.OtherViews.CustomErrorSmallView(_nwsDataObject.ProgramUI.FileAlreadyExistsPleaseClose, "")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                }));
                return false;

            }
            catch (Exception ex)
            {
                // The last frame of the exception's stack trace is the outermost one, the catching
                // Save call; its line number needs debug symbols and is 0 without them.
                var st = new System.Diagnostics.StackTrace(ex, true);
                var frame = st.GetFrame(st.FrameCount - 1);
                int line = frame.GetFileLineNumber();

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new Views.OtherViews.CustomErrorCrashView("SaveSchedule() - Line: " + line + Environment.NewLine + ex.ToString())
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                }));
                return false;
            }

        }
    }
}
