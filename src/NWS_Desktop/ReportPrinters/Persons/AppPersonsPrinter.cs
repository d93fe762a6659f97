/*
 * Builds the app-persons report from a Word template with Spire.Doc. Each field service group gets
 * one template copy, or a single pseudo-group named by filterText is used instead. Each copy's
 * third table lists every person's name, app PIN, delegate and device status. Copies either go
 * into one combined document that is saved once at the end or, with sendIndividually set, each go
 * into a fresh document per group, saved as an attachment named after the group overseer. Progress
 * goes to the shared WaitingProgressPercent, and the overseer IDs found are returned with the
 * success flag.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    internal class AppPersonsPrinter
    {
        /// <summary>
        /// Shared application state: supplies the congregation, language strings, settings, person
        /// and device lists, and receives the progress value.
        /// </summary>
        private readonly NWSDataObject _brilevioDataObject;

        public AppPersonsPrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// Returns Success false after any exception has been reported. CongregationOverseersList
        /// holds entries made of the congregation ID, a hyphen and the overseer ID (for example
        /// "123-45"), one for each group that has an overseer. It is returned on failure too,
        /// holding the entries gathered so far.
        /// </summary>
        public (bool Success, List<string> CongregationOverseersList) SaveSchedule(List<Person> persons, string filterText, bool separateByGroup, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            List<string> CongregationOverseersList = new List<string>();

            try
            {
                _brilevioDataObject.WaitingProgressPercent = 0;

                // Each processed person adds this share to the progress, so 4 persons advance it
                // by 25 each.
                double processingStepSize = 100 / (double)persons.Count;

                Document document = new Document();

                // Without separation, the whole list counts as one pseudo-group with ID -100, and
                // its name (filterText) fills the <GROUP_NAME> placeholder.
                List<FieldServiceGroup> fieldServiceGroups = new List<FieldServiceGroup> { new FieldServiceGroup() { ID = -100, Name = filterText } };

                if (separateByGroup)
                {
                    // With separation, each group in FieldServiceGroupsListWithUnassigned is a
                    // candidate for its own section.
                    fieldServiceGroups = _brilevioDataObject.FieldServiceGroupsListWithUnassigned;
                }

                // firstSection makes the first non-empty group load the template. sectionCounter
                // is the index of the section holding the current template copy, which lines up
                // only while the template is one section long.
                bool firstSection = true;
                int sectionCounter = 0;

                foreach (var group in fieldServiceGroups)
                {
                    List<Person> personsForGroup = new List<Person>();

                    Person overseer = null;

                    if (separateByGroup)
                    {
                        // The overseer is looked up in PersonsListHere, not in the persons passed
                        // in, so a group can have an overseer even when that person was filtered
                        // out of the report.
                        overseer = _brilevioDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);

                        if (overseer is not null)
                        {
                            CongregationOverseersList.Add(_brilevioDataObject.Congregation.ID + "-" + overseer.ID);
                        }

                        // Only this path sorts persons, by FullNameReverse; the unseparated path
                        // keeps the caller's order.
                        personsForGroup = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        personsForGroup = persons;
                    }

                    // A group with nobody in it produces no section and no file.
                    if (personsForGroup.Count > 0)
                    {
                        // A new document is started for the first group and, in individual mode,
                        // for every group, which resets the section index to 0.
                        if (firstSection || sendIndividually)
                        {
                            document = new Document();

                            document.LoadFromFile(templateFilePath);

                            sectionCounter = 0;
                            firstSection = false;
                        }
                        else
                        {
                            // Otherwise the template is appended to the combined document and the
                            // index moves to the new copy's section.
                            document.InsertTextFromFile(templateFilePath, FileFormat.Docx);

                            sectionCounter++;
                        }

                        // replace placeholder text
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                        // Earlier copies had their placeholders replaced on previous passes, so
                        // only the copy just added still carries them. The printed date uses the
                        // date format from Settings.
                        HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.NWPAppPersons);
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_ID_LABEL>", _brilevioDataObject.CongregationLanguageUI.Congregation + _brilevioDataObject.CongregationLanguageUI.SPACECHAR + _brilevioDataObject.CongregationLanguageUI.ID);
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_ID>", _brilevioDataObject.Congregation.ID);
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_PIN_LABEL>", _brilevioDataObject.CongregationLanguageUI.CongregationPIN);
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_PIN>", _brilevioDataObject.Settings.CongregationPIN);
                        HelperMethods.ReplaceDocumentText(document, "<GROUP_NAME>", group.Name);
                        HelperMethods.ReplaceDocumentText(document, "<LAST_NAME>", _brilevioDataObject.CongregationLanguageUI.LastName);
                        HelperMethods.ReplaceDocumentText(document, "<FIRST_NAME>", _brilevioDataObject.CongregationLanguageUI.FirstName);
                        HelperMethods.ReplaceDocumentText(document, "<PIN>", _brilevioDataObject.CongregationLanguageUI.PIN);
                        HelperMethods.ReplaceDocumentText(document, "<DELEGATE>", _brilevioDataObject.CongregationLanguageUI.Delegate);
                        HelperMethods.ReplaceDocumentText(document, "<DEVICES>", _brilevioDataObject.CongregationLanguageUI.Devices);
                        HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                        // get table
                        var personsTable = document.Sections[sectionCounter].Tables[2] as Table;
                        // personCounter is the row index: row 1 of the third table is the
                        // template's own data row and is filled first, and each later person gets
                        // a row appended after it.
                        int personCounter = 1;

                        foreach (var person in personsForGroup)
                        {

                            _brilevioDataObject.WaitingProgressPercent += processingStepSize;

                            string delegeeName = "";
                            // Text for the device column, which stays NotConnected unless the
                            // person has at least one device.
                            string PINNotificationText = _brilevioDataObject.CongregationLanguageUI.NotConnected;

                            int deviceCount = 0;
                            bool upToDate = true;
                            // A person with a delegate gets the delegate's display name and skips
                            // the device count, so the device column then shows NotConnected. If
                            // no delegate is found, the delegate cell stays empty.
                            if (person.DelegateID > 0)
                            {
                                Person delegatePerson = _brilevioDataObject.PersonsList.FirstOrDefault(x => x.ID == person.DelegateID && person.CongregationID == _brilevioDataObject.Congregation.ID);

                                if (delegatePerson is not null)
                                {
                                    delegeeName = delegatePerson.DisplayName;
                                }
                            }
                            else
                            {
                                // upToDate starts true, and any single device that is not current
                                // turns it false for the whole person.
                                foreach (var device in _brilevioDataObject.Devices.Where(x => x.PersonID == person.ID))
                                {
                                    deviceCount++;

                                    // A device counts as current only when its major and minor
                                    // components match those of LatestAppVersion. For example,
                                    // "2.4.1" against "2.4.7" is current, while a version shorter
                                    // than three characters or blank is old.
                                    if (string.IsNullOrWhiteSpace(device.Version) || device.Version.Length < 3 || HelperMethods.MajorMinorVersion(device.Version) != HelperMethods.MajorMinorVersion(_brilevioDataObject.Settings.LatestAppVersion))
                                    {
                                        upToDate = false;
                                    }
                                }
                            }

                            // For example, with LatestAppVersion "2.4.7", two current devices give
                            // "2 (2.4.7)". If either device is not current, the text is "2 (" plus
                            // the OldAppVersion text plus ")".
                            if (deviceCount > 0)
                            {
                                if (upToDate)
                                {
                                    PINNotificationText = deviceCount + " (" + _brilevioDataObject.Settings.LatestAppVersion + ")";
                                }
                                else
                                {
                                    PINNotificationText = deviceCount + " (" + _brilevioDataObject.CongregationLanguageUI.OldAppVersion + ")";
                                }
                            }

                            // The first person fills the paragraphs already present in row 1,
                            // keeping the template's formatting there.
                            if (personCounter == 1)
                            {
                                personsTable.Rows[personCounter].Cells[0].Paragraphs[0].Text = person.LastName;
                                personsTable.Rows[personCounter].Cells[1].Paragraphs[0].Text = person.FirstName;

                                string pinCode = person.AppPIN.ToString();

                                // A PIN longer than four characters gets a hyphen after the
                                // fourth, so 12345678 prints as 1234-5678; shorter ones print
                                // unchanged.
                                if (pinCode.Length > 4)
                                {
                                    pinCode = pinCode.Insert(4, "-");
                                }

                                // A person missing from PersonsListApp shows the NA text in place
                                // of the PIN, overriding the hyphenated form.
                                if (!_brilevioDataObject.PersonsListApp.Any(x => x.ID == person.ID))
                                {
                                    pinCode = _brilevioDataObject.CongregationLanguageUI.NA;
                                }

                                personsTable.Rows[personCounter].Cells[2].Paragraphs[0].Text = pinCode;

                                personsTable.Rows[personCounter].Cells[3].Paragraphs[0].Text = delegeeName;

                                personsTable.Rows[personCounter].Cells[4].Paragraphs[0].Text = PINNotificationText;
                            }
                            else
                            {
                                // Each later person gets an appended row, with formatting copied
                                // through the true argument; its text goes into new paragraphs set
                                // to left alignment.
                                personsTable.AddRow(true);

                                Paragraph lastNameTxt = personsTable.Rows[personCounter].Cells[0].AddParagraph();
                                lastNameTxt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                lastNameTxt.Text = person.LastName;

                                Paragraph firstNameTxt = personsTable.Rows[personCounter].Cells[1].AddParagraph();
                                firstNameTxt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                firstNameTxt.Text = person.FirstName;

                                string pinCode = person.AppPIN.ToString();

                                // Same PIN hyphenation and NA rule as for the first row.
                                if (pinCode.Length > 4)
                                {
                                    pinCode = pinCode.Insert(4, "-");
                                }

                                if (!_brilevioDataObject.PersonsListApp.Any(x => x.ID == person.ID))
                                {
                                    pinCode = _brilevioDataObject.CongregationLanguageUI.NA;
                                }

                                Paragraph pinCodeTxt = personsTable.Rows[personCounter].Cells[2].AddParagraph();
                                pinCodeTxt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                pinCodeTxt.Text = pinCode;

                                Paragraph delegeeTxt = personsTable.Rows[personCounter].Cells[3].AddParagraph();
                                delegeeTxt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                delegeeTxt.Text = delegeeName;

                                Paragraph deviceTxt = personsTable.Rows[personCounter].Cells[4].AddParagraph();
                                deviceTxt.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                deviceTxt.Text = PINNotificationText;
                            }
                            personCounter++;
                        }

                        // In individual mode, each group's document is saved and closed before the
                        // next group starts a new one.
                        if (sendIndividually)
                        {
                            // Only groups with an overseer are written. With separateByGroup false
                            // no overseer is ever looked up, so nothing is saved in that mode.
                            if (overseer is not null)
                            {
                                // The path is built from ATTACHMENTS_FOLDER, the cleaned overseer
                                // ID and group name, the report name and the extension for
                                // fileFormat, and it replaces the outputFile parameter.
                                string attachmentFileName = HelperMethods.CleanFileName(overseer.ID + "_" + group.Name);
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + attachmentFileName + " " + _brilevioDataObject.CongregationLanguageUI.NWPAppPersons + HelperMethods.GetAttachmentExtension(fileFormat);
                                // save file
                                if (fileFormat == ReportFileFormats.Word)
                                {
                                    document.SaveToFile(outputFile, FileFormat.Docx);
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
                                    // Image output renders only the first page (index 0) and
                                    // writes it as PNG.
                                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                                }
                            }
                            document.Close();
                        }
                    }
                }
                // The combined document is saved once to the caller's outputFile after all groups
                // are done. If no group had persons, this is the blank document created at the
                // start.
                if (!sendIndividually)
                {
                    // save file
                    if (fileFormat == ReportFileFormats.Word)
                    {
                        document.SaveToFile(outputFile, FileFormat.Docx);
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
                        document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                    }

                    document.Close();
                }
            }
            catch (Exception ex)
            {
                // Any error in loading, table lookup or saving ends the whole run. Files already
                // written in individual mode are left in place.
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return (false, CongregationOverseersList);
            }
            return (true, CongregationOverseersList);
        }
    }
}
