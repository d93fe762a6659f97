/*
 * Fills a Word template with a cleaning duty schedule for a range of months and saves it as Word,
 * PDF, XPS or a PNG image. SaveSchedule first replaces the header placeholders. It then builds the
 * list of duty dates, either per meeting or per week, and writes one table row per date with up to
 * two assignees for each of four cleaning types. Next it drops the columns of unnamed cleaning
 * types and saves. Along the way, AddGroupOverseerAndAssistantFromDuty adds keys for field service
 * group leaders to the shared personsWithPart list, which SaveSchedule resets at the start of each
 * call and returns.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Duties
{
    /// <summary>
    /// One instance can be reused, but each SaveSchedule call replaces personsWithPart with a new
    /// list, so a caller that keeps the returned list keeps only that call's keys.
    /// </summary>
    class CleaningSchedulePrinter
    {
        /// <summary>
        /// Source of every name, setting, duty and group list used here, and the place where
        /// progress is reported through WaitingProgressPercent.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Holds keys shaped "congregationID-personID". Nothing checks for duplicates, so the same
        /// leader appears once per matching duty slot. The field is null until SaveSchedule first
        /// runs.
        /// </summary>
        private List<string> personsWithPart;

        public CleaningSchedulePrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true with the collected keys on success. On any exception it shows the error
        /// through ReportException and returns false with whatever keys were collected
        /// before the failure.
        /// </summary>
        public (bool, List<string>) SaveSchedule(Month startMonth, Month endMonth, bool includeCleaningDescription, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Everything from loading the template to saving the output is inside this try, so a
            // bad template path, a missing table index or a save failure all end in the catch
            // below.
            try
            {
                // Reset per call so that keys from an earlier schedule are not returned with this
                // one.
                personsWithPart = new List<string>();

                var dateString = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                var doc = new Document();
                // The template's first section must hold the schedule table at index 1. When
                // descriptions are left out, it also needs a table at index 2; a missing index
                // throws and is caught below.
                doc.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CleaningSchedule);
                HelperMethods.ReplaceDocumentText(doc, "<DATE_RANGE>", dateString);
                HelperMethods.ReplaceDocumentText(doc, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE1>", _nwsDataObject.CongregationSchedule.CleaningType1);
                HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE2>", _nwsDataObject.CongregationSchedule.CleaningType2);
                HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE3>", _nwsDataObject.CongregationSchedule.CleaningType3);
                HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE4>", _nwsDataObject.CongregationSchedule.CleaningType4);
                HelperMethods.ReplaceDocumentText(doc, "<GARDEN_CARE>", _nwsDataObject.CongregationLanguageUI.GardenCare);
                // Uses the current local time formatted with the user's DateFormat setting,
                // prefixed by the localized "Printed" label.
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Starts at 1 because row 0 of the schedule table is left as the template has it;
                // each date takes the next row index.
                var dutyIndex = 1;
                var dateWeek = "";
                // The cast uses "as", so a non-table element at that index gives null, and the
                // first cell access throws into the catch.
                var table = doc.Sections[0].Tables[1] as Table;
                var dates = new List<DateTime>();

                // Meeting mode: every day in the range is checked, and each midweek or weekend
                // meeting day yields a Monday or Saturday key from GetNextWeekday, starting six
                // days earlier. These keys must equal Duty.Date exactly for the lookups below to
                // match. If both meeting days are the same weekday, only the midweek branch runs.
                if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 1)
                {
                    // Runs up to but not including one month after endMonth.Date, so a start date
                    // later than that end yields no dates.
                    for (var date = startMonth.Date; date < endMonth.Date.AddMonths(1); date = date.AddDays(1))
                    {
                        if (date.DayOfWeek == _nwsDataObject.Congregation.MidweekMeetingDay)
                        {
                            dates.Add(HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday));
                        }
                        else if (date.DayOfWeek == _nwsDataObject.Congregation.WeekendMeetingDay)
                        {
                            dates.Add(HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Saturday));
                        }
                    }
                }
                else
                {
                    // Weekly mode: one Monday per week, starting at the Monday GetNextWeekday
                    // returns for startMonth.Date and stepping by seven days.
                    for (var date = HelperMethods.GetNextWeekday(startMonth.Date, DayOfWeek.Monday); date < endMonth.Date.AddMonths(1); date = date.AddDays(7))
                    {
                        dates.Add(date);
                    }
                }

                _nwsDataObject.WaitingProgressPercent = 0;

                // For example, 8 dates give 12.5 per date, so progress reaches 100 after the last
                // one. With no dates, the double division yields infinity without throwing, and
                // the loop that would add it never runs.
                double progressPercentPerCleaningDate = 100.0 / (dates.Count());

                foreach (var date in dates)
                {
                    _nwsDataObject.WaitingProgressPercent += progressPercentPerCleaningDate;

                    // Weekly labels span Monday to Sunday. For example, Mar 07 gives "Mar 07-13",
                    // while Mar 28 crosses into April and gives "Mar 28-Apr 03" with both month
                    // names.
                    if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
                    {
                        if (date.Month == date.AddDays(6).Month)
                        {
                            dateWeek = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" + date.AddDays(6).ToString("dd");
                        }
                        else
                        {
                            dateWeek = date.ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo) + "-" + date.AddDays(6).ToString("MMM dd", _nwsDataObject.CongregationLanguageCultureInfo);
                        }
                    }
                    else
                    {
                        // In per-meeting mode, a Monday key stands for the midweek meeting and any
                        // other key (the Saturday ones) for the weekend meeting. The label shows
                        // that meeting's actual date in the short date format.
                        if (date.DayOfWeek == DayOfWeek.Monday)
                        {
                            dateWeek = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(date, _nwsDataObject).ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                        else
                        {
                            dateWeek = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, _nwsDataObject).ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }
                    }

                    // Each cleaning type has two slots, U1 and U2. FirstOrDefault keeps only the
                    // first duty per date and slot, so further duties with the same date and type
                    // are not printed.
                    var dutyUC11 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType1U1);
                    var dutyUC12 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType1U2);

                    var dutyUC21 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType2U1);
                    var dutyUC22 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType2U2);

                    var dutyUC31 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType3U1);
                    var dutyUC32 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType3U2);

                    var dutyUC41 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType4U1);
                    var dutyUC42 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date == date && x.Type == DutyTypes.CleaningType4U2);

                    // The first slot sets the cell text and the second appends on a new line. If
                    // only the second slot is filled, the text begins with a line break.
                    var publisher1 = "";

                    if (dutyUC11 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC11);

                        // The final else covers every AssignTo value other than the three checked,
                        // and names the neighbor congregation from NeighborCongregationID instead
                        // of UserID.
                        if (dutyUC11.AssignTo == AssignToTypes.Person)
                        {
                            publisher1 = _nwsDataObject.GetPersonName(dutyUC11.UserID, nameFormat);
                        }
                        else if (dutyUC11.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher1 = _nwsDataObject.GetFieldServiceGroupName(dutyUC11.UserID);
                        }
                        else if (dutyUC11.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher1 = _nwsDataObject.GetOtherGroupName(dutyUC11.UserID);
                        }
                        else
                        {
                            publisher1 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC11.NeighborCongregationID);
                        }
                    }

                    if (dutyUC12 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC12);

                        // Same branching as the first slot, but each name is appended after a line
                        // break so both assignees share one cell.
                        if (dutyUC12.AssignTo == AssignToTypes.Person)
                        {
                            publisher1 += Environment.NewLine + _nwsDataObject.GetPersonName(dutyUC12.UserID, nameFormat);
                        }
                        else if (dutyUC12.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher1 += Environment.NewLine + _nwsDataObject.GetFieldServiceGroupName(dutyUC12.UserID);
                        }
                        else if(dutyUC12.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher1 += Environment.NewLine + _nwsDataObject.GetOtherGroupName(dutyUC12.UserID);
                        }
                        else
                        {
                            publisher1 += Environment.NewLine + _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC12.NeighborCongregationID);
                        }
                    }

                    var publisher2 = "";

                    if (dutyUC21 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC21);

                        // The type 2 column is filled exactly like type 1, from its own pair of
                        // slots.
                        if (dutyUC21.AssignTo == AssignToTypes.Person)
                        {
                            publisher2 = _nwsDataObject.GetPersonName(dutyUC21.UserID, nameFormat);
                        }
                        else if (dutyUC21.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher2 = _nwsDataObject.GetFieldServiceGroupName(dutyUC21.UserID);
                        }
                        else if (dutyUC21.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher2 = _nwsDataObject.GetOtherGroupName(dutyUC21.UserID);
                        }
                        else
                        {
                            publisher2 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC21.NeighborCongregationID);
                        }
                    }

                    if (dutyUC22 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC22);

                        if (dutyUC22.AssignTo == AssignToTypes.Person)
                        {
                            publisher2 += Environment.NewLine + _nwsDataObject.GetPersonName(dutyUC22.UserID, nameFormat);
                        }
                        else if (dutyUC22.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher2 += Environment.NewLine + _nwsDataObject.GetFieldServiceGroupName(dutyUC22.UserID);
                        }
                        else if (dutyUC22.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher2 += Environment.NewLine + _nwsDataObject.GetOtherGroupName(dutyUC22.UserID);
                        }
                        else
                        {
                            publisher2 += Environment.NewLine + _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC22.NeighborCongregationID);
                        }
                    }

                    var publisher3 = "";

                    if (dutyUC31 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC31);

                        // The type 3 column follows the same pattern, first slot replacing and
                        // second slot appending.
                        if (dutyUC31.AssignTo == AssignToTypes.Person)
                        {
                            publisher3 = _nwsDataObject.GetPersonName(dutyUC31.UserID, nameFormat);
                        }
                        else if (dutyUC31.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher3 = _nwsDataObject.GetFieldServiceGroupName(dutyUC31.UserID);
                        }
                        else if (dutyUC31.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher3 = _nwsDataObject.GetOtherGroupName(dutyUC31.UserID);
                        }
                        else
                        {
                            publisher3 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC31.NeighborCongregationID);
                        }
                    }

                    if (dutyUC32 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC32);

                        if (dutyUC32.AssignTo == AssignToTypes.Person)
                        {
                            publisher3 += Environment.NewLine + _nwsDataObject.GetPersonName(dutyUC32.UserID, nameFormat);
                        }
                        else if (dutyUC32.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher3 += Environment.NewLine + _nwsDataObject.GetFieldServiceGroupName(dutyUC32.UserID);
                        }
                        else if (dutyUC32.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher3 += Environment.NewLine + _nwsDataObject.GetOtherGroupName(dutyUC32.UserID);
                        }
                        else
                        {
                            publisher3 += Environment.NewLine + _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC32.NeighborCongregationID);
                        }
                    }

                    var publisher4 = "";

                    if (dutyUC41 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC41);

                        // The type 4 column follows the same pattern; it is still filled when
                        // CleaningType4 is blank, and that column is removed after the loop.
                        if (dutyUC41.AssignTo == AssignToTypes.Person)
                        {
                            publisher4 = _nwsDataObject.GetPersonName(dutyUC41.UserID, nameFormat);
                        }
                        else if (dutyUC41.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher4 = _nwsDataObject.GetFieldServiceGroupName(dutyUC41.UserID);
                        }
                        else if (dutyUC41.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher4 = _nwsDataObject.GetOtherGroupName(dutyUC41.UserID);
                        }
                        else
                        {
                            publisher4 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC41.NeighborCongregationID);
                        }
                    }

                    if (dutyUC42 != null)
                    {
                        //Add Overseer and Assistant to personWithPart list.
                        AddGroupOverseerAndAssistantFromDuty(dutyUC42);

                        if (dutyUC42.AssignTo == AssignToTypes.Person)
                        {
                            publisher4 += Environment.NewLine + _nwsDataObject.GetPersonName(dutyUC42.UserID, nameFormat);
                        }
                        else if (dutyUC42.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            publisher4 += Environment.NewLine + _nwsDataObject.GetFieldServiceGroupName(dutyUC42.UserID);
                        }
                        else if (dutyUC42.AssignTo == AssignToTypes.OtherGroup)
                        {
                            publisher4 += Environment.NewLine + _nwsDataObject.GetOtherGroupName(dutyUC42.UserID);
                        }
                        else
                        {
                            publisher4 += Environment.NewLine + _nwsDataObject.GetPublicSpeakerCongregationName(dutyUC42.NeighborCongregationID);
                        }
                    }

                    if (dutyIndex == 1)
                    {
                        //We are using the default first row in template because we need to first transfer the border styles
                        table.Rows[dutyIndex].Cells[0].Paragraphs[0].Text = dateWeek;
                        // Writing Paragraphs[0].Text needs each of the five template cells in this
                        // row to already contain a paragraph.
                        table.Rows[dutyIndex].Cells[1].Paragraphs[0].Text = publisher1;
                        table.Rows[dutyIndex].Cells[2].Paragraphs[0].Text = publisher2;
                        table.Rows[dutyIndex].Cells[3].Paragraphs[0].Text = publisher3;
                        table.Rows[dutyIndex].Cells[4].Paragraphs[0].Text = publisher4;
                    }
                    else
                    {
                        // AddRow appends at the end of the table. The new row sits at dutyIndex
                        // only if the template table starts with exactly two rows, the header and
                        // one data row.
                        table.AddRow(true);

                        // New rows get a fresh paragraph per cell with explicit alignment: the
                        // date is centered and the names are left aligned.
                        var dateHon = table.Rows[dutyIndex].Cells[0].AddParagraph();
                        dateHon.Text = dateWeek;
                        dateHon.Format.HorizontalAlignment = HorizontalAlignment.Center;

                        var publisher1P = table.Rows[dutyIndex].Cells[1].AddParagraph();
                        publisher1P.Text = publisher1;
                        publisher1P.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        var publisher2P = table.Rows[dutyIndex].Cells[2].AddParagraph();
                        publisher2P.Text = publisher2;
                        publisher2P.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        var publisher3P = table.Rows[dutyIndex].Cells[3].AddParagraph();
                        publisher3P.Text = publisher3;
                        publisher3P.Format.HorizontalAlignment = HorizontalAlignment.Left;

                        var publisher4P = table.Rows[dutyIndex].Cells[4].AddParagraph();
                        publisher4P.Text = publisher4;
                        publisher4P.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    }

                    dutyIndex++;
                }

                // Columns are removed from right to left (4, then 3, then 2) so that each removal
                // leaves the lower indices in place. If types 3 and 4 are blank, removing index 4
                // first keeps type 3 at index 3. Removing 3 first would shift type 4 into index 3,
                // and RemoveAt(4) would then fail. The type 1 column is never removed.
                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType4))
                {
                    // The loop covers every row, including header row 0, so header and data cells
                    // stay aligned.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        table.Rows[i].Cells.RemoveAt(4);
                    }
                }

                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType3))
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        table.Rows[i].Cells.RemoveAt(3);
                    }
                }

                if (string.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType2))
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        table.Rows[i].Cells.RemoveAt(2);
                    }
                }

                // When descriptions are included, their placeholders are filled; otherwise the
                // whole description table at index 2 is removed.
                if (includeCleaningDescription)
                {
                    HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE1_DESCRIPTION>", _nwsDataObject.CongregationSchedule.CleaningType1Description);
                    HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE2_DESCRIPTION>", _nwsDataObject.CongregationSchedule.CleaningType2Description);
                    HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE3_DESCRIPTION>", _nwsDataObject.CongregationSchedule.CleaningType3Description);
                    HelperMethods.ReplaceDocumentText(doc, "<CLEANING_TYPE4_DESCRIPTION>", _nwsDataObject.CongregationSchedule.CleaningType4Description);
                }
                else
                {
                    doc.Sections[0].Tables.RemoveAt(2);
                }

                // A fileFormat value other than the four handled saves nothing, yet the method
                // still returns true.
                if (fileFormat == ReportFileFormats.Word)
                {
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    doc.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page index 0 is rendered, so in image output any rows that flow onto
                    // later pages are left out of the PNG.
                    var bitmap = doc.SaveToImages(0, ImageType.Metafile);

                    bitmap.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                doc.Close();

                // The returned keys come only from duties on the dates actually printed.
                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);

                return (false, personsWithPart);
            }
        }


        /// <summary>
        /// Finds the field service group whose ID equals duty.UserID, whatever the duty's AssignTo
        /// type is. It then adds keys for that group's first overseer and first assistant in
        /// PersonsListHere. If no group matches, nothing is added; a group without an overseer or
        /// assistant adds only the one it has.
        /// </summary>
        private void AddGroupOverseerAndAssistantFromDuty(Duty duty)
        {
            var matchingFieldServiceGroup = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == duty.UserID);

            //Also add the group overseer and group assistant
            if (matchingFieldServiceGroup != null)
            {
                var overseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == matchingFieldServiceGroup.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                var assistant = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == matchingFieldServiceGroup.ID && x.GroupResponsibility == GroupResponsibilities.Assistant);

                //add the group overseer and assistant to personWithPart list.
                if (overseer != null)
                {
                    // For example, congregation ID 5 and person ID 12 give the key "5-12".
                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + overseer.ID);
                }

                if (assistant != null)
                {
                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + assistant.ID);
                }
            }
        }
    }
}
