/*
 * Builds an away-periods report from a Word template with Spire.Doc and saves it in the chosen
 * export format. GenerateAwayReport sorts the queried persons into field service groups, or into
 * one stand-alone group, and orders each group's people, optionally keeping family members
 * together under their family head. It then fills the template's placeholders and its second table
 * with one row per person, listing their away date ranges and, optionally, conflicts. Either every
 * group is appended into one document saved to the given path, or each group is written to its own
 * attachment named after the group overseer. Progress, labels, settings and person data all come
 * from the shared view model.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

/// <summary>
/// The view model arrives through a primary constructor. It is read for lists, labels and settings,
/// and written only through WaitingProgressPercent.
/// </summary>
sealed class AwayReportBuilder(CongregationDataViewModel viewModel)
{
    private readonly CongregationDataViewModel mw = viewModel;

    /// <summary>
    /// Returns whether the run finished, plus the IDs of overseers whose group has at least one
    /// queried person; these IDs are gathered only when UnassignedInternational is true. On an
    /// exception the error is reported to the program UI, and false is returned with the IDs
    /// collected so far.
    /// </summary>
    public (bool successful, List<int> personsAssignedToPerson) GenerateAwayReport(List<Person> QueryResult, bool IncludeConflicts, string UnassignedInternationalText, bool UnassignedInternational, bool OverseerGroup, bool CreateAttachments, bool ShortDateFormat, Enums.NameFormat LanguageOrder, string F99_PATH, string FILE_PATH, Enums.ExportFormat AttachmentType)
    {
        List<int> personsWithAssignments = [];

        try
        {
            mw.WaitingProgressPercent = 0;
            // Each listed person adds this share to the progress value, so a full run reaches
            // about 100; with 4 persons, each row adds 25. An empty QueryResult gives infinity in
            // double division, but no rows are written then.
            double PercentXMore = (100.0 / QueryResult.Count());

            Document doc = new();
            doc.LoadFromFile(F99_PATH);

            // Without UnassignedInternational, all queried persons go into this single group with
            // ID -100, and its name fills the group placeholder.
            List<FieldServiceGroup> FieldServiceGroupObject = [new FieldServiceGroup() { ID = -100, Name = UnassignedInternationalText }];

            if (UnassignedInternational)
            {
                FieldServiceGroupObject = mw.FieldServiceGroupsListWithUnassigned;
            }

            bool firstpass = true;
            int FilesCompiledCount = 0;

            foreach (FieldServiceGroup group in FieldServiceGroupObject)
            {
                List<Person> ReportSelectB = [];

                Person? OverseersInList = null;
                if (UnassignedInternational)
                {
                    // The overseer is looked up in the full person list, not in QueryResult, so an
                    // overseer who is absent from the query still names the attachment and is
                    // returned.
                    OverseersInList = mw.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == group.ID && a.GroupResponsibility == Enums.GroupResponsibilities.Overseer);

                    if (OverseersInList != null && QueryResult.Any(a => a.FieldServiceGroupID == group.ID))
                    {
                        //some over seers are grayed out if away. I need to account for them though
                        personsWithAssignments.Add(OverseersInList.ID);
                    }

                    ReportSelectB = QueryResult.Where(a => a.FieldServiceGroupID == group.ID).OrderBy(a => a.FullNameReverse).ToList();
                }
                else
                {
                    ReportSelectB = QueryResult;
                }

                // Empty groups are skipped before firstpass is cleared, so the first group that
                // actually has persons is the one that starts on the fresh template.
                if (ReportSelectB.Any() == false) continue;

                List<Person> TheSuperList = [];

                // Persons are taken in reversed-name order, and MatchesPersonIDOrID stops anyone
                // already listed from being added again.
                foreach (Person person in ReportSelectB.OrderBy(a => a.FullNameReverseComma))
                {
                    if (TheSuperList.Any(a => person.MatchesPersonIDOrID(a.ID)) == false)
                    {
                        // In OverseerGroup mode a family head is followed at once by the family's
                        // members from this group, ordered by DOB. For example, a member named
                        // Anna who sorts before her head John is skipped when first reached and
                        // added right after John.
                        if (OverseerGroup)
                        {
                            if (person.FamilyHead == true)
                            {
                                TheSuperList.Add(person);

                                foreach (Person DHIG in ReportSelectB.Where(a => a.FamilyID == person.FamilyID).OrderBy(a => a.DOB))
                                {
                                    if (TheSuperList.Any(a => a.MatchesPersonIDOrID(DHIG.ID)) == false)
                                    {
                                        TheSuperList.Add(DHIG);
                                    }
                                }
                            }
                            else
                            {
                                // A non-head is added on their own only when they have no family,
                                // or when their family head isn't in this group's list; otherwise
                                // the head's branch adds them.
                                if (person.FamilyID <= 0)
                                {
                                    TheSuperList.Add(person);
                                }
                                else if (person.FamilyID > 0 && ReportSelectB.Any(a => a.FamilyHead == true && a.FamilyID == person.FamilyID) == false)
                                {
                                    TheSuperList.Add(person);
                                }
                            }
                        }
                        else
                        {
                            TheSuperList.Add(person);
                        }
                    }
                }

                // In attachment mode every group starts from a fresh template at section 0. In
                // combined mode later groups append another copy of the template, so
                // FilesCompiledCount becomes the index of the current group's section.
                if (firstpass || CreateAttachments)
                {
                    doc.LoadFromFile(F99_PATH);
                    FilesCompiledCount = 0;
                    firstpass = false;
                }
                else
                {
                    if (FilesCompiledCount > 0)
                    {
                        doc.InsertTextFromFile(F99_PATH, FileFormat.Docx);
                    }
                }

                // Replacements run over the whole document, but earlier sections no longer contain
                // the placeholders, so only the newly appended copy changes.
                HelperMethods.ReplaceDocumentText(doc, "<<CongregationAwayPeriods>>", mw.CongregationLanguageUI.PersonAwayPeriods);
                HelperMethods.ReplaceDocumentText(doc, "<<CongregationName>>", mw.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<<PrintedBy>>", mw.CongregationLanguageUI.PrintedBy + mw.CongregationLanguageUI.SPACECHAR + mw.CongregationLanguageUI.ProgramName + @", " + DateTime.Now.ToString(mw.Settings.DateFormat));
                HelperMethods.ReplaceDocumentText(doc, "<<FieldServiceGroup>>", group.Name);
                HelperMethods.ReplaceDocumentText(doc, "<<CongregationNameUI2>>", mw.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(doc, "<<Away>>", mw.CongregationLanguageUI.Away);

                //conflicts
                if (IncludeConflicts)
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<Conflicts>>", mw.CongregationLanguageUI.Conflicts);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<Conflicts>>", string.Empty);
                }

                // This is the second table of the current group's section. Row 0 is left as it is,
                // and filling starts at row 1, which the template already provides.
                Table table1 = doc.Sections[FilesCompiledCount].Tables[1] as Table;
                int rowCounter = 1;

                string theFormat = mw.Settings.DateFormat;
                if (ShortDateFormat)
                {
                    theFormat = mw.Settings.ShortDateFormat;
                }

                foreach (Person person in TheSuperList)
                {
                    mw.WaitingProgressPercent += PercentXMore;

                    string text = string.Empty;
                    // Away periods are written one per line in start-date order, each as "from -
                    // to". The trailing newline is trimmed when the text goes into the cell.
                    var y = mw.AwayPeriodsList.Where(a => person.MatchesPersonIDOrID(a.PersonID)).OrderBy(a => a.FromDate);
                    foreach (var awayP in y)
                    {
                        text = text + awayP.FromDate.ToString(theFormat) + " - " + awayP.ToDate.ToString(theFormat) + Environment.NewLine;
                    }

                    // This is computed for every person, and it is written only when
                    // IncludeConflicts is true.
                    string conflicts = HelperMethods.GetPartsBetweenAllAwayDatesText(mw, person);

                    // Row 1 is filled by overwriting its existing first paragraph. Later rows are
                    // appended with AddRow(true), and each of their cells gets a new paragraph.
                    if (rowCounter == 1)
                    {
                        table1.Rows[rowCounter].Cells[0].Paragraphs[0].Text = mw.GetPersonLabel(person.ID, LanguageOrder, false);
                        table1.Rows[rowCounter].Cells[1].Paragraphs[0].Text = text.TrimEnd('\r', '\n');

                        if (IncludeConflicts)
                        {
                            table1.Rows[rowCounter].Cells[2].Paragraphs[0].Text = conflicts.TrimEnd('\r', '\n');
                        }
                    }
                    else
                    {
                        table1.AddRow(true);
                        Paragraph tempPara = table1.Rows[rowCounter].Cells[0].AddParagraph();
                        tempPara.AppendText(mw.GetPersonLabel(person.ID, LanguageOrder, false));

                        tempPara = table1.Rows[rowCounter].Cells[1].AddParagraph();
                        tempPara.AppendText(text.TrimEnd('\r', '\n'));

                        if (IncludeConflicts)
                        {
                            tempPara = table1.Rows[rowCounter].Cells[2].AddParagraph();
                            tempPara.AppendText(conflicts.TrimEnd('\r', '\n'));
                        }
                    }

                    rowCounter += 1;
                }

                // Without conflicts, the third cell is removed from every row, row 0 included, so
                // each template row needs at least three cells.
                if (IncludeConflicts == false)
                {
                    for (int i = 0; i < table1.Rows.Count; i++)
                    {
                        table1.Rows[i].Cells.RemoveAt(2);
                    }
                }

                // A group's file is saved only when an overseer was found, which requires
                // UnassignedInternational. The name joins the overseer ID, the group name and the
                // emergency contact label, is cleaned, and takes the format's extension. The
                // document is closed either way, and the next group reloads the template.
                if (CreateAttachments)
                {
                    if (OverseersInList != null)
                    {
                        string fileName = HelperMethods.CleanFileName(OverseersInList.ID.ToString() + "-" + group.Name + ", " + mw.CongregationLanguageUI.EmergencyContactList) + HelperMethods.GetAttachmentExtension(AttachmentType);
                        FILE_PATH = ProgramConstants.ATTACHMENTS_FOLDER + fileName;

                        if (AttachmentType == Enums.ExportFormat.Word)
                        {
                            doc.SaveToFile(FILE_PATH, FileFormat.Docx);
                        }
                        else if (AttachmentType == Enums.ExportFormat.PDF)
                        {
                            doc.SaveToFile(FILE_PATH, FileFormat.PDF);
                        }
                        else if (AttachmentType == Enums.ExportFormat.RTF)
                        {
                            // The RTF choice is written in RTF format.
                            doc.SaveToFile(FILE_PATH, FileFormat.Rtf);
                        }
                        else if (AttachmentType == Enums.ExportFormat.Image)
                        {
                            // Only page 0 is rendered, and it is saved as a PNG file.
                            Image image = doc.SaveToImages(0, ImageType.Bitmap);
                            image.Save(FILE_PATH, ImageFormat.Png);
                        }
                    }

                    doc.Close();
                }

                // This counts the groups written into doc, and in combined mode it gives the next
                // group's section index.
                FilesCompiledCount += 1;

            }

            // Combined mode saves once, after the loop. If no group had persons, the loaded
            // template is saved with its placeholders untouched.
            if (CreateAttachments == false)
            {
                if (AttachmentType == Enums.ExportFormat.Word)
                {
                    doc.SaveToFile(FILE_PATH, FileFormat.Docx);
                }
                else if (AttachmentType == Enums.ExportFormat.PDF)
                {
                    doc.SaveToFile(FILE_PATH, FileFormat.PDF);
                }
                else if (AttachmentType == Enums.ExportFormat.RTF)
                {
                    doc.SaveToFile(FILE_PATH, FileFormat.Rtf);
                }
                else if (AttachmentType == Enums.ExportFormat.Image)
                {
                    Image image = doc.SaveToImages(0, ImageType.Bitmap);
                    image.Save(FILE_PATH, ImageFormat.Png);
                }

                doc.Close();
            }

            return (true,personsWithAssignments);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, mw.ProgramUI);
        }

        return (false,personsWithAssignments);
    }
}
