/*
 * Fills a Word template with one congregation's duty schedule data and saves it as Word, PDF, XPS
 * or a PNG image. ExportSchedule loads the template from sourcePath, replaces its # tokens with
 * the congregation name, the duty names, a print stamp, and each duty's active people and their
 * count. It then removes the table columns of duties that have no name and writes the result to
 * outputPath. The shared CongregationDataViewModel supplies all the data and is also where errors
 * are reported. ReportPersonKeys separately turns printer keys into integer person IDs.
 */
global using SelectableItem2 = NWS_Desktop.Models.Month;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

/// <summary>
/// The printers list the people with a part as "congregationID-personID" (some as the person ID
/// alone); the report screen keeps only the person IDs.
/// </summary>
internal static class ReportPersonKeys
{
    /// <summary>
    /// Item1 is passed through unchanged, and each key becomes the digits after its last '-'. For
    /// "12-345", LastIndexOf gives 2, so Substring(3) is "345" and the result is 345. A key with no
    /// '-' gets -1 + 1 = 0, so the whole key is parsed. A part that is not a whole number makes
    /// int.Parse throw FormatException.
    /// </summary>
    internal static (bool, List<int>) ToPersonIDs((bool, List<string>) result)
    {
        return (result.Item1, result.Item2.Select(key => int.Parse(key.Substring(key.LastIndexOf('-') + 1))).ToList());
    }
}

internal sealed class ScheduleExporter3
{
    /// <summary>
    /// Supplies the congregation, the schedule's duty names, the UI language strings, the settings,
    /// the active people and the ProgramUI used when reporting errors.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    public ScheduleExporter3(CongregationDataViewModel congregationData)
    {
        viewModel = congregationData;
    }

    /// <summary>
    /// Returns true after the file is saved, and false when any step throws. The exception is
    /// passed to HelperMethods.ReportException instead of reaching the caller.
    /// </summary>
    public bool ExportSchedule(NameFormat nameFormat, string sourcePath, string outputPath, ExportFormat exportFormat)
    {
        try
        {
            Document document = new Document();
            // The tokens must be replaced before any columns are removed further down, because
            // column removal works on the same loaded document.
            document.LoadFromFile(sourcePath);

            HelperMethods.ReplaceDocumentText(document, "#CM#", viewModel.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "#SINGIN#", viewModel.CongregationLanguageUI.DutiesPersonList);

            HelperMethods.ReplaceDocumentText(document, "#D1#", viewModel.CongregationSchedule.Duty1Name);
            HelperMethods.ReplaceDocumentText(document, "#D2#", viewModel.CongregationSchedule.Duty2Name);
            HelperMethods.ReplaceDocumentText(document, "#D3#", viewModel.CongregationSchedule.Duty3Name);
            HelperMethods.ReplaceDocumentText(document, "#D4#", viewModel.CongregationSchedule.Duty4Name);
            HelperMethods.ReplaceDocumentText(document, "#D5#", viewModel.CongregationSchedule.Duty5Name);
            HelperMethods.ReplaceDocumentText(document, "#D6#", viewModel.CongregationSchedule.Duty6Name);
            HelperMethods.ReplaceDocumentText(document, "#D7#", viewModel.CongregationSchedule.Duty7Name);
            HelperMethods.ReplaceDocumentText(document, "#D8#", viewModel.CongregationSchedule.Duty8Name);
            HelperMethods.ReplaceDocumentText(document, "#D9#", viewModel.CongregationSchedule.Duty9Name);

            // The stamp is the localized "Printed" label, a colon and the current local time in
            // the user's DateFormat setting.
            HelperMethods.ReplaceDocumentText(document, "#PRINT#", viewModel.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(viewModel.Settings.DateFormat));

            // Collects one duty's person labels, with a newline between labels and none after the
            // last. For three people this gives "A\nB\nC". When nobody has the duty, the token
            // becomes an empty string and its count becomes "0".
            string persons = string.Empty;

            // ToList fixes the filtered set once, so Last() and Count() below see the same people
            // that the loop labelled.
            List<Person> query = viewModel.PersonsListActive.Where(x => x.UseForDuty1 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                // Compares each item with the list's last element to decide whether a newline
                // should follow its label.
                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D1names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D1count#", query.Count().ToString());

            // Reset before each duty. Duties 2 to 9 repeat the same pattern, each with its own
            // UseForDutyN flag and its own #DNnames# and #DNcount# tokens.
            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty2 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D2names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D2count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty3 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D3names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D3count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty4 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D4names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D4count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty5 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D5names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D5count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty6 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D6names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D6count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty7 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D7names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D7count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty8 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D8names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D8count#", query.Count().ToString());

            persons = string.Empty;
            query = viewModel.PersonsListActive.Where(x => x.UseForDuty9 == true).ToList();
            foreach (Person item in query)
            {
                persons += viewModel.GetPersonLabel(item.ID, nameFormat, false);

                if (item != query.Last())
                {
                    persons += Environment.NewLine;
                }
            }

            HelperMethods.ReplaceDocumentText(document, "#D9names#", persons);
            HelperMethods.ReplaceDocumentText(document, "#D9count#", query.Count().ToString());

            // Column removal targets the second table in the first section. A missing table or a
            // non-Table object makes the code below throw, and the catch block turns that into a
            // false result.
            var table = document.Sections[0].Tables[1] as Table;

            // Columns are checked from duty 9 down to duty 1 so that each removal only shifts
            // cells that have already been handled. For example, if duties 9 and 3 are blank, cell
            // 8 is removed first and then cell 2, and both are still at their template positions.
            // Every row needs nine cells for these fixed indices to hit the right column.
            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty9Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(8);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty8Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(7);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty7Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(6);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty6Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(5);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty5Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(4);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty4Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(3);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty3Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(2);
                }
            }

            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty2Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(1);
                }
            }

            // Runs last because index 0 is the only position that shifts every other cell. By this
            // point all higher indices have already been checked.
            if (string.IsNullOrWhiteSpace(viewModel.CongregationSchedule.Duty1Name))
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(0);
                }
            }

            // Each branch writes the same edited document. Only the output format differs.
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.XPS)
            {
                document.SaveToFile(outputPath, FileFormat.XPS);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // SaveToImages is given page index 0, so only the first page is rendered. It is
                // always saved as PNG, whatever extension outputPath has.
                Image image = document.SaveToImages(0, (ImageType)7);
                image.Save(outputPath, ImageFormat.Png);
            }

            // Releases the Spire document once the file has been written, just before success is
            // reported.
            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // ProgramUI is passed along so the report can be shown in the program's interface. The
            // false return lets the caller know no complete export happened.
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            return false;
        }
    }
}
