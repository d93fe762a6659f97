/*
 * Builds a checklist report of the assignments each person may take from a Word template, using
 * Spire.Doc, and saves it as Word, PDF, XPS or a PNG image. SaveSchedule loads the template for
 * the first group that has persons and appends another copy of it for each later such group, so
 * every group gets its own section. After a copy is added, its text placeholders are replaced with
 * congregation labels and schedule names. Then one table row per person is filled with the name
 * and a Wingdings tick under each assignment that person may take. Progress is published through
 * the shared NWSDataObject as rows are written, and an exception is reported and turned into a
 * false return.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    /// <summary>
    /// Holds only the shared data object; each SaveSchedule call builds its own Document from the
    /// template, so no document state carries over between calls.
    /// </summary>
    internal class ApprovedAssignmentsAndDutiesByPersonPrinter
    {
        /// <summary>
        /// Supplies congregation labels, schedule names, settings, person names and field service
        /// groups. It also receives WaitingProgressPercent, so anything watching that object sees
        /// this printer's progress.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public ApprovedAssignmentsAndDutiesByPersonPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true after the output step and false after an exception has been reported. If
        /// fileFormat matches none of the four handled values, no file is written but true is still
        /// returned. filterText is the section heading only when separateByGroup is false.
        /// nameFormat is passed through to GetPersonName. templateFilePath must be a .docx file,
        /// because later copies are inserted with FileFormat.Docx.
        /// </summary>
        public bool SaveSchedule(List<Person> persons, string filterText, bool separateByGroup, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Progress restarts at zero and climbs by one equal share for each person written,
                // so it reaches about 100 once every person placed in a section has been written.
                _nwsDataObject.WaitingProgressPercent = 0;
                // Each person is worth an equal share of 100; with 8 persons, each row adds 12.5.
                // Double division keeps the shares from truncating. With an empty list the share
                // is infinite, but no row is written, so it is never added.
                double _percentPerRecord = (double)100 / persons.Count();

                // This Document only owns the style created below. It is replaced by the loaded
                // template at the first group that has persons, and it is the document that gets
                // saved if no group has any.
                Document doc = new Document();
                // The tick style is centred, 12 pt Wingdings text. It is registered on the
                // template document once and then applied by name to every tick paragraph,
                // including those in later template copies.
                ParagraphStyle ticks = new ParagraphStyle(doc);
                ticks.Name = "tickStyle";
                ticks.CharacterFormat.FontName = "Wingdings";
                ticks.CharacterFormat.FontSize = 12;
                ticks.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                // Without grouping, one pseudo-group with ID -100 stands for the whole list, and
                // its Name, filterText, is what the <FILTER> placeholder receives. The ID is never
                // compared in this mode, because persons are then taken unfiltered.
                List<FieldServiceGroup> fsgList = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = filterText } };
                if (separateByGroup)
                {
                    // Grouping uses the object's group list that includes an unassigned entry. A
                    // person whose FieldServiceGroupID matches no group in that list appears in no
                    // section.
                    fsgList = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
                }

                // Decides whether the template is loaded as the document or appended to it. It
                // changes only when a group actually has persons, so empty groups never claim the
                // loaded slot.
                bool _first = true;
                // Counts appended template copies, which is also the index of the section being
                // filled: the loaded template is section 0, the first appended copy is section 1,
                // and so on. This relies on each template copy adding exactly one section.
                int _templateLoadCount = 0;
                foreach (FieldServiceGroup group in fsgList)
                {
                    List<Person> _tempPersons = new List<Person>();
                    if (separateByGroup)
                    {
                        // Within a group, rows are sorted by FullNameReverse, whatever order the
                        // persons had in the caller's list.
                        _tempPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        // The ungrouped path keeps the caller's order and does no filtering.
                        _tempPersons = persons;
                    }

                    // Groups with no matching persons are skipped entirely: no template copy, no
                    // placeholder replacement and no progress.
                    if (_tempPersons.Count > 0)
                    {
                        if (_first)
                        {
                            // The first group with persons loads the template directly, replacing
                            // the placeholder Document created above.
                            doc = new Document();
                            // If the template cannot be read, the exception ends the whole run
                            // through the catch block.
                            doc.LoadFromFile(templateFilePath);
                            _first = false;

                            // The style is added only here, to the loaded template, so it exists
                            // once in the final document before any tick paragraph asks for it by
                            // name.
                            doc.Styles.Add(ticks);
                        }
                        else
                        {
                            // Later groups append a fresh template copy, which brings a new table
                            // and fresh placeholders. _templateLoadCount is then raised so the row
                            // loop below writes into this copy rather than an earlier one.
                            doc.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                            _templateLoadCount++;

                        }

                        // Replacement runs across the whole document each time. Earlier copies no
                        // longer hold these tokens after their own pass, so the tokens matched now
                        // are those of the copy just added, which keeps each section's heading,
                        // labels and date its own.
                        HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.ApprovedAssignmentsAndDutiesByPerson);
                        // In grouped output this writes the group's own name into each section;
                        // ungrouped, it writes filterText.
                        HelperMethods.ReplaceDocumentText(doc, "<FILTER>", group.Name);

                        // Column headings come from the language strings, so the template holds
                        // tokens rather than fixed text.
                        HelperMethods.ReplaceDocumentText(doc, "<WEEKEND_DUTIES>", _nwsDataObject.CongregationLanguageUI.WeekendMeeting);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTIES>", _nwsDataObject.CongregationLanguageUI.Duties);
                        HelperMethods.ReplaceDocumentText(doc, "<FIELD_SERVICE>", _nwsDataObject.CongregationLanguageUI.FieldService);
                        HelperMethods.ReplaceDocumentText(doc, "<OTHER>", _nwsDataObject.CongregationLanguageUI.Other);

                        HelperMethods.ReplaceDocumentText(doc, "<LOCAL_PUBLIC_SPEAKER>", _nwsDataObject.CongregationLanguageUI.LocalPublicSpeaker);
                        HelperMethods.ReplaceDocumentText(doc, "<AWAY_PUBLIC_SPEAKER>", _nwsDataObject.CongregationLanguageUI.AwayPublicSpeaker);
                        HelperMethods.ReplaceDocumentText(doc, "<CHAIRMAN>", _nwsDataObject.CongregationLanguageUI.Chairman);
                        HelperMethods.ReplaceDocumentText(doc, "<WATCHTOWER_READER>", _nwsDataObject.CongregationLanguageUI.WatchtowerReader);
                        // Custom weekend assignment headings come from CongregationSchedule rather
                        // than the language strings, so they show the congregation's configured
                        // names.
                        HelperMethods.ReplaceDocumentText(doc, "<WEEKEND_CUSTOM1>", _nwsDataObject.CongregationSchedule.CustomWeekendAssignment1);
                        HelperMethods.ReplaceDocumentText(doc, "<WEEKEND_CUSTOM2>", _nwsDataObject.CongregationSchedule.CustomWeekendAssignment2);
                        HelperMethods.ReplaceDocumentText(doc, "<HOSPITALITY>", _nwsDataObject.CongregationLanguageUI.Hospitality);

                        // The nine duty headings also come from CongregationSchedule; their order
                        // here matches duty columns 8 to 16 in the rows below.
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY1>", _nwsDataObject.CongregationSchedule.Duty1Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY2>", _nwsDataObject.CongregationSchedule.Duty2Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY3>", _nwsDataObject.CongregationSchedule.Duty3Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY4>", _nwsDataObject.CongregationSchedule.Duty4Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY5>", _nwsDataObject.CongregationSchedule.Duty5Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY6>", _nwsDataObject.CongregationSchedule.Duty6Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY7>", _nwsDataObject.CongregationSchedule.Duty7Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY8>", _nwsDataObject.CongregationSchedule.Duty8Name);
                        HelperMethods.ReplaceDocumentText(doc, "<DUTY9>", _nwsDataObject.CongregationSchedule.Duty9Name);

                        HelperMethods.ReplaceDocumentText(doc, "<MAINTENANCE>", _nwsDataObject.CongregationLanguageUI.Maintenance);
                        HelperMethods.ReplaceDocumentText(doc, "<PUBLIC_WITNESSING>", _nwsDataObject.CongregationLanguageUI.PublicWitnessing);
                        HelperMethods.ReplaceDocumentText(doc, "<KEY_PERSON>", _nwsDataObject.CongregationLanguageUI.KeyPerson);
                        HelperMethods.ReplaceDocumentText(doc, "<CONDUCT_FIELD_SERVICE_MEETINGS>", _nwsDataObject.CongregationLanguageUI.ConductFieldServiceMeetings);
                        HelperMethods.ReplaceDocumentText(doc, "<FIELD_SERVICE_PRAYERS>", _nwsDataObject.CongregationLanguageUI.FieldServicePrayers);
                        HelperMethods.ReplaceDocumentText(doc, "<CUSTOM_FIELD_SERVICE>", _nwsDataObject.CongregationSchedule.CustomFSAssignmentName);

                        // The stamp joins the localized Printed label with the current time,
                        // formatted by the DateFormat setting. The time is read when each section
                        // is filled.
                        HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        // Row index within the current section's table. It restarts at 0 for every
                        // group because each group writes into its own table copy.
                        int _pRowCount = 0;

                        foreach (Person person in _tempPersons)
                        {
                            // Progress is advanced before the row is written, so the displayed
                            // value runs one row ahead of the work.
                            _nwsDataObject.WaitingProgressPercent += _percentPerRecord;

                            // Looked up for each person; it resolves to the first table of the
                            // section for the current template copy.
                            Table tableSchedulePaper = doc.Sections[_templateLoadCount].Tables[0] as Table;

                            // Row 0 already exists in the template, so it is filled in place
                            // through each cell's existing first paragraph. The template's first
                            // table is therefore expected to begin with an empty data row, not a
                            // header row.
                            if (_pRowCount == 0)
                            {
                                // Column 0 holds the name; the empty string and false are passed
                                // straight to GetPersonName.
                                tableSchedulePaper.Rows[_pRowCount].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false);


                                // Columns 1 to 22 follow the order of the replacement calls above:
                                // weekend roles in 1 to 7, duties in 8 to 16, maintenance in 17,
                                // then field service roles in 18 to 22. An unset flag leaves its
                                // cell empty.
                                if (person.UseForPublicTalksLocal)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[1].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    // The character is appended after the style is applied, so it
                                    // is drawn in Wingdings as the tick mark.
                                    para1.AppendText("ü");
                                }
                                if (person.UseForPublicTalksAway)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[2].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForWeekendChairman)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[3].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForWatchtowerReader)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[4].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForCustomWeekendAssignment1)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[5].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForCustomWeekendAssignment2)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[6].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForHospitality)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[7].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                // Duty columns start at index 8, so DutyN lands in column N + 7;
                                // for example, Duty9 is column 16.
                                if (person.UseForDuty1)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[8].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty2)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[9].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty3)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[10].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty4)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[11].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty5)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[12].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty6)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[13].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty7)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[14].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty8)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[15].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty9)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[16].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForMaintenance)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[17].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                // Field service flags fill columns 18 to 22. Column 22 is the
                                // highest index written, so the template row needs at least 23
                                // cells.
                                if (person.UseForPublicWitnessing)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[18].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForPublicWitnessingKeyPerson)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[19].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForConductFSGroups)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[20].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                if (person.UseForFSPrayers)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[21].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                // Last column of the row; nothing is written past index 22.
                                if (person.UseForCustomFS)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[22].Paragraphs[0];
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                            }
                            else
                            { 
                                // Every person after the first gets a new row appended at index
                                // _pRowCount. Passing true asks Spire.Doc to copy the format of
                                // the existing last row, so the new row matches row 0's cells.
                                tableSchedulePaper.AddRow(true);
                                // Cells of appended rows are written through AddParagraph instead
                                // of Paragraphs[0], unlike the row 0 branch, so each value goes
                                // into a paragraph created for it.
                                tableSchedulePaper.Rows[_pRowCount].Cells[0].AddParagraph().Text = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false);

                                // The flag-to-column mapping here must stay identical to the row 0
                                // branch; changing a column in only one branch would put ticks
                                // under different headings for the first person and the rest.
                                if (person.UseForPublicTalksLocal)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[1].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForPublicTalksAway)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[2].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForWeekendChairman)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[3].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForWatchtowerReader)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[4].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForCustomWeekendAssignment1)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[5].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForCustomWeekendAssignment2)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[6].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForHospitality)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[7].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty1)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[8].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty2)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[9].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty3)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[10].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty4)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[11].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty5)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[12].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty6)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[13].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty7)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[14].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty8)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[15].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForDuty9)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[16].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForMaintenance)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[17].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                if (person.UseForPublicWitnessing)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[18].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForPublicWitnessingKeyPerson)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[19].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                                if (person.UseForConductFSGroups)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[20].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                if (person.UseForFSPrayers)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[21].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }

                                if (person.UseForCustomFS)
                                {
                                    Paragraph para1 = tableSchedulePaper.Rows[_pRowCount].Cells[22].AddParagraph();
                                    para1.ApplyStyle(ticks.Name);
                                    para1.AppendText("ü");
                                }
                            }

                                // Advanced after both branches, so the second person in a section
                                // goes to row 1, the third to row 2, and so on.
                                _pRowCount++;
                        }
                    }
                }

                // Saving happens once, after all groups, so every section ends up in the same
                // output file.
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
                    // Image output renders only page index 0 as a bitmap and writes it as PNG, so
                    // any later pages of a multi-page report are not in the image.
                    System.Drawing.Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }
                // Releases the document after the chosen format has been written.
                doc.Close();


                return true;

            }
            catch (Exception ex)
            {
                // Any failure, from an unreadable template to a table with too few cells, is
                // passed to ReportException along with the program UI and returned as false.
                // WaitingProgressPercent keeps whatever value it had reached.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
