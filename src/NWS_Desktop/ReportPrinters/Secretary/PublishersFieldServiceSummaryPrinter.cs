/*
 * Fills a Word template with a table of one month's field service figures per person and saves it
 * as Word, PDF, XPS or a PNG image. SaveSchedule either treats all given persons as one group or
 * splits them by field service group. Each group gets a copy of the template with its placeholders
 * replaced by localized labels, and one table row per person built from that month's publisher
 * report. In combined mode every group's template is appended to one document that is saved once
 * at the end; in individual mode the template is reloaded per group and a file is saved for each
 * group that has an overseer. The private helpers turn a person's privilege, activity and pioneer
 * status into localized text and colors for the row cells.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.Secretary;

internal class PublishersFieldServiceSummaryPrinter
{
    /// <summary>
    /// Supplies the people, groups and reports read here, the localized labels and settings, and
    /// the progress value updated while rows are written.
    /// </summary>
    private readonly NWSDataObject _brilevioDataObject;

    public PublishersFieldServiceSummaryPrinter(NWSDataObject brilevioDataObject)
    {
        _brilevioDataObject = brilevioDataObject;
    }

    /// <summary>
    /// Returns Success = false when any exception is thrown, together with whatever attachment
    /// names were collected up to that point. outputFile is only used in combined mode; in
    /// individual mode it is overwritten per group with a path in the attachments folder.
    /// </summary>
    public (bool Success, List<string> AttachmentNames) SaveSchedule(Month month, List<Person> persons, string filterText, bool separateByGroup, bool sendIndividually, 
        NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
    {
        List<string> attachmentFileNameList = new();

        try
        {
            // The month is formatted in the congregation's culture and reused for the <DATE>
            // placeholder and in individual file names.
            string sheetName = month.Date.ToString("MMMM yyyy", _brilevioDataObject.CongregationLanguageCultureInfo);
            _brilevioDataObject.WaitingProgressPercent = 0;
            // Each written row adds this step to the progress value, so 4 persons give 25 per row.
            // With an empty list the step is infinite, but no row is written, so it is never
            // added.
            double progressPercentStep = 100.0 / persons.Count();

            Document doc = new();
            ParagraphStyle textStyle = new ParagraphStyle(doc)
            {
                Name = "textStyle"
            };

            ParagraphStyle tickStyle = new ParagraphStyle(doc)
            {
                Name = "tickStyle"
            };

            // Without grouping, a single pseudo-group with ID -100 is used, and its name carries
            // filterText into the <FILTER> placeholder.
            var groupList = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = filterText } };
            if (separateByGroup)
            {
                groupList = _brilevioDataObject.FieldServiceGroupsListWithUnassigned;
            }

            bool firstSection = true;
            var i = 0;
            foreach (var group in groupList)
            {
                List<Person> personsInGroup = new();
                Person? overseer = null;
                if (separateByGroup)
                {
                    // The overseer is searched in the data object's full person list, not in the
                    // persons argument, and the first match wins.
                    overseer = _brilevioDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);

                    if (overseer != null)
                    {
                        // A name is added for every group with an overseer, even if that group
                        // later turns out to have no persons to print.
                        attachmentFileNameList.Add(_brilevioDataObject.Congregation.ID + "-" + overseer.ID);
                    }

                    // In grouped mode persons are sorted by reversed full name; in single-group
                    // mode the list keeps the caller's order.
                    personsInGroup = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                }
                else
                {
                    personsInGroup = persons;
                }

                // Groups with nobody to print add no section and leave i unchanged, so section
                // indexes stay in step with the groups actually written.
                if (personsInGroup.Count != 0)
                {
                    // Loading the template replaces the document's content, so the two styles are
                    // recreated and added to the loaded document to make the names applied to
                    // paragraphs later resolve.
                    if (firstSection || sendIndividually)
                    {
                        doc.LoadFromFile(templateFilePath);
                        textStyle = new ParagraphStyle(doc)
                        {
                            Name = "textStyle"
                        };

                        textStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                        doc.Styles.Add(textStyle);

                        tickStyle = new ParagraphStyle(doc)
                        {
                            Name = "tickStyle"
                        };

                        tickStyle.CharacterFormat.FontName = "Wingdings";
                        tickStyle.CharacterFormat.FontSize = 14;
                        tickStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                        doc.Styles.Add(tickStyle);

                        // After a fresh load the document holds one section again, so the section
                        // counter restarts at zero.
                        i = 0;
                        firstSection = false;
                    }
                    else if (i != 0)
                    {
                        // In combined mode each later group appends another copy of the template,
                        // and its section is the one reached by index i.
                        doc.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }

                    // Replacements run over the whole document, but earlier sections no longer
                    // contain the placeholders, so only the newest section is filled.
                    HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.PublishersFieldServiceSummary);
                    HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(doc, "<DATE>", sheetName);
                    HelperMethods.ReplaceDocumentText(doc, "<FILTER>", group.Name);
                    HelperMethods.ReplaceDocumentText(doc, "<SHARED_IN_MINISTRY>", _brilevioDataObject.CongregationLanguageUI.SharedInMinistry);
                    HelperMethods.ReplaceDocumentText(doc, "<BIBLE_STUDIES>", _brilevioDataObject.CongregationLanguageUI.BibleStudies);
                    HelperMethods.ReplaceDocumentText(doc, "<AUXILIARY_PIONEER>", _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneer);
                    HelperMethods.ReplaceDocumentText(doc, "<HOURS>", _brilevioDataObject.CongregationLanguageUI.Hours);
                    HelperMethods.ReplaceDocumentText(doc, "<CREDIT>", _brilevioDataObject.CongregationLanguageUI.Credit);
                    HelperMethods.ReplaceDocumentText(doc, "<REMARKS>", _brilevioDataObject.CongregationLanguageUI.Remarks);
                    HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                    // The second table of the current section is the one filled with rows; this
                    // relies on each template copy adding exactly one section.
                    var table = doc.Sections[i].Tables[1] as Table;
                    // Row indexes start at 1, and the first person is written into the template's
                    // existing row 1.
                    int j = 1;

                    foreach (var person in personsInGroup)
                    {
                        _brilevioDataObject.WaitingProgressPercent += progressPercentStep;
                        bool sharedInMinistry = false;
                        bool ap = false;
                        // Hours stay null unless the report has a positive value, and a lifted
                        // comparison with null is false, so the hours cell stays empty for missing
                        // or zero hours.
                        float? hours = null;
                        int bibleStudies = 0;
                        int credit = 0;
                        string remarks = "";
                        // Only a report whose date falls on the same day as the month's date is
                        // used; without one, the row shows unticked boxes and empty numbers.
                        var publisherReport = _brilevioDataObject.PublisherReportsList.FirstOrDefault(x => x.PersonID == person.ID && x.Date.Date == month.Date.Date);
                        if (publisherReport != null)
                        {
                            sharedInMinistry = publisherReport.SharedInMinistry;
                            ap = publisherReport.AP;

                            if (publisherReport.Hours > 0)
                            {
                                hours = publisherReport.Hours;
                            }

                            bibleStudies = publisherReport.BibleStudies.GetValueOrDefault();
                            // Credit and remarks start empty, so with the single report found
                            // these hold just that report's values.
                            credit += publisherReport.Credit.GetValueOrDefault();
                            remarks += publisherReport.Remarks.Trim();
                        }

                        var nameText = _brilevioDataObject.GetPersonName(person.ID, nameFormat, "", false);
                        var privilegeString = GetPrivilegeString(person);
                        var activeString = GetActiveString(person);
                        var pioneerString = GetPioneerString(person, month.Date);

                        // Row 1 already exists in the template, so its first paragraphs are filled
                        // in place; every later person gets a new row and new paragraphs in each
                        // cell.
                        if (j == 1)
                        {
                            table.Rows[j].Cells[0].Paragraphs[0].Text = nameText;
                            var paragraph = table.Rows[j].Cells[1].Paragraphs[0];
                            paragraph.AppendText(privilegeString).CharacterFormat.TextColor = GetPrivilegeColor(person);

                            paragraph = table.Rows[j].Cells[2].Paragraphs[0];
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(activeString).CharacterFormat.TextColor = GetActiveColor(person);

                            table.Rows[j].Cells[3].Paragraphs[0].Text = pioneerString;

                            paragraph = table.Rows[j].Cells[4].Paragraphs[0];
                            // The character codes are Wingdings glyphs under tickStyle: 254 is
                            // written when the value is true and 168 when it is false.
                            if (sharedInMinistry)
                                paragraph.AppendText(((char)254).ToString());
                            else
                                paragraph.AppendText(((char)168).ToString());

                            paragraph.ApplyStyle(tickStyle.Name);

                            if (bibleStudies > 0)
                            {
                                paragraph = table.Rows[j].Cells[5].Paragraphs[0];
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(bibleStudies.ToString());
                            }

                            paragraph = table.Rows[j].Cells[6].Paragraphs[0];
                            if (ap)
                                paragraph.AppendText(((char)254).ToString());
                            else
                                paragraph.AppendText(((char)168).ToString());

                            paragraph.ApplyStyle(tickStyle.Name);

                            if (hours > 0)
                            {
                                paragraph = table.Rows[j].Cells[7].Paragraphs[0];
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(hours.ToString());
                            }

                            if (credit > 0)
                            {
                                paragraph = table.Rows[j].Cells[8].Paragraphs[0];
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(credit.ToString());
                            }

                            paragraph = table.Rows[j].Cells[9].Paragraphs[0];
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(remarks);
                        }
                        else
                        {
                            // The new row is added with the formatting of the existing rows, and j
                            // then points at it because rows are appended in step with j.
                            table.AddRow(true);
                            table.Rows[j].Cells[0].AddParagraph().Text = nameText;
                            var paragraph = table.Rows[j].Cells[1].AddParagraph();
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(privilegeString).CharacterFormat.TextColor = GetPrivilegeColor(person);

                            paragraph = table.Rows[j].Cells[2].AddParagraph();
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(activeString).CharacterFormat.TextColor = GetActiveColor(person);

                            paragraph = table.Rows[j].Cells[3].AddParagraph();
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(pioneerString);

                            paragraph = table.Rows[j].Cells[4].AddParagraph();
                            paragraph.ApplyStyle(tickStyle.Name);
                            if (sharedInMinistry)
                                paragraph.AppendText(((char)254).ToString());
                            else
                                paragraph.AppendText(((char)168).ToString());

                            if (bibleStudies > 0)
                            {
                                paragraph = table.Rows[j].Cells[5].AddParagraph();
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(bibleStudies.ToString());
                            }

                            paragraph = table.Rows[j].Cells[6].AddParagraph();
                            paragraph.ApplyStyle(tickStyle.Name);
                            if (ap)
                                paragraph.AppendText(((char)254).ToString());
                            else
                                paragraph.AppendText(((char)168).ToString());

                            if (hours > 0 && hours.Value > 0)
                            {
                                paragraph = table.Rows[j].Cells[7].AddParagraph();
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(hours.ToString());
                            }

                            if (credit > 0 && credit > 0)
                            {
                                paragraph = table.Rows[j].Cells[8].AddParagraph();
                                paragraph.ApplyStyle(textStyle.Name);
                                paragraph.AppendText(credit.ToString());
                            }

                            paragraph = table.Rows[j].Cells[9].AddParagraph();
                            paragraph.ApplyStyle(textStyle.Name);
                            paragraph.AppendText(remarks);
                        }

                        j++;
                    }

                    // Inactive people are taken from the full person list and matched by group ID;
                    // in single-group mode the ID is -100, so only people whose group ID equals
                    // -100 appear.
                    var inactivePersons = _brilevioDataObject.PersonsListHere.Where(x => x.Removed == false && x.FieldServiceGroupID == group.ID && x.Active == false && x.Privilege != Privilege.No);
                    if (inactivePersons.Count() > 0)
                    {
                        string listText = "";
                        foreach (var item in inactivePersons)
                        {
                            // Each entry shows the display name with the last service year in
                            // brackets, and entries are separated by new lines with no separator
                            // after the last one.
                            listText += item.DisplayName + " (" + item.LastPublisherRecordServiceYear + ")";
                            if (item != inactivePersons.Last())
                            {
                                listText += Environment.NewLine;
                            }
                        }

                        HelperMethods.ReplaceDocumentText(doc, "<INACTIVE>", _brilevioDataObject.CongregationLanguageUI.Inactive);
                        HelperMethods.ReplaceDocumentText(doc, "<INACTIVE_LIST>", listText);
                    }
                    else
                    {
                        // With no inactive people, both placeholders are cleared so no tag text
                        // stays in the output.
                        HelperMethods.ReplaceDocumentText(doc, "<INACTIVE>", "");
                        HelperMethods.ReplaceDocumentText(doc, "<INACTIVE_LIST>", "");
                    }

                    // In individual mode every group is saved and closed before the next group
                    // reloads the template, but a group without an overseer is closed without
                    // being saved.
                    if (sendIndividually)
                    {
                        if (overseer != null)
                        {
                            // The overseer ID, month, group name and report title are combined and
                            // cleaned before being used as the attachment file name.
                            var fileName = HelperMethods.CleanFileName(overseer.ID + "_" + sheetName + "_" + group.Name + " " + _brilevioDataObject.CongregationLanguageUI.PublishersFieldServiceSummary);
                            outputFile = ProgramConstants.ATTACHMENTS_FOLDER + fileName + HelperMethods.GetAttachmentExtension(fileFormat);
                            if (fileFormat == ReportFileFormats.Word)
                            {
                                doc.SaveToFile(outputFile, FileFormat.Docx);
                            }
                            else if (fileFormat == ReportFileFormats.PDF)
                            {
                                doc.SaveToFile(outputFile, FileFormat.PDF);
                            }
                            else if (fileFormat == ReportFileFormats.XPS)
                            {
                                doc.SaveToFile(outputFile, FileFormat.XPS);
                            }
                            else if (fileFormat == ReportFileFormats.Image)
                            {
                                // The image format renders only the first page and writes it as
                                // PNG.
                                var bitmap = doc.SaveToImages(0, ImageType.Bitmap);
                                bitmap.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }

                        doc.Close();
                    }

                    i++;
                }
            }

            // In combined mode the single document holding all sections is saved once after the
            // last group.
            if (!sendIndividually)
            {
                if (fileFormat == ReportFileFormats.Word)
                {
                    doc.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    doc.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    doc.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    var bitmap = doc.SaveToImages(0, ImageType.Bitmap);
                    bitmap.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                doc.Close();
            }
            return (true, attachmentFileNameList);
        }
        catch (Exception ex)
        {
            // Any failure during loading, filling or saving is reported through the program UI
            // instead of being rethrown.
            HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
            return (false, attachmentFileNameList);
        }
    }

    /// <summary>
    /// Maps the privilege to its localized abbreviation; any other privilege, including No, gives
    /// an empty string.
    /// </summary>
    private string GetPrivilegeString(Person person)
    {
        if (person.Privilege == Privilege.E)
        {
            return _brilevioDataObject.CongregationLanguageUI.ElderAbbreviation;
        }
        else if (person.Privilege == Privilege.MS)
        {
            return _brilevioDataObject.CongregationLanguageUI.MinisterialServantAbbreviation;
        }
        else if (person.Privilege == Privilege.PUB)
        {
            return _brilevioDataObject.CongregationLanguageUI.PublisherAbbreviation;
        }
        else if (person.Privilege == Privilege.UBP)
        {
            return _brilevioDataObject.CongregationLanguageUI.UnbaptizedPublisherAbbreviation;
        }

        return "";
    }

    /// <summary>
    /// Maps the pioneer status to its localized abbreviation for the given month date; any other
    /// status gives an empty string.
    /// </summary>
    private string GetPioneerString(Person person, DateTime date)
    {
        if (person.PioneerStatus == PioneerStatusTypes.FieldMissionary)
        {
            return _brilevioDataObject.CongregationLanguageUI.FieldMissionaryAbbreviation;
        }
        else if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer)
        {
            return _brilevioDataObject.CongregationLanguageUI.SpecialPioneerAbbreviation;
        }
        else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
        {
            // A regular pioneer whose start date is later than the month date gets an empty
            // string, as does any unmatched status; a missing start date counts as already
            // started.
            if (person.DateOfRP == null || person.DateOfRP.Value.Date <= date.Date)
            {
                return _brilevioDataObject.CongregationLanguageUI.RegularPioneerAbbreviation;
            }
        }
        else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
        {
            return _brilevioDataObject.CongregationLanguageUI.AuxiliaryPioneerAbbreviation;
        }

        return "";
    }

    /// <summary>
    /// The checks run in order, so a person with Privilege.No shows nothing even when inactive, and
    /// an inactive person shows Inactive before regularity is checked.
    /// </summary>
    private string GetActiveString(Person person)
    {
        if (person.Privilege == Privilege.No)
        {
            return "";
        }
        else if (!person.Active)
        {
            return _brilevioDataObject.CongregationLanguageUI.Inactive;
        }
        else if (!person.Regular)
        {
            return _brilevioDataObject.CongregationLanguageUI.Irregular;
        }

        return _brilevioDataObject.CongregationLanguageUI.Active;
    }

    /// <summary>
    /// Elders are blue, ministerial servants deep sky blue, publishers black, and every other
    /// privilege, including unbaptized publishers, gray.
    /// </summary>
    private System.Drawing.Color GetPrivilegeColor(Person person)
    {
        if (person.Privilege == Privilege.E)
        {
            return System.Drawing.Color.Blue;
        }
        else if (person.Privilege == Privilege.MS)
        {
            return System.Drawing.Color.DeepSkyBlue;
        }
        else if (person.Privilege == Privilege.PUB)
        {
            return System.Drawing.Color.Black;
        }

        return System.Drawing.Color.Gray;
    }

    /// <summary>
    /// Follows the same order as GetActiveString, inactive before irregular, so the color matches
    /// the text written next to it.
    /// </summary>
    private System.Drawing.Color GetActiveColor(Person person)
    {
        if (!person.Active)
        {
            return System.Drawing.Color.Red;
        }
        else if (!person.Regular)
        {
            return System.Drawing.Color.DarkOrange;
        }

        return System.Drawing.Color.DarkGreen;
    }
}
