/*
 * Builds midweek school worksheets by filling a Word template with Spire.Doc, one sheet per
 * selected week and per classroom, and saves them as Word, PDF, XPS or PNG. SaveSchedule walks the
 * selected weeks, finds each week's schedule for the chosen language group, skips weeks with an
 * assembly, the Memorial or no meeting, and works out the meeting date. For each classroom
 * reported by GetNumberOfSchools it loads or appends a copy of the template, drops unused tables,
 * replaces the placeholder tags and then strips any tags that are left. In combined mode all
 * sheets share one document that is saved at the end; in individual mode each sheet is saved as
 * its own file named after its counselor. The fields carry state between these steps, and
 * LanguageGroup must be set before GetNumberOfSchools is called.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting
{
    /// <summary>
    /// The fields below are overwritten at the start of, or during, each SaveSchedule call, so one
    /// instance holds the state of only one run at a time.
    /// </summary>
    internal class SchoolWorksheetsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// In combined mode this one document lives across all loop iterations and gains one
        /// section per sheet; in individual mode it is replaced by a fresh document for every
        /// sheet.
        /// </summary>
        Document templateDocument = null;
        /// <summary>
        /// Reset on every SaveSchedule call; holds "congregationID-personID" keys for each
        /// counselor found, one entry per sheet, so a person who counsels several weeks appears
        /// several times.
        /// </summary>
        List<string> personsWithPart = null;
        /// <summary>
        /// Read by GetNumberOfSchools; an ID above zero selects a separate language group, and any
        /// other ID means the congregation itself.
        /// </summary>
        OtherGroup LanguageGroup = null;

        public SchoolWorksheetsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns whether anything was saved, plus the counselor keys gathered so far; outputFile
        /// is the combined file path and is replaced per sheet when sendIndividually is true.
        /// </summary>
        public (bool success, List<string> personsWithPart) SaveSchedule(OtherGroup selectedLanguageGroup, List<Week> weeks, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            personsWithPart = new List<string>();
            bool anInformationToPrint = false;
            // With no group passed in, the first midweek language group is used, and the rest of
            // the method treats it like a chosen group.
            LanguageGroup = selectedLanguageGroup ?? _nwsDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();
            
            var languageUI = _nwsDataObject.CongregationLanguageUI;
            var languageCulture = _nwsDataObject.CongregationLanguageCultureInfo;
            // A group with a positive ID brings its own UI text and culture, which are used for
            // every label and for the meeting date below.
            if (LanguageGroup.ID > 0)
            {
                languageUI = LanguageGroup.LanguageUI;
                languageCulture = LanguageGroup.LanguageCultureInfo;
            }

            try
            {
                // Counts the sections already appended to the combined document, so
                // Sections[order] is the section just added; it stays 0 in individual mode.
                int order = 0;
                foreach (var week in weeks.Where(x => x.IsSelected).ToList())
                {
                    // Weeks with no schedule for this language group produce no sheet at all.
                    var clmSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == week.Date.Date && x.LanguageGroupID == LanguageGroup.ID);
                    if (clmSchedule != null)
                    {
                        var eventThisWeekend = _nwsDataObject.GetEventThisMidweek(clmSchedule.Date, LanguageGroup.ID);
                        // Only these three event types suppress the sheet; weeks with no event or
                        // with any other event type are printed.
                        if (eventThisWeekend == null || (eventThisWeekend.Type != EventTypes.Assembly && eventThisWeekend.Type != EventTypes.Memorial && eventThisWeekend.Type != EventTypes.NoMeeting))
                        {
                            // Set before any file is written; once true it stays true, which later
                            // decides between the warning dialog and saving.
                            anInformationToPrint = true;

                            // Default meeting date for the week; the two event types below
                            // override it.
                            var scheduleDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmSchedule.Date, _nwsDataObject, LanguageGroup);
                            if (eventThisWeekend != null)
                            {
                                if (eventThisWeekend.Type == EventTypes.TheNextDay)
                                {
                                    // The date becomes the schedule date plus one day rather than
                                    // the computed meeting date plus one.
                                    scheduleDate = clmSchedule.Date.AddDays(1);
                                }
                                else if (eventThisWeekend.Type == EventTypes.MeetingDayChange)
                                {
                                    // A day change without a start date keeps the default meeting
                                    // date.
                                    if (eventThisWeekend.StartDate.HasValue)
                                    {
                                        scheduleDate = eventThisWeekend.StartDate.Value;
                                    }
                                }
                            }

                            // Loops once per classroom; for example, when any assignment on this
                            // date has School 3, classrooms 1, 2 and 3 each get a sheet.
                            for (int i = 1; i <= GetNumberOfSchools(clmSchedule.Date); i++)
                            {
                                Section section;
                                // The first sheet of a combined run, and every sheet of an
                                // individual run, starts a new document from the template file.
                                if (order == 0 || sendIndividually)
                                {
                                    templateDocument = new Document();
                                    templateDocument.LoadFromFile(templateFilePath);
                                    section = templateDocument.Sections[0];
                                }
                                else
                                {
                                    // Appends the template's contents to the combined document;
                                    // reading Sections[order] as the new section relies on the
                                    // template adding exactly one section each time.
                                    templateDocument.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                                    section = templateDocument.Sections[order];
                                }

                                // Index 5 is removed before index 4 so that index 4 still names
                                // the same table: with tables 0 to 5, removing 5 and then 4 leaves
                                // 0 to 3, while removing 4 first would shift the old table 5 down
                                // and make RemoveAt(5) fail.
                                if (clmSchedule.Apply4Type == 0)
                                {
                                    section.Tables.RemoveAt(5);
                                }
                                if (clmSchedule.Apply3Type == 0)
                                {
                                    section.Tables.RemoveAt(4);
                                }

                                // Replacements run over the whole document, yet only the newest
                                // section still has tags, because earlier sections were filled and
                                // stripped in their own iterations.
                                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", languageUI.SchoolWorksheets);

                                if (LanguageGroup.ID > 0)
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                                }
                                else
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                                }


                                // The meeting date is formatted with the group's culture, so month
                                // and day names follow that language.
                                templateDocument.Replace("<DATE>", scheduleDate.ToString(_nwsDataObject.Settings.DateFormat, languageCulture), true, true);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<SCHOOL_LABEL>", languageUI.School);
                                // The printed date uses the current thread culture, because no
                                // culture is passed to this ToString.
                                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", languageUI.PrintedBy + " NWS Desktop " + DateTime.Now.ToString(_nwsDataObject.Settings.ShortDateFormat));
                                HelperMethods.ReplaceDocumentText(templateDocument, "<COUNSELOR>", languageUI.Counselor);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TIMING>", languageUI.Timing);
                                // The number 3 is written into the label text here, not taken from
                                // the template.
                                HelperMethods.ReplaceDocumentText(templateDocument, "<BIBLE_READING>", "3. " + languageUI.BibleReading);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<BIBLE_READING_DESCRIPTION>", clmSchedule.BibleReadingDescription);

                                // An index past the end of ApplyPartTypes gives null, which the
                                // blank checks below treat like an empty title.
                                var apply1 = languageUI.ApplyPartTypes.ElementAtOrDefault(clmSchedule.Apply1Type);
                                var apply2 = languageUI.ApplyPartTypes.ElementAtOrDefault(clmSchedule.Apply2Type);
                                var apply3 = languageUI.ApplyPartTypes.ElementAtOrDefault(clmSchedule.Apply3Type);
                                var apply4 = languageUI.ApplyPartTypes.ElementAtOrDefault(clmSchedule.Apply4Type);

                                // A blank title or description leaves its tag in place; the regex
                                // at the end then removes it, so that slot prints empty.
                                if (!string.IsNullOrWhiteSpace(apply1))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP1_TITLE>", apply1);
                                }
                                if (!string.IsNullOrWhiteSpace(clmSchedule.Apply1Description))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP1_DESCRIPTION>", clmSchedule.Apply1Description);
                                }
                                if (!string.IsNullOrWhiteSpace(apply2))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP2_TITLE>", apply2);
                                }
                                if (!string.IsNullOrWhiteSpace(clmSchedule.Apply2Description))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP2_DESCRIPTION>", clmSchedule.Apply2Description);
                                }
                                if (!string.IsNullOrWhiteSpace(apply3))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP3_TITLE>", apply3);
                                }
                                if (!string.IsNullOrWhiteSpace(clmSchedule.Apply3Description))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP3_DESCRIPTION>", clmSchedule.Apply3Description);
                                }
                                if (!string.IsNullOrWhiteSpace(apply4))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP4_TITLE>", apply4);
                                }
                                if (!string.IsNullOrWhiteSpace(clmSchedule.Apply4Description))
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<AP4_DESCRIPTION>", clmSchedule.Apply4Description);
                                }

                                // Positions 4 to 8 of the returned times fill tags TE to TI in
                                // order; a shorter array throws here, and the catch below reports
                                // it.
                                var midweekMeetingTimings = HelperMethods.GetMeetingTimes(_nwsDataObject, clmSchedule, LanguageGroup, null);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TE>", midweekMeetingTimings[4].ToString(_nwsDataObject.Settings.TimeFormatShort));
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TF>", midweekMeetingTimings[5].ToString(_nwsDataObject.Settings.TimeFormatShort));
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TG>", midweekMeetingTimings[6].ToString(_nwsDataObject.Settings.TimeFormatShort));
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TH>", midweekMeetingTimings[7].ToString(_nwsDataObject.Settings.TimeFormatShort));
                                HelperMethods.ReplaceDocumentText(templateDocument, "<TI>", midweekMeetingTimings[8].ToString(_nwsDataObject.Settings.TimeFormatShort));

                                // Only set when the classroom's counselor assignment and person
                                // are both found; in individual mode it names the output file.
                                Person personForFilename = null;
                                // Classroom 1 takes its counselor from the Chairman assignment;
                                // classrooms 2 and 3 use the auxiliary classroom counselor part.
                                if (i == 1)
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<SCHOOL>", languageUI.Main);
                                    templateDocument.Replace("<COUNSELOR_PERSON>", _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Chairman, i, LanguageGroup.ID, nameFormat), true, true);
                                    // The file-name lookup filters by language group, as the
                                    // counselor name above does, so the chairman of another
                                    // group's meeting on the same date is not picked.
                                    var clmAssignmentFilename = _nwsDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == clmSchedule.Date.Date && x.PartType == PartTypes.Chairman && x.School == 1 && x.LanguageGroupID == LanguageGroup.ID);
                                    if (clmAssignmentFilename != null)
                                    {
                                        personForFilename = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == clmAssignmentFilename.PersonID);
                                        if (personForFilename != null)
                                        {
                                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + personForFilename.ID);
                                        }
                                    }
                                }
                                else if (i == 2)
                                {
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<SCHOOL>", languageUI.Auxiliary1Short);
                                    templateDocument.Replace("<COUNSELOR_PERSON>", _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.AuxiliaryClassroomCounselor, i, LanguageGroup.ID, nameFormat), true, true);
                                    // Unlike the classroom 1 lookup, this one matches only on
                                    // date, part type and school number.
                                    var clmAssignmentFilename = _nwsDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == clmSchedule.Date.Date && x.PartType == PartTypes.AuxiliaryClassroomCounselor && x.School == 2);
                                    if (clmAssignmentFilename != null)
                                    {
                                        personForFilename = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == clmAssignmentFilename.PersonID);
                                        if (personForFilename != null)
                                        {
                                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + personForFilename.ID);
                                        }
                                    }
                                }
                                else
                                {
                                    // GetNumberOfSchools never returns more than 3, so this branch
                                    // runs only for classroom 3.
                                    HelperMethods.ReplaceDocumentText(templateDocument, "<SCHOOL>", languageUI.Auxiliary2Short);
                                    templateDocument.Replace("<COUNSELOR_PERSON>", _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.AuxiliaryClassroomCounselor, i, LanguageGroup.ID, nameFormat), true, true);
                                    var clmAssignmentFilename = _nwsDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == clmSchedule.Date.Date && x.PartType == PartTypes.AuxiliaryClassroomCounselor && x.School == 3);
                                    if (clmAssignmentFilename != null)
                                    {
                                        personForFilename = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == clmAssignmentFilename.PersonID);
                                        if (personForFilename != null)
                                        {
                                            personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + personForFilename.ID);
                                        }
                                    }
                                }
                                // Each name lookup passes the classroom number i, so every sheet
                                // lists only the students assigned to its own classroom.
                                templateDocument.Replace("<BIBLE_READING_PERSON>", _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.BibleReading, i, LanguageGroup.ID, nameFormat), true, true);

                                var apply1Person = string.Empty;
                                var apply1PersonAssistant = string.Empty;
                                var apply2Person = string.Empty;
                                var apply2PersonAssistant = string.Empty;
                                var apply3Person = string.Empty;
                                var apply3PersonAssistant = string.Empty;
                                var apply4Person = string.Empty;
                                var apply4PersonAssistant = string.Empty;
                                apply1Person = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply1, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply1PersonAssistant = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply1Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply2Person = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply2, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply2PersonAssistant = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply2Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply3Person = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply3, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply3PersonAssistant = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply3Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply4Person = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply4, i, LanguageGroup?.ID ?? -2, nameFormat);
                                apply4PersonAssistant = _nwsDataObject.GetCLMAssignmentPersonName(clmSchedule.Date, PartTypes.Apply4Assistant, i, LanguageGroup?.ID ?? -2, nameFormat);

                                var computedPerson = string.Empty;
                                var computedPersonAssistant = string.Empty;

                                var computedPerson2 = string.Empty;
                                var computedPersonAssistant2 = string.Empty;

                                var computedPerson3 = string.Empty;
                                var computedPersonAssistant3 = string.Empty;

                                var computedPerson4 = string.Empty;
                                var computedPersonAssistant4 = string.Empty;

                                // Builds "label: student & assistant": with label Main, student X
                                // and assistant Y the result is "Main: X & Y"; with no assistant
                                // it is "Main: X"; with no student it stays empty even when an
                                // assistant exists.
                                if (!string.IsNullOrWhiteSpace(apply1Person))
                                {
                                    // The Main label is used on every sheet, including the
                                    // auxiliary classroom sheets.
                                    computedPerson = languageUI.Main + ": " + apply1Person;
                                    if (!string.IsNullOrWhiteSpace(apply1PersonAssistant))
                                    {
                                        computedPerson = computedPerson + " & " + apply1PersonAssistant;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(apply2Person))
                                {
                                    computedPerson2 = languageUI.Main + ": " + apply2Person;
                                    if (!string.IsNullOrWhiteSpace(apply2PersonAssistant))
                                    {
                                        computedPerson2 = computedPerson2 + " & " + apply2PersonAssistant;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(apply3Person))
                                {
                                    computedPerson3 = languageUI.Main + ": " + apply3Person;
                                    if (!string.IsNullOrWhiteSpace(apply3PersonAssistant))
                                    {
                                        computedPerson3 = computedPerson3 + " & " + apply3PersonAssistant;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(apply4Person))
                                {
                                    computedPerson4 = languageUI.Main + ": " + apply4Person;
                                    if (!string.IsNullOrWhiteSpace(apply4PersonAssistant))
                                    {
                                        computedPerson4 = computedPerson4 + " & " + apply4PersonAssistant;
                                    }
                                }

                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP1_PERSONS>", computedPerson);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP2_PERSONS>", computedPerson2);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP3_PERSONS>", computedPerson3);
                                HelperMethods.ReplaceDocumentText(templateDocument, "<AP4_PERSONS>", computedPerson4);

                                // The lazy pattern matches each tag on its own, from "<" to the
                                // nearest ">", so "<AP3_TITLE> <AP3_DESCRIPTION>" loses both tags
                                // but keeps the space between them.
                                Regex regex1 = new Regex("<.*?>");
                                templateDocument.Replace(regex1, "");

                                // Individual mode saves and closes the sheet now; combined mode
                                // just advances order so the next sheet is appended.
                                if (sendIndividually && anInformationToPrint)
                                {
                                    // With no counselor found, no file name can be built and the
                                    // sheet is closed without being saved.
                                    if (personForFilename != null)
                                    {
                                        // Builds the person ID, the meeting date as eight digits
                                        // from the invariant culture, the display name and the
                                        // localized report name, for example "42_" followed by the
                                        // date digits, "_", the name, then the extension for the
                                        // chosen format.
                                        outputFile = ProgramConstants.ATTACHMENTS_FOLDER + personForFilename.ID + "_" + scheduleDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "_" + personForFilename.DisplayName + " " + languageUI.SchoolWorksheets + HelperMethods.GetAttachmentExtension(fileFormat);
                                        if (fileFormat == ExportFormat.Word)
                                        {
                                            templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                                        }
                                        else if (fileFormat == ExportFormat.PDF)
                                        {
                                            templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                                        }
                                        else if (fileFormat == ExportFormat.XPS)
                                        {
                                            templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                                        }
                                        else if (fileFormat == ExportFormat.Image)
                                        {
                                            // Only page 0 is rendered here, so a sheet longer than
                                            // one page keeps just its first page in the PNG.
                                            var images = templateDocument.SaveToImages(0, ImageType.Bitmap);
                                            images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                                        }
                                    }
                                    // Closing here releases this sheet's document before the next
                                    // iteration replaces the field.
                                    templateDocument.Close();
                                }
                                else
                                {
                                    order += 1;
                                }
                            }
                        }
                    }
                }

                // True only when every selected week lacked a schedule or had a suppressing event;
                // nothing has been saved in that case.
                if (!anInformationToPrint)
                {
                    // The dialog is created through the application dispatcher so it runs on the
                    // UI thread whichever thread calls this method.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new CustomWarningInformationView(_nwsDataObject.ProgramUI.NoInformationToPrintCheckEvents)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                    // Returning here skips the final save, since templateDocument may be null or
                    // stale from an earlier call.
                    return (false, personsWithPart);
                }

                // In individual mode every sheet was already saved inside the loop, so only the
                // combined document is written here.
                if (!sendIndividually)
                {
                    if (fileFormat == ExportFormat.Word)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                    }
                    else if (fileFormat == ExportFormat.PDF)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ExportFormat.XPS)
                    {
                        templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ExportFormat.Image)
                    {
                        // Every page is rendered and the pages are stacked in the one image, so
                        // each week's and classroom's sheet is in the file.
                        HelperMethods.SaveAllPagesAsPng(templateDocument, outputFile);
                    }
                    templateDocument.Close();
                }

                // Success means the loop finished; in individual mode sheets without a counselor
                // were still dropped without a file.
                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // Any failure from loading, replacing or saving ends the run; the keys gathered
                // before the failure are still returned.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }

        /// <summary>
        /// Returns how many classroom sheets to print for a schedule date: 1 for a separate
        /// language group, otherwise 3, 2 or 1 depending on the highest classroom number found
        /// among that date's assignments.
        /// </summary>
        private int GetNumberOfSchools(DateTime date)
        {
            if (LanguageGroup.ID > 0)
            {
                return 1;
            }
            else
            {
                // The full DateTime is compared, not just its Date part, so assignments count only
                // when their time part matches the schedule date exactly; School 3 is checked
                // first so a date with both 2 and 3 yields 3.
                if (_nwsDataObject.CLMAssignmentsList.Any(x => x.Date == date && x.School == 3))
                {
                    return 3;
                }
                else if (_nwsDataObject.CLMAssignmentsList.Any(x => x.Date == date && x.School == 2))
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
