/*
 * Fills a Word template with a table of persons and the date each was last visited, then saves it
 * as Word, PDF, XPS or a PNG image of the first page. Persons are printed either as one block
 * headed by the filter text, or split by field service group. When split, each group's overseer is
 * recorded as "congregationID-overseerID"; for example, congregation 12 and overseer 345 give
 * "12-345". In combined mode, every non-empty group appends a fresh copy of the template to one
 * document, which is saved once at the end. In individual mode, the template is reloaded for each
 * group and each copy is saved to the attachments folder under the overseer's ID.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class LastVisitedPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        public LastVisitedPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns success along with the overseer keys collected. On any exception, the error is
        /// reported and false is returned with the keys gathered so far. The outputFile argument
        /// only matters in combined mode, because individual mode builds its own paths.
        /// </summary>
        public (bool success, List<string> personsWithPart) Save(List<Person> persons, string filterText, bool separateByGroup, bool sendIndividually, bool shortDateFormat, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            var personsWithPart = new List<string>();
            try
            {
                // create the document and load the template
                var templateDocument = new Document();
                // If every group turns out empty, nothing replaces this copy's placeholders, and
                // combined mode saves the template just as it was loaded.
                templateDocument.LoadFromFile(templateFilePath);

                // Without grouping, a single pseudo-group with ID -100 carries the filter text
                // into <FILTER>. Its ID is never matched against persons, because the group filter
                // only runs when separating.
                var groups = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = filterText } };
                if (separateByGroup)
                {
                    groups = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
                }

                var firstGroup = true;
                var nI = 0;
                foreach (var group in groups)
                {
                    List<Person> groupPersons = new List<Person>();
                    Person overseer = null;

                    if (separateByGroup)
                    {
                        // The overseer is recorded before the empty-group check, so it is listed
                        // even when none of the given persons belongs to that group.
                        overseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (overseer != null)
                        {
                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + overseer.ID);
                        }
                        groupPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        groupPersons = persons;
                    }
                    // Empty groups are skipped before the document is touched, so they neither add
                    // a section nor advance nI.
                    if (groupPersons.Count == 0)
                    {
                        continue;
                    }

                    List<Person> tempPersons = new List<Person>();
                    // A person may appear more than once in the input; only the first occurrence
                    // of each ID is kept, in FullNameReverseComma order.
                    foreach (var person in groupPersons.OrderBy(x => x.FullNameReverseComma))
                    {
                        //ensure duplicates are not in the list
                        if (!tempPersons.Any(x => x.ID == person.ID))
                        {
                            tempPersons.Add(person);
                        }
                    }

                    // nI is the index of the section being filled. A reload resets it to 0; in
                    // combined mode each later group instead appends another copy of the template.
                    // The table is then read from Sections[nI], so the code relies on each
                    // appended copy becoming the next section.
                    if (firstGroup || sendIndividually)
                    {
                        templateDocument.LoadFromFile(templateFilePath);
                        nI = 0;
                        firstGroup = false;
                    }
                    else if (nI != 0)
                    {
                        templateDocument.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }

                    // Replacement runs over the whole document, but earlier copies have already
                    // had their placeholders replaced, so only the newly added copy changes.
                    HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.LastVisited);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.PrintedBy + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.ProgramName + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                    HelperMethods.ReplaceDocumentText(templateDocument, "<FILTER>", group.Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                    HelperMethods.ReplaceDocumentText(templateDocument, "<SPIRITUAL_NOTES>", _nwsDataObject.CongregationLanguageUI.SpiritualNotes);

                    // The second table of the current section holds the person rows: row 0 is the
                    // header and row 1 is the template's data row.
                    var table = templateDocument.Sections[nI].Tables[1] as Table;

                    var currentTableRow = 1;
                    foreach (var person in tempPersons)
                    {
                        // A person with no visit date gets an empty date cell.
                        var dileDisplay = person.DateLastVisited.HasValue ? person.DateLastVisited.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) : "";
                        // Row 1 already exists with a paragraph in each cell, so it is
                        // overwritten. Every later person gets a new row whose cells receive new
                        // paragraphs.
                        if (currentTableRow == 1)
                        {
                            table.Rows[currentTableRow].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                            table.Rows[currentTableRow].Cells[1].Paragraphs[0].Text = dileDisplay;
                            table.Rows[currentTableRow].Cells[2].Paragraphs[0].Text = person.NotesSpiritual;
                        }
                        else
                        {
                            table.AddRow();
                            table.Rows[currentTableRow].Cells[0].AddParagraph().Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                            table.Rows[currentTableRow].Cells[1].AddParagraph().Text = dileDisplay;
                            table.Rows[currentTableRow].Cells[2].AddParagraph().Text = person.NotesSpiritual;
                        }

                        currentTableRow++;
                    }

                    if (sendIndividually)
                    {
                        // An individual file is written only when the group has an overseer, and
                        // the overseer's ID prefixes the file name. Groups without one are built
                        // and then discarded. Since no overseer is looked up when separateByGroup
                        // is false, that combination saves nothing.
                        if (overseer != null)
                        {
                            var outName = overseer.ID + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.LastVisited;
                            outName = HelperMethods.CleanFileName(outName); // remove invalid characters
                            var fileName = outName + HelperMethods.GetAttachmentExtension(fileFormat);
                            // outputFile is replaced for each group, so the caller's path is not
                            // used in this mode.
                            outputFile = ProgramConstants.ATTACHMENTS_FOLDER + fileName;


                            if (fileFormat == ReportFileFormats.Word)
                            {
                                templateDocument.SaveToFile(outputFile, FileFormat.Docx); //Word2013|2010|2007 format
                            }
                            else if (fileFormat == ReportFileFormats.PDF)
                            {
                                templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                            }
                            else if (fileFormat == ReportFileFormats.XPS)
                            {
                                templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                            }
                            else if (fileFormat == ReportFileFormats.Image)
                            {
                                // Only the first page is rendered for the image format.
                                var docImage = templateDocument.SaveToImages(0, ImageType.Metafile);
                                docImage.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                        // The next group begins by reloading the template, so this closed document
                        // is reopened before it is written to again.
                        templateDocument.Close();
                    }
                    nI++;
                }
                if (!sendIndividually)
                {
                    //Save the document
                    if (fileFormat == ReportFileFormats.Word)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.Docx); //Word2013|2010|2007 format
                    }
                    else if (fileFormat == ReportFileFormats.PDF)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ReportFileFormats.XPS)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ReportFileFormats.Image)
                    {
                        var docImage = templateDocument.SaveToImages(0, ImageType.Metafile);
                        docImage.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    templateDocument.Close();
                }
                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
    }
}
