/*
 * Fills a Word template with an emergency contact list for a set of persons, using Spire.Doc. The
 * output is either one document for everyone or one file per field service group overseer.
 * BuildContactSheet picks the groups and orders each group's persons, optionally keeping families
 * together. It then fills the template's placeholders and third table and saves; the two private
 * helpers format an emergency contact's bold heading line and its detail text. All lists,
 * translated labels, settings and the progress value come from the view model given to the
 * constructor, and failures are passed to HelperMethods.ReportException rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Documents;

internal sealed class ContactSheetBuilder
{
    /// <summary>
    /// View model that supplies persons, families, groups, emergency contacts, congregation data,
    /// translated labels and the progress percentage; every method here reads it and
    /// BuildContactSheet also writes its progress value.
    /// </summary>
    private readonly CongregationDataViewModel TabParent;

    public ContactSheetBuilder(CongregationDataViewModel tabParent)
    {
        TabParent = tabParent;
    }

    /// <summary>
    /// Returns true with the collected overseer IDs on success, or false with the IDs gathered
    /// before the failure. When _createAttachment is true, each group with a found overseer is
    /// saved as its own file in the attachments folder and _attachmentName is not used. Otherwise
    /// all groups go into one document saved to _attachmentName. The template's sections need at
    /// least three tables; in the third, row 0 is never written and row 1 is the first data row.
    /// </summary>
    public (bool,List<int>) BuildContactSheet(
        List<Person> _personsToReport,
        bool _includeMapLocations,
        string _groupHeader,
        NameFormat _groupReportType,
        bool _splitByFieldServiceGroup,
        bool _groupByFamily,
        bool _createAttachment,
        string _interpolatedTemplateFileName,
        string _attachmentName,
        ExportFormat enm_AttachmentType
    )
    {
        // Overseer person IDs, one per group whose overseer was found; an ID is added even when
        // its group is then skipped for having no persons.
        List<int> tag = new List<int>();

        try
        {
            TabParent.WaitingProgressPercent = 0;
            // One share of the 100 percent bar per written row; with an empty list this is
            // infinity, but no row is then written, so it is never added.
            var _itemIncrement = 100d / _personsToReport.Count();

            // If every group is skipped, this unfilled template is what the single-document branch
            // saves at the end.
            Document Program_Document = new Spire.Doc.Document();
            Program_Document.LoadFromFile(_interpolatedTemplateFileName);

            // Without splitting, a single pseudo group with ID -100 stands for the whole list, and
            // its name fills the _OverseerName$ placeholder.
            var overseers = new List<FieldServiceGroup>() { new FieldServiceGroup { ID = -100, Name = _groupHeader } };
            if (_splitByFieldServiceGroup)
            {
                // Includes an entry for persons with no group; a person whose FieldServiceGroupID
                // matches none of these IDs does not appear in the report.
                overseers = TabParent.FieldServiceGroupsListWithUnassigned;
            }

            var _firstdoneFlag = true;
            var _SectionCount = 0;

            foreach (var _overseer in overseers)
            {
                List<Person> _reportPersons = new List<Person>();
                Person _overseerPerson = null;

                if (_splitByFieldServiceGroup)
                {
                    // First person in this group with the Overseer responsibility; it is used only
                    // for the attachment file name and for tag, and when none is found no
                    // attachment is written for the group.
                    _overseerPerson = TabParent.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == _overseer.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                    if (_overseerPerson != null)
                    {
                        tag.Add(_overseerPerson.ID);
                    }

                    // Split lists are sorted by reversed full name, while the unsplit branch keeps
                    // the caller's order.
                    _reportPersons = _personsToReport.Where(a => a.FieldServiceGroupID == _overseer.ID).OrderBy(a => a.FullNameReverse).ToList();
                }
                else
                {
                    // Same list instance the caller passed, in its given order.
                    _reportPersons = _personsToReport;
                }


                // Skipped groups do not advance _SectionCount and do not append a template copy,
                // so the next filled group still finds its section at the expected index.
                if (_reportPersons.Count == 0)
                {
                    continue;
                }

                List<Person> _psnlst = new List<Person>();

                // Builds _psnlst, the row order. With family grouping, a family head is followed
                // by the other selected members of that family, earliest date of birth first. A
                // member whose head is also selected is skipped when reached and picked up with
                // the head instead, even if the head comes later. Example: selected [child C, head
                // H] of family 7 gives rows [H, C].
                foreach (var _publisher in _reportPersons)
                {
                    // Skips anyone already placed, such as a member added earlier under its family
                    // head.
                    if (_psnlst.Any(a => _publisher.MatchesPersonIDOrID(a.ID))) continue;

                    if (_groupByFamily)
                    {
                        if (_publisher.FamilyHead)
                        {
                            _psnlst.Add(_publisher);

                            // The head itself also matches this filter but is caught by the
                            // duplicate check below.
                            foreach (var dt in _reportPersons.Where(a => a.FamilyID > 0 && a.FamilyID == _publisher.FamilyID).OrderBy(a => a.DOB))
                            {
                                if (!_psnlst.Any(a => a.MatchesPersonIDOrID(dt.ID)))
                                {
                                    _psnlst.Add(dt);
                                }
                            }
                        }
                        else
                        {
                            // Persons with a family ID of 0 or less always get their own row, even
                            // when they are not a head.
                            if (_publisher.FamilyID <= 0) //family of 0 is a group of persons and should always be shown on a page
                            {
                                _psnlst.Add(_publisher);
                            }
                            else if (_publisher.FamilyID > 0 && !_reportPersons.Any(a => a.FamilyHead && a.FamilyID == _publisher.FamilyID)) //if there is a head of family that is in the selected persons, skip this person
                            {
                                _psnlst.Add(_publisher);
                            }
                        }
                    }
                    else
                    {
                        // Without family grouping each person keeps its own row in list order,
                        // with ID matches removed as duplicates.
                        _psnlst.Add(_publisher);
                    }
                }

                // The first filled group, and every group when writing attachments, starts from a
                // fresh load of the template with the section index at 0; later groups in a single
                // document append another copy of the template instead.
                if (_firstdoneFlag || _createAttachment)
                {
                    Program_Document.LoadFromFile(_interpolatedTemplateFileName);
                    _SectionCount = 0;
                    _firstdoneFlag = false;
                }
                else
                {
                    if (_SectionCount > 0)
                    {
                        // The table lookup below expects the newly appended copy's section at
                        // index _SectionCount.
                        Program_Document.InsertTextFromFile(_interpolatedTemplateFileName, FileFormat.Docx);
                    }
                }

                // Each replacement is called on the whole document, not only the current section.
                HelperMethods.ReplaceDocumentText(Program_Document, "_ContactList$", TabParent.CongregationLanguageUI.EmergencyContactList);
                HelperMethods.ReplaceDocumentText(Program_Document, "_CongregationName$", TabParent.Congregation.Name);
                HelperMethods.ReplaceDocumentText(Program_Document, "_OverseerName$", _overseer.Name);

                // Circuit overseer line: mobile abbreviation and phone, a space, then email
                // abbreviation and email, with no separator between an abbreviation and its value.
                var cnt = TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + TabParent.Congregation.CircuitOverseerPhone + " " + TabParent.CongregationLanguageUI.EmailAbbreviation + TabParent.Congregation.CircuitOverseerEmail;

                HelperMethods.ReplaceDocumentText(Program_Document, "_CircuitOverseerInformation$", TabParent.CongregationLanguageUI.CircuitOverseer);
                HelperMethods.ReplaceDocumentText(Program_Document, "_CircuitOverseerName$", TabParent.Congregation.CircuitOverseerName);
                HelperMethods.ReplaceDocumentText(Program_Document, "_CircuitOverseerContact$", cnt);

                HelperMethods.ReplaceDocumentText(Program_Document, "_COBEInformation$", TabParent.CongregationLanguageUI.CoordinatorOfBodyOfEldersAbbreviation);

                // The coordinator is found by either ID match; if absent, both coordinator
                // placeholders are blanked so no marker text is left in the output.
                var _cobePerson = TabParent.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(TabParent.Congregation.COBEPersonID));
                if (_cobePerson != null)
                {
                    HelperMethods.ReplaceDocumentText(Program_Document, "_COBEName$", _cobePerson.DisplayName);
                    var cobe = TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + _cobePerson.PhoneMobile + " " + TabParent.CongregationLanguageUI.EmailAbbreviation + _cobePerson.Email;
                    HelperMethods.ReplaceDocumentText(Program_Document, "_COBEContact$", cobe);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(Program_Document, "_COBEName$", string.Empty);
                    HelperMethods.ReplaceDocumentText(Program_Document, "_COBEContact$", string.Empty);
                }


                HelperMethods.ReplaceDocumentText(Program_Document, "_PublishersHeader$", TabParent.CongregationLanguageUI.Publisher);
                HelperMethods.ReplaceDocumentText(Program_Document, "_FamilyHeader$", TabParent.CongregationLanguageUI.Family);
                HelperMethods.ReplaceDocumentText(Program_Document, "_EmergencyInformationHeader$", TabParent.CongregationLanguageUI.Emergency);


                // Print stamp is the translated Printed label, a space, then today's date in the
                // date format from settings.
                HelperMethods.ReplaceDocumentText(Program_Document, "_PrintDate$", TabParent.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(TabParent.Settings.ShortDateFormat));

                // Third table of the current section; rows are written from index 1 on.
                Table Document_Table = Program_Document.Sections[_SectionCount].Tables[2] as Table;

                // Row 1 already exists in the template and is filled in place; each later person
                // gets a row appended with AddRow(true).
                int tablerowindex = 1;

                foreach (var _publisher in _psnlst)
                {
                    TabParent.WaitingProgressPercent += _itemIncrement;

                    // Only positive family IDs are looked up, so persons without a family get an
                    // empty family name and member list.
                    var fam = TabParent.FamiliesList.FirstOrDefault(a => a.ID > 0 && a.ID == _publisher.FamilyID);

                    // Person label in the chosen NameFormat, fetched from the view model by ID.
                    var personNamePhone = TabParent.GetPersonLabel(_publisher.ID, _groupReportType, false);
                    var address = TabParent.GetPersonAddress(_publisher);

                    if (_includeMapLocations)
                    {
                        (var lat, var lon) = TabParent.GetPersonCoordinates(_publisher);
                        // Coordinates are added only when both are present and non-zero; invariant
                        // culture keeps a dot as the decimal separator, giving a line such as
                        // "51.5, -0.12" under the address.
                        if (lat != null && lat != 0 && lon != null && lon != 0)
                        {
                            address = address + System.Environment.NewLine + Convert.ToString(lat.Value, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(lon.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // Each present number gets its translated abbreviation and a trailing space,
                    // and email goes on its own line. Example: home phone and email only gives the
                    // home abbreviation, the number and a space, then a new line, the email and a
                    // space.
                    var phones = string.Empty;
                    if (_publisher.PhoneHome != string.Empty)
                    {
                        phones = phones + TabParent.CongregationLanguageUI.HomePhoneAbbreviation + _publisher.PhoneHome + " ";
                    }
                    if (_publisher.PhoneMobile != string.Empty)
                    {
                        phones = phones + TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + _publisher.PhoneMobile + " ";
                    }
                    if (_publisher.PhoneWork != string.Empty)
                    {
                        phones = phones + TabParent.CongregationLanguageUI.WorkPhoneAbbreviation + _publisher.PhoneWork + " ";
                    }
                    if (_publisher.Email != string.Empty)
                    {
                        phones = phones + Environment.NewLine + _publisher.Email + " ";
                    }

                    var familyName = string.Empty;
                    var memberNames = string.Empty;
                    if (fam != null)
                    {
                        familyName = fam.Name;

                        // Lists the rest of the family from the full persons list, not only the
                        // selected ones, excluding this person by ID; OrderBy(FamilyHead) puts
                        // non-heads first and the head last, each part by date of birth.
                        var _members = TabParent.PersonsList.Where(a => a.FamilyID > 0 && a.FamilyID == _publisher.FamilyID && a.ID != _publisher.ID).OrderBy(a => a.FamilyHead).ThenBy(a => a.DOB);

                        foreach (var _member in _members)
                        {
                            memberNames = memberNames + _member.FullNameReverseComma + Environment.NewLine;
                            if (_member.PhoneHome != string.Empty)
                            {
                                memberNames = memberNames + TabParent.CongregationLanguageUI.HomePhoneAbbreviation + _member.PhoneHome + " ";
                            }
                            if (_member.PhoneMobile != string.Empty)
                            {
                                memberNames = memberNames + TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + _member.PhoneMobile + " ";
                            }
                            if (_member.PhoneWork != string.Empty)
                            {
                                memberNames = memberNames + TabParent.CongregationLanguageUI.WorkPhoneAbbreviation + _member.PhoneWork + " ";
                            }
                            if (_member.Email != string.Empty)
                            {
                                memberNames = memberNames + Environment.NewLine + _member.Email + " ";
                            }

                            // Adds a blank line between members but not after the last; Last()
                            // runs the query again on each pass.
                            if (_member != _members.Last())
                            {
                                memberNames = memberNames + Environment.NewLine;
                            }
                        }
                    }

                    // Contacts are matched to the publisher through PersonID and printed in
                    // ascending Order.
                    var _contacts = TabParent.EmergencyContactsList.Where(a => _publisher.MatchesPersonIDOrID(a.PersonID)).OrderBy(a => a.Order);
                    
                    // Template row: the existing first paragraphs of cells 0, 1 and 2 take the
                    // bold name, the bold family name and the accommodation text. Address, phones,
                    // members, notes and contacts follow as added paragraphs.
                    if (tablerowindex == 1)
                    {
                        //first row already exists on table 2 of whole document, no need to add it.
                        Paragraph Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].Paragraphs[0];

                        TextRange Document_TextRange = Document_Paragraph.AppendText(personNamePhone);
                        Document_TextRange.CharacterFormat.Bold = true;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].AddParagraph();
                        Document_Paragraph.Text = address;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].AddParagraph();
                        Document_Paragraph.Text = phones;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[1].Paragraphs[0];
                        Document_TextRange = Document_Paragraph.AppendText(familyName);
                        Document_TextRange.CharacterFormat.Bold = true;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[1].AddParagraph();
                        Document_Paragraph.Text = memberNames;

                        // The accommodation text takes cell 2's first paragraph, ahead of notes
                        // and contacts.
                        if (_publisher.TemporaryAccommodationsForDisasterVictims)
                        {
                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].Paragraphs[0];
                            Document_Paragraph.Text = TabParent.CongregationLanguageUI.TemporaryAccommodationsForDisasterVictims;
                        }

                        // Notes go in a new paragraph when cell 2 already holds one, so the
                        // accommodation text is not overwritten.
                        if (string.IsNullOrWhiteSpace(_publisher.NotesEmergency) == false)
                        {
                            if (Document_Table.Rows[tablerowindex].Cells[2].Paragraphs.Count > 0)
                            {
                                Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            }
                            else
                            {
                                Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].Paragraphs[0];
                            }

                            Document_Paragraph.Text = _publisher.NotesEmergency;
                        }

                        // Each contact adds two paragraphs to cell 2: a bold heading from
                        // getEmergencyContactNamePhone, then the details from
                        // getEmergencyContactFullAddress.
                        foreach (var _contact in _contacts)
                        {
                            if (Document_Table.Rows[tablerowindex].Cells[2].Paragraphs.Count > 0)
                            {
                                Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            }
                            else
                            {
                                Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].Paragraphs[0];
                            }

                            Document_TextRange = Document_Paragraph.AppendText(getEmergencyContactNamePhone(_contact, _groupReportType));
                            Document_TextRange.CharacterFormat.Bold = true;

                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            Document_Paragraph.Text = getEmergencyContactFullAddress(_contact);
                        }
                    }
                    else
                    {
                        // The appended row copies formatting; every piece of text below is added
                        // as a new paragraph, in the same cell layout as the template row.
                        Document_Table.AddRow(true);

                        Paragraph Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].AddParagraph();
                        TextRange Document_TextRange = Document_Paragraph.AppendText(personNamePhone);
                        Document_TextRange.CharacterFormat.Bold = true;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].AddParagraph();
                        Document_Paragraph.Text = address;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[0].AddParagraph();
                        Document_Paragraph.Text = phones;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[1].AddParagraph();
                        Document_TextRange = Document_Paragraph.AppendText(familyName);
                        Document_TextRange.CharacterFormat.Bold = true;

                        Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[1].AddParagraph();
                        Document_Paragraph.Text = memberNames;

                        if (_publisher.TemporaryAccommodationsForDisasterVictims)
                        {
                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            Document_Paragraph.Text = TabParent.CongregationLanguageUI.TemporaryAccommodationsForDisasterVictims;
                        }

                        if (string.IsNullOrWhiteSpace(_publisher.NotesEmergency) == false)
                        {
                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            Document_Paragraph.Text = _publisher.NotesEmergency;
                        }

                        foreach (var _contact in _contacts)
                        {
                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();

                            Document_TextRange = Document_Paragraph.AppendText(getEmergencyContactNamePhone(_contact, _groupReportType));
                            Document_TextRange.CharacterFormat.Bold = true;

                            Document_Paragraph = Document_Table.Rows[tablerowindex].Cells[2].AddParagraph();
                            Document_Paragraph.Text = getEmergencyContactFullAddress(_contact);
                        }
                    }

                    // Stays equal to the index of the last row in the table, so
                    // Rows[tablerowindex] is the row just appended on the next pass.
                    tablerowindex++;
                }

                // Attachment file name is cleaned from the overseer's ID, " - ", the group name
                // and the translated list title, plus the format's extension, e.g. "<ID> - <group
                // name> <list title>" and the extension. A group with no found overseer is filled
                // but never saved.
                if (_createAttachment)
                {
                    if (_overseerPerson != null)
                    {
                        var overseerPath = HelperMethods.CleanFileName(_overseerPerson.ID + " - " + _overseer.Name + " " + TabParent.CongregationLanguageUI.EmergencyContactList) + HelperMethods.GetAttachmentExtension(enm_AttachmentType);
                        var savePath = ProgramConstants.ATTACHMENTS_FOLDER + overseerPath;

                        if (enm_AttachmentType == ExportFormat.Word)
                        {
                            Program_Document.SaveToFile(savePath, FileFormat.Docx);

                        }
                        else if (enm_AttachmentType == ExportFormat.PDF)
                        {
                            Program_Document.SaveToFile(savePath, FileFormat.PDF);
                        }
                        else if (enm_AttachmentType == ExportFormat.Html)
                        {
                            Program_Document.SaveToFile(savePath, FileFormat.HTML);
                        }

                        else if (enm_AttachmentType == ExportFormat.Image)
                        {
                            // Image export renders only page 0 and writes it as PNG.
                            var image = Program_Document.SaveToImages(0, ImageType.Bitmap);
                            image.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }

                    // Closed for every group in attachment mode, saved or not; the next group
                    // loads the template again before filling.
                    Program_Document.Close();
                }

                // Index of the section the next appended template copy will take; reset to 0
                // whenever the template is loaded again.
                _SectionCount += 1;
            }

            //right before exit save to file
            if (!_createAttachment)
            {
                // Single-document mode saves once after all groups, to _attachmentName in the
                // chosen format.
                if (enm_AttachmentType == ExportFormat.Word)
                {
                    Program_Document.SaveToFile(_attachmentName, FileFormat.Docx);

                }
                else if (enm_AttachmentType == ExportFormat.PDF)
                {
                    Program_Document.SaveToFile(_attachmentName, FileFormat.PDF);
                }
                else if (enm_AttachmentType == ExportFormat.Html)
                {
                    Program_Document.SaveToFile(_attachmentName, FileFormat.HTML);
                }

                else if (enm_AttachmentType == ExportFormat.Image)
                {
                    // As with attachments, only the first page is saved, as PNG.
                    var image = Program_Document.SaveToImages(0, ImageType.Bitmap);
                    image.Save(_attachmentName, System.Drawing.Imaging.ImageFormat.Png);
                }

                Program_Document.Close();
            }

            return (true, tag);
        }
        catch (Exception ex)
        {
            // Load, lookup and save failures all land here; tag still carries the IDs gathered so
            // far.
            HelperMethods.ReportException(ex, TabParent.ProgramUI);
            return (false, tag);
        }
    }

    /// <summary>
    /// Builds a contact's bold heading. A congregation person gets the person label in the report's
    /// name format; anyone else gets the contact's own Name. Either is followed by a space, the
    /// relationship and ": ". A congregation person ID that is not found gives an empty heading.
    /// When the publisher has not informed the contact, "***** " goes in front, e.g. "***** Name
    /// Brother: ".
    /// </summary>
    string getEmergencyContactNamePhone(EmergencyContact a, NameFormat _reportType)
    {
        var ret = string.Empty;

        if (a.CongregationPersonID > 0) //is a publisher
        {
            var pub = TabParent.PersonsListHere.FirstOrDefault(b => b.MatchesPersonIDOrID(a.CongregationPersonID));
            if (pub != null)
            {
                ret = TabParent.GetPersonLabel(pub.ID, _reportType, false) + " " + a.Relationship + ": ";
            }
        }
        else   // not a publisher
        {
            ret = a.Name + " " + a.Relationship + ": ";
        }

        if (a.PublisherInformedEmergencyContact == false)
        {
            ret = "***** " + ret;
        }

        return ret;
    }

    /// <summary>
    /// Builds the details under a contact's heading. A congregation person gets the address, phones
    /// and email from their own record, then the contact's notes; if that person is not found, the
    /// result is empty, notes included. Anyone else gets mobile before home phone, then email and
    /// notes, with no address line.
    /// </summary>
    string getEmergencyContactFullAddress(EmergencyContact a)
    {
        var ret = string.Empty;

        if (a.CongregationPersonID > 0) //is a publisher
        {
            var pub = TabParent.PersonsListHere.FirstOrDefault(b => b.MatchesPersonIDOrID(a.CongregationPersonID));

            if (pub != null)
            {
                // The address gets its own line only when it is non-empty, so the phones never
                // start after a blank line.
                var add = TabParent.GetPersonAddress(pub);
                if (add != string.Empty)
                {
                    ret = ret + add + Environment.NewLine;
                }

                if (pub.PhoneHome != string.Empty)
                {
                    ret = ret + TabParent.CongregationLanguageUI.HomePhoneAbbreviation + pub.PhoneHome + " ";
                }
                if (pub.PhoneMobile != string.Empty)
                {
                    ret = ret + TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + pub.PhoneMobile + " ";
                }
                if (pub.PhoneWork != string.Empty)
                {
                    ret = ret + TabParent.CongregationLanguageUI.WorkPhoneAbbreviation + pub.PhoneWork + " ";
                }
                if (pub.Email != string.Empty)
                {
                    ret = ret + Environment.NewLine + pub.Email + " ";
                }
                if (a.Notes != string.Empty)
                {
                    ret = ret + Environment.NewLine + a.Notes;
                }

            }
        }
        else   // not a publisher
        {
            // Mobile is listed before the home number here, the reverse of the order used for
            // congregation persons.
            if (a.Mobile != string.Empty)
            {
                ret = ret + TabParent.CongregationLanguageUI.MobilePhoneAbbreviation + a.Mobile + " ";
            }

            if (a.Phone != string.Empty)
            {
                ret = ret + TabParent.CongregationLanguageUI.HomePhoneAbbreviation + a.Phone + " ";
            }

            if (a.Email != string.Empty)
            {
                ret = ret + Environment.NewLine + a.Email + " ";
            }

            if (a.Notes != string.Empty)
            {
                ret = ret + Environment.NewLine + a.Notes;
            }
        }

        return ret;
    }
}
