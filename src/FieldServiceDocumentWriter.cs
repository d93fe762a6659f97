/*
 * Builds one Word document listing people and the assignments each may take, by filling a Word
 * template with localized labels and marking a table column for every assignment flag a person has
 * set. The people are either handled as one list or split by field service group. Each non-empty
 * group gets its own copy of the template: the first copy is loaded as the document, and later
 * copies are inserted after it. Placeholders are replaced on the whole document after each copy is
 * added. Rows are then written into the table of that copy's section. The finished document is
 * saved as Word, PDF, HTML or a PNG of the first page, and the shared view model's progress value
 * is advanced once per person written.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Spire.Doc;
using Spire.Doc.Documents;
using System.Drawing;

/// <summary>
/// Writes the assignments export using state read from the supplied congregation view model: its
/// congregation, language labels, schedule names, settings, groups, progress value and person
/// labels.
/// </summary>
internal sealed class FieldServiceDocumentWriter
{
    /// <summary>
    /// Source of every label, group list, person label and setting used by the export, and the
    /// object whose WaitingProgressPercent is advanced as rows are written.
    /// </summary>
    private readonly CongregationDataViewModel _mw;
    public FieldServiceDocumentWriter(CongregationDataViewModel mw)
    {
        _mw = mw;
    }

    /// <summary>
    /// Returns true once the file has been written and false if any exception was thrown; the
    /// exception is passed to HelperMethods.ReportException before false is returned. templateText
    /// names the single pseudo-group used when splitFSGroups is false. templatePath must point to a
    /// document whose sections each start with a table holding exactly one row.
    /// </summary>
    public bool ExportAssignmentsDocument(List<Person> personList, string templateText, bool splitFSGroups, NameFormat nameFormat, string templatePath, string newPath, ExportFormat type)
    {
        try
        {
            // Progress restarts at zero and climbs by one equal share per person. For example, 40
            // people give a share of 2.5 per row.
            _mw.WaitingProgressPercent = 0;
            // An empty list makes this positive infinity rather than throwing, because the
            // division is in double arithmetic. The value is then never added, since no person
            // loop runs.
            double add = 100.0 / personList.Count();

            Document doc = new Document();
            // The paragraph style given to every assignment mark: Calibri at size 12, centred. It
            // is applied later by its name, "FontStyle", so it must be registered in the
            // document's Styles before the first ApplyStyle call.
            ParagraphStyle style = new ParagraphStyle(doc);
            style.Name = "FontStyle";
            style.CharacterFormat.FontName = "Calibri";
            style.CharacterFormat.FontSize = 12;
            style.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            // Without splitting, one pseudo-group is used. Its ID is -100 and its name is
            // templateText, and that name is what fills the {CongregationStudentName} placeholder.
            List<FieldServiceGroup> lstGrps = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = templateText } };
            // With splitting, each group in the view model's list, unassigned included, is handled
            // in that list's order. Only people whose FieldServiceGroupID equals a listed group's
            // ID are exported.
            if (splitFSGroups)
                lstGrps = _mw.FieldServiceGroupsListWithUnassigned;

            var isFirst = true;
            var iTableNumber = 0;
            foreach (var fsgroup in lstGrps)
            {
                List<Person> lstPersons = new List<Person>();
                if (splitFSGroups)
                {
                    // People in a group are sorted by FullNameReverse. In the unsplit case, the
                    // caller's order is kept as given.
                    lstPersons = personList.Where(new_person => new_person.FieldServiceGroupID == fsgroup.ID)
                                             .OrderBy(t => t.FullNameReverse)
                                             .ToList();
                }
                else
                {
                    lstPersons = personList;
                }

                // A group with nobody in it adds no template copy. Because of this, section
                // indexes stay in step with the groups that actually produce output.
                if (lstPersons.Count == 0)
                    continue;

                // The first non-empty group replaces the working document with a fresh load of the
                // template. The style is added only here, because every later copy goes into this
                // same document, which already holds the style.
                if (isFirst)
                {
                    doc = new Document();
                    doc.LoadFromFile(templatePath);
                    isFirst = false;
                    doc.Styles.Add(style);
                }
                else
                {
                    // Later groups append another copy of the template. iTableNumber tracks it as
                    // the next section, so the code relies on each inserted copy adding exactly
                    // one section.
                    doc.InsertTextFromFile(templatePath, FileFormat.Docx);
                    iTableNumber++;
                }

                //Update template document
                HelperMethods.ReplaceDocumentText(doc, "{CongregationName)", _mw.Congregation.Name);
                // The replacements run over the whole document, but earlier copies already had
                // their placeholders replaced. So in practice only the newly added copy is filled,
                // and each copy keeps its own group name in {CongregationStudentName}.
                HelperMethods.ReplaceDocumentText(doc, "{ApprovedAssignmentsAndDuties}", _mw.CongregationLanguageUI.ApprovedAssignmentsAndDutiesByPerson);
                HelperMethods.ReplaceDocumentText(doc, "{CongregationStudentName}", fsgroup.Name);

                        // These labels come from the language strings and head the template's
                        // column groups and columns. Each is replaced only where the template
                        // contains the exact placeholder text.
                        HelperMethods.ReplaceDocumentText(doc, "{WeekendMeeting}", _mw.CongregationLanguageUI.WeekendMeeting);
                        HelperMethods.ReplaceDocumentText(doc, "{Duties}", _mw.CongregationLanguageUI.Duties);
                        HelperMethods.ReplaceDocumentText(doc, "{FieldService}", _mw.CongregationLanguageUI.FieldService);
                        HelperMethods.ReplaceDocumentText(doc, "{Other}", _mw.CongregationLanguageUI.Other);

                        HelperMethods.ReplaceDocumentText(doc, "{LocalPublicSpeaker}", _mw.CongregationLanguageUI.LocalPublicSpeaker);
                        HelperMethods.ReplaceDocumentText(doc, "{AwayPublicSpeaker}", _mw.CongregationLanguageUI.AwayPublicSpeaker);
                        HelperMethods.ReplaceDocumentText(doc, "{Chairman}", _mw.CongregationLanguageUI.Chairman);
                        HelperMethods.ReplaceDocumentText(doc, "{WatchtowerReader}", _mw.CongregationLanguageUI.WatchtowerReader);
                        // The two custom weekend assignment names, and the nine duty names below,
                        // come from the schedule settings rather than the language strings, so the
                        // template shows the names the congregation configured.
                        HelperMethods.ReplaceDocumentText(doc, "{CustomWeekendAssignment1)", _mw.CongregationSchedule.CustomWeekendAssignment1);
                        HelperMethods.ReplaceDocumentText(doc, "{CustomWeekendAssignment2)", _mw.CongregationSchedule.CustomWeekendAssignment2);

                        HelperMethods.ReplaceDocumentText(doc, "{Hospitality)", _mw.CongregationLanguageUI.Hospitality);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty1}", _mw.CongregationSchedule.Duty1Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty2}", _mw.CongregationSchedule.Duty2Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty3}", _mw.CongregationSchedule.Duty3Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty4}", _mw.CongregationSchedule.Duty4Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty5}", _mw.CongregationSchedule.Duty5Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty6}", _mw.CongregationSchedule.Duty6Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty7}", _mw.CongregationSchedule.Duty7Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty8}", _mw.CongregationSchedule.Duty8Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Duty9}", _mw.CongregationSchedule.Duty9Name);
                        HelperMethods.ReplaceDocumentText(doc, "{Maintenance)", _mw.CongregationLanguageUI.Maintenance);

                HelperMethods.ReplaceDocumentText(doc, "{PublicWitnessing}", _mw.CongregationLanguageUI.PublicWitnessing);
                HelperMethods.ReplaceDocumentText(doc, "{KeyPerson}", _mw.CongregationLanguageUI.KeyPerson);
                HelperMethods.ReplaceDocumentText(doc, "{ConductFieldServiceMeetings}", _mw.CongregationLanguageUI.ConductFieldServiceMeetings);
                HelperMethods.ReplaceDocumentText(doc, "{FieldServicePrayers}", _mw.CongregationLanguageUI.FieldServicePrayers);

                // The custom field service assignment's name also comes from the schedule
                // settings.
                HelperMethods.ReplaceDocumentText(doc, "{CustomFS)", _mw.CongregationSchedule.CustomFSAssignmentName);

                // The printed stamp joins the localized "Printed" label, a space, and the current
                // local date formatted with the user's chosen date format.
                HelperMethods.ReplaceDocumentText(doc, "{DatePrinted}", _mw.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_mw.Settings.DateFormat));
                // The row index restarts at zero for every group, because each group writes into
                // the table of its own section.
                var iRow = 0;
                foreach (var person in lstPersons)
                {
                    // The progress value is advanced before the row is written, so it reflects
                    // people started rather than people finished.
                    _mw.WaitingProgressPercent += add;

                    // The first table of the current group's section is used. For a first group
                    // with two people and a second group with three, rows go into
                    // Sections[0].Tables[0] and then into Sections[1].Tables[0].
                    var table = doc.Sections[iTableNumber].Tables[0] as Spire.Doc.Table;
                    // The first person reuses the template's existing single row. Everyone after
                    // that gets a newly added row.
                    if (iRow == 0)
                    {
                        // Column 0 always receives the person's label built by the view model in
                        // the chosen name format. This overwrites the text of the cell's first
                        // paragraph.
                        table.Rows[iRow].Cells[0].Paragraphs[0].Text = _mw.GetPersonLabel(person.ID, nameFormat, false);
                                // Columns 1 through 22 follow a fixed order matching the
                                // template's columns: local and away talks, chairman, reader, two
                                // custom weekend assignments, hospitality, duties 1 to 9,
                                // maintenance, public witnessing, key person, conducting groups,
                                // prayers and custom field service. A set flag appends the
                                // character 0xFC in the shared style. For example, a person who is
                                // chairman and does duty 3 gets marks in cells 3 and 10 only.
                                if (person.UseForPublicTalksLocal)
                                {
                                    // The style is applied before the text is appended, so the
                                    // mark takes Calibri 12 centred. Cells whose flag is false are
                                    // left exactly as the template had them.
                                    table.Rows[iRow].Cells[1].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[1].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForPublicTalksAway)
                                {
                                    table.Rows[iRow].Cells[2].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[2].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForWeekendChairman)
                                {
                                    table.Rows[iRow].Cells[3].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[3].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForWatchtowerReader)
                                {
                                    table.Rows[iRow].Cells[4].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[4].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomWeekendAssignment1)
                                {
                                    table.Rows[iRow].Cells[5].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[5].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomWeekendAssignment2)
                                {
                                    table.Rows[iRow].Cells[6].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[6].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForHospitality)
                                {
                                    table.Rows[iRow].Cells[7].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[7].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                // The nine duty flags map in order onto cells 8 to 16.
                                if (person.UseForDuty1)
                                {
                                    table.Rows[iRow].Cells[8].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[8].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty2)
                                {
                                    table.Rows[iRow].Cells[9].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[9].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty3)
                                {
                                    table.Rows[iRow].Cells[10].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[10].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty4)
                                {
                                    table.Rows[iRow].Cells[11].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[11].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty5)
                                {
                                    table.Rows[iRow].Cells[12].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[12].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty6)
                                {
                                    table.Rows[iRow].Cells[13].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[13].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty7)
                                {
                                    table.Rows[iRow].Cells[14].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[14].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty8)
                                {
                                    table.Rows[iRow].Cells[15].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[15].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty9)
                                {
                                    table.Rows[iRow].Cells[16].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[16].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForMaintenance)
                                {
                                    table.Rows[iRow].Cells[17].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[17].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                // The flags for public witnessing, key person, conducting groups,
                                // prayers and custom field service fill the last five cells, 18 to
                                // 22. So the template's table needs at least 23 cells per row.
                                if (person.UseForPublicWitnessing)
                                {
                                    table.Rows[iRow].Cells[18].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[18].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForPublicWitnessingKeyPerson)
                                {
                                    table.Rows[iRow].Cells[19].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[19].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForConductFSGroups)
                                {
                                    table.Rows[iRow].Cells[20].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[20].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForFSPrayers)
                                {
                                    table.Rows[iRow].Cells[21].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[21].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomFS)
                                {
                                    table.Rows[iRow].Cells[22].Paragraphs[0].ApplyStyle(style.Name);
                                    table.Rows[iRow].Cells[22].Paragraphs[0].AppendText(((char)0xFC).ToString());
                                }
                            }
                            else
                            {
                                // AddRow(true) appends a row that copies the existing row's
                                // format. Rows[iRow] then points at that new row only because the
                                // template table started with exactly one row and one row is added
                                // per person after the first.
                                table.AddRow(true);
                                // A new paragraph is added in each cell of the copied row, instead
                                // of writing into Paragraphs[0] as the first row does. The name
                                // and any marks go into these added paragraphs.
                                var paragraph = table.Rows[iRow].Cells[0].AddParagraph();
                                paragraph.Text = _mw.GetPersonLabel(person.ID, nameFormat, false);

                                // The same flag-to-cell mapping as the first row is used here,
                                // with each mark written into a freshly added paragraph that gets
                                // the shared style.
                                if (person.UseForPublicTalksLocal)
                                {
                                    paragraph = table.Rows[iRow].Cells[1].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForPublicTalksAway)
                                {
                                    paragraph = table.Rows[iRow].Cells[2].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForWeekendChairman)
                                {
                                    paragraph = table.Rows[iRow].Cells[3].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForWatchtowerReader)
                                {
                                    paragraph = table.Rows[iRow].Cells[4].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomWeekendAssignment1)
                                {
                                    paragraph = table.Rows[iRow].Cells[5].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomWeekendAssignment2)
                                {
                                    paragraph = table.Rows[iRow].Cells[6].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForHospitality)
                                {
                                    paragraph = table.Rows[iRow].Cells[7].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty1)
                                {
                                    paragraph = table.Rows[iRow].Cells[8].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty2)
                                {
                                    paragraph = table.Rows[iRow].Cells[9].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty3)
                                {
                                    paragraph = table.Rows[iRow].Cells[10].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty4)
                                {
                                    paragraph = table.Rows[iRow].Cells[11].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty5)
                                {
                                    paragraph = table.Rows[iRow].Cells[12].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty6)
                                {
                                    paragraph = table.Rows[iRow].Cells[13].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty7)
                                {
                                    paragraph = table.Rows[iRow].Cells[14].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty8)
                                {
                                    paragraph = table.Rows[iRow].Cells[15].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForDuty9)
                                {
                                    paragraph = table.Rows[iRow].Cells[16].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForMaintenance)
                                {
                                    paragraph = table.Rows[iRow].Cells[17].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForPublicWitnessing)
                                {
                                    paragraph = table.Rows[iRow].Cells[18].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForPublicWitnessingKeyPerson)
                                {
                                    paragraph = table.Rows[iRow].Cells[19].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForConductFSGroups)
                                {
                                    paragraph = table.Rows[iRow].Cells[20].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForFSPrayers)
                                {
                                    paragraph = table.Rows[iRow].Cells[21].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }

                                if (person.UseForCustomFS)
                                {
                                    paragraph = table.Rows[iRow].Cells[22].AddParagraph();
                                    paragraph.ApplyStyle(style.Name);
                                    paragraph.AppendText(((char)0xFC).ToString());
                                }
                            }

                            // The row index advances for every person written, whether the row was
                            // reused or newly added. That keeps Rows[iRow] aligned with the next
                            // AddRow.
                            iRow++;
                }
            }

            // The save happens once, after every group has been written, so all groups end up in a
            // single output file at newPath.
            switch (type)
            {
                case ExportFormat.Word:
                    doc.SaveToFile(newPath, FileFormat.Docx);
                    break;
                case ExportFormat.PDF:
                    doc.SaveToFile(newPath, FileFormat.PDF);
                    break;
                case ExportFormat.Html:
                    doc.SaveToFile(newPath, FileFormat.Html);
                    break;
                case ExportFormat.Image:
                    // The image option renders only page 0 as a bitmap, so any later pages are not
                    // included in the image.
                    Image bitmap = doc.SaveToImages(0, ImageType.Bitmap);
                    // The rendered page is written to newPath in PNG encoding.
                    bitmap.Save(newPath, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                // Any other format value writes no file, yet the method still returns true.
                default:
                    break;
            }

            // Close runs only on the success path. If an exception is thrown earlier, control
            // jumps to the catch without reaching this call.
            doc.Close();

            return true;
        }
        catch (Exception ex)
        {
            // Any failure, whether loading the template, indexing a section, table, row or cell,
            // or saving, ends up here. The exception is handed to the view model's program UI for
            // reporting instead of being rethrown.
            HelperMethods.ReportException(ex, _mw.ProgramUI);
            return false;
        }
    }
}
