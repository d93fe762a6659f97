/*
 * Fills a Word template with a schedule's duty assignments and saves it as Word, RTF, PDF or a PNG
 * of the first page. The main export replaces the header placeholders, gets the schedule's dates
 * for about the past week through four months ahead, and then picks a layout from the template
 * file name. The column layout writes one table row per date, with up to four role columns. The
 * other layout writes a bold date heading and a two-column role/name table for each date. Both
 * layouts add the person IDs of every matched duty to a shared list, and the caller gets that list
 * back with the success flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using PublicSpeakerSharing;

/// <summary>
/// Holds per-export state in UpdatedCustomScheduleRolesIDList, so each call to
/// ExportScheduleDocument rebuilds that list before either layout fills it.
/// </summary>
internal sealed class ScheduleDocumentExporter4
{
    #region Variables
    /// <summary>
    /// Supplies congregation data, settings, UI strings, roles, duties and the name-resolving
    /// helpers, and receives the progress percentage during export.
    /// </summary>
    readonly CongregationDataViewModel App;
    /// <summary>
    /// Person IDs gathered from every duty found during the current export, appended per duty
    /// without removing repeats.
    /// </summary>
    List<int> UpdatedCustomScheduleRolesIDList;
    /// <summary>
    /// Number of %SCHED_ROLE_n% placeholders and role columns the column-layout template provides;
    /// roles beyond this count are not exported.
    /// </summary>
    const int MaxMeetingScheduleNamedRoleSlots = 4;
    #endregion

    #region Constructors
    public ScheduleDocumentExporter4(CongregationDataViewModel app)
    {
        App = app;
    }
    #endregion

    #region Methods

    #region Methods (2)

    /// <summary>
    /// Returns true with the collected IDs on success. On any exception it reports the error and
    /// returns false with whatever IDs were gathered before the failure. fileTempPath is the
    /// template to load, and filePath is where the result is written.
    /// </summary>
    public (bool result, List<int> UpdatedCustomScheduleRolesIDList) ExportScheduleDocument(Schedule schedule, NameFormat exportMode, string fileTempPath, string filePath,
        ExportFormat fileType)
    {
        try
        {
            //Clean Up
            UpdatedCustomScheduleRolesIDList = new List<int>();

            //Load File
            var doc = new Document();
            // Everything after this edits the in-memory copy, so the template file on disk is left
            // unchanged.
            doc.LoadFromFile(fileTempPath);

            //Headers

            HelperMethods.ReplaceDocumentText(doc, "%NAME%", App.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "%TITLE%", schedule.Name);
            // The print stamp is the localized "Printed" label followed by the current local time
            // in the configured date format.
            HelperMethods.ReplaceDocumentText(doc, "%PRINTED%", App.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(App.Settings.DateFormat));

            //Dates

            DateTime startDate1 = DateTime.Today.AddDays(-7).Date; //Goes back one week to get this week, if today is Monday that would go back to last Monday
            // The window end is four months from today, so only duties in this window can appear
            // in either layout.
            DateTime endDate1 = DateTime.Today.AddMonths(4).Date;

            // Dates are sorted ascending so that rows and headings appear in chronological order.
            var dates = PublicSpeakerSharing.ScheduleViewModel.GetScheduledDates(schedule, startDate1, endDate1, null).OrderBy(d => d.Date).ToList();

            //Roles

            var rolesList = App.RolesList.Where(r => r.ScheduleID == schedule.ID).ToList();

            // The template's file name chooses the layout. Any name starting with this prefix, in
            // any letter case, gets the column table; every other template gets the per-date
            // heading and table layout.
            if (Path.GetFileNameWithoutExtension(fileTempPath).StartsWith("templateMeetingSchedulesBlackout", StringComparison.OrdinalIgnoreCase))
            {
                FillDocMeetingScheduleBlackoutSafeColumnLayout(doc, schedule, dates, rolesList, exportMode);
            }
            else
            {
                //Progress
                App.WaitingProgressPercent = 0;
                // Each date adds an equal share of 100, e.g. 8 dates give 12.5 per date. With no
                // dates the share is 100, but the loop never runs, so progress stays at 0.
                double progressPerGeneration = dates.Any() ? 100.0 / dates.Count : 100.0;

                // Stays true until the first date with at least one name is written; it decides
                // where the first heading goes and whether the "None" text is needed.
                bool noDutiesWasAdded = true;

                foreach (DateTime date in dates)
                {
                    App.WaitingProgressPercent += progressPerGeneration;

                    //Duties

                    var dutyAssignedTo = new List<(Role role, List<string> roleMembersNames)>();

                    // Roles keep the order of App.RolesList, filtered to this schedule, and that
                    // order becomes the row order of each date's table.
                    foreach (var role in rolesList)
                    {
                        List<string> roleMembersNames = new List<string>();

                        // Duties are matched by date, role and position. A role with Positions of
                        // 0 or less is still checked at position 1, and a role with 3 positions is
                        // checked at 1, 2 and 3.
                        for (var position = 1; position <= Math.Max(1, role.Positions); position++)
                        {
                            //Deal with meetings with only 1 role with various seats, in this case we need to find by position also
                            var duty = App.DutiesList.FirstOrDefault(d => d.Date.Date == date.Date && d.CustomScheduleRoleID == role.ID && d.CustomSchedulePosition == position);

                            if (duty is not null)
                            {
                                UpdatedCustomScheduleRolesIDList.AddRange(App.GetAssigneePersonIds(duty));

                                var roleMemberName = string.Empty;

                                // Turns the assignee into a display label according to what kind
                                // of assignee it is; any other AssignTo value is treated like a
                                // person.
                                if (duty.AssignTo == AssignToTypes.Person)
                                {
                                    roleMemberName = App.GetPersonLabel(duty.UserID, exportMode, false);
                                }
                                else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                                {
                                    roleMemberName = App.GetFieldServiceGroupName(duty.UserID);
                                }
                                else if (duty.AssignTo == AssignToTypes.OtherGroup)
                                {
                                    roleMemberName = App.GetOtherGroupName(duty.UserID);
                                }
                                else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
                                {
                                    roleMemberName = App.GetCongregationNameForAssignment(duty.NeighborCongregationID, null);
                                }
                                else //backwards compatibility
                                {
                                    roleMemberName = App.GetPersonLabel(duty.UserID, exportMode, false);
                                }

                                // If the lookup gives a blank label, the name stored on the duty
                                // is used instead.
                                if (string.IsNullOrWhiteSpace(roleMemberName))
                                {
                                    roleMemberName = duty.UserName;
                                }

                                // A name appears once per role even when it fills several
                                // positions on the same date; blank names are dropped.
                                if (!string.IsNullOrWhiteSpace(roleMemberName) && !roleMembersNames.Contains(roleMemberName))
                                {
                                    roleMembersNames.Add(roleMemberName);
                                }
                            }
                        }

                        // Roles with no names on this date get no row, so each date's table holds
                        // only filled roles.
                        if (roleMembersNames.Any())
                        {
                            dutyAssignedTo.Add((role, roleMembersNames));
                        }
                    }

                    if (dutyAssignedTo.Any())
                    {
                        // The first date with duties writes into the template's existing first
                        // paragraph with no space above it. Each later date gets a new paragraph
                        // with 18 points of space before it, to separate it from the previous
                        // table.
                        Paragraph p = noDutiesWasAdded ? doc.Sections[0].Paragraphs[0] : doc.Sections[0].AddParagraph();
                        p.Format.BeforeSpacing = noDutiesWasAdded ? 0 : 18;
                        p.Format.AfterSpacing = 0;

                        // Week-range schedules show the date through six days later; other
                        // schedules show a single day with a fixed weekday-month-day-year pattern
                        // in the program culture.
                        string week = schedule.DateMode == ScheduleDateMode.WeekRange ? HelperMethods.GetDateRangeString(date, date.AddDays(6), App.Settings.DateRangeFormat, App.ProgramLanguageCultureInfo, false, true) :
                            date.ToString("ddd, MMM dd, yyyy", App.ProgramLanguageCultureInfo);

                        var textRange11 = p.AppendText(week);
                        textRange11.CharacterFormat.Bold = true;
                        textRange11.CharacterFormat.FontSize = 14;

                        // One row per filled role and two fixed-width columns: the role name (145
                        // pt) and the names (400 pt). Borders and table padding are removed.
                        var table = doc.Sections[0].AddTable(true);
                        table.ResetCells(dutyAssignedTo.Count, 2);
                        table.TableFormat.LayoutType = LayoutType.Fixed;
                        table.TableFormat.Borders.BorderType = Spire.Doc.Documents.BorderStyle.None;
                        table.TableFormat.Paddings.All = 0;
                        table.IndentFromLeft = 0;
                        table.SetColumnWidth(0, 145f, CellWidthType.Point);
                        table.SetColumnWidth(1, 400f, CellWidthType.Point);

                        for (int i = 0; i < dutyAssignedTo.Count; i++)
                        {
                            var cellRole = table.Rows[i].Cells[0];

                            var cellMember = table.Rows[i].Cells[1];
                            // Table-level padding is turned off per cell so that only the 12-point
                            // left gap in the name cell separates the two columns.
                            cellRole.CellFormat.SamePaddingsAsTable = false;
                            cellRole.CellFormat.Paddings.All = 0;
                            cellMember.CellFormat.SamePaddingsAsTable = false;
                            cellMember.CellFormat.Paddings.All = 0;
                            cellMember.CellFormat.Paddings.Left = 12;

                            //Cell 1
                            var rolePara = cellRole.AddParagraph();
                            rolePara.Format.HorizontalAlignment = HorizontalAlignment.Right;
                            rolePara.Format.AfterSpacing = 0;
                            var roleTR = rolePara.AppendText(dutyAssignedTo[i].role.Name);
                            roleTR.CharacterFormat.Bold = true;
                            roleTR.CharacterFormat.FontSize = 12;

                            var memberPara = cellMember.AddParagraph();
                            memberPara.Format.AfterSpacing = 0;
                            // All names for one role share a single paragraph, one per line, in
                            // the order the positions were checked.
                            var memberNameTR = memberPara.AppendText(string.Join(Environment.NewLine, dutyAssignedTo[i].roleMembersNames));
                            memberNameTR.CharacterFormat.FontSize = 12;
                        }

                        noDutiesWasAdded = false;
                    }
                }

                //No duties were added at all
                if (noDutiesWasAdded)
                {
                    // When no date had any names, the "None" text is written into the template's
                    // first paragraph instead of any heading or table.
                    var noDutiesParagraph = doc.Sections[0].Paragraphs[0];
                    var noDutiesText = noDutiesParagraph.AppendText(App.ProgramUI.None);
                    noDutiesText.CharacterFormat.FontSize = 12;
                }
            }

            //Save File

            switch (fileType)
            {
                case ExportFormat.Word: doc.SaveToFile(filePath, FileFormat.Docx); break;
                case ExportFormat.RTF: doc.SaveToFile(filePath, FileFormat.Rtf); break;
                case ExportFormat.PDF: doc.SaveToFile(filePath, FileFormat.PDF); break;
                // The image export renders only page 0 and writes it as PNG, whatever the
                // document's page count.
                case ExportFormat.Image:
                    Image img = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    img.Save(filePath, ImageFormat.Png);
                    break;
            }

            doc.Close();

            return (true, UpdatedCustomScheduleRolesIDList);
        }
        catch (Exception ex)
        {
            // This also catches the exception thrown when the column template has no %DATE% table.
            HelperMethods.ReportException(ex, App.ProgramUI);
            return (false, UpdatedCustomScheduleRolesIDList);
        }
    }

    /// <summary>
    /// Fills the column layout export: a table whose header row holds <c>%DATE%</c>, followed by up to four role columns.
    /// Only dates with at least one assigned name get a row; unused role columns are removed.
    /// </summary>
    void FillDocMeetingScheduleBlackoutSafeColumnLayout(Document doc, Schedule schedule, List<DateTime> dates, List<Role> rolesList, NameFormat exportMode)
    {
        // The table whose cells contain %DATE% is found by scanning every table of the first
        // section, row by row.
        Table bodyTable = null;
        // Index of the row holding %DATE%; data rows start just below it.
        var headerRowIndexInTable = -1;

        for (var tableIdx = 0; tableIdx < doc.Sections[0].Tables.Count && bodyTable == null; tableIdx++)
        {
            var candidate = doc.Sections[0].Tables[tableIdx] as Table;

            for (var rowIdx = 0; rowIdx < candidate.Rows.Count && bodyTable == null; rowIdx++)
            {
                for (var cellIdx = 0; cellIdx < candidate.Rows[rowIdx].Cells.Count; cellIdx++)
                {
                    if (candidate.Rows[rowIdx].Cells[cellIdx].Paragraphs.Cast<Paragraph>().Any(p => p.Text.Contains("%DATE%")))
                    {
                        bodyTable = candidate;
                        headerRowIndexInTable = rowIdx;
                        // This break leaves only the cell loop. The row and table loops stop
                        // through their bodyTable == null conditions.
                        break;
                    }
                }
            }
        }

        if (bodyTable is null)
        {
            // The caller's catch reports this, and the export returns false.
            throw new InvalidOperationException("readDOCFile: meeting schedule %DATE% table not found.");
        }

        // Only the first four roles become columns, in the same order as rolesList.
        var orderedRoleColumns = rolesList.Take(MaxMeetingScheduleNamedRoleSlots).ToList();

        // This must run after the table search, because the search depends on the %DATE% text
        // still being in the document.
        HelperMethods.ReplaceDocumentText(doc, "%DATE%", App.CongregationLanguageUI.Date);

        const int fixedSchedRoleSlots = MaxMeetingScheduleNamedRoleSlots;

        // All four slot placeholders are always replaced. Slots with no role get an empty header,
        // and their columns are removed at the end.
        for (var slotIdx = 0; slotIdx < fixedSchedRoleSlots; slotIdx++)
        {
            var roleText = slotIdx < orderedRoleColumns.Count ? orderedRoleColumns[slotIdx].Name : string.Empty;

            HelperMethods.ReplaceDocumentText(
                doc,
                string.Format("%SCHED_ROLE_{0}%", slotIdx + 1),
                roleText);
        }

        var nextExportRowIdx = headerRowIndexInTable + 1;

        // Makes sure at least one row exists below the header for the first date, or for the
        // "None" row.
        if (bodyTable.Rows.Count <= nextExportRowIdx)
        {
            bodyTable.AddRow(true);
        }

        App.WaitingProgressPercent = 0;
        double progressPerGeneration = dates.Any() ? 100.0 / dates.Count : 100.0;

        var insertedMeetingDataRows = false;

        foreach (DateTime date in dates)
        {
            App.WaitingProgressPercent += progressPerGeneration;

            // Cell 0 of each data row holds the date, so role slot k sits in cell k + 1.
            const int roleColumnsBeginAfterDateCell = 1;
            var anchorsToAssignedLabels = new List<List<string>>();

            foreach (var orderedRole in orderedRoleColumns)
            {
                var publishersAssignedToOneMeetingSlot = new List<string>();
                // As in the other layout, a role with Positions of 0 or less is still checked at
                // position 1.
                var slotsToEvaluate = Math.Max(1, orderedRole.Positions);

                for (var chosenSetIndexInDuty = 1; chosenSetIndexInDuty <= slotsToEvaluate; chosenSetIndexInDuty++)
                {
                    var assignedDuty = App.DutiesList.FirstOrDefault(d =>
                        d.Date.Date == date.Date
                        && d.CustomScheduleRoleID == orderedRole.ID
                        && d.CustomSchedulePosition == chosenSetIndexInDuty);

                    if (assignedDuty is not null)
                    {
                        UpdatedCustomScheduleRolesIDList.AddRange(App.GetAssigneePersonIds(assignedDuty));

                        // Labels come from GetAssigneeName here, rather than the per-type lookups
                        // and fallback used by the other layout.
                        var labelResolved = App.GetAssigneeName(assignedDuty, exportMode);

                        if (!string.IsNullOrWhiteSpace(labelResolved)
                            && !publishersAssignedToOneMeetingSlot.Contains(labelResolved))
                        {
                            publishersAssignedToOneMeetingSlot.Add(labelResolved);
                        }
                    }
                }

                // An entry is added even when the list is empty, so list index k always matches
                // role column k.
                anchorsToAssignedLabels.Add(publishersAssignedToOneMeetingSlot);
            }

            var anySlotHasPublisherName = anchorsToAssignedLabels.Any(l => l.Any());

            // Dates where no role column has any name get no row.
            if (!anySlotHasPublisherName)
            {
                continue;
            }

            // The first exported date fills the existing row below the header; each later date
            // appends a row first.
            if (insertedMeetingDataRows)
            {
                bodyTable.AddRow(true);
            }

            // Week-range schedules show a date span; other schedules use the configured short date
            // format.
            var rowShowsBlackoutNone =
                schedule.DateMode == ScheduleDateMode.WeekRange
                    ? HelperMethods.GetDateRangeString(
                        date,
                        date.AddDays(6),
                        App.Settings.DateRangeFormat,
                        App.ProgramLanguageCultureInfo,
                        false,
                        false)
                    : date.ToString(App.Settings.ShortDateFormat, App.ProgramLanguageCultureInfo);

            var roleCellsForDateRow = bodyTable.Rows[nextExportRowIdx].Cells[0];

            // The cell's first paragraph is reused when it exists, so the template's formatting is
            // kept; setting Text replaces what was there.
            var dateParagraph = roleCellsForDateRow.Paragraphs.Count > 0
                ? roleCellsForDateRow.Paragraphs[0]
                : roleCellsForDateRow.AddParagraph();

            dateParagraph.Text = rowShowsBlackoutNone;

            dateParagraph.Format.HorizontalAlignment = HorizontalAlignment.Right;

            for (var anchorSlot = 0; anchorSlot < orderedRoleColumns.Count; anchorSlot++)
            {
                var roleCell = bodyTable.Rows[nextExportRowIdx].Cells[anchorSlot + roleColumnsBeginAfterDateCell];

                var namesParagraph = roleCell.Paragraphs.Count > 0
                    ? roleCell.Paragraphs[0]
                    : roleCell.AddParagraph();

                // Several names in one role cell are joined one per line; an empty list leaves the
                // cell blank.
                namesParagraph.Text = string.Join(Environment.NewLine, anchorsToAssignedLabels[anchorSlot]);
            }

            nextExportRowIdx++;
            insertedMeetingDataRows = true;
        }

        // When no date had names, the first row below the header shows "None" in the date cell and
        // empty role cells.
        if (!insertedMeetingDataRows)
        {
            var emptyDateParagraph = bodyTable.Rows[headerRowIndexInTable + 1].Cells[0];
            var emptyPlaceholderParagraph = emptyDateParagraph.Paragraphs.Count > 0
                ? emptyDateParagraph.Paragraphs[0]
                : emptyDateParagraph.AddParagraph();

            emptyPlaceholderParagraph.Text = App.ProgramUI.None;

            for (var anchorSlot = 0; anchorSlot < orderedRoleColumns.Count; anchorSlot++)
            {
                var anchorCell = bodyTable.Rows[headerRowIndexInTable + 1].Cells[anchorSlot + 1];

                var anchorParagraph = anchorCell.Paragraphs.Count > 0
                    ? anchorCell.Paragraphs[0]
                    : anchorCell.AddParagraph();

                anchorParagraph.Text = string.Empty;
            }
        }

        // Columns are removed from the right to keep the lower indexes valid. With 2 roles, cell 4
        // and then cell 3 are removed from every row, including the header. With 4 or more roles,
        // nothing is removed.
        for (var removeExcessSlot = fixedSchedRoleSlots; removeExcessSlot > orderedRoleColumns.Count; removeExcessSlot--)
        {
            var cellIndexToRemoveInNewRow = removeExcessSlot;

            for (var rowForCellRemoval = 0; rowForCellRemoval < bodyTable.Rows.Count; rowForCellRemoval++)
            {
                bodyTable.Rows[rowForCellRemoval].Cells.RemoveAt(cellIndexToRemoveInNewRow);
            }
        }
    }
    #endregion
    #endregion
}
