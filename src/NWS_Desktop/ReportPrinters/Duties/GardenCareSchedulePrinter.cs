/*
 * Fills a Word template with a garden care rota over a month range, one row per week or per month,
 * then saves it as Word, PDF, XPS or a PNG of the first page. SaveSchedule walks through period
 * start dates and looks up to two assignees for each of two garden care types on each exact date.
 * It resolves each assignee to a person, group or neighbor congregation name and writes a row.
 * Every found assignment's UserID is collected in personsWithPart, which each call resets and
 * returns with the success flag.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using Table = Spire.Doc.Table;

namespace NWS_Desktop.ReportPrinters.Duties
{
    class GardenCareSchedulePrinter
    {
        readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Reset by every SaveSchedule call and returned by it; holds one UserID string per found
        /// assignment, so duplicates are kept and group or congregation assignments add their
        /// UserID too.
        /// </summary>
        List<string> personsWithPart;
        public GardenCareSchedulePrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns (true, ids) once written, or (false, ids gathered so far) after reporting an
        /// exception; an unrecognized fileFormat writes nothing but still returns true. The first
        /// section's second table needs a fillable row at index 1.
        /// </summary>
        public (bool saveCompleted, List<string> personsWithPart) SaveSchedule(Month startMonth, Month endMonth, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            try
            {
                personsWithPart = new List<string>();

                string monthRange = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.GardenCareSchedule);
                HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", monthRange);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "<GARDEN_CARE_TYPE1>", _nwsDataObject.CongregationSchedule.GardenCareType1);
                HelperMethods.ReplaceDocumentText(document, "<GARDEN_CARE_TYPE2>", _nwsDataObject.CongregationSchedule.GardenCareType2);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                int i = 1;
                string monthString = "";
                // Row 1 is the template's data row and is filled in place; later periods append
                // rows with AddRow(true) and add a new paragraph to each cell, so i always equals
                // the number of rows written.
                Table table = document.Sections[0].Tables[1] as Table;

                var date = startMonth.Date;
                // A GardenCareAssignByPeriod of 0 moves the first period to a Monday via
                // GetNextWeekday, while 1 keeps startMonth.Date. Any value other than 1 gets
                // weekly labels and 7-day steps below, but only 0 gets this Monday adjustment.
                if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0) //Weekly
                {
                    date = HelperMethods.GetNextWeekday(startMonth.Date, DayOfWeek.Monday);
                }

                _nwsDataObject.WaitingProgressPercent = 0;
                // Progress rises by a fixed 20 per period rather than by a share of the period
                // count.
                var progressLength = 20;
                // The loop stops before the first day of the month after endMonth.Date. E.g. with
                // endMonth.Date on March 1 the bound is April 1, so a weekly row starting on March
                // 30 is still printed even though it runs into April.
                while (date < endMonth.Date.AddMonths(1))
                {
                    _nwsDataObject.WaitingProgressPercent = _nwsDataObject.WaitingProgressPercent + progressLength;
                    if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1) //Monthly
                    {
                        monthString = date.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo);
                    }
                    else
                    {
                        // A week whose sixth following day stays in the same month prints like
                        // "Mar 03-09". A week crossing months repeats the month: one from the 29th
                        // of a 30-day month ends on the 5th of the next and shows both month
                        // names.
                        if (date.Month == date.AddDays(6).Month)
                        {
                            monthString = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" + date.AddDays(6).ToString("dd");
                        }
                        else
                        {
                            monthString = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" + date.AddDays(6).ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo);
                        }
                    }

                    // Each slot takes the first duty of its type dated exactly on the period
                    // start, skipping ones with neither a UserID nor a neighbor congregation.
                    // Duties stored on any other day of that week or month are not shown.
                    var garden1U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 | x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U1).ToList().FirstOrDefault();
                    var garden1U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 | x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U2).ToList().FirstOrDefault();
                    var garden2U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 | x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U1).ToList().FirstOrDefault();
                    var garden2U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == date.Date && (x.UserID != 0 | x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U2).ToList().FirstOrDefault();

                    // Names stay empty when no duty is found or when AssignTo is none of the four
                    // kinds handled below.
                    string garden1Name1 = "", garden1Name2 = "", garden2Name1 = "", garden2Name2 = "";
                    if (garden1U1 != null)
                    {
                        // The UserID is recorded before the kind is checked, so every assignment
                        // kind adds its UserID here.
                        personsWithPart.Add(garden1U1.UserID.ToString());
                        if (garden1U1.AssignTo == AssignToTypes.Person)
                        {
                            garden1Name1 = _nwsDataObject.GetPersonName(garden1U1.UserID, nameFormat);
                        }
                        else if (garden1U1.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            garden1Name1 = _nwsDataObject.GetFieldServiceGroupName(garden1U1.UserID);
                        }
                        else if (garden1U1.AssignTo == AssignToTypes.OtherGroup)
                        {
                            garden1Name1 = _nwsDataObject.GetOtherGroupName(garden1U1.UserID);
                        }
                        else if (garden1U1.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            // Neighbor congregations are named from NeighborCongregationID, not
                            // UserID.
                            garden1Name1 = _nwsDataObject.GetPublicSpeakerCongregationName(garden1U1.NeighborCongregationID, null);
                        }
                    }

                    if (garden1U2 != null)
                    {
                        personsWithPart.Add(garden1U2.UserID.ToString());
                        if (garden1U2.AssignTo == AssignToTypes.Person)
                        {
                            garden1Name2 = _nwsDataObject.GetPersonName(garden1U2.UserID, nameFormat);
                        }
                        else if (garden1U2.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            garden1Name2 = _nwsDataObject.GetFieldServiceGroupName(garden1U2.UserID);
                        }
                        else if (garden1U2.AssignTo == AssignToTypes.OtherGroup)
                        {
                            garden1Name2 = _nwsDataObject.GetOtherGroupName(garden1U2.UserID);
                        }
                        else if (garden1U2.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            garden1Name2 = _nwsDataObject.GetPublicSpeakerCongregationName(garden1U2.NeighborCongregationID, null);
                        }
                    }

                    if (garden2U1 != null)
                    {
                        personsWithPart.Add(garden2U1.UserID.ToString());
                        if (garden2U1.AssignTo == AssignToTypes.Person)
                        {
                            garden2Name1 = _nwsDataObject.GetPersonName(garden2U1.UserID, nameFormat);
                        }
                        else if (garden2U1.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            garden2Name1 = _nwsDataObject.GetFieldServiceGroupName(garden2U1.UserID);
                        }
                        else if (garden2U1.AssignTo == AssignToTypes.OtherGroup)
                        {
                            garden2Name1 = _nwsDataObject.GetOtherGroupName(garden2U1.UserID);
                        }
                        else if (garden2U1.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            garden2Name1 = _nwsDataObject.GetPublicSpeakerCongregationName(garden2U1.NeighborCongregationID, null);
                        }
                    }

                    if (garden2U2 != null)
                    {
                        personsWithPart.Add(garden2U2.UserID.ToString());
                        if (garden2U2.AssignTo == AssignToTypes.Person)
                        {
                            garden2Name2 = _nwsDataObject.GetPersonName(garden2U2.UserID, nameFormat);
                        }
                        else if (garden2U2.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            garden2Name2 = _nwsDataObject.GetFieldServiceGroupName(garden2U2.UserID);
                        }
                        else if (garden2U2.AssignTo == AssignToTypes.OtherGroup)
                        {
                            garden2Name2 = _nwsDataObject.GetOtherGroupName(garden2U2.UserID);
                        }
                        else if (garden2U2.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            garden2Name2 = _nwsDataObject.GetPublicSpeakerCongregationName(garden2U2.NeighborCongregationID, null);
                        }
                    }

                    // Two assignees share a cell on separate lines. The second line is added only
                    // when the second name is not blank, so a lone second name follows an empty
                    // first line.
                    string garden1Content = !string.IsNullOrWhiteSpace(garden1Name2) ? garden1Name1 + Environment.NewLine + garden1Name2 : garden1Name1;
                    string garden2Content = !string.IsNullOrWhiteSpace(garden2Name2) ? garden2Name1 + Environment.NewLine + garden2Name2 : garden2Name1;

                    if (i == 1)
                    {
                        table.Rows[i].Cells[0].Paragraphs[0].Text = monthString;
                        table.Rows[i].Cells[1].Paragraphs[0].Text = garden1Content;
                        table.Rows[i].Cells[2].Paragraphs[0].Text = garden2Content;
                    }
                    else
                    {
                        // Appended rows set alignment explicitly: period label right, names left.
                        table.AddRow(true);

                        Paragraph paragraph1 = table.Rows[i].Cells[0].AddParagraph();
                        paragraph1.Text = monthString;
                        paragraph1.Format.HorizontalAlignment = HorizontalAlignment.Right;

                        Paragraph paragraph2 = table.Rows[i].Cells[1].AddParagraph();
                        paragraph2.Text = garden1Content;
                        paragraph2.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        Paragraph paragraph3 = table.Rows[i].Cells[2].AddParagraph();
                        paragraph3.Text = garden2Content;
                        paragraph3.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    }

                    i++;
                    // Monthly steps use AddMonths, which clamps to the month's last day when the
                    // day doesn't exist. Weekly steps move seven days, Monday to Monday when the
                    // start was adjusted.
                    if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1) //Monthly
                    {
                        date = date.AddMonths(1);
                    }
                    else
                    {
                        date = date.AddDays(7);
                    }
                }

                if (fileFormat == ExportFormat.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ExportFormat.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ExportFormat.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ExportFormat.Image)
                {
                    // Only page index 0 is rendered, saved as PNG whatever outputFile's extension.
                    var images = document.SaveToImages(0, ImageType.Bitmap);
                    images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                document.Close();

                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing table or an unreadable template, is reported
                // through the program UI, and the ids collected so far are still returned.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
    }
}
