/*
 * Builds a contact list report from a Word template with Spire.Doc. Persons are optionally split
 * by field service group and gathered into families, then written as name, address and contact
 * rows into the second table of each group's copy of the template. By default all groups share one
 * document, which grows by appending a fresh template copy for each group and is saved once at the
 * end. When each group is sent on its own, the template is instead reloaded, filled and saved per
 * group as an attachment named after that group's overseer. Progress goes to the shared data
 * object, and the IDs of the overseers found are returned with the success flag.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using Table = Spire.Doc.Table;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class PersonContactInformationPrinter
    {
        private NWSDataObject _nwsDataObject;

        public PersonContactInformationPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true with the collected overseer IDs when saving succeeds. On any exception it
        /// reports the error and returns false with whatever IDs were gathered before the failure.
        /// outputFile is used only when sendIndividually is false, because in that mode each
        /// group's file gets its own path.
        /// </summary>
        public (bool success, List<string> updatedPersonIDList) SaveSchedule(List<Person> persons, string filterText, bool separateByGroup, bool groupByFamily, bool sendIndividually,
            NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            List<string> updatedPersonIDList = new List<string>();
            try
            {
                _nwsDataObject.WaitingProgressPercent = 0;
                // Each person written to a table advances progress by this share, so 4 persons
                // give 25 each. With an empty list, the double division yields infinity instead of
                // throwing.
                double weight = 100.0 / persons.Count();

                var document = new Spire.Doc.Document();
                document.LoadFromFile(templateFilePath);

                var groupsToLoop = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = filterText } };
                if (separateByGroup)
                {
                    groupsToLoop = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
                }

                // emptyPage stays true until the first non-empty group loads the template.
                // documentSectionNumber is the index of the section that holds the current group's
                // template copy, and it advances once per written group.
                bool emptyPage = true;
                int documentSectionNumber = 0;
                foreach (var group in groupsToLoop)
                {
                    var groupPersons = new List<Person>();

                    Person appointedUser = null;
                    if (separateByGroup)
                    {
                        // The overseer is looked up in PersonsListHere rather than in the
                        // passed-in persons. It is recorded as congregation ID, a dash and person
                        // ID, even when the group then has no persons to print.
                        appointedUser = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (appointedUser != null)
                        {
                            updatedPersonIDList.Add(_nwsDataObject.Congregation.ID + "-" + appointedUser.ID);
                        }

                        groupPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        groupPersons = persons;
                    }

                    // Empty groups add no template copy and do not advance the section number.
                    if (groupPersons.Count == 0)
                        continue;

                    // addedPersons is the print order. With groupByFamily, a family head pulls in
                    // every group member of its family, ordered by date of birth, right after
                    // itself. Members without a family, or whose head is not in this group, stand
                    // alone. Example: family 7 has member Adams and head Brown. Adams is skipped
                    // when first reached, then Brown is added followed by Adams.
                    var addedPersons = new List<Person>();
                    foreach (var person in groupPersons.OrderBy(x => x.FullNameReverseComma))
                    {
                        if (!addedPersons.Any(x => x.ID == person.ID))
                        {
                            if (groupByFamily)
                            {
                                if (person.FamilyHead)
                                {
                                    addedPersons.Add(person);

                                    // FamilyID > 0 keeps a head with no family from collecting
                                    // other family-less persons. The head matches its own family
                                    // too but is already in the list.
                                    foreach (var familyPerson in groupPersons.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID).OrderBy(x => x.DOB))
                                    {
                                        if (!addedPersons.Any(x => x.ID == familyPerson.ID))
                                        {
                                            addedPersons.Add(familyPerson);
                                        }
                                    }
                                }
                                else if (person.FamilyID <= 0)
                                {
                                    addedPersons.Add(person);
                                }
                                else if (person.FamilyID > 0 && !groupPersons.Any(x => x.FamilyHead && x.FamilyID == person.FamilyID))
                                {
                                    addedPersons.Add(person);
                                }
                            }
                            else
                            {
                                addedPersons.Add(person);
                            }
                        }
                    }

                    // The first written group, or every group when sending individually, starts
                    // from a freshly loaded template in section 0. Later groups append another
                    // copy of the template to the same document.
                    if (emptyPage || sendIndividually)
                    {
                        document.LoadFromFile(templateFilePath);
                        documentSectionNumber = 0;
                        emptyPage = false;
                    }
                    else if (documentSectionNumber != 0)
                    {
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }


                    // Header tags are filled right after the current template copy is in place, so
                    // that copy receives this group's name under <FILTER>.
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PersonContactInformation);
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(document, "<FILTER>", group.Name);
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", 
                        _nwsDataObject.CongregationLanguageUI.PrintedBy + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.ProgramName + " " + 
                        DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                    // The first column is headed Family or Name depending on whether rows are
                    // grouped by family.
                    if (groupByFamily)
                    {
                        HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Family);
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                    }
                    HelperMethods.ReplaceDocumentText(document, "<ADDRESS>", _nwsDataObject.CongregationLanguageUI.Address);
                    HelperMethods.ReplaceDocumentText(document, "<CONTACT>", _nwsDataObject.CongregationLanguageUI.ContactDetails);

                    // Tables[1] is the second table of the current section. Row 1 is taken as the
                    // first data row, which the template already provides.
                    var table = document.Sections[documentSectionNumber].Tables[1] as Table;
                    int rowNumber = 1;
                    // These remember the previous row, so that consecutive members of one family
                    // can share it.
                    string lastFamilyHeadName = "";
                    Person lastPerson = null;
                    foreach (var person in addedPersons)
                    {
                        _nwsDataObject.WaitingProgressPercent += weight;
                        var name = "";

                        if (groupByFamily)
                        {
                            // In family mode the first column shows the family's name from
                            // FamiliesList. It falls back to the person's reversed name when no
                            // family record matches.
                            var headFamily = _nwsDataObject.FamiliesList.FirstOrDefault(x => x.ID > 0 && x.ID == person.FamilyID);
                            if (headFamily != null)
                            {
                                name = headFamily.Name;
                            }
                            else
                            {
                                name = person.FullNameReverseComma;
                            }
                        }
                        else
                        {
                            name = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                        }

                        string address = "";
                        // A member whose address is linked to the family shows the family head's
                        // address, or nothing if no head is found. Heads and unlinked persons show
                        // their own address.
                        if (person.LinkAddressToFamily && !person.FamilyHead)
                        {
                            var familyHead = _nwsDataObject.GetFamilyHead(person);
                            if (familyHead != null)
                            {
                                address = familyHead.Address;
                            }
                        }
                        else
                        {
                            address = person.Address;
                        }

                        // Coordinates go on their own line, in parentheses, below the address.
                        if (!string.IsNullOrWhiteSpace(person.Coordinates))
                        { address += Environment.NewLine + "(" + person.Coordinates + ")"; }

                        // Each phone is written as its abbreviation plus number with a trailing
                        // space. Emails go on a new line, and the second email is shown only when
                        // the first one exists, joined with " & ".
                        string contact = "";
                        if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                        { contact += _nwsDataObject.CongregationLanguageUI.MobilePhoneAbbreviation + person.PhoneMobile + " "; }
                        if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                        { contact += _nwsDataObject.CongregationLanguageUI.HomePhoneAbbreviation + person.PhoneHome + " "; }
                        if (!string.IsNullOrWhiteSpace(person.PhoneWork))
                        { contact += _nwsDataObject.CongregationLanguageUI.WorkPhoneAbbreviation + person.PhoneWork + " "; }
                        if (!string.IsNullOrWhiteSpace(person.Email))
                        {
                            contact += Environment.NewLine + person.Email;
                            if (!string.IsNullOrWhiteSpace(person.Email2))
                            {
                                contact += " & " + person.Email2;
                            }
                        }
                        if (groupByFamily)
                        {
                            // In family mode the individual's formatted name leads the contact
                            // block, because the first column holds only the family name.
                            contact = _nwsDataObject.GetPersonName(person.ID, nameFormat) + Environment.NewLine + contact;
                        }

                        // Trailing line breaks are removed. For example, a family member with no
                        // phone or email gives the name plus a newline, which is trimmed to just
                        // the name. Trailing spaces after phones are kept.
                        contact = contact.TrimEnd('\r', '\n');

                        // The first person fills the paragraphs already present in the template
                        // row.
                        if (person == addedPersons.FirstOrDefault())
                        {
                            table.Rows[rowNumber].Cells[0].Paragraphs[0].Text = name;
                            table.Rows[rowNumber].Cells[1].Paragraphs[0].Text = address;
                            table.Rows[rowNumber].Cells[2].Paragraphs[0].Text = contact;
                        }
                        else if (groupByFamily && lastFamilyHeadName == name && lastPerson != null && lastPerson.FamilyID == person.FamilyID)
                        {
                            table.Rows[rowNumber].Cells[2].AddParagraph().AppendText(contact);
                        }
                        else
                        {
                            // A new row is appended, the true argument asking Spire.Doc to copy
                            // formatting, and rowNumber then points at it.
                            table.AddRow(true);
                            rowNumber++;

                            table.Rows[rowNumber].Cells[0].AddParagraph().AppendText(name);
                            table.Rows[rowNumber].Cells[1].AddParagraph().AppendText(address);
                            table.Rows[rowNumber].Cells[2].AddParagraph().AppendText(contact);
                        }

                        // Cells are top-aligned so multi-line contact blocks line up with the name
                        // and address.
                        table.Rows[rowNumber].Cells[0].CellFormat.VerticalAlignment = VerticalAlignment.Top;
                        table.Rows[rowNumber].Cells[1].CellFormat.VerticalAlignment = VerticalAlignment.Top;
                        table.Rows[rowNumber].Cells[2].CellFormat.VerticalAlignment = VerticalAlignment.Top;

                        lastFamilyHeadName = name;
                        lastPerson = person;
                    }
                    
                    // When sending individually, the group's document is saved only if an overseer
                    // was found. It goes to the attachments folder under a name built from the
                    // overseer ID, group name and report title. The document is closed either way
                    // and reloaded for the next group.
                    if (sendIndividually)
                    {
                        if (appointedUser != null)
                        {
                            var fileName = HelperMethods.CleanFileName(appointedUser.ID + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.EmergencyContactList) + HelperMethods.GetAttachmentExtension(fileFormat);
                            outputFile = ProgramConstants.ATTACHMENTS_FOLDER + fileName;

                            if (fileFormat == ExportFormat.Word)
                            {
                                document.SaveToFile(outputFile, FileFormat.Docx);
                            }
                            else if (fileFormat == ExportFormat.PDF)
                            {
                                document.SaveToFile(outputFile, FileFormat.PDF);
                            }
                            else if (fileFormat == ExportFormat.XPS)
                            {
                                document.SaveToFile(outputFile, FileFormat.XPS);
                            }
                            else if (fileFormat == ExportFormat.Image)
                            {
                                // Image export renders only the first page, saved as PNG.
                                document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                            }
                        }
                        
                        document.Close();
                    }

                    documentSectionNumber++;
                }

                // Otherwise all groups, collected in one document, are saved once to outputFile
                // after the loop.
                if (!sendIndividually)
                {
                    if (fileFormat == ExportFormat.Word)
                    {
                        document.SaveToFile(outputFile, FileFormat.Docx);
                    }
                    else if (fileFormat == ExportFormat.PDF)
                    {
                        document.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ExportFormat.XPS)
                    {
                        document.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ExportFormat.Image)
                    {
                        document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                    }

                    document.Close();
                }

                return (true, updatedPersonIDList);
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, updatedPersonIDList);
            }
        }
    }
}
