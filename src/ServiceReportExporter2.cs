/*
 * Builds a report of which meeting parts each person may be used for: it loads a Word template
 * with Spire.Doc, fills its text tokens with localized labels, and saves the result in the format
 * the caller picks. The one public method treats all people as one group or splits them by field
 * service group, appending one template copy per non-empty group. In each copy it marks each
 * person's allowed parts in the first table and writes per-column totals into the second. The view
 * model supplies labels, groups, settings and name formatting, and receives a progress value as
 * each person is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

internal sealed class ServiceReportExporter2
{
    /// <summary>
    /// Shared view model; the export reads labels, groups, settings and person labels from it at
    /// call time and writes progress back to it.
    /// </summary>
    private readonly CongregationDataViewModel _CLMAssignments;

    /// <summary>
    /// Stores the view model as given; nothing is read from it until an export runs.
    /// </summary>
    public ServiceReportExporter2(CongregationDataViewModel viewModel)
    {
        _CLMAssignments = viewModel;
    }

    /// <summary>
    /// Fills one template copy per group, saves to outputPath and returns true; any exception is
    /// reported through the view model's UI object and turns into a false return. Doc, Docx, PDF
    /// and Rtf each get a matching save call; for Jpeg only the first page is rendered and written.
    /// </summary>
    public bool ExportAssignmentsDocument(List<Person> people, string groupName, bool splitByGroup, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        try
        {
            // Progress restarts at zero and then rises by one step per person written.
            _CLMAssignments.WaitingProgressPercent = 0.0;
            // Step size per person, as a percentage; for example 40 people give 2.5 per person, so
            // progress reaches 100 after the last one when every person is written.
            var lsBy100 = 100.0 / people.Count();
            // This document exists so the two styles below have an owner; it is replaced by the
            // loaded template as soon as the first non-empty group is found. If every group is
            // empty, this blank document is what gets saved.
            var doc = new Document();
            // Style for the name paragraphs added to rows after the first; the first row keeps the
            // template's own formatting.
            var nothingToDoParagraphStyle = new ParagraphStyle(doc);
            nothingToDoParagraphStyle.Name = "nothingToDoParagraphStyle";
            nothingToDoParagraphStyle.CharacterFormat.FontSize = 12.00f;
            // Centered 12-point semibold style, used for the marker in every flag column, not just
            // the chairman column.
            var chairmanParagraphStyle = new ParagraphStyle(doc);
            chairmanParagraphStyle.Name = "chairmanParagraphStyle";
            chairmanParagraphStyle.CharacterFormat.FontName = "Segoe UI Semibold";
            chairmanParagraphStyle.CharacterFormat.FontSize = 12.00f;
            chairmanParagraphStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            // Without splitting there is one pseudo group carrying the caller's group name; its ID
            // of -100 is never compared, because people are not filtered in that case.
            var fsgs = new List<FieldServiceGroup> {new FieldServiceGroup {ID = -100, Name = groupName}};
            if (splitByGroup)
            {
                // With splitting, the groups come from the view model's list, and each group's
                // people are picked by FieldServiceGroupID below.
                fsgs = _CLMAssignments.FieldServiceGroupsListWithUnassigned;
            }
            var firstDoc = true;
            // Index of the section that holds the current group's copy; it assumes each template
            // copy adds exactly one section, so the new copy is always at this index.
            var sectionIndex = 0;
            Image image;
            foreach (var fsg in fsgs)
            {
                var sls2 = new List<Person>();
                if (splitByGroup)
                {
                    // Split groups are sorted by FullNameReverse; the unsplit list keeps the
                    // caller's order.
                    sls2 = people.Where(p => p.FieldServiceGroupID == fsg.ID).OrderBy(p => p.FullNameReverse).ToList();
                }
                else
                {
                    sls2 = people;
                }
                // Empty groups produce no section at all, so neither the template nor sectionIndex
                // advances for them.
                if (sls2.Count == 0)
                {
                    continue;
                }
                if (firstDoc)
                {
                    // The first non-empty group loads the template fresh, and the two styles are
                    // registered on it once, so ApplyStyle can find them by name in every later
                    // section.
                    doc = new Document();
                    doc.LoadFromFile(templatePath);
                    firstDoc = false;
                    doc.Styles.Add(chairmanParagraphStyle);
                    doc.Styles.Add(nothingToDoParagraphStyle);
                }
                else
                {
                    // Later groups append another copy of the template to the same document, which
                    // then gains a new section.
                    doc.InsertTextFromFile(templatePath, FileFormat.Docx);
                    sectionIndex++;
                }
                // Replacement runs over the whole document on each pass; the tokens of earlier
                // sections were already replaced in their own pass, so values such as the group
                // name end up only in the newest copy.
                HelperMethods.ReplaceDocumentText(doc, "[CongregationName]", _CLMAssignments.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "[CoverTitle]", _CLMAssignments.CongregationLanguageUI.ApprovedCLMAssignmentsByPerson);
                HelperMethods.ReplaceDocumentText(doc, "[FSGName]", fsg.Name);
                HelperMethods.ReplaceDocumentText(doc, "[Treasures]", _CLMAssignments.CongregationLanguageUI.TreasuresFromGodsWord);
                HelperMethods.ReplaceDocumentText(doc, "[ApplyField]", _CLMAssignments.CongregationLanguageUI.ApplyYourselfToTheFieldMinistry);
                HelperMethods.ReplaceDocumentText(doc, "[Living]", _CLMAssignments.CongregationLanguageUI.LivingAsChristians);
                HelperMethods.ReplaceDocumentText(doc, "[Chairman]", _CLMAssignments.CongregationLanguageUI.Chairman);
                HelperMethods.ReplaceDocumentText(doc, "[AuxiliaryClassroomCounselor]", _CLMAssignments.CongregationLanguageUI.AuxiliaryClassroomCounselor);
                HelperMethods.ReplaceDocumentText(doc, "[Prayers]", _CLMAssignments.CongregationLanguageUI.Prayers);
                HelperMethods.ReplaceDocumentText(doc, "[TreasuresFromGodsWordTalk]", _CLMAssignments.CongregationLanguageUI.TreasuresFromGodsWordShort);
                HelperMethods.ReplaceDocumentText(doc, "[SpiritualGems]", _CLMAssignments.CongregationLanguageUI.SpiritualGems);
                HelperMethods.ReplaceDocumentText(doc, "[BibleReading]", _CLMAssignments.CongregationLanguageUI.BibleReading);
                HelperMethods.ReplaceDocumentText(doc, "[StartingAConversation]", _CLMAssignments.CongregationLanguageUI.StartingAConversation);
                HelperMethods.ReplaceDocumentText(doc, "[FollowingUp]", _CLMAssignments.CongregationLanguageUI.FollowingUp);
                HelperMethods.ReplaceDocumentText(doc, "[MakingDisciples]", _CLMAssignments.CongregationLanguageUI.MakingDisciples);
                HelperMethods.ReplaceDocumentText(doc, "[ExplainingYourBeliefs]", _CLMAssignments.CongregationLanguageUI.ExplainingYourBeliefs);
                HelperMethods.ReplaceDocumentText(doc, "[TalkStudentOrAssistant]", _CLMAssignments.CongregationLanguageUI.Talk);
                HelperMethods.ReplaceDocumentText(doc, "[AssistantCLMAssignment]", _CLMAssignments.CongregationLanguageUI.AssistantCLM);
                HelperMethods.ReplaceDocumentText(doc, "[MainHall]", _CLMAssignments.CongregationLanguageUI.MainHall);
                HelperMethods.ReplaceDocumentText(doc, "[AuxiliaryClassroom]", _CLMAssignments.CongregationLanguageUI.AuxiliaryClassroom);
                HelperMethods.ReplaceDocumentText(doc, "[LivingAsChristian]", _CLMAssignments.CongregationLanguageUI.LivingParts);
                // The longer token with angle brackets has to be replaced before the plain
                // [BibleStudyAbbreviation] below; done the other way round, its inner token would
                // be consumed first and the abbreviation-plus-reader text would never be written.
                HelperMethods.ReplaceDocumentText(doc, "<[BibleStudyAbbreviation]>", _CLMAssignments.CongregationLanguageUI.CongregationBibleStudyAbbreviation + " " + _CLMAssignments.CongregationLanguageUI.Reader);
                HelperMethods.ReplaceDocumentText(doc, "[BibleStudyAbbreviation]", _CLMAssignments.CongregationLanguageUI.CongregationBibleStudyAbbreviation);
                HelperMethods.ReplaceDocumentText(doc, "[Totals]", _CLMAssignments.CongregationLanguageUI.Totals);
                // The printed stamp uses the current local time, formatted with the date format
                // from the view model's settings.
                HelperMethods.ReplaceDocumentText(doc, "[Printed]", _CLMAssignments.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_CLMAssignments.Settings.DateFormat));


                Table table;
                // Always equal to index; row 0 is the template's existing row and each later
                // person gets a newly added row at the same position.
                var personRow = 0;
                for (var index = 0; index < sls2.Count; index++)
                {
                    var person = sls2[index];
                    _CLMAssignments.WaitingProgressPercent += lsBy100;
                    // The first table of the current section is the per-person grid: column 0
                    // holds the name and columns 1 to 17 each hold one part flag.
                    table = doc.Sections[sectionIndex].Tables[0] as Table;
                    if (personRow == 0)
                    {
                        // The template row already has a paragraph in each cell, so the first
                        // person's text and markers go into those paragraphs rather than new ones.
                        table.Rows[personRow].Cells[0].Paragraphs[0].Text = _CLMAssignments.GetPersonLabel(person.ID, nameFormat, false);
                        if (person.UseForChairman)
                        {
                            table.Rows[personRow].Cells[1].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            // A set flag is shown as the 'ü' character in the centered style; an
                            // unset flag leaves the cell as the template has it.
                            table.Rows[personRow].Cells[1].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForAuxiliaryCounselor)
                        {
                            table.Rows[personRow].Cells[2].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[2].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForPrayers)
                        {
                            table.Rows[personRow].Cells[3].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[3].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresTalk)
                        {
                            table.Rows[personRow].Cells[4].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[4].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresGems)
                        {
                            table.Rows[personRow].Cells[5].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[5].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresBR)
                        {
                            table.Rows[personRow].Cells[6].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[6].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyIC)
                        {
                            table.Rows[personRow].Cells[7].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[7].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyRV)
                        {
                            table.Rows[personRow].Cells[8].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[8].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyBS)
                        {
                            table.Rows[personRow].Cells[9].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[9].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyExplaining)
                        {
                            table.Rows[personRow].Cells[10].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[10].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyStudentTalk)
                        {
                            table.Rows[personRow].Cells[11].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[11].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyAssistant)
                        {
                            table.Rows[personRow].Cells[12].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[12].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        // Columns 13 and 14 depend on both CLMStudent and AllowedHall: 0 marks
                        // both, 1 marks only column 13, 2 marks only column 14. A non-student gets
                        // neither mark.
                        if (person.CLMStudent)
                        {
                            if (person.AllowedHall == 0 || person.AllowedHall == 1)
                            {
                                table.Rows[personRow].Cells[13].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                                table.Rows[personRow].Cells[13].Paragraphs[0].AppendText('ü'.ToString());
                            }
                        }
                        if (person.CLMStudent)
                        {
                            if (person.AllowedHall == 0 || person.AllowedHall == 2)
                            {
                                table.Rows[personRow].Cells[14].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                                table.Rows[personRow].Cells[14].Paragraphs[0].AppendText('ü'.ToString());
                            }
                        }
                        if (person.UseForLivingParts)
                        {
                            table.Rows[personRow].Cells[15].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[15].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForCBS)
                        {
                            table.Rows[personRow].Cells[16].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[16].Paragraphs[0].AppendText('ü'.ToString());
                        }
                        if (person.UseForCBSReader)
                        {
                            table.Rows[personRow].Cells[17].Paragraphs[0].ApplyStyle(chairmanParagraphStyle.Name);
                            table.Rows[personRow].Cells[17].Paragraphs[0].AppendText('ü'.ToString());
                        }
                    }
                    else
                    {
                        // Adds a new row that copies the last row's format; its cells are then
                        // filled with new paragraphs in the two styles.
                        table.AddRow(true);
                        // The name paragraph gets the 12-point style explicitly, because a newly
                        // added paragraph does not pick up the first row's template formatting.
                        var para = table.Rows[personRow].Cells[0].AddParagraph();
                        para.ApplyStyle(nothingToDoParagraphStyle.Name);
                        para.Text = _CLMAssignments.GetPersonLabel(person.ID, nameFormat, false);
                        if (person.UseForChairman)
                        {
                            para = table.Rows[personRow].Cells[1].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForAuxiliaryCounselor)
                        {
                            para = table.Rows[personRow].Cells[2].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForPrayers)
                        {
                            para = table.Rows[personRow].Cells[3].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresTalk)
                        {
                            para = table.Rows[personRow].Cells[4].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresGems)
                        {
                            para = table.Rows[personRow].Cells[5].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForTreasuresBR)
                        {
                            para = table.Rows[personRow].Cells[6].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyIC)
                        {
                            para = table.Rows[personRow].Cells[7].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyRV)
                        {
                            para = table.Rows[personRow].Cells[8].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyBS)
                        {
                            para = table.Rows[personRow].Cells[9].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyExplaining)
                        {
                            para = table.Rows[personRow].Cells[10].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyStudentTalk)
                        {
                            para = table.Rows[personRow].Cells[11].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForApplyAssistant)
                        {
                            para = table.Rows[personRow].Cells[12].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        // Same hall rule as the first row: with AllowedHall 2, for example, only
                        // column 14 gets a marker.
                        if (person.CLMStudent)
                        {
                            if (person.AllowedHall == 0 || person.AllowedHall == 1)
                            {
                                para = table.Rows[personRow].Cells[13].AddParagraph();
                                para.ApplyStyle(chairmanParagraphStyle.Name);
                                para.AppendText('ü'.ToString());
                            }
                        }
                        if (person.CLMStudent)
                        {
                            if (person.AllowedHall == 0 || person.AllowedHall == 2)
                            {
                                para = table.Rows[personRow].Cells[14].AddParagraph();
                                para.ApplyStyle(chairmanParagraphStyle.Name);
                                para.AppendText('ü'.ToString());
                            }
                        }
                        if (person.UseForLivingParts)
                        {
                            para = table.Rows[personRow].Cells[15].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForCBS)
                        {
                            para = table.Rows[personRow].Cells[16].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                        if (person.UseForCBSReader)
                        {
                            para = table.Rows[personRow].Cells[17].AddParagraph();
                            para.ApplyStyle(chairmanParagraphStyle.Name);
                            para.AppendText('ü'.ToString());
                        }
                    }
                    // Moves to the next row index, so the next person is written below this one.
                    personRow++;
                }

                // The second table of the section holds the totals in row 0, with the same column
                // layout as the grid.
                table = doc.Sections[sectionIndex].Tables[1] as Table;

                // Each total uses the same test as the marker for that column, so the number
                // matches the count of markers in that column of the grid above.
                table.Rows[0].Cells[1].Paragraphs[0].AppendText(sls2.Count(p => p.UseForChairman).ToString());
                table.Rows[0].Cells[2].Paragraphs[0].AppendText(sls2.Count(p => p.UseForAuxiliaryCounselor).ToString());
                table.Rows[0].Cells[3].Paragraphs[0].AppendText(sls2.Count(p => p.UseForPrayers).ToString());
                table.Rows[0].Cells[4].Paragraphs[0].AppendText(sls2.Count(p => p.UseForTreasuresTalk).ToString());
                table.Rows[0].Cells[5].Paragraphs[0].AppendText(sls2.Count(p => p.UseForTreasuresGems).ToString());
                table.Rows[0].Cells[6].Paragraphs[0].AppendText(sls2.Count(p => p.UseForTreasuresBR).ToString());
                table.Rows[0].Cells[7].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyIC).ToString());
                table.Rows[0].Cells[8].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyRV).ToString());
                table.Rows[0].Cells[9].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyBS).ToString());
                table.Rows[0].Cells[10].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyExplaining).ToString());
                table.Rows[0].Cells[11].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyStudentTalk).ToString());
                table.Rows[0].Cells[12].Paragraphs[0].AppendText(sls2.Count(p => p.UseForApplyAssistant).ToString());
                // The hall totals repeat the CLMStudent and AllowedHall rule; a student with
                // AllowedHall 0 counts in both column 13 and column 14.
                table.Rows[0].Cells[13].Paragraphs[0].AppendText(sls2.Count(p => p.CLMStudent && (p.AllowedHall == 0 || p.AllowedHall == 1)).ToString());
                table.Rows[0].Cells[14].Paragraphs[0].AppendText(sls2.Count(p => p.CLMStudent && (p.AllowedHall == 0 || p.AllowedHall == 2)).ToString());
                table.Rows[0].Cells[15].Paragraphs[0].AppendText(sls2.Count(p => p.UseForLivingParts).ToString());
                table.Rows[0].Cells[16].Paragraphs[0].AppendText(sls2.Count(p => p.UseForCBS).ToString());
                table.Rows[0].Cells[17].Paragraphs[0].AppendText(sls2.Count(p => p.UseForCBSReader).ToString());
                // This token is filled per group with the count of CLMStudent people plus a
                // localized label; like the header tokens, only the newest copy still has it.
                HelperMethods.ReplaceDocumentText(doc, "[ProgrammedCLMStudents]", sls2.Count(p => p.CLMStudent) + " " + _CLMAssignments.CongregationLanguageUI.CLMStudent);
            }

            // The whole document is saved once, after every group's section has been filled.
            if (exportFormat == ExportFormat.Docx)
            {
                doc.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                doc.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.Doc)
            {
                doc.SaveToFile(outputPath, FileFormat.WordML);
            }
            else if (exportFormat == ExportFormat.Rtf)
            {
                doc.SaveToFile(outputPath, FileFormat.Rtf);
            }
            else if (exportFormat == ExportFormat.Jpeg)
            {
                // Only page 0 is rendered, so for multi-group documents later sections do not
                // appear in the image.
                image = doc.SaveToImages(0, ImageType.Metafile);
                image.Save(outputPath, ImageFormat.Png);
            }
            // Close runs only after a successful save; on an exception control goes straight to
            // the catch block.
            doc.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Failures anywhere in loading, filling or saving end up here; they are reported
            // through the view model's UI object and the caller sees false.
            HelperMethods.ReportException(ex, _CLMAssignments.ProgramUI);
            return false;
        }
    }
}
