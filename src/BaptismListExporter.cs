using System;
using System.Linq;
using Spire.Doc.Documents;
using System.IO.Compression;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using System.Drawing.Imaging;
using static NWS_Desktop.Helpers.HelperMethods;
using Spire.Doc.Interface;
using NWS_Desktop.UI_Objects.Enums;

#pragma warning disable IDE0079
#pragma warning disable CA1416

/// <summary>
/// Fills a Word template with members baptized 9 to 15 months ago and saves it in the chosen
/// format.
/// </summary>
internal sealed class BaptismListExporter
{
    private readonly CongregationDataViewModel programData;

    public BaptismListExporter(CongregationDataViewModel programData)
    {
        this.programData = programData;
    }


    public bool ExportBaptismList(NWS_Desktop.UI_Objects.Enums.NameFormat reportType, string templateFilename, string newFilename, NWS_Desktop.UI_Objects.Enums.ExportFormat targetFormat)
    {
        bool result;
        try
        {
            Spire.Doc.Document document = new Spire.Doc.Document();
            // The template must hold at least two tables; the second one gets the rows.
            document.LoadFromFile(templateFilename);

            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), this.programData.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), this.programData.CongregationLanguageUI.Baptized1Year);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280863781), this.programData.CongregationLanguageUI.Phone);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881031), this.programData.CongregationLanguageUI.DateImmersed);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882326), this.programData.CongregationLanguageUI.Years);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), this.programData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + System.DateTime.Now.ToString(this.programData.Settings.DateFormat));

            // Centered 12-point style for the cells of added rows; the template's first data row
            // keeps its own formatting.
            Spire.Doc.Documents.ParagraphStyle paragraphStyle = new Spire.Doc.Documents.ParagraphStyle(document)
            {
                Name = StringResolver.GetString(-280868406)
            };
            paragraphStyle.CharacterFormat.FontSize = 12;
            paragraphStyle.ParagraphFormat.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
            document.Styles.Add(paragraphStyle);

            var tableHeaderRow = document.Sections[0].Tables[1] as Spire.Doc.Table;
            // Row 0 is the header; row 1 already exists in the template and is filled in place.
            int rowIndex = 1;

            // Example: run today, this keeps baptism dates between 15 and 9 months back,
            // inclusive.
            foreach (var person in programData.PersonsListHere.Where(_ => _.DateOfBaptism >= DateTime.Now.AddMonths(-15) && _.DateOfBaptism <= DateTime.Now.AddMonths(-9)).ToList())
            {
                if (rowIndex == 1) // This is the first available row
                {
                    tableHeaderRow.Rows[rowIndex].Cells[0].Paragraphs[0].Text = programData.GetPersonLabel(person.ID, reportType, false);

                    // Compares with an empty string, so a null phone falls through to the other
                    // branches.
                    if (person.PhoneMobile == string.Empty)
                    {
                        tableHeaderRow.Rows[rowIndex].Cells[1].Paragraphs[0].Text = person.PhoneHome;
                    }
                    else if (person.PhoneHome == string.Empty)
                    {
                        // This chained assignment also writes the mobile number into cell 2, which
                        // is overwritten with the date a few lines later.
                        tableHeaderRow.Rows[rowIndex].Cells[1].Paragraphs[0].Text = tableHeaderRow.Rows[rowIndex].Cells[2].Paragraphs[0].Text = person.PhoneMobile;
                    }
                    else
                    {
                        tableHeaderRow.Rows[rowIndex].Cells[1].Paragraphs[0].Text = programData.CongregationLanguageUI.Home + StringResolver.GetString(-280916254) + person.PhoneHome + Environment.NewLine + programData.CongregationLanguageUI.Mobile + StringResolver.GetString(-280916254) + person.PhoneMobile;
                    }

                    tableHeaderRow.Rows[rowIndex].Cells[2].Paragraphs[0].Text = ((DateTime)person.DateOfBaptism).ToString(this.programData.Settings.ShortDateFormat);
                    // Years since baptism, using 365.25 days per year; 365.25 days gives exactly
                    // 1.0.
                    tableHeaderRow.Rows[rowIndex].Cells[3].Paragraphs[0].Text = (DateTime.Now.Subtract((DateTime)person.DateOfBaptism).TotalDays / 365.25).ToString(StringResolver.GetString(-280778013));
                }
                else
                {
                    // New rows copy the row formatting; text goes in new paragraphs added to the
                    // cells.
                    tableHeaderRow.AddRow(true);

                    Spire.Doc.TableCell cells = tableHeaderRow.Rows[rowIndex].Cells[0];
                    Spire.Doc.Documents.Paragraph paragraph = cells.AddParagraph();
                    paragraph.ApplyStyle(paragraphStyle.Name);
                    paragraph.Text = programData.GetPersonLabel(person.ID, reportType, false);
                    paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;

                    cells = tableHeaderRow.Rows[rowIndex].Cells[1];
                    paragraph = cells.AddParagraph();
                    paragraph.ApplyStyle(paragraphStyle.Name);

                    if (person.PhoneMobile == string.Empty)
                    {
                        paragraph.Text = person.PhoneHome;
                    }
                    else if (person.PhoneHome == string.Empty)
                    {
                        // Only the mobile number goes into the paragraph being added.
                        paragraph.Text = person.PhoneMobile;
                    }
                    else
                    {
                        paragraph.Text = programData.CongregationLanguageUI.Home + StringResolver.GetString(-280916254) + person.PhoneHome + Environment.NewLine + programData.CongregationLanguageUI.Mobile + StringResolver.GetString(-280916254) + person.PhoneMobile;
                    }

                    cells = tableHeaderRow.Rows[rowIndex].Cells[2];
                    paragraph = cells.AddParagraph();
                    paragraph.ApplyStyle(paragraphStyle.Name);
                    paragraph.Text = ((DateTime)person.DateOfBaptism).ToString(this.programData.Settings.ShortDateFormat);

                    cells = tableHeaderRow.Rows[rowIndex].Cells[3];
                    paragraph = cells.AddParagraph();
                    paragraph.ApplyStyle(paragraphStyle.Name);
                    paragraph.Text = (DateTime.Now.Subtract((DateTime)person.DateOfBaptism).TotalDays / 365.25).ToString(StringResolver.GetString(-280778013));
                }

                rowIndex++;
            }

            if (targetFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Word)
            {
                document.SaveToFile(newFilename, Spire.Doc.FileFormat.Docx);
            }
            else if (targetFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF)
            {
                document.SaveToFile(newFilename, Spire.Doc.FileFormat.PDF);
            }
            else if (targetFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.RTF)
            {
                document.SaveToFile(newFilename, Spire.Doc.FileFormat.Rtf);
            }
            else if (targetFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Html)
            {
                document.SaveToFile(newFilename, Spire.Doc.FileFormat.Html);
            }
            else if (targetFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
            {
                // Only the first page is turned into an image; later pages are left out of the
                // PNG.
                System.Drawing.Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                image.Save(newFilename, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Any format not listed saves nothing, yet the method still returns true.
            document.Close();
            result = true;
        }
        catch (Exception ex)
        {
            // Errors are reported to the user here and come back as false rather than an
            // exception.
            HelperMethods.ReportException(ex, this.programData.ProgramUI);
            result = false;
        }

        return result;
    }
}
