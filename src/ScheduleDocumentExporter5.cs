/*
 * Fills a Word template with the congregation's local-needs schedule and saves it as DOCX, PDF,
 * XPS or PNG. The exporter reads all of its data from the view model given to its constructor. It
 * first replaces the template's placeholder tokens with labels, then fills two tables. The second
 * table in the first section gets one row per Living part with type 1, walking weeks in date
 * order. The third table gets one row per local need, with its assignment if one is found. Any
 * exception is reported through the helper and turns into a false result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;

using Newtonsoft.Json;
using System.IO.Compression;

using ImageResizer;
using System.Net.Http;

using System.Net.Http.Headers;
using Google.Api;
using ThinkGeo.Core;

/// <summary>
/// Keeps no state other than the view model, so one instance can export many times.
/// </summary>
internal sealed class ScheduleDocumentExporter5
{

    /// <summary>
    /// Source of all labels, settings, schedules, local needs and person lookups used by the
    /// export.
    /// </summary>
    private CongregationDataViewModel _mvm;
    public ScheduleDocumentExporter5(CongregationDataViewModel mWindow)
    {
        _mvm = mWindow;
    }
    /// <summary>
    /// Reads the template from the path in inn and writes the result to the path in str. The
    /// template must have at least three tables in its first section. Rows 0 and 1 must exist in
    /// the second and third tables, and each cell used in row 1 must already hold a paragraph.
    /// Otherwise the indexing throws, which the catch turns into false.
    /// </summary>
    public bool ExportScheduleDocument(NameFormat nameFormat, string inn, string str, ExportFormat ft)
    {

        bool result;
        try
        {
            Spire.Doc.Document document = new Spire.Doc.Document();
            document.LoadFromFile(inn);
            HelperMethods.ReplaceDocumentText(document, "{{date}}", _mvm.CongregationLanguageUI.LocalNeeds);
            HelperMethods.ReplaceDocumentText(document, "{{title}}", _mvm.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "{{lbl_scheduled}}", _mvm.CongregationLanguageUI.ScheduledLocalNeeds);
            HelperMethods.ReplaceDocumentText(document, "{{QuickPart}}", _mvm.CongregationLanguageUI.LocalNeedsParts);
            HelperMethods.ReplaceDocumentText(document, "{{lbl_date}}", _mvm.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(document, "{{lbl_min}}", _mvm.CongregationLanguageUI.MinutesAbbreviation);
            HelperMethods.ReplaceDocumentText(document, "{{lbl_title2}}", _mvm.CongregationLanguageUI.Title);
            HelperMethods.ReplaceDocumentText(document, "{{lbl_student}}", _mvm.CongregationLanguageUI.Speaker);
            // The printed label is followed by the current local time, formatted with the
            // settings' general date format rather than the short one used in the tables.
            HelperMethods.ReplaceDocumentText(document, "{{lbl_printed}}", _mvm.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_mvm.Settings.DateFormat));

            Spire.Doc.Table table1 = document.Sections[0].Tables[1] as Spire.Doc.Table;

            // Row 0 is left as the template has it. Filling starts at row 1, and the counter
            // always points at the next row to write.
            int row = 1;

            foreach (var constitute in _mvm.CLMSchedulesList.OrderBy(x => x.Date))
            {
                // Schedules are keyed by a Monday date, and the helper converts it to the date of
                // that week's midweek meeting for display.
                DateTime monday = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(constitute.Date, _mvm);

                // Only parts whose type equals 1 produce a row, so a week with Living1Type and
                // Living3Type both 1 yields two rows sharing one date.
                if (constitute.Living1Type == 1)
                {
                    var personid = _mvm.GetPersonIdForPart(constitute, PartTypes.Living1);
                    var mainpart = _mvm.GetLocalNeedTitle(constitute, PartTypes.Living1);
                    var patime = (constitute.Living1Length).ToString();
                    var name = _mvm.GetPersonLabel(personid, nameFormat, false);
                    // The first entry overwrites the paragraphs already in template row 1. Later
                    // entries append a row and add a new paragraph to each cell. With three
                    // entries, row 1 is filled in place, rows 2 and 3 are appended, and the
                    // counter ends at 4.
                    if (row == 1)
                    {
                        table1.Rows[row].Cells[0].Paragraphs[0].Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].Paragraphs[0].Text = patime;
                        table1.Rows[row].Cells[2].Paragraphs[0].Text = mainpart;
                        table1.Rows[row].Cells[3].Paragraphs[0].Text = name;
                    }
                    else
                    {
                        table1.AddRow(true);
                        table1.Rows[row].Cells[0].AddParagraph().Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].AddParagraph().Text = patime;
                        table1.Rows[row].Cells[2].AddParagraph().Text = mainpart;
                        table1.Rows[row].Cells[3].AddParagraph().Text = name;
                    }
                    row++;
                }
                // Same steps as the first Living part, so rows keep the order part 1, part 2, part
                // 3 within each week.
                if (constitute.Living2Type == 1)
                {
                    var personid = _mvm.GetPersonIdForPart(constitute, PartTypes.Living2);
                    var mainpart = _mvm.GetLocalNeedTitle(constitute, PartTypes.Living2);
                    var patime = (constitute.Living2Length).ToString();
                    var name = _mvm.GetPersonLabel(personid, nameFormat, false);
                    if (row == 1)
                    {
                        table1.Rows[row].Cells[0].Paragraphs[0].Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].Paragraphs[0].Text = patime;
                        table1.Rows[row].Cells[2].Paragraphs[0].Text = mainpart;
                        table1.Rows[row].Cells[3].Paragraphs[0].Text = name;
                    }
                    else
                    {
                        table1.AddRow(true);
                        table1.Rows[row].Cells[0].AddParagraph().Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].AddParagraph().Text = patime;
                        table1.Rows[row].Cells[2].AddParagraph().Text = mainpart;
                        table1.Rows[row].Cells[3].AddParagraph().Text = name;
                    }
                    row++;
                }
                if (constitute.Living3Type == 1)
                {
                    var personid = _mvm.GetPersonIdForPart(constitute, PartTypes.Living3);
                    var mainpart = _mvm.GetLocalNeedTitle(constitute, PartTypes.Living3);
                    var patime = (constitute.Living3Length).ToString();
                    var name = _mvm.GetPersonLabel(personid, nameFormat, false);
                    if (row == 1)
                    {
                        table1.Rows[row].Cells[0].Paragraphs[0].Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].Paragraphs[0].Text = patime;
                        table1.Rows[row].Cells[2].Paragraphs[0].Text = mainpart;
                        table1.Rows[row].Cells[3].Paragraphs[0].Text = name;
                    }
                    else
                    {
                        table1.AddRow(true);
                        table1.Rows[row].Cells[0].AddParagraph().Text = monday.ToString(_mvm.Settings.ShortDateFormat);
                        table1.Rows[row].Cells[1].AddParagraph().Text = patime;
                        table1.Rows[row].Cells[2].AddParagraph().Text = mainpart;
                        table1.Rows[row].Cells[3].AddParagraph().Text = name;
                    }
                    row++;
                }
            }

            // The second table is filled independently of the first, so its row counter starts
            // again at 1.
            Spire.Doc.Table table2 = document.Sections[0].Tables[2] as Spire.Doc.Table;

            row = 1;

            foreach (var localneed in _mvm.LocalNeedsList)
            {
                string title = localneed.Title;
                string attendant = String.Empty;
                // The default DateTime marks a need with no assignment, and the date cell is then
                // written as an empty string instead of a formatted date.
                DateTime dt = default;

                // A null result leaves the attendant empty, so every local need still gets a row
                // whether assigned or not.
                var foundClm = _mvm.FindAssignmentForNeed(localneed);

                if (foundClm != null)
                {
                    attendant = _mvm.GetPersonLabel(foundClm.PersonID, nameFormat, false);
                    dt = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(foundClm.Date, _mvm);
                }

                if (row == 1)
                {
                    table2.Rows[row].Cells[0].Paragraphs[0].Text = title;
                    table2.Rows[row].Cells[1].Paragraphs[0].Text = attendant;
                    table2.Rows[row].Cells[2].Paragraphs[0].Text = dt == default ? String.Empty : dt.ToString(_mvm.Settings.ShortDateFormat);
                }
                else
                {
                    table2.AddRow(true);
                    table2.Rows[row].Cells[0].AddParagraph().Text = title;
                    table2.Rows[row].Cells[1].AddParagraph().Text = attendant;
                    table2.Rows[row].Cells[2].AddParagraph().Text = dt == default ? String.Empty : dt.ToString(_mvm.Settings.ShortDateFormat);
                }
                row++;
            }

            // An ExportFormat value other than these four saves nothing, yet the method still
            // reports success.
            if (ft == ExportFormat.Docx)//DOCX
            {
                document.SaveToFile(str, Spire.Doc.FileFormat.Docx);
            }
            else if (ft == ExportFormat.Pdf)//PDF
            {
                document.SaveToFile(str, Spire.Doc.FileFormat.PDF);
            }
            else if (ft == ExportFormat.XPS)//XPS
            {
                document.SaveToFile(str, Spire.Doc.FileFormat.XPS);
            }
            else if (ft == ExportFormat.Png)//Png
            {
                // Only page 0 is rendered, as a metafile, and then written out as a PNG, so a
                // multi-page schedule keeps just its first page in this format.
                var img = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                img.Save(str, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Reached only when every step succeeded; on an exception the document is not closed
            // here.
            document.Close();
            result = true;
        }
        catch (Exception ex)
        {
            // Failures go to the program UI through the helper instead of propagating, so callers
            // only see the false return.
            HelperMethods.ReportException(ex, _mvm.ProgramUI);
            result = false;
        }
        return result;
    }
}
/// <summary>
/// Plain data holder with no logic: a date range stored as strings, a numeric event type and a
/// description, named in snake case.
/// </summary>
public sealed class CalendarEvent
{
    public CalendarEvent() { }

    public string from_date { get; set; }

    public string to_date { get; set; }

    public int event_type { get; set; }

    public string event_description { get; set; }
}
