/*
 * Builds a report of persons who receive printed publications, using a Word template and
 * Spire.Doc. It appends one template copy per field service group, or a single Everyone section
 * when grouping is off. Each section's placeholders are filled in, and the copy's second table
 * lists the matching persons from PersonsListHere, sorted by FullNameReverse. Each person gets a
 * mark in the tickStyle font in the column for each regular or large-print Watchtower and workbook
 * they receive. All sections go into one document, which is saved once in the chosen format, and
 * progress is written to WaitingProgressPercent.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class PersonsWithPrintedPublicationsPrinter
    {
        private readonly NWSDataObject _brilevioDataObject;

        public PersonsWithPrintedPublicationsPrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// Returns true once the document is saved. A group with no matching persons still gets its
        /// section, with the template's data row left blank.
        /// </summary>
        public bool SaveSchedule(bool groupByFieldServiceGroup, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                _brilevioDataObject.WaitingProgressPercent = 0;

                // Progress step per listed person, based on the count of PersonsListHere entries
                // with KingdomHallKey set; 50 such persons give 2 per row.
                double processingStepSize = 100 / (double)_brilevioDataObject.PersonsListHere.Count(x => x.KingdomHallKey);

                Document document = new Document();

                // The style sets the Wingdings font at 12 pt with centered alignment; every mark
                // appended below is drawn with it.
                var tickStyle = new ParagraphStyle(document);
                tickStyle.Name = "tickStyle";
                tickStyle.CharacterFormat.FontName = "Wingdings";
                tickStyle.CharacterFormat.FontSize = 12;
                tickStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                List<FieldServiceGroup> fieldServiceGroups = _brilevioDataObject.FieldServiceGroupsListWithUnassigned;

                if (!groupByFieldServiceGroup)
                {
                    // With grouping off there is one pseudo-group with ID -1, which the person
                    // filter below treats as matching every group.
                    fieldServiceGroups = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -1, Name = _brilevioDataObject.CongregationLanguageUI.Everyone } };
                }

                // sectionCounter is both the number of copies already added and the index of the
                // current copy's section, which holds only while the template is one section long.
                int sectionCounter = 0;

                foreach (var group in fieldServiceGroups)
                {
                    if (sectionCounter == 0)
                    {
                        // load template file
                        document.LoadFromFile(templateFilePath);

                        // The style is registered once, right after the first load. Later copies
                        // are appended into this same document, so applying the style by name
                        // works in every section.
                        document.Styles.Add(tickStyle);
                    }
                    else
                    {
                        // append template to current file
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }


                    // replace placeholder text
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                    // Earlier sections were filled on previous passes, so only the copy just
                    // appended still has these placeholders.
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.PersonsWithPrintedPublications);
                    HelperMethods.ReplaceDocumentText(document, "<GROUP>", group.Name);
                    HelperMethods.ReplaceDocumentText(document, "<NAME>", _brilevioDataObject.CongregationLanguageUI.Name);
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_WATCHTOWER>", _brilevioDataObject.CongregationLanguageUI.PrintedStudyWatchtower);
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_MEETING_WORKBOOK>", _brilevioDataObject.CongregationLanguageUI.PrintedMeetingWorkbook);
                    HelperMethods.ReplaceDocumentText(document, "<LARGE_PRINT>", _brilevioDataObject.CongregationLanguageUI.LargePrint);
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                    // get table
                    var personsTable = document.Sections[sectionCounter].Tables[1] as Table;

                    // Row 1 of the second table is the template's data row and takes the first
                    // person; each later person gets an appended row.
                    int rowCounter = 1;

                    // A person is listed when they are in the current group (or in any group when
                    // the ID is -1) and receive the printed Watchtower or the printed workbook.
                    foreach (var person in _brilevioDataObject.PersonsListHere.Where(x => (group.ID == -1 || x.FieldServiceGroupID == group.ID) && (x.PrintedStudyWatchtower || x.PrintedMeetingWorkbook)).OrderBy(x => x.FullNameReverse))
                    {
                        _brilevioDataObject.WaitingProgressPercent += processingStepSize;

                        string fullName = _brilevioDataObject.GetPersonName(person.ID, nameFormat, "", false);

                        if (rowCounter == 1)
                        {
                            personsTable.Rows[rowCounter].Cells[0].Paragraphs[0].Text = fullName;
                            // Columns 1 and 2 exclude each other for the Watchtower: the regular
                            // column is marked only when the large-print flag is off, and the
                            // large column whenever it is on. Columns 3 and 4 follow the same rule
                            // for the workbook.
                            if (person.PrintedStudyWatchtower && !person.PrintedStudyWatchtowerLarge)
                            {
                                personsTable.Rows[rowCounter].Cells[1].Paragraphs[0].ApplyStyle(tickStyle.Name);
                                personsTable.Rows[rowCounter].Cells[1].Paragraphs[0].AppendText("ü");
                            }

                            if (person.PrintedStudyWatchtowerLarge)
                            {
                                personsTable.Rows[rowCounter].Cells[2].Paragraphs[0].ApplyStyle(tickStyle.Name);
                                personsTable.Rows[rowCounter].Cells[2].Paragraphs[0].AppendText("ü");
                            }

                            if (person.PrintedMeetingWorkbook && !person.PrintedMeetingWorkbookLarge)
                            {
                                personsTable.Rows[rowCounter].Cells[3].Paragraphs[0].ApplyStyle(tickStyle.Name);
                                personsTable.Rows[rowCounter].Cells[3].Paragraphs[0].AppendText("ü");
                            }

                            if (person.PrintedMeetingWorkbookLarge)
                            {
                                personsTable.Rows[rowCounter].Cells[4].Paragraphs[0].ApplyStyle(tickStyle.Name);
                                personsTable.Rows[rowCounter].Cells[4].Paragraphs[0].AppendText("ü");
                            }
                        }
                        else
                        {
                            // In appended rows, the name goes into a new left-aligned paragraph
                            // and each mark into a new paragraph styled with tickStyle.
                            personsTable.AddRow(true);

                            Paragraph row1txt = personsTable.Rows[rowCounter].Cells[0].AddParagraph();
                            row1txt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            row1txt.Text = fullName;

                            if (person.PrintedStudyWatchtower && !person.PrintedStudyWatchtowerLarge)
                            {
                                Paragraph row2txt = personsTable.Rows[rowCounter].Cells[1].AddParagraph();
                                row2txt.ApplyStyle(tickStyle.Name);
                                row2txt.AppendText("ü");
                            }

                            if (person.PrintedStudyWatchtowerLarge)
                            {
                                Paragraph row3txt = personsTable.Rows[rowCounter].Cells[2].AddParagraph();
                                row3txt.ApplyStyle(tickStyle.Name);
                                row3txt.AppendText("ü");
                            }

                            if (person.PrintedMeetingWorkbook && !person.PrintedMeetingWorkbookLarge)
                            {
                                Paragraph row4txt = personsTable.Rows[rowCounter].Cells[3].AddParagraph();
                                row4txt.ApplyStyle(tickStyle.Name);
                                row4txt.AppendText("ü");
                            }

                            if (person.PrintedMeetingWorkbookLarge)
                            {
                                Paragraph row5txt = personsTable.Rows[rowCounter].Cells[4].AddParagraph();
                                row5txt.ApplyStyle(tickStyle.Name);
                                row5txt.AppendText("ü");
                            }
                        }

                        rowCounter++;
                    }

                    // Moves to the section index that the next appended template copy will occupy.
                    sectionCounter += 1;
                }

                // save file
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
                    // Image output holds only the first page (index 0), saved as PNG.
                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure in loading, table lookup or saving is reported through the program
                // UI and the result is false.
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return false;
            }
        }
    }
}
