/*
 * Fills a Word template once per person with localized labels and that person's details, and saves
 * the result as Word, PDF, HTML or a PNG image. The first person loads the template, and each
 * later person appends another copy of it to the same document. Every replacement scans the whole
 * document, so each fill step also clears its own unfilled placeholder. Otherwise a blank token
 * left in one copy would be filled with the next person's data. Text blocks such as emergency
 * contacts, relatives and spiritual notes are built by three private helpers. Labels, lists, date
 * format and the progress value all come from the shared view model passed to the constructor.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using Spire.Doc.Documents;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows;
using Spire.Doc;
using Spire.Doc.Fields;

/// <summary>
/// Stateless between calls apart from the view model reference, so one instance can run several
/// exports in turn on the same thread.
/// </summary>
internal sealed class PersonDocumentExporter
{
    /// <summary>
    /// Source of every localized label, the person, family and emergency-contact lists, the date
    /// format and the progress value shown while waiting.
    /// </summary>
    private readonly CongregationDataViewModel _mainWindow;
    /// <summary>
    /// Matches any placeholder still left after filling, written as three tildes, a word, optional
    /// dots, hyphens or word characters, then three tildes. Only this pattern is wiped; braced
    /// placeholders that got no value stay in the text unless they are cleared where they are
    /// filled or the template pairs them with this form.
    /// </summary>
    readonly Regex regexToRemoveEmptyPlaceholders = new Regex(@"\~{3}\w+[.\-\w]*\~{3}");

    /// <summary>
    /// Only stores the view model; no template or document is touched until ExportPersons runs.
    /// </summary>
    public PersonDocumentExporter(CongregationDataViewModel mainWindowIn) { _mainWindow = mainWindowIn; }

    /// <summary>
    /// Builds one document holding a filled template copy per person, in list order, and writes it
    /// to exportFile in the chosen format. The spiritual and task sections are filled only when
    /// their flags are set. Any exception is reported through the view model and turned into a
    /// false return; true means the loop and save finished.
    /// </summary>
    public bool ExportPersons(List<Person> list, bool incspiritual, bool inctasks, NameFormat nameFormat, string templateFile, string exportFile, ExportFormat exportAs)
    {
        // The whole export, including the save, sits inside one try, so a bad template path or an
        // unwritable export file ends in the catch below.
        try
        {
            // Progress restarts at zero on each call and is raised once per person.
            _mainWindow.WaitingProgressPercent = 0;
            // Equal share per person, for example four persons give 25 each, so progress reaches
            // 100 at the start of the last person's pass.
            var progressPerPerson = 100.0 / list.Count();
            var document = new Spire.Doc.Document();
            int i = 0;
            // i counts completed persons and picks between loading the template and appending to
            // it.
            foreach (var person in list)
            {
                // Progress is raised before the person is filled, not after.
                _mainWindow.WaitingProgressPercent += progressPerPerson;
                // The first pass replaces the empty document created above with one loaded from
                // the template. With an empty list that empty document is the one saved.
                if (i == 0)
                {
                    document = new Spire.Doc.Document();
                    document.LoadFromFile(templateFile);
                }
                else
                {
                    // Later passes add another template copy to the same document. Placeholders
                    // already filled in earlier copies no longer match, so the replacements below
                    // only reach the new copy.
                    document.InsertTextFromFile(templateFile, FileFormat.Docx);
                }
                // Header tokens: the localized title, the congregation name, and a printed-by line
                // with program name and today's date in the configured short format.
                HelperMethods.ReplaceDocumentText(document, "PersonDetailedInformationH", _mainWindow.CongregationLanguageUI.PersonDetailedInformation);
                HelperMethods.ReplaceDocumentText(document, "PersonDetailedInformationHReplaced", _mainWindow.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "PersonDetailedInformationHPrinted", _mainWindow.CongregationLanguageUI.PrintedBy + _mainWindow.CongregationLanguageUI.SPACECHAR + _mainWindow.CongregationLanguageUI.ProgramName + " " + DateTime.Now.ToString(_mainWindow.Settings.ShortDateFormat));

                // Plain label words in the template are swapped for their localized text; these
                // are fixed headings, not person data.
                HelperMethods.ReplaceDocumentText(document, "INFORMATION", _mainWindow.CongregationLanguageUI.Information);
                HelperMethods.ReplaceDocumentText(document, "Name", _mainWindow.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, "Address", _mainWindow.CongregationLanguageUI.Address);
                HelperMethods.ReplaceDocumentText(document, "Email", _mainWindow.CongregationLanguageUI.Email);
                HelperMethods.ReplaceDocumentText(document, "Gender", _mainWindow.CongregationLanguageUI.Gender);
                HelperMethods.ReplaceDocumentText(document, "Notes", _mainWindow.CongregationLanguageUI.Notes);
                HelperMethods.ReplaceDocumentText(document, "Family", _mainWindow.CongregationLanguageUI.Family);
                HelperMethods.ReplaceDocumentText(document, "Phone", _mainWindow.CongregationLanguageUI.Phone);
                HelperMethods.ReplaceDocumentText(document, "DateOfBirth", _mainWindow.CongregationLanguageUI.DateOfBirth);
                HelperMethods.ReplaceDocumentText(document, "Other", _mainWindow.CongregationLanguageUI.Other);
                HelperMethods.ReplaceDocumentText(document, "BelievingFamilyMembers", _mainWindow.CongregationLanguageUI.BelievingFamilyMembers);
                HelperMethods.ReplaceDocumentText(document, "EmergencyContacts", _mainWindow.CongregationLanguageUI.EmergencyContacts);

                // Spiritual headings are localized only when that section is kept; otherwise its
                // table is removed below.
                if (incspiritual)
                {
                    HelperMethods.ReplaceDocumentText(document, "Spiritual", _mainWindow.CongregationLanguageUI.Spiritual);
                    HelperMethods.ReplaceDocumentText(document, "Group", _mainWindow.CongregationLanguageUI.Group);
                    HelperMethods.ReplaceDocumentText(document, "Privilege", _mainWindow.CongregationLanguageUI.Privilege);
                    HelperMethods.ReplaceDocumentText(document, "DateImmersed", _mainWindow.CongregationLanguageUI.DateImmersed);
                    HelperMethods.ReplaceDocumentText(document, "DateFirstStartedPreaching", _mainWindow.CongregationLanguageUI.DateFirstStartedPreaching);
                    HelperMethods.ReplaceDocumentText(document, "LastVisited", _mainWindow.CongregationLanguageUI.LastVisited);
                    HelperMethods.ReplaceDocumentText(document, "Pioneer", _mainWindow.CongregationLanguageUI.Pioneer);
                    HelperMethods.ReplaceDocumentText(document, "Active", _mainWindow.CongregationLanguageUI.Active);
                    HelperMethods.ReplaceDocumentText(document, "CLMStudent", _mainWindow.CongregationLanguageUI.CLMStudent);
                    HelperMethods.ReplaceDocumentText(document, "Anointed", _mainWindow.CongregationLanguageUI.Anointed);
                    // The template's second Other heading is given the same localized Other label.
                    HelperMethods.ReplaceDocumentText(document, "Other2", _mainWindow.CongregationLanguageUI.Other);
                    HelperMethods.ReplaceDocumentText(document, "SpiritualNotes", _mainWindow.CongregationLanguageUI.SpiritualNotes);
                }
                else
                {
                    // Without spiritual data, the fifth table (index 4) of the last section is
                    // dropped if it exists. This must happen before the relatives table at index 2
                    // is removed further down, because that removal would shift index 4 onto a
                    // different table.
                    var lastSection = document.Sections[document.Sections.Count - 1];
                    if (lastSection.Tables.Count > 4) { lastSection.Tables.RemoveAt(4); }
                }

                // Task headings are localized only when tasks are exported; their value
                // placeholders are filled near the end of the loop.
                if (inctasks)
                {
                    // Each task heading token gets its localized label; the matching value tokens
                    // are built from the person's flags further down.
                    HelperMethods.ReplaceDocumentText(document, "Assign", _mainWindow.CongregationLanguageUI.Assign);
                    HelperMethods.ReplaceDocumentText(document, "TreasuresFromGodsWord", _mainWindow.CongregationLanguageUI.TreasuresFromGodsWord);
                    HelperMethods.ReplaceDocumentText(document, "ApplyYourselfToTheFieldMinistry", _mainWindow.CongregationLanguageUI.ApplyYourselfToTheFieldMinistry);
                    HelperMethods.ReplaceDocumentText(document, "LivingAsChristians", _mainWindow.CongregationLanguageUI.LivingAsChristians);
                    HelperMethods.ReplaceDocumentText(document, "FieldService", _mainWindow.CongregationLanguageUI.FieldService);
                    HelperMethods.ReplaceDocumentText(document, "PublicTalks", _mainWindow.CongregationLanguageUI.PublicTalks);
                    HelperMethods.ReplaceDocumentText(document, "Duties", _mainWindow.CongregationLanguageUI.Duties);
                }

                //Replace person's name label.
                document.Replace("{1MyImageHere1}", _mainWindow.GetPersonLabel(person.ID, nameFormat, false), true, true);
                // The address is fetched once here and used below for the token named
                // {FullName_I15I}.
                var address = _mainWindow.GetPersonAddress(person);

                //Replace family name.
                if (person.FamilyID > 0)
                {
                    // The family is looked up by the person's FamilyID; a family with no name
                    // leaves the token to be cleared.
                    var family = _mainWindow.FamiliesList.FirstOrDefault(a => a.ID == person.FamilyID && a.ID > 0);
                    if (!string.IsNullOrEmpty(family?.Name))
                    {
                        var fname = family.Name;
                        // A family head gets the localized marker appended, for example a family
                        // named X becomes "X (Family head)".
                        if (person.FamilyHead) { fname += " (" + _mainWindow.CongregationLanguageUI.FamilyHead + ")"; }
                        if (!string.IsNullOrWhiteSpace(fname)) { HelperMethods.ReplaceDocumentText(document, "{Family_I01I}", fname); }
                    }
                }
                // Clears the token when no family name was written, so it cannot pick up the next
                // person's family in the next appended copy.
                HelperMethods.ReplaceDocumentText(document, "{Family_I01I}", string.Empty);

                //Replace person's address.
                if (!string.IsNullOrEmpty(address))
                {
                    // The address goes into the token named {FullName_I15I}; the following call
                    // empties it when there is no address.
                    HelperMethods.ReplaceDocumentText(document, "{FullName_I15I}", address);
                }
                HelperMethods.ReplaceDocumentText(document, "{FullName_I15I}", string.Empty);

                //Replace person's email address.
                var eb = person.Email;
                // A second email is joined with " | ", for example "a@x | b@x". The joined value
                // is written only if it is not blank.
                if (!string.IsNullOrWhiteSpace(person.Email2))
                {
                    eb = eb + " | " + person.Email2;
                }
                if (!string.IsNullOrWhiteSpace(eb))
                {
                    HelperMethods.ReplaceDocumentText(document, "{Email_I16I}", eb);
                }
                HelperMethods.ReplaceDocumentText(document, "{Email_I16I}", string.Empty);

                //Replace person's phone numbers.
                var phoneStringBuilder = string.Empty;
                // One labelled line per phone number set, in home, mobile, work order. For example
                // home and mobile give "Home: 1" and "Mobile: 2" on separate lines.
                if (person.PhoneHome != string.Empty)
                {
                    phoneStringBuilder += _mainWindow.CongregationLanguageUI.Home + ": " + person.PhoneHome + Environment.NewLine;
                }
                if (person.PhoneMobile != string.Empty)
                {
                    phoneStringBuilder += _mainWindow.CongregationLanguageUI.Mobile + ": " + person.PhoneMobile + Environment.NewLine;
                }
                if (person.PhoneWork != string.Empty)
                {
                    phoneStringBuilder += _mainWindow.CongregationLanguageUI.Work + ": " + person.PhoneWork;
                }
                if (!string.IsNullOrWhiteSpace(phoneStringBuilder))
                {
                    HelperMethods.ReplaceDocumentText(document, "{PhoneHome_I22I}", phoneStringBuilder);
                }
                HelperMethods.ReplaceDocumentText(document, "{PhoneHome_I22I}", string.Empty);

                // A missing date of birth writes an empty string.
                HelperMethods.ReplaceDocumentText(document, "{DateOfBirth_I61I}", person.DOB?.ToString(_mainWindow.Settings.ShortDateFormat) ?? string.Empty);
                // Any gender other than Female is shown with the Male label.
                HelperMethods.ReplaceDocumentText(document, "{Gender_I62I}", person.Gender == Gender.Female ? _mainWindow.CongregationLanguageUI.Female : _mainWindow.CongregationLanguageUI.Male);

                // Elderly/infirm wins over child, so a person flagged as both shows only the
                // elderly/infirm label.
                var da = string.Empty;
                if (person.ElderlyInfirm) { da += _mainWindow.CongregationLanguageUI.ElderlyInfirm; }
                else if (person.Child) { da += _mainWindow.CongregationLanguageUI.Child; }
                // The congregation's custom information label is added on its own line after any
                // earlier text, or alone when nothing came before.
                if (person.CustomInformation1 && da == string.Empty) { da += _mainWindow.Congregation.CustomPersonInformation1; }
                else if (person.CustomInformation1) { da = da + Environment.NewLine + _mainWindow.Congregation.CustomPersonInformation1; }
                // Written even when empty, which also clears the token.
                HelperMethods.ReplaceDocumentText(document, "{Other_I55I}", da);
                // Notes are written only when not blank; the next call clears the token otherwise.
                if (!string.IsNullOrWhiteSpace(person.Notes))
                {
                    HelperMethods.ReplaceDocumentText(document, "{Notes_I65I}", person.Notes);
                }
                HelperMethods.ReplaceDocumentText(document, "{Notes_I65I}", string.Empty);

                // Table indices here count within the last section, where the copy being filled is
                // looked for; the relatives table is taken as index 2.
                var lastSec = document.Sections[document.Sections.Count - 1];
                // relTable is captured before any relatives are written so its rows can be trimmed
                // afterwards; it is null when the section has fewer than three tables.
                var relTable = lastSec.Tables.Count > 2 ? lastSec.Tables[2] as Table : null;

                // Relatives are every other person in the full person list who shares this
                // person's positive FamilyID, not only persons in the export list.
                var pep = _mainWindow.PersonsList.Where(a => a.FamilyID > 0 && a.FamilyID == person.FamilyID && a.ID != person.ID).ToList();
                // Relatives fill numbered tokens from 1 upward, for example three relatives fill
                // {Relative_I01_1I} to {Relative_I01_3I}.
                for (int si = 0; si < pep.Count; si++)
                {
                    // Each relative's block comes from GetPersonRelative: name, birth date, phones
                    // and email on separate lines.
                    HelperMethods.ReplaceDocumentText(document, "{Relative_I01_" + (si + 1).ToString() + "I}",
                       GetPersonRelative(pep[si]));
                }
                // Any numbered relative slot the template has beyond the relative count is emptied
                // here, before the next copy is appended.
                document.Replace(new Regex(@"\{Relative_I01_\d+I\}"), string.Empty);

                // With no relatives the whole relatives table goes. With one to three, the row at
                // index 1 is removed if the table has more than one row. With four or more, all
                // rows stay.
                if ((pep.Count == 0) && (lastSec.Tables.Count > 2))
                {
                    lastSec.Tables.RemoveAt(2);
                }
                else if ((relTable != null) && (pep.Count < 4) && (relTable.Rows.Count > 1))
                {
                    // Removes the second row of the relatives table.
                    relTable.Rows.RemoveAt(1);
                }

                // Matching uses the person's own MatchesPersonIDOrID against each contact's
                // PersonID. Only the first three matches, in list order, reach the template.
                var contactsForPerson = _mainWindow.EmergencyContactsList.Where(a => person.MatchesPersonIDOrID(a.PersonID)).ToList();
                // Contact n fills {EmergencyContact_I0nI} with its text block and
                // {EmergencyContactTime_I0n_01I} with a last-checked line.
                if (contactsForPerson.Count > 0)
                {
                    // The last-checked line is the localized prefix plus the timestamp date.
                    var sl = _mainWindow.CongregationLanguageUI.LastCheckedUpdated + " ";
                    // DateTime.MinValue marks a missing timestamp and is shown as the localized
                    // Unknown label.
                    if (contactsForPerson[0].TimestampDate != DateTime.MinValue)
                    {
                        sl += contactsForPerson[0].TimestampDate.ToString(_mainWindow.Settings.ShortDateFormat);
                    }
                    else { sl += _mainWindow.CongregationLanguageUI.Unknown; }
                    // The contact text comes from GetPersonEmergency, which may pull details from
                    // a linked congregation person.
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContact_I01I}", GetPersonEmergency(contactsForPerson[0]));
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContactTime_I01_01I}", sl);
                }
                // The second and third contacts repeat the same steps with their own numbered
                // tokens.
                if (contactsForPerson.Count > 1)
                {
                    var sl1 = _mainWindow.CongregationLanguageUI.LastCheckedUpdated + " ";
                    if (contactsForPerson[1].TimestampDate != DateTime.MinValue)
                    {
                        sl1 += contactsForPerson[1].TimestampDate.ToString(_mainWindow.Settings.ShortDateFormat);
                    }
                    else { sl1 += _mainWindow.CongregationLanguageUI.Unknown; }
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContact_I02I}", GetPersonEmergency(contactsForPerson[1]));
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContactTime_I02_01I}", sl1);
                }
                // A fourth or later matching contact is never written.
                if (contactsForPerson.Count > 2)
                {
                    var sl2 = _mainWindow.CongregationLanguageUI.LastCheckedUpdated + " ";
                    if (contactsForPerson[2].TimestampDate != DateTime.MinValue)
                    {
                        sl2 += contactsForPerson[2].TimestampDate.ToString(_mainWindow.Settings.ShortDateFormat);
                    }
                    else { sl2 += _mainWindow.CongregationLanguageUI.Unknown; }
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContact_I03I}", GetPersonEmergency(contactsForPerson[2]));
                    HelperMethods.ReplaceDocumentText(document, "{EmergencyContactTime_I03_01I}", sl2);
                }
                // Clears every emergency contact and time token left unfilled, for example slots 2
                // and 3 when the person has one contact.
                document.Replace(new Regex(@"\{EmergencyContact(Time)?_I\d+(_\d+)?I\}"), string.Empty);

                // Spiritual values are filled only when requested; with the flag off their table
                // was already removed above.
                if (incspiritual)
                {
                    // Group name, with a role suffix for overseers and assistants.
                    var dx = _mainWindow.GetFieldServiceGroupName(person.FieldServiceGroupID);
                    // An overseer shows "(Overseer)" only if the privilege is E; any other
                    // privilege shows "(Servant)".
                    if (person.GroupResponsibility == GroupResponsibilities.Overseer)
                    {
                        // Both role labels are appended in parentheses after the group name.
                        if (person.Privilege == Privilege.E) { dx += " (" + _mainWindow.CongregationLanguageUI.Overseer + ")"; }
                        else { dx += " (" + _mainWindow.CongregationLanguageUI.Servant + ")"; }
                    }
                    else if (person.GroupResponsibility == GroupResponsibilities.Assistant)
                    {
                        dx += " (" + _mainWindow.CongregationLanguageUI.Assistant + ")";
                    }
                    // Written even when the group name is empty.
                    HelperMethods.ReplaceDocumentText(document, "{NSORLevel_I33I}", dx);

                    // Each privilege value maps to one label; any value not listed, including none
                    // set, shows the None label.
                    var dy = string.Empty;
                    // The chain checks E, then MS, then PUB, then UBP.
                    if (person.Privilege == Privilege.E)
                    {
                        dy = _mainWindow.CongregationLanguageUI.Elder;
                    }
                    else if (person.Privilege == Privilege.MS)
                    {
                        dy = _mainWindow.CongregationLanguageUI.MinisterialServant;
                    }
                    else if (person.Privilege == Privilege.PUB)
                    {
                        dy = _mainWindow.CongregationLanguageUI.Publisher;
                    }
                    else if (person.Privilege == Privilege.UBP)
                    {
                        dy = _mainWindow.CongregationLanguageUI.UnbaptizedPublisher;
                    }
                    else
                    {
                        dy = _mainWindow.CongregationLanguageUI.None;
                    }
                    // Nullable dates below write an empty string when unset.
                    HelperMethods.ReplaceDocumentText(document, "{Privilege_I36I}", dy);
                    // Baptism, first preaching month and last visit all use the configured short
                    // date format.
                    HelperMethods.ReplaceDocumentText(document, "{DateImmersed_I37I}", person.DateOfBaptism?.ToString(_mainWindow.Settings.ShortDateFormat) ?? string.Empty);
                    HelperMethods.ReplaceDocumentText(document, "{DateFirstStartedPreach_I38I}", person.DateOfFirstMonth?.ToString(_mainWindow.Settings.ShortDateFormat) ?? string.Empty);
                    HelperMethods.ReplaceDocumentText(document, "{DateLastVisited_I39I}", person.DateLastVisited?.ToString(_mainWindow.Settings.ShortDateFormat) ?? string.Empty);

                    // The pioneer type label comes first; a status of No shows the No label.
                    var de = string.Empty;
                    // Only special, regular and auxiliary pioneers get their own labels.
                    if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer) { de += _mainWindow.CongregationLanguageUI.SpecialPioneer; }
                    else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer) { de += _mainWindow.CongregationLanguageUI.RegularPioneer; }
                    else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer) { de += _mainWindow.CongregationLanguageUI.AuxiliaryPioneer; }
                    else { de += _mainWindow.CongregationLanguageUI.No; }
                    // The two dates are added on their own lines only for a pioneer status other
                    // than No and only when each date is set.
                    if ((person.PioneerStatus != PioneerStatusTypes.No) && (person.DateOfRP != null))
                    {
                        de += Environment.NewLine + _mainWindow.CongregationLanguageUI.Date + ": " + person.DateOfRP.Value.ToString(_mainWindow.Settings.ShortDateFormat);
                    }
                    if ((person.PioneerStatus != PioneerStatusTypes.No) && (person.DateOfPioneerSchool != null))
                    {
                        de += Environment.NewLine + _mainWindow.CongregationLanguageUI.LastPioneerSchool + ": " + person.DateOfPioneerSchool.Value.ToString(_mainWindow.Settings.ShortDateFormat);
                    }
                    // The pioneer text is written as built, with or without its date lines.
                    HelperMethods.ReplaceDocumentText(document, "{Pio_Status_I40I}", de);

                    // Inactive replaces the whole text; active adds regularity, for example
                    // "Active | Regular".
                    var df = _mainWindow.CongregationLanguageUI.Active;
                    // The Regular flag is consulted only for active persons.
                    if (!person.Active) { df = _mainWindow.CongregationLanguageUI.Inactive; }
                    else if (person.Regular) { df += " | " + _mainWindow.CongregationLanguageUI.Regular; }
                    else { df += " | " + _mainWindow.CongregationLanguageUI.Irregular; }
                    // Always written, so the token is always filled.
                    HelperMethods.ReplaceDocumentText(document, "{Active_Irregular_I43I}", df);

                    // Student text is "Yes" plus a school scope, or "No".
                    var dg = string.Empty;
                    // AllowedHall 0, 1 and 2 add the all schools, main only or auxiliary only
                    // suffix. Any other value adds no suffix.
                    if (person.CLMStudent)
                    {
                        dg = _mainWindow.CongregationLanguageUI.Yes;
                        if (person.AllowedHall == 0) { dg += " (" + _mainWindow.CongregationLanguageUI.AllSchools + ")"; }
                        else if (person.AllowedHall == 1) { dg += " (" + _mainWindow.CongregationLanguageUI.MainOnly + ")"; }
                        else if (person.AllowedHall == 2) { dg += " (" + _mainWindow.CongregationLanguageUI.AuxiliaryAbbreviationOnly + ")"; }
                    }
                    else { dg = _mainWindow.CongregationLanguageUI.No; }
                    // Written as built, with or without a suffix.
                    HelperMethods.ReplaceDocumentText(document, "{CLMStudent_I44I}", dg);

                    // Shows the anointed label when flagged, otherwise the other-sheep label.
                    HelperMethods.ReplaceDocumentText(document, "{Anointed_I45I}", person.Anointed ? _mainWindow.CongregationLanguageUI.Anointed : _mainWindow.CongregationLanguageUI.OtherSheep);

                    // Built by GetPersonOtherSpiritual, which already appends the spiritual notes.
                    var dh = GetPersonOtherSpiritual(person);
                    // Uses Spire's own Replace with case-sensitive, whole-word matching rather
                    // than the helper; leading and trailing line breaks are stripped.
                    document.Replace("{Other_I46I}", dh.Trim(new[] { '\r', '\n' }), true, true);

                    // The spiritual notes also fill their own token, spelled as the template
                    // spells it, so they appear twice when both tokens exist.
                    if (!string.IsNullOrWhiteSpace(person.NotesSpiritual))
                    {
                        // The following call clears the token when there are no notes.
                        HelperMethods.ReplaceDocumentText(document, "{SpirituaNotes_I64I}", person.NotesSpiritual);
                    }
                    HelperMethods.ReplaceDocumentText(document, "{SpirituaNotes_I64I}", string.Empty);
                }

                // Each task group collects one label per enabled flag, each followed by a line
                // break. Outer line breaks are trimmed before replacing, so two flags give two
                // lines with no trailing blank line.
                if (inctasks)
                {
                    //Replace tasks
                    var dj = string.Empty;
                    // Chairman, auxiliary counselor, prayers, talk, gems and Bible reading flags
                    // feed the Treasures token, in that order.
                    if (person.UseForChairman)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.Chairman + Environment.NewLine;
                    }

                    if (person.UseForAuxiliaryCounselor)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.AuxiliaryClassroomCounselor + Environment.NewLine;
                    }

                    if (person.UseForPrayers)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.Prayers + Environment.NewLine;
                    }

                    if (person.UseForTreasuresTalk)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.Talk + Environment.NewLine;
                    }

                    if (person.UseForTreasuresGems)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.SpiritualGems + Environment.NewLine;
                    }

                    if (person.UseForTreasuresBR)
                    {
                        dj = dj + _mainWindow.CongregationLanguageUI.BibleReading + Environment.NewLine;
                    }

                    // An empty group writes an empty string, which clears the token.
                    document.Replace("{TreasuresFromGodsWord_I50I}", dj.Trim(new[] { '\r', '\n' }), true, true);

                    // Field-ministry parts: initial call, return visit, study, assistant and
                    // student talk. The student talk reuses the Talk label.
                    var dk = string.Empty;
                    if (person.UseForApplyIC)
                    {
                        dk = dk + _mainWindow.CongregationLanguageUI.InitialCall + Environment.NewLine;
                    }

                    if (person.UseForApplyRV)
                    {
                        dk = dk + _mainWindow.CongregationLanguageUI.ReturnVisit + Environment.NewLine;
                    }

                    if (person.UseForApplyBS)
                    {
                        dk = dk + _mainWindow.CongregationLanguageUI.BibleStudy + Environment.NewLine;
                    }

                    if (person.UseForApplyAssistant)
                    {
                        dk = dk + _mainWindow.CongregationLanguageUI.Assistant + Environment.NewLine;
                    }
                    if (person.UseForApplyStudentTalk)
                    {
                        dk = dk + _mainWindow.CongregationLanguageUI.Talk + Environment.NewLine;
                    }

                    // Written the same way as the Treasures group.
                    document.Replace("{ApplyYourselfToTheFieldMinistry_I51I}", dk.Trim(new[] { '\r', '\n' }), true, true);

                    // Living parts, Bible study conductor and reader feed the Living As Christians
                    // token.
                    var dl = string.Empty;
                    if (person.UseForLivingParts)
                    {
                        dl = dl + _mainWindow.CongregationLanguageUI.LivingParts + Environment.NewLine;
                    }

                    if (person.UseForCBS)
                    {
                        dl = dl + _mainWindow.CongregationLanguageUI.CongregationBibleStudy + Environment.NewLine;
                    }

                    if (person.UseForCBSReader)
                    {
                        dl = dl + _mainWindow.CongregationLanguageUI.Reader + Environment.NewLine;
                    }

                    // Written the same way as the Treasures group.
                    document.Replace("{LivingAsChristians_I52I}", dl.Trim(new[] { '\r', '\n' }), true, true);

                    // Public witnessing and conducting field service meetings feed the Field
                    // Service token.
                    var dm = string.Empty;
                    if (person.UseForPublicWitnessing)
                    {
                        dm = dm + _mainWindow.CongregationLanguageUI.PublicWitnessing + Environment.NewLine;
                    }

                    if (person.UseForConductFSGroups)
                    {
                        dm = dm + _mainWindow.CongregationLanguageUI.ConductFieldServiceMeetings + Environment.NewLine;
                    }
                    // Written the same way as the Treasures group.
                    document.Replace("{FieldService_I53I}", dm.Trim(new[] { '\r', '\n' }), true, true);

                    // Weekend roles: local and away speaker, chairman, reader, two custom
                    // assignments and hospitality.
                    var dn = string.Empty;
                    if (person.UseForPublicTalksLocal)
                    {
                        dn = dn + _mainWindow.CongregationLanguageUI.LocalPublicSpeaker + Environment.NewLine;
                    }

                    if (person.UseForPublicTalksAway)
                    {
                        // An away speaker line also lists the outlines the person can give, for
                        // example "Away speaker (Outlines: 12, 45)".
                        dn = dn + _mainWindow.CongregationLanguageUI.AwayPublicSpeaker + " (" + _mainWindow.CongregationLanguageUI.Outlines + ": " + person.PublicTalksCanGive + ")" + Environment.NewLine;
                    }

                    if (person.UseForWeekendChairman)
                    {
                        dn = dn + _mainWindow.CongregationLanguageUI.Chairman + Environment.NewLine;
                    }

                    if (person.UseForWatchtowerReader)
                    {
                        dn = dn + _mainWindow.CongregationLanguageUI.WatchtowerReader + Environment.NewLine;
                    }

                    // The two custom assignment names come from the congregation schedule, not
                    // from the language labels.
                    if (person.UseForCustomWeekendAssignment1)
                    {
                        dn = dn + _mainWindow.CongregationSchedule.CustomWeekendAssignment1 + Environment.NewLine;
                    }

                    if (person.UseForCustomWeekendAssignment2)
                    {
                        dn = dn + _mainWindow.CongregationSchedule.CustomWeekendAssignment2 + Environment.NewLine;
                    }

                    if (person.UseForHospitality)
                    {
                        dn = dn + _mainWindow.CongregationLanguageUI.Hospitality + Environment.NewLine;
                    }
                    // Written the same way as the Treasures group.
                    document.Replace("{PublicTalks_ICOM}", dn.Trim(new[] { '\r', '\n' }), true, true);

                    // Up to eight duties, named from the congregation schedule, one line each in
                    // duty number order.
                    var dp = string.Empty;
                    if (person.UseForDuty1)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty1Name + Environment.NewLine;
                    }

                    if (person.UseForDuty2)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty2Name + Environment.NewLine;
                    }

                    if (person.UseForDuty3)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty3Name + Environment.NewLine;
                    }

                    if (person.UseForDuty4)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty4Name + Environment.NewLine;
                    }

                    if (person.UseForDuty5)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty5Name + Environment.NewLine;
                    }

                    if (person.UseForDuty6)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty6Name + Environment.NewLine;
                    }

                    if (person.UseForDuty7)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty7Name + Environment.NewLine;
                    }

                    if (person.UseForDuty8)
                    {
                        dp = dp + _mainWindow.CongregationSchedule.Duty8Name + Environment.NewLine;
                    }
                    // Written the same way as the Treasures group.
                    document.Replace("{Duties_ICOM}", dp.Trim(new[] { '\r', '\n' }), true, true);
                }

                // Last cleanup for this copy: tilde tokens left unfilled are wiped before the next
                // copy is appended.
                document.Replace(regexToRemoveEmptyPlaceholders, string.Empty);
                // After the first person, later passes append instead of loading.
                i += 1;
            }

            //Save
            if (exportAs == ExportFormat.Word)
            {
                // The save format follows exportAs; Word, PDF and HTML write the whole document.
                document.SaveToFile(exportFile, FileFormat.Docx);
            }
            else if (exportAs == ExportFormat.PDF)
            {
                document.SaveToFile(exportFile, FileFormat.PDF);
            }
            else if (exportAs == ExportFormat.Html)
            {
                document.SaveToFile(exportFile, FileFormat.Html);
            }
            else if (exportAs == ExportFormat.Image)
            {
                // Image export renders only the first page (index 0), then writes it as PNG.
                var bitmap = document.SaveToImages(0, ImageType.Metafile);
                // The rendered page is written to exportFile in PNG format.
                bitmap.Save(exportFile, ImageFormat.Png);
            }
            // Closes the document once the save has finished.
            document.Close();
            // Success is returned only after the loop and the save finish without an exception.
            return true;
        }
        catch (Exception ex)
        {
            // The error goes to the view model's reporting, and false tells the caller the export
            // failed.
            HelperMethods.ReportException(ex, _mainWindow.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Builds one emergency contact block: name with relationship, contact details, notes, and a
    /// leading parenthesis when the publisher has not informed the contact. If the contact is
    /// linked to a congregation person, that person's address, phones and email are used. Otherwise
    /// the contact's own email and phones are used.
    /// </summary>
    string GetPersonEmergency(EmergencyContact a)
    {
        // Starts from the name, for example "X" or "X (Brother)" when a relationship is set.
        var result = a.Name;
        // A blank relationship adds nothing.
        if (!string.IsNullOrWhiteSpace(a.Relationship))
        {
            result = result + " (" + a.Relationship + ")";
        }
        // A positive CongregationPersonID means the details come from the linked person in
        // PersonsListHere. If no match is found, only name, relationship and notes remain.
        if (a.CongregationPersonID > 0)
        {
            // Matching uses the linked person's MatchesPersonIDOrID against the contact's
            // CongregationPersonID.
            var b = _mainWindow.PersonsListHere.FirstOrDefault(c => c.MatchesPersonIDOrID(a.CongregationPersonID));
            if (b != null)
            {
                // The linked person's address is added on its own line only when not blank.
                var f = _mainWindow.GetPersonAddress(b);
                if (!string.IsNullOrWhiteSpace(f))
                {
                    result = result + Environment.NewLine + f;
                }
                // Home and mobile go on one line with their abbreviations, for example "H 123 M
                // 456".
                var phoneStringBuilder = string.Empty;
                if (!string.IsNullOrWhiteSpace(b.PhoneHome))
                {
                    phoneStringBuilder = phoneStringBuilder + _mainWindow.CongregationLanguageUI.HomePhoneAbbreviation + " " + b.PhoneHome + " ";
                }
                if (!string.IsNullOrWhiteSpace(b.PhoneMobile))
                {
                    phoneStringBuilder = phoneStringBuilder + _mainWindow.CongregationLanguageUI.MobilePhoneAbbreviation + " " + b.PhoneMobile;
                }
                // The phone line is appended here whether or not any phone was set.
                result = result + Environment.NewLine + phoneStringBuilder;
                // Emails are joined with " | " and added only if the result is not blank.
                var e = b.Email;
                if (!string.IsNullOrWhiteSpace(b.Email2))
                {
                    e = e + " | " + b.Email2;
                }
                if (!string.IsNullOrWhiteSpace(e))
                {
                    result = result + Environment.NewLine + e;
                }
            }
        }
        else
        {
            // An unlinked contact shows its own email, then phone and mobile.
            if (a.Email != string.Empty)
            {
                result = result + Environment.NewLine + a.Email;
            }
            // Phone and mobile share one line, built the same way as for a linked person.
            var phone2StringBuilder = string.Empty;
            if (!string.IsNullOrWhiteSpace(a.Phone))
            {
                phone2StringBuilder = phone2StringBuilder + _mainWindow.CongregationLanguageUI.HomePhoneAbbreviation + " " + a.Phone + " ";
            }
            if (!string.IsNullOrWhiteSpace(a.Mobile))
            {
                phone2StringBuilder = phone2StringBuilder + _mainWindow.CongregationLanguageUI.MobilePhoneAbbreviation + " " + a.Mobile;
            }
            // As in the linked branch, this phone line is appended whether or not any number was
            // set.
            result = result + Environment.NewLine + phone2StringBuilder;
        }

        // Notes go on the last line when not empty.
        if (a.Notes != string.Empty)
        {
            result = result + Environment.NewLine + a.Notes;
        }
        // When the publisher has not informed the contact, the whole block gets a leading "(".
        if (!a.PublisherInformedEmergencyContact)
        {
            // Only an opening parenthesis is added in front of the block.
            result = "(" + result;
        }
        // The block may hold line breaks; the caller writes it into the contact token as is.
        return result;
    }

    /// <summary>
    /// Collects extra spiritual facts, one per line, in fixed order: branch reporting, removed,
    /// hall key, custom items 1 to 7, then spiritual notes. Line breaks at both ends are trimmed,
    /// so no flags and no notes give an empty string.
    /// </summary>
    string GetPersonOtherSpiritual(Person a)
    {
        // Each item appends its own trailing line break; the final trim removes the last one.
        var sb = string.Empty;
        // The branch-reporting label is added when the person does not report here.
        if (a.DoesNotReportHere)
        {
            sb = sb + _mainWindow.CongregationLanguageUI.ReportsDirectlyToBranch + Environment.NewLine;
        }
        if (a.Removed)
        {
            sb = sb + _mainWindow.CongregationLanguageUI.Removed + Environment.NewLine;
        }
        // The hall key line adds the key number in parentheses when one is set, for example
        // "Kingdom Hall key (7)".
        if (a.KingdomHallKey)
        {
            sb += (_mainWindow.CongregationLanguageUI.KingdomHallKey);
            if (!string.IsNullOrWhiteSpace(a.KHKeyNumber)) { sb = sb + " (" + a.KHKeyNumber + ")"; }
            sb += Environment.NewLine;
        }
        // Custom items 1, 2, 3 and 7 add a date in parentheses when set. Their labels come from
        // the congregation settings.
        if (a.CustomSpiritual1)
        {
            // The item label is written before any optional date.
            sb += (_mainWindow.Congregation.CustomPersonSpiritual1);
            if (a.CustomSpiritual1Date.HasValue) { sb = sb + " (" + a.CustomSpiritual1Date.Value.ToString(_mainWindow.Settings.ShortDateFormat) + ")"; }
            sb += Environment.NewLine;
        }

        if (a.CustomSpiritual2)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual2);
            if (a.CustomSpiritual2Date.HasValue) { sb = sb + " (" + a.CustomSpiritual2Date.Value.ToString(_mainWindow.Settings.ShortDateFormat) + ")"; }
            sb += Environment.NewLine;
        }

        if (a.CustomSpiritual3)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual3);
            if (a.CustomSpiritual3Date.HasValue) { sb = sb + " (" + a.CustomSpiritual3Date.Value.ToString(_mainWindow.Settings.ShortDateFormat) + ")"; }
            sb += Environment.NewLine;
        }

        // Custom items 4 to 6 add free text instead of a date when it is not blank.
        if (a.CustomSpiritual4)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual4);
            if (!string.IsNullOrWhiteSpace(a.CustomSpiritual4Text)) { sb = sb + " (" + a.CustomSpiritual4Text + ")"; }
            sb += Environment.NewLine;
        }

        if (a.CustomSpiritual5)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual5);
            if (!string.IsNullOrWhiteSpace(a.CustomSpiritual5Text)) { sb = sb + " (" + a.CustomSpiritual5Text + ")"; }
            sb += Environment.NewLine;
        }

        if (a.CustomSpiritual6)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual6);
            if (!string.IsNullOrWhiteSpace(a.CustomSpiritual6Text)) { sb = sb + " (" + a.CustomSpiritual6Text + ")"; }
            sb += Environment.NewLine;
        }

        if (a.CustomSpiritual7)
        {
            sb += (_mainWindow.Congregation.CustomPersonSpiritual7);
            if (a.CustomSpiritual7Date.HasValue) { sb = sb + " (" + a.CustomSpiritual7Date.Value.ToString(_mainWindow.Settings.ShortDateFormat) + ")"; }
            sb += Environment.NewLine;
        }

        // Spiritual notes come last, with no line break after them.
        if (!string.IsNullOrWhiteSpace(a.NotesSpiritual))
        {
            sb += (a.NotesSpiritual);
        }
        // Line breaks at the start and end are removed; inner line breaks stay.
        return sb.Trim(new[] { '\r', '\n' });
    }

    /// <summary>
    /// Builds a relative's block: reversed full name, date of birth if set, a phone line, and email
    /// if set, one per line. Trailing line breaks are removed.
    /// </summary>
    string GetPersonRelative(Person a)
    {
        // The name line is always present, even when nothing else is known.
        var d = a.FullNameReverseComma + Environment.NewLine;

        // The birth date line is added only when a date of birth is set.
        if (a.DOB != null)
        {
            d = d + _mainWindow.CongregationLanguageUI.DateOfBirth + ": " + a.DOB.Value.ToString(_mainWindow.Settings.ShortDateFormat) + Environment.NewLine;
        }

        // Home, mobile and work numbers share one line with their abbreviations, for example "H 1
        // M 2 W 3".
        var e = string.Empty;
        if (!string.IsNullOrWhiteSpace(a.PhoneHome))
        {
            e = e + _mainWindow.CongregationLanguageUI.HomePhoneAbbreviation + " " + a.PhoneHome + " ";
        }
        if (!string.IsNullOrWhiteSpace(a.PhoneMobile))
        {
            e = e + _mainWindow.CongregationLanguageUI.MobilePhoneAbbreviation + " " + a.PhoneMobile + " ";
        }
        if (!string.IsNullOrWhiteSpace(a.PhoneWork))
        {
            e = e + _mainWindow.CongregationLanguageUI.WorkPhoneAbbreviation + " " + a.PhoneWork;
        }
        // The phone line is added even when empty; with no email after it, TrimEnd removes the
        // resulting blank ending.
        d = d + e + Environment.NewLine;

        // Emails are joined with " | " and shown after the localized Email label.
        var m = a.Email;
        if (!string.IsNullOrWhiteSpace(a.Email2))
        {
            m = m + " | " + a.Email2;
        }
        if (!string.IsNullOrWhiteSpace(m))
        {
            d = d + _mainWindow.CongregationLanguageUI.Email + ": " + m + Environment.NewLine;
        }
        // Only trailing carriage returns and line feeds are removed.
        return d.TrimEnd(new[] { '\r', '\n' });
    }
}
