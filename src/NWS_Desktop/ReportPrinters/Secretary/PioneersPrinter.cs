// The report screen names this printer without its namespace.
global using PioneerReportBuilder = NWS_Desktop.ReportPrinters.Secretary.PioneerReportBuilder;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Color = System.Drawing.Color;
using FileFormat = Spire.Doc.FileFormat;
using ImageType = Spire.Doc.Documents.ImageType;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Fills a Word template with a monthly pioneers report and saves it as Word, PDF, XPS or a PNG
    /// image. GenerateReport loads the template and replaces its label placeholders with localized
    /// text from the view model given to the constructor. It then fills four tables in the first
    /// section, at indices 1 to 4, for auxiliary pioneers, regular pioneers, special pioneers and
    /// field missionaries, and writes a count for each. When details are off it removes the detail
    /// columns, and it drops the special-pioneer and field-missionary tables when they are empty.
    /// The view model is the only state, supplying people, reports, language strings, culture and
    /// date settings.
    /// </summary>
    class PioneerReportBuilder
    {
        /// <summary>
        /// Every person list, report list, label, culture and format setting the report uses is
        /// read through this view model; the class keeps no other state.
        /// </summary>
        private readonly CongregationDataViewModel _brilevioDataObject;
        public PioneerReportBuilder(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }
        /// <summary>
        /// Returns true once the file is saved. Any exception, from loading the template through
        /// saving, is passed to ReportException and the method returns false.
        /// </summary>
        public bool GenerateReport(Month month, bool showDetails, NameFormat nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            try
            {
                // The template must hold at least five tables in its first section, because tables
                // 1 to 4 are read below; table 0 is never touched here.
                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.Pioneers);
                // Unlike the other placeholders this one goes through Spire's own Replace, with
                // case-sensitive and whole-word matching, and shows the full month name and
                // four-digit year in the congregation's culture.
                document.Replace("<DATE>", month.Date.ToString("MMMM yyyy", _brilevioDataObject.CongregationLanguageCultureInfo), true, true);

                HelperMethods.ReplaceDocumentText(document, "<NAME>", _brilevioDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, "<MONTHS>", _brilevioDataObject.CongregationLanguageUI.Months);
                HelperMethods.ReplaceDocumentText(document, "<START_DATE>", _brilevioDataObject.CongregationLanguageUI.StartDate);
                HelperMethods.ReplaceDocumentText(document, "<LAST_PIONEER_SCHOOL>", _brilevioDataObject.CongregationLanguageUI.LastPioneerSchool);
                HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_PIONEERS>", _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneers);
                HelperMethods.ReplaceDocumentText(document, "<REGULAR_PIONEERS>", _brilevioDataObject.CongregationLanguageUI.RegularPioneers);
                HelperMethods.ReplaceDocumentText(document, "<SPECIAL_PIONEERS>", _brilevioDataObject.CongregationLanguageUI.SpecialPioneers);
                HelperMethods.ReplaceDocumentText(document, "<FIELD_MISSIONARIES>", _brilevioDataObject.CongregationLanguageUI.FieldMissionaries);

                // The printed stamp is the current local time in the user's DateFormat setting,
                // placed after the localized "Printed" label and a space.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                // Row 0 of each table is the header, so data starts at row 1; the counter is both
                // the row index to write and a flag for the first person.
                int rowCounter = 1;


                // Table 1 holds the auxiliary pioneers: name in column 0 and the months served in
                // column 1.
                var template = document.Sections[0].Tables[1] as Table;
                // A person is listed if marked as a continuous auxiliary pioneer, or if they have
                // a report flagged AP whose calendar day equals month.Date. The query is deferred,
                // so the Count call further down runs it again.
                var autiliaryPioneers = _brilevioDataObject.PersonsListHere
                    .Where(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || _brilevioDataObject.PublisherReportsList.Any(y => (y.PersonID == x.ID && y.Date.Date == month.Date.Date && y.AP)));
                foreach (var person in autiliaryPioneers)
                {
                    // The infirm suffix and the continuous suffix below can both apply, giving the
                    // name followed by two bracketed labels.
                    string name = _brilevioDataObject.GetPersonLabel(person.PersonID, nameFormat, false) + (person.InfirmRP ? " (" + _brilevioDataObject.CongregationLanguageUI.InfirmPioneer + ")" : "");
                    if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
                    {
                        name += " (" + _brilevioDataObject.CongregationLanguageUI.Continuous + ")";
                    }
                    string monthsThisCongregation = "";
                    // Takes the newest twelve AP reports on or before the report month, newest
                    // first, regardless of how far back they go.
                    var lastYears =
                        _brilevioDataObject.PublisherReportsList
                        .Where(x => (x.Date.Date <= month.Date.Date && x.PersonID == person.PersonID && x.AP))
                        .OrderByDescending(x => x.Date)
                        .Take(12);
                    foreach (var report in lastYears)
                    {
                        monthsThisCongregation += report.Date.ToString("MMM yy", _brilevioDataObject.CongregationLanguageCultureInfo) + ", ";
                    }
                    // Each month is written as a short month name and two-digit year followed by
                    // ", ", so three reports give three labels joined by commas; the trim removes
                    // only the trailing separator, and a person with no AP reports gets an empty
                    // string.
                    monthsThisCongregation = monthsThisCongregation.TrimEnd(',', ' ');

                    // The first person overwrites the paragraph already in the template's row 1;
                    // with no people that row keeps whatever the template holds.
                    if (rowCounter == 1)
                    {
                        template.Rows[1].Cells[0].Paragraphs[0].Text = name;
                        template.Rows[1].Cells[1].Paragraphs[0].Text = monthsThisCongregation;
                    }
                    else
                    {
                        // Indexing the new row by rowCounter assumes the table had exactly
                        // rowCounter rows before the append, so the template table must start with
                        // just the header and one data row.
                        template.AddRow(true);
                        template.Rows[rowCounter].Cells[0].AddParagraph().Text = name;
                        template.Rows[rowCounter].Cells[1].AddParagraph().Text = monthsThisCongregation;
                    }
                    rowCounter++;
                }

                // Count re-enumerates the deferred query against the current lists.
                HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_PIONEERS_COUNT>", autiliaryPioneers.Count().ToString());
                // Without details the months column is removed from every row, header included,
                // leaving a names-only table.
                if (!showDetails)
                {
                    for (int c = 0; c < template.Rows.Count; c++)
                    {
                        template.Rows[c].Cells.RemoveAt(1);
                    }
                }

                // Table 2 holds the regular pioneers: name, start date from DateOfRP and pioneer
                // school date, each written in the ShortDateFormat setting.
                rowCounter = 1;
                var template2 = document.Sections[0].Tables[2] as Table;
                var regularPioneers = _brilevioDataObject.PersonsListHere
                    .Where(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer);
                foreach (var person in regularPioneers)
                {
                    string name = _brilevioDataObject.GetPersonLabel(person.ID, nameFormat, false) + (person.InfirmRP ? " (" + _brilevioDataObject.CongregationLanguageUI.InfirmPioneer + ")" : "");

                    if (rowCounter == 1)
                    {
                        template2.Rows[1].Cells[0].Paragraphs[0].Text = name;

                        // A missing date writes nothing; in row 1 this leaves the template's own
                        // cell text in place, and in appended rows the cell stays blank.
                        if (person.DateOfRP != null)
                        {
                            template2.Rows[1].Cells[1].Paragraphs[0].Text = ((DateTime) person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template2.Rows[1].Cells[2].Paragraphs[0].Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    else
                    {
                        template2.AddRow(true);
                        template2.Rows[rowCounter].Cells[0].AddParagraph().Text = name;

                        if (person.DateOfRP != null)
                        {
                            template2.Rows[rowCounter].Cells[1].AddParagraph().Text = ((DateTime)person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template2.Rows[rowCounter].Cells[2].AddParagraph().Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    rowCounter++;
                }
                HelperMethods.ReplaceDocumentText(document, "<REGULAR_PIONEERS_COUNT>", regularPioneers.Count().ToString());
                if (!showDetails)
                {
                    for (int c = 0; c < template2.Rows.Count; c++)
                    {
                        // Column 2 is removed before column 1 so both indices stay valid: removing
                        // 1 first would shift the old column 2 to index 1 and make index 2 out of
                        // range in a three-column row.
                        template2.Rows[c].Cells.RemoveAt(2);
                        template2.Rows[c].Cells.RemoveAt(1);
                    }
                }

                // Special pioneers use the same three-column layout in table 3, with DateOfRP
                // again as the start date.
                rowCounter = 1;
                var template3 = document.Sections[0].Tables[3] as Table;
                var specialPioneers = _brilevioDataObject.PersonsListHere
                    .Where(x => x.PioneerStatus == PioneerStatusTypes.SpecialPioneer);
                foreach (var person in specialPioneers)
                {
                    string name = _brilevioDataObject.GetPersonLabel(person.ID, nameFormat, false) + (person.InfirmRP ? " (" + _brilevioDataObject.CongregationLanguageUI.InfirmPioneer + ")" : "");

                    if (rowCounter == 1)
                    {
                        template3.Rows[1].Cells[0].Paragraphs[0].Text = name;

                        if (person.DateOfRP != null)
                        {
                            template3.Rows[1].Cells[1].Paragraphs[0].Text = ((DateTime)person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template3.Rows[1].Cells[2].Paragraphs[0].Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    else
                    {
                        template3.AddRow(true);
                        template3.Rows[rowCounter].Cells[0].AddParagraph().Text = name;

                        if (person.DateOfRP != null)
                        {
                            template3.Rows[rowCounter].Cells[1].AddParagraph().Text = ((DateTime)person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template3.Rows[rowCounter].Cells[2].AddParagraph().Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    rowCounter++;
                }

                HelperMethods.ReplaceDocumentText(document, "<SPECIAL_PIONEERS_COUNT>", specialPioneers.Count().ToString());
                if (!showDetails)
                {
                    for (int c = 0; c < template3.Rows.Count; c++)
                    {
                        template3.Rows[c].Cells.RemoveAt(2);
                        template3.Rows[c].Cells.RemoveAt(1);
                    }
                }

                // Field missionaries fill table 4 with the same columns and rules as the two
                // tables before it.
                rowCounter = 1;
                var template4 = document.Sections[0].Tables[4] as Table;
                var fieldMissionaries = _brilevioDataObject.PersonsListHere
                    .Where(x => x.PioneerStatus == PioneerStatusTypes.FieldMissionary);
                foreach (var person in fieldMissionaries)
                {
                    string name = _brilevioDataObject.GetPersonLabel(person.ID, nameFormat, false) + (person.InfirmRP ? " (" + _brilevioDataObject.CongregationLanguageUI.InfirmPioneer + ")" : "");

                    if (rowCounter == 1)
                    {
                        template4.Rows[1].Cells[0].Paragraphs[0].Text = name;

                        if (person.DateOfRP != null)
                        {
                            template4.Rows[1].Cells[1].Paragraphs[0].Text = ((DateTime)person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template4.Rows[1].Cells[2].Paragraphs[0].Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    else
                    {
                        template4.AddRow(true);
                        template4.Rows[rowCounter].Cells[0].AddParagraph().Text = name;

                        if (person.DateOfRP != null)
                        {
                            template4.Rows[rowCounter].Cells[1].AddParagraph().Text = ((DateTime)person.DateOfRP).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }

                        if (person.DateOfPioneerSchool != null)
                        {
                            template4.Rows[rowCounter].Cells[2].AddParagraph().Text = ((DateTime)person.DateOfPioneerSchool).ToString(_brilevioDataObject.Settings.ShortDateFormat);
                        }
                    }
                    rowCounter++;
                }

                HelperMethods.ReplaceDocumentText(document, "<FIELD_MISSIONARIES_COUNT>", fieldMissionaries.Count().ToString());
                if (!showDetails)
                {
                    for (int c = 0; c < template4.Rows.Count; c++)
                    {
                        template4.Rows[c].Cells.RemoveAt(2);
                        template4.Rows[c].Cells.RemoveAt(1);
                    }
                }

                // Table 4 is removed before table 3 so that index 3 still names the
                // special-pioneer table; the other order would shift the field-missionary table
                // down to index 3. Both checks run their queries again.
                if (fieldMissionaries.Count() == 0)
                {
                    document.Sections[0].Tables.RemoveAt(4);
                }

                if (specialPioneers.Count() == 0)
                {
                    document.Sections[0].Tables.RemoveAt(3);
                }


                // Each branch maps the ExportFormat value to a Spire format; any other value
                // writes no file, yet the method still closes the document and returns true.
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
                    // Only page 0 is rendered, so a report longer than one page yields an image of
                    // its first page, which is written out as PNG.
                    var Image1 = document.SaveToImages(0, ImageType.Bitmap);
                    Image1.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                // Close is reached only on success; when an exception is thrown the document is
                // not closed here.
                document.Close();

                return true;
            }
            catch (Exception exception)
            {
                // The exception is reported with the view model's ProgramUI, and the caller sees
                // only the false result.
                HelperMethods.ReportException(exception, _brilevioDataObject.ProgramUI);
                return false;
            }
        }
    }
}
