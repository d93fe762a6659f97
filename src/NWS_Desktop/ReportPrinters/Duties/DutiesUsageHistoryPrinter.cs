/*
 * Fills a Word template with each person's history of standard duties over a month range, then
 * saves it as Word, PDF, XPS or a PNG of the first page. SaveSchedule first swaps the template's
 * placeholder tags for localized captions. It then writes brothers into the first section's second
 * table and sisters into its third table, one row per person holding duty names, matching dates
 * and a count. Progress goes into the shared data object's WaitingProgressPercent as each person
 * is written, and any failure is reported and returned as false.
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
    public class DutiesUsageHistoryPrinter
    {
        /// <summary>
        /// Shared source of persons, duties, localized captions and settings, and the progress
        /// value that is updated while printing.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;
        public DutiesUsageHistoryPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        /// <summary>
        /// Returns true once the file is written, or false after reporting an exception; an
        /// unrecognized fileFormat writes nothing yet still returns true. The template's first
        /// section needs at least three tables, and the second and third each need a row at index 1
        /// to fill.
        /// </summary>
        public bool SaveSchedule(Month startMonth, Month endMonth, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                _nwsDataObject.WaitingProgressPercent = 0;
                // Step size is 100 divided by the number of persons flagged CLMStudent, while a
                // step is added once per listed brother and sister below; with no such persons the
                // double division gives infinity instead of throwing.
                var progressLength = 100d / _nwsDataObject.PersonsListHere.Where(x => x.CLMStudent).Count();

                string monthRange = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.DutiesUsageHistory);
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<PERIOD>", monthRange);
                HelperMethods.ReplaceDocumentText(document, "<BROTHERS>", _nwsDataObject.CongregationLanguageUI.Brothers);
                HelperMethods.ReplaceDocumentText(document, "<SISTERS>", _nwsDataObject.CongregationLanguageUI.Sisters);
                HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTIES>", _nwsDataObject.CongregationLanguageUI.Duties);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "<COUNT>", _nwsDataObject.CongregationLanguageUI.Count);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Row 1 is the template's first data row and is filled in place; each later person
                // gets a row appended with AddRow(true), which copies the previous row's
                // formatting.
                Table table = document.Sections[0].Tables[1] as Table;
                int i = 1;
                // Male persons with at least one duty flag set, in PersonsListHere order.
                List<Person> availablePersons = _nwsDataObject.PersonsListHere.Where(x => UseForDuties(x) && x.Gender == Gender.Male).ToList();
                for (int p = 0; p < availablePersons.Count(); p++)
                {
                    _nwsDataObject.WaitingProgressPercent = _nwsDataObject.WaitingProgressPercent + progressLength;
                    if (i == 1)
                    {
                        table.Rows[i].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }
                    else
                    {
                        // i stays equal to p + 1, so the freshly appended row is always the one at
                        // index i.
                        table.AddRow(true);
                        table.Rows[i].Cells[0].AddParagraph().Text = _nwsDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }

                    string dutyNames = "", dutyNamesDate = "";
                    // Deferred, date-ordered query over person-assigned standard duties from
                    // startMonth.Date inclusive to one month past endMonth.Date exclusive; e.g. if
                    // endMonth.Date is March 1 the bound is April 1, so all of March counts.
                    // Last() and Count() below each rerun it.
                    var duties = _nwsDataObject.DutiesList.Where(x => x.AssignTo == AssignToTypes.Person && x.UserID == availablePersons[p].ID && HelperMethods.IsStandardDuty(x.Type) && x.Date.Date >= startMonth.Date.Date && x.Date.Date < endMonth.Date.AddMonths(1).Date).OrderBy(x => x.Date);
                    foreach (var item in duties)
                    {
                        // Comparing against the last element leaves the final line without a
                        // trailing newline, so the name and date columns stay line-aligned.
                        if (item == duties.Last())
                        {
                            dutyNames = dutyNames + _nwsDataObject.GetDutyName(item.Type);
                            dutyNamesDate = dutyNamesDate + item.Date.ToString(_nwsDataObject.Settings.DateFormat);
                        }
                        else
                        {
                            dutyNames = dutyNames + _nwsDataObject.GetDutyName(item.Type) + Environment.NewLine;
                            dutyNamesDate = dutyNamesDate + item.Date.ToString(_nwsDataObject.Settings.DateFormat) + Environment.NewLine;
                        }
                    }

                    // Names and dates go to cells 1 and 2 as parallel newline lists; a person with
                    // no duties gets empty cells and a count of 0.
                    if (i == 1)
                    {
                        table.Rows[i].Cells[1].Paragraphs[0].Text = dutyNames;
                        table.Rows[i].Cells[2].Paragraphs[0].Text = dutyNamesDate;
                    }
                    else
                    {
                        table.Rows[i].Cells[1].AddParagraph().Text = dutyNames;
                        table.Rows[i].Cells[2].AddParagraph().Text = dutyNamesDate;
                    }

                    if (i == 1)
                    {
                        table.Rows[i].Cells[3].Paragraphs[0].Text = duties.Count().ToString();
                    }
                    else
                    {
                        table.Rows[i].Cells[3].AddParagraph().Text = duties.Count().ToString();
                    }

                    i++;
                }

                // Same filling steps for sisters in the third table; i restarts at 1 for its first
                // data row.
                table = document.Sections[0].Tables[2] as Table;
                i = 1;
                availablePersons = _nwsDataObject.PersonsListHere.Where(x => UseForDuties(x) && x.Gender == Gender.Female).ToList();
                for (int p = 0; p < availablePersons.Count(); p++)
                {
                    _nwsDataObject.WaitingProgressPercent = _nwsDataObject.WaitingProgressPercent + progressLength;
                    if (i == 1)
                    {
                        table.Rows[i].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }
                    else
                    {
                        table.AddRow(true);
                        table.Rows[i].Cells[0].AddParagraph().Text = _nwsDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }

                    string dutyNames = "", dutyNamesDate = "";
                    var duties = _nwsDataObject.DutiesList.Where(x => x.AssignTo == AssignToTypes.Person && x.UserID == availablePersons[p].ID && HelperMethods.IsStandardDuty(x.Type) && x.Date.Date >= startMonth.Date.Date && x.Date.Date < endMonth.Date.AddMonths(1).Date).OrderBy(x => x.Date);
                    foreach (var item in duties)
                    {
                        if (item == duties.Last())
                        {
                            dutyNames = dutyNames + _nwsDataObject.GetDutyName(item.Type);
                            dutyNamesDate = dutyNamesDate + item.Date.ToString(_nwsDataObject.Settings.DateFormat);
                        }
                        else
                        {
                            dutyNames = dutyNames + _nwsDataObject.GetDutyName(item.Type) + Environment.NewLine;
                            dutyNamesDate = dutyNamesDate + item.Date.ToString(_nwsDataObject.Settings.DateFormat) + Environment.NewLine;
                        }
                    }

                    if (i == 1)
                    {
                        table.Rows[i].Cells[1].Paragraphs[0].Text = dutyNames;
                        table.Rows[i].Cells[2].Paragraphs[0].Text = dutyNamesDate;
                    }
                    else
                    {
                        table.Rows[i].Cells[1].AddParagraph().Text = dutyNames;
                        table.Rows[i].Cells[2].AddParagraph().Text = dutyNamesDate;
                    }

                    if (i == 1)
                    {
                        table.Rows[i].Cells[3].Paragraphs[0].Text = duties.Count().ToString();
                    }
                    else
                    {
                        table.Rows[i].Cells[3].AddParagraph().Text = duties.Count().ToString();
                    }

                    i++;
                }

                // availablePersons now holds only the sisters, so the third table is dropped when
                // there are none; an empty brothers list leaves the second table's template row
                // untouched.
                if (availablePersons.Count() == 0)
                {
                    document.Sections[0].Tables.RemoveAt(2);
                }

                // Image output renders only page index 0 and saves it as PNG, whatever
                // outputFile's extension.
                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    var images = document.SaveToImages(0, ImageType.Bitmap);
                    images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing table or an unreadable template, is reported
                // through the program UI and returned as false.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }

        /// <summary>
        /// True when any of the eight per-duty flags is set; persons with none appear in neither
        /// table.
        /// </summary>
        bool UseForDuties(Person person)
        {
            return person.UseForDuty1 || person.UseForDuty2 || person.UseForDuty3 || person.UseForDuty4 || person.UseForDuty5 || person.UseForDuty6 || person.UseForDuty7 || person.UseForDuty8;
        }
    }
}
