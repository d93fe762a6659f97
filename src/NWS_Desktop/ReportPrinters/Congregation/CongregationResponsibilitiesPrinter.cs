/*
 * Fills a Word template with the congregation's list of responsibilities and writes the result as
 * a Word, PDF, XPS or PNG file. SaveSchedule first loads the template. It then swaps fixed
 * placeholder tokens for the congregation name, localized role titles, custom titles and a printed
 * date. For each role it looks up the assigned head and up to two assistants in the person list
 * and writes their formatted names, separated by newlines, into that role's members placeholder.
 * Any leftover placeholder-shaped text is then erased before saving. All data is read from the
 * NWSDataObject passed to the constructor, and the outcome is reported only as a boolean.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NameFormats = NWS_Desktop.UI_Objects.Enums.NameFormats;
using ReportFileFormats = NWS_Desktop.UI_Objects.Enums.ReportFileFormats;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    /// <summary>
    /// Holds no state besides the data object, so one instance can call SaveSchedule repeatedly
    /// with different formats, templates or output paths.
    /// </summary>
    internal class CongregationResponsibilitiesPrinter
    {
        /// <summary>
        /// Source of every value written into the report: congregation settings, localized strings,
        /// the person list, the date format and the UI object used for error reporting.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;


        /// <summary>
        /// Only stores the data object. Nothing is read from it until SaveSchedule runs, so the
        /// report reflects the data as it stands at save time.
        /// </summary>
        public CongregationResponsibilitiesPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true when the template existed and the save branch ran. It returns false when
        /// the template path does not exist or when any step throws. nameFormat is passed unchanged
        /// to every GetPersonName call, so all names in the report share one format. fileFormat
        /// picks the output writer.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // The whole load, fill and save sequence is inside one try, so a failure at any stage
            // is reported and turned into a false result instead of reaching the caller.
            try
            {
                // A fresh Spire document is created for each call; the template content is loaded
                // into it next.
                Document document = new Document();
                // A missing template skips all the work and falls through to the false return
                // without raising an exception.
                if (document != null && File.Exists(templateFilePath))
                {
                    // Loads the template from disk. Every later replacement edits this in-memory
                    // copy, and the template file itself is never written.
                    document.LoadFromFile(templateFilePath);

                    // Header and role-title tokens are filled first with plain strings. These
                    // tokens all differ from the members tokens further down, so the order among
                    // them does not matter. They must, however, run before the regex cleanup at
                    // the end, which would otherwise erase them.
                    HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationResponsibilities);
                    HelperMethods.ReplaceDocumentText(document, "<COBE>", _nwsDataObject.CongregationLanguageUI.CoordinatorOfTheBodyOfElders);
                    HelperMethods.ReplaceDocumentText(document, "<ATTENDANTS_SERVANT>", _nwsDataObject.CongregationLanguageUI.AttendantsServant);
                    HelperMethods.ReplaceDocumentText(document, "<SOUND_AND_VIDEO_SERVANT>", _nwsDataObject.CongregationLanguageUI.AudioVideoSupportCoordinator);
                    HelperMethods.ReplaceDocumentText(document, "<PUBLIC_TALK_COORDINATOR>", _nwsDataObject.CongregationLanguageUI.PublicTalkCoordinator);
                    HelperMethods.ReplaceDocumentText(document, "<SECRETARY>", _nwsDataObject.CongregationLanguageUI.Secretary);
                    HelperMethods.ReplaceDocumentText(document, "<REPORTS_SERVANT>", _nwsDataObject.CongregationLanguageUI.ReportsServant);
                    HelperMethods.ReplaceDocumentText(document, "<ACCOUNTS_SERVANT>", _nwsDataObject.CongregationLanguageUI.AccountsServant);
                    HelperMethods.ReplaceDocumentText(document, "<SERVICE_OVERSEER>", _nwsDataObject.CongregationLanguageUI.ServiceOverseer);
                    HelperMethods.ReplaceDocumentText(document, "<LITERATURE_SERVANT>", _nwsDataObject.CongregationLanguageUI.LiteratureServant);
                    HelperMethods.ReplaceDocumentText(document, "<TERRITORY_SERVANT>", _nwsDataObject.CongregationLanguageUI.TerritoryServant);
                    HelperMethods.ReplaceDocumentText(document, "<LMMO>", _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeetingOverseer);
                    HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_COUNSELOR>", _nwsDataObject.CongregationLanguageUI.AuxiliaryCounselor);
                    HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_STUDY_CONDUCTOR>", _nwsDataObject.CongregationLanguageUI.WatchtowerStudyConductor);
                    HelperMethods.ReplaceDocumentText(document, "<MAINTENANCE_COORDINATOR>", _nwsDataObject.CongregationLanguageUI.MaintenanceCoordinator);
                    HelperMethods.ReplaceDocumentText(document, "<CLEANING_COORDINATOR>", _nwsDataObject.CongregationLanguageUI.CleaningCoordinator);
                    HelperMethods.ReplaceDocumentText(document, "<KH_OPERATING_COMMITTEE>", _nwsDataObject.CongregationLanguageUI.KHOperatingCommittee);
                    // The three custom role titles come from the congregation record rather than
                    // the language strings, so they appear exactly as configured for this
                    // congregation.
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM1>", _nwsDataObject.Congregation.CustomResponsibility1Title);
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM2>", _nwsDataObject.Congregation.CustomResponsibility2Title);
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM3>", _nwsDataObject.Congregation.CustomResponsibility3Title);
                    // The printed line joins the localized "printed" label, one space, and the
                    // current local time formatted with the user's date format setting.
                    HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // COBE
                    Models.Person cobePerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.COBEPersonID);
                    // Each role block follows the same pattern: find the head and two assistants
                    // by their configured person IDs using the first match in PersonsListHere. An
                    // ID with no matching person yields null, and that slot is left out of the
                    // text.
                    Models.Person cobeAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.COBEAssistant1PersonID);
                    Models.Person cobeAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.COBEAssistant2PersonID);
                    // The members text starts empty, so a role with nobody found replaces its
                    // placeholder with an empty string and the slot shows blank.
                    string cobeMembers = "";
                    // The head's name gets no suffix and is followed by a newline in case
                    // assistant lines come after it.
                    cobeMembers += cobePerson != null ? _nwsDataObject.GetPersonName(cobePerson.ID, nameFormat, "") + Environment.NewLine : "";
                    // Assistant names are followed by the localized separator and the bracketed
                    // assistant label, so they can be told apart from the head. A newline follows
                    // only in case the second assistant is present.
                    cobeMembers += cobeAss1 != null ? _nwsDataObject.GetPersonName(cobeAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    // The last slot adds no newline. Example: head "A" and assistant 2 "C" with
                    // assistant 1 missing gives "A", newline, "C (label)". The missing slot leaves
                    // no blank line because it adds nothing at all.
                    cobeMembers += cobeAss2 != null ? _nwsDataObject.GetPersonName(cobeAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    // Strips the newline left after the last present entry. Example: head "A" and
                    // assistant 1 "B" only gives "A\r\nB (label)\r\n" before trimming and "A\r\nB
                    // (label)" after, so no empty line follows the list in the document.
                    cobeMembers = cobeMembers.TrimEnd('\r', '\n');
                    // Written only after the string is complete, so the placeholder receives the
                    // full trimmed list in one replacement.
                    HelperMethods.ReplaceDocumentText(document, "<COBE_MEMBERS>", cobeMembers);

                    // ATTENDANTS SERVANT
                    Models.Person attendantsServantPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AttendantsServantPersonID);
                    // Attendants block: same head-plus-two-assistants lookup, driven by the
                    // attendants servant ID fields of the congregation record.
                    Models.Person attendantsServantAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AttendantsServantAssistant1PersonID);
                    Models.Person attendantsServantAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AttendantsServantAssistant2PersonID);
                    // Builds the attendants list with the same newline-then-trim scheme used for
                    // the first role.
                    string attendantsServantMembers = "";
                    attendantsServantMembers += attendantsServantPerson != null ? _nwsDataObject.GetPersonName(attendantsServantPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    attendantsServantMembers += attendantsServantAss1 != null ? _nwsDataObject.GetPersonName(attendantsServantAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    attendantsServantMembers += attendantsServantAss2 != null ? _nwsDataObject.GetPersonName(attendantsServantAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    attendantsServantMembers = attendantsServantMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<ATTENDANTS_MEMBERS>", attendantsServantMembers);

                    // SOUND AND VIDEO SERVANT
                    Models.Person avsPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorPersonID);
                    // Audio and video block: assistants come from the support coordinator's two
                    // assistant ID fields, and the text fills the sound and video members token.
                    Models.Person avsAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID);
                    Models.Person avsAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID);
                    // An empty result here leaves the sound and video members token replaced by
                    // nothing.
                    string avsMembers = "";
                    avsMembers += avsPerson != null ? _nwsDataObject.GetPersonName(avsPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    avsMembers += avsAss1 != null ? _nwsDataObject.GetPersonName(avsAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    avsMembers += avsAss2 != null ? _nwsDataObject.GetPersonName(avsAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    avsMembers = avsMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<SOUND_AND_VIDEO_MEMBERS>", avsMembers);

                    // PUBLIC TALK COORDINATOR
                    Models.Person ptcPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorPersonID);
                    // Public talk coordinator block: the same three-slot lookup, with assistants
                    // formatted with the bracketed assistant label.
                    Models.Person ptcAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant1PersonID);
                    Models.Person ptcAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant2PersonID);
                    // The trailing-newline trim below matters when the second assistant is
                    // missing. Otherwise the last line would end with a stray newline.
                    string ptcMembers = "";
                    ptcMembers += ptcPerson != null ? _nwsDataObject.GetPersonName(ptcPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    ptcMembers += ptcAss1 != null ? _nwsDataObject.GetPersonName(ptcAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    ptcMembers += ptcAss2 != null ? _nwsDataObject.GetPersonName(ptcAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    ptcMembers = ptcMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<PUBLIC_TALK_COORDINATOR_MEMBERS>", ptcMembers);

                    // SECRETARY
                    Models.Person secPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.SecretaryPersonID);
                    // Secretary block: head and assistants are looked up independently, so any
                    // combination of present and missing slots is handled.
                    Models.Person secAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.SecretaryAssistant1PersonID);
                    Models.Person secAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.SecretaryAssistant2PersonID);
                    // As in the other blocks, the head line comes first whenever it exists,
                    // followed by assistant 1 and then assistant 2.
                    string secMembers = "";
                    secMembers += secPerson != null ? _nwsDataObject.GetPersonName(secPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    secMembers += secAss1 != null ? _nwsDataObject.GetPersonName(secAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    secMembers += secAss2 != null ? _nwsDataObject.GetPersonName(secAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    secMembers = secMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<SECRETARY_MEMBERS>", secMembers);

                    // REPORTS SERVANT
                    Models.Person repPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ReportsServantPersonID);
                    // Reports servant block, following the same pattern and writing to the reports
                    // members token.
                    Models.Person repAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ReportsServantAssistant1PersonID);
                    Models.Person repAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ReportsServantAssistant2PersonID);
                    // If only assistant 2 is found, the text is a single line with the assistant
                    // label and no leading blank line.
                    string repMembers = "";
                    repMembers += repPerson != null ? _nwsDataObject.GetPersonName(repPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    repMembers += repAss1 != null ? _nwsDataObject.GetPersonName(repAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    repMembers += repAss2 != null ? _nwsDataObject.GetPersonName(repAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    repMembers = repMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<REPORTS_MEMBERS>", repMembers);

                    // ACCOUNTS SERVANT
                    Models.Person accPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AccountsServantPersonID);
                    // Accounts servant block: IDs come from the accounts servant head and
                    // assistant fields.
                    Models.Person accAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AccountsServantAssistant1PersonID);
                    Models.Person accAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AccountsServantAssistant2PersonID);
                    // The accounts members text uses the same ordering and trimming as every other
                    // role.
                    string accMembers = "";
                    accMembers += accPerson != null ? _nwsDataObject.GetPersonName(accPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    accMembers += accAss1 != null ? _nwsDataObject.GetPersonName(accAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    accMembers += accAss2 != null ? _nwsDataObject.GetPersonName(accAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    accMembers = accMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<ACCOUNTS_MEMBERS>", accMembers);

                    // SERVICE OVERSEER
                    Models.Person soPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ServiceOverseerPersonID);
                    // Service overseer block: the same lookup and formatting, written to the
                    // service overseer members token.
                    Models.Person soAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID);
                    Models.Person soAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID);
                    // Each role keeps its own string, so one role's entries never leak into
                    // another role's placeholder.
                    string soMembers = "";
                    soMembers += soPerson != null ? _nwsDataObject.GetPersonName(soPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    soMembers += soAss1 != null ? _nwsDataObject.GetPersonName(soAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    soMembers += soAss2 != null ? _nwsDataObject.GetPersonName(soAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    soMembers = soMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<SERVICE_OVERSEER_MEMBERS>", soMembers);

                    // LITERATURE SERVANT
                    Models.Person litPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LiteratureServantPersonID);
                    // Literature servant block: head plus two labeled assistants, each optional.
                    Models.Person litAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LiteratureServantAssistant1PersonID);
                    Models.Person litAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LiteratureServantAssistant2PersonID);
                    // The literature members text is assembled and trimmed like the others before
                    // replacement.
                    string litMembers = "";
                    litMembers += litPerson != null ? _nwsDataObject.GetPersonName(litPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    litMembers += litAss1 != null ? _nwsDataObject.GetPersonName(litAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    litMembers += litAss2 != null ? _nwsDataObject.GetPersonName(litAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    litMembers = litMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<LITERATURE_MEMBERS>", litMembers);

                    // TERRITORY SERVANT
                    Models.Person terPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.TerritoryServantPersonID);
                    // Territory servant block: IDs are resolved against the same person list as
                    // every other role.
                    Models.Person terAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.TerritoryServantAssistant1PersonID);
                    Models.Person terAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.TerritoryServantAssistant2PersonID);
                    // Territory members text follows the same newline-then-trim approach.
                    string terMembers = "";
                    terMembers += terPerson != null ? _nwsDataObject.GetPersonName(terPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    terMembers += terAss1 != null ? _nwsDataObject.GetPersonName(terAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    terMembers += terAss2 != null ? _nwsDataObject.GetPersonName(terAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    terMembers = terMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<TERRITORY_MEMBERS>", terMembers);

                    // LIFE AND MINISTRY MEETING OVERSEER
                    Models.Person lmmoPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LMMOPersonID);
                    // Life and ministry meeting overseer block: the head and two assistants fill
                    // the LMMO members token.
                    Models.Person lmmoAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LMMOAssistant1PersonID);
                    Models.Person lmmoAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.LMMOAssistant2PersonID);
                    // An empty LMMO string means none of the three IDs matched a person.
                    string lmmoMembers = "";
                    lmmoMembers += lmmoPerson != null ? _nwsDataObject.GetPersonName(lmmoPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    lmmoMembers += lmmoAss1 != null ? _nwsDataObject.GetPersonName(lmmoAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    lmmoMembers += lmmoAss2 != null ? _nwsDataObject.GetPersonName(lmmoAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    lmmoMembers = lmmoMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<LMMO_MEMBERS>", lmmoMembers);

                    // AUXILIARY COUNSELOR
                    Models.Person acPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AuxiliaryCounselorPersonID);
                    // Auxiliary counselor block: same structure, written to the auxiliary
                    // counselor members token.
                    Models.Person acAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant1PersonID);
                    Models.Person acAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant2PersonID);
                    // Assistant lines carry the bracketed label; the head line does not.
                    string acMembers = "";
                    acMembers += acPerson != null ? _nwsDataObject.GetPersonName(acPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    acMembers += acAss1 != null ? _nwsDataObject.GetPersonName(acAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    acMembers += acAss2 != null ? _nwsDataObject.GetPersonName(acAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    acMembers = acMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_COUNSELOR_MEMBERS>", acMembers);


                    // WATCHTOWER STUDY CONDUCTOR
                    Models.Person wscPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorPersonID);
                    // Watchtower study conductor block: head and two assistants from the conductor
                    // ID fields.
                    Models.Person wscAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant1PersonID);
                    Models.Person wscAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant2PersonID);
                    // Watchtower members text is trimmed so the list ends on its last real entry.
                    string wscMembers = "";
                    wscMembers += wscPerson != null ? _nwsDataObject.GetPersonName(wscPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    wscMembers += wscAss1 != null ? _nwsDataObject.GetPersonName(wscAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    wscMembers += wscAss2 != null ? _nwsDataObject.GetPersonName(wscAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    wscMembers = wscMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_MEMBERS>", wscMembers);

                    // MAINTENANCE COORDINATOR
                    Models.Person maintenancePerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorPersonID);
                    // Maintenance coordinator block: the same three optional slots.
                    Models.Person maintenanceAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant1PersonID);
                    Models.Person maintenanceAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant2PersonID);
                    // The maintenance members string is built in head, assistant 1, assistant 2
                    // order.
                    string maintenanceMembers = "";
                    maintenanceMembers += maintenancePerson != null ? _nwsDataObject.GetPersonName(maintenancePerson.ID, nameFormat, "") + Environment.NewLine : "";
                    maintenanceMembers += maintenanceAss1 != null ? _nwsDataObject.GetPersonName(maintenanceAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    maintenanceMembers += maintenanceAss2 != null ? _nwsDataObject.GetPersonName(maintenanceAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    maintenanceMembers = maintenanceMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<MAINTENANCE_MEMBERS>", maintenanceMembers);

                    // CLEANING COORDINATOR
                    Models.Person cleaningPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CleaningCoordinatorPersonID);
                    // Cleaning coordinator block, following the same pattern and filling the
                    // cleaning members token.
                    Models.Person cleaningAss1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant1PersonID);
                    Models.Person cleaningAss2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant2PersonID);
                    // The cleaning members string uses the shared newline-then-trim scheme.
                    string cleaningMembers = "";
                    cleaningMembers += cleaningPerson != null ? _nwsDataObject.GetPersonName(cleaningPerson.ID, nameFormat, "") + Environment.NewLine : "";
                    cleaningMembers += cleaningAss1 != null ? _nwsDataObject.GetPersonName(cleaningAss1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    cleaningMembers += cleaningAss2 != null ? _nwsDataObject.GetPersonName(cleaningAss2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    cleaningMembers = cleaningMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<CLEANING_MEMBERS>", cleaningMembers);

                    // KH OPERATING COMMITTEE
                    Models.Person khoc1Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee1PersonID);
                    // The operating committee differs from the role blocks: it has three equal
                    // members with no head and no assistant label.
                    Models.Person khoc2Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee2PersonID);
                    Models.Person khoc3Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee3PersonID);
                    // Committee names are joined with newlines in member 1, 2, 3 order, and
                    // missing members are skipped.
                    string khocMembers = "";
                    // Unlike the assistant lines above, committee lines get no label suffix.
                    khocMembers += khoc1Person != null ? _nwsDataObject.GetPersonName(khoc1Person.ID, nameFormat, "") + Environment.NewLine : "";
                    khocMembers += khoc2Person != null ? _nwsDataObject.GetPersonName(khoc2Person.ID, nameFormat, "") + Environment.NewLine : "";
                    // The third member adds no newline; the trim below removes any newline left by
                    // members 1 or 2 when later members are missing.
                    khocMembers += khoc3Person != null ? _nwsDataObject.GetPersonName(khoc3Person.ID, nameFormat, "") : "";
                    // Example: members 1 and 2 present and 3 missing gives "X\r\nY\r\n", which is
                    // trimmed to "X\r\nY".
                    khocMembers = khocMembers.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<KH_OPERATING_COMMITTEE_MEMBERS>", khocMembers);

                    // CUSTOM RESPONSIBILITIES 1
                    Models.Person cust1Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility1PersonID);
                    // Custom responsibility 1 uses the standard head-plus-two-assistants layout
                    // under the congregation-defined title filled earlier.
                    Models.Person cust1Ass1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility1Assistant1PersonID);
                    Models.Person cust1Ass2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility1Assistant2PersonID);
                    // An unassigned custom role produces an empty members string, so its members
                    // placeholder is replaced by nothing.
                    string cust1Members = "";
                    cust1Members += cust1Person != null ? _nwsDataObject.GetPersonName(cust1Person.ID, nameFormat, "") + Environment.NewLine : "";
                    cust1Members += cust1Ass1 != null ? _nwsDataObject.GetPersonName(cust1Ass1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    cust1Members += cust1Ass2 != null ? _nwsDataObject.GetPersonName(cust1Ass2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    cust1Members = cust1Members.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM1_MEMBERS>", cust1Members);

                    // CUSTOM RESPONSIBILITIES 2
                    Models.Person cust2Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility2PersonID);
                    // Custom responsibility 2 block, identical in shape to custom 1, with its own
                    // three ID fields.
                    Models.Person cust2Ass1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility2Assistant1PersonID);
                    Models.Person cust2Ass2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility2Assistant2PersonID);
                    // Custom 2 members text is built and trimmed like the other roles.
                    string cust2Members = "";
                    cust2Members += cust2Person != null ? _nwsDataObject.GetPersonName(cust2Person.ID, nameFormat, "") + Environment.NewLine : "";
                    cust2Members += cust2Ass1 != null ? _nwsDataObject.GetPersonName(cust2Ass1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    cust2Members += cust2Ass2 != null ? _nwsDataObject.GetPersonName(cust2Ass2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    cust2Members = cust2Members.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM2_MEMBERS>", cust2Members);

                    // CUSTOM RESPONSIBILITIES 3
                    Models.Person cust3Person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility3PersonID);
                    // Custom responsibility 3 block, the last members list filled before the
                    // cleanup pass.
                    Models.Person cust3Ass1 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility3Assistant1PersonID);
                    Models.Person cust3Ass2 = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.CustomResponsibility3Assistant2PersonID);
                    // Custom 3 members text uses the same scheme and fills the final members
                    // token.
                    string cust3Members = "";
                    cust3Members += cust3Person != null ? _nwsDataObject.GetPersonName(cust3Person.ID, nameFormat, "") + Environment.NewLine : "";
                    cust3Members += cust3Ass1 != null ? _nwsDataObject.GetPersonName(cust3Ass1.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : "";
                    cust3Members += cust3Ass2 != null ? _nwsDataObject.GetPersonName(cust3Ass2.ID, nameFormat, "") + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets : "";
                    cust3Members = cust3Members.TrimEnd('\r', '\n');
                    HelperMethods.ReplaceDocumentText(document, "<CUSTOM3_MEMBERS>", cust3Members);


                    // The lazy pattern matches the shortest run from one "<" to the next ">", so
                    // two tokens on one line are removed separately rather than as one span
                    // covering the text between them.
                    Regex regex = new Regex(@"<.*?>");
                    // Blanks any angle-bracket text still in the document, such as template tokens
                    // this method does not fill. Because it runs last, the values already written
                    // by the replacements above are kept.
                    document.Replace(regex, "");


                    // The requested format picks one of four save paths; each writes to
                    // outputFile.
                    if (fileFormat == ReportFileFormats.Word)
                    {
                        // Word output is saved as a .docx document.
                        document.SaveToFile(outputFile, FileFormat.Docx);
                    }
                    else if (fileFormat == ReportFileFormats.PDF)
                    {
                        // PDF output uses Spire's own PDF conversion of the filled document.
                        document.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ReportFileFormats.XPS)
                    {
                        // XPS output is produced directly from the same in-memory document.
                        document.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ReportFileFormats.Image)
                    {
                        // Only page index 0 is rendered, as a metafile image. Content that flows
                        // onto later pages is not included in the image output.
                        System.Drawing.Image image = document.SaveToImages(0, ImageType.Metafile);
                        // The rendered page is written to outputFile in PNG format, whatever
                        // extension the path has.
                        image.Save(outputFile, ImageFormat.Png);
                    }

                    // Closes the Spire document after the save branch has run.
                    document.Close();


                    // Reached after the save step runs, which signals success to the caller.
                    return true;
                }


                // Reached only when the template path does not exist.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception from loading, replacing or saving is handed to the shared
                // reporting helper together with the program UI object, and the method then
                // reports failure.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }

    }
}
