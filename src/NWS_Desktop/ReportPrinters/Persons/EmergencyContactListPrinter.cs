/*
 * Builds an emergency contact list report from a Word template with Spire.Doc and saves it as
 * Word, PDF, XPS or a PNG image. SaveSchedule treats either the whole person list as one block or
 * splits it by field service group, orders each block (optionally keeping families together),
 * fills the template's placeholders, and writes one table row per person. With sendIndividually
 * each group gets its own document in the attachments folder; otherwise each group's filled
 * template is added to one document saved to the caller's path. The two private helpers build the
 * bold name line and the detail text for each emergency contact. Progress is reported through
 * WaitingProgressPercent on the shared data object.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;


namespace NWS_Desktop.ReportPrinters.Persons
{
    /// <summary>
    /// Report builder that reads persons, families, groups, emergency contacts and UI language
    /// strings from the shared data object passed in.
    /// </summary>
    class EmergencyContactListPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public EmergencyContactListPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns (success, attachments), where attachments holds one "CongregationID-OverseerID"
        /// string per group overseer found while separating by group. On any exception the error is
        /// reported and (false, the attachments gathered so far) is returned.
        /// </summary>
        public (bool, List<string>) SaveSchedule(List<Person> persons, bool includeCoordinates, string filterText,
            NameFormats nameFormat, bool separateByGroup, bool groupByFamily, bool sendIndividually,
            string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            List<string> attachments = new();

            try
            {
                _nwsDataObject.WaitingProgressPercent = 0;
                // Progress step per printed person, so 4 persons give 25 each. With an empty list
                // the step is infinite, but no row is printed, so it is never added.
                double progress = 100d / persons.Count();

                Document doc = new();
                doc.LoadFromFile(templateFilePath);

                // Without group separation a single pseudo-group is used; its Name supplies the
                // <FILTER> placeholder and its ID is never matched against persons.
                List<FieldServiceGroup> groups = new()
                {
                    new FieldServiceGroup
                    {
                        ID = -100,
                        Name = filterText
                    }
                };

                if (separateByGroup)
                {
                    groups = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
                }

                bool first = true;
                int sec = 0;

                foreach (FieldServiceGroup group in groups)
                {
                    Person overseer = null;
                    List<Person> groupPersons = new();
                    List<Person> personsToPrint = new();

                    if (separateByGroup)
                    {
                        // The overseer is searched in PersonsListHere, not in the persons passed
                        // in, and is recorded before the group is checked for persons. So an
                        // overseer whose group prints nobody still appears in the returned list.
                        overseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (overseer != null)
                        {
                            attachments.Add(_nwsDataObject.Congregation.ID + "-" + overseer.ID);
                        }

                        // Group members are sorted by reversed full name; without separation the
                        // caller's order is kept.
                        groupPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        groupPersons = persons;
                    }

                    if (groupPersons.Count > 0)
                    {
                        personsToPrint = new();
                        foreach (Person person in groupPersons)
                        {
                            // Skips anyone already placed, for example a family member added
                            // earlier together with their family head.
                            if (!personsToPrint.Any(x => x.ID == person.ID))
                            {

                                // Family mode rules: a head is printed followed by every family
                                // member in this block, ordered by date of birth. A person with no
                                // family is printed in place. A member whose head is absent from
                                // the block is printed in place. A member whose head is present is
                                // skipped here and placed after the head. For example, with member
                                // A before head B of the same family, A is skipped at its turn and
                                // printed right after B.
                                if (groupByFamily)
                                {
                                    if (person.FamilyHead)
                                    {
                                        personsToPrint.Add(person);

                                        var familyMembers = groupPersons.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID).OrderBy(x => x.DOB);
                                        foreach (Person familyPerson in familyMembers)
                                        {
                                            if (!personsToPrint.Any(x => x.ID == familyPerson.ID))
                                            {
                                                personsToPrint.Add(familyPerson);
                                            }
                                        }
                                    }
                                    else if (person.FamilyID <= 0)
                                    {
                                        personsToPrint.Add(person);
                                    }
                                    else if (person.FamilyID > 0 && !groupPersons.Any(x => x.FamilyHead && x.FamilyID == person.FamilyID))
                                    {
                                        personsToPrint.Add(person);
                                    }
                                }
                                else
                                {
                                    personsToPrint.Add(person);
                                }
                            }
                        }

                        // The first group, or every group when sending individually, starts from a
                        // freshly loaded template in section 0. Later groups in a combined
                        // document get another copy of the template, which the code expects to
                        // land in section sec.
                        if (first || sendIndividually)
                        {
                            doc.LoadFromFile(templateFilePath);
                            sec = 0;
                            first = false;
                        }
                        else
                        {
                            if (sec > 0)
                            {
                                doc.InsertTextFromFile(templateFilePath, Spire.Doc.FileFormat.Docx);
                            }
                        }

                        // Placeholders are replaced across the whole document on each pass.
                        // Sections filled earlier no longer hold these tokens, so each pass fills
                        // the newly inserted copy.
                        HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.EmergencyContactList);
                        HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "<FILTER>", group.Name);

                        // Circuit overseer details read as mobile abbreviation and phone, a space,
                        // then email abbreviation and email.
                        string coDetailsText = _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + _nwsDataObject.Congregation.CircuitOverseerPhone +
                            " " + _nwsDataObject.CongregationLanguageUI.EmailAbbreviation + _nwsDataObject.Congregation.CircuitOverseerEmail;

                        HelperMethods.ReplaceDocumentText(doc, "<CIRCUIT_OVERSEER>", _nwsDataObject.CongregationLanguageUI.CircuitOverseer);
                        HelperMethods.ReplaceDocumentText(doc, "<CO_NAME>", _nwsDataObject.Congregation.CircuitOverseerName);
                        HelperMethods.ReplaceDocumentText(doc, "<CO_DETAILS>", coDetailsText);

                        HelperMethods.ReplaceDocumentText(doc, "<COBE>", _nwsDataObject.CongregationLanguageUI.CoordinatorOfBodyOfEldersAbbreviation);
                        // The coordinator is looked up by the congregation's COBEPersonID. When no
                        // one matches, both placeholders are blanked so no raw token is left in
                        // the output.
                        var coPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.COBEPersonID);
                        if (coPerson != null)
                        {
                            HelperMethods.ReplaceDocumentText(doc, "<COBE_NAME>", coPerson.DisplayName);

                            string coDetails = _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + coPerson.PhoneMobile +
                                " " + _nwsDataObject.CongregationLanguageUI.EmailAbbreviation + coPerson.Email;

                            HelperMethods.ReplaceDocumentText(doc, "<COBE_DETAILS>", coDetails);
                        }
                        else
                        {
                            HelperMethods.ReplaceDocumentText(doc, "<COBE_NAME>", "");
                            HelperMethods.ReplaceDocumentText(doc, "<COBE_DETAILS>", "");
                        }

                        HelperMethods.ReplaceDocumentText(doc, "<PUBLISHER>", _nwsDataObject.CongregationLanguageUI.Publisher);
                        HelperMethods.ReplaceDocumentText(doc, "<FAMILY>", _nwsDataObject.CongregationLanguageUI.Family);
                        HelperMethods.ReplaceDocumentText(doc, "<EMERGENCY>", _nwsDataObject.CongregationLanguageUI.Emergency);
                        HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.ShortDateFormat));


                        // The person table is the third table of the current section. Row 0 is
                        // left untouched and filling starts at row 1.
                        Table table = doc.Sections[sec].Tables[2] as Table;

                        int rowIndex = 1;
                        foreach (Person person in personsToPrint)
                        {
                            _nwsDataObject.WaitingProgressPercent += progress;

                            // Only a positive FamilyID can match a family, so persons without a
                            // family get empty family columns.
                            Family family = _nwsDataObject.FamiliesList.FirstOrDefault(x => x.ID > 0 && x.ID == person.FamilyID);

                            string personName = _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false);

                            string personAddress = person.Address;
                            // A non-head whose address is linked to the family shows the family
                            // head's address. If no head is found, their own address is kept.
                            if (person.LinkAddressToFamily && !person.FamilyHead)
                            {
                                var familyHead = _nwsDataObject.GetFamilyHead(person);
                                if (familyHead != null)
                                {
                                    personAddress = familyHead.Address;
                                }
                            }

                            if (includeCoordinates)
                            {
                                personAddress += Environment.NewLine + person.Coordinates;
                            }

                            // Each filled phone gets its language abbreviation and a trailing
                            // space, and a filled email goes on a new line. For example, with only
                            // home and mobile filled, the result is HomeAbbr+home, a space,
                            // MobileAbbr+mobile, and a space.
                            string personPhones = "";
                            if (person.PhoneHome != "")
                            {
                                personPhones += _nwsDataObject.CongregationLanguageUI.HomePhoneAbbreviation + person.PhoneHome + " ";
                            }

                            if (person.PhoneMobile != "")
                            {
                                personPhones += _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + person.PhoneMobile + " ";
                            }

                            if (person.PhoneWork != "")
                            {
                                personPhones += _nwsDataObject.CongregationLanguageUI.WorkPhoneAbbreviation + person.PhoneWork + " ";
                            }

                            if (person.Email != "")
                            {
                                personPhones += Environment.NewLine + person.Email + " ";
                            }

                            string staffName = "";
                            string staffDetails = "";

                            // The second column shows the family name and every other member of
                            // the family from the full PersonsList, not only the printed ones.
                            // Non-heads come first because false sorts before true, then members
                            // are ordered by date of birth.
                            if (family != null)
                            {
                                staffName = family.Name;

                                var familyMembers = _nwsDataObject.PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && x.ID != person.ID)
                                    .OrderBy(x => x.FamilyHead).ThenBy(x => x.DOB);
                                foreach (Person familyPerson in familyMembers)
                                {
                                    staffDetails += familyPerson.FullNameReverseComma + Environment.NewLine;

                                    if (familyPerson.PhoneHome != "")
                                    {
                                        staffDetails += _nwsDataObject.CongregationLanguageUI.HomePhoneAbbreviation + familyPerson.PhoneHome + " ";
                                    }

                                    if (familyPerson.PhoneMobile != "")
                                    {
                                        staffDetails += _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + familyPerson.PhoneMobile + " ";
                                    }

                                    if (familyPerson.PhoneWork != "")
                                    {
                                        staffDetails += _nwsDataObject.CongregationLanguageUI.WorkPhoneAbbreviation + familyPerson.PhoneWork + " ";
                                    }

                                    if (familyPerson.Email != "")
                                    {
                                        staffDetails += Environment.NewLine + familyPerson.Email + " ";
                                    }

                                    // Adds a line break between members but not after the last
                                    // one; the comparison is by reference against the last element
                                    // of the same ordered query.
                                    if (familyPerson != familyMembers.Last())
                                    {
                                        staffDetails += Environment.NewLine;
                                    }
                                }
                            }

                            // Contacts for this person, in their stored Order.
                            var emergencyContactsList = _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.ID).OrderBy(x => x.Order);

                            // Row 1 already exists in the template, so its cells' existing first
                            // paragraphs are written into and further paragraphs are added after
                            // them.
                            if (rowIndex == 1)
                            {
                                Spire.Doc.Documents.Paragraph p = table.Rows[rowIndex].Cells[0].Paragraphs[0];
                                p.AppendText(personName).CharacterFormat.Bold = true;
                                p = table.Rows[rowIndex].Cells[0].AddParagraph();
                                p.Text = personAddress;

                                p = table.Rows[rowIndex].Cells[0].AddParagraph();
                                p.Text = personPhones;

                                p = table.Rows[rowIndex].Cells[1].Paragraphs[0];
                                p.AppendText(staffName).CharacterFormat.Bold = true;
                                p = table.Rows[rowIndex].Cells[1].AddParagraph();
                                p.Text = staffDetails;

                                // The accommodation note overwrites the text of the cell's first
                                // paragraph.
                                if (person.TemporaryAccommodationsForDisasterVictims)
                                {
                                    p = table.Rows[rowIndex].Cells[2].Paragraphs[0];
                                    p.Text = _nwsDataObject.CongregationLanguageUI.TemporaryAccommodationsForDisasterVictims;
                                }

                                if (!string.IsNullOrWhiteSpace(person.NotesEmergency))
                                {
                                    // Notes go into a new paragraph when the cell already has one,
                                    // so any earlier text stays on its own line.
                                    if (table.Rows[rowIndex].Cells[2].Paragraphs.Count > 0)
                                    {
                                        p = table.Rows[rowIndex].Cells[2].AddParagraph();
                                    }
                                    else
                                    {
                                        p = table.Rows[rowIndex].Cells[2].Paragraphs[0];
                                    }
                                    p.Text = person.NotesEmergency;
                                }

                                // Each contact adds a bold name paragraph followed by a detail
                                // paragraph, appended after whatever the third cell already holds.
                                foreach (EmergencyContact ec in emergencyContactsList)
                                {
                                    if (table.Rows[rowIndex].Cells[2].Paragraphs.Count > 0)
                                    {
                                        p = table.Rows[rowIndex].Cells[2].AddParagraph();
                                    }
                                    else
                                    {
                                        p = table.Rows[rowIndex].Cells[2].Paragraphs[0];
                                    }
                                    p.AppendText(GetEmergencyContactName(ec, nameFormat)).CharacterFormat.Bold = true;

                                    p = table.Rows[rowIndex].Cells[2].AddParagraph();
                                    p.Text = GetEmergencyContactText(ec);
                                }
                            }
                            else
                            {
                                // Later persons get a new row, which lands at rowIndex because
                                // rows 0 to rowIndex-1 already exist. All of their content is
                                // added as new paragraphs.
                                table.AddRow(true);

                                table.Rows[rowIndex].Cells[0].AddParagraph().AppendText(personName).CharacterFormat.Bold = true;
                                table.Rows[rowIndex].Cells[0].AddParagraph().Text = personAddress;
                                table.Rows[rowIndex].Cells[0].AddParagraph().Text = personPhones;

                                table.Rows[rowIndex].Cells[1].AddParagraph().AppendText(staffName).CharacterFormat.Bold = true;
                                table.Rows[rowIndex].Cells[1].AddParagraph().Text = staffDetails;

                                if (person.TemporaryAccommodationsForDisasterVictims)
                                {
                                    table.Rows[rowIndex].Cells[2].AddParagraph().Text = _nwsDataObject.CongregationLanguageUI.TemporaryAccommodationsForDisasterVictims;
                                }

                                if (!string.IsNullOrWhiteSpace(person.NotesEmergency))
                                {
                                    table.Rows[rowIndex].Cells[2].AddParagraph().Text = person.NotesEmergency;
                                }

                                foreach (EmergencyContact ec in emergencyContactsList)
                                {
                                    table.Rows[rowIndex].Cells[2].AddParagraph().AppendText(GetEmergencyContactName(ec, nameFormat)).CharacterFormat.Bold = true;
                                    table.Rows[rowIndex].Cells[2].AddParagraph().Text = GetEmergencyContactText(ec);
                                }
                            }

                            rowIndex++;
                        }

                        // In individual mode a group's document is saved only when an overseer was
                        // found. Since the overseer is only looked up when separating by group,
                        // individual mode without separation saves no file. The name is the
                        // overseer ID, the group name and the report title, cleaned, plus the
                        // format's extension, and outputFile is overwritten with that path.
                        if (sendIndividually)
                        {
                            if (overseer != null)
                            {
                                var attName = HelperMethods.CleanFileName(overseer.ID + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.EmergencyContactList)
                                            + HelperMethods.GetAttachmentExtension(fileFormat);
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + attName;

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
                                    // Only page index 0 is rendered as a metafile image and then
                                    // written as PNG, so any further pages are not included in the
                                    // image output.
                                    var imgs = doc.SaveToImages(0, ImageType.Metafile);
                                    imgs.Save(outputFile, ImageFormat.Png);
                                }
                            }

                            // Closed even when nothing was saved, since the next group reloads the
                            // template.
                            doc.Close();
                        }

                        // Only groups that printed someone advance the section index, so empty
                        // groups leave no section behind.
                        sec++;
                    }
                }

                // The combined document is saved once, after all groups, to the path the caller
                // gave.
                if (!sendIndividually)
                {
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
                        var imgs = doc.SaveToImages(0, ImageType.Metafile);
                        imgs.Save(outputFile, ImageFormat.Png);
                    }

                    doc.Close();
                }

                return (true, attachments);
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, attachments);
            }
        }

        /// <summary>
        /// Builds a contact's bold heading as name followed by the relationship in parentheses.
        /// Congregation contacts take the name from GetPersonName in the chosen format, and
        /// external contacts use their stored Name. If a congregation contact's ID matches no one
        /// in PersonsListHere, the name part stays empty.
        /// </summary>
        private string GetEmergencyContactName(EmergencyContact emergencyContact, NameFormats nameFormat)
        {
            string result = "";

            if (emergencyContact.CongregationPersonID > 0)
            {
                var person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == emergencyContact.CongregationPersonID);
                if (person != null)
                {
                    result = _nwsDataObject.GetPersonName(person.PersonID, nameFormat, "", false) + " (" + emergencyContact.Relationship + ")";
                }
            }
            else
            {
                result = emergencyContact.Name + " (" + emergencyContact.Relationship + ")";
            }

            // An asterisk marks contacts the publisher has not informed, so "Name (Relationship)"
            // becomes "*Name (Relationship)". An unmatched congregation contact gives just "*".
            if (!emergencyContact.PublisherInformedEmergencyContact)
            {
                result = "*" + result;
            }

            return result;
        }

        /// <summary>
        /// Builds the detail text under a contact's heading. Congregation contacts show address,
        /// phones, email and the contact's notes. External contacts show mobile, home phone, email
        /// and notes, with no address. An unmatched congregation contact yields an empty string,
        /// and its notes are dropped too.
        /// </summary>
        private string GetEmergencyContactText(EmergencyContact emergencyContact)
        {
            string result = "";

            if (emergencyContact.CongregationPersonID > 0)
            {
                var congregationPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == emergencyContact.CongregationPersonID);

                if (congregationPerson != null)
                {
                    // A non-head family member with an address ID shows the address of their
                    // family's head from PersonsList. If no head exists, no address line is
                    // written, even when the member has an address of their own.
                    if (congregationPerson.AddressID > 0 && congregationPerson.FamilyID > 0 && !congregationPerson.FamilyHead)
                    {
                        var familyHead = _nwsDataObject.PersonsList.FirstOrDefault(x => x.FamilyHead && x.FamilyID == congregationPerson.FamilyID);
                        if (familyHead != null)
                        {
                            result += familyHead.Address + Environment.NewLine;
                        }
                    }
                    else if(congregationPerson.Address != "")
                    {
                        result += congregationPerson.Address + Environment.NewLine;
                    }

                    // Phones use the same abbreviation-plus-number-plus-space pattern as the
                    // person column, with email on its own line.
                    if (congregationPerson.PhoneHome != "")
                    {
                        result += _nwsDataObject.CongregationLanguageUI.HomePhoneAbbreviation + congregationPerson.PhoneHome + " ";
                    }

                    if (congregationPerson.PhoneMobile != "")
                    {
                        result += _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + congregationPerson.PhoneMobile + " ";
                    }

                    if (congregationPerson.PhoneWork != "")
                    {
                        result += _nwsDataObject.CongregationLanguageUI.WorkPhoneAbbreviation + congregationPerson.PhoneWork + " ";
                    }

                    if (congregationPerson.Email != "")
                    {
                        result += Environment.NewLine + congregationPerson.Email + " ";
                    }

                    if(emergencyContact.Notes != "")
                    {
                        result += Environment.NewLine + emergencyContact.Notes;
                    }
                }
            }
            else
            {
                // For external contacts mobile comes before home phone, the reverse of the
                // congregation branch.
                if (emergencyContact.Mobile != "")
                {
                    result += _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + emergencyContact.Mobile + " ";
                }

                if (emergencyContact.Phone != "")
                {
                    result += _nwsDataObject.CongregationLanguageUI.HomePhoneAbbreviation + emergencyContact.Phone + " ";
                }

                if (emergencyContact.Email != "")
                {
                    result += Environment.NewLine + emergencyContact.Email + " ";
                }

                if (emergencyContact.Notes != "")
                {
                    result += Environment.NewLine + emergencyContact.Notes;
                }
            }

            return result;
        }
    }
}
