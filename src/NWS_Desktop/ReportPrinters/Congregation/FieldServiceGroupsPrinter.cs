/*
 * Fills a Word template with one column of cells per field service group, showing each group's
 * members, optional totals and its next field service meeting, then saves the result as Word, PDF,
 * XPS or an image. SaveSchedule does the work: it filters people, walks the sorted groups while
 * stepping across table cells, tables and appended template copies, and then trims unused cells,
 * rows and tables. GetPersonString, GetFamilyString and HasActiveParent are per-person helpers it
 * calls. All data, UI text, settings and the progress percentage live on the shared NWSDataObject
 * given to the constructor.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Fields;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    class FieldServiceGroupsPrinter
    {
        /// <summary>
        /// Source of people, groups, meetings, locations, localized labels and settings;
        /// SaveSchedule also writes WaitingProgressPercent on it.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        #region Constructor
        public FieldServiceGroupsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        #endregion

        #region Print Schedule
        /// <summary>
        /// Returns true once the file is saved, and false when there are too few groups or when any
        /// exception was caught and reported. Each group takes one cell column, with row 0 for the
        /// name, row 1 for members, row 2 for totals and row 3 for meetings.
        /// </summary>
        public bool SaveSchedule(bool groupByFamily, bool includeTotals, bool includeFieldServiceMeetings, bool includeAddresses, bool includePrivilegeTags, bool showUnassigned, bool showFamilyHeadsOnly, bool includeInactive, bool includeChildren, bool includeCLMStudents, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // With fewer than two entries in the list, which also holds the unassigned group
                // with ID 0, a dialog is shown and nothing is written.
                if (_nwsDataObject.FieldServiceGroupsListWithUnassigned.Count < 2)
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread, so this path also works
                    // when SaveSchedule is called from a background thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var noFSGMessage = new CustomErrorSmallView(_nwsDataObject.ProgramUI.NoGroupsMessage, "") { Owner = Application.Current.MainWindow, DataContext = this };
                        noFSGMessage.ShowDialog();
                    });
                    return false;
                }

                // Family-heads-only mode prints one line per family, so grouping, children and
                // students are switched off whatever the caller passed.
                if (showFamilyHeadsOnly)
                    groupByFamily = includeChildren = includeCLMStudents = false;

                IEnumerable<Person> includedPersons;
                // In the general filter && binds tighter than ||, giving three alternatives:
                // privileged people who are active (or inactive when allowed); non-privileged
                // children with an active family member when children are wanted, or any
                // non-privileged person when includeInactive is set; and non-privileged Life and
                // Ministry students when wanted. The query is deferred and is re-run on every
                // later use.
                if (showFamilyHeadsOnly)
                    includedPersons = _nwsDataObject.PersonsListHere.Where(x => x.Privilege != Privilege.No && x.FamilyHead && (x.Active || includeInactive));
                else
                    includedPersons = _nwsDataObject.PersonsListHere.Where(x => 
                        x.Privilege != Privilege.No && (x.Active || includeInactive) || 
                        x.Privilege == Privilege.No && (includeChildren && x.Child && HasActiveParent(x) || includeInactive) ||
                        x.Privilege == Privilege.No && includeCLMStudents && x.CLMStudent);

                var doc = new Document();
                // The same template path is loaded again whenever a new page is needed.
                doc.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.FieldServiceGroups);
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                #region Get Document Structure Based on Input Parameters
                // The flag is false when the template path contains "Landscape". When true, each
                // section has two group tables of 4 cells; when false, each section has one group
                // table of 6 cells.
                var landscapeDocument = true;
                if (templateFilePath.Contains("Landscape"))
                    landscapeDocument = false;

                // sectionIndex picks the template copy, innerCellIndex the cell column in the
                // current table, and docSectionPageIndex how many tables of the current section
                // are full.
                var sectionIndex = 0;
                var innerCellIndex = 0;
                var docSectionPageIndex = 0;

                // Index 1 is the first group table; table 0 is never written to here.
                var table = doc.Sections[sectionIndex].Tables[1] as Table;

                // Only groups with at least one included person are kept, sorted by name with the
                // unassigned group (ID 0) last because false sorts before true.
                var groups = _nwsDataObject.FieldServiceGroupsListWithUnassigned.Where(x => includedPersons.Any(y => y.FieldServiceGroupID == x.ID)).OrderBy(x => x.ID == 0).ThenBy(x => x.Name).ToList();
                if (!showUnassigned)
                    groups.RemoveAll(x => x.ID == 0);

                _nwsDataObject.WaitingProgressPercent = 0;
                // Each group adds an equal share, for example 5 groups add 20 each to reach 100;
                // with no groups the loop never runs.
                var percentageCompleteForOneArea = 100d / groups.Count();

                foreach (var group in groups)
                {
                    _nwsDataObject.WaitingProgressPercent += percentageCompleteForOneArea;

                    // Deferred query filtered to this group; it feeds the ordering and every total
                    // below.
                    var groupPersons = includedPersons.Where(x => x.FieldServiceGroupID == group.ID);

                    #region Process Page Switching and Setting Header Info
                    // Trace with 4-cell tables: groups 1–4 fill section 0 table 1, group 5 moves
                    // to table 2 through the else branch, and group 9 starts a new section. With
                    // 6-cell tables, group 7 starts section 1.
                    if (innerCellIndex == 0 && ((!landscapeDocument && docSectionPageIndex == 1) || (landscapeDocument && docSectionPageIndex == 2)))
                    {
                        // The appended template becomes the next section, with its own tables and
                        // placeholders.
                        doc.InsertTextFromFile(templateFilePath, FileFormat.Docx); // insert new page

                        //Update index and get new table
                        docSectionPageIndex = 0;
                        sectionIndex++;
                        // The placeholders must be replaced again because the appended copy brings
                        // fresh, unreplaced tokens.
                        HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.FieldServiceGroups);
                        HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        table = doc.Sections[sectionIndex].Tables[1] as Table;
                    }

                    else if (innerCellIndex == 0 && docSectionPageIndex == 1 && landscapeDocument)
                    {
                        // Second table of the same section, used only in the two-table layout.
                        table = doc.Sections[sectionIndex].Tables[2] as Table;
                    }
                    #endregion

                    //Name or Field Service Groups
                    table.Rows[0].Cells[innerCellIndex].Paragraphs[0].Text = group.Name;

                    #region Format Field Service Group Members and Load Data
                    //Builds field service group member list and print it
                    var fieldServiceGroupInfo = "";
                    // Holds Person objects in print order; the ID checks against it stop anyone
                    // from being listed twice.
                    var printedIds = new List<Person>();

                    //Overseer
                    var groupOverseer = groupPersons.FirstOrDefault(x => x.GroupResponsibility == GroupResponsibilities.Overseer);
                    // The overseer goes first; at this point the list is still empty, so the ID
                    // check cannot block it.
                    if (groupOverseer != null && !printedIds.Any(x => x.ID == groupOverseer.ID))
                    {
                        printedIds.Add(groupOverseer);
                        //Overseer's Family
                        if (groupByFamily)
                        {
                            // Family members are added in DOB order; FamilyID must be positive, so
                            // people without a family never match one another.
                            var overseersFamily = groupPersons.Where(x => x.FamilyID > 0 && x.FamilyID == groupOverseer.FamilyID).OrderBy(x => x.DOB);
                            foreach (var familyPerson in overseersFamily)
                                if (!printedIds.Any(x => x.ID == familyPerson.ID))
                                    printedIds.Add(familyPerson);
                        }
                    }

                    //Group Assistant
                    foreach (var assistant in groupPersons.Where(x => x.GroupResponsibility == GroupResponsibilities.Assistant))
                        if (!printedIds.Any(x => x.ID == assistant.ID))
                        {
                            // Assistants follow the overseer, each with their own family when
                            // grouping by family.
                            printedIds.Add(assistant);
                            //Assistant's Family
                            if (groupByFamily)
                            {
                                var assistantsFamily = groupPersons.Where(x => x.FamilyID > 0 && x.FamilyID == assistant.FamilyID).OrderBy(x => x.DOB);
                                foreach (var familyPerson in assistantsFamily)
                                    if (!printedIds.Any(x => x.ID == familyPerson.ID))
                                        printedIds.Add(familyPerson);
                            }
                        }

                    //Only Active Publishers, or they're included by default
                    var activePublishers = groupPersons.Where(x => x.GroupResponsibility != GroupResponsibilities.Overseer &&
                        x.GroupResponsibility != GroupResponsibilities.Assistant &&
                        (x.Active || x.Privilege == Privilege.No)).OrderBy(x => x.FullNameReverse);

                    // Family heads and people with no family sort first, so each head pulls in
                    // their family before unattached members are listed alphabetically.
                    if (groupByFamily)
                        activePublishers = activePublishers.OrderByDescending(x => x.FamilyHead || x.FamilyID <= 0).ThenBy(x => x.FullNameReverse);

                    foreach (var person in activePublishers)
                    {
                        if (!printedIds.Any(x => x.ID == person.ID))
                        {
                            // The head's family is taken from activePublishers, so relatives who
                            // are overseers, assistants or inactive publishers are not pulled in
                            // here.
                            if (groupByFamily && person.FamilyHead)
                            {
                                printedIds.Add(person);

                                //Person's Family
                                var familyPersons = activePublishers.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID).OrderBy(x => x.DOB);
                                foreach (var familyPerson in familyPersons)
                                    if (!printedIds.Any(x => x.ID == familyPerson.ID))
                                        printedIds.Add(familyPerson);
                            }
                            else
                                printedIds.Add(person);
                        }
                    }

                    // Family-heads-only mode writes family names with role tags; otherwise each
                    // person gets a formatted name line.
                    foreach (var person in printedIds)
                    {
                        if (showFamilyHeadsOnly)
                            fieldServiceGroupInfo = fieldServiceGroupInfo + GetFamilyString(person) + Environment.NewLine;
                        else
                            fieldServiceGroupInfo = fieldServiceGroupInfo + GetPersonString(person, nameFormat, includePrivilegeTags) + Environment.NewLine;
                    }

                    //Inactive
                    foreach (var person in groupPersons.Where(x => !x.Active && x.Privilege != Privilege.No))
                        if (!printedIds.Any(x => x.ID == person.ID))
                            fieldServiceGroupInfo = fieldServiceGroupInfo + GetPersonString(person, nameFormat, includePrivilegeTags) + Environment.NewLine;
                    #endregion

                    // Trailing CR/LF characters are trimmed so the cell does not end with an empty
                    // line.
                    table.Rows[1].Cells[innerCellIndex].Paragraphs[0].Text = fieldServiceGroupInfo.TrimEnd(Environment.NewLine.ToCharArray());

                    //Field Service Group Totals
                    if (includeTotals)
                    {
                        fieldServiceGroupInfo = "";

                        // The total counts every included person, so it changes with the inactive,
                        // children and student options.
                        fieldServiceGroupInfo = _nwsDataObject.CongregationLanguageUI.Total + ": " + groupPersons.Count() + Environment.NewLine;
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.Publishers + ": " + groupPersons.Count(x => x.Privilege != Privilege.UBP && x.Privilege != Privilege.No) + Environment.NewLine;
                        // Publishers excludes unbaptized and non-privileged people, who have their
                        // own lines.
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.Unbaptized + ": " + groupPersons.Count(x => x.Privilege == Privilege.UBP) + Environment.NewLine;

                        // Inactive, children and student lines appear only when those people could
                        // be included at all.
                        if (includeInactive)
                            fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.Inactive + ": " + groupPersons.Count(x => !x.Active && x.Privilege != Privilege.No) + Environment.NewLine;
                        if (includeChildren)
                            fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.Child + ": " + groupPersons.Count(x => x.Child) + Environment.NewLine;
                        if (includeCLMStudents)
                            fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.CLMStudent + ": " + groupPersons.Count(x => x.Privilege == Privilege.No && x.CLMStudent) + Environment.NewLine;

                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.Elders + ": " + groupPersons.Count(x => x.Privilege == Privilege.E) + Environment.NewLine;
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.MinisterialServants + ": " + groupPersons.Count(x => x.Privilege == Privilege.MS) + Environment.NewLine;
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.FieldMissionaries + ": " + groupPersons.Count(x => x.PioneerStatus == PioneerStatusTypes.FieldMissionary) + Environment.NewLine;
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.SpecialPioneers + ": " + groupPersons.Count(x => x.PioneerStatus == PioneerStatusTypes.SpecialPioneer) + Environment.NewLine;
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.RegularPioneers + ": " + groupPersons.Count(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer) + Environment.NewLine;
                        // The last line has no newline, so the TrimEnd at the next step only
                        // guards the optional lines.
                        fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneers + ": " + groupPersons.Count(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer);

                        table.Rows[2].Cells[innerCellIndex].Paragraphs[0].Text = fieldServiceGroupInfo.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    //Field Service Meetings
                    if (includeFieldServiceMeetings && group.ID > 0) //Don't print unassigned's service meetings
                    {
                        // Paragraph 0 of row 3 holds the heading, and the meeting text goes into a
                        // new paragraph below it.
                        table.Rows[3].Cells[innerCellIndex].Paragraphs[0].Text = _nwsDataObject.CongregationLanguageUI.FieldServiceMeetings;
                        fieldServiceGroupInfo = "";

                        // Meetings on or after the date GetNextWeekday returns for six days ago
                        // and Monday are considered, not only future ones.
                        var thisMonday = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                        // The earliest such meeting whose group list contains this group ID is
                        // used; only one meeting is printed.
                        var groupFieldServiceMeeting = _nwsDataObject.FieldServiceMeetingsList.OrderBy(x => x.DateAndTime).FirstOrDefault(x => x.DateAndTime.Date >= thisMonday.Date && x.FieldServiceGroupIDs.Contains(group.ID));
                        if (groupFieldServiceMeeting != null)
                        {
                            // The day name uses the congregation's culture, while the time uses
                            // the program's time format setting.
                            fieldServiceGroupInfo = fieldServiceGroupInfo + _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(groupFieldServiceMeeting.DateAndTime.DayOfWeek) + " " + groupFieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.TimeFormat);

                            var meetingLocation = _nwsDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == groupFieldServiceMeeting.LocationID);
                            // The location is added only when addresses are requested and the
                            // LocationID matches a known location; an empty address prints only
                            // the name.
                            if (meetingLocation != null && includeAddresses)
                            {
                                if (meetingLocation.Address != "")
                                    fieldServiceGroupInfo = fieldServiceGroupInfo + Environment.NewLine + meetingLocation.Name + Environment.NewLine + meetingLocation.Address;
                                else
                                    fieldServiceGroupInfo = fieldServiceGroupInfo + Environment.NewLine + meetingLocation.Name;
                            }

                            // Notes are added only when they contain non-whitespace text.
                            if (!string.IsNullOrWhiteSpace(groupFieldServiceMeeting.Notes))
                                fieldServiceGroupInfo = fieldServiceGroupInfo + Environment.NewLine + groupFieldServiceMeeting.Notes;
                        }
                        else
                            fieldServiceGroupInfo = _nwsDataObject.CongregationLanguageUI.None;

                        // The appended paragraph is set to left alignment explicitly.
                        var para = table.Rows[3].Cells[innerCellIndex].AddParagraph();
                        para.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                        para.Text = fieldServiceGroupInfo.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    //Update cell index for next iteration
                    innerCellIndex++;
                    //If last cell in page, switch to other table on landscape paper and back to first if portrait or at the end
                    if ((!landscapeDocument && innerCellIndex >= 6) || (landscapeDocument && innerCellIndex >= 4))
                    {
                        // When a table is full, the next group starts at cell 0 of the next table
                        // or page, as decided at the top of the loop.
                        docSectionPageIndex++;
                        innerCellIndex = 0;
                    }

                }

                //remove extra cells for final page
                if (landscapeDocument)
                {
                    // Cells are removed from the last used table only; more than 20 groups (or 18
                    // with 6-cell tables) leaves all cells in place.
                    if (groups.Count() <= 4)
                    {
                        table = doc.Sections[0].Tables[1] as Table;
                        // Removes from the right, for example with 2 groups i=4 removes cell 3 and
                        // i=3 removes cell 2, in every row. With exactly 4 the loop does nothing.
                        for (var i = 4; i > groups.Count(); i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 8)
                    {
                        // Groups 5–8 sit in section 0's second table, so the count is offset by 4
                        // before trimming.
                        table = doc.Sections[0].Tables[2] as Table;
                        for (var i = 4; i > groups.Count() - 4; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 12)
                    {
                        // Sections hold 8 groups each in this layout, so 9–12 land in section 1
                        // table 1 and the offset is 8.
                        table = doc.Sections[1].Tables[1] as Table;
                        for (var i = 4; i > groups.Count() - 8; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 16)
                    {
                        table = doc.Sections[1].Tables[2] as Table;
                        for (var i = 4; i > groups.Count() - 12; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 20)
                    {
                        table = doc.Sections[2].Tables[1] as Table;
                        for (var i = 4; i > groups.Count() - 16; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }

                }
                else //Portrait
                {
                    // One table of 6 per section, so the offset grows by 6 per section.
                    if (groups.Count() <= 6)
                    {
                        table = doc.Sections[0].Tables[1] as Table;
                        for (var i = 6; i > groups.Count(); i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 12)
                    {
                        table = doc.Sections[1].Tables[1] as Table;
                        for (var i = 6; i > groups.Count() - 6; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                    else if (groups.Count() <= 18)
                    {
                        table = doc.Sections[2].Tables[1] as Table;
                        for (var i = 6; i > groups.Count() - 12; i--)
                            for (var j = 0; j < table.Rows.Count; j++)
                                table.Rows[j].Cells.RemoveAt(i - 1);
                    }
                }

                //Remove table fields when needed
                for (int i = 0; i < doc.Sections.Count; i++)
                {
                    //first table
                    table = doc.Sections[i].Tables[1] as Table;
                    // Row 3 is removed before row 2; removing row 2 first would shift the meetings
                    // row to index 2 and the second RemoveAt would hit the wrong row.
                    if (!includeFieldServiceMeetings)
                        table.Rows.RemoveAt(3);
                    if (!includeTotals)
                        table.Rows.RemoveAt(2);

                    //second table
                    if (landscapeDocument)
                    {
                        table = doc.Sections[i].Tables[2] as Table;
                        if (!includeFieldServiceMeetings)
                            table.Rows.RemoveAt(3);
                        if (!includeTotals)
                            table.Rows.RemoveAt(2);
                    }
                }

                //If tables are empty (unformatted) remove them from document
                if (landscapeDocument)
                {
                    // For these counts the last section's second table received no group, so the
                    // whole table is dropped. After 4 groups the last section is 0, after 12 it is
                    // 1, and after 20 it is 2.
                    if (groups.Count() <= 4)
                        doc.Sections[0].Tables.RemoveAt(2);

                    else if (groups.Count() > 8 && groups.Count() <= 12)
                        doc.Sections[1].Tables.RemoveAt(2);

                    else if (groups.Count() > 16 && groups.Count() <= 20)
                        doc.Sections[2].Tables.RemoveAt(2);
                }

                #endregion

                //Save the Document
                switch (fileFormat)
                {
                    // Any other format value saves nothing but still returns true.
                    case ReportFileFormats.Word:
                        doc.SaveToFile(outputFile, FileFormat.Docx);
                        break;
                    case ReportFileFormats.PDF:
                        doc.SaveToFile(outputFile, FileFormat.PDF);
                        break;
                    case ReportFileFormats.XPS:
                        doc.SaveToFile(outputFile, FileFormat.XPS);
                        break;
                    case ReportFileFormats.Image:
                        ImageType itype = ImageType.Metafile;
                        // Only page 0 is rendered, as a metafile image, then written to disk as
                        // PNG.
                        doc.SaveToImages(0, itype)
                            .Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }
                doc.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while loading, filling or saving is reported through the shared UI
                // text and turns into a false result.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
        #endregion

        #region Person String Formatting
        /// <summary>
        /// Builds one member line: an optional role prefix, the formatted name with a trailing
        /// space, then bracketed tags. For example, an elder overseer who is a regular pioneer
        /// becomes "&lt;overseer abbr&gt;: Name (&lt;elder abbr&gt;)(&lt;regular pioneer
        /// abbr&gt;)".
        /// </summary>
        private string GetPersonString(Person person, NameFormats nameFormat, bool includePrivilegeTags)
        {
            var personString = "";

            if (includePrivilegeTags)
            {
                if (person.GroupResponsibility == GroupResponsibilities.Overseer)
                {
                    // An overseer who is an elder gets the overseer abbreviation; any other
                    // overseer gets the servant abbreviation.
                    if (person.Privilege == Privilege.E)
                        personString = personString + _nwsDataObject.CongregationLanguageUI.GroupOverseerAbbreviation + ": ";
                    else
                        personString = personString + _nwsDataObject.CongregationLanguageUI.GroupServantAbbreviation + ": ";
                }

                else if (person.GroupResponsibility == GroupResponsibilities.Assistant)
                    personString = personString + _nwsDataObject.CongregationLanguageUI.GroupAssistantAbbreviation + ": ";
            }

            // The trailing space remains even without tags, since only newline characters are
            // trimmed later.
            personString = personString + _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false) + " ";

            if (includePrivilegeTags)
            {
                // Only the first matching privilege tag is added, checked in order: elder,
                // ministerial servant, unbaptized, student, child, and other non-privileged
                // people.
                if (person.Privilege == Privilege.E)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.ElderAbbreviation + ")";
                else if (person.Privilege == Privilege.MS)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.MinisterialServantAbbreviation + ")";
                else if (person.Privilege == Privilege.UBP)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.UnbaptizedPublisherAbbreviation + ")";
                else if (person.Privilege == Privilege.No && person.CLMStudent)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.ChristianLifeMinistryAbbreviation + ")";
                else if (person.Child) 
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.Child + ")";
                else if (person.Privilege == Privilege.No && !person.CLMStudent)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.StudentAbbreviation + ")";
                // The inactive tag applies only to privileged people, matching the inactive rule
                // used in the totals.
                if (!person.Active && person.Privilege != Privilege.No)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.Inactive + ")";
                if (person.PioneerStatus == PioneerStatusTypes.FieldMissionary)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.FieldMissionaryAbbreviation + ")";
                // The field missionary tag is checked on its own; the other three pioneer statuses
                // form an else chain, so at most one of them is added.
                if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.SpecialPioneerAbbreviation + ")";
                else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.RegularPioneerAbbreviation + ")";
                else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
                    personString = personString + "(" + _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneerAbbreviation + ")";
            }

            return personString;
        }

        /// <summary>
        /// Family-heads-only line: the family name from the person's FamilyID, followed by two
        /// spaces and a role abbreviation for overseers and assistants; privilege tags are not
        /// added here.
        /// </summary>
        private string GetFamilyString(Person person)
        {
            var personString = _nwsDataObject.GetFamilyName(person.FamilyID);

            if (person.GroupResponsibility == GroupResponsibilities.Overseer)
            {
                if (person.Privilege == Privilege.E)
                    personString += "  " + _nwsDataObject.CongregationLanguageUI.GroupOverseerAbbreviation;
                else
                    personString += "  " + _nwsDataObject.CongregationLanguageUI.GroupServantAbbreviation;
            }

            else if (person.GroupResponsibility == GroupResponsibilities.Assistant)
                personString += "  " + _nwsDataObject.CongregationLanguageUI.GroupAssistantAbbreviation;

            return personString;
        }

        /// <summary>
        /// Searches the full PersonsList rather than PersonsListHere, and any active member of the
        /// same positive FamilyID counts, including the child itself if active.
        /// </summary>
        private bool HasActiveParent(Person person)
        {
            return _nwsDataObject.PersonsList.Any(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && x.Active);
        }
        #endregion
    }
}
