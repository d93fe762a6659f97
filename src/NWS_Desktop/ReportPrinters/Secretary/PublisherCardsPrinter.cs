// The report screen names this printer without its namespace.
global using FieldServiceReportExporter = NWS_Desktop.ReportPrinters.Secretary.FieldServiceReportExporter;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Builds S-21 publisher record cards as Word documents from templates, filling placeholders
    /// and tick boxes with Spire.Doc. The two public Generate methods write one file per card into
    /// a working folder and then merge or convert them. The card methods report failures through
    /// ReportException and return false with an empty name, so callers check the name before using
    /// a file.
    /// </summary>
    internal class FieldServiceReportExporter
    {
        /// <summary>
        /// Source of every value written to the cards: people, reports, templates, localized labels
        /// and settings. Each method also pushes progress to it through WaitingProgressPercent.
        /// </summary>
        private readonly CongregationDataViewModel _brilevioDataObject;
        /// <summary>
        /// IDs of the people whose card was saved. CreatePublisherCard adds to it only after a
        /// successful save. Both public methods replace it with a new list at the start, so it only
        /// holds results of the current call, and GeneratePersonDocuments returns it.
        /// </summary>
        private List<int> personsWithParts;
        /// <summary>
        /// Non-greedy pattern that matches one angle-bracket placeholder at a time, such as
        /// "&lt;YEAR2&gt;". Passing it to doc.Replace with an empty string clears every placeholder
        /// that no value filled.
        /// </summary>
        readonly Regex regex = new Regex("<.*?>");
        /// <summary>
        /// Holds the path of the last card saved by CreatePublisherCard, overwritten on each call.
        /// CreateOverviewPage declares its own local with the same name and does not touch this
        /// field.
        /// </summary>
        string fileName = "";

        // Constructor, collect data from dependency
        public FieldServiceReportExporter(CongregationDataViewModel brilevioDataObject)
        {
            // Every later call reads and writes through this reference, so it must be set before
            // any export method runs.
            _brilevioDataObject = brilevioDataObject;
        }

        // Create the publisher cards
        public (bool DidItWork, List<int> PersonsWithParts) GeneratePersonDocuments(List<Models.Person> persons, List<Models.Year> years, UI_Objects.Enums.NameFormat nameFormat, bool combineInto1File, string templateFilePath, string outputFolder, UI_Objects.Enums.ExportFormat fileFormat)
        {
            // Reset here so the returned list only names people from this call.
            personsWithParts = new List<int>();
            // Sorted ascending so years.First() and years.Last() give the earliest and latest year
            // for the file name, and each year fills the template's year slots in order.
            years = years.OrderBy(x => x.Number).ToList();

            // Any exception not caught inside CreatePublisherCard, for example while merging or
            // converting, lands in the catch below and the method returns false.
            try
            {
                // Setup variables
                string attachmentToReturn = "";
                // Label used only in the output folder name: one name, two names joined by a
                // space, or the congregation name with a publisher count.
                string textToInsert = "";

                // An empty list does not match here or at the two-person check, so it takes the
                // many-persons branch and gets a count of 0.
                if (persons.Count == 1) // Single person
                {
                    // The boolean passed to GetPersonLabel is false in every call in this class.
                    textToInsert = _brilevioDataObject.GetPersonLabel(persons.FirstOrDefault().ID, nameFormat, false);
                }
                else if (persons.Count == 2) // Two persons
                {
                    // With exactly two people, the first and last entries are the two people.
                    textToInsert = _brilevioDataObject.GetPersonLabel(persons.FirstOrDefault().ID, nameFormat, false) + " " + _brilevioDataObject.GetPersonLabel(persons.LastOrDefault().ID, nameFormat, false);
                }
                else // Many persons
                {
                    // For example, five people give the congregation name followed by " (5", the
                    // localized space and the Publishers label, and then ")".
                    textToInsert = _brilevioDataObject.Congregation.Name + " (" + persons.Count().ToString() + _brilevioDataObject.CongregationLanguageUI.SPACECHAR + _brilevioDataObject.CongregationLanguageUI.Publishers + ")";
                }

                // Save to Word doc
                string writePath = outputFolder + Path.DirectorySeparatorChar + @"S-21 " + Helpers.HelperMethods.CleanFileName(textToInsert) + " (" + DateTime.Now.ToString("yyyy MMMM") + ")" + Path.DirectorySeparatorChar;
                // Paths of the cards that saved successfully, in input order. The first entry
                // becomes the base document for merging.
                var partsToCombineFiles = new List<string>();

                // Save the publisher parts
                _brilevioDataObject.WaitingProgressPercent = 0; var increment = 100.0 / persons.Count();
                // Overwritten by each card, so after the loop it only reflects the last person.
                bool success = false;
                // Every card is always written as a .docx into writePath. Conversion to PDF or
                // merging happens afterwards.
                for (int i = 0; i < persons.Count; i++)
                {
                    (success, attachmentToReturn) = CreatePublisherCard(persons[i], years, nameFormat, templateFilePath, writePath, fileFormat);
                    // A failed card returns false and "", so it is left out of the merge list
                    // instead of being loaded later.
                    if (success && !string.IsNullOrWhiteSpace(attachmentToReturn))
                    {
                        // Only files that really exist on disk are queued, which keeps the later
                        // Document loads from failing on an empty path.
                        partsToCombineFiles.Add(attachmentToReturn);
                    }
                    // increment is 100 divided by the number of people, so the bar reaches about
                    // 100 after the last card.
                    _brilevioDataObject.WaitingProgressPercent += increment;
                }

                // Combine the publisher parts into one
                if (partsToCombineFiles.Count > 0)
                {
                    // The progress bar restarts for the merge phase and reuses the same per-person
                    // increment.
                    _brilevioDataObject.WaitingProgressPercent = 0;
                    // The first card is loaded as the base document. The loop below starts at
                    // index 1, so card 0 is never appended to itself.
                    Spire.Doc.Document combinedDocument = new Document(partsToCombineFiles[0]);

                    // Load files and combine partsToCombine into one
                    for (int i = 1; i < partsToCombineFiles.Count; i++)
                    {
                        // When combining, the other cards are appended in order. When not
                        // combining and the format is PDF, each card from index 1 on is converted
                        // to its own PDF. When not combining and the format is Word, the loop
                        // changes nothing and the .docx cards stay as they are.
                        if (combineInto1File)
                        {
                            // Appends the whole content of the card file to the base document, so
                            // the merged file lists people in the same order as the input.
                            combinedDocument.InsertTextFromFile(partsToCombineFiles[i], FileFormat.Docx);
                        }
                        else if (fileFormat == UI_Objects.Enums.ExportFormat.PDF)
                        {
                            // The card is reloaded by itself so that its PDF holds only that
                            // person.
                            Document doc = new Document(partsToCombineFiles[i]);
                            // The PDF path is the card path with ".docx" replaced by ".pdf".
                            // Replace works on the whole path string, not only on the extension.
                            doc.SaveToFile(partsToCombineFiles[i].Replace(".docx", ".pdf"), FileFormat.PDF);
                        }

                        // Runs once per appended or converted file. In the Word case without
                        // combining it still runs, even though nothing else happens.
                        _brilevioDataObject.WaitingProgressPercent += increment;
                    }

                    // Save combined document
                    string combinedFile = writePath + DateTime.Now.ToString("yyyy MMMM") + " " + Helpers.HelperMethods.CleanFileName(_brilevioDataObject.Congregation.Name) + " S-21" + Helpers.HelperMethods.GetAttachmentExtension(fileFormat);
                    // These three branches use the same base document in different ways. With
                    // combining, it is saved as one merged .docx or PDF. Without combining, card 0
                    // is still unmerged, so in the PDF case it is converted to its own PDF here.
                    // In the Word case without combining, nothing is saved.
                    if (combineInto1File && fileFormat == UI_Objects.Enums.ExportFormat.Word)
                    {
                        // Saved as Word, so the merged file uses the .docx extension.
                        combinedDocument.SaveToFile(combinedFile, FileFormat.Docx);
                    }
                    else if (combineInto1File && fileFormat == UI_Objects.Enums.ExportFormat.PDF)
                    {
                        // Same merged content as the Word branch, but written as PDF.
                        combinedDocument.SaveToFile(combinedFile, FileFormat.PDF);
                    }
                    else if (fileFormat == UI_Objects.Enums.ExportFormat.PDF)
                    {
                        // Without combining, the loop above converted only cards 1 and later, so
                        // card 0 needs its own conversion here.
                        combinedDocument.SaveToFile(partsToCombineFiles[0].Replace(".docx", ".pdf"), FileFormat.PDF);
                    }

                    // Clean up individual parts
                    if (combineInto1File || fileFormat == UI_Objects.Enums.ExportFormat.PDF)
                        foreach (string item in partsToCombineFiles) { if (File.Exists(item)) { File.Delete(item); } };
                }

                // Reports the result of the last person only. Earlier failures are reported only
                // through ReportException inside CreatePublisherCard.
                return (success, personsWithParts);
            }
            catch (Exception e)
            {
                // The exception is shown to the user through the program UI. The partial list of
                // saved people is still returned.
                Helpers.HelperMethods.ReportException(e, _brilevioDataObject.ProgramUI);
                // Any cards written before the failure stay on disk, and their IDs are in
                // personsWithParts.
                return (false, personsWithParts);
            }
        }

        //save publisher cargs for CO
        public bool GenerateCongregationDocuments(UI_Objects.Enums.NameFormat nameFormat, bool combineInto1File, string templateFilePath, string outputFolder, UI_Objects.Enums.ExportFormat fileFormat)
        {
            // Most failures anywhere in the build, such as a missing table or file, end in the
            // catch at the bottom and return false.
            try
            {
                // Reset so that a previous export does not leave IDs behind.
                personsWithParts = new List<int>();

                // Setup variables
                string attachmentToReturn = "";
                // Working folder for every file written in this method. It is named from the
                // current year and month and the cleaned congregation name.
                string writePath = outputFolder + Path.DirectorySeparatorChar + "S-21 " + DateTime.Now.ToString("yyyy MMMM") + " " + Helpers.HelperMethods.CleanFileName(_brilevioDataObject.Congregation.Name) + " S-21" + Path.DirectorySeparatorChar;
                // Collects the finished section files in output order: pioneers, each service
                // group, inactive people, then the three totals pages. The last stage merges or
                // converts them in this order.
                var attachements = new List<string>();
                // Scratch list for one section: the overview page first, then that section's
                // cards. It is cleared after each section is merged.
                var attachments = new List<string>();
                // Reassigned by every page created. Its final value is the one returned.
                bool success = false;
                // The overview template must match the card template's paper size. The size is
                // taken from the card template path.
                var pageSize = "A4";

                // Case-sensitive test: only a path containing "Letter" switches to Letter size.
                // Any other path keeps A4.
                if (templateFilePath.Contains("Letter"))
                {
                    pageSize = "Letter";
                }

                //Overview template
                var overviewTemplate = _brilevioDataObject.Templates.FirstOrDefault(x => x.Type == "S21OverviewPage" && x.Name.Contains(pageSize));

                // Without an overview page no section can be built, so the method shows a dialog
                // and stops before writing anything.
                if (overviewTemplate == null)
                {
                    // The dialog takes the window title as its first argument and an empty second
                    // string.
                    var errorWindow = new Views.OtherViews.CustomErrorSmallView("S21Overview Template Missing", "")
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    };

                    // Modal: the export stays blocked until the user closes the dialog.
                    errorWindow.ShowDialog();
                    // Returns before any file or folder is created.
                    return false;
                }

                // Months
                var years = new List<Models.Year>();

                // From month 10 on, the two years are the current year and the next. Before month
                // 10, they are the previous year and the current one. For example, in month 11 of
                // year Y the cards cover Y and Y+1.
                if (DateTime.Now.Month >= 10)
                {
                    years.Add(new Models.Year { Number = DateTime.Now.Year });
                    years.Add(new Models.Year { Number = DateTime.Now.Year + 1 });
                }
                else
                {
                    years.Add(new Models.Year { Number = DateTime.Now.Year - 1 });
                    years.Add(new Models.Year { Number = DateTime.Now.Year });
                }

                // Save the publisher cards
                _brilevioDataObject.WaitingProgressPercent = 0; var increment = 100.0 / _brilevioDataObject.PersonsListHere.Count();

                //Regulars
                var personsRegualr = _brilevioDataObject.PersonsListHere.Where(x => x.Active &&
                                                                                     (
                                                                                      x.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.RegularPioneer ||
                                                                                      x.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.SpecialPioneer ||
                                                                                      x.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.FieldMissionary)
                                                                              )
                .OrderBy(x => x.FullNameReverse).ToList();

                (success, attachmentToReturn) = CreateOverviewPage(_brilevioDataObject.CongregationLanguageUI.RegularPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.SpecialPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.FieldMissionaries, personsRegualr, nameFormat, overviewTemplate.FilePath, writePath);
                // The overview page is added first so it becomes the base document of this
                // section's merge. The pioneer list is filtered to active people with regular,
                // special or field-missionary status, and sorted by FullNameReverse.
                attachments.Add(attachmentToReturn);

                // Progress is advanced before each card, by a step based on the whole
                // PersonsListHere count, not only the people in this section.
                foreach (var person in personsRegualr)
                {
                    _brilevioDataObject.WaitingProgressPercent += increment;
                    (success, attachmentToReturn) = CreatePublisherCard(person, years, nameFormat, templateFilePath, writePath, fileFormat);
                    // Failed cards are skipped, so the section holds only saved files.
                    if (success && !string.IsNullOrWhiteSpace(attachmentToReturn))
                    {
                        attachments.Add(attachmentToReturn);
                    }
                }

                //combine page 1
                var card1Name = writePath + _brilevioDataObject.CongregationLanguageUI.Active + " (1) " + _brilevioDataObject.CongregationLanguageUI.RegularPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.SpecialPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.FieldMissionaries + ".docx";

                // The overview entry is added whether it succeeded or not, so this list always has
                // at least one item at this point.
                if (attachments.Count > 0)
                {
                    // The base is the overview page, so the merged section opens with the overview
                    // table and the cards follow it.
                    Spire.Doc.Document combinedDocument = new Document(attachments[0]);

                    //Foreach person save the person and add the file name to the combineation file
                    for (int i = 1; i < attachments.Count; i++)
                    {
                        // Cards are appended in name order, the same order as the rows of the
                        // overview table.
                        combinedDocument.InsertTextFromFile(attachments[i], FileFormat.Docx);
                    }

                    //Save the combined file
                    combinedDocument.SaveToFile(card1Name, FileFormat.Docx);
                    // Only the merged section file goes into the final list. The parts are deleted
                    // next.
                    attachements.Add(card1Name);

                    //Delete Parts
                    foreach (string item in attachments) { File.Delete(item); };

                    // Emptied so the next section starts with its own overview page at index 0.
                    attachments.Clear();
                }

                //Each group get person cards as they are
                foreach (var group in _brilevioDataObject.FieldServiceGroupsListWithUnassigned)
                {
                    // Group cards go to active people whose Privilege is not No, whose pioneer
                    // status is auxiliary or none, and whose FieldServiceGroupID matches this
                    // group. Pioneers were already handled in the first section, so they are not
                    // repeated here.
                    var personsFS = _brilevioDataObject.PersonsListHere.Where(x => x.Active &&
                                                                                      x.Privilege != UI_Objects.Enums.Privilege.No &&
                                                                                      (x.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.AuxiliaryPioneer || x.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.No) &&
                                                                                      x.FieldServiceGroupID == group.ID
                                                                               )
                    .OrderBy(x => x.FullNameReverse).ToList();

                    // A group with no matching people produces no overview page and no section
                    // file.
                    if (personsFS.Count() > 0)
                    {
                        (success, attachmentToReturn) = CreateOverviewPage(group.Name, personsFS, nameFormat, overviewTemplate.FilePath, writePath);
                        // As in the pioneer section, this section's overview page is at index 0.
                        attachments.Add(attachmentToReturn);

                        // Each person in the group gets one card, in FullNameReverse order.
                        foreach (var person in personsFS)
                        {
                            // Uses the same shared increment as the pioneer section.
                            _brilevioDataObject.WaitingProgressPercent += increment;
                            (success, attachmentToReturn) = CreatePublisherCard(person, years, nameFormat, templateFilePath, writePath, fileFormat);
                            // Only cards that saved are merged.
                            if (success && !string.IsNullOrWhiteSpace(attachmentToReturn))
                            {
                                attachments.Add(attachmentToReturn);
                            }

                        }
                        // Save to Word doc
                        var card2Name = writePath + _brilevioDataObject.CongregationLanguageUI.Active + " (2) " + Helpers.HelperMethods.CleanFileName(group.Name) + ".docx";

                        // The group's overview page is the base document of its merged file.
                        Spire.Doc.Document combinedDocument = new Document(attachments[0]);

                        //Foreach person save the person and add the file name to the combineation file
                        for (int i = 1; i < attachments.Count; i++)
                        {
                            // The group's cards are appended in order after the overview page.
                            combinedDocument.InsertTextFromFile(attachments[i], FileFormat.Docx);
                        }

                        //Save the combined file
                        combinedDocument.SaveToFile(card2Name, FileFormat.Docx);
                        // The group files are added to the final list in the order of
                        // FieldServiceGroupsListWithUnassigned.
                        attachements.Add(card2Name);

                        //Delete Parts
                        foreach (string item in attachments) { File.Delete(item); };

                        // Emptied so the next group starts with a fresh list.
                        attachments.Clear();
                    }

                }

                //Each person get their seprate
                //Inactive
                var personsInActive = _brilevioDataObject.PersonsListHere.Where(x => !x.Active && x.Privilege != UI_Objects.Enums.Privilege.No)
                .OrderBy(x => x.FullNameReverse).ToList();

                (success, attachmentToReturn) = CreateOverviewPage(_brilevioDataObject.CongregationLanguageUI.Inactive, personsInActive, nameFormat, overviewTemplate.FilePath, writePath);
                // Inactive people are those not Active whose Privilege is not No, in any group.
                // The overview page is created even when this list is empty, so this section is
                // always written.
                attachments.Add(attachmentToReturn);

                // Cards for inactive people, in name order.
                foreach (var person in personsInActive)
                {
                    // Advances by the shared increment.
                    _brilevioDataObject.WaitingProgressPercent += increment;
                    (success, attachmentToReturn) = CreatePublisherCard(person, years, nameFormat, templateFilePath, writePath, fileFormat);
                    // Failed cards are skipped.
                    if (success && !string.IsNullOrWhiteSpace(attachmentToReturn))
                    {
                        attachments.Add(attachmentToReturn);
                    }
                }

                // Save to Word doc
                var card3Name = writePath + _brilevioDataObject.CongregationLanguageUI.Inactive + ".docx";

                // Index 0 here is the inactive overview page just added.
                Spire.Doc.Document combinedDocument2 = new Document(attachments[0]);

                //Foreach person save the person and add the file name to the combineation file
                for (int i = 1; i < attachments.Count; i++)
                {
                    // The inactive cards follow the overview page.
                    combinedDocument2.InsertTextFromFile(attachments[i], FileFormat.Docx);
                }

                //Save the combined file
                combinedDocument2.SaveToFile(card3Name, FileFormat.Docx);
                // The inactive section always comes after all the group sections.
                attachements.Add(card3Name);

                //Delete Parts
                foreach (string item in attachments) { File.Delete(item); };
                // Cleared after the parts are deleted.
                attachments.Clear();

                // File names of the three totals pages. They are written into the same working
                // folder.
                var totalPageAttachments = new List<string>();
                (success, totalPageAttachments) = CreateTotalsPublisherCards(years, templateFilePath, writePath);
                // The totals pages come last in the final order. This also sets success, so the
                // method's result reflects the totals step.
                attachements.AddRange(totalPageAttachments);

                // With Word output and no combining, this block is skipped, and the merged section
                // files stay in writePath as the result.
                if (fileFormat == UI_Objects.Enums.ExportFormat.PDF || combineInto1File)
                {
                    // Progress restarts for the merge or conversion pass.
                    _brilevioDataObject.WaitingProgressPercent = 0;

                    // The first section file, which is the pioneers section, becomes the base
                    // document.
                    Spire.Doc.Document combinedDocument = new Document(attachements[0]);

                    //Foreach person save the person and add the file name to the combineation file
                    for (int i = 1; i < attachements.Count; i++)
                    {
                        // Increment progress bar
                        _brilevioDataObject.WaitingProgressPercent += 100.0 / attachements.Count();

                        // When combining, every later section is appended to one document. When
                        // not combining, the output is PDF here, so each later section is
                        // converted to its own PDF file.
                        if (combineInto1File)
                        {
                            // Appends the whole section file to the base document, in the final
                            // order.
                            combinedDocument.InsertTextFromFile(attachements[i], FileFormat.Docx);
                        }
                        else
                        {
                            // Reloaded by itself so the PDF holds only that section.
                            Document doc = new Document(attachements[i]);
                            // The PDF takes the .docx path with ".docx" replaced.
                            doc.SaveToFile(attachements[i].Replace(".docx", ".pdf"), FileFormat.PDF);
                        }

                    }

                    // Save combined document
                    string combinedFile = writePath + DateTime.Now.ToString("yyyy MMMM") + " " + Helpers.HelperMethods.CleanFileName(_brilevioDataObject.Congregation.Name) + " S-21" + Helpers.HelperMethods.GetAttachmentExtension(fileFormat);
                    if (combineInto1File && fileFormat == UI_Objects.Enums.ExportFormat.Word)
                    {
                        // Single merged Word file holding every section.
                        combinedDocument.SaveToFile(combinedFile, FileFormat.Docx);
                    }
                    else if (combineInto1File && fileFormat == UI_Objects.Enums.ExportFormat.PDF)
                    {
                        // Single merged PDF file holding every section.
                        combinedDocument.SaveToFile(combinedFile, FileFormat.PDF);
                    }
                    else
                    {
                        // This branch is only reached without combining, which means PDF output.
                        // It converts the first section, which the loop above skipped.
                        combinedDocument.SaveToFile(attachements[0].Replace(".docx", ".pdf"), FileFormat.PDF);
                    }

                    //Delete parts
                    foreach (string item in attachements) { File.Delete(item); };

                }

                //Return
                return success;
            }
            catch (Exception e)
            {
                // The exception is shown through the program UI.
                Helpers.HelperMethods.ReportException(e, _brilevioDataObject.ProgramUI);
                // Files already written stay in the working folder.
                return false;
            }
        }

        // Create a single publisher card
        private (bool DidItWork, string FileName) CreatePublisherCard(Models.Person person, List<Models.Year> years, UI_Objects.Enums.NameFormat nameFormat, string templateFilePath, string outputFolder, UI_Objects.Enums.ExportFormat fileFormat)
        {
            // Any failure here is reported and returned as (false, ""). Callers do not see the
            // exception.
            try
            {
                // Load document from template
                Spire.Doc.Document doc = new Document();
                // Each call loads a fresh copy of the template, so values from one person never
                // reach another person's card.
                doc.LoadFromFile(templateFilePath);

                // Add style to document
                ParagraphStyle tickStyle = new ParagraphStyle(doc);
                // The style is given a name so ApplyStyle can refer to it later. Every tick-box
                // character below is styled with it so it renders in Wingdings.
                tickStyle.Name = "tickStyle";
                tickStyle.CharacterFormat.FontName = "Wingdings";
                tickStyle.CharacterFormat.FontSize = 14;
                // The style must be added to the document before ApplyStyle can find it by name.
                doc.Styles.Add(tickStyle);

                // Setup variables>
                Table table; string name = _brilevioDataObject.GetPersonLabel(person.ID, nameFormat, false); int section = 0; int xCount = 1;
                // Insert values
                foreach (var f in years)
                {
                    // Each template copy holds two years, in slots 1 and 2. For the third year and
                    // any later odd year, another copy of the template is appended. Its sections
                    // follow the ones already in use, and section was advanced at the end of the
                    // previous pair.
                    if (f != years.First() && xCount == 1) { doc.InsertTextFromFile(templateFilePath, FileFormat.Docx); }
                    // Header values are filled once per template copy. ReplaceDocumentText works
                    // on the whole document, but placeholders in earlier copies were already
                    // cleared by the regex, so only the new copy is affected.
                    if (xCount == 1)
                    {
                        // When the name is blank, <PERSON_NAME> is left in place and cleared later
                        // by the regex.
                        if (!string.IsNullOrWhiteSpace(name))
                            Helpers.HelperMethods.ReplaceDocumentText(doc, @"<PERSON_NAME>", name);
                        // Dates use the Settings.DateFormat pattern. A missing date leaves its
                        // placeholder to be cleared by the regex.
                        if (person.DOB != null)
                            Helpers.HelperMethods.ReplaceDocumentText(doc, @"<PERSON_DATE_OF_BIRTH>", person.DOB.Value.ToString(_brilevioDataObject.Settings.DateFormat));
                        if (person.DateOfBaptism != null)
                            Helpers.HelperMethods.ReplaceDocumentText(doc, @"<PERSON_DATE_OF_BAPTISM>", person.DateOfBaptism.Value.ToString(_brilevioDataObject.Settings.DateFormat));

                        // Gender
                        table = doc.Sections[section].Tables[0] as Table;
                        // Table 0 of the current section has paired cells at row 1, columns 2 and
                        // 4. Gender decides which cell gets 0x00FE and which gets 0x00A8. Any
                        // gender other than Male takes the second arrangement.
                        if (person.Gender == UI_Objects.Enums.Gender.Male)
                        {
                            (table[1, 2].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                            (table[1, 4].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        else
                        {
                            (table[1, 2].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[1, 4].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        // Without this style the characters would show in the cell's normal font.
                        table[1, 2].Paragraphs[0].ApplyStyle(tickStyle.Name);
                        table[1, 4].Paragraphs[0].ApplyStyle(tickStyle.Name);


                        // Row 2 of table 0 works the same way. The two characters swap depending
                        // on Anointed.
                        if (!person.Anointed)
                        {
                            (table[2, 2].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                            (table[2, 4].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        else
                        {
                            (table[2, 2].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[2, 4].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        // Both cells of row 2 get the Wingdings style.
                        table[2, 2].Paragraphs[0].ApplyStyle(tickStyle.Name);
                        table[2, 4].Paragraphs[0].ApplyStyle(tickStyle.Name);

                        // Table 1 row 0 holds privilege in columns 0 and 2, and pioneer status in
                        // columns 4, 6 and 8.
                        table = doc.Sections[section].Tables[1] as Table;
                        // E puts 0x00FE in column 0, MS puts it in column 2, and any other
                        // privilege gives 0x00A8 in both columns.
                        if (person.Privilege == UI_Objects.Enums.Privilege.E)
                        {
                            (table[0, 0].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                            (table[0, 2].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        else if (person.Privilege == UI_Objects.Enums.Privilege.MS)
                        {
                            (table[0, 0].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 2].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        else
                        {
                            (table[0, 0].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 2].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        // Styles the two privilege cells.
                        table[0, 0].Paragraphs[0].ApplyStyle(tickStyle.Name);
                        table[0, 2].Paragraphs[0].ApplyStyle(tickStyle.Name);

                        // The matching status cell gets 0x00FE and the other two get 0x00A8. Any
                        // other status, including auxiliary, gives 0x00A8 in all three.
                        if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.RegularPioneer)
                        {
                            if (person.InfirmRP)
                            {
                                // Each status has its own infirm placeholder, all driven by
                                // InfirmRP. Placeholders that are not used are cleared by the
                                // regex later.
                                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<INFIRM_RP>", _brilevioDataObject.CongregationLanguageUI.InfirmPioneer.ToUpper());
                            }

                            (table[0, 4].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                            (table[0, 6].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 8].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        else if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.SpecialPioneer)
                        {
                            // The same InfirmRP flag fills the special-pioneer variant.
                            if (person.InfirmRP)
                            {
                                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<INFIRM_SP>", _brilevioDataObject.CongregationLanguageUI.InfirmPioneer.ToUpper());
                            }
                            (table[0, 4].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 6].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                            (table[0, 8].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        else if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.FieldMissionary)
                        {
                            // The same InfirmRP flag fills the field-missionary variant.
                            if (person.InfirmRP)
                            {
                                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<INFIRM_FM>", _brilevioDataObject.CongregationLanguageUI.InfirmPioneer.ToUpper());
                            }
                            (table[0, 4].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 6].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 8].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        else
                        {
                            (table[0, 4].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 6].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                            (table[0, 8].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        // Styles all three status cells.
                        table[0, 4].Paragraphs[0].ApplyStyle(tickStyle.Name);
                        table[0, 6].Paragraphs[0].ApplyStyle(tickStyle.Name);
                        table[0, 8].Paragraphs[0].ApplyStyle(tickStyle.Name);
                    }

                    //S-21 CRITERIA FIX
                    int yearNumber = f.Number;
                    // Called once per year. After the first call the label placeholders in this
                    // copy are already replaced, so later calls only affect a newly appended copy.
                    AddPublisherCardTitles(doc);

                    // Picks this person's reports dated from the first of September of
                    // yearNumber−1 through the first of August of yearNumber, which are the twelve
                    // monthly entries of one service year.
                    var publisherRecords = _brilevioDataObject.PublisherReportsList.Where(x => x.PersonID ==
                                                                                         person.ID && x.Date >=
                                                                                         new DateTime(yearNumber - 1, 9, 1) && x.Date <=
                                                                                         new DateTime(yearNumber, 8, 1))
                                                                                  .ToList();

                    // For an inactive person with stored records, every year slot uses
                    // LastPublisherRecordServiceYear and LastPublisherRecord instead of the year
                    // filter above.
                    if (!person.Active && person.LastPublisherRecord.Count > 0)
                    {
                        yearNumber = person.LastPublisherRecordServiceYear;
                        // ToList gives a separate list that the rows below go through.
                        publisherRecords = person.LastPublisherRecord.ToList();
                    }
                    //S-21 CRITERIA FIX

                    Helpers.HelperMethods.ReplaceDocumentText(doc, @"<YEAR" + xCount + ">", yearNumber.ToString());

                    // Setup content table
                    if (xCount == 1)
                    {
                        // Table 2 is the first year block of the current section, and table 3 is
                        // the second.
                        table = doc.Sections[section].Tables[2] as Table;
                    }
                    else
                    {
                        table = doc.Sections[section].Tables[3] as Table;
                    }

                    // Insert values into Row
                    foreach (var report in publisherRecords)
                    {
                        //Find row
                        int row;
                        // Rows follow the service year starting in September: month 9 goes to row
                        // 1 and month 12 to row 4. Month 1 goes to row 5 and month 8 to row 12.
                        // Row 0 is not used by reports.
                        if (report.Date.Month >= 9) // Sept - Dec
                        {
                            // For example, month 10 gives 10 − 8 = row 2.
                            row = report.Date.Month - 8;
                        }
                        else // Jan - Aug
                        {
                            // For example, month 3 gives 3 + 4 = row 7.
                            row = report.Date.Month + 4;
                        }

                        // Insert in Publisher Card
                        if (report.SharedInMinistry)
                        {
                            (table[row, 1].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        else
                        {
                            (table[row, 1].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        // Column 1 is the shared-in-ministry tick.
                        table[row, 1].Paragraphs[0].ApplyStyle(tickStyle.Name);

                        // The placeholder is named by month and slot. For example, month 9 in the
                        // second year slot gives "<M9BS2>".
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + report.Date.Month + @"BS" + xCount + ">", report.BibleStudies.ToString());

                        // Column 3 holds the AP tick, styled the same way as column 1.
                        if (report.AP)
                        {
                            (table[row, 3].Paragraphs[0]).AppendText(((char)0x00FE).ToString());
                        }
                        else
                        {
                            (table[row, 3].Paragraphs[0]).AppendText(((char)0x00A8).ToString());
                        }
                        // Styles the AP cell.
                        table[row, 3].Paragraphs[0].ApplyStyle(tickStyle.Name);

                        // Same naming scheme as above, for example "<M1H1>" for month 1 in slot 1.
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + report.Date.Month + @"H" + xCount + ">", report.Hours.ToString());
                        // Remarks may gain a credit note before they are written.
                        var remarks = report.Remarks;

                        // A null or zero credit adds nothing. Otherwise, for example, remarks
                        // "Ill" and credit 5 become "Ill " followed by the localized Credit label
                        // and ": 5".
                        if (report.Credit != null && report.Credit != 0)
                        {
                            // If remarks is null, concatenation treats it as empty, so the result
                            // starts with a space. The Trim below removes that space.
                            remarks = remarks + " " + _brilevioDataObject.CongregationLanguageUI.Credit + ": " + report.Credit.Value;
                        }

                        // Blank remarks leave the placeholder for the regex to clear.
                        if (!string.IsNullOrWhiteSpace(remarks))
                            Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + report.Date.Month + @"R" + xCount + ">", remarks.Trim());
                    }

                    // Missing hours count as 0 in the sum.
                    var total = publisherRecords.Sum(x => x.Hours == null ? 0 : x.Hours);
                    // With a total of 0, <TOTH> is not filled and ends up blank after the regex.
                    if (total > 0)
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<TOTH" + xCount + ">", total.ToString());
                    // Moves to the next year slot of the current template copy.
                    xCount++;
                    // Increment placeholder name
                    if (xCount == 3)
                    {
                        // Placeholders still unfilled in the finished copy are cleared before the
                        // next copy is appended, so later replacements only hit the new copy.
                        doc.Replace(regex, "");
                        // Back to slot 1, and to the section index of the next copy.
                        xCount = 1; section++;
                    }

                }

                // Clears whatever is left. With one year, for example, every "…2>" placeholder of
                // the second slot disappears.
                doc.Replace(regex, "");
                //SAVE 
                string yearName = years.First().Number.ToString();
                // For years N and N+1 the name part is "N-N+1". For a single year it is just "N".
                if (years.First().Number != years.Last().Number)
                {
                    yearName = years.First().Number.ToString() + "-" + years.Last().Number.ToString();
                }
                // Only the name part is cleaned. outputFolder is used as given and must end with a
                // separator, which the callers' writePath values do.
                fileName = outputFolder + Helpers.HelperMethods.CleanFileName(yearName + " S-21" + " - " + name) + ".docx";
                // Saved as .docx whatever the requested format. Callers convert or merge
                // afterwards.
                doc.SaveToFile(fileName, FileFormat.Docx);

                //Close the document
                doc.Close();

                //Return last created file name
                personsWithParts.Add(person.ID);
                // The ID was recorded just before this return, so only successful saves appear in
                // personsWithParts.
                return (true, fileName);
            }
            catch (Exception v)
            {
                // Reported here so the caller can continue with the next person.
                Helpers.HelperMethods.ReportException(v, _brilevioDataObject.ProgramUI);
                return (false, "");
            }
        }

        /// <summary>
        /// Builds one overview page listing a section's people. It returns the saved .docx path, or
        /// false and "" on failure.
        /// </summary>
        private (bool DidItWork, string FileName) CreateOverviewPage(string groupName, List<Models.Person> persons, UI_Objects.Enums.NameFormat nameFormat, string templateFilePath, string outputFolder)
        {
            try
            {
                // Load document from template
                Spire.Doc.Document doc = new Document();
                // Uses the overview template chosen by page size in GenerateCongregationDocuments.
                doc.LoadFromFile(templateFilePath);

                // Add style to document
                ParagraphStyle tickStyle = new ParagraphStyle(doc);
                // The style is added to the document, although no cell on this page is given this
                // style.
                tickStyle.Name = "tickStyle";
                tickStyle.CharacterFormat.FontName = "Wingdings";
                tickStyle.CharacterFormat.FontSize = 14;
                doc.Styles.Add(tickStyle);

                // Fills the page title and column headings with localized labels.
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.S21CongregationPublisherRecords);
                // The congregation name is passed through CleanFileName before it is printed.
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<CONGREGATION_NAME>", Helpers.HelperMethods.CleanFileName(_brilevioDataObject.Congregation.Name));
                // The heading includes the section size. For example, a group of 7 shows its name
                // followed by " (7)".
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<GROUP_NAME>", groupName + " (" + persons.Count.ToString() + ")");
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<NAME>", _brilevioDataObject.CongregationLanguageUI.Name);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<STATUS>", _brilevioDataObject.CongregationLanguageUI.Status);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<PIONEER>", _brilevioDataObject.CongregationLanguageUI.Pioneer);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<DATE_OF_BIRTH>", _brilevioDataObject.CongregationLanguageUI.DateOfBirth);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<AGE>", _brilevioDataObject.CongregationLanguageUI.Age);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<BAPTISM_DATE>", _brilevioDataObject.CongregationLanguageUI.BaptismDate);
                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<YEARS>", _brilevioDataObject.CongregationLanguageUI.Years);

                // Insert values
                var table = doc.Sections[0].Tables[1] as Spire.Doc.Table;

                // Reused for each cell paragraph as the rows are filled.
                Spire.Doc.Documents.Paragraph cell;

                // The template already has one data row at index 1. The first person fills it, and
                // each later person gets a new row.
                var added = true;
                // Index of the next added row, starting right after the template row.
                int rowCount = 2;

                foreach (var person in persons)
                {
                    string dateOfBirth = person.DOB == null ? "" : person.DOB.Value.ToString(_brilevioDataObject.Settings.ShortDateFormat);
                    // Age is whole days divided by 365.25, printed with one decimal. For example,
                    // 7400 days gives 20.26, shown as "(20.3)".
                    string age = person.DOB == null ? "" : "(" + (DateTime.Now.Subtract(person.DOB.Value).Days / 365.25).ToString("0.0") + ")";
                    string dateOfBaptism = person.DateOfBaptism == null ? "" : person.DateOfBaptism.Value.ToString(_brilevioDataObject.Settings.ShortDateFormat);
                    // Years since baptism use the same formula.
                    string dateOfBaptismAge = person.DateOfBaptism == null ? "" : "(" + (DateTime.Now.Subtract(person.DateOfBaptism.Value).Days / 365.25).ToString("0.0") + ")";
                    string status = "";
                    // Only the four pioneer kinds get a label. Anyone else gets an empty status.
                    if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.FieldMissionary)
                    {
                        status = _brilevioDataObject.CongregationLanguageUI.FieldMissionary;
                    }
                    else if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.SpecialPioneer)
                    {
                        status = _brilevioDataObject.CongregationLanguageUI.SpecialPioneer;
                    }
                    else if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.RegularPioneer)
                    {
                        status = _brilevioDataObject.CongregationLanguageUI.RegularPioneer;
                    }
                    else if (person.PioneerStatus == UI_Objects.Enums.PioneerStatusTypes.AuxiliaryPioneer)
                    {
                        status = _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneer;
                    }

                    // The infirm note is appended even to an empty status, which then prints as "
                    // (" plus the label plus ")".
                    if (person.InfirmRP)
                        status = status + " (" + _brilevioDataObject.CongregationLanguageUI.InfirmPioneer + ")";

                    // The person's display name in the chosen format.
                    string fullname = _brilevioDataObject.GetPersonLabel(person.ID, nameFormat, false);

                    if (added)
                    {
                        added = false;
                        // Assigning Text replaces the paragraph's content, overwriting anything
                        // the template had in that cell.
                        if (!string.IsNullOrWhiteSpace(fullname)) { table.Rows[1].Cells[0].Paragraphs[0].Text = fullname; }

                        cell = table.Rows[1].Cells[1].Paragraphs[0];
                        // PersonPrivileges is indexed by the enum's numeric value, so its order
                        // must follow the Privilege enum.
                        Spire.Doc.Fields.TextRange pr = cell.AppendText(_brilevioDataObject.CongregationLanguageUI.PersonPrivileges[(int)person.Privilege]);
                        pr.CharacterFormat.Bold = true;
                        // The privilege text is bold and coloured by gender: dark blue for Male,
                        // deep pink for any other value.
                        if (person.Gender == UI_Objects.Enums.Gender.Male)
                        {
                            pr.CharacterFormat.TextColor = System.Drawing.Color.DarkBlue;
                        }
                        else
                        {
                            pr.CharacterFormat.TextColor = System.Drawing.Color.DeepPink;
                        }

                        cell = table.Rows[1].Cells[2].Paragraphs[0];
                        // A Regular person shows the Active label in dark green. A person who is
                        // Active but not Regular shows Irregular in dark orange. Everyone else
                        // shows Inactive in red.
                        Spire.Doc.Fields.TextRange isActive = cell.AppendText(person.Regular ? _brilevioDataObject.CongregationLanguageUI.Active : person.Active ? _brilevioDataObject.CongregationLanguageUI.Irregular : _brilevioDataObject.CongregationLanguageUI.Inactive);
                        if (person.Regular)
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                        }
                        else if (person.Active)
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.DarkOrange;
                        }
                        else
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.Red;
                        }

                        // The four pioneer labels, or an empty status.
                        table.Rows[1].Cells[3].Paragraphs[0].Text = status;
                        // When DOB exists, the age goes on a second line under the date.
                        table.Rows[1].Cells[4].Paragraphs[0].Text = age != "" ? dateOfBirth + Environment.NewLine + age : dateOfBirth;
                        // Baptism date, with years since baptism on a second line when the date
                        // exists.
                        table.Rows[1].Cells[5].Paragraphs[0].Text = dateOfBaptismAge != "" ? dateOfBaptism + Environment.NewLine + dateOfBaptismAge : dateOfBaptism;
                    }
                    else
                    {
                        // Adds a new row at the end of the table. Cells 0 to 5 are filled below,
                        // so the row must have at least six cells.
                        table.AddRow();

                        // A new paragraph is added to each fresh cell, and the text goes into it.
                        cell = table.Rows[rowCount].Cells[0].AddParagraph();
                        if (!string.IsNullOrWhiteSpace(fullname)) { cell.AppendText(fullname); }

                        cell = table.Rows[rowCount].Cells[1].AddParagraph();
                        // New rows are centred explicitly. The template row keeps whatever
                        // alignment the template gives it.
                        cell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        // Same privilege text, bold and gender colour as the template row.
                        Spire.Doc.Fields.TextRange pr = cell.AppendText(_brilevioDataObject.CongregationLanguageUI.PersonPrivileges[(int)person.Privilege]);
                        pr.CharacterFormat.Bold = true;
                        if (person.Gender == UI_Objects.Enums.Gender.Male)
                        {
                            pr.CharacterFormat.TextColor = System.Drawing.Color.DarkBlue;
                        }
                        else
                        {
                            pr.CharacterFormat.TextColor = System.Drawing.Color.DeepPink;
                        }

                        // Same active/irregular/inactive logic as the template row.
                        cell = table.Rows[rowCount].Cells[2].AddParagraph();
                        cell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        Spire.Doc.Fields.TextRange isActive = cell.AppendText(person.Regular ? _brilevioDataObject.CongregationLanguageUI.Active : person.Active ? _brilevioDataObject.CongregationLanguageUI.Irregular : _brilevioDataObject.CongregationLanguageUI.Inactive);
                        if (person.Regular)
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                        }
                        else if (person.Active)
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.DarkOrange;
                        }
                        else
                        {
                            isActive.CharacterFormat.TextColor = System.Drawing.Color.Red;
                        }

                        // Pioneer status, centred.
                        cell = table.Rows[rowCount].Cells[3].AddParagraph();
                        cell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        cell.AppendText(status);

                        // Birth date with age, centred.
                        cell = table.Rows[rowCount].Cells[4].AddParagraph();
                        cell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        cell.AppendText(age != "" ? dateOfBirth + Environment.NewLine + age : dateOfBirth);

                        // Baptism date with years since baptism, centred.
                        cell = table.Rows[rowCount].Cells[5].AddParagraph();
                        cell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        cell.AppendText(dateOfBaptismAge != "" ? dateOfBaptism + Environment.NewLine + dateOfBaptismAge : dateOfBaptism);

                        // Only advanced for added rows. The template row is filled in place.
                        rowCount++;
                    }

                }

                // Clears any placeholders left in the template.
                doc.Replace(regex, "");

                //SAVE 
                var fileName = outputFolder + Helpers.HelperMethods.CleanFileName("Overview - " + groupName) + ".docx";
                // The file is named "Overview - " plus the cleaned group name, inside
                // outputFolder.
                doc.SaveToFile(fileName, FileFormat.Docx);

                //Close the document
                doc.Close();

                //Return last created file name
                return (true, fileName);
            }
            catch (Exception v)
            {
                // Reported so the caller can carry on. The caller still adds the empty name to its
                // section list.
                Helpers.HelperMethods.ReportException(v, _brilevioDataObject.ProgramUI);
                return (false, "");
            }
        }

        /// <summary>
        /// Writes three totals pages from CongregationFieldServiceReports: pioneers combined,
        /// auxiliary pioneers, and publishers. It returns their paths in that order.
        /// </summary>
        public (bool DidItWork, List<string> FileName) CreateTotalsPublisherCards(List<Models.Year> years, string templateFilePath, string outputFolder)
        {
            // Declared outside the try so the catch can return the paths gathered before the
            // failure.
            List<string> filenames = new List<string>();
            try
            {
                // These values keep their contents from one month and one page to the next. Only
                // itemphsourced and hoursTotal are reset for each year.
                int itemsourced; int itemphsourced; int itembssourced; float hoursourced = 0; float hoursTotal = 0;
                // Pass 0 sums regular, special and field-missionary figures. Pass 1 uses auxiliary
                // figures. Pass 2 uses publisher figures.
                for (int i = 0; i < 3; i++)
                {
                    // Load document from template
                    Spire.Doc.Document doc = new Document();
                    // Each pass starts from a fresh copy of the card template.
                    doc.LoadFromFile(templateFilePath);

                    // Add style to document
                    ParagraphStyle tickStyle = new ParagraphStyle(doc);
                    tickStyle.Name = "tickStyle";
                    tickStyle.CharacterFormat.FontName = "Wingdings";
                    tickStyle.CharacterFormat.FontSize = 11;
                    doc.Styles.Add(tickStyle);

                    string name;

                    if (i == 0)
                        name = _brilevioDataObject.CongregationLanguageUI.RegularPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.SpecialPioneers + ", " + _brilevioDataObject.CongregationLanguageUI.FieldMissionaries;
                    else if (i == 1)
                        name = _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneers;
                    else
                        name = _brilevioDataObject.CongregationLanguageUI.Publishers;

                    // As on the personal cards, each template copy holds two year slots.
                    int xCount = 1;
                    foreach (var f in years)
                    {
                        // A third or later odd year appends another copy of the template, as in
                        // CreatePublisherCard.
                        if (f != years.First() && xCount == 1) { doc.InsertTextFromFile(templateFilePath, FileFormat.Docx); }

                        // Labels and the page name take the place of the person fields on the
                        // card.
                        AddPublisherCardTitles(doc);
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<PERSON_NAME>", name);
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<YEAR" + xCount + ">", f.Number.ToString());

                        //Get record per month in year
                        itemphsourced = 0; hoursTotal = 0;

                        // mc counts service-year months 1 to 12. mc 1 to 4 become months 9 to 12
                        // of the previous calendar year. mc 5 to 12 become months 1 to 8 of
                        // f.Number.
                        for (int mc = 1; mc <= 12; mc++)
                        {
                            int month, serviceYear;
                            // For example, mc=4 gives 0, which is not above 0, so month 12 of
                            // f.Number−1. mc=5 gives 1, so month 1 of f.Number.
                            if ((mc + 8 - 12) > 0)
                            {
                                month = mc + 8 - 12;
                                serviceYear = f.Number;
                            }
                            else
                            {
                                month = mc + 8;
                                serviceYear = f.Number - 1;
                            }

                            // Matches only a report dated exactly on the first of that month.
                            var report = _brilevioDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date == new DateTime(serviceYear, month, 1));

                            // Reports not yet submitted are skipped, so their month stays blank.
                            if (report != null && report.Submitted)
                            {
                                //Combined values
                                if (i == 0)
                                {
                                    // Pass 0 adds the three pioneer kinds together: counts, hours
                                    // and studies.
                                    itemsourced = report.FieldMissionariesCount + report.SpecialPioneersCount + report.RegularPioneersCount;
                                    hoursourced = report.FieldMissionariesHours + report.SpecialPioneersHours + report.RegularPioneersHours;
                                    itembssourced = report.FieldMissionariesBibleStudies + report.SpecialPioneersBibleStudies + report.RegularPioneersBibleStudies;

                                }
                                else if (i == 1)
                                {
                                    // Pass 1 uses the auxiliary pioneer count, hours and studies.
                                    itemsourced = report.AuxiliaryPioneersCount; hoursourced = report.AuxiliaryPioneersHours; itembssourced = report.AuxiliaryPioneersBibleStudies;
                                }
                                else
                                {
                                    // Pass 2 sets only the count and studies. Hours are not
                                    // assigned in this branch.
                                    itemsourced = report.PublishersCount; itembssourced = report.PublishersBibleStudies;
                                }

                                // Hours are written only when positive, and only on passes 0 and
                                // 1.
                                if (hoursourced > 0)
                                {
                                    if (i == 0 || i == 1)
                                    {
                                        // Hours go into the card's hours placeholder for that
                                        // month and slot, for example "<M9H1>".
                                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + (month) + @"H" + xCount + ">", hoursourced.ToString());
                                    }
                                }

                                // The month's study total goes into the BS placeholder.
                                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + (month) + @"BS" + xCount + ">", itembssourced.ToString());
                                // The remarks cell shows the localized Count label and the number
                                // of reporters, for example the label followed by ": 12".
                                Helpers.HelperMethods.ReplaceDocumentText(doc, @"<M" + (month) + @"R" + xCount + ">", _brilevioDataObject.CongregationLanguageUI.Count + ": " + itemsourced.ToString());

                                //Total Hours
                                hoursTotal += hoursourced;
                                // Studies for the year are summed into TOTB.
                                itemphsourced += itembssourced;
                            }

                        }

                        // Only passes 0 and 1 get a total hours value, rounded to a whole number
                        // by the "0" format.
                        if (i == 0 || i == 1)
                            Helpers.HelperMethods.ReplaceDocumentText(doc, @"<TOTH" + xCount + ">", hoursTotal.ToString("0"));

                        // Year total of Bible studies for this slot.
                        Helpers.HelperMethods.ReplaceDocumentText(doc, @"<TOTB" + xCount + ">", itemphsourced.ToString());

                        // Moves to the next year slot.
                        xCount++;
                        // Increment placeholder name
                        if (xCount == 3)
                        {
                            // Clears the unfilled placeholders of the finished copy before another
                            // copy can be appended.
                            doc.Replace(regex, "");
                            // Back to slot 1 for the next copy.
                            xCount = 1;
                        }
                    }

                    //Save
                    var fileName = outputFolder + Helpers.HelperMethods.CleanFileName(_brilevioDataObject.CongregationLanguageUI.CombinedMonthlyTotals + " (" + (i + 1).ToString() + ") " + name) + ".docx";
                    // The path is added before the save, and in pass order.
                    filenames.Add(fileName);
                    // Totals pages are always written as .docx.
                    doc.SaveToFile(fileName, FileFormat.Docx);

                    //Close the document
                    doc.Close();
                }

                //Return last created file name
                return (true, filenames);
            }
            catch (Exception v)
            {
                // Reported through the program UI, and the paths gathered so far are returned with
                // false.
                Helpers.HelperMethods.ReportException(v, _brilevioDataObject.ProgramUI);
                // Paths in filenames may include a page whose save did not finish.
                return (false, filenames);
            }
        }
        /// <summary>
        /// Replaces the card's fixed label placeholders with localized text. It is called once per
        /// year, so any freshly appended template copy gets its labels too.
        /// </summary>
        void AddPublisherCardTitles(Spire.Doc.Document templateDocument)
        {
            // Card heading.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<CONGREGATIONS_PUBLISHER_RECORD>", _brilevioDataObject.CongregationLanguageUI.S21CongregationsPublisherRecord);
            // Header labels for name, dates and gender.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<NAME>", _brilevioDataObject.CongregationLanguageUI.Name);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<DATE_OF_BIRTH>", _brilevioDataObject.CongregationLanguageUI.DateOfBirth);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<DATE_OF_BAPTISM>", _brilevioDataObject.CongregationLanguageUI.DateOfBaptism);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<MALE>", _brilevioDataObject.CongregationLanguageUI.Male);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<FEMALE>", _brilevioDataObject.CongregationLanguageUI.Female);

            // Labels for the second row of header tick boxes.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<OTHER_SHEEP>", _brilevioDataObject.CongregationLanguageUI.OtherSheep);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<ANOINTED>", _brilevioDataObject.CongregationLanguageUI.Anointed);

            // Labels for the privilege tick boxes.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<ELDER>", _brilevioDataObject.CongregationLanguageUI.Elder);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<MINISTERIAL_SERVANT>", _brilevioDataObject.CongregationLanguageUI.MinisterialServant);

            // Pioneer status labels and the service-year heading.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<REGULAR_PIONEER>", _brilevioDataObject.CongregationLanguageUI.RegularPioneer);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<SPECIAL_PIONEER>", _brilevioDataObject.CongregationLanguageUI.SpecialPioneer);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<FIELD_MISSIONARY>", _brilevioDataObject.CongregationLanguageUI.FieldMissionary);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<SERVICE_YEAR>", _brilevioDataObject.CongregationLanguageUI.ServiceYear);

            // Column headings of the monthly table.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<SHARED_IN_MINISTRY>", _brilevioDataObject.CongregationLanguageUI.SharedInMinistry);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<BIBLE_STUDIES>", _brilevioDataObject.CongregationLanguageUI.BibleStudies);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<AUXILIARY_PIONEER>", _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneer);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<HOURS>", _brilevioDataObject.CongregationLanguageUI.Hours);
            // Explanatory text from IfPioneerOrFieldMissionary, plus remaining headings.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<IF_PIONEER_TEXT>", _brilevioDataObject.CongregationLanguageUI.S21IfPioneerOrFieldMissionary);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<REMARKS>", _brilevioDataObject.CongregationLanguageUI.Remarks);
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<TOTAL>", _brilevioDataObject.CongregationLanguageUI.Total);
            // The form code label.
            Helpers.HelperMethods.ReplaceDocumentText(templateDocument, @"<S21>", _brilevioDataObject.CongregationLanguageUI.S21);

            // Replaces <M1> to <M12> with month names in the congregation's culture.
            for (int i = 1; i <= 12; i++)
            {
                // The fixed year in the DateTime is only there to get the month name. The two true
                // arguments make the match case-sensitive and whole-word, so "<M1>" is replaced as
                // a whole and parts of longer placeholders are not touched.
                templateDocument.Replace("<M" + i + ">", new DateTime(2000, i, 1).ToString("MMMM", _brilevioDataObject.CongregationLanguageCultureInfo), true, true);
            }
        }

    }

}
