/*
 * Produces the territories-assigned report. It takes every assignment that has an assigned date
 * and no completed date, groups the assignments by field service group, and fills one copy of the
 * Word template per group. In combined mode each group is appended to one document as a new
 * section, and the document is saved once at the end. In individual mode each group gets a fresh
 * document, saved as an attachment file named after the group's overseer. SaveSchedule returns a
 * success flag and the keys of the overseers it found, and reports failures through
 * HelperMethods.ReportException.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class TerritoriesAssignedPrinter
    {
        /// <summary>
        /// Supplies the assignments, persons, groups, territories, labels and settings; set once in
        /// the constructor.
        /// </summary>
        private readonly NWSDataObject _brilevioDataObject;
        public TerritoriesAssignedPrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// The returned list holds one "congregationID-overseerID" entry for each group that has
        /// open assignments and an overseer, in either mode. On failure it holds the entries
        /// collected before the error.
        /// </summary>
        public (bool success, List<string> oversersDownloaded) SaveSchedule(bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile,
            ReportFileFormats fileFormat)
        {
            List<string> oversersDownloaded = new List<string>();

            try
            {
                // Resets the shared progress value at the start of the run.
                _brilevioDataObject.WaitingProgressPercent = 0;

                Document document = new Document();
                // Only open assignments are kept: an assignment with a completed date, or without
                // an assigned date, never appears in the report.
                List<TerritoryAssignment> territoryAssignments = _brilevioDataObject.TerritoryAssignmentsList.Where(x => (x.DateAssigned.HasValue && !x.DateCompleted.HasValue)).ToList();

                if (territoryAssignments.Count == 0)
                {
                    // The dialog is built and shown through the application dispatcher, so it runs
                    // on the UI thread even when this method is called from another thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CustomErrorSmallView customErrorSmallView = new CustomErrorSmallView("No Assigned Territories", "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customErrorSmallView.ShowDialog();
                    });

                    return (false, oversersDownloaded);
                }

                // docNeedsToBeCreated makes the first group with assignments load the template
                // fresh; istrt is the index of the section being filled for the current group.
                bool docNeedsToBeCreated = true;
                int istrt = 0;

                foreach (FieldServiceGroup fieldServiceGroup in _brilevioDataObject.FieldServiceGroupsListWithUnassigned)
                {
                    // An assignment belongs to the group when its publisher is a member, or when
                    // it was assigned directly to that group. The > 0 check stops assignments with
                    // no group ID from matching a group whose ID is 0.
                    List<TerritoryAssignment> groupTerritoryAssignments = territoryAssignments.Where(x => _brilevioDataObject.PersonsList.Any(y => y.ID == x.PublisherID && y.FieldServiceGroupID == fieldServiceGroup.ID)
                        || (x.FieldServiceGroupID > 0 && x.FieldServiceGroupID == fieldServiceGroup.ID)).ToList();

                    if (groupTerritoryAssignments.Count > 0)
                    {

                        // Only the first person marked Overseer in the group is used, both for the
                        // returned key and for the individual file name.
                        Person overseer = _brilevioDataObject.PersonsList.FirstOrDefault(x => x.FieldServiceGroupID == fieldServiceGroup.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (overseer != null)
                            oversersDownloaded.Add(_brilevioDataObject.Congregation.ID + "-" + overseer.ID);


                        // In individual mode every group loads a fresh template and istrt stays 0;
                        // in combined mode only the first group does.
                        if (docNeedsToBeCreated || sendIndividually)
                        {
                            //if it needs to be created or each assigned group gets sent as an individual email then we following
                            //operations should be performed
                            document = new Document();
                            document.LoadFromFile(templateFilePath);
                            istrt = 0;
                            docNeedsToBeCreated = false;
                        }
                        else //if we are adding the template file to the docment
                        {
                            // Inserting the template again appends its content after the existing
                            // sections. Incrementing istrt assumes each insert adds exactly one
                            // section, so with three groups in combined mode their tables are read
                            // from sections 0, 1 and 2.
                            document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                            istrt++;
                        }

                        // Replacement runs over the whole document, but earlier copies already had
                        // their placeholders replaced, so only the newest copy changes; this is
                        // how each section gets its own group name.
                        document.ReplaceDocumentText("<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                        document.ReplaceDocumentText("<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.TerritoriesAssigned);
                        document.ReplaceDocumentText("<GROUP_NAME>", fieldServiceGroup.Name);
                        document.ReplaceDocumentText("<TERRITORY>", _brilevioDataObject.CongregationLanguageUI.Territory);
                        document.ReplaceDocumentText("<TYPE>", _brilevioDataObject.CongregationLanguageUI.Type);
                        document.ReplaceDocumentText("<AREA>", _brilevioDataObject.CongregationLanguageUI.Area);
                        document.ReplaceDocumentText("<ASSIGNED_TO>", _brilevioDataObject.CongregationLanguageUI.AssignedTo);
                        document.ReplaceDocumentText("<DATE_ASSIGNED>", _brilevioDataObject.CongregationLanguageUI.DateAssigned);
                        document.ReplaceDocumentText("<EXPIRY_DATE>", _brilevioDataObject.CongregationLanguageUI.DueDate);
                        document.ReplaceDocumentText("<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                        // The second table of this group's section holds the rows; row 0 is the
                        // header and row 1 is the template's first data row.
                        Table table = (Table)document.Sections[istrt].Tables[1];

                        int i = 1;

                        foreach (TerritoryAssignment territoryAssignment in groupTerritoryAssignments.OrderBy(x => _brilevioDataObject.GetTerritoryDateAssigned(x.ID, true)))
                        {
                            Territory territory = _brilevioDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryAssignment.TerritoryID);
                            // Assignments whose territory is not in the list are skipped without
                            // advancing i, so the rows stay contiguous.
                            if (territory != null)
                            {
                                string territoryCodeAndName = _brilevioDataObject.GetTerritoryCodeAndName(territoryAssignment.TerritoryID, null);
                                string area = _brilevioDataObject.GetTerritoryAreaName(territory.AreaID);
                                DateTime? dateAssigned = _brilevioDataObject.GetTerritoryDateAssigned(territoryAssignment.TerritoryID, true);
                                string publisher = "";
                                // The assignee text is chosen in this order: the named publisher,
                                // then the field service group, then the public speaker
                                // congregation when both IDs are zero.
                                if (territoryAssignment.PublisherID != 0)
                                    publisher = _brilevioDataObject.GetPersonName(territoryAssignment.PublisherID, nameFormat, "", false);
                                else if (territoryAssignment.FieldServiceGroupID != 0)
                                    publisher = _brilevioDataObject.GetFieldServiceGroupName(territoryAssignment.FieldServiceGroupID);
                                else
                                    publisher = _brilevioDataObject.GetPublicSpeakerCongregationName(territoryAssignment.PublicSpeakerCongregationID, null);

                                // Row 1 already exists in the template, so the first paragraph in
                                // each of its cells is written directly; later rows are appended
                                // and get new centered paragraphs.
                                if (i == 1)
                                {
                                    ((TableCell)table.Rows[i].Cells[0]).Paragraphs[0].Text = territoryCodeAndName;
                                    ((TableCell)table.Rows[i].Cells[1]).Paragraphs[0].Text = _brilevioDataObject.CongregationLanguageUI.TerritoryTypes.ElementAtOrDefault((int)territory.Type);
                                    ((TableCell)table.Rows[i].Cells[2]).Paragraphs[0].Text = area;
                                    ((TableCell)table.Rows[i].Cells[3]).Paragraphs[0].Text = publisher;

                                    //Date Assigned
                                    if (dateAssigned.HasValue)
                                    {
                                        ((TableCell)table.Rows[i].Cells[4]).Paragraphs[0].Text = dateAssigned.Value.ToString(_brilevioDataObject.Settings.ShortDateFormat);

                                        //Overdue
                                        DateTime dateDue = dateAssigned.Value.Date.AddMonths(_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod);
                                        // The due date is the assigned date's day plus
                                        // TerritoriesOverduePeriod months: with a period of 4, day
                                        // 10 of month 1 becomes day 10 of month 5, and AddMonths
                                        // clamps day 31 to the last day of a shorter month. The
                                        // text is appended as its own range so that it can be
                                        // colored separately.
                                        TextRange cell =
                                            ((TableCell)table.Rows[i].Cells[5]).Paragraphs[0].AppendText(dateDue
                                                .ToString(_brilevioDataObject.Settings.ShortDateFormat));

                                        // Both sides are date-only, so an assignment counts as
                                        // overdue from its due day onward and that date is colored
                                        // red.
                                        if (DateTime.Now.Date >= dateDue)
                                        {
                                            cell.CharacterFormat.TextColor = System.Drawing.Color.Red;
                                        }
                                    }
                                }
                                else
                                {
                                    // AddRow(true) appends row i, and each of its cells is given a
                                    // new centered paragraph before text is appended.
                                    table.AddRow(true);
                                    Paragraph paragraph =
                                        ((TableCell)table.Rows[i].Cells[0]).AddParagraph();
                                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;

                                    TextRange cell =
                                        paragraph.AppendText(territoryCodeAndName);

                                    paragraph =
                                        ((TableCell)table.Rows[i].Cells[1]).AddParagraph();
                                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                                    // The type text is the localized label at the enum's integer
                                    // index; ElementAtOrDefault returns null instead of throwing
                                    // when the index is out of range.
                                    cell =
                                        paragraph.AppendText(_brilevioDataObject.CongregationLanguageUI.TerritoryTypes.ElementAtOrDefault((int)territory.Type));

                                    paragraph =
                                        ((TableCell)table.Rows[i].Cells[2]).AddParagraph();
                                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                                    cell =
                                        paragraph.AppendText(area);

                                    paragraph =
                                        ((TableCell)table.Rows[i].Cells[3]).AddParagraph();
                                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;

                                    cell =
                                        paragraph.AppendText(publisher);

                                    // The date-assigned paragraph is added even when there is no
                                    // date, which leaves that cell blank; the due-date cell gets a
                                    // paragraph only when a date exists.
                                    paragraph =
                                        ((TableCell)table.Rows[i].Cells[4]).AddParagraph();
                                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;


                                    //Date Assigned                    
                                    if (dateAssigned.HasValue)
                                    {
                                        cell =
                                            paragraph.AppendText(dateAssigned.Value.ToString(_brilevioDataObject.Settings.ShortDateFormat));

                                        //Overdue
                                        DateTime dateDue = dateAssigned.Value.Date.AddMonths(_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod);

                                        paragraph =
                                            ((TableCell)table.Rows[i].Cells[5]).AddParagraph();
                                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                                        cell =
                                            paragraph.AppendText(dateDue
                                                .ToString(_brilevioDataObject.Settings.ShortDateFormat));

                                        if (DateTime.Now.Date >= dateDue)
                                        {
                                            cell.CharacterFormat.TextColor = System.Drawing.Color.Red;
                                        }
                                    }
                                }

                                // i counts the table rows written for this group and starts again
                                // at 1 for each group.
                                i++;
                            }

                        }

                        if (sendIndividually)
                        {
                            if (overseer != null)
                            {
                                // The outputFile parameter is replaced by a path in the
                                // attachments folder, built from the overseer's ID, the group
                                // name, a localized label and the extension for the chosen format.
                                // A group without an overseer is closed without being written.
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + overseer.ID + "_" + fieldServiceGroup.Name + " " + _brilevioDataObject.CongregationLanguageUI.NWPAppPersons;

                                outputFile += HelperMethods.GetAttachmentExtension(fileFormat);

                                if (fileFormat == ReportFileFormats.Word)
                                    document.SaveToFile(outputFile, FileFormat.Docx);
                                else if (fileFormat == ReportFileFormats.PDF)
                                    document.SaveToFile(outputFile, FileFormat.PDF);
                                else if (fileFormat == ReportFileFormats.XPS)
                                    document.SaveToFile(outputFile, FileFormat.XPS);
                                else if (fileFormat == ReportFileFormats.Image)
                                    document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                            }

                            document.Close();
                        }
                    }
                }

                // Combined mode writes the multi-section document once, to the caller's
                // outputFile; image output keeps only the first rendered page, saved as a PNG.
                if (!sendIndividually)
                {
                    if (fileFormat == ReportFileFormats.Word)
                        document.SaveToFile(outputFile, FileFormat.Docx);
                    else if (fileFormat == ReportFileFormats.PDF)
                        document.SaveToFile(outputFile, FileFormat.PDF);
                    else if (fileFormat == ReportFileFormats.XPS)
                        document.SaveToFile(outputFile, FileFormat.XPS);
                    else if (fileFormat == ReportFileFormats.Image)
                        document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);

                    document.Close();
                }


                return (true, oversersDownloaded);
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the user interface and turned into a false result
                // instead of being thrown.
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return (false, oversersDownloaded);
            }
        }
    }
}
