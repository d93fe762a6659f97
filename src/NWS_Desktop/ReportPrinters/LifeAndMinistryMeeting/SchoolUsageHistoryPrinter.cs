/*
 * Fills a Word template with the students' school assignment history for a month range and saves
 * it as Word, PDF, XPS or a PNG image. The shared data object supplies people, assignments,
 * schedules, localized labels and settings, and it receives progress updates while rows are built.
 * Header placeholders are replaced first. Then the second table of the first section is filled
 * with male students and the third with female students, one row per student. Any exception is
 * reported through the helper and turned into a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting
{
    /// <summary>
    /// Holds one data object and writes the report with it in a single call to SaveSchedule.
    /// </summary>
    internal class SchoolUsageHistoryPrinter
    {
        /// <summary>
        /// Source of every list, label and setting the report reads, and the target of the progress
        /// percentage it writes.
        /// </summary>
        private readonly NWSDataObject _brilevioDataObject;

        public SchoolUsageHistoryPrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// Returns true after the document is written, and false when any step throws. The month
        /// range is inclusive of both months. Any fileFormat value other than the four handled ones
        /// saves nothing, and the method still returns true.
        /// </summary>
        public bool SaveSchedule(Month startMonth, Month endMonth, NameFormats nameFormat,
            string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                _brilevioDataObject.WaitingProgressPercent = 0;
                // Each processed student adds this share. For example, 40 students gives 2.5 per
                // row, so progress reaches 100 when every student is male or female.
                var progressValueIncrement = 100d /
                    (_brilevioDataObject.PersonsListHere.Where(x => x.CLMStudent).Count());

                var periodText = HelperMethods.GetMonthRangeString(startMonth, endMonth, _brilevioDataObject.CongregationLanguageCultureInfo);

                var doc = new Document();
                doc.LoadFromFile(templateFilePath);

                // Placeholders are replaced across the whole document before the tables are
                // touched, so they must appear literally in the template.
                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.SchoolUsageHistory);
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<PERIOD>", periodText);

                HelperMethods.ReplaceDocumentText(doc, "<BROTHERS>", _brilevioDataObject.CongregationLanguageUI.Brothers);
                HelperMethods.ReplaceDocumentText(doc, "<SISTERS>", _brilevioDataObject.CongregationLanguageUI.Sisters);
                HelperMethods.ReplaceDocumentText(doc, "<NAME>", _brilevioDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(doc, "<ASSIGNMENTS>", _brilevioDataObject.CongregationLanguageUI.Assignments);
                HelperMethods.ReplaceDocumentText(doc, "<DATE>", _brilevioDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(doc, "<COUNT>", _brilevioDataObject.CongregationLanguageUI.Count);

                // The printed stamp uses the current local time in the user's configured date
                // format.
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " +
                    DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                // Tables[1] is the second table of the first section. Row 0 is left as it is, and
                // filling starts at row 1, which the template must already contain.
                var table = (Table)doc.Sections[0].Tables[1];
                var tableRowsCount = 1;
                var availablePersons = _brilevioDataObject.PersonsListHere.Where(x => x.CLMStudent && x.Gender == Gender.Male).ToList();

                for (var p = 0; p < availablePersons.Count(); p++)
                {
                    _brilevioDataObject.WaitingProgressPercent += progressValueIncrement;

                    // The first student goes into the template's existing row 1. Each later
                    // student gets a new row from AddRow(true), and its cells are written through
                    // newly added paragraphs.
                    if (tableRowsCount == 1)
                    {
                        table.Rows[tableRowsCount].Cells[0].Paragraphs[0].Text =
                            _brilevioDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }
                    else
                    {
                        table.AddRow(true);
                        table.Rows[tableRowsCount].Cells[0].AddParagraph().Text =
                            _brilevioDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }

                    string assignmentText = "", dateText = "";
                    // The end bound is exclusive one month past endMonth.Date. For example, if
                    // endMonth.Date is 1 May, assignments before 1 June are included. Only school
                    // parts pass, sorted by date.
                    var availableAssignments = _brilevioDataObject.CLMAssignmentsList
                        .Where(x => x.PersonID == availablePersons[p].ID &&
                        x.Date >= startMonth.Date && x.Date < endMonth.Date.AddMonths(1) &&
                        HelperMethods.IsSchoolPart(x.PartType)).OrderBy(x => x.Date);

                    foreach (var availableAssignment in availableAssignments)
                    {
                        // Assignments are matched to a schedule by calendar day only. An
                        // assignment with no schedule for that day adds no text.
                        var clmSchedule = _brilevioDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == availableAssignment.Date.Date);
                        if (clmSchedule is null) continue;

                        // The schedule lets the helper choose which apply-part type this
                        // assignment maps to. Its index selects the label further down.
                        var applyPartType = HelperMethods.GetApplyPartType(availableAssignment.PartType, clmSchedule);

                        // Branch order matters: Bible reading is checked first, then assistant
                        // parts, and only then the apply-part label.
                        if (availableAssignment.PartType == PartTypes.BibleReading)
                        {
                            assignmentText += _brilevioDataObject.CongregationLanguageUI.BibleReading;
                        }
                        else if (HelperMethods.IsSchoolAssistant(availableAssignment.PartType))
                        {
                            assignmentText += _brilevioDataObject.CongregationLanguageUI.AssistantCLM;
                        }
                        else if (HelperMethods.IsSchoolPart(availableAssignment.PartType))
                        {
                            // ElementAtOrDefault gives null when the index is beyond the label
                            // list, and appending null adds nothing.
                            assignmentText += _brilevioDataObject.CongregationLanguageUI.ApplyPartTypes.ElementAtOrDefault((int)applyPartType);
                        }
                        else
                        {
                            assignmentText += _brilevioDataObject.GetCLMPartTitle(availableAssignment.Date, availableAssignment.PartType, availableAssignment.LanguageGroupID);
                        }

                        dateText += availableAssignment.Date.ToString(_brilevioDataObject.Settings.DateFormat);

                        // Newlines go between entries but not after the last. This keeps each
                        // assignment line beside its date line in the neighbouring cell.
                        if (availableAssignment != availableAssignments.Last())
                        {
                            assignmentText += Environment.NewLine;
                            dateText += Environment.NewLine;
                        }
                    }

                    // Filling the cells follows the same rule as the name cell: the existing first
                    // row uses its first paragraph, and added rows get new paragraphs. Column 3
                    // holds the number of matched assignments.
                    if (tableRowsCount == 1)
                    {
                        table.Rows[tableRowsCount].Cells[1].Paragraphs[0].Text = assignmentText;
                        table.Rows[tableRowsCount].Cells[2].Paragraphs[0].Text = dateText;
                        table.Rows[tableRowsCount].Cells[3].Paragraphs[0].Text = availableAssignments.Count() + "";
                    }
                    else
                    {
                        table.Rows[tableRowsCount].Cells[1].AddParagraph().Text = assignmentText;
                        table.Rows[tableRowsCount].Cells[2].AddParagraph().Text = dateText;
                        table.Rows[tableRowsCount].Cells[3].AddParagraph().Text = availableAssignments.Count() + "";
                    }

                    tableRowsCount++;
                }

                // The female section uses the third table and restarts at row 1, with the same
                // filling pattern as the male section.
                table = (Table)doc.Sections[0].Tables[2];
                tableRowsCount = 1;
                // Students with any other gender value appear in neither table.
                availablePersons = _brilevioDataObject.PersonsListHere.Where(x => x.CLMStudent && x.Gender == Gender.Female).ToList();

                for (var p = 0; p < availablePersons.Count(); p++)
                {
                    _brilevioDataObject.WaitingProgressPercent += progressValueIncrement;

                    if (tableRowsCount == 1)
                    {
                        table.Rows[tableRowsCount].Cells[0].Paragraphs[0].Text =
                            _brilevioDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }
                    else
                    {
                        table.AddRow(true);
                        table.Rows[tableRowsCount].Cells[0].AddParagraph().Text =
                            _brilevioDataObject.GetPersonName(availablePersons[p].ID, nameFormat);
                    }

                    string assignmentText = "", dateText = "";
                    var availableAssignments = _brilevioDataObject.CLMAssignmentsList
                        .Where(x => x.PersonID == availablePersons[p].ID &&
                        x.Date >= startMonth.Date && x.Date < endMonth.Date.AddMonths(1) &&
                        HelperMethods.IsSchoolPart(x.PartType)).OrderBy(x => x.Date);

                    // Unlike the male section, every part title here comes from GetCLMPartTitle,
                    // with no schedule lookup or skipping.
                    foreach (var availableAssignment in availableAssignments)
                    {
                        assignmentText += _brilevioDataObject.GetCLMPartTitle(availableAssignment.Date, availableAssignment.PartType, availableAssignment.LanguageGroupID);
                        dateText += availableAssignment.Date.ToString(_brilevioDataObject.Settings.DateFormat);

                        if (availableAssignment != availableAssignments.Last())
                        {
                            assignmentText += Environment.NewLine;
                            dateText += Environment.NewLine;
                        }
                    }

                    if (tableRowsCount == 1)
                    {
                        table.Rows[tableRowsCount].Cells[1].Paragraphs[0].Text = assignmentText;
                        table.Rows[tableRowsCount].Cells[2].Paragraphs[0].Text = dateText;
                        table.Rows[tableRowsCount].Cells[3].Paragraphs[0].Text = availableAssignments.Count() + "";
                    }
                    else
                    {
                        table.Rows[tableRowsCount].Cells[1].AddParagraph().Text = assignmentText;
                        table.Rows[tableRowsCount].Cells[2].AddParagraph().Text = dateText;
                        table.Rows[tableRowsCount].Cells[3].AddParagraph().Text = availableAssignments.Count() + "";
                    }

                    tableRowsCount++;
                }

                // The document is written once, in the single requested format.
                if (fileFormat == ReportFileFormats.Word)
                {
                    doc.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    doc.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    doc.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page index 0 is rendered to a bitmap and saved as PNG, so later pages
                    // do not appear in the image.
                    var images = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                doc.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The exception goes to the helper together with the program UI object, and the
                // caller sees only the false result.
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return false;
            }
        }
    }
}
