/*
 * Builds a per-duty roster report from a Word template and saves it as Word, PDF, XPS or a PNG
 * image. The template is loaded first, and its header placeholders are filled from the
 * congregation, schedule, language and settings data. Then, for each of the nine duties, the names
 * and count of active persons flagged for that duty replace that duty's list and count
 * placeholders. Columns for duties with a blank name are then cut from the template's second
 * table, right to left, before the document is written in the requested format. Any exception is
 * reported through the program UI and turned into a false result.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Collections;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.Duties
{
    #region Classes

    /// <summary>
    /// Report printer whose only state is the shared data object passed in at construction, so one
    /// instance can be reused for repeated saves against the same data.
    /// </summary>
    internal class DutiesPersonListPrinter
    {
        /// <summary>
        /// Supplies the congregation name, schedule duty names, active persons, localized UI
        /// strings, date format setting and the ProgramUI used for error reporting.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public DutiesPersonListPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the report has been written and false after any exception has been
        /// reported. The nameFormat is passed through to GetPersonName for every listed person, so
        /// it controls how each name appears in the duty lists.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Load the document
                Document document = new Document();
                document.LoadFromFile(templateFilePath);
                // Placeholder text must match the template exactly, angle brackets included, for a
                // replacement to take effect.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.DutiesPersonList);
                HelperMethods.ReplaceDocumentText(document, "<DUTY1>", _nwsDataObject.CongregationSchedule.Duty1Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY2>", _nwsDataObject.CongregationSchedule.Duty2Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY3>", _nwsDataObject.CongregationSchedule.Duty3Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY4>", _nwsDataObject.CongregationSchedule.Duty4Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY5>", _nwsDataObject.CongregationSchedule.Duty5Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY6>", _nwsDataObject.CongregationSchedule.Duty6Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY7>", _nwsDataObject.CongregationSchedule.Duty7Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY8>", _nwsDataObject.CongregationSchedule.Duty8Name);
                HelperMethods.ReplaceDocumentText(document, "<DUTY9>", _nwsDataObject.CongregationSchedule.Duty9Name);

                // The printed stamp is the localized Printed label, one space, and the current
                // local time formatted with the user's DateFormat setting.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                //DUTY 1
                string names = "";
                // Only persons in PersonsListActive whose UseForDuty1 flag is true are listed, in
                // the order that list already holds.
                List<Person> persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty1 == true).ToList();
                foreach (Person p in persons)
                {
                    // Names are appended one at a time, with a newline between entries but none
                    // after the last. For persons A, B and C the result is A, newline, B, newline,
                    // C; with no matching persons the list stays empty.
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY1_LIST>", names);
                // The count is the number of matching persons, so an empty duty shows 0 while its
                // list placeholder is replaced with nothing.
                HelperMethods.ReplaceDocumentText(document, "<DUTY1_COUNT>", persons.Count().ToString());

                //DUTY 2
                names = "";
                // Each remaining duty repeats the duty 1 steps with its own UseForDuty flag and
                // its own list and count placeholders, reusing the names and persons variables
                // after resetting them.
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty2 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY2_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY2_COUNT>", persons.Count().ToString());

                //DUTY 3
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty3 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY3_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY3_COUNT>", persons.Count().ToString());


                //DUTY 4
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty4 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY4_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY4_COUNT>", persons.Count().ToString());

                //DUTY 5
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty5 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY5_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY5_COUNT>", persons.Count().ToString());

                //DUTY 6
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty6 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY6_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY6_COUNT>", persons.Count().ToString());

                //DUTY 7
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty7 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY7_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY7_COUNT>", persons.Count().ToString());

                //DUTY 8
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty8 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY8_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY8_COUNT>", persons.Count().ToString());

                //DUTY 9
                names = "";
                persons = _nwsDataObject.PersonsListActive.Where(x => x.UseForDuty9 == true).ToList();
                foreach (Person p in persons)
                {
                    names += _nwsDataObject.GetPersonName(p.ID, nameFormat);

                    if (p != persons.Last())
                        names += System.Environment.NewLine;
                }
                HelperMethods.ReplaceDocumentText(document, "<DUTY9_LIST>", names);
                HelperMethods.ReplaceDocumentText(document, "<DUTY9_COUNT>", persons.Count().ToString());

                // Takes the second table of the first section, which must hold one column per duty
                // in order, with duty 1 at index 0 and duty 9 at index 8.
                Table table2 = document.Sections[0].Tables[1] as Table;

                //Remove any unused Duty Column
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
                {
                    // Columns are removed from the highest duty down, so each removal leaves the
                    // indexes of lower duties unchanged. For example, with Duty9Name and Duty3Name
                    // blank, index 8 goes first and index 2 second. Removing index 2 first would
                    // shift duty 9 down to index 7, and the later RemoveAt(8) would then hit the
                    // wrong cell or run past the row.
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        // The cell is removed from every row, header included, so each row of the
                        // table must still have at least nine cells at this point.
                        table2.Rows[r].Cells.RemoveAt(8);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(7);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(6);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(5);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(4);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(3);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(2);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        table2.Rows[r].Cells.RemoveAt(1);
                    }
                }
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name))
                {
                    for (int r = 0; r < table2.Rows.Count; r++)
                    {
                        // Duty 1 is checked last because its column sits at index 0, and removing
                        // it shifts every remaining column left.
                        table2.Rows[r].Cells.RemoveAt(0);
                    }
                }

                // The Word, PDF and XPS choices each map directly to a Spire.Doc save format
                // applied to the whole document.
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
                    // SaveToImages renders page index 0 as a bitmap, so only the first page
                    // reaches the image. It is then written in PNG encoding whatever extension
                    // outputFile carries.
                    System.Drawing.Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                // The Spire document is closed once the output has been written, just before
                // success is returned.
                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // The exception is shown through ProgramUI rather than rethrown, so callers learn
                // of a failure only through the false return value.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }

    #endregion
}
