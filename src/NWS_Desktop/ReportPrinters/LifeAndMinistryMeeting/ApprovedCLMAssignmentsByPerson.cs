/*
 * Builds the approved life-and-ministry assignments report from a Word template. It writes one
 * table row per person, with a tick in each column for the assignment types that person may take,
 * and then a totals row. With separateByGroup set, the template is appended again for each field
 * service group that has people, so each group gets its own section, filled in the same way. Every
 * placeholder is filled from the shared NWSDataObject. That object also receives the progress
 * percentage as each person is written. The finished document is saved as Word, PDF, XPS or a PNG
 * image.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting;

/// <summary>
/// Turns a list of persons into the approved-assignments report; all shared data and UI strings
/// come from the NWSDataObject given to the constructor.
/// </summary>
internal class ApprovedCLMAssignmentsByPerson
{
    /// <summary>
    /// Gives the congregation name, localised labels, date format, field service groups, name
    /// formatting and the progress value this report writes to.
    /// </summary>
    private readonly NWSDataObject _nwsDataObject;

    public ApprovedCLMAssignmentsByPerson(NWSDataObject nwsDataObject)
    {
        _nwsDataObject = nwsDataObject;
    }
    /// <summary>
    /// Returns true once the document is built and the save branch for fileFormat has run, or false
    /// after reporting an exception. A fileFormat outside the four handled values writes no file
    /// but still returns true.
    /// </summary>
    public bool SaveSchedule(List<Person> persons, string filterText, bool separateByGroup, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
    {
        try
        {
            // The progress value is reset and then raised by an equal step per person written. For
            // example, 8 persons give steps of 12.5, reaching 100 after the last one. If persons
            // is empty, the double division gives infinity instead of throwing, and no step is
            // ever added.
            _nwsDataObject.WaitingProgressPercent = 0;
            var progressUpdateValue = 100.0 / persons.Count();

            // This blank document only exists so the two styles can be built. It is replaced by
            // the template when the first non-empty group is found. If every group is empty, this
            // blank document is what gets saved.
            var doc = new Document();

            // Style for names in the added rows. Rows after the first get new paragraphs that
            // would not otherwise carry the template's formatting.
            var namesStyle = new ParagraphStyle(doc) { Name = "namesStyle" };
            namesStyle.CharacterFormat.FontSize = 12f;

            // The character 'ü' in the Wingdings font is drawn as a tick mark, so this style is
            // applied to every tick paragraph before the character is appended.
            var tickStyle = new ParagraphStyle(doc) { Name = "tickStyle" };
            tickStyle.CharacterFormat.FontName = "Wingdings";
            tickStyle.CharacterFormat.FontSize = 12f;
            tickStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            // Without separation there is one pseudo-group, with ID -100 and filterText as its
            // name. It exists only to drive one pass of the loop and to supply the <FILTER> text.
            var groups = new List<FieldServiceGroup> { new FieldServiceGroup { ID = -100, Name = filterText } };

            if (separateByGroup)
            {
                // With separation, each group from the data object, including the unassigned entry
                // this list provides, gets its own pass. People whose FieldServiceGroupID matches
                // none of these IDs are never written.
                groups = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
            }

            // firstDocument decides whether a group loads the template afresh or appends another
            // copy of it. sectionIndex points at the section holding the current group's copy, so
            // both tables are looked up in the right place.
            var firstDocument = true;
            var sectionIndex = 0;

            foreach (var group in groups)
            {
                List<Person> listPersons;

                if (separateByGroup)
                {
                    // Inside a group, people are sorted by FullNameReverse. The unseparated path
                    // keeps the caller's order instead.
                    listPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                }
                else
                {
                    listPersons = persons;
                }

                // Empty groups are skipped before any template copy is added, so they produce no
                // section.
                if (listPersons.Count == 0)
                {
                    continue;
                }

                if (firstDocument)
                {
                    // The styles built earlier are added to the loaded document here. Later
                    // ApplyStyle calls look them up by name in that document.
                    doc = new Document();
                    doc.LoadFromFile(templateFilePath);
                    firstDocument = false;
                    doc.Styles.Add(tickStyle);
                    doc.Styles.Add(namesStyle);
                }
                else
                {
                    // Each later group appends the template again. The index is moved up by one,
                    // so the code relies on each inserted copy adding exactly one section.
                    doc.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    sectionIndex++;
                }

                // The placeholders are filled right after the current copy is added and before its
                // tables are touched. Each copy therefore gets its group's <FILTER> text and the
                // localised column headings.
                doc.ReplaceDocumentText("<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                doc.ReplaceDocumentText("<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.ApprovedCLMAssignmentsByPerson);
                doc.ReplaceDocumentText("<FILTER>", group.Name);
                doc.ReplaceDocumentText("<TREASURES_FROM_GODS_WORD>", _nwsDataObject.CongregationLanguageUI.TreasuresFromGodsWord);
                doc.ReplaceDocumentText("<APPLY_YOURSELF_TO_THE_FIELD_MINISTRY>", _nwsDataObject.CongregationLanguageUI.ApplyYourselfToTheFieldMinistry);
                doc.ReplaceDocumentText("<LIVING_AS_CHRISTIANS>", _nwsDataObject.CongregationLanguageUI.LivingAsChristians);
                doc.ReplaceDocumentText("<CHAIRMAN>", _nwsDataObject.CongregationLanguageUI.Chairman);
                doc.ReplaceDocumentText("<AUX_CLASSROOM_COUNSELOR>", _nwsDataObject.CongregationLanguageUI.AuxiliaryClassroomCounselor);
                doc.ReplaceDocumentText("<PRAYERS>", _nwsDataObject.CongregationLanguageUI.Prayers);
                doc.ReplaceDocumentText("<TREASURES_TALK>", _nwsDataObject.CongregationLanguageUI.TreasuresFromGodsWordShort);
                doc.ReplaceDocumentText("<DIGGING_FOR_SPIRITUAL_GEMS>", _nwsDataObject.CongregationLanguageUI.SpiritualGems);
                doc.ReplaceDocumentText("<BIBLE_READING>", _nwsDataObject.CongregationLanguageUI.BibleReading);
                doc.ReplaceDocumentText("<INITIAL_CALL>", _nwsDataObject.CongregationLanguageUI.StartingAConversation);
                doc.ReplaceDocumentText("<RETURN_VISIT>", _nwsDataObject.CongregationLanguageUI.FollowingUp);
                doc.ReplaceDocumentText("<BIBLE_STUDY>", _nwsDataObject.CongregationLanguageUI.MakingDisciples);
                doc.ReplaceDocumentText("<EXPLAINING>", _nwsDataObject.CongregationLanguageUI.ExplainingYourBeliefs);
                doc.ReplaceDocumentText("<TALK>", _nwsDataObject.CongregationLanguageUI.Talk);
                doc.ReplaceDocumentText("<ASSISTANT>", _nwsDataObject.CongregationLanguageUI.AssistantCLM);
                doc.ReplaceDocumentText("<MAIN_HALL>", _nwsDataObject.CongregationLanguageUI.MainHall);
                doc.ReplaceDocumentText("<AUXILIARY_HALL>", _nwsDataObject.CongregationLanguageUI.AuxiliaryClassroom);
                doc.ReplaceDocumentText("<LIVING_PARTS>", _nwsDataObject.CongregationLanguageUI.LivingParts);
                doc.ReplaceDocumentText("<CBS_CONDUCTOR>", _nwsDataObject.CongregationLanguageUI.CongregationBibleStudyAbbreviation);
                doc.ReplaceDocumentText("<CBS_READER>", _nwsDataObject.CongregationLanguageUI.CongregationBibleStudyAbbreviation + " " + _nwsDataObject.CongregationLanguageUI.Reader);
                doc.ReplaceDocumentText("<TOTALS>", _nwsDataObject.CongregationLanguageUI.Totals);
                // The printed date uses the format from the settings.
                doc.ReplaceDocumentText("<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                Table table;
                var index = 0;

                // Table 0 of the current section is the person grid. Cell 0 holds the name, and
                // cells 1 to 17 hold one tick column each, in the order of the placeholders above.
                foreach (var person in listPersons)
                {
                    _nwsDataObject.WaitingProgressPercent += progressUpdateValue;
                    // The table is fetched again for each person, always from the section of the
                    // current group.
                    table = doc.Sections[sectionIndex].Tables[0] as Table;

                    // The first person goes into the row that already exists in the template. The
                    // text and ticks go into that row's existing first paragraphs, so no row or
                    // paragraph is added.
                    if (index == 0)
                    {
                        table.Rows[index].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false);

                        if (person.UseForChairman)
                        {
                            table.Rows[index].Cells[1].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[1].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForAuxiliaryCounselor)
                        {
                            table.Rows[index].Cells[2].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[2].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForPrayers)
                        {
                            table.Rows[index].Cells[3].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[3].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresTalk)
                        {
                            table.Rows[index].Cells[4].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[4].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresGems)
                        {
                            table.Rows[index].Cells[5].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[5].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresBR)
                        {
                            table.Rows[index].Cells[6].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[6].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyIC)
                        {
                            table.Rows[index].Cells[7].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[7].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyRV)
                        {
                            table.Rows[index].Cells[8].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[8].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyBS)
                        {
                            table.Rows[index].Cells[9].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[9].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyExplaining)
                        {
                            table.Rows[index].Cells[10].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[10].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyStudentTalk)
                        {
                            table.Rows[index].Cells[11].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[11].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyAssistant)
                        {
                            table.Rows[index].Cells[12].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[12].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        // AllowedHall 0 ticks both hall columns, 1 ticks only the main hall (cell
                        // 13), and 2 ticks only the auxiliary hall (cell 14). For example, a
                        // person with AllowedHall 2 gets a tick in cell 14 alone.
                        if (person.AllowedHall == 0 || person.AllowedHall == 1)
                        {
                            table.Rows[index].Cells[13].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[13].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.AllowedHall == 0 || person.AllowedHall == 2)
                        {
                            table.Rows[index].Cells[14].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[14].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForLivingParts)
                        {
                            table.Rows[index].Cells[15].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[15].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForCBS)
                        {
                            table.Rows[index].Cells[16].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[16].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForCBSReader)
                        {
                            table.Rows[index].Cells[17].Paragraphs[0].ApplyStyle(tickStyle.Name);
                            table.Rows[index].Cells[17].Paragraphs[0].AppendText('ü'.ToString());
                        }
                    }
                    else
                    {
                        // Each later person gets a new row copied with the formatting of the
                        // existing rows. The name and ticks are added as new paragraphs, which is
                        // why each one has its style applied explicitly.
                        table.AddRow(true);

                        var name = table.Rows[index].Cells[0].AddParagraph();
                        name.ApplyStyle(namesStyle.Name);
                        name.Text = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false);

                        if (person.UseForChairman)
                        {
                            var tick = table.Rows[index].Cells[1].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForAuxiliaryCounselor)
                        {
                            var tick = table.Rows[index].Cells[2].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForPrayers)
                        {
                            var tick = table.Rows[index].Cells[3].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresTalk)
                        {
                            var tick = table.Rows[index].Cells[4].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresGems)
                        {
                            var tick = table.Rows[index].Cells[5].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresBR)
                        {
                            var tick = table.Rows[index].Cells[6].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyIC)
                        {
                            var tick = table.Rows[index].Cells[7].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyRV)
                        {
                            var tick = table.Rows[index].Cells[8].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyBS)
                        {
                            var tick = table.Rows[index].Cells[9].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyExplaining)
                        {
                            var tick = table.Rows[index].Cells[10].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyStudentTalk)
                        {
                            var tick = table.Rows[index].Cells[11].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyAssistant)
                        {
                            var tick = table.Rows[index].Cells[12].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        // Same hall rule as for the first row: 0 ticks both columns, 1 only cell
                        // 13, 2 only cell 14.
                        if (person.AllowedHall == 0 || person.AllowedHall == 1)
                        {
                            var tick = table.Rows[index].Cells[13].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.AllowedHall == 0 || person.AllowedHall == 2)
                        {
                            var tick = table.Rows[index].Cells[14].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForLivingParts)
                        {
                            var tick = table.Rows[index].Cells[15].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForCBS)
                        {
                            var tick = table.Rows[index].Cells[16].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                        if (person.UseForCBSReader)
                        {
                            var tick = table.Rows[index].Cells[17].AddParagraph();
                            tick.ApplyStyle(tickStyle.Name);
                            tick.AppendText('ü'.ToString());
                        }
                    }

                    // index follows the row just written, so row N always belongs to the Nth
                    // person of the group.
                    index++;
                }

                // Table 1 of the same section holds one row of totals, placed in the same cells 1
                // to 17 as the columns they count. Each count covers only this group's people.
                table = doc.Sections[sectionIndex].Tables[1] as Table;
                table.Rows[0].Cells[1].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForChairman).ToString());
                table.Rows[0].Cells[2].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForAuxiliaryCounselor).ToString());
                table.Rows[0].Cells[3].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForPrayers).ToString());
                table.Rows[0].Cells[4].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForTreasuresTalk).ToString());
                table.Rows[0].Cells[5].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForTreasuresGems).ToString());
                table.Rows[0].Cells[6].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForTreasuresBR).ToString());
                table.Rows[0].Cells[7].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyIC).ToString());
                table.Rows[0].Cells[8].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyRV).ToString());
                table.Rows[0].Cells[9].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyBS).ToString());
                table.Rows[0].Cells[10].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyExplaining).ToString());
                table.Rows[0].Cells[11].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyStudentTalk).ToString());
                table.Rows[0].Cells[12].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForApplyAssistant).ToString());
                // The hall totals differ from the ticks. A person with AllowedHall 1 always counts
                // toward the main hall, but one with AllowedHall 0 counts toward either hall only
                // if CLMStudent is set. For example, of a non-student and a student who both have
                // AllowedHall 0, only the student adds 1 to each hall total.
                table.Rows[0].Cells[13].Paragraphs[0].AppendText(listPersons.Count(x => ((x.CLMStudent && x.AllowedHall == 0) | x.AllowedHall == 1)).ToString());
                table.Rows[0].Cells[14].Paragraphs[0].AppendText(listPersons.Count(x => ((x.CLMStudent && x.AllowedHall == 0) | x.AllowedHall == 2)).ToString());
                table.Rows[0].Cells[15].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForLivingParts).ToString());
                table.Rows[0].Cells[16].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForCBS).ToString());
                table.Rows[0].Cells[17].Paragraphs[0].AppendText(listPersons.Count(x => x.UseForCBSReader).ToString());

                // <COUNT> is filled last, after the group's tables are written, with the number of
                // CLMStudent people in this group followed by the localised label.
                doc.ReplaceDocumentText("<COUNT>", listPersons.Count(x => x.CLMStudent).ToString() + " " + _nwsDataObject.CongregationLanguageUI.CLMStudent);
            }

            // Saving happens once, after all groups, so a separated report ends up in a single
            // file with one section per group.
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
                // Only page index 0 is rendered, as a metafile image, and that image is written
                // out in PNG format. Any later pages are not saved in this format.
                var dps = doc.SaveToImages(0, ImageType.Metafile);
                dps.Save(outputFile, ImageFormat.Png);
            }

            // The document is closed only on the success path, after the chosen save has finished.
            doc.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Any failure, whether loading the template, a missing table or cell, or the save
            // itself, is passed to the shared exception reporter along with the program UI, and
            // the caller gets false.
            HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
            return false;
        }
    }
}
