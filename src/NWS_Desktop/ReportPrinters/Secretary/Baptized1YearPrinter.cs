/*
 * Fills a Word template with a table of people baptized roughly a year ago and saves it in the
 * chosen format. SaveSchedule replaces the template's text placeholders with the congregation name
 * and localized labels. It then writes one row per matching person into the second table of the
 * first section. The first match reuses the template's own data row, and later matches append rows
 * with styled paragraphs. Any exception is passed to HelperMethods.ReportException and turned into
 * a false return.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    internal class Baptized1YearPrinter(NWSDataObject nwsDataObject)
    {
        private readonly NWSDataObject _nwsDataObject = nwsDataObject;


        /// <summary>
        /// Returns true once the file has been written; nameFormat only controls how GetPersonName
        /// renders each person's name.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Spire.Doc.Document document = new();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.Baptized1Year);

                HelperMethods.ReplaceDocumentText(document, "<PHONE>", _nwsDataObject.CongregationLanguageUI.Phone);

                HelperMethods.ReplaceDocumentText(document, "<BAPTISM_DATE>", _nwsDataObject.CongregationLanguageUI.BaptismDate);

                HelperMethods.ReplaceDocumentText(document, "<YEARS>", _nwsDataObject.CongregationLanguageUI.Years);

                // The printed stamp uses the DateFormat setting, while the baptism dates in the
                // table use ShortDateFormat.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Only rows appended after the first use this 12-point centered style. It is added
                // to document.Styles so that ApplyStyle can find it by name.
                ParagraphStyle textAreaStyle = new(document)
                {
                    Name = "textStyle"
                };
                textAreaStyle.CharacterFormat.FontSize = 12;
                textAreaStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                document.Styles.Add(textAreaStyle);
                // Writing starts at row 1 of this table, so row 0 is left as the template has it.
                Table table = document.Sections[0].Tables[1] as Table;

                int index = 1;

                // Keeps baptism dates from 15 to 9 months before now, so someone baptized 12
                // months ago is listed and someone baptized 8 months ago is not. A person with no
                // baptism date fails both lifted comparisons, which keeps the (DateTime) casts
                // below from meeting null.
                foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => x.DateOfBaptism >= DateTime.Now.AddMonths(-15) && x.DateOfBaptism <= DateTime.Now.AddMonths(-9)).ToList())
                {
                    // The first person is written into the template's existing row by overwriting
                    // the first paragraph of each cell, so that row keeps the template's
                    // formatting.
                    if (index == 1)
                    {
                        table.Rows[index].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);

                        // Only the non-empty number is shown; when both exist they are labelled
                        // and put on separate lines. With both empty, the first branch writes the
                        // empty home number.
                        if (person.PhoneMobile == "")
                        {
                            table.Rows[index].Cells[1].Paragraphs[0].Text = person.PhoneHome;
                        }
                        else if (person.PhoneHome == "")
                        {
                            table.Rows[index].Cells[1].Paragraphs[0].Text = table.Rows[index].Cells[2].Paragraphs[0].Text = person.PhoneMobile;
                        }
                        else
                        {
                            table.Rows[index].Cells[1].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.Home + ": "
                                + person.PhoneHome + Environment.NewLine + _nwsDataObject.CongregationLanguageUI.Mobile + ": " + person.PhoneMobile;
                        }
                        table.Rows[index].Cells[2].Paragraphs[0].Text = ((DateTime)person.DateOfBaptism).ToString(_nwsDataObject.Settings.ShortDateFormat);

                        // Divides by 365.25 days to average in leap years. For example, about 304
                        // days gives 0.83, which the one-decimal format prints as 0.8.
                        table.Rows[index].Cells[3].Paragraphs[0].Text = ((DateTime.Now.Subtract((DateTime)person.DateOfBaptism).TotalDays) / 365.25).ToString("0.0");
                    }
                    else
                    {
                        // Rows are appended one at a time in loop order, so the new row's position
                        // equals the running index.
                        table.AddRow(true);

                        Paragraph paragraph = table.Rows[index].Cells[0].AddParagraph();

                        paragraph.ApplyStyle(textAreaStyle.Name);

                        paragraph.Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);

                        // The name cell overrides the style's centered alignment so that names
                        // read from the left.
                        paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        paragraph = table.Rows[index].Cells[1].AddParagraph();

                        paragraph.ApplyStyle(textAreaStyle.Name);

                        if (person.PhoneMobile == "")
                        {
                            paragraph.Text = person.PhoneHome;
                        }
                        else if (person.PhoneHome == "")
                        {
                            paragraph.Text = table.Rows[index].Cells[1].Paragraphs[0].Text = person.PhoneMobile;
                        }
                        else
                        {
                            paragraph.Text = _nwsDataObject.CongregationLanguageUI.Home + ": "
                                + person.PhoneHome + Environment.NewLine + _nwsDataObject.CongregationLanguageUI.Mobile + ": " + person.PhoneMobile;
                        }

                        paragraph = table.Rows[index].Cells[2].AddParagraph();

                        paragraph.ApplyStyle(textAreaStyle.Name);

                        paragraph.Text = ((DateTime)person.DateOfBaptism).ToString(_nwsDataObject.Settings.ShortDateFormat);

                        paragraph = table.Rows[index].Cells[3].AddParagraph();

                        paragraph.ApplyStyle(textAreaStyle.Name);

                        paragraph.Text = ((DateTime.Now.Subtract((DateTime)person.DateOfBaptism).TotalDays) / 365.25).ToString("0.0");
                    }
                    index += 1;
                }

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
                    // Image output renders only page 0, as a metafile, and saves that picture to
                    // outputFile.
                    Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                    image.Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Failures such as a missing template file or a template without a second table
                // end up here.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
