/*
 * Builds the condensed emergency contact list from a Word template and saves it as Word, PDF, XPS
 * or a PNG image. ExportCondensedList orders the people, fills one copy of the template per group,
 * and writes one table row per person. FormatNameEntry and FormatContactDetails build the text for
 * each emergency contact. When a contact links to a congregation person, they take its name,
 * phones and address from that person's record. People, contacts, labels, addresses, settings and
 * localized strings are all read from the shared view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

internal sealed class EmergencyContactFormatter
{
    /// <summary>
    /// Source of the people, emergency contacts, congregation details, settings and localized text
    /// used throughout the export.
    /// </summary>
    private readonly CongregationDataViewModel _viewModel;

    public EmergencyContactFormatter(CongregationDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    /// <summary>
    /// One row per person in the first table of the template (a header row and one empty row):
    /// the person with address and phones, then the emergency contacts. The list is laid out as the
    /// full emergency contact list (one section per group when separating, families together).
    /// </summary>
    public bool ExportCondensedList(List<Person> persons, bool includeCoordinates, string filterText, NameFormat nameFormat, bool separateByGroup, bool groupByFamily, bool includeAddresses, bool showEmergencyNotes, bool showFirstEmergencyContactOnly, string templatePath, string outputPath, ExportFormat format)
    {
        try
        {
            var ui = _viewModel.CongregationLanguageUI;
            // Without separation, a single pseudo-group stands in for everyone. Its ID is never
            // used for filtering. Only its Name matters, since it fills the <FILTER> placeholder.
            var groups = separateByGroup ? _viewModel.FieldServiceGroupsListWithUnassigned : new List<FieldServiceGroup> { new FieldServiceGroup { ID = -100, Name = filterText } };
            // Looked up once, and the same details go into every section's header. When no person
            // matches, the two coordinator placeholders become empty.
            var cobe = _viewModel.PersonsListHere.FirstOrDefault(IsCobePerson);
            var document = new Document();
            int section = 0;
            foreach (var group in groups)
            {
                // When not separating, the caller's list is used as given, in the caller's order.
                var groupPersons = separateByGroup ? persons.Where(p => p.FieldServiceGroupID == group.ID).OrderBy(p => p.FullNameReverse).ToList() : persons;
                if (groupPersons.Count == 0) continue;
                var listed = new List<Person>();
                // With family grouping, a member whose family head is also in this group is
                // skipped here. The member is then added right after that head. A member whose
                // head is absent is listed on its own.
                foreach (var person in groupPersons.Where(p => !groupByFamily || p.FamilyID <= 0 || p.FamilyHead || !groupPersons.Any(h => h.FamilyHead && h.FamilyID == p.FamilyID)))
                {
                    // A person already added as a family member of an earlier head is not listed
                    // twice.
                    if (listed.Contains(person)) continue;
                    listed.Add(person);
                    if (groupByFamily && person.FamilyHead && person.FamilyID > 0)
                        listed.AddRange(groupPersons.Where(p => p.FamilyID == person.FamilyID && !listed.Contains(p)).OrderBy(p => p.DOB));
                }

                // The first listed group loads the template, and later groups append another copy.
                // Groups with nobody to list are skipped before this point, so section stays equal
                // to the index of the newly added section when the template has one section.
                if (section == 0) document.LoadFromFile(templatePath);
                else document.InsertTextFromFile(templatePath, FileFormat.Docx);
                // Replacement runs over the whole document. Earlier sections were already filled,
                // so only the copy just appended still holds these placeholders.
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", ui.EmergencyContactListCondensed);
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _viewModel.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<FILTER>", group.Name);
                HelperMethods.ReplaceDocumentText(document, "<CIRCUIT_OVERSEER>", ui.CircuitOverseer);
                HelperMethods.ReplaceDocumentText(document, "<CO_NAME>", _viewModel.Congregation.CircuitOverseerName);
                HelperMethods.ReplaceDocumentText(document, "<CO_DETAILS>", ui.MobilePhoneAbbreviation + _viewModel.Congregation.CircuitOverseerPhone + " " + ui.EmailAbbreviation + _viewModel.Congregation.CircuitOverseerEmail);
                HelperMethods.ReplaceDocumentText(document, "<COBE>", ui.CoordinatorOfBodyOfEldersAbbreviation);
                HelperMethods.ReplaceDocumentText(document, "<COBE_NAME>", cobe != null ? cobe.DisplayName : string.Empty);
                HelperMethods.ReplaceDocumentText(document, "<COBE_DETAILS>", cobe != null ? ui.MobilePhoneAbbreviation + cobe.PhoneMobile + " " + ui.EmailAbbreviation + cobe.Email : string.Empty);
                HelperMethods.ReplaceDocumentText(document, "<PUBLISHER>", ui.Publisher);
                HelperMethods.ReplaceDocumentText(document, "<EMERGENCY>", ui.Emergency);
                // The print timestamp uses the short date format from the settings.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", ui.Printed + " " + DateTime.Now.ToString(_viewModel.Settings.ShortDateFormat));

                // The people table is the first table of the section just added.
                Table table = document.Sections[section].Tables[0] as Table;
                // Row 0 is the template's header, and row 1 is its empty row, which the first
                // person fills.
                int row = 1;
                foreach (var person in listed)
                {
                    // Rows after the first are added, so their cells need new paragraphs, while
                    // row 1 reuses the template's existing paragraph.
                    if (row > 1) table.AddRow(true);
                    var cells = table.Rows[row].Cells;
                    (row == 1 ? cells[0].Paragraphs[0] : cells[0].AddParagraph()).AppendText(_viewModel.GetPersonLabel(person.ID, nameFormat, false)).CharacterFormat.Bold = true;
                    var address = _viewModel.GetPersonAddress(person);
                    if (includeAddresses && !string.IsNullOrWhiteSpace(address)) cells[0].AddParagraph().Text = address;
                    (var lat, var lon) = _viewModel.GetPersonCoordinates(person);
                    // A zero latitude or longitude counts as missing. Invariant culture keeps a
                    // dot as the decimal mark, as in "51.5, -0.12".
                    if (includeCoordinates && lat != null && lat != 0 && lon != null && lon != 0)
                        cells[0].AddParagraph().Text = Convert.ToString(lat.Value, System.Globalization.CultureInfo.InvariantCulture) + ", " + Convert.ToString(lon.Value, System.Globalization.CultureInfo.InvariantCulture);
                    // Each phone is prefixed by its localized abbreviation, and the email goes
                    // last. For example, a home number and an email give "<home abbreviation>555
                    // a@b", and with nothing set no paragraph is added.
                    var phones = string.Empty;
                    if (!string.IsNullOrWhiteSpace(person.PhoneHome)) phones += ui.HomePhoneAbbreviation + person.PhoneHome + " ";
                    if (!string.IsNullOrWhiteSpace(person.PhoneMobile)) phones += ui.MobilePhoneAbbreviation + person.PhoneMobile + " ";
                    if (!string.IsNullOrWhiteSpace(person.PhoneWork)) phones += ui.WorkPhoneAbbreviation + person.PhoneWork + " ";
                    if (!string.IsNullOrWhiteSpace(person.Email)) phones += person.Email;
                    if (phones.Trim() != string.Empty) cells[0].AddParagraph().Text = phones.Trim();

                    // Contacts follow their Order value. With the first-only option, Take(1) keeps
                    // just the lowest.
                    var contacts = _viewModel.EmergencyContactsList.Where(c => c.PersonID == person.ID).OrderBy(c => c.Order).Take(showFirstEmergencyContactOnly ? 1 : int.MaxValue).ToList();
                    // Only in row 1 does the contact cell already hold an empty paragraph that the
                    // first line must reuse.
                    bool firstLine = row == 1;
                    foreach (var contact in contacts)
                    {
                        (firstLine ? cells[1].Paragraphs[0] : cells[1].AddParagraph()).AppendText(FormatNameEntry(contact, nameFormat)).CharacterFormat.Bold = true;
                        firstLine = false;
                        cells[1].AddParagraph().Text = FormatContactDetails(contact, includeAddresses);
                    }
                    // Without contacts in row 1, the note fills the template paragraph. Otherwise
                    // it goes in a new paragraph below the contacts.
                    if (showEmergencyNotes && !string.IsNullOrWhiteSpace(person.NotesEmergency))
                        (firstLine ? cells[1].Paragraphs[0] : cells[1].AddParagraph()).Text = person.NotesEmergency;
                    row++;
                }
                section++;
            }

            // A format other than these four saves nothing, yet the method still returns true.
            if (format == ExportFormat.Word) document.SaveToFile(outputPath, FileFormat.Docx);
            else if (format == ExportFormat.PDF) document.SaveToFile(outputPath, FileFormat.PDF);
            else if (format == ExportFormat.XPS) document.SaveToFile(outputPath, FileFormat.XPS);
            else if (format == ExportFormat.Image) document.SaveToImages(0, ImageType.Bitmap).Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Any failure while loading, filling or saving is reported through the program UI, and
            // the caller sees false.
            HelperMethods.ReportException(ex, _viewModel.ProgramUI);
            return false;
        }
    }

    private string FormatNameEntry(EmergencyContact ec, NameFormat nameFormat)
    {
        // A nonzero CongregationPersonID means the contact is linked to a congregation person, so
        // the name comes from that person's label and not from the stored Name.
        if (ec.CongregationPersonID != 0)
        {
            // The lookup uses MatchesPersonIDOrID rather than a plain ID comparison.
            var p = _viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(ec.CongregationPersonID));
            if (p != null)
            {
                var name = _viewModel.GetPersonLabel(p.ID, nameFormat, false);
                return name + StringResolver.GetString(-280916585) + ec.Relationship + StringResolver.GetString(-280914433);
            }
        }
        else // This else (meaning a 'name' needs to be used instead of the 'person ID') is added as a fail safe for times when a CPE entered a name instead of selecting from the "Choose from Persons in [Colloquial Congregation]" text box.
        {
            return ec.Name + StringResolver.GetString(-280916585) + ec.Relationship + StringResolver.GetString(-280914433);
        }

        // Reached only when a linked ID matches nobody in PersonsListHere, which leaves the
        // contact's name line blank.
        return string.Empty;
    }

    private string FormatContactDetails(EmergencyContact ec, bool includeAddress)
    {
        // Each appended part ends with the same separator string, so parts run together in one
        // line.
        var theEntryAdditional = string.Empty;
        if (ec.CongregationPersonID != 0)
        {
            var p = _viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(ec.CongregationPersonID));

            if (p != null)
            {
                var address = _viewModel.GetPersonAddress(p);
                if (includeAddress && !string.IsNullOrWhiteSpace(address))
                {
                    // Line breaks in the address are turned into spaces, keeping the whole address
                    // in the single details paragraph.
                    theEntryAdditional += address.Replace(StringResolver.GetString(-280985159), StringResolver.GetString(-280913476)).Replace('\r', ' ').Replace('\n', ' ') + StringResolver.GetString(-280916088);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneMobile))
                {
                    // For linked persons the number comes before its abbreviation, which is the
                    // reverse of the unlinked branch below.
                    theEntryAdditional += p.PhoneMobile + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneHome))
                {
                    theEntryAdditional += p.PhoneHome + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.HomePhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneWork))
                {
                    theEntryAdditional += p.PhoneWork + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.WorkPhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.Email))
                {
                    theEntryAdditional += p.Email + StringResolver.GetString(-280913476);
                }
            }
        }
        else
        {
            // Unlinked contacts have only mobile, phone and email fields. Here the abbreviation
            // precedes the number, and the stored phone is labelled as a home phone.
            if (!string.IsNullOrWhiteSpace(ec.Mobile)) { theEntryAdditional += _viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + ec.Mobile + StringResolver.GetString(-280913476); }
            if (!string.IsNullOrWhiteSpace(ec.Phone)) { theEntryAdditional += _viewModel.CongregationLanguageUI.HomePhoneAbbreviation + ec.Phone + StringResolver.GetString(-280913476); }
            if (!string.IsNullOrWhiteSpace(ec.Email)) { theEntryAdditional += ec.Email + StringResolver.GetString(-280913476); }
        }

        // Empty when nothing is set, or when a linked ID matches no person.
        return theEntryAdditional;
    }

    private bool IsCobePerson(Person p)
    {
        // Uses the same ID matching as the contact lookups, so the coordinator is found however
        // the congregation stores the ID.
        return p.MatchesPersonIDOrID(_viewModel.Congregation.COBEPersonID);
    }
}
