/*
 * Builds a public talk assignment report for each speaker from an RTF template, filling
 * placeholder text and two tables with that speaker's local and away talks in a month range.
 * SaveSchedule walks the active speakers, headed by a pending pseudo-person. Each entry either
 * gets a fresh document from the template, saved to its own attachment file, or has the template
 * appended as a new section of one shared document that is saved once at the end. The field
 * personsWithPart collects a key per processed entry and is returned with the success flag, even
 * after a caught failure.
 */
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using System.Drawing;

namespace NWS_Desktop.ReportPrinters.PublicTalks
{
    class PublicTalkAssignmentsPrinter
    {
        /// <summary>
        /// Source of persons, assignments, outlines, congregations, localized strings and settings;
        /// it also receives progress updates through WaitingProgressPercent.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Keys made of the congregation ID, a hyphen and the person ID; reset at the start of each
        /// SaveSchedule call and returned by it.
        /// </summary>
        private List<string> personsWithPart;

        public PublicTalkAssignmentsPrinter(NWSDataObject nwsDataObject)
        {
            this._nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true with the collected keys on success; any exception is reported and false is
        /// returned with the keys gathered so far. When sendIndividually is true the outputFile
        /// argument is replaced per person; otherwise every entry shares one document written to
        /// outputFile in fileFormat.
        /// </summary>
        public (bool, List<string>) SaveSchedule(Month startMonth, Month endMonth, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                //Track who got their part emailed
                personsWithPart = new List<string>();

                //String that represents the month range
                string strMonthRange = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                //Create document file
                Document document = new Document();
                // Reassigned for each entry to the tables at index 1 and 2 of that entry's
                // section.
                Table tblLocal;
                Table tblAway;

                //Add the UI as a person to the front of the list so we can do a pending round
                var personsList = _nwsDataObject.PersonsListActive.Where(x => x.UseForPublicTalksAway || x.UseForPublicTalksLocal).Prepend(new Person() { ID = ProgramConstants.PERSON_ID_PENDING, FirstName = _nwsDataObject.ProgramUI.Pending.ToUpper() }).ToList();

                // Index of the section that belongs to the current entry: it stays 0 when each
                // entry gets a fresh document, and it advances by one for each template appended
                // to the shared document.
                int tempCounter = 0;
                _nwsDataObject.WaitingProgressPercent = 0;
                // The pending entry makes the count at least one, so the division is never by
                // zero; with four entries each step adds 25 until the total reaches 100.
                double progressStep = 100d / personsList.Count();

                //Loop through each person
                foreach (Person person in personsList)
                {
                    // Added before any document work, so an entry whose processing throws is still
                    // in the list returned from the catch block.
                    personsWithPart.Add(_nwsDataObject.Congregation.ID + "-" + person.ID);

                    _nwsDataObject.WaitingProgressPercent += progressStep;
                    //if emailing each individual person, a new document must be created and come fresh from the template each time
                    if (person == personsList.First() | sendIndividually)
                    {
                        // Taken for the first entry and, when sending individually, for every
                        // entry; the previous document is closed only in the individual-save
                        // branch below.
                        document = new Document();
                        document.LoadFromFile(templateFilePath);
                    }
                    //if printing to paper, we can load the template, add the content, then after the last person, load the next template
                    else
                    {
                        // Appends the template to the shared document as a new section, so the
                        // section index moves up by one to match it.
                        document.InsertTextFromFile(templateFilePath, FileFormat.Rtf);
                        tempCounter++;
                    }

                    // ReplaceDocumentText covers the whole document, but earlier sections no
                    // longer contain the tokens, so only the newly added template gets filled. The
                    // member name below uses Spire's Replace with case-sensitive, whole-word
                    // matching.
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicTalkAssignments);
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    //Options for display last name or initial
                    document.Replace("<MEMBER_NAME>", _nwsDataObject.GetPersonName(person.ID, nameFormat), true, true);
                    HelperMethods.ReplaceDocumentText(document, "<DATE_RANGE>", strMonthRange);
                    HelperMethods.ReplaceDocumentText(document, "<LOCAL>", _nwsDataObject.CongregationLanguageUI.Local);
                    HelperMethods.ReplaceDocumentText(document, "<AWAY>", _nwsDataObject.CongregationLanguageUI.Away);
                    HelperMethods.ReplaceDocumentText(document, "<OUTLINE>", _nwsDataObject.CongregationLanguageUI.Outline);
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION>", _nwsDataObject.CongregationLanguageUI.Congregation);
                    HelperMethods.ReplaceDocumentText(document, "<CONTACT_DETAILS>", _nwsDataObject.CongregationLanguageUI.ContactDetails);
                    HelperMethods.ReplaceDocumentText(document, "<NOTES>", _nwsDataObject.CongregationLanguageUI.Notes);
                    HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                    // The printed stamp is the localized label plus the current time in the
                    // configured date format.
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // Tables[1] of the current section holds the local talks and Tables[2] the
                    // away talks, so both indexes depend on the template's table order.
                    tblLocal = document.Sections[tempCounter].Tables[1] as Table;

                    // If startMonth.Date is 1 March and endMonth.Date is 1 May, talks dated from
                    // the last day of February up to 31 May are kept. Only local talks by this
                    // person for the own congregation count, sorted by date. The query is
                    // deferred, so each Count() and the foreach run it again.
                    var lstAssignmentsLocal = _nwsDataObject.AssignmentsList.Where(x => (x.Date.Date >= startMonth.Date.AddDays(-1).Date && x.Date.Date < endMonth.Date.AddMonths(1) && x.UserID == person.ID && x.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID && x.Type == AssignmentTypes.LocalPublicTalk)).OrderBy(x => x.Date);


                    if (lstAssignmentsLocal.Count() > 0)
                    {
                        //Outline and Date columns
                        int i = 1;
                        // Row 1 is the template's existing first data row and is filled in place;
                        // each later assignment appends a row and writes into new paragraphs of
                        // its cells.
                        foreach (Assignment assignment in lstAssignmentsLocal)
                        {
                            // A missing outline leaves the outline cell as the template has it; a
                            // missing language group is passed on as null to the date conversion.
                            Outline objOutline = _nwsDataObject.CongregationLanguageOutlines.FirstOrDefault(x => x.Number == assignment.OutlineNumber);
                            OtherGroup objLanguageGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == assignment.LanguageGroupID);

                            if (i == 1)
                            {
                                //Format cells
                                ((tblLocal.Rows[i] as TableRow).Cells[0] as TableCell).Paragraphs[0].Text = (HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject, objLanguageGroup)).ToString(_nwsDataObject.Settings.DateFormat);

                                //Outline
                                if (objOutline != null)
                                {
                                    ((tblLocal.Rows[i] as TableRow).Cells[1] as TableCell).Paragraphs[0].Text = objOutline.DisplayName;
                                }
                            }
                            else
                            {
                                // The appended row is always at index i, because i grows by one
                                // per assignment starting after the template row.
                                tblLocal.AddRow(true);
                                //Format cells
                                (tblLocal.Rows[i] as TableRow).Cells[0].AddParagraph().Text = (HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject, objLanguageGroup)).ToString(_nwsDataObject.Settings.DateFormat);

                                //Outline
                                if (objOutline != null)
                                {
                                    (tblLocal.Rows[i] as TableRow).Cells[1].AddParagraph().Text = objOutline.DisplayName;
                                }
                            }
                            i += 1;
                        }

                        // Clears the no-assignments placeholder when rows were written; otherwise
                        // it is replaced with the localized None text.
                        HelperMethods.ReplaceDocumentText(document, "<LOCAL_NONE>", "");
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(document, "<LOCAL_NONE>", _nwsDataObject.CongregationLanguageUI.None);
                    }

                    tblAway = document.Sections[tempCounter].Tables[2] as Table;
                    // Away talks take the local range: from the day before startMonth up to, but
                    // not including, the month after endMonth. No congregation filter is applied,
                    // only person and type.
                    var lstAssignmentsAway = _nwsDataObject.AssignmentsList.Where(x => (x.UserID == person.ID && x.Date.Date >= startMonth.Date.AddDays(-1).Date && x.Date.Date < endMonth.Date.AddMonths(1) && x.Type == AssignmentTypes.AwayPublicTalk)).OrderBy(x => x.Date);

                    //Show Away information if there is some
                    if (lstAssignmentsAway.Count() > 0)
                    {
                        //Outline, Date, To Congregation, Talk Coordinator, Notes
                        int i = 1;
                        foreach (Assignment assignment in lstAssignmentsAway)
                        {
                            Outline objOutline = _nwsDataObject.CongregationLanguageOutlines.FirstOrDefault(x => x.Number == assignment.OutlineNumber);
                            // Looked up by the assignment's outgoing congregation ID; null means
                            // the congregation is known only as free text on the assignment.
                            PublicSpeakerCongregation objPublicSpeakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == assignment.OutgoingTalkCongregationID);

                            // Each column starts empty, so a column without data is written as an
                            // empty string.
                            string strDate = "";
                            string strOutline = "";
                            string strCongregation = "";
                            string strLongisation = "";
                            string strNotes = "";

                            if (objOutline != null)
                            {
                                strOutline = objOutline.DisplayName;
                            }

                            //If other congregation is spelled out, fill column with that info
                            if (objPublicSpeakerCongregation != null)
                            {
                                // The date is converted using the host congregation, and the same
                                // value also supplies the weekday name and time shown in the
                                // congregation cell.
                                DateTime date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject, null, objPublicSpeakerCongregation);
                                strDate = date.ToString(_nwsDataObject.Settings.DateFormat);

                                // Congregation cell: the name, then on a new line the weekday name
                                // in the congregation culture and the meeting time.
                                strCongregation = objPublicSpeakerCongregation.Name + Environment.NewLine + _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(date.DayOfWeek) + " " + date.ToString(_nwsDataObject.Settings.TimeFormat);
                                // Coordinator cell: first and last name, then phone and email
                                // lines with localized labels.
                                strLongisation = objPublicSpeakerCongregation.PTCFirstName + " " + objPublicSpeakerCongregation.PTCLastName + Environment.NewLine + _nwsDataObject.CongregationLanguageUI.Phone + ": " + objPublicSpeakerCongregation.PTCPhone + " " + Environment.NewLine + _nwsDataObject.CongregationLanguageUI.Email + ": " + objPublicSpeakerCongregation.PTCEmail;
                                // Congregation notes come first so that assignment notes can be
                                // appended after them.
                                strNotes = strNotes + objPublicSpeakerCongregation.Notes;
                            }
                            else
                            {
                                // With no known congregation the date is converted with neither
                                // group nor congregation, and the coordinator column stays empty.
                                strDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject, null, null).ToString(_nwsDataObject.Settings.DateFormat); ;

                                //Otherwise, use the other congregation free text entry
                                strCongregation = assignment.OtherCongregationName;
                            }

                            //Add the assignment note
                            if (!string.IsNullOrWhiteSpace(assignment.Notes))
                            {
                                // A line break is added only when congregation notes exist: notes
                                // A and B give A, a new line, then B, while B alone stays B.
                                if (string.IsNullOrWhiteSpace(strNotes))
                                {
                                    strNotes += assignment.Notes;
                                }
                                else
                                {
                                    strNotes = strNotes + Environment.NewLine + assignment.Notes;
                                }
                            }

                            // Same fill pattern as the local table: the existing row 1 first, then
                            // appended rows with new paragraphs.
                            if (i == 1)
                            {
                                //Format cells
                                ((tblAway.Rows[i] as TableRow).Cells[0] as TableCell).Paragraphs[0].Text = strDate;
                                ((tblAway.Rows[i] as TableRow).Cells[1] as TableCell).Paragraphs[0].Text = strOutline;
                                ((tblAway.Rows[i] as TableRow).Cells[2] as TableCell).Paragraphs[0].Text = strCongregation;
                                ((tblAway.Rows[i] as TableRow).Cells[3] as TableCell).Paragraphs[0].Text = strLongisation;
                                ((tblAway.Rows[i] as TableRow).Cells[4] as TableCell).Paragraphs[0].Text = strNotes;
                            }
                            else
                            {
                                //Format cells
                                tblAway.AddRow(true);
                                (tblAway.Rows[i] as TableRow).Cells[0].AddParagraph().Text = strDate;
                                (tblAway.Rows[i] as TableRow).Cells[1].AddParagraph().Text = strOutline;
                                (tblAway.Rows[i] as TableRow).Cells[2].AddParagraph().Text = strCongregation;
                                (tblAway.Rows[i] as TableRow).Cells[3].AddParagraph().Text = strLongisation;
                                (tblAway.Rows[i] as TableRow).Cells[4].AddParagraph().Text = strNotes;
                            }
                            i += 1;
                        }

                        HelperMethods.ReplaceDocumentText(document, "<AWAY_NONE>", "");
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(document, "<AWAY_NONE>", _nwsDataObject.CongregationLanguageUI.None);
                    }

                    //Remove Away segment of page if there are no away assignments
                    if (lstAssignmentsAway.Count() < 1)
                    {
                        // The away table is removed before the local one. Removing index 1 first
                        // would shift the away table down to index 1, and RemoveAt(2) would then
                        // not reach it.
                        document.Sections[tempCounter].Tables.RemoveAt(2);
                    }


                    //Remove Local segment of page if there are no local assignments
                    if (lstAssignmentsLocal.Count() < 1)
                    {
                        // Runs after the away removal, so index 1 still refers to the local table.
                        document.Sections[tempCounter].Tables.RemoveAt(1);
                    }


                    //If sendIndividually, save and close after each person.  If not, wait until the very end
                    if (sendIndividually)
                    {                       
                        //Folder path and file name
                        outputFile = ProgramConstants.ATTACHMENTS_FOLDER + person.ID + "_" + person.DisplayName + " " + _nwsDataObject.CongregationLanguageUI.PublicTalks + HelperMethods.GetAttachmentExtension(fileFormat);

                        // The output path is rebuilt from the attachments folder, person ID,
                        // display name, localized talks label and the extension for the format.
                        // Word output is written as RTF.
                        if (fileFormat == ReportFileFormats.Word)
                        {
                            document.SaveToFile(outputFile, FileFormat.Rtf);
                        }
                        else if (fileFormat == ReportFileFormats.PDF)
                        {
                            document.SaveToFile(outputFile, FileFormat.PDF);
                        }
                        else if (fileFormat == ReportFileFormats.XPS)
                        {
                            document.SaveToFile(outputFile, FileFormat.XPS);
                        }
                        else if (fileFormat == ReportFileFormats.Image)
                        {
                            // Only page 0 is rendered, as a metafile, and then saved in PNG
                            // format, so later pages are not in the image.
                            Bitmap bmp = document.SaveToImages(0, ImageType.Metafile);
                            bmp.Save(outputFile, ImageFormat.Png);
                        }

                        // Each individual document is closed after the save; a format value
                        // outside these branches saves nothing but still closes.
                        document.Close();
                    }
                }

                //Save the document one last time
                if (!sendIndividually)
                {
                    // The combined document holds one section per entry, pending first, and is
                    // written once to the caller's outputFile.
                    if (fileFormat == ReportFileFormats.Word)
                    {
                        document.SaveToFile(outputFile, FileFormat.Rtf);
                    }
                    else if (fileFormat == ReportFileFormats.PDF)
                    {
                        document.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ReportFileFormats.XPS)
                    {
                        document.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ReportFileFormats.Image)
                    {
                        // As in the individual branch, only the first page is rendered, which here
                        // belongs to the pending entry's section.
                        Bitmap bmp = document.SaveToImages(0, ImageType.Metafile);
                        bmp.Save(outputFile, ImageFormat.Png);
                    }
                    document.Close();
                }

                // The list holds a key for every entry processed, the pending entry included,
                // whether or not it had assignments.
                return (true, personsWithPart);
            }
            catch (Exception ex)
            {
                // The exception is passed to ReportException with the program UI strings, and the
                // partial key list is still returned.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personsWithPart);
            }
        }
    }
}
