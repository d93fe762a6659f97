/*
 * Fills a Word template with localized labels and two tables of local needs data, then writes the
 * result in the requested file format. Save loads the template and replaces its text placeholders.
 * It then fills the table at index 1 with each local needs part found in the midweek schedules,
 * and the table at index 2 with each local need and its assignment, if any. All labels, settings,
 * schedules and name lookups come from the data object passed to the constructor. Any exception is
 * reported and turned into a false return.
 */
using System;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting
{
    /// <summary>
    /// Creates the local needs print document for a congregation
    /// </summary>
    class LocalNeedsPrinter
    {
        /// <summary>
        /// A dataobject containing all the program's data
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Keeps the data object for Save, which reads labels, settings and lists through it only
        /// when Save is called.
        /// </summary>
        public LocalNeedsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }


        /// <summary>
        /// Saves the local needs data to a document
        /// </summary>
        /// <param name="nameFormat">The format of name to use</param>
        /// <param name="templateFilePath">The path the the template doc</param>
        /// <param name="outputFile">The output file</param>
        /// <param name="fileFormat">The format of the file to save</param>
        /// <returns>Returns if the file was saved successfully</returns>
        public bool Save(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Everything from loading the template to saving the output sits inside this try, so a
            // bad template path, a missing table or a save failure all end in the catch below.
            try
            {
                //Create a new Word document class
                var doc = new Spire.Doc.Document();

                //Load the template file
                doc.LoadFromFile(templateFilePath);

                //Replace place holders with real text
                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.LocalNeeds);
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<LOCAL_NEEDS_SCHEDULE>", _nwsDataObject.CongregationLanguageUI.ScheduledLocalNeeds);
                HelperMethods.ReplaceDocumentText(doc, "<LOCAL_NEEDS_PARTS>", _nwsDataObject.CongregationLanguageUI.LocalNeedsParts);
                HelperMethods.ReplaceDocumentText(doc, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(doc, "<MINUTES>", _nwsDataObject.CongregationLanguageUI.MinutesAbbreviation);
                HelperMethods.ReplaceDocumentText(doc, "<TITLE>", _nwsDataObject.CongregationLanguageUI.Title);
                HelperMethods.ReplaceDocumentText(doc, "<SPEAKER>", _nwsDataObject.CongregationLanguageUI.Speaker);
                // The printed stamp joins the localized label with the current local time,
                // formatted by the user's date format setting.
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", $"{_nwsDataObject.CongregationLanguageUI.Printed} {DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat)}");

                //Cast the Table placeholder with the correct table number
                var scheduledLocalNeedsTable = doc.Sections[0].Tables[1] as Spire.Doc.Table;

                // cnt is the row index to write next. Row 0 is left untouched, as the header. Row
                // 1 is the template's existing data row and is filled in place. Each later entry
                // appends a row, so rows must number exactly cnt after each step. For example, two
                // weeks with one local needs part each fill rows 1 and 2.
                int cnt = 1;
                // Sorting by Date lists the rows in date order. Within one week the rows follow
                // the Living1, Living2, Living3 order of the checks below.
                foreach (var clmSchedule in _nwsDataObject.CLMSchedulesList.OrderBy(x => x.Date))
                {
                    // Turns the schedule's Monday date into the congregation's actual midweek
                    // meeting date. It is computed once per schedule and shared by all three part
                    // checks.
                    var tempDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmSchedule.Date, _nwsDataObject);

                    // The three living parts are checked independently, so one week can add zero
                    // to three rows.
                    if (clmSchedule.Living1Type == (int)CLMLivingType.LocalNeeds)
                    {
                        var personID = _nwsDataObject.GetLocalNeedsPersonIDFromCLMSchedule(clmSchedule, PartTypes.Living1);
                        var title = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living1);
                        var length = clmSchedule.Living1Length.ToString();
                        var name = _nwsDataObject.GetPersonName(personID, nameFormat);

                        // Only the first entry writes into the paragraph that already exists in
                        // the template row, so that row gets no extra paragraph.
                        if (cnt == 1)
                        {
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].Paragraphs[0].Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].Paragraphs[0].Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].Paragraphs[0].Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].Paragraphs[0].Text = name;
                        }
                        else
                        {
                            // Appends a row that then sits at index cnt. This holds only while the
                            // table began with exactly a header row and one data row. The new
                            // row's cells each get a fresh paragraph for the text.
                            scheduledLocalNeedsTable.AddRow(true);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].AddParagraph().Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].AddParagraph().Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].AddParagraph().Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].AddParagraph().Text = name;
                        }
                        cnt++;
                    }

                    // Same steps as for Living1, using the Living2 part's person, title and
                    // length.
                    if (clmSchedule.Living2Type == (int)CLMLivingType.LocalNeeds)
                    {
                        var personID = _nwsDataObject.GetLocalNeedsPersonIDFromCLMSchedule(clmSchedule, PartTypes.Living2);
                        var title = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living2);
                        var length = clmSchedule.Living2Length.ToString();
                        var name = _nwsDataObject.GetPersonName(personID, nameFormat);

                        if (cnt == 1)
                        {
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].Paragraphs[0].Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].Paragraphs[0].Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].Paragraphs[0].Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].Paragraphs[0].Text = name;
                        }
                        else
                        {
                            scheduledLocalNeedsTable.AddRow(true);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].AddParagraph().Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].AddParagraph().Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].AddParagraph().Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].AddParagraph().Text = name;
                        }
                        cnt++;
                    }

                    // Same steps again for the Living3 part.
                    if (clmSchedule.Living3Type == (int)CLMLivingType.LocalNeeds)
                    {
                        var personID = _nwsDataObject.GetLocalNeedsPersonIDFromCLMSchedule(clmSchedule, PartTypes.Living3);
                        var title = _nwsDataObject.GetLocalNeedsTitle(clmSchedule, PartTypes.Living3);
                        var length = clmSchedule.Living3Length.ToString();
                        var name = _nwsDataObject.GetPersonName(personID, nameFormat);

                        if (cnt == 1)
                        {
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].Paragraphs[0].Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].Paragraphs[0].Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].Paragraphs[0].Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].Paragraphs[0].Text = name;
                        }
                        else
                        {
                            scheduledLocalNeedsTable.AddRow(true);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[0].AddParagraph().Text = tempDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                            scheduledLocalNeedsTable.Rows[cnt].Cells[1].AddParagraph().Text = length;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[2].AddParagraph().Text = title;
                            scheduledLocalNeedsTable.Rows[cnt].Cells[3].AddParagraph().Text = name;
                        }
                        cnt++;
                    }
                }

                //Cast the Table placeholder with the correct table number
                var localNeedsPartsTable = doc.Sections[0].Tables[2] as Spire.Doc.Table;

                // Restarts at row 1 for the second table, whose row 0 is likewise treated as a
                // header.
                cnt = 1;
                // Local needs are listed in the order they are stored in the list, with no
                // sorting.
                foreach (var localNeed in _nwsDataObject.LocalNeedsList)
                {
                    var title = localNeed.Title;
                    var name = "";
                    // A default DateTime serves as the marker for "not assigned". It is replaced
                    // only when an assignment is found.
                    var date = new DateTime();

                    // When no assignment exists, the name stays empty and the date keeps the
                    // marker, so the row shows only the title.
                    var clmAssignment = _nwsDataObject.GetLocalNeedsCLMAssignmentFromLocalNeed(localNeed);
                    if (clmAssignment != null)
                    {
                        name = _nwsDataObject.GetPersonName(clmAssignment.PersonID, nameFormat);
                        // The assignment's Monday date is converted to the meeting date, the same
                        // way as in the first table.
                        date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmAssignment.Date, _nwsDataObject);
                    }

                    if (cnt == 1)
                    {
                        localNeedsPartsTable.Rows[cnt].Cells[0].Paragraphs[0].Text = title;
                        localNeedsPartsTable.Rows[cnt].Cells[1].Paragraphs[0].Text = name;
                        // A date still equal to the default marker prints as an empty cell instead
                        // of the minimum date.
                        localNeedsPartsTable.Rows[cnt].Cells[2].Paragraphs[0].Text = (date != new DateTime()) ? date.ToString(_nwsDataObject.Settings.ShortDateFormat) : "";
                    }
                    else
                    {
                        localNeedsPartsTable.AddRow(true);
                        localNeedsPartsTable.Rows[cnt].Cells[0].AddParagraph().Text = title;
                        localNeedsPartsTable.Rows[cnt].Cells[1].AddParagraph().Text = name;
                        localNeedsPartsTable.Rows[cnt].Cells[2].AddParagraph().Text = (date != new DateTime()) ? date.ToString(_nwsDataObject.Settings.ShortDateFormat) : "";
                    }

                    cnt++;
                }

                //Save the doc
                if (fileFormat == ReportFileFormats.Word)
                {
                    // Word output is saved in the Docx format.
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Renders the page at index 0 as a metafile image. Only that one page is
                    // produced for the Image format.
                    var doci = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);

                    // The rendered image is written to the output path in PNG format.
                    doci.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                // Releases the document once the chosen output has been written.
                doc.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Passes the exception to the shared reporting helper along with the program's UI
                // object. The false return tells the caller that no report was produced.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);

                return false;
            }
        }
    }
}
