/*
 * Builds a public talk schedule document from a Word template and saves it as Word, PDF, XPS or a
 * PNG image of the first page. Both public methods follow the same path. They pick a language
 * group, load the template, fill its placeholder tokens with localized labels, then walk every
 * Saturday from startMonth through the end of endMonth and look up that weekend's event and
 * assignments in the shared view model. SaveSchedule writes one table row per weekend and then
 * deletes unused columns. SaveAlternateSchedule clones a template table once per weekend and
 * deletes unused rows from each clone. The LanguageGroup property is set at the start of each call
 * and filters every lookup that follows.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace NWS_Desktop.ReportPrinters.PublicTalks
{
    /// <summary>
    /// Prints the public talk schedule using the specified settings and template import word document.
    /// </summary>
    class PublicTalkSchedulePrinter
    {
        /// <summary>
        /// The one view model that supplies every assignment, person name, setting and UI string
        /// read here, and that receives progress updates through WaitingProgressPercent.
        /// </summary>
        private readonly CongregationDataViewModel _brilevioDataObject;
        /// <summary>
        /// Reset at the start of each Save method and then read by every assignment filter and date
        /// conversion in that call. Because it is instance state, two overlapping calls on the same
        /// instance would share it.
        /// </summary>
        private Models.OtherGroup LanguageGroup { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicTalkSchedulePrinter"/> class.
        /// </summary>
        /// <param name="brilevioDataObject">The NWSDataObject that serves as the single source of data for this printer.</param>
        public PublicTalkSchedulePrinter(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// Print the public talk schedule to a file.
        /// </summary>
        /// <param name="selectedLanguageGroup">The LanguageGroup to print.</param>
        /// <param name="startMonth">The Month object that is the start of the combined range of months to report on. (Containing a Date property, and a string that is the proper Month.YYYY format.)</param>
        /// <param name="endMonth">The Month object that is the end of the combined range of months to report on. (Containing a Date property, and a string that is the proper Month.YYYY format.)</param>
        /// <param name="showOutlineNumbers">True to show outline numbers on the public talk schedule.</param>
        /// <param name="includeHospitality">True to include hospitality as a column on the generated report.</param>
        /// <param name="includeAwaySpeakers">True to include away speakers as a column on the generated report.</param>
        /// <param name="nameFormat">The format used for the names of persons.</param>
        /// <param name="templateFilePath">The full file path and name of the word template to import to use for the generated public talk schedule report.</param>
        /// <param name="outputFile">The full file path and name for where to save the generated public talk schedule report.</param>
        /// <param name="fileFormat">The file format of the output file.</param>
        /// <returns>Returns whether or not the printing actually happened.</returns>
        public bool SaveSchedule(Models.OtherGroup selectedLanguageGroup, Models.Month startMonth, Models.Month endMonth, bool showOutlineNumbers, bool includeHospitality,
            bool includeAwaySpeakers, Enums.NameFormats nameFormat, string templateFilePath, string outputFile, Enums.ExportFormat fileFormat)
        {
            try
            {
                // A null selection falls back to the first midweek language group. If that list is
                // empty too, the ID check on the next lines throws a NullReferenceException, which
                // the general catch reports.
                LanguageGroup = selectedLanguageGroup ?? _brilevioDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();
                var languageUI = _brilevioDataObject.CongregationLanguageUI;
                var languageCultureInfo = _brilevioDataObject.CongregationLanguageCultureInfo;
                var languageOutlines = _brilevioDataObject.CongregationLanguageOutlines;
                // An ID above zero switches labels, culture and outlines to the group's own
                // language. Any other ID keeps the congregation defaults read just above.
                if (LanguageGroup.ID > 0)
                {
                    //Get LanguageGroup LanguageGroup and outlines
                    languageUI = LanguageGroup.LanguageUI;
                    languageCultureInfo = LanguageGroup.LanguageCultureInfo;
                    languageOutlines = LanguageGroup.LanguageOutlines;
                }

                //Determine month range names
                string dateRange = HelperMethods.GetMonthRangeString(startMonth, endMonth, languageCultureInfo);

                //Create new document
                Document document = new Document();
                // From here on every step edits the in-memory Document. The template file is read
                // here but never written back; output goes only to outputFile.
                document.LoadFromFile(templateFilePath);

                // The heading shows the language group's name when a group with a positive ID is
                // printed, and the congregation's name otherwise.
                if (LanguageGroup.ID > 0)
                {
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", LanguageGroup.Name);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                }

                // Each token is replaced across the whole document with a label in the chosen
                // language. The reader and custom tokens instead take the congregation's own
                // configured labels, which are not localized.
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", languageUI.PublicTalkSchedule);
                HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", dateRange);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", languageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "<PUBLIC_TALK>", languageUI.PublicTalk);
                HelperMethods.ReplaceDocumentText(document, "<PUBLIC_SPEAKER>", languageUI.PublicSpeaker);
                HelperMethods.ReplaceDocumentText(document, "<CHAIRMAN>", languageUI.Chairman);
                HelperMethods.ReplaceDocumentText(document, "<READER>", _brilevioDataObject.CongregationSchedule.CustomWatchtowerReader);
                HelperMethods.ReplaceDocumentText(document, "<CUSTOM1>", _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment1);
                HelperMethods.ReplaceDocumentText(document, "<CUSTOM2>", _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment2);
                HelperMethods.ReplaceDocumentText(document, "<HOSPITALITY>", languageUI.Hospitality);
                HelperMethods.ReplaceDocumentText(document, "<AWAY_SPEAKERS>", languageUI.AwaySpeakers);
                // The printed stamp uses ShortDateFormat here, while SaveAlternateSchedule uses
                // DateFormat for the same token.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", languageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.ShortDateFormat));

                //Get the second table instance in the first section
                Table table = document.Sections[0].Tables[1] as Table;

                // The first weekend fills the template's existing row 1 in place. Every later
                // weekend appends a row, and currentRowNumber tracks that new row's index,
                // starting at 2.
                bool firstMonth = true;
                int currentRowNumber = 2;

                // These become true as soon as any weekend in the range has a custom assignment. A
                // custom column is then kept for the whole table even if other weeks leave it
                // blank.
                bool includeAttendantConductor = false;
                bool includeAttendantReader = false;

                // Starting one day before the first of startMonth lets a month that begins on a
                // Saturday keep that day as its first row.
                var firstSaturday = HelperMethods.GetNextWeekday(startMonth.Date.AddDays(-1), DayOfWeek.Saturday);
                var monthSaturdays = new List<DateTime>();
                // The bound is the first day of the month after endMonth. If endMonth is a month
                // whose last Saturday is the 29th, that Saturday is included, and the next one, a
                // week later in the following month, is not.
                for (var day = firstSaturday; day < endMonth.Date.AddMonths(1); day = day.AddDays(7))
                {
                    monthSaturdays.Add(day);
                }

                //Iterate each assignment
                _brilevioDataObject.WaitingProgressPercent = 0;
                // Each weekend advances progress by an equal share. For example, 13 Saturdays give
                // about 7.69 each, which adds up to 100 after the last week. With no Saturdays the
                // loop body never runs.
                var perEntry = 100d / monthSaturdays.Count();
                foreach (var date in monthSaturdays)
                {
                    _brilevioDataObject.WaitingProgressPercent += perEntry;
                    //Get matching assignment
                    var weekendEvent = HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, date, LanguageGroup.ID);
                    // Each lookup takes the first assignment of its type on that Saturday's date
                    // for this language group. Any duplicates for the same week are ignored.
                    var publicTalkAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.LocalPublicTalk && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentChairman = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Chairman && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentReader = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.WatchtowerReader && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentCustomWeekend1 = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend1 && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentCustomWeekend2 = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend2 && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentHospitality = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Hospitality && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    // Away talks match on type and date only, so they are collected across every
                    // language group. The query is lazy and is re-run each time it is enumerated
                    // below.
                    var awaySpeakers = _brilevioDataObject.AssignmentsList.Where(x => x.Type == Enums.AssignmentTypes.AwayPublicTalk && x.Date.Date == date.Date);

                    // Recording custom assignments here, before the first-row or appended-row
                    // branch, lets the column removal after the loop see every week in the range.
                    if (assignmentCustomWeekend1 != null)
                    {
                        includeAttendantConductor = true;
                    }

                    if (assignmentCustomWeekend2 != null)
                    {
                        includeAttendantReader = true;
                    }

                    //Generate the public talk text for the report.
                    var publicTalk = "";
                    var publicSpeaker = "";
                    var cellHospitality = "";
                    var awaySpeakersString = "";

                    // With no local talk, a weekend event other than a meeting day change supplies
                    // the title on its own. With neither a talk nor such an event, the talk cell
                    // stays empty.
                    if (publicTalkAssignment == null && weekendEvent != null && weekendEvent.Type != Enums.EventTypes.MeetingDayChange)
                    {
                        publicTalk = weekendEvent.Name;
                    }
                    else if (publicTalkAssignment != null)
                    {
                        //Public talk
                        var tmpOutline = languageOutlines.FirstOrDefault(x => x.Number == publicTalkAssignment.OutlineNumber);
                        // The outline title is used only for an ordinary weekend, a custom weekend
                        // meeting or a day change. Any other event replaces the title with the
                        // event's name, but the song and speaker are still added.
                        if (weekendEvent == null || weekendEvent.Type == Enums.EventTypes.MeetingCustomWeekend || weekendEvent.Type == Enums.EventTypes.MeetingDayChange) //Normal weekend, custom weekend meeting or a meeting day change event
                        {
                            // The outline matching the assignment's number in the chosen language
                            // wins. The assignment's stored OutlineName is used only when no
                            // outline matches, and the title stays empty if both are missing.
                            if (tmpOutline != null)
                            {
                                if (showOutlineNumbers)
                                {
                                    publicTalk = tmpOutline.DisplayName;
                                }
                                else
                                {
                                    publicTalk = tmpOutline.Title;
                                }
                            }
                            else if (!string.IsNullOrEmpty(publicTalkAssignment.OutlineName))
                            {
                                publicTalk = publicTalkAssignment.OutlineName;
                            }
                        }
                        else
                        {
                            //Event name as the title for the weekend
                            publicTalk = weekendEvent.Name;
                        }

                        //Add song
                        if (publicTalkAssignment.Song != 0)
                        {
                            if (publicTalkAssignment.Song != null)
                            {
                                publicTalk += " (" + languageUI.Song + " " + publicTalkAssignment.Song + ")";
                            }
                        }

                        //Add weekend service talk
                        if (weekendEvent != null && weekendEvent.Type == Enums.EventTypes.MeetingCustomWeekend && !string.IsNullOrEmpty(weekendEvent.WeekendServiceTalkTheme))
                        {
                            publicTalk += Environment.NewLine + languageUI.ServiceTalk + ": " + weekendEvent.WeekendServiceTalkTheme + " (" + languageUI.ClosingSong + " " + weekendEvent.WeekendClosingSong + ")";
                        }

                        //Public speaker
                        if (publicTalkAssignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                        {
                            var tmpName = _brilevioDataObject.GetPersonName(publicTalkAssignment.UserID, nameFormat);
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                publicSpeaker = tmpName + Environment.NewLine + "(" + _brilevioDataObject.Congregation.Name + ")";
                            }
                        }
                        else
                        {
                            var tmpName = _brilevioDataObject.GetPublicSpeakerName(publicTalkAssignment.SpeakerID, nameFormat, publicTalkAssignment);
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                publicSpeaker = tmpName + Environment.NewLine + "(" + _brilevioDataObject.GetPublicSpeakerCongregationName(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment) + ")";
                            }
                        }

                        //Speaker not available for hospitality
                        if (_brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID)?.HospitalityStatus == (int)Enums.ConfirmationStatuses.NotAvailable)
                        {
                            cellHospitality = _brilevioDataObject.CongregationLanguageUI.NotAvailable;
                        }
                    }

                    //Create table cells
                    var meetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date.Date, _brilevioDataObject, LanguageGroup);

                    var cellDate = meetingDateTime.ToString(_brilevioDataObject.Settings.DateFormat);

                    //Add each part if found
                    if (assignmentHospitality != null && includeHospitality)
                    {
                        cellHospitality = _brilevioDataObject.GetAssignmentName(assignmentHospitality);
                    }

                    if (includeAwaySpeakers)
                    {
                        // Each away talk becomes two lines: the speaker and outline number, then
                        // the host congregation with its meeting day and time. The boolean tells
                        // the day-and-time lookup whether the talk falls in the next calendar
                        // year.
                        foreach (var awayPublicTalk in awaySpeakers)
                        {
                            awaySpeakersString += _brilevioDataObject.GetPersonName(awayPublicTalk.UserID, nameFormat) + " #" + awayPublicTalk.OutlineNumber + Environment.NewLine + "(" + _brilevioDataObject.GetPublicSpeakerCongregationName(awayPublicTalk.OutgoingTalkCongregationID, awayPublicTalk) + " " + _brilevioDataObject.GetPublicSpeakerCongregationMeetingDayTime(awayPublicTalk.OutgoingTalkCongregationID, awayPublicTalk.Date.Year == DateTime.Now.Year + 1) + ")";
                            // Only the entry that equals the query's last element gets no trailing
                            // line break, so entries are separated without a blank line at the
                            // end.
                            if (awayPublicTalk != awaySpeakers.Last())
                            {
                                awaySpeakersString += Environment.NewLine;
                            }
                        }
                    }

                    //Add to table
                    if (firstMonth)
                    {
                        // The template row already contains a paragraph in each cell, so its first
                        // paragraph is overwritten rather than a new one being added.
                        TableRow tableRow = table.Rows[1];
                        tableRow.Cells[0].Paragraphs[0].Text = cellDate;
                        tableRow.Cells[1].Paragraphs[0].Text = publicTalk;
                        tableRow.Cells[2].Paragraphs[0].Text = publicSpeaker; tableRow.Cells[2].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;

                        // Cells whose assignment is missing keep whatever text the template row
                        // already holds.
                        if (assignmentChairman != null)
                        {
                            tableRow.Cells[3].Paragraphs[0].Text = _brilevioDataObject.GetPersonName(assignmentChairman.UserID, nameFormat); tableRow.Cells[3].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentReader != null)
                        {
                            tableRow.Cells[4].Paragraphs[0].Text = _brilevioDataObject.GetPersonName(assignmentReader.UserID, nameFormat); tableRow.Cells[4].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentCustomWeekend1 != null)
                        {
                            tableRow.Cells[5].Paragraphs[0].Text = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend1); tableRow.Cells[5].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentCustomWeekend2 != null)
                        {
                            tableRow.Cells[6].Paragraphs[0].Text = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend2); tableRow.Cells[6].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (includeHospitality)
                        {
                            tableRow.Cells[7].Paragraphs[0].Text = cellHospitality; tableRow.Cells[7].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (includeAwaySpeakers)
                        {
                            tableRow.Cells[8].Paragraphs[0].Text = awaySpeakersString; tableRow.Cells[8].Paragraphs[0].Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        // Clearing the flag after the first pass makes every later weekend take
                        // the appended-row branch below.
                        firstMonth = false;
                    }
                    else
                    {
                        // AddRow(true) copies the formatting of the existing rows. Its new cells
                        // start empty, which is why each value is added as a new paragraph instead
                        // of being written to Paragraphs[0].
                        table.AddRow(true);

                        // The row index used here relies on rows being added strictly in order:
                        // row 1 is the template row and currentRowNumber is the row just appended.
                        table.Rows[currentRowNumber].Height = 29;

                        table.Rows[currentRowNumber].Cells[0].AddParagraph().Text = cellDate;
                        table.Rows[currentRowNumber].Cells[1].AddParagraph().Text = publicTalk;

                        Paragraph para3 = table.Rows[currentRowNumber].Cells[2].AddParagraph();
                        para3.Text = publicSpeaker;
                        para3.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;

                        if (assignmentChairman != null)
                        {
                            Paragraph para4 = table.Rows[currentRowNumber].Cells[3].AddParagraph();
                            para4.Text = _brilevioDataObject.GetPersonName(assignmentChairman.UserID, nameFormat);
                            para4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentReader != null)
                        {
                            Paragraph para5 = table.Rows[currentRowNumber].Cells[4].AddParagraph();
                            para5.Text = _brilevioDataObject.GetPersonName(assignmentReader.UserID, nameFormat);
                            para5.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentCustomWeekend1 != null)
                        {
                            Paragraph para4 = table.Rows[currentRowNumber].Cells[5].AddParagraph();
                            para4.Text = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend1);
                            para4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (assignmentCustomWeekend2 != null)
                        {
                            Paragraph para4 = table.Rows[currentRowNumber].Cells[6].AddParagraph();
                            para4.Text = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend2);
                            para4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (includeHospitality)
                        {
                            Paragraph para6 = table.Rows[currentRowNumber].Cells[7].AddParagraph();
                            para6.Text = cellHospitality;
                            para6.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        if (includeAwaySpeakers)
                        {
                            Paragraph para7 = table.Rows[currentRowNumber].Cells[8].AddParagraph();
                            para7.Text = awaySpeakersString;
                            para7.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        }

                        // The index advances only in this branch, because the first weekend reused
                        // row 1 and did not add a row.
                        currentRowNumber += 1;
                    }
                }

                // Unused columns are deleted in every row, header included, from the highest index
                // down to the lowest. Deleting cell 5 first would shift the later cells left, and
                // the following RemoveAt(8) would then point at a different column or past the
                // end.
                if (!includeAwaySpeakers)
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        table.Rows[index].Cells.RemoveAt(8);
                    }
                }
                if (!includeHospitality)
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        table.Rows[index].Cells.RemoveAt(7);
                    }
                }
                // The custom columns are dropped only if no weekend in the whole range had that
                // assignment, based on the flags gathered in the loop.
                if (!includeAttendantReader)
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        table.Rows[index].Cells.RemoveAt(6);
                    }
                }
                if (!includeAttendantConductor)
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        table.Rows[index].Cells.RemoveAt(5);
                    }
                }
                // The reader column depends on whether the congregation has set a reader label,
                // not on whether any reader was assigned.
                if (string.IsNullOrWhiteSpace(_brilevioDataObject.CongregationSchedule.CustomWatchtowerReader))
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        table.Rows[index].Cells.RemoveAt(4);
                    }
                }

                //Print
                if (fileFormat == Enums.ExportFormat.Word)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == Enums.ExportFormat.PDF)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == Enums.ExportFormat.XPS)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == Enums.ExportFormat.Image)
                {
                    // Save the first page to PNG
                    var img = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    img.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                // The document is closed only on this success path. An exception skips this line.
                document.Close();
                return true;
            }
            catch (IOException)
            {
                // An IOException from loading or saving is reported as a file-in-use message.
                // Dispatcher.Invoke creates the dialog on the UI thread, whatever thread called
                // this method.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    var dialog = new Views.OtherViews.CustomErrorSmallView(_brilevioDataObject.ProgramUI.FileAlreadyExistsPleaseClose) { Owner = Application.Current.MainWindow, DataContext = this };
                    dialog.ShowDialog();
                });
                return false;
            }
            catch (Exception ex)
            {
                // The last frame of the exception's trace is the frame of this method, so lastLine
                // points at the statement here whose call failed. Without debug symbols
                // GetFileLineNumber returns 0.
                var lastRowIndex = new StackTrace(ex, true).FrameCount - 1;
                var lastLine = new StackTrace(ex, true).GetFrame(lastRowIndex).GetFileLineNumber();
                Application.Current.Dispatcher.Invoke(delegate
                {
                    var dialog = new Views.OtherViews.CustomErrorCrashView("SaveSchedule() - Line: " + lastLine + Environment.NewLine + ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this };
                    dialog.ShowDialog();
                });
                return false;
            }
        }

        /// <summary>
        /// Print the public talk schedule to a file, with one table per weekend.
        /// </summary>
        /// <param name="selectedLanguageGroup">The LanguageGroup to print.</param>
        /// <param name="startMonth">The Month object that is the start of the combined range of months to report on. (Containing a Date property, and a string that is the proper Month.YYYY format.)</param>
        /// <param name="endMonth">The Month object that is the end of the combined range of months to report on. (Containing a Date property, and a string that is the proper Month.YYYY format.)</param>
        /// <param name="showOutlineNumbers">True to show outline numbers on the public talk schedule.</param>
        /// <param name="includeHospitality">True to include hospitality as a row on the generated report.</param>
        /// <param name="includeAwaySpeakers">True to include away speakers as a row on the generated report.</param>
        /// <param name="nameFormat">The format used for the names of persons.</param>
        /// <param name="templateFilePath">The full file path and name of the word template to import to use for the generated public talk schedule report.</param>
        /// <param name="outputFile">The full file path and name for where to save the generated public talk schedule report.</param>
        /// <param name="fileFormat">The file format of the output file.</param>
        /// <returns>Returns whether or not the printing actually happened.</returns>
        public bool SaveAlternateSchedule(Models.OtherGroup selectedLanguageGroup, Models.Month startMonth, Models.Month endMonth, bool showOutlineNumbers, bool includeHospitality,
            bool includeAwaySpeakers, Enums.NameFormats nameFormat, string templateFilePath, string outputFile, Enums.ExportFormat fileFormat)
        {
            try
            {
                // The language group is chosen the same way as in SaveSchedule. Here, however, the
                // group's strings, culture and outlines are loaded from files by its language
                // code.
                LanguageGroup = selectedLanguageGroup ?? _brilevioDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();
                var languageUI = _brilevioDataObject.CongregationLanguageUI;
                var languageCultureInfo = _brilevioDataObject.CongregationLanguageCultureInfo;
                var languageOutlines = _brilevioDataObject.CongregationLanguageOutlines;
                if (LanguageGroup.ID > 0)
                {
                    //Get LanguageGroup LanguageGroup and outlines
                    var tmpLanguage = _brilevioDataObject.Languages.FirstOrDefault(x => x.Code == LanguageGroup.LanguageCode);
                    // If the group's language code has no entry in Languages, the congregation
                    // defaults read above are kept.
                    if (tmpLanguage != null)
                    {
                        // LoadProgramUI returns a tuple, and only its third item, the UI strings,
                        // is used here.
                        languageUI = DataConnection.FileReader.LoadProgramUI(LanguageGroup.LanguageCode).Item3;
                        languageCultureInfo = new System.Globalization.CultureInfo(tmpLanguage.CultureInfoCode);
                        languageOutlines = DataConnection.FileReader.LoadOutlines(LanguageGroup.LanguageCode);
                    }
                }

                //Determine month range names
                string dateRange = HelperMethods.GetMonthRangeString(startMonth, endMonth, languageCultureInfo);

                //Create new document
                Document document = new Document();
                // In this layout the first table of the first section is a per-weekend template.
                // It must have eight rows (indices 0 to 7), because the row removal below
                // addresses each of them by index.
                document.LoadFromFile(templateFilePath);

                if (LanguageGroup.ID > 0)
                {
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", LanguageGroup.Name);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                }

                // Only the heading tokens outside the table are replaced once for the whole
                // document. The table tokens are replaced separately in each clone.
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", languageUI.PublicTalkSchedule);
                HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", dateRange);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", languageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                //Get the first table instance in the first section
                Table tableOriginal = document.Sections[0].Tables[0] as Table;

                // This flag suppresses the spacing paragraph before the first table only.
                bool isFirstMonth = true;

                var firstSaturday = HelperMethods.GetNextWeekday(startMonth.Date.AddDays(-1), DayOfWeek.Saturday);
                var monthSaturdays = new List<DateTime>();
                for (var day = firstSaturday; day < endMonth.Date.AddMonths(1); day = day.AddDays(7))
                {
                    monthSaturdays.Add(day);
                }

                //Style for the spacing paragraph between tables
                Spire.Doc.Documents.ParagraphStyle style = new Spire.Doc.Documents.ParagraphStyle(document);
                style.Name = "FontStyle";
                style.CharacterFormat.FontSize = 6;
                document.Styles.Add(style);

                //Iterate each assignment
                _brilevioDataObject.WaitingProgressPercent = 0;
                // Unlike SaveSchedule, this loop does not advance WaitingProgressPercent after the
                // reset above.
                foreach (var date in monthSaturdays)
                {
                    if (isFirstMonth)
                    {
                        isFirstMonth = false;
                    }
                    else
                    {
                        //Add spacing paragraph before the next table
                        document.Sections[0].AddParagraph().ApplyStyle(style.Name);
                    }
                    // Every weekend works on a fresh copy of the untouched template table. The
                    // original must stay in the document until the loop ends, since each clone is
                    // taken from it.
                    Table table = tableOriginal.Clone();
                    document.Sections[0].Tables.Add(table);

                    // Table.Replace with true, true matches case-sensitive whole words, and it
                    // acts only inside this clone. Each weekend's table therefore gets its own
                    // labels and values without affecting the others.
                    table.Replace("<PUBLIC_SPEAKER>", languageUI.PublicSpeaker, true, true);
                    table.Replace("<CHAIRMAN>", languageUI.Chairman, true, true);
                    table.Replace("<WATCHTOWER READER>", _brilevioDataObject.CongregationSchedule.CustomWatchtowerReader, true, true);
                    table.Replace("<CUSTOM1>", _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment1, true, true);
                    table.Replace("<CUSTOM2>", _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment2, true, true);
                    table.Replace("<HOSPITALITY>", languageUI.Hospitality, true, true);
                    table.Replace("<AWAY_SPEAKERS>", languageUI.AwaySpeakers, true, true);

                    //Determine text to add
                    var publicChairman = "";
                    var publicWatchtowerReader = "";
                    var publicAttendantConductor = "";
                    var publicAttendantReader = "";

                    //Get matching event and assignments
                    var weekendEvent = HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, date, LanguageGroup.ID);
                    var publicTalkAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.LocalPublicTalk && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentChairman = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Chairman && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentReader = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.WatchtowerReader && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentCustomWeekend1 = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend1 && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentCustomWeekend2 = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend2 && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    var assignmentHospitality = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Hospitality && x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID);

                    //Generate the public talk text for the report.
                    var cellDate = "";
                    var cellTitle = "";
                    var cellPublicSpeaker = "";
                    var cellHospitality = "";
                    var cellAwaySpeakers = "";
                    // Unlike SaveSchedule, an event with a null name does not take the title here.
                    // The title then stays empty unless a talk assignment exists.
                    if (publicTalkAssignment == null && weekendEvent != null && weekendEvent.Name != null && weekendEvent.Type != Enums.EventTypes.MeetingDayChange)
                    {
                        cellTitle = weekendEvent.Name;  
                    }
                    else if (publicTalkAssignment != null)
                    {
                        //Public talk
                        var tmpOutline = languageOutlines.FirstOrDefault(x => x.Number == publicTalkAssignment.OutlineNumber);
                        // The title rules match SaveSchedule: an outline title for an ordinary,
                        // custom or day-change weekend, and the event's name for any other event.
                        if (weekendEvent == null || weekendEvent.Type == Enums.EventTypes.MeetingCustomWeekend || weekendEvent.Type == Enums.EventTypes.MeetingDayChange) //Normal weekend, custom weekend meeting or a meeting day change event
                        {
                            if (tmpOutline != null)
                            {
                                if (showOutlineNumbers)
                                {
                                    cellTitle = tmpOutline.DisplayName;
                                }
                                else
                                {
                                    cellTitle = tmpOutline.Title;
                                }
                            }
                            else if (!string.IsNullOrEmpty(publicTalkAssignment.OutlineName))
                            {
                                cellTitle = publicTalkAssignment.OutlineName;
                            }
                        }
                        else if (weekendEvent.Type != Enums.EventTypes.MeetingDayChange)
                        {
                            //Event name as the title for the weekend
                            cellTitle = weekendEvent.Name;
                        }

                        //Add song if exists
                        if (publicTalkAssignment.Song != 0)
                        {
                            if (publicTalkAssignment.Song != null)
                            {
                                cellTitle += " (" + languageUI.Song + " " + publicTalkAssignment.Song + ")";
                            }
                        }

                        //Add weekend service talk
                        if (weekendEvent != null && weekendEvent.Type == Enums.EventTypes.MeetingCustomWeekend && !string.IsNullOrEmpty(weekendEvent.WeekendServiceTalkTheme))
                        {
                            cellTitle += Environment.NewLine + languageUI.ServiceTalk + ": " + weekendEvent.WeekendServiceTalkTheme + " (" + languageUI.ClosingSong + " " + weekendEvent.WeekendClosingSong + ")";
                        }

                        //Public speaker
                        if (publicTalkAssignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                        {
                            var tmpName = _brilevioDataObject.GetPersonName(publicTalkAssignment.UserID, nameFormat);
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                cellPublicSpeaker = tmpName + " (" + _brilevioDataObject.Congregation.Name + ")";
                            }
                        }
                        else
                        {
                            var tmpName = _brilevioDataObject.GetPublicSpeakerName(publicTalkAssignment.SpeakerID, nameFormat, publicTalkAssignment);
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                cellPublicSpeaker = tmpName + " (" + _brilevioDataObject.GetPublicSpeakerCongregationName(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment) + ")";
                            }
                        }

                        //Speaker not available for hospitality
                        if (_brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == LanguageGroup.ID)?.HospitalityStatus == (int)Enums.ConfirmationStatuses.NotAvailable)
                        {
                            cellHospitality = _brilevioDataObject.CongregationLanguageUI.NotAvailable;
                        }
                    }

                    //Create table cells
                    if (assignmentChairman != null)
                    {
                        publicChairman = _brilevioDataObject.GetPersonName(assignmentChairman.UserID, nameFormat);
                    }
                    if (assignmentReader != null)
                    {
                        publicWatchtowerReader = _brilevioDataObject.GetPersonName(assignmentReader.UserID, nameFormat);
                    }
                    if (assignmentCustomWeekend1 != null)
                    {
                        publicAttendantConductor = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend1);
                    }
                    if (assignmentCustomWeekend2 != null)
                    {
                        publicAttendantReader = _brilevioDataObject.GetAssignmentName(assignmentCustomWeekend2);
                    }
                    //Add each part if found
                    if (assignmentHospitality != null && includeHospitality)
                    {
                        cellHospitality = _brilevioDataObject.GetAssignmentName(assignmentHospitality);
                    }
                    if (includeAwaySpeakers)
                    {
                        // Away talks are matched on type and date only, not on language group, and
                        // are joined with the same separator rule as in SaveSchedule.
                        var awaySpeakers = _brilevioDataObject.AssignmentsList.Where(x => x.Type == Enums.AssignmentTypes.AwayPublicTalk && x.Date.Date == date.Date);
                        foreach (var awayPublicTalk in awaySpeakers)
                        {
                            cellAwaySpeakers += _brilevioDataObject.GetPersonName(awayPublicTalk.UserID, nameFormat) + " #" + awayPublicTalk.OutlineNumber + Environment.NewLine + "(" + _brilevioDataObject.GetPublicSpeakerCongregationName(awayPublicTalk.OutgoingTalkCongregationID, awayPublicTalk) + " " + _brilevioDataObject.GetPublicSpeakerCongregationMeetingDayTime(awayPublicTalk.OutgoingTalkCongregationID, awayPublicTalk.Date.Year == DateTime.Now.Year + 1) + ")";
                            if (awayPublicTalk != awaySpeakers.Last())
                            {
                                cellAwaySpeakers += Environment.NewLine;
                            }
                        }
                    }

                    //Set cell to replace in table
                    var meetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date.Date, _brilevioDataObject, LanguageGroup);

                    cellDate = meetingDateTime.ToString(_brilevioDataObject.Settings.DateFormat);

                    // A weekend event other than a custom weekend meeting replaces the meeting
                    // date with the event's own dates: its start alone, or "start - end" when an
                    // end date exists.
                    if (weekendEvent != null && weekendEvent.Type != Enums.EventTypes.MeetingCustomWeekend)
                    {
                        if (weekendEvent.EndDate != null)
                        {
                            cellDate = weekendEvent.StartDate.Value.ToString(_brilevioDataObject.Settings.DateFormat) + " - " + weekendEvent.EndDate.Value.ToString(_brilevioDataObject.Settings.DateFormat);
                        }
                        else
                        {
                            cellDate = weekendEvent.StartDate.Value.ToString(_brilevioDataObject.Settings.DateFormat);
                        }
                    }

                    //Add to table
                    table.Replace("<DATE>", cellDate, true, true);
                    table.Replace("<TITLE>", cellTitle, true, true);
                    table.Replace("<PUBLIC_SPEAKER_MEMBER>", cellPublicSpeaker, true, true);
                    table.Replace("<CHAIRMAN_MEMBER>", publicChairman, true, true);
                    table.Replace("<WATCHTOWER_READER_MEMBER>", publicWatchtowerReader, true, true);
                    table.Replace("<CUSTOM1_MEMBER>", publicAttendantConductor, true, true);
                    table.Replace("<CUSTOM2_MEMBER>", publicAttendantReader, true, true);
                    table.Replace("<HOSPITALITY_MEMBER>", cellHospitality, true, true);
                    table.Replace("<AWAY_MEMBERS>", cellAwaySpeakers, true, true);

                    //Remove empty rows
                    if (!includeAwaySpeakers)
                    {
                        //Remove away speakers row
                        table.Rows.RemoveAt(7);
                    }
                    // The hospitality row stays whenever hospitality is included, even if that
                    // week's cell is empty.
                    if (!includeHospitality)
                    {
                        //Remove hospitality row
                        table.Rows.RemoveAt(6);
                    }

                    // Unlike the columns in SaveSchedule, these rows are removed per weekend.
                    // Tables for different weeks can therefore have different row counts.
                    if (publicAttendantReader == "")
                    {
                        //Remove publicAttendantReader row
                        table.Rows.RemoveAt(5);
                    }

                    if (publicAttendantConductor == "")
                    {
                        //Remove publicAttendantConductor row
                        table.Rows.RemoveAt(4);
                    }
                    if (publicWatchtowerReader == "")
                    {
                        //Remove publicWatchtowerReader row
                        table.Rows.RemoveAt(3);
                    }
                    if (publicChairman == "")
                    {
                        //Remove publicChairman row
                        table.Rows.RemoveAt(2);
                    }
                    if (cellPublicSpeaker == "")
                    {
                        //Remove publicSpeaker row
                        table.Rows.RemoveAt(1);
                    }
                }

                //Delete original table from document after all clone tables have been created
                document.Sections[0].Tables.Remove(tableOriginal);

                //Print
                if (fileFormat == Enums.ExportFormat.Word)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                }
                else if (fileFormat == Enums.ExportFormat.PDF)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                }
                else if (fileFormat == Enums.ExportFormat.XPS)
                {
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                }
                else if (fileFormat == Enums.ExportFormat.Image)
                {
                    // Save the first page to PNG
                    var img = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    img.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                document.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Every exception type, file-in-use errors included, goes to the shared
                // ReportException helper together with the program's UI strings, and the method
                // then reports failure.
                Helpers.HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return false;
            }
        }
    }
}
