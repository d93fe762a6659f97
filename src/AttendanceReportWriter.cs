/*
 * Fills a Word template of attendance placeholders for one service year and saves it as Word, PDF,
 * ODT or a PNG of the first page. FillAttendanceDocument loads the template and replaces the label
 * placeholders with localized strings from the view model. It then runs two twelve-month passes
 * over MainWindow.MeetingAttendanceRecords, each writing per-month meeting counts, totals and
 * weekly averages, then one overall monthly average. Two optional images are inserted into fixed
 * template tables; a table with no image is removed. Any "#…#" text still left is erased before
 * saving.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spire.Doc;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;

/// <summary>
/// Takes the view model that supplies the attendance records, congregation data, localized labels
/// and culture used for month names.
/// </summary>
internal sealed class AttendanceReportWriter(CongregationDataViewModel mainWindow)
{
    /// <summary>
    /// Read on every call and never reassigned.
    /// </summary>
    private readonly CongregationDataViewModel MainWindow = mainWindow;

    /// <summary>
    /// Rounds to one decimal with midpoints pushed away from zero, e.g. 449 / 4 = 112.25 becomes
    /// 112.3 rather than banker's 112.2. Every average written to the document passes through here.
    /// </summary>
    private static double factor(double x)
    {
        return Math.Round(x, 1, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Returns true once the document is saved and false if any step throws. In that case the
    /// exception goes to HelperMethods.ReportException. filePath is the template read; finalPath is
    /// where output is written. An empty byte array for graphsFile or blackoutFile means no image,
    /// and the template table that would hold it is dropped.
    /// </summary>
    public bool FillAttendanceDocument(MeetingAttendanceType meetingAttendanceTypeSelected, OtherGroup languageGroupSelected, NumberedSelection serviceYear, byte[] blackoutFile, byte[] graphsFile, bool allGroups, string filePath, string finalPath, ExportFormat outputFileType)
    {
        try
        {
            Document document = new();
            // The template must exist and keep its table layout: table indexes 2 and 4 of the
            // first section are used below.
            document.LoadFromFile(filePath);

            // Replace the text in the document
            int year = serviceYear.Number;

            HelperMethods.ReplaceDocumentText(document, "#meetingAttendanceRecord#", MainWindow.CongregationLanguageUI.MeetingAttendanceRecord);
            // A lifted comparison: a null group yields false, as does an ID of zero or less. In
            // those cases the congregation's own name is used.
            if (languageGroupSelected?.ID > 0)
            {
                HelperMethods.ReplaceDocumentText(document, "#congregationName#", languageGroupSelected.Name);
            }
            else
            {
                HelperMethods.ReplaceDocumentText(document, "#congregationName#", MainWindow.Congregation.Name);
            }

            // Any attendance type other than the three named ones shows the congregation's custom
            // attendance name.
            if (meetingAttendanceTypeSelected == MeetingAttendanceType.Combined)
            {
                HelperMethods.ReplaceDocumentText(document, "#meetingType#", MainWindow.CongregationLanguageUI.Combined);
            }
            else if (meetingAttendanceTypeSelected == MeetingAttendanceType.InPerson)
            {
                HelperMethods.ReplaceDocumentText(document, "#meetingType#", MainWindow.CongregationLanguageUI.InPerson);
            }
            else if (meetingAttendanceTypeSelected == MeetingAttendanceType.Online)
            {
                HelperMethods.ReplaceDocumentText(document, "#meetingType#", MainWindow.CongregationLanguageUI.Online);
            }
            else
            {
                HelperMethods.ReplaceDocumentText(document, "#meetingType#", MainWindow.Congregation.MeetingAttendanceCustomName);
            }

            HelperMethods.ReplaceDocumentText(document, "#midweekMeeting#", MainWindow.CongregationLanguageUI.MidweekMeeting);
            HelperMethods.ReplaceDocumentText(document, "#weekendMeeting#", MainWindow.CongregationLanguageUI.WeekendMeeting);
            HelperMethods.ReplaceDocumentText(document, "#serviceYear#", MainWindow.CongregationLanguageUI.ServiceYear);
            HelperMethods.ReplaceDocumentText(document, "#numberOfMeetings#", MainWindow.CongregationLanguageUI.NumberOfMeetings);
            HelperMethods.ReplaceDocumentText(document, "#totalAttendanceReported#", MainWindow.CongregationLanguageUI.TotalAttendance);
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceEachWeek#", MainWindow.CongregationLanguageUI.AverageAttendanceEachWeek);
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceEachMonth#", MainWindow.CongregationLanguageUI.AverageAttendanceEachMonth);
            HelperMethods.ReplaceDocumentText(document, "#s88#", MainWindow.CongregationLanguageUI.S88);
            // Both year labels come from the selected service-year number, one less for the
            // previous year.
            HelperMethods.ReplaceDocumentText(document, "#previousYear#", (year - 1).ToString());
            HelperMethods.ReplaceDocumentText(document, "#currentYear#", year.ToString());

            // Running sums and month counts for the overall monthly averages. They are shared by
            // both passes and reset between them.
            double averageAttendanceTotalWeekend = 0, numberTotalMonthAvailableWeekend = 0;
            double averageAttendanceTotalMidweek = 0, numberTotalMonthAvailableMidweek = 0;

            DateTime dateMonth;
            List<MeetingAttendanceRecord> meetingAttendanceRecord;

            // First pass: for a service-year number Y, months 9–12 come from year Y-2 and months
            // 1–8 from Y-1, in template slots 1–12.
            for (int month = 1; month <= 12; month++)
            {
                if (month >= 9)
                {
                    // take previous year
                    dateMonth = new(year - 2, month, 1);
                    // Records match on the exact first-of-month date. Unless allGroups is set,
                    // they must also carry the selected group's ID, or -2 when no group is
                    // selected.
                    meetingAttendanceRecord = [.. MainWindow.MeetingAttendanceRecords.Where(a => a.Date == dateMonth && (allGroups ? true : a.LanguageGroupID == (languageGroupSelected?.ID ?? -2)))];

                    // The Spire.Doc overload used here matches case-sensitively and on whole words
                    // only. The month name is formatted in the congregation's language culture.
                    document.Replace($"#month{month}#", dateMonth.ToString("MMMM yyyy", MainWindow.CongregationLanguageCultureInfo), true, true);
                }
                else
                {
                    dateMonth = new(year - 1, month, 1);
                    meetingAttendanceRecord = [.. MainWindow.MeetingAttendanceRecords.Where(a => a.Date == dateMonth && (allGroups ? true : a.LanguageGroupID == (languageGroupSelected?.ID ?? -2)))];

                    document.Replace($"#month{month}#", dateMonth.ToString("MMMM yyyy", MainWindow.CongregationLanguageCultureInfo), true, true);
                }

                // A month with no matching records writes nothing; its placeholders are blanked
                // later by the regex sweep.
                if (meetingAttendanceRecord.Count > 0)
                {
                    // The largest NumberMidweek among the month's records serves as the number of
                    // meetings. Records are not summed for this count.
                    var maxWeekAttendanceMidweek = meetingAttendanceRecord.Max(a => a.NumberMidweek);
                    double totalMidweek = 0, averageTotalMidweek = 0;

                    var maxWeekAttendanceWeekend = meetingAttendanceRecord.Max(a => a.NumberWeekend);
                    double totalWeekend = 0, averageTotalWeekend = 0;

                    // Combined adds in-person, online and custom totals for each record. Every
                    // other choice sums only its own column, and custom covers any unnamed type.
                    if (meetingAttendanceTypeSelected == MeetingAttendanceType.Combined)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweek + a.TotalMidweekOnline + a.TotalMidweekCustom);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekend + a.TotalWeekendOnline + a.TotalWeekendCustom);
                    }
                    else if (meetingAttendanceTypeSelected == MeetingAttendanceType.InPerson)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweek);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekend);
                    }
                    else if (meetingAttendanceTypeSelected == MeetingAttendanceType.Online)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweekOnline);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekendOnline);
                    }
                    else
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweekCustom);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekendCustom);
                    }


                    // Guards the division. With zero meetings the average stays 0 and the month's
                    // cells are left blank below.
                    if (maxWeekAttendanceMidweek > 0)
                    {
                        // Weekly average = month total / meetings, e.g. 449 attendees over 4
                        // meetings gives 112.3.
                        averageTotalMidweek = factor(totalMidweek / maxWeekAttendanceMidweek);
                    }
                    if (maxWeekAttendanceWeekend > 0)
                    {
                        averageTotalWeekend = factor(totalWeekend / maxWeekAttendanceWeekend);
                    }

                    if (maxWeekAttendanceMidweek > 0)
                    {
                        HelperMethods.ReplaceDocumentText(document, $"#numberMeetingMidweek{month}#", maxWeekAttendanceMidweek.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#attendanceMidweek{month}#", totalMidweek.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#weeklyAttendanceMidweek{month}#", averageTotalMidweek.ToString("0.0"));

                        // Only months with a positive average count toward the yearly figure, so a
                        // month with meetings but zero attendance does not pull it down.
                        if (averageTotalMidweek > 0)
                        {
                            averageAttendanceTotalMidweek += averageTotalMidweek;
                            numberTotalMonthAvailableMidweek++;
                        }
                    }

                    if (maxWeekAttendanceWeekend > 0)
                    {
                        HelperMethods.ReplaceDocumentText(document, $"#numberMeetingWeekend{month}#", maxWeekAttendanceWeekend.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#attendanceWeekend{month}#", totalWeekend.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#weeklyAttendanceWeekend{month}#", averageTotalWeekend.ToString("0.0"));

                        if (averageTotalWeekend > 0)
                        {
                            averageAttendanceTotalWeekend += averageTotalWeekend;
                            numberTotalMonthAvailableWeekend++;
                        }
                    }
                }
            }

            // Yearly figure is the mean of the counted monthly averages, rounded again. For
            // example, 100.0, 110.0 and 105.5 give 315.5 / 3 = 105.17, written as 105.2. With no
            // counted month it writes 0.0.
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceMidweekMonth#", (factor(numberTotalMonthAvailableMidweek > 0 ? averageAttendanceTotalMidweek / numberTotalMonthAvailableMidweek : 0)).ToString("0.0"));
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceWeekendMonth#", (factor(numberTotalMonthAvailableWeekend > 0 ? averageAttendanceTotalWeekend / numberTotalMonthAvailableWeekend : 0)).ToString("0.0"));

            // Cleared so the second pass starts its own yearly averages from zero.
            averageAttendanceTotalWeekend = 0;
            numberTotalMonthAvailableWeekend = 0;
            averageAttendanceTotalMidweek = 0;
            numberTotalMonthAvailableMidweek = 0;

            // Second pass: months 9–12 come from year Y-1 and months 1–8 from Y, into the
            // "LastYear" placeholders.
            for (int month = 1; month <= 12; month++)
            {
                if (month >= 9)
                {
                    // previous year means we calculate prev sept
                    dateMonth = new(year - 1, month, 1);
                    // Same date and group filter as the first pass, one year later.
                    meetingAttendanceRecord = [.. MainWindow.MeetingAttendanceRecords.Where(a => a.Date == dateMonth && (allGroups ? true : a.LanguageGroupID == (languageGroupSelected?.ID ?? -2)))];

                    // Runs after the first pass has already run the same "#month{n}#"
                    // replacements.
                    document.Replace($"#month{month}#", dateMonth.ToString("MMMM yyyy", MainWindow.CongregationLanguageCultureInfo), true, true);
                }
                else
                {
                    dateMonth = new(year, month, 1);
                    meetingAttendanceRecord = [.. MainWindow.MeetingAttendanceRecords.Where(a => a.Date == dateMonth && (allGroups ? true : a.LanguageGroupID == (languageGroupSelected?.ID ?? -2)))];

                    document.Replace($"#month{month}#", dateMonth.ToString("MMMM yyyy", MainWindow.CongregationLanguageCultureInfo), true, true);
                }

                if (meetingAttendanceRecord.Count > 0)
                {
                    // The same per-month calculation as the first pass is repeated here for the
                    // second set of months.
                    var maxWeekAttendanceMidweek = meetingAttendanceRecord.Max(a => a.NumberMidweek);
                    double totalMidweek = 0, averageTotalMidweek = 0;

                    var maxWeekAttendanceWeekend = meetingAttendanceRecord.Max(a => a.NumberWeekend);
                    double totalWeekend = 0, averageTotalWeekend = 0;

                    if (meetingAttendanceTypeSelected == MeetingAttendanceType.Combined)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweek + a.TotalMidweekOnline + a.TotalMidweekCustom);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekend + a.TotalWeekendOnline + a.TotalWeekendCustom);
                    }
                    else if (meetingAttendanceTypeSelected == MeetingAttendanceType.InPerson)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweek);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekend);
                    }
                    else if (meetingAttendanceTypeSelected == MeetingAttendanceType.Online)
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweekOnline);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekendOnline);
                    }
                    else
                    {
                        totalMidweek = meetingAttendanceRecord.Sum(a => a.TotalMidweekCustom);
                        totalWeekend = meetingAttendanceRecord.Sum(a => a.TotalWeekendCustom);
                    }

                    // Zero meetings again leaves the average at 0 and skips writing the month.
                    if (maxWeekAttendanceMidweek > 0)
                    {
                        averageTotalMidweek = factor(totalMidweek / maxWeekAttendanceMidweek);
                    }
                    if (maxWeekAttendanceWeekend > 0)
                    {
                        averageTotalWeekend = factor(totalWeekend / maxWeekAttendanceWeekend);
                    }

                    if (maxWeekAttendanceMidweek > 0)
                    {
                        HelperMethods.ReplaceDocumentText(document, $"#numberMeetingMidweekLastYear{month}#", maxWeekAttendanceMidweek.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#attendanceMidweekLastYear{month}#", totalMidweek.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#weeklyAttendanceMidweekLastYear{month}#", averageTotalMidweek.ToString("0.0"));

                        if (averageTotalMidweek > 0)
                        {
                            averageAttendanceTotalMidweek += averageTotalMidweek;
                            numberTotalMonthAvailableMidweek++;
                        }
                    }

                    if (maxWeekAttendanceWeekend > 0)
                    {
                        HelperMethods.ReplaceDocumentText(document, $"#numberMeetingWeekendLastYear{month}#", maxWeekAttendanceWeekend.ToString());

                        HelperMethods.ReplaceDocumentText(document, $"#attendanceWeekendLastYear{month}#", totalWeekend.ToString());

                        // In this pass the weekend average goes into
                        // "#averageAttendanceWeekendLastYear{month}#", while the midweek average
                        // uses the "weekly…" naming.
                        HelperMethods.ReplaceDocumentText(document, $"#averageAttendanceWeekendLastYear{month}#", averageTotalWeekend.ToString("0.0"));

                        if (averageTotalWeekend > 0)
                        {
                            averageAttendanceTotalWeekend += averageTotalWeekend;
                            numberTotalMonthAvailableWeekend++;
                        }
                    }
                }
            }

            // Averages of the second pass's counted months, with 0.0 when none counted.
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceMidweekMonthLastYear#", (factor(numberTotalMonthAvailableMidweek > 0 ? averageAttendanceTotalMidweek / numberTotalMonthAvailableMidweek : 0)).ToString("0.0"));
            HelperMethods.ReplaceDocumentText(document, "#averageAttendanceWeekendMonthLastYear#", (factor(numberTotalMonthAvailableWeekend > 0 ? averageAttendanceTotalWeekend / numberTotalMonthAvailableWeekend : 0)).ToString("0.0"));

            Spire.Doc.Table doc;
            Spire.Doc.Documents.Paragraph paragraphlegend;
            // The graphs table at index 4 is handled before the blackout table at index 2.
            // Removing index 4 first leaves index 2 in place; removing index 2 first would shift
            // the graphs table to index 3.
            if (graphsFile.Length != 0)
            {
                doc = document.Sections[0].Tables[4] as Spire.Doc.Table;
                // The image is appended to the first paragraph of the table's top-left cell.
                paragraphlegend = doc.Rows[0].Cells[0].Paragraphs[0];
                // Decodes the graph bytes with System.Drawing; bytes that are not a valid image
                // throw and end in the catch.
                paragraphlegend.AppendPicture(System.Drawing.Image.FromStream(new MemoryStream(graphsFile)));
            }
            else
            {
                // With no graph image, the whole table is removed instead of leaving an empty
                // frame.
                document.Sections[0].Tables.RemoveAt(4);
            }

            Spire.Doc.Table story_doc;
            Spire.Doc.Documents.Paragraph story_paragraph;
            if (blackoutFile.Length != 0)
            {

                story_doc = document.Sections[0].Tables[2] as Spire.Doc.Table;
                story_paragraph = story_doc.Rows[0].Cells[0].Paragraphs[0];
                // The blackout image goes into the first cell of table index 2, whose position is
                // unchanged by the earlier step.
                story_paragraph.AppendPicture(Image.FromStream(new MemoryStream(blackoutFile)));
            }
            else
            {
                document.Sections[0].Tables.RemoveAt(2);
            }

            // The lazy pattern matches each "#…#" pair separately, so adjacent placeholders are
            // erased one by one. This clears every field not filled above, such as months without
            // records.
            var regexPlaceHolders = new Regex(@"#(.*?)#");
            document.Replace(regexPlaceHolders, string.Empty);

            // Save the document
            if (outputFileType == ExportFormat.Word)
            {
                // The three document formats are written directly by Spire.Doc to finalPath.
                document.SaveToFile(finalPath, FileFormat.Docx);
            }
            else if (outputFileType == ExportFormat.PDF)
            {
                document.SaveToFile(finalPath, FileFormat.PDF);
            }
            else if (outputFileType == ExportFormat.ODT)
            {
                document.SaveToFile(finalPath, FileFormat.ODT);
            }
            else if (outputFileType == ExportFormat.Image)
            {
                // Renders only page index 0 as a metafile, then writes it as a PNG file.
                var imageSave = (Image)document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                imageSave.Save(finalPath, ImageFormat.Png);
            }

            // Releases the loaded document; reached only when every earlier step succeeded.
            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Every failure is reported through the program UI and turned into a false result
            // rather than being rethrown.
            HelperMethods.ReportException(ex, MainWindow.ProgramUI);
            return false;
        }
    }
}
