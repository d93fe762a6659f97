/*
 * Fills a word-processing template with a congregation's cleaning assignments for a month range,
 * then saves it as Word, RTF, PDF or a PNG image. GenerateScheduleDocument replaces the header
 * placeholders and builds a list of anchor dates, one per table row. It then looks up at most two
 * duties per cleaning type for each date and writes the names into the schedule table. Afterwards
 * it drops the columns of unnamed cleaning types 2 to 4. As duties are found,
 * AddDutyPersonIDToParticipantPersonIDs collects group overseer and assistant IDs into a shared
 * field, which the call returns with its success flag.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Helpers = NWS_Desktop.Helpers;

internal sealed class CleaningScheduleBuilder
{
    private readonly CongregationDataViewModel congregationData;
    /// <summary>
    /// Reset at the start of every GenerateScheduleDocument call and filled only by
    /// AddDutyPersonIDToParticipantPersonIDs. No duplicate check is made, so a person is added once
    /// per matching duty. Because it is a field, two overlapping calls on one instance would write
    /// into the same list.
    /// </summary>
    private List<int> participantsPersonIDs;

    public CleaningScheduleBuilder(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    /// <summary>
    /// Returns (true, IDs) once the file has been saved. If anything throws, the exception is
    /// reported and it returns (false, the IDs gathered before the failure). The tuple's list is
    /// the same object as the participantsPersonIDs field.
    /// </summary>
    public (bool, List<int>) GenerateScheduleDocument(SelectableItem2 startDate, SelectableItem2 endDate, bool fullDocument, NameFormat cleaningScheduleLayout, string inputDocumentPath, string outputDocumentPath, ExportFormat outputFileType)
    {
        try
        {
            participantsPersonIDs = new List<int>();
            // Builds the header text for the range from the two selected items, using the
            // congregation's culture.
            var monthRangeStr = Helpers.HelperMethods.GetMonthRangeString(startDate, endDate, congregationData.CongregationLanguageCultureInfo);

            var doc = new Document();
            // A missing or unreadable template throws here and ends in the catch block, which
            // returns false.
            doc.LoadFromFile(inputDocumentPath);

            // Replace placeholder text in the document with actual values
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[ScheduleStateValue]", congregationData.Congregation.Name);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[TitleValue]", congregationData.CongregationLanguageUI.CleaningSchedule);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[MonthRangeStrValue]", monthRangeStr);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[DateValue]", congregationData.CongregationLanguageUI.Date);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType1Value]", congregationData.CongregationSchedule.CleaningType1);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType2Value]", congregationData.CongregationSchedule.CleaningType2);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType3Value]", congregationData.CongregationSchedule.CleaningType3);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType4Value]", congregationData.CongregationSchedule.CleaningType4);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[GardenCareValue]", congregationData.CongregationLanguageUI.GardenCare);
            Helpers.HelperMethods.ReplaceDocumentText(doc, "[PrintedValue]", congregationData.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(congregationData.Settings.DateFormat));


            // Row 0 of the schedule table is the template's header row. Row 1 already exists and
            // is filled in place, and every later row is appended.
            int mainTableRow = 1; // Track the current row index in the main table

            string currentDateStr = string.Empty;

            // Get the main table of the document
            var mainTable = doc.Sections[0].Tables[1] as Table;

            // The schedule grid is the second table of the first section (index 1). The third
            // table (index 2) holds the cleaning type descriptions. Each entry in this list
            // becomes one table row and is also the exact date used to match duties.
            var mondaysList = new List<DateTime>();                
            // Mode 1 gives one row per meeting. A midweek meeting day yields a Monday anchor, and
            // a weekend meeting day yields a Saturday anchor. The row loop later uses that weekday
            // to decide which meeting date to print.
            if (congregationData.CongregationSchedule.CleaningAssignByPeriod == 1) // Period
            {
                // The exclusive upper bound is one month after endDate. For example, an endDate of
                // 1 March stops the loop before 1 April.
                for (var date = startDate.Date; date < endDate.Date.AddMonths(1); date = date.AddDays(1))
                {
                    if (date.DayOfWeek == congregationData.Congregation.MidweekMeetingDay)
                    {
                        mondaysList.Add(Helpers.HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday));
                    }
                    else if (date.DayOfWeek == congregationData.Congregation.WeekendMeetingDay)
                    {
                        mondaysList.Add(Helpers.HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Saturday));
                    }
                }
            }
            else // Weekly
            {
                // Weekly mode starts from the Monday that GetNextWeekday returns for startDate and
                // adds one row every 7 days, under the same one-month-past-endDate bound.
                for (var date = Helpers.HelperMethods.GetNextWeekday(startDate.Date, DayOfWeek.Monday); date < endDate.Date.AddMonths(1); date = date.AddDays(7))
                {
                    mondaysList.Add(date);
                }
            }
            congregationData.WaitingProgressPercent = 0;
            // With 8 anchors each row adds 12.5 percent. With no anchors the division gives double
            // infinity rather than throwing, and the loop below does not run.
            var waitingProgressPercentTag = 100d / mondaysList.Count();
            foreach (var monday in mondaysList)
            {
                congregationData.WaitingProgressPercent = congregationData.WaitingProgressPercent + waitingProgressPercentTag;

                if (congregationData.CongregationSchedule.CleaningAssignByPeriod == 0) // Weekly
                {
                    // A week that stays within one month prints the full short date, then only the
                    // two-digit day of the following Sunday. A week that crosses into the next
                    // month prints both full dates.
                    if (monday.Month == monday.AddDays(6).Month)
                    {
                        currentDateStr = monday.ToString("d", congregationData.CongregationLanguageCultureInfo) + Environment.NewLine + monday.AddDays(6).ToString("dd");
                    }
                    else
                    {
                        currentDateStr = monday.ToString("d", congregationData.CongregationLanguageCultureInfo) + Environment.NewLine + monday.AddDays(6).ToString("d", congregationData.CongregationLanguageCultureInfo);
                    }
                }
                else
                {
                    // A Monday anchor came from a midweek meeting and a Saturday anchor from a
                    // weekend meeting. The helper turns each back into the actual meeting date,
                    // which is then formatted with the settings' short date pattern.
                    if (monday.DayOfWeek == DayOfWeek.Monday)
                    {
                        var currentDateTime = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(monday, congregationData);
                        currentDateStr = currentDateTime.ToString(congregationData.Settings.ShortDateFormat);
                    }
                    else
                    {
                        var currentDateTime = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(monday, congregationData);
                        currentDateStr = currentDateTime.ToString(congregationData.Settings.ShortDateFormat);
                    }
                }

                // Duties match by exact DateTime equality with the anchor, so a stored duty whose
                // date differs even by its time part is not found. Only the first duty per type
                // and slot (U1, U2) is used.
                var cleaningWeekDuty1 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType1U1);
                var cleaningWeekDuty2 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType1U2);
                var cleaningWeekendDuty1 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType2U1);
                var cleaningWeekendDuty2 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType2U2);
                var cleaning3Duty1 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType3U1);
                var cleaning3Duty2 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType3U2);
                var cleaning4Duty1 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType4U1);
                var cleaning4Duty2 = congregationData.DutiesList.FirstOrDefault(d => d.Date == monday && d.Type == DutyTypes.CleaningType4U2);

                // Slot 1's name comes first, then a newline and slot 2's name. When only slot 2
                // exists, the cell text starts with a newline.
                var cleaningWeekDutyStr = string.Empty;
                if (cleaningWeekDuty1 != null)
                {
                    // Participants are recorded before the name is formatted, so the ID list
                    // reflects every duty shown in the table.
                    AddDutyPersonIDToParticipantPersonIDs(cleaningWeekDuty1);
                    cleaningWeekDutyStr += congregationData.GetAssigneeName(cleaningWeekDuty1, cleaningScheduleLayout);
                }
                if (cleaningWeekDuty2 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaningWeekDuty2);
                    cleaningWeekDutyStr += Environment.NewLine + congregationData.GetAssigneeName(cleaningWeekDuty2, cleaningScheduleLayout);
                }

                var cleaningWeekendDutyStr = string.Empty;
                if (cleaningWeekendDuty1 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaningWeekendDuty1);
                    cleaningWeekendDutyStr += congregationData.GetAssigneeName(cleaningWeekendDuty1, cleaningScheduleLayout);
                }
                if (cleaningWeekendDuty2 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaningWeekendDuty2);
                    cleaningWeekendDutyStr += Environment.NewLine + congregationData.GetAssigneeName(cleaningWeekendDuty2, cleaningScheduleLayout);
                }

                var cleaning3DutyStr = string.Empty;
                if (cleaning3Duty1 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaning3Duty1);
                    cleaning3DutyStr += congregationData.GetAssigneeName(cleaning3Duty1, cleaningScheduleLayout);
                }
                if (cleaning3Duty2 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaning3Duty2);
                    cleaning3DutyStr += Environment.NewLine + congregationData.GetAssigneeName(cleaning3Duty2, cleaningScheduleLayout);
                }

                var cleaning4DutyStr = string.Empty;
                if (cleaning4Duty1 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaning4Duty1);
                    cleaning4DutyStr += congregationData.GetAssigneeName(cleaning4Duty1, cleaningScheduleLayout);
                }
                if (cleaning4Duty2 != null)
                {
                    AddDutyPersonIDToParticipantPersonIDs(cleaning4Duty2);
                    cleaning4DutyStr += Environment.NewLine + congregationData.GetAssigneeName(cleaning4Duty2, cleaningScheduleLayout);
                }
                // The template's first data row is reused by overwriting its first paragraph in
                // each cell. This keeps the template's own formatting for that row.
                if (mainTableRow == 1)
                {
                    mainTable.Rows[mainTableRow].Cells[0].Paragraphs[0].Text = currentDateStr;
                    mainTable.Rows[mainTableRow].Cells[1].Paragraphs[0].Text = cleaningWeekDutyStr;
                    mainTable.Rows[mainTableRow].Cells[2].Paragraphs[0].Text = cleaningWeekendDutyStr;
                    mainTable.Rows[mainTableRow].Cells[3].Paragraphs[0].Text = cleaning3DutyStr;
                    mainTable.Rows[mainTableRow].Cells[4].Paragraphs[0].Text = cleaning4DutyStr;
                }
                else
                {
                    // The appended row lands at index mainTableRow. A new paragraph is added to
                    // each of its five cells, with the date right-aligned and the names
                    // left-aligned.
                    var mainItem = mainTable.AddRow(true);

                    var mainItemCell0Para = mainTable.Rows[mainTableRow].Cells[0].AddParagraph();
                    mainItemCell0Para.Text = currentDateStr;
                    mainItemCell0Para.Format.HorizontalAlignment = HorizontalAlignment.Right;

                    var mainItemCell1Para = mainTable.Rows[mainTableRow].Cells[1].AddParagraph();
                    mainItemCell1Para.Text = cleaningWeekDutyStr;
                    mainItemCell1Para.Format.HorizontalAlignment = HorizontalAlignment.Left;

                    var mainItemCell2Para = mainTable.Rows[mainTableRow].Cells[2].AddParagraph();
                    mainItemCell2Para.Text = cleaningWeekendDutyStr;
                    mainItemCell2Para.Format.HorizontalAlignment = HorizontalAlignment.Left;

                    var mainItemCell3Para = mainTable.Rows[mainTableRow].Cells[3].AddParagraph();
                    mainItemCell3Para.Text = cleaning3DutyStr;
                    mainItemCell3Para.Format.HorizontalAlignment = HorizontalAlignment.Left;

                    var mainItemCell4Para = mainTable.Rows[mainTableRow].Cells[4].AddParagraph();
                    mainItemCell4Para.Text = cleaning4DutyStr;
                    mainItemCell4Para.Format.HorizontalAlignment = HorizontalAlignment.Left;
                }
                mainTableRow = mainTableRow + 1;
            }

            // Columns are removed from the highest index down, 4 then 3 then 2, so each removal
            // leaves the lower indexes unchanged. The header row is included, and the type 1
            // column is never removed.
            if (string.IsNullOrWhiteSpace(congregationData.CongregationSchedule.CleaningType4))
            {
                for (int i = 0; i < mainTable.Rows.Count; i++)
                {
                    mainTable.Rows[i].Cells.RemoveAt(4);
                }
            }

            if (string.IsNullOrWhiteSpace(congregationData.CongregationSchedule.CleaningType3))
            {
                for (int i = 0; i < mainTable.Rows.Count; i++)
                {
                    mainTable.Rows[i].Cells.RemoveAt(3);
                }
            }

            if (string.IsNullOrWhiteSpace(congregationData.CongregationSchedule.CleaningType2))
            {
                for (int i = 0; i < mainTable.Rows.Count; i++)
                {
                    mainTable.Rows[i].Cells.RemoveAt(2);
                }
            }

            // The description placeholders live in the third table. That table is either filled
            // here or removed entirely, and at that point it is still at index 2.
            if (fullDocument)
            {
                Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType1DescriptionValue]", congregationData.CongregationSchedule.CleaningType1Description);
                Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType2DescriptionValue]", congregationData.CongregationSchedule.CleaningType2Description);
                Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType3DescriptionValue]", congregationData.CongregationSchedule.CleaningType3Description);
                Helpers.HelperMethods.ReplaceDocumentText(doc, "[CleaningType4DescriptionValue]", congregationData.CongregationSchedule.CleaningType4Description);
            }
            else
            {
                doc.Sections[0].Tables.RemoveAt(2);
            }

            // For an ExportFormat value not listed here nothing is saved, yet the method still
            // returns true.
            if (outputFileType == ExportFormat.Word)
            {
                doc.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.Docx);
            }
            else if (outputFileType == ExportFormat.RTF)
            {
                doc.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.Rtf);
            }
            else if (outputFileType == ExportFormat.PDF)
            {
                doc.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.PDF);
            }
            else if (outputFileType == ExportFormat.Image)
            {
                // Only the first page is rendered, and that image is written out in PNG format.
                var image = doc.SaveToImages(0, ImageType.Bitmap);
                image.Save(outputDocumentPath, ImageFormat.Png);
            }

            doc.Close();
            return (true, participantsPersonIDs);
        }
        catch (Exception ex)
        {
            // The failure is shown through the program UI. The caller still receives any IDs
            // gathered before the exception.
            Helpers.HelperMethods.ReportException(ex, congregationData.ProgramUI);
            return (false, participantsPersonIDs);
        }
    }

    /// <summary>
    /// Treats the duty's UserID as a field service group ID; when no group matches, nothing is
    /// added. For a matching group, the first person marked Overseer and the first marked Assistant
    /// in PersonsListHere are added, each only if found.
    /// </summary>
    private void AddDutyPersonIDToParticipantPersonIDs(Duty duty)
    {
        var fieldServiceGroup = congregationData.FieldServiceGroupsList.FirstOrDefault(f => f.ID == duty.UserID);
        if (fieldServiceGroup != null)
        {
            var groupOverseer = congregationData.PersonsListHere.FirstOrDefault(p => p.FieldServiceGroupID == fieldServiceGroup.ID && p.GroupResponsibility == GroupResponsibilities.Overseer);
            var groupAssistant = congregationData.PersonsListHere.FirstOrDefault(p => p.FieldServiceGroupID == fieldServiceGroup.ID && p.GroupResponsibility == GroupResponsibilities.Assistant);

            // Add to participants
            if (groupOverseer != null)
            {
                participantsPersonIDs.Add(groupOverseer.ID);
            }
            if (groupAssistant != null)
            {
                participantsPersonIDs.Add(groupAssistant.ID);
            }
        }
    }
}
