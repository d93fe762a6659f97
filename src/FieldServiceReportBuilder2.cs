/*
 * Fills a Word template with a directory of field service groups and saves it as Word, PDF, RTF or
 * a PNG image. PrintFieldServiceReport filters the congregation's people, builds an ordered list
 * of names for each group and writes one group per table column. When a section's tables fill up,
 * it appends another copy of the template. After all groups are written it trims unused columns,
 * unused rows and any unused second table. The small nested classes hold the state for the
 * predicates passed to LINQ, and DelegateCache keeps one instance of each lambda for reuse.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

/// <summary>
/// Builds the report from the data in the view model passed to the primary constructor; each call
/// to PrintFieldServiceReport loads its own Document and does all its work inside that call.
/// </summary>
internal sealed class FieldServiceReportBuilder2(CongregationDataViewModel viewModel)
{
    /// <summary>
    /// Nested ReportFlags reads this field through its Builder reference to reach the program UI
    /// strings and the person lists.
    /// </summary>
    private readonly CongregationDataViewModel ViewModel = viewModel;

    /// <summary>
    /// Returns true once the document is saved, or false when there are fewer than two group
    /// entries or any step throws. Each group fills one table column: row 0 holds its name, row 1
    /// its members, row 2 statistics and row 3 its next meeting. In split layout each section has
    /// two four-column tables; otherwise it has one six-column table.
    /// </summary>
    public bool PrintFieldServiceReport(bool groupByFamily, bool includeStatistics, bool includeMeetings, bool includeLocation, bool showPrivileges, bool includeUnassigned, bool familiesOnly, bool includeInactive, bool includeChildren, bool includeStudents, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        string text;
        GroupPersonSelection selection;
        Table table;
        Document document;
        List<FieldServiceGroup> groups;
        List<Person> listed;
        int column;
        GroupScope scope;
        MeetingSelection meetingSelection;
        FamilyHeadSelection headSelection;
        bool splitTables;
        int filledTables;
        PersonFamilyCollector collector;
        ReportFlags flags = new()
        {
            Builder = this,
            IncludeInactive = includeInactive,
            IncludeChildren = includeChildren,
            IncludeStudents = includeStudents
        };
        int sectionIndex;
        Func<Person, bool> predicate;
        FieldServiceLocation location;
        int index;
        IOrderedEnumerable<Person> ordered;
        IEnumerator<Person> overseerFamily, assistants, assistantFamily, remaining, headFamily, inactiveMembers;

        // Every exception in the build goes to the catch below, so a missing table, section or
        // file is reported to the user as a failed print.
        try
        {
            scope = new GroupScope()
            {
                Flags = flags
            };
            // With fewer than two entries there is nothing to print, so a dialog is shown on the
            // UI thread and the method stops before touching the template.
            if (ViewModel.FieldServiceGroupsListWithUnassigned.Count < 2)
            {
                // Dispatcher.Invoke creates the MessageDialog on the UI thread even when this
                // method runs on another thread.
                Application.Current.Dispatcher.Invoke(scope.Flags.ShowNoGroupsMessage);
                return false;
            }
            // A families-only listing shows only family heads, so grouping by family and counting
            // children or students are turned off before the people filter is chosen.
            if (familiesOnly)
            {
                groupByFamily = scope.Flags.IncludeChildren = scope.Flags.IncludeStudents = false;
            }
            // This is a deferred query, so it is evaluated again on every Any, Where or Count over
            // it and reflects the flags as they stand at that moment.
            scope.People = familiesOnly
                ? ViewModel.PersonsListHere.Where(scope.Flags.IsEligibleFamilyHead)
                : ViewModel.PersonsListHere.Where(scope.Flags.IsEligibleForList);
            // The template is loaded once here; more copies are appended later as sections fill
            // up.
            document = new Document();
            document.LoadFromFile(templatePath);
            // Placeholders in the first copy of the template get the localized title, the
            // congregation name and the print date formatted with the user's date format.
            HelperMethods.ReplaceDocumentText(document, "[[GROUPS]]", ViewModel.CongregationLanguageUI.FieldServiceGroups);
            HelperMethods.ReplaceDocumentText(document, "[[CONGREGATIONNAME]]", ViewModel.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "[[PRINTDATE]]", ViewModel.CongregationLanguageUI.Printed + "\t" + DateTime.Now.ToString(ViewModel.Settings.DateFormat));
            // Only the named no-column-meeting template uses the single six-column table per
            // section; every other template is treated as having two four-column tables.
            splitTables = true;
            if (templatePath.Contains("Congregation_Directory_Template_No_Col_Meet.docx"))
            {
                splitTables = false;
            }
            sectionIndex = 0;
            column = 0;
            filledTables = 0;
            // Index 1 is the first group table in the expected template layout; in split layout
            // index 2 is the second.
            table = document.Sections[sectionIndex].Tables[1] as Table;
            // Only groups with at least one eligible person are kept. Sorting on ID == 0 puts
            // false first, so the group with ID 0 comes last and the rest are sorted by name. For
            // example, groups with IDs 0, 5 and 3 named "Z", "B" and "A" come out as A, B, then
            // the ID 0 group.
            groups = [.. ViewModel.FieldServiceGroupsListWithUnassigned.Where(scope.HasMembersInGroup).OrderBy(DelegateCache.UnassignedGroupFilter ??= a => a.ID == 0).ThenBy(DelegateCache.GroupNameSelector ??= a => a.Name)];
            // When unassigned people are not wanted, the ID 0 entry is removed after sorting, so
            // the remaining order is unchanged.
            if (!includeUnassigned)
            {
                groups.RemoveAll(DelegateCache.UnsavedGroupPredicate ??= a => a.ID == 0);
            }
            // Progress rises by an equal share for each group; with 8 groups each step adds 12.5,
            // reaching 100 after the last one.
            ViewModel.WaitingProgressPercent = 0;
            double progressStep = 100d / groups.Count();
            foreach (FieldServiceGroup group in groups)
            {
                GroupMemberFilter groupFilter = new()
                {
                    Scope = scope,
                    Group = group
                };
                selection = new GroupPersonSelection()
                {
                    Group = groupFilter
                };
                ViewModel.WaitingProgressPercent += progressStep;
                // Members is also deferred: it is re-run each time it is enumerated or counted
                // below.
                selection.Members = selection.Group.Scope.People.Where(selection.Group.IsInGroup);
                // A new section is only needed at the start of a fresh column block, once every
                // table in the current section is full: one table in the six-column layout, two in
                // the split layout.
                if (column == 0)
                {
                    if ((!splitTables && filledTables == 1) | (splitTables && filledTables == 2))
                    {
                        // Appends another copy of the template as a new section. The replacements
                        // are run again so the placeholders carried in by that copy are filled,
                        // and writing then moves to the new section's first table.
                        document.InsertTextFromFile(templatePath, FileFormat.Docx);
                        filledTables = 0;
                        sectionIndex++;
                        HelperMethods.ReplaceDocumentText(document, "[[GROUPS]]", ViewModel.CongregationLanguageUI.FieldServiceGroups);
                        HelperMethods.ReplaceDocumentText(document, "[[CONGREGATIONNAME]]", ViewModel.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(document, "[[PRINTDATE]]", ViewModel.CongregationLanguageUI.Printed + "\t" + DateTime.Now.ToString(ViewModel.Settings.DateFormat));
                        table = document.Sections[sectionIndex].Tables[1] as Table;
                    }
                }
                // In split layout, once the first table of a section is full, the next four groups
                // go to the second table of the same section. For example, the fifth group lands
                // in column 0 of Tables[2] in section 0.
                if (((column == 0) & (filledTables == 1)) && splitTables)
                {
                    table = document.Sections[sectionIndex].Tables[2] as Table;
                }
                // The group's name goes in the header row of this group's column.
                table.Rows[0].Cells[column].Paragraphs[0].Text = selection.Group.Group.Name;
                text = string.Empty;
                listed = [];
                // The overseer, if any, is listed first. With grouping by family, the overseer's
                // relatives follow, ordered by date of birth, and each person is added to listed
                // only once.
                selection.Overseer = selection.Members.FirstOrDefault(p => p.GroupResponsibility == GroupResponsibilities.Overseer);
                if (selection.Overseer != null && !listed.Any(selection.MatchesSelectedOverseer))
                {
                    listed.Add(selection.Overseer);
                    // The family predicate is stored on the selection on first use, so the same
                    // delegate is reused for the overseer's family query.
                    if (groupByFamily)
                    {
                        IEnumerable<Person> members = selection.Members;
                        Func<Person, bool> overseerFilter = selection.FamilyFilter;
                        if (overseerFilter == null)
                        {
                            selection.FamilyFilter = predicate = selection.IsSameFamilyAsOverseer;
                            overseerFilter = predicate;
                        }
                        // People with a family ID of zero or less never match, so an overseer
                        // without a family brings in no relatives.
                        overseerFamily = members.Where(overseerFilter).OrderBy(DelegateCache.PersonBirthDateSelector ??= a => a.DOB).GetEnumerator();
                        try
                        {
                            while (overseerFamily.MoveNext())
                            {
                                PersonIdMatcher overseerMember = new()
                                {
                                    Person = overseerFamily.Current
                                };
                                if (!listed.Any(overseerMember.MatchesPerson))
                                {
                                    listed.Add(overseerMember.Person);
                                }
                            }
                        }
                        finally
                        {
                            if (overseerFamily != null)
                            {
                                overseerFamily.Dispose();
                            }
                        }
                    }
                }
                // Each assistant not already listed comes next, in member order. With grouping by
                // family, each assistant is followed by relatives not yet listed, ordered by date
                // of birth.
                assistants = selection.Members.Where(DelegateCache.AssistantFilter ??= a => a.GroupResponsibility == GroupResponsibilities.Assistant).GetEnumerator();
                try
                {
                    while (assistants.MoveNext())
                    {
                        collector = new PersonFamilyCollector()
                        {
                            Person = assistants.Current
                        };
                        if (!listed.Any(collector.MatchesPerson))
                        {
                            listed.Add(collector.Person);
                            if (groupByFamily)
                            {
                                IEnumerable<Person> members = selection.Members;
                                Func<Person, bool> familyFilter = collector.FamilyFilter;
                                if (familyFilter == null)
                                {
                                    collector.FamilyFilter = predicate = collector.IsSameFamily;
                                    familyFilter = predicate;
                                }
                                // A fresh PersonFamilyCollector is made for each assistant, so its
                                // cached FamilyFilter always matches the current assistant's
                                // family.
                                assistantFamily = members.Where(familyFilter).OrderBy(DelegateCache.PersonBirthDateSortSelector ??= a => a.DOB).GetEnumerator();
                                try
                                {
                                    while (assistantFamily.MoveNext())
                                    {
                                        PersonMatchFilter assistantMember = new()
                                        {
                                            Person = assistantFamily.Current
                                        };
                                        if (!listed.Any(assistantMember.MatchesPerson))
                                        {
                                            listed.Add(assistantMember.Person);
                                        }
                                    }
                                }
                                finally
                                {
                                    if (assistantFamily != null)
                                    {
                                        assistantFamily.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (assistants != null)
                    {
                        assistants.Dispose();
                    }
                }
                // Everyone else follows: people who are neither overseer nor assistant and are
                // either active or have Privilege.No. They are sorted by reversed full name.
                // Inactive publishers are left out here and appended at the end.
                ordered = selection.Members
                        .Where(p => p.GroupResponsibility != GroupResponsibilities.Overseer && p.GroupResponsibility != GroupResponsibilities.Assistant && (p.Active || p.Privilege == Privilege.No))
                        .OrderBy(DelegateCache.PersonFullNameSelector ??= a => a.FullNameReverse);
                if (groupByFamily)
                {
                    // The re-sort puts people for whom ShouldListPerson is true first. Those are
                    // family heads, people without a family, and people whose family has no active
                    // head in this group. Relatives of a listed head sort after them and are
                    // pulled in with their head, keeping name order within each part.
                    ordered = ordered.OrderByDescending(selection.ShouldListPerson).ThenBy(p => p.FullNameReverse);
                }
                // The loop walks the sorted people and skips anyone already listed, for instance a
                // relative of the overseer or of an assistant.
                remaining = ordered.GetEnumerator();
                try
                {
                    while (remaining.MoveNext())
                    {
                        headSelection = new FamilyHeadSelection()
                        {
                            Person = remaining.Current
                        };
                        if (!listed.Any(headSelection.MatchesSelf))
                        {
                            if (groupByFamily)
                            {
                                // A family head is added together with their relatives drawn from
                                // the same sorted set, ordered by date of birth. The continue
                                // skips the single add below, and the finally block still disposes
                                // the family enumerator.
                                if (headSelection.Person.FamilyHead)
                                {
                                    listed.Add(headSelection.Person);
                                    // Relatives are drawn from ordered, not from all members, so
                                    // an overseer, an assistant or an inactive publisher is not
                                    // pulled in here as a relative.
                                    headFamily = ordered.Where(headSelection.FamilyFilter ??= headSelection.IsSameFamilyAsHead).OrderBy(DelegateCache.PersonBirthDateOrderSelector ??= a => a.DOB).GetEnumerator();
                                    try
                                    {
                                        while (headFamily.MoveNext())
                                        {
                                            PersonIdFilter familyMember = new()
                                            {
                                                Person = headFamily.Current
                                            };
                                            if (!listed.Any(familyMember.MatchesPerson))
                                            {
                                                listed.Add(familyMember.Person);
                                            }
                                        }
                                        // Jumping to the next person here keeps the head from
                                        // being added a second time by the line after this block.
                                        continue;
                                    }
                                    finally
                                    {
                                        if (headFamily != null)
                                        {
                                            headFamily.Dispose();
                                        }
                                    }
                                }
                                // Non-heads reached here have no family, have no head who is
                                // active or has Privilege.No in the group, or were not pulled in
                                // under their head, so they are listed by themselves.
                                listed.Add(headSelection.Person);
                            }
                            else
                            {
                                listed.Add(headSelection.Person);
                            }
                        }
                    }
                }
                finally
                {
                    if (remaining != null)
                    {
                        remaining.Dispose();
                    }
                }
                // In families-only mode each entry is the family name with a role tag. Otherwise
                // each entry is the person's label with optional role and privilege tags. Entries
                // are separated by newlines.
                foreach (Person person in listed)
                {
                    text = familiesOnly ? text + FormatFamilyEntry(person) + Environment.NewLine : text + FormatPersonEntry(person, nameFormat, showPrivileges) + Environment.NewLine;
                }

                // Inactive publishers not already placed in the list are appended after everyone
                // else. They are formatted as person entries and are only present when the people
                // filter let inactive people through.
                inactiveMembers = selection.Members.Where(DelegateCache.InactiveFilter ??= a => !a.Active && !(a.Privilege == Privilege.No)).GetEnumerator();
                try
                {
                    while (inactiveMembers.MoveNext())
                    {
                        Person inactivePerson = inactiveMembers.Current;
                        if (!listed.Any(p => inactivePerson.MatchesPersonIDOrID(p.ID)))
                        {
                            text = text + FormatPersonEntry(inactivePerson, nameFormat, showPrivileges) + Environment.NewLine;
                        }
                    }
                }
                finally
                {
                    if (inactiveMembers != null)
                    {
                        inactiveMembers.Dispose();
                    }
                }
                // Trailing carriage returns and line feeds are trimmed so the cell does not end
                // with an empty line.
                table.Rows[1].Cells[column].Paragraphs[0].Text = text.TrimEnd(Environment.NewLine.ToCharArray());
                if (includeStatistics)
                {
                    text = string.Empty;
                    // Each statistic is a localized label, a newline, then a count over this
                    // group's members. The total counts everyone the people filter kept, including
                    // children and students when those are included.
                    text = ViewModel.CongregationLanguageUI.Total + ":" + Environment.NewLine + selection.Members.Count() + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.Publishers + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.PublisherFilter ??= a => a.Privilege != Privilege.UBP && !(a.Privilege == Privilege.No)) + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.Unbaptized + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.UnbaptizedFilter ??= a => a.Privilege == Privilege.UBP) + Environment.NewLine;
                    // Optional counts appear only for the categories the people filter was allowed
                    // to include; inactive counts cover only people whose privilege is not
                    // Privilege.No.
                    if (selection.Group.Scope.Flags.IncludeInactive)
                    {
                        text = text + ViewModel.CongregationLanguageUI.Inactive + ":" + Environment.NewLine + selection.Members.Count(selection.Group.IsInactiveInGroup) + Environment.NewLine;
                    }
                    if (selection.Group.Scope.Flags.IncludeChildren)
                    {
                        text = text + ViewModel.CongregationLanguageUI.Child + ":" + Environment.NewLine + selection.Members.Count(selection.Group.IsChildInGroup) + Environment.NewLine;
                    }
                    if (selection.Group.Scope.Flags.IncludeStudents)
                    {
                        text = text + ViewModel.CongregationLanguageUI.CLMStudent + ":" + Environment.NewLine + selection.Members.Count(selection.Group.IsCLMStudentInGroup) + Environment.NewLine;
                    }
                    // Elders, ministerial servants and each pioneer status are counted separately;
                    // one person can add to both a privilege count and a pioneer count.
                    text = text + ViewModel.CongregationLanguageUI.Elders + ":" + Environment.NewLine + selection.Members.Count(p => p.Privilege == Privilege.E) + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.MinisterialServants + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.MinisterialServantFilter ??= a => a.Privilege == Privilege.MS) + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.FieldMissionaries + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.FieldMissionaryFilter ??= a => a.PioneerStatus == PioneerStatusTypes.FieldMissionary) + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.SpecialPioneers + ":" + Environment.NewLine + selection.Members.Count(p => p.PioneerStatus == PioneerStatusTypes.SpecialPioneer) + Environment.NewLine +
                    ViewModel.CongregationLanguageUI.RegularPioneers + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.RegularPioneerFilter ??= a => a.PioneerStatus == PioneerStatusTypes.RegularPioneer) + Environment.NewLine;
                    // The last line has no trailing newline; the TrimEnd below covers the earlier
                    // lines when this is the only text.
                    text += ViewModel.CongregationLanguageUI.AuxiliaryPioneers + ":" + Environment.NewLine + selection.Members.Count(DelegateCache.AuxiliaryPioneerFilter ??= a => a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer);

                    table.Rows[2].Cells[column].Paragraphs[0].Text = text.TrimEnd(Environment.NewLine.ToCharArray());
                }
                // Meetings are looked up only for groups with a positive ID, so the unassigned
                // entry leaves this row as the template has it.
                if (includeMeetings && selection.Group.Group.ID > 0)
                {
                    meetingSelection = new MeetingSelection()
                    {
                        Selection = selection
                    };
                    table.Rows[3].Cells[column].Paragraphs[0].Text = ViewModel.CongregationLanguageUI.FieldServiceMeetings;
                    text = string.Empty;
                    // The search starts at the date GetNextWeekday returns for Monday, beginning
                    // six days before today. The earliest meeting on or after that date that lists
                    // this group's ID is chosen.
                    meetingSelection.MeetingDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                    // MeetingSelection reads MeetingDate and Selection in its predicate, so both
                    // must be set before this query runs.
                    meetingSelection.Meeting = ViewModel.FieldServiceMeetingsList.OrderBy(DelegateCache.MeetingDateSelector ??= a => a.DateAndTime).FirstOrDefault(meetingSelection.MatchesGroupMeeting);
                    if (meetingSelection.Meeting != null)
                    {
                        text = text + ViewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(meetingSelection.Meeting.DateAndTime.DayOfWeek) + ", " + meetingSelection.Meeting.DateAndTime.ToString(ViewModel.Settings.TimeFormat);
                        location = ViewModel.FieldServiceLocationsList.FirstOrDefault(meetingSelection.MatchesLocation);
                        // The location is added only when it was found and locations are wanted.
                        // The address goes on its own line after the name when it is not empty.
                        if (location != null & includeLocation)
                        {
                            if (location.Address != string.Empty)
                            {
                                text = text + Environment.NewLine + location.Name + Environment.NewLine + location.Address;
                            }
                            else
                            {
                                text = text + Environment.NewLine + location.Name;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(meetingSelection.Meeting.Notes))
                        {
                            text = text + Environment.NewLine + meetingSelection.Meeting.Notes;
                        }
                    }
                    else
                    {
                        text = ViewModel.CongregationLanguageUI.None;
                    }
                    // The meeting heading stays in the cell's first paragraph; the details go in a
                    // new left-aligned paragraph below it.
                    Paragraph paragraph = table.Rows[3].Cells[column].AddParagraph();
                    paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                    paragraph.Text = text.TrimEnd(Environment.NewLine.ToCharArray());
                }
                // Moves to the next column. When the table is full (four columns when split, six
                // otherwise), the filled-table count goes up and the column resets to 0, which
                // triggers the table or section change at the top of the loop.
                column++;
                // In split layout the four-column test fires first, so column never reaches 6
                // there.
                if (column >= 6 || (splitTables && column >= 4))
                {
                    filledTables++;
                    column = 0;
                }
            }
            // Unused columns are cut from the last table that received groups. Cells are removed
            // from the highest index down in every row so lower indices stay valid. For example, 3
            // groups in split layout remove only cell index 3 from section 0's first table.
            if (splitTables)
            {
                if (groups.Count <= 4)
                {
                    table = document.Sections[0].Tables[1] as Table;
                    // The loop keeps cellIndex down to groups.Count + 1; with exactly 4 groups it
                    // runs zero times.
                    for (int cellIndex = 4; cellIndex > groups.Count; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 8)
                {
                    // For 5 to 8 groups the last used table is section 0's second table, holding
                    // groups.Count − 4 columns. With 5 groups, cells 3, 2 and 1 are removed,
                    // leaving one column.
                    table = document.Sections[0].Tables[2] as Table;
                    for (int cellIndex = 4; cellIndex > groups.Count - 4; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 12)
                {
                    // The same pattern continues for each further block of four: the table is
                    // picked by section and position, and the columns kept are groups.Count minus
                    // the groups placed earlier. With 10 groups, two columns remain in section 1's
                    // first table.
                    table = document.Sections[1].Tables[1] as Table;
                    for (int cellIndex = 4; cellIndex > groups.Count - 8; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 16)
                {
                    table = document.Sections[1].Tables[2] as Table;
                    for (int cellIndex = 4; cellIndex > groups.Count - 12; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 20)
                {
                    table = document.Sections[2].Tables[1] as Table;
                    for (int cellIndex = 4; cellIndex > groups.Count - 16; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
            }
            else
            {
                // In the six-column layout there is one table per section, so the kept count is
                // groups.Count minus six per earlier section. With 8 groups, cells 5, 4, 3 and 2
                // of section 1 are removed, leaving two columns.
                if (groups.Count <= 6)
                {
                    table = document.Sections[0].Tables[1] as Table;
                    for (int cellIndex = 6; cellIndex > groups.Count; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 12)
                {
                    table = document.Sections[1].Tables[1] as Table;
                    for (int cellIndex = 6; cellIndex > groups.Count - 6; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
                else if (groups.Count <= 18)
                {
                    table = document.Sections[2].Tables[1] as Table;
                    for (int cellIndex = 6; cellIndex > groups.Count - 12; cellIndex--)
                    {
                        int rowIndex = 0;
                        while (rowIndex < table.Rows.Count)
                        {
                            table.Rows[rowIndex].Cells.RemoveAt(cellIndex - 1);
                            rowIndex++;
                        }
                    }
                }
            }
            // Each section's group tables lose the meeting row and the statistics row when those
            // are not wanted. Row 3 is removed before row 2 so index 2 still points at the
            // statistics row.
            for (index = 0; index < document.Sections.Count; index++)
            {
                table = document.Sections[index].Tables[1] as Table;
                if (!includeMeetings)
                {
                    // This runs before the unused second table is dropped below, so Tables[2]
                    // still exists in every section of a split document.
                    table.Rows.RemoveAt(3);
                }
                if (!includeStatistics)
                {
                    table.Rows.RemoveAt(2);
                }
                if (splitTables)
                {
                    table = document.Sections[index].Tables[2] as Table;
                    if (!includeMeetings)
                    {
                        table.Rows.RemoveAt(3);
                    }
                    if (!includeStatistics)
                    {
                        table.Rows.RemoveAt(2);
                    }
                }
            }
            // Where a split document's last section used only its first table (1–4, 9–12 or 17–20
            // groups), the empty second table is removed from that section.
            if (splitTables)
            {
                if (groups.Count <= 4)
                {
                    document.Sections[0].Tables.RemoveAt(2);
                }
                else if (groups.Count > 8 && groups.Count <= 12)
                {
                    document.Sections[1].Tables.RemoveAt(2);
                }
                else if (groups.Count > 16 && groups.Count <= 20)
                {
                    document.Sections[2].Tables.RemoveAt(2);
                }
            }
            // The output format picks the Spire.Doc file format used to save the document.
            switch (exportFormat)
            {
                case ExportFormat.Word:
                    document.SaveToFile(outputPath, FileFormat.Docx);
                    break;
                case ExportFormat.PDF:
                    document.SaveToFile(outputPath, FileFormat.PDF);
                    break;
                case ExportFormat.RTF:
                    document.SaveToFile(outputPath, FileFormat.Rtf);
                    break;
                // Only the first page is rendered as an image and written as a PNG.
                case ExportFormat.Image:
                    {
                        Image png = document.SaveToImages(0, ImageType.Bitmap);
                        png.Save(outputPath, ImageFormat.Png);
                        break;
                    }
            }
            document.Close();
            return true;
        }
        catch (Exception exception)
        {
            // The error is reported through the program UI, and false tells the caller the report
            // was not produced.
            HelperMethods.ReportException(exception, ViewModel.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Builds one person's entry. With privileges shown, an overseer or assistant tag goes on its
    /// own line first, then the label from GetPersonLabel followed by "\n", then the privilege
    /// tags. For example, an elder overseer who is a regular pioneer yields the overseer tag, a
    /// newline, the label, a newline, then the elder and regular pioneer tags.
    /// </summary>
    private string FormatPersonEntry(Person person, NameFormat nameFormat, bool showPrivileges)
    {
        string entry = string.Empty;
        // An overseer who is an elder gets the group overseer tag; any other overseer gets the
        // group servant tag.
        if (showPrivileges)
        {
            if (person.GroupResponsibility == GroupResponsibilities.Overseer)
            {
                if (person.Privilege == Privilege.E)
                {
                    entry = entry + ViewModel.CongregationLanguageUI.GroupOverseerAbbreviation + Environment.NewLine;
                }
                else
                {
                    entry = entry + ViewModel.CongregationLanguageUI.GroupServantAbbreviation + Environment.NewLine;
                }
            }
            else if (person.GroupResponsibility == GroupResponsibilities.Assistant)
            {
                entry = entry + ViewModel.CongregationLanguageUI.GroupAssistantAbbreviation + Environment.NewLine;
            }
        }
        // Because "\n" follows the label, any tags added below appear on the line after the name.
        entry = entry + ViewModel.GetPersonLabel(person.ID, nameFormat, false) + "\n";
        if (showPrivileges)
        {
            // Only the first matching case adds a tag. A CLM student with Privilege.No gets the
            // CLM tag even when also a child, and a child takes the child tag before the student
            // tag.
            if (person.Privilege == Privilege.E)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.ElderAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.MS)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.MinisterialServantAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.UBP)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.UnbaptizedPublisherAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.No && person.CLMStudent)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.ChristianLifeMinistryAbbreviation + ")";
            }
            else if (person.Child)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.Child + ")";
            }
            else if (person.Privilege == Privilege.No && !person.CLMStudent)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.StudentAbbreviation + ")";
            }
            // The inactive tag applies only to people whose privilege is not Privilege.No;
            // children and students never get it.
            if (!person.Active && person.Privilege != Privilege.No)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.Inactive + ")";
            }
            // Field missionary is tested by itself; the remaining pioneer statuses form a chain,
            // so at most one of them adds a tag.
            if (person.PioneerStatus == PioneerStatusTypes.FieldMissionary)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.FieldMissionaryAbbreviation + ")";
            }
            // Each status adds its own abbreviation in parentheses after any privilege tag.
            if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.SpecialPioneerAbbreviation + ")";
            }
            else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.RegularPioneerAbbreviation + ")";
            }
            else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
            {
                entry = entry + " (" + ViewModel.CongregationLanguageUI.AuxiliaryPioneerAbbreviation + ")";
            }
        }
        return entry;
    }
    /// <summary>
    /// Builds a families-only entry: the family name from the view model, then, for an overseer or
    /// assistant, the string StringResolver returns for the shown key followed by the role
    /// abbreviation.
    /// </summary>
    private string FormatFamilyEntry(Person person)
    {
        // The family name is looked up by the person's FamilyID, so a family head's entry stands
        // for the whole family.
        string entry = ViewModel.GetFamilyName(person.FamilyID);
        // As in FormatPersonEntry, an overseer who is an elder gets the overseer tag and any other
        // overseer gets the servant tag.
        if (person.GroupResponsibility == GroupResponsibilities.Overseer)
        {
            if (person.Privilege == Privilege.E)
            {
                entry = entry + StringResolver.GetString(-280767183) + ViewModel.CongregationLanguageUI.GroupOverseerAbbreviation;
            }
            else
            {
                entry = entry + StringResolver.GetString(-280767183) + ViewModel.CongregationLanguageUI.GroupServantAbbreviation;
            }
        }
        else if (person.GroupResponsibility == GroupResponsibilities.Assistant)
        {
            entry = entry + StringResolver.GetString(-280767183) + ViewModel.CongregationLanguageUI.GroupAssistantAbbreviation;
        }
        return entry;
    }

    /// <summary>
    /// Used in both the people filter and the child count to decide whether a child belongs in the
    /// listing: a child qualifies only when someone in the same positive family ID is active.
    /// </summary>
    private bool HasActiveFamilyMember(Person person)
    {
        FamilyMemberFilter filter = new()
        {
            Person = person
        };
        // Searches the full PersonsList, not the filtered list, so a relative counts even if
        // filtered out elsewhere. An active person also satisfies their own check.
        return ViewModel.PersonsList.Any(filter.IsActiveFamilyMember);
    }

    /// <summary>
    /// Holds the person whose family is being checked so IsActiveFamilyMember can be passed to Any
    /// as a method group.
    /// </summary>
    private sealed class FamilyMemberFilter
    {
        public Person Person;

        public FamilyMemberFilter() { }

        internal bool IsActiveFamilyMember(Person a)
        {
            // A family ID of zero or less never matches, so people without a family have no active
            // relatives.
            return a.FamilyID > 0 && a.FamilyID == this.Person.FamilyID && a.Active;
        }
    }

    /// <summary>
    /// Holds the current assistant for the duplicate check and the family query; FamilyFilter
    /// caches the IsSameFamily delegate for that assistant.
    /// </summary>
    private sealed class PersonFamilyCollector
    {
        public Person Person;

        public Func<Person, bool> FamilyFilter;

        public PersonFamilyCollector() { }

        /// <summary>
        /// Matches by ID through MatchesPersonIDOrID; used against listed so each person is added
        /// once.
        /// </summary>
        internal bool MatchesPerson(Person a)
        {
            return a.MatchesPersonIDOrID(this.Person.ID);
        }

        /// <summary>
        /// Relatives share the assistant's positive family ID; the assistant also matches and is
        /// skipped as already listed.
        /// </summary>
        internal bool IsSameFamily(Person a)
        {
            return a.FamilyID > 0 && a.FamilyID == this.Person.FamilyID;
        }
    }

    /// <summary>
    /// Ties one group to the shared scope; its predicates select members and drive the optional
    /// statistics counts.
    /// </summary>
    private sealed class GroupMemberFilter
    {
        public FieldServiceGroup Group;

        public GroupScope Scope;

        public GroupMemberFilter() { }

        /// <summary>
        /// Membership is decided only by FieldServiceGroupID equal to the group's ID, so the ID 0
        /// entry collects people whose group ID is 0.
        /// </summary>
        internal bool IsInGroup(Person a)
        {
            return a.FieldServiceGroupID == this.Group.ID;
        }

        /// <summary>
        /// Counts as inactive only people whose privilege is not Privilege.No.
        /// </summary>
        internal bool IsInactiveInGroup(Person a)
        {
            return !a.Active && a.FieldServiceGroupID == this.Group.ID && !(a.Privilege == Privilege.No);
        }

        /// <summary>
        /// A child is counted when a relative is active or inactive people are included;
        /// HasActiveFamilyMember is called in both cases.
        /// </summary>
        internal bool IsChildInGroup(Person a)
        {
            return a.Child && (this.Scope.Flags.Builder.HasActiveFamilyMember(a) | this.Scope.Flags.IncludeInactive) && a.FieldServiceGroupID == this.Group.ID;
        }

        internal bool IsCLMStudentInGroup(Person a)
        {
            return a.Privilege == Privilege.No && a.CLMStudent && a.FieldServiceGroupID == this.Group.ID;
        }
    }

    /// <summary>
    /// Holds the person being sorted so ShouldListPerson can search the group for that person's
    /// family head.
    /// </summary>
    private sealed class FamilyHeadFilter
    {
        public Person Person;

        public FamilyHeadFilter() { }

        internal bool IsFamilyHeadActive(Person a)
        {
            // A head counts here when they share the family ID and are active or have
            // Privilege.No, matching the people kept in the sorted remainder.
            return a.FamilyHead && a.FamilyID == this.Person.FamilyID && (a.Active || a.Privilege == Privilege.No);
        }
    }

    /// <summary>
    /// Holds an assistant's relative for the duplicate check against listed.
    /// </summary>
    private sealed class PersonMatchFilter
    {
        public Person Person;

        public PersonMatchFilter() { }

        internal bool MatchesPerson(Person a)
        {
            return a.MatchesPersonIDOrID(this.Person.ID);
        }
    }

    /// <summary>
    /// Shared by every group in one report: People is the filtered, deferred query of eligible
    /// people and Flags holds the inclusion options.
    /// </summary>
    private sealed class GroupScope
    {
        public IEnumerable<Person> People;

        public ReportFlags Flags;

        public GroupScope() { }

        /// <summary>
        /// Used to drop groups with no eligible people before the layout is planned, so empty
        /// groups take no column.
        /// </summary>
        internal bool HasMembersInGroup(FieldServiceGroup a)
        {
            GroupIdFilter filter = new()
            {
                Group = a
            };
            return this.People.Any(filter.IsMemberOfGroup);
        }
    }

    /// <summary>
    /// Holds the inclusion options after families-only mode has adjusted them, plus the builder for
    /// access to the view model.
    /// </summary>
    private sealed class ReportFlags
    {
        public FieldServiceReportBuilder2 Builder;
        public bool IncludeInactive;
        public bool IncludeChildren;
        public bool IncludeStudents;

        public ReportFlags() { }

        /// <summary>
        /// Shows the no-groups message owned by the main window with the builder as DataContext;
        /// the caller invokes it on the UI thread.
        /// </summary>
        internal void ShowNoGroupsMessage()
        {
            new MessageDialog(this.Builder.ViewModel.ProgramUI.NoGroupsMessage, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this.Builder
            }.ShowDialog();
        }

        /// <summary>
        /// Family heads are listed when their privilege is not Privilege.No and they are active, or
        /// inactive people are included.
        /// </summary>
        internal bool IsEligibleFamilyHead(Person a)
        {
            return a.Privilege != Privilege.No && a.FamilyHead && (a.Active || this.IncludeInactive);
        }

        internal bool IsEligibleForList(Person a)
        {
            // A person with a privilege other than Privilege.No is kept when active or when
            // inactive people are included. A person with Privilege.No is kept only as an included
            // child with an active relative (or with inactive included), or as an included CLM
            // student.
            return a.Privilege != Privilege.No && (a.Active || this.IncludeInactive) || a.Privilege == Privilege.No && ((this.IncludeChildren && a.Child && (this.Builder.HasActiveFamilyMember(a) || this.IncludeInactive)) || (this.IncludeStudents && a.CLMStudent));
        }
    }

    /// <summary>
    /// Per-group state: the deferred member query, the group filter, the chosen overseer and the
    /// cached family predicate used when grouping by family.
    /// </summary>
    private sealed class GroupPersonSelection
    {
        public Person Overseer;

        public IEnumerable<Person> Members;

        public GroupMemberFilter Group;

        public Func<Person, bool> FamilyFilter;

        public GroupPersonSelection() { }

        internal bool MatchesSelectedOverseer(Person a)
        {
            return a.MatchesPersonIDOrID(this.Overseer.ID);
        }

        internal bool IsSameFamilyAsOverseer(Person a)
        {
            return a.FamilyID > 0 && a.FamilyID == this.Overseer.FamilyID;
        }

        /// <summary>
        /// True puts a person in the first part of the re-sort. Members whose family has an active
        /// or Privilege.No head in this group return false, because their head's family loop lists
        /// them.
        /// </summary>
        internal bool ShouldListPerson(Person a)
        {
            FamilyHeadFilter filter = new()
            {
                Person = a
            };
            // Example: a child in family 7 whose father is a family head in the group returns
            // false; a person with FamilyID 0 returns true.
            return filter.Person.FamilyHead || filter.Person.FamilyID <= 0 || !this.Members.Any(filter.IsFamilyHeadActive);
        }
    }

    /// <summary>
    /// Holds a family head's relative for the duplicate check against listed.
    /// </summary>
    private sealed class PersonIdFilter
    {
        public Person Person;

        public PersonIdFilter() { }

        internal bool MatchesPerson(Person a)
        {
            return a.MatchesPersonIDOrID(this.Person.ID);
        }
    }

    /// <summary>
    /// State for finding one group's next meeting: MeetingDate and Selection must be set before
    /// MatchesGroupMeeting runs, and Meeting before MatchesLocation.
    /// </summary>
    private sealed class MeetingSelection
    {
        public DateTime MeetingDate;

        public FieldServiceMeeting Meeting;

        public GroupPersonSelection Selection;

        public MeetingSelection() { }

        /// <summary>
        /// Only the date part is compared, so a meeting earlier on the start day still qualifies.
        /// </summary>
        internal bool MatchesGroupMeeting(FieldServiceMeeting a)
        {
            return a.DateAndTime.Date >= this.MeetingDate.Date && a.FieldServiceGroupIDs.Contains(this.Selection.Group.Group.ID);
        }

        /// <summary>
        /// Matches the location whose ID equals the chosen meeting's LocationID.
        /// </summary>
        internal bool MatchesLocation(FieldServiceLocation a)
        {
            return a.ID == this.Meeting.LocationID;
        }
    }

    /// <summary>
    /// Holds an overseer's relative for the duplicate check against listed.
    /// </summary>
    private sealed class PersonIdMatcher
    {
        public Person Person;

        public PersonIdMatcher() { }

        internal bool MatchesPerson(Person a)
        {
            return a.MatchesPersonIDOrID(this.Person.ID);
        }
    }

    /// <summary>
    /// Static fields filled with ??= on first use, so each lambda is created once and shared by
    /// every report built in the process.
    /// </summary>
    private sealed class DelegateCache
    {
        public static Func<FieldServiceGroup, bool> UnassignedGroupFilter;

        public static Func<FieldServiceGroup, string> GroupNameSelector;

        public static Predicate<FieldServiceGroup> UnsavedGroupPredicate;

        public static Func<Person, DateTime?> PersonBirthDateSelector;

        public static Func<Person, bool> AssistantFilter;

        public static Func<Person, DateTime?> PersonBirthDateSortSelector;

        public static Func<Person, string> PersonFullNameSelector;

        public static Func<Person, DateTime?> PersonBirthDateOrderSelector;

        public static Func<Person, bool> InactiveFilter;

        public static Func<Person, bool> PublisherFilter;

        public static Func<Person, bool> UnbaptizedFilter;

        public static Func<Person, bool> MinisterialServantFilter;

        public static Func<Person, bool> FieldMissionaryFilter;

        public static Func<Person, bool> RegularPioneerFilter;

        public static Func<Person, bool> AuxiliaryPioneerFilter;

        public static Func<FieldServiceMeeting, DateTime> MeetingDateSelector;
    }

    /// <summary>
    /// Holds the group being tested so IsMemberOfGroup can be passed to Any.
    /// </summary>
    private sealed class GroupIdFilter
    {
        public FieldServiceGroup Group;

        public GroupIdFilter() { }

        internal bool IsMemberOfGroup(Person a)
        {
            return a.FieldServiceGroupID == this.Group.ID;
        }
    }

    /// <summary>
    /// Holds the current person of the sorted remainder and caches the family predicate for that
    /// person.
    /// </summary>
    private sealed class FamilyHeadSelection
    {
        public Person Person;

        public Func<Person, bool> FamilyFilter;

        public FamilyHeadSelection() { }

        /// <summary>
        /// Compares this person against an entry of listed by ID through MatchesPersonIDOrID.
        /// </summary>
        internal bool MatchesSelf(Person a)
        {
            return this.Person.MatchesPersonIDOrID(a.ID);
        }

        internal bool IsSameFamilyAsHead(Person a)
        {
            return a.FamilyID > 0 && a.FamilyID == this.Person.FamilyID;
        }
    }
}
