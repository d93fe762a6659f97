using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

#nullable disable
/// <summary>
/// Creates the printout of the congregation's other groups and their members.
/// </summary>
/// <remarks>The printout is built from a Word template and can be saved as a Word document, PDF, HTML or PNG image.
/// Errors are reported and the export returns false.</remarks>
internal sealed class OtherGroupsDocumentWriter
{
    /// <summary>
    /// Holds the congregation data used to build the printout.
    /// </summary>
    private readonly CongregationDataViewModel op;

    /// <summary>
    /// Creates a new instance of the OtherGroupsDocumentWriter class.
    /// </summary>
    /// <param name="congregationData"></param>
    // Parameterized constructor to initialize the class with provided parameters
    public OtherGroupsDocumentWriter(CongregationDataViewModel congregationData)
    {
        // Initialize the class with provided parameters
        op = congregationData;
    }

    /// <summary>
    /// Writes each other group with its members in the desired format.
    /// </summary>
    /// <param name="nameFormat"></param>
    /// <param name="templatePath"></param>
    /// <param name="outputPath"></param>
    /// <param name="exportFormat"></param>
    /// <returns></returns>
    public bool ExportOtherGroupsDocument(NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        try
        {

            if (op.OtherGroupsList.Count < 1)
            {
                // Ensure that UI updates are performed on the main thread
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageDialog dialog = new MessageDialog(op.ProgramUI.NoGroupsMessage, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    dialog.ShowDialog();
                }));

                return false;
            }

            Document document = new Document();
            document.LoadFromFile(templatePath);

            // Replaces the Word document's placeholders with actual values
            HelperMethods.ReplaceDocumentText(document, "CONGREGATIONGROUPLANG", op.CongregationLanguageUI.OtherGroups);
            HelperMethods.ReplaceDocumentText(document, "CONGREGATIONGROUP", op.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "PRINTEDDATETIME", op.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(op.Settings.DateFormat));

            #region Create Document

            // References the first table in the Word document to be used to add rows and cells through loops to build the rest of the Word document
            Table table;

            bool isYearRotated = true;
            // Templates whose path contains "500" use six columns per table and one table per
            // section; the others use four columns per table and two tables per section.
            if (templatePath.Contains("500"))
            {
                isYearRotated = false;
            }

            // increaseGroupCap is the column being filled, tableIndex the table within the current
            // section.
            int currentSection = 0, increaseGroupCap = 0, tableIndex = 0;// Tracks the table index being worked on (initializing outside the foreach loop so that rows that have 6 or less Groups, go to the second table that has the rotated 6 month column headers)

            // Tables[1] is the first group table; Tables[0] is not written to here.
            table = document.Sections[currentSection].Tables[1] as Table;
            foreach (OtherGroup group in op.OtherGroupsList.OrderBy(person => person.Name))
            {

                // Handling multiple (infinite) Otherss by refreshing to a new Word document from the beginning of the current table in the loop
                if (increaseGroupCap == 0 && ((!isYearRotated && tableIndex == 1) || (isYearRotated && tableIndex == 2)))
                {
                    document.InsertTextFromFile(templatePath, FileFormat.Docx); // Method for inserting an entire additional Word document to the end of the master Word document
                    tableIndex = 0; // Resetting to avoid creating (and glitching) another additional Word document
                    currentSection = currentSection + 1;// Goes to the next section
                    // The placeholders are replaced again because the appended copy brings its own
                    // unreplaced placeholders; the earlier sections were already replaced.
                    HelperMethods.ReplaceDocumentText(document, "CONGREGATIONGROUPLANG", op.CongregationLanguageUI.OtherGroups); // Refreshing the Congregation's Other Groups
                    HelperMethods.ReplaceDocumentText(document, "CONGREGATIONGROUP", op.Congregation.Name); // Refreshing the Congregation's name
                    HelperMethods.ReplaceDocumentText(document, "PRINTEDDATETIME", op.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(op.Settings.DateFormat)); // Refreshing the Printed date and time
                    table = document.Sections[currentSection].Tables[1] as Table;
                }
                else if (increaseGroupCap == 0 && tableIndex == 1 && isYearRotated == true)
                {
                    // Index for the second table of the section
                    table = document.Sections[currentSection].Tables[2] as Table;
                }

                // The actual printing of the desired Other Group information into the Word document table
                (table.Rows[0].Cells[increaseGroupCap].Paragraphs[0] as Paragraph).Text = group.Name;

                // Constructing Other Group members
                string groupMembers = string.Empty;
                // A person listed more than once, or missing from PersonsList, appears only once
                // or not at all.
                List<Person> members = new List<Person>();
                // Add each person; skip duplicates and the Captain
                foreach (var pig in group.PersonsInGroup)
                {
                    var person = op.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(pig));
                    if (person != null && !members.Contains(person) && !person.MatchesPersonIDOrID(group.CaptainID))
                    {
                        members.Add(person);
                    }
                }
                // Now add the Captain first (if found)
                members = members.OrderBy(person => person.FullNameReverse).ToList();
                // The captain goes first even when not listed in PersonsInGroup; every other
                // member is sorted by reversed full name.
                Person captainPerson = op.PersonsList.FirstOrDefault(person => person.MatchesPersonIDOrID(group.CaptainID));
                if (captainPerson != null)
                {
                    members.Insert(0, captainPerson);
                }
                foreach (var member in members)
                {
                    groupMembers += (this.ReplaceMemberInLiterature(member, nameFormat, member.MatchesPersonIDOrID(group.CaptainID))) + Environment.NewLine;
                }
                (table.Rows[1].Cells[increaseGroupCap].Paragraphs[0] as Paragraph).Text = groupMembers.TrimEnd(Environment.NewLine.ToCharArray());

                increaseGroupCap++;

                // After 6 or 4 iterations jump into the second portion of the table
                if (increaseGroupCap >= 6 || (isYearRotated && increaseGroupCap >= 4))
                {
                    tableIndex++;
                    increaseGroupCap = 0;
                }


            }

            #region Remove the extra unnecessary group columns off the Word document's table

            // If there isn't a row with more than 6, only track one table
            if (!isYearRotated)
            {
                if (op.OtherGroupsList.Count() <= 6)
                {
                    table = document.Sections[0].Tables[1] as Table;
                    // Columns are removed from the right down to the group count. For example,
                    // four groups in the six-column layout remove columns 6 and 5, leaving four.
                    for (int i = 6; i > op.OtherGroupsList.Count(); i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 12)
                {
                    table = document.Sections[1].Tables[1] as Table;
                    // Only the last filled table is trimmed. For example, nine groups leave three
                    // in section 1, so columns 6, 5 and 4 are removed there.
                    for (int i = 6; i > op.OtherGroupsList.Count() - 6; i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 18)
                {
                    table = document.Sections[2].Tables[1] as Table;
                    for (int i = 6; i > op.OtherGroupsList.Count() - 12; i--)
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
                // If there is more than '4', track two tables, one holding '4' or less Otherss, and the other holding any remainder (if any) of Otherss 
                if (op.OtherGroupsList.Count() <= 4)
                {
                    table = document.Sections[0].Tables[1] as Table;
                    for (int i = 4; i > op.OtherGroupsList.Count(); i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 8)
                {
                    table = document.Sections[0].Tables[2] as Table;
                    // Here the remainder sits in the second table of section 0; six groups leave
                    // two, removing columns 4 and 3.
                    for (int i = 4; i > op.OtherGroupsList.Count() - 4; i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 12)
                {
                    table = document.Sections[1].Tables[1] as Table;
                    for (int i = 4; i > op.OtherGroupsList.Count() - 8; i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 16)
                {
                    table = document.Sections[1].Tables[2] as Table;
                    for (int i = 4; i > op.OtherGroupsList.Count() - 12; i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
                else if (op.OtherGroupsList.Count() <= 20)
                {
                    table = document.Sections[2].Tables[1] as Table;
                    for (int i = 4; i > op.OtherGroupsList.Count() - 16; i--)
                    {
                        for (int j = 0; j < table.Rows.Count; j++)
                        {
                            table.Rows[j].Cells.RemoveAt(i - 1);
                        }
                    }
                }
            }

            // If there're not Otherss for the second table of a section, get rid of that table
            if (isYearRotated)
            {
                // In the four-column layout, a section whose groups all fit in its first table
                // keeps an empty second table, which is removed here.
                if (op.OtherGroupsList.Count() <= 4)
                {
                    document.Sections[0].Tables.RemoveAt(2);
                }
                else if (op.OtherGroupsList.Count() > 8 && op.OtherGroupsList.Count() <= 12)
                {
                    document.Sections[1].Tables.RemoveAt(2);
                }
                else if (op.OtherGroupsList.Count() > 16 && op.OtherGroupsList.Count() <= 20)
                {
                    document.Sections[2].Tables.RemoveAt(2);
                }
            }

            #endregion
            #endregion

            #region Save and clean up the Word document
            // Saving the Word document based on inputted extension
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            } else if (exportFormat == ExportFormat.Image)
            {
                //Convert the first page of the document as a Png image 
                var image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);

                //Save the image to file
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Closing the newly updated Word document's file that was being used
            document.Close();

            #endregion

            return true;
        }
        catch (Exception exc)
        {
            // Any failure, including a missing template table, is reported and turned into a false
            // result.
            HelperMethods.ReportException(exc, op.ProgramUI);
            return false;
        }
    }

    private string ReplaceMemberInLiterature(Person person, NameFormat nameFormat, bool isCaptain)
    {
        // The trailing space separates the name from the captain label; members who are not
        // captains keep it too.
        string replacedDest = op.GetPersonLabel(person.ID, nameFormat, false) + " ";
        if (isCaptain)
        {
            replacedDest += "(" + op.CongregationLanguageUI.Captain + ")";
        }
        return replacedDest;
    }
}
