/*
 * Fills a Word template with one column per group, showing the group name and its members, then
 * saves the result in the chosen output format. SaveSchedule walks the groups in name order and
 * writes each into the next cell of the current table. When a table is full, it moves on to a
 * second table in the same section or appends a fresh copy of the template as a new section. After
 * filling, it removes the unused placeholder cells and tables from the last page and saves.
 * GetPersonString builds each member line, marking the captain.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    /// <summary>
    /// Holds no state of its own beyond the shared data object, so one instance can be reused for
    /// repeated saves.
    /// </summary>
    internal class OtherGroupsPrinter
    {
        /// <summary>
        /// Supplies the groups, persons, settings and localized UI text that every part of the
        /// report reads.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public OtherGroupsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true after saving and false when there are no groups or any exception occurs.
        /// The template path is read twice: once here and again whenever a new section is appended,
        /// so the file must stay readable during the whole run.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // With an empty list, the dialog is raised through the dispatcher so it runs on
                // the UI thread even if this method is called from a worker thread. Nothing is
                // written to the output file.
                if (_nwsDataObject.OtherGroupsList.Count < 1)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.NoGroupsMessage, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        }.ShowDialog();
                    });

                    return false;
                }

                Document doc = new Document();
                // The template carries placeholder names and sample content; the real values
                // overwrite them, and the leftover sample cells are removed later.
                doc.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.OtherGroups);
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Check for landscape or portrait
                bool landscape = true;
                // The flag is true unless the template path contains "Landscape". When true, each
                // table holds 4 groups and each section has two group tables (Tables[1] and
                // Tables[2]). When false, each table holds 6 groups and each section uses only
                // Tables[1].
                if (templateFilePath.Contains("Landscape"))
                {
                    landscape = false;
                }

                // sectionCount selects the document section, rowCount is actually the cell
                // (column) index within the current table, and sheetCount counts filled tables
                // within the current section.
                int sectionCount = 0;
                int rowCount = 0;
                int sheetCount = 0;
                // Tables[0] is never written here; group data always goes into Tables[1] or
                // Tables[2].
                Table table = doc.Sections[sectionCount].Tables[1] as Table;

                foreach (OtherGroup otherGroup in _nwsDataObject.OtherGroupsList.OrderBy(x => x.Name))
                {
                    // When rowCount is filled, go to the next sheet and start over
                    if (rowCount == 0)
                    {
                        // For example, with the flag true and 10 groups, groups 1-4 go into
                        // section 0 table 1 and groups 5-8 into section 0 table 2. At group 9,
                        // sheetCount is 2, so a new section is appended and groups 9-10 fill its
                        // table 1.
                        if ((!landscape && sheetCount == 1) ||
                            (landscape && sheetCount == 2))
                        {
                            // New section
                            doc.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                            // Appending the template again adds a new section, and the placeholder
                            // replacement runs over the whole document again so the new section's
                            // header is filled too.
                            sheetCount = 0;
                            sectionCount++;

                            // Fill the header information of the new section
                            HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.OtherGroups);
                            HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                            HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                            table = doc.Sections[sectionCount].Tables[1] as Table;
                        }
                        else if (rowCount == 0 &&
                                 sheetCount == 1 &&
                                 landscape)
                        {
                            // Moves to the second table of the same section once the first one has
                            // been filled.
                            table = doc.Sections[sectionCount].Tables[2] as Table;
                        }
                    }

                    // Row 0 of each table holds the group names and row 1 holds the member lists,
                    // one group per cell.
                    table.Rows[0].Cells[rowCount].Paragraphs[0].Text = otherGroup.Name;
                    string groupMembers = "";

                    // Also assemble the list of persons in the group for printing
                    List<Person> personsInGroup = new List<Person>();
                    foreach (int personID in otherGroup.PersonsInGroup)
                    {
                        // IDs with no matching person are skipped. Duplicates and the captain are
                        // also left out here, so the captain is added only once, at the top.
                        Person person = _nwsDataObject.PersonsList.FirstOrDefault(x => x.ID == personID);

                        if (person != null &&
                            !personsInGroup.Contains(person) &&
                            person.ID != otherGroup.CaptainID)
                        {
                            personsInGroup.Add(person);
                        }
                    }

                    // Now sort the list alphabetically
                    personsInGroup = personsInGroup.OrderBy(x => x.FullNameReverse).ToList();

                    // Last, get the captain, and place them at the top of the list
                    Person captain = _nwsDataObject.PersonsList.FirstOrDefault(x => x.ID == otherGroup.CaptainID);

                    // Put the captain in the top of the list
                    if (captain != null)
                    {
                        // The captain is added only if their ID resolves to a person; otherwise
                        // the list starts with the first member alphabetically.
                        personsInGroup.Insert(0, captain);
                    }

                    // Now just write the person names into our table.
                    foreach (Person person in personsInGroup)
                    {
                        // Each line ends with a newline, and the trailing newline characters are
                        // trimmed before the text is written to the cell.
                        groupMembers += GetPersonString(person, nameFormat, person.ID == otherGroup.CaptainID) + Environment.NewLine;
                    }

                    // Write the full text to the table
                    table.Rows[1].Cells[rowCount].Paragraphs[0].Text = groupMembers.TrimEnd(Environment.NewLine.ToCharArray());

                    rowCount++;

                    // When the flag is true, the rowCount >= 4 test fires first, so the limit of 6
                    // applies only to the other layout.
                    if (rowCount >= 6 ||
                        (landscape && rowCount >= 4))
                    {
                        // Go a sheet down, and start the row back at 0
                        sheetCount++;
                        // The sheet change only takes effect when the next group arrives, so no
                        // empty table or section is created after the last group.
                        rowCount = 0;
                    }
                }

                // Cell padding, alignment, etc. is done by using the existing, fake names (first create the document so everything is kind of in place)
                // Then remove the extra cells we don't need
                if (landscape)
                {
                    // First sheet
                    if (_nwsDataObject.OtherGroupsList.Count() <= 4)
                    {
                        // Only the last table used is trimmed, because every earlier table is
                        // full. Cells are removed from the highest index down so that lower
                        // indices stay valid. For example, with 3 groups the loop runs once (i =
                        // 4) and removes cell 3; with exactly 4 groups the loop does not run.
                        table = doc.Sections[0].Tables[1] as Table;

                        for (int i = 4; i > _nwsDataObject.OtherGroupsList.Count(); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Second sheet
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 8)
                    {
                        // For example, with 6 groups the loop runs for i = 4 and 3, removing cells
                        // 3 and 2 and leaving groups 5-6 in cells 0-1.
                        table = doc.Sections[0].Tables[2] as Table;

                        for (int i = 4; i > (_nwsDataObject.OtherGroupsList.Count() - 4); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Second section, first table
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 12)
                    {
                        // For example, with 10 groups the loop runs for i = 4 and 3, leaving 2
                        // cells in section 1 table 1.
                        table = doc.Sections[1].Tables[1] as Table;

                        for (int i = 4; i > (_nwsDataObject.OtherGroupsList.Count() - 8); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Second section, second table
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 16)
                    {
                        table = doc.Sections[1].Tables[2] as Table;

                        for (int i = 4; i > (_nwsDataObject.OtherGroupsList.Count() - 12); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Third section, first table
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 20)
                    {
                        table = doc.Sections[2].Tables[1] as Table;

                        for (int i = 4; i > (_nwsDataObject.OtherGroupsList.Count() - 16); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                }
                else
                {
                    // First sheet
                    if (_nwsDataObject.OtherGroupsList.Count() <= 6)
                    {
                        // Same trimming for the 6-column layout. For example, with 4 groups the
                        // loop removes cells 5 and 4.
                        table = doc.Sections[0].Tables[1] as Table;

                        for (int i = 6; i > _nwsDataObject.OtherGroupsList.Count(); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Second sheet
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 12)
                    {
                        // Each section in this layout holds one table, so the second sheet is
                        // section 1. For example, with 8 groups the loop removes cells 5, 4, 3 and
                        // 2.
                        table = doc.Sections[1].Tables[1] as Table;

                        for (int i = 6; i > (_nwsDataObject.OtherGroupsList.Count() - 6); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                    // Third sheet
                    else if (_nwsDataObject.OtherGroupsList.Count() <= 18)
                    {
                        table = doc.Sections[2].Tables[1] as Table;

                        for (int i = 6; i > (_nwsDataObject.OtherGroupsList.Count() - 12); i--)
                        {
                            for (int j = 0; j < table.Rows.Count; j++)
                            {
                                table.Rows[j].Cells.RemoveAt(i - 1);
                            }
                        }
                    }
                }

                // Last, remove the extra tables we didn't need
                if (landscape)
                {
                    // First sheet
                    if (_nwsDataObject.OtherGroupsList.Count() <= 4)
                    {
                        // Remove Table 3 - we don't need it
                        doc.Sections[0].Tables.RemoveAt(2);
                    }
                    // Second sheet
                    else if (_nwsDataObject.OtherGroupsList.Count() > 8 &&
                             _nwsDataObject.OtherGroupsList.Count() <= 12)
                    {
                        // Remove Table 3 - we don't need it
                        doc.Sections[1].Tables.RemoveAt(2);
                    }
                    // Third sheet
                    else if (_nwsDataObject.OtherGroupsList.Count() > 16 &&
                             _nwsDataObject.OtherGroupsList.Count() <= 20)
                    {
                        // Remove Table 3 - we don't need it
                        doc.Sections[2].Tables.RemoveAt(2);
                    }
                }

                // Only these four formats produce an output file.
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
                    // Only page 0 is rendered, so with the Image format any later sections are not
                    // included in the saved file.
                    System.Drawing.Image image = doc.SaveToImages(0, ImageType.Metafile);
                    image.Save(outputFile, ImageFormat.Png);
                }

                // The document is closed only on the success path.
                doc.Close();

                return true;
            }
            catch (Exception e)
            {
                // Reports the error through the UI helper and returns false, so the caller sees
                // the same result as for an empty list.
                HelperMethods.ReportException(e, _nwsDataObject.ProgramUI);
                return false;
            }
        }

        /// <summary>
        /// Returns the formatted name followed by a space, with the localized captain label in
        /// parentheses appended when the flag is set, for example "Name (Captain)".
        /// </summary>
        private string GetPersonString(Person person, NameFormats nameFormat, bool captain)
        {
            string personString = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false) + " ";

            if (captain)
            {
                personString += "(" + _nwsDataObject.CongregationLanguageUI.Captain + ")";
            }

            return personString;
        }
    }
}
