/*
 * Builds a report that lists each given person with the congregation responsibilities they hold,
 * using a Spire.Doc Word template, and saves it as Word, PDF, XPS or a PNG image. SaveSchedule
 * loads the template, fills its header placeholders, then appends one bold name line per person to
 * the template's first paragraph. Each name is followed by the text from
 * GetCongregationResponsibilitiesText. That helper compares the person's ID with every role holder
 * and assistant ID stored on the congregation, and can add the person's field service group role.
 * Every label, ID and setting is read from the one data object passed to the constructor, at the
 * moment SaveSchedule runs.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    /// <summary>
    /// Stateless apart from the data object reference, so one instance can produce several reports
    /// in a row, each call loading its own copy of the template.
    /// </summary>
    internal class CongregationResponsibilitiesByPersonPrinter
    {
        /// <summary>
        /// Supplies the congregation record with its role IDs and custom titles, the localized
        /// labels, the date format setting, the field service group list, name formatting and the
        /// ProgramUI used for error reporting.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Stores the reference without checking it. A null object only surfaces later, as an
        /// exception inside SaveSchedule's try block, which reports it and returns false.
        /// </summary>
        public CongregationResponsibilitiesByPersonPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Fills the template and writes the report in the chosen format. Returns true once the
        /// save branch has run, and false after any exception, which ReportException
        /// reports. A format matching none of the four branches saves nothing but still returns
        /// true.
        /// </summary>
        public bool SaveSchedule(List<Person> persons, string filterText, bool includeGroupResponsibilities, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // The try block also covers loading the template, so a missing or unreadable template
            // file is reported and produces false rather than an exception to the caller.
            try
            {
                #region Template
                // A new Document is created and loaded on every call, so placeholder replacement
                // never touches a template that was already filled.
                Document document = new Document();
                document.LoadFromFile(templateFilePath);
                #region Replace Values
                //Values
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                // The report title comes from the localized label set, so it follows the
                // congregation's language rather than being fixed text.
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationResponsibilitiesByPerson);
                // filterText is inserted as given. It only describes the selection to the reader;
                // the persons list passed in is what actually decides who appears.
                HelperMethods.ReplaceDocumentText(document, "<FILTER>", filterText);
                // Uses the local clock and the user's configured date format. For example, with a
                // format of "yyyy-MM-dd" the header reads the Printed label, a space, then the
                // date in that pattern.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                #endregion
                #endregion
                #region Schedule Contents
                // All report content goes into the first paragraph of the first section. The
                // template must contain at least one section with at least one paragraph,
                // otherwise this indexing throws and the method returns false. New text is
                // appended after whatever that paragraph already holds.
                Paragraph paragraph = document.Sections[0].Paragraphs[0];
                // Sorted by FullNameReverse regardless of nameFormat, so with a first-name-first
                // format the printed names may not look alphabetical. An empty list produces a
                // report containing only the filled header.
                foreach (Person person in persons.OrderBy(x => x.FullNameReverse))
                {
                    // "\v" becomes a manual line break in Word, so every person's name and role
                    // lines stay inside the same paragraph rather than creating new ones.
                    TextRange tr = paragraph.AppendText(_nwsDataObject.GetPersonName(person.ID, nameFormat, "", false) + "\v");
                    // Only this name range is set to bold 12 pt. The responsibilities appended
                    // below keep the paragraph's own formatting from the template.
                    tr.CharacterFormat.Bold = true;
                    tr.CharacterFormat.FontSize = 12;
                    // Each role line already ends in "\v". Adding one more leaves a blank line
                    // before the next name. Example: a person who is only Secretary gets
                    // "Secretary\v\v", which shows as a name line, a role line, then an empty
                    // line.
                    string responsibilities = GetCongregationResponsibilitiesText(person, includeGroupResponsibilities);
                    // A person with no matches gets an empty string and is closed with "\n"
                    // instead. Whitespace-only text also takes this branch: a custom
                    // responsibility with an empty title yields "\v", which counts as whitespace,
                    // so it becomes "\v\n".
                    if (string.IsNullOrWhiteSpace(responsibilities))
                        responsibilities += "\n";
                    else
                        responsibilities += "\v";
                    paragraph.AppendText(responsibilities);
                }
                #endregion
                // A format matching none of these branches falls through without saving anything.
                if (fileFormat == ReportFileFormats.Word)
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                else if (fileFormat == ReportFileFormats.PDF)
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                else if (fileFormat == ReportFileFormats.XPS)
                    document.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                else if (fileFormat == ReportFileFormats.Image)
                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                // Close is only reached when every earlier step succeeded.
                document.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The exception is passed along with ProgramUI, so reporting is handled by the
                // shared helper rather than here.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }

        /// <summary>
        /// Builds one line per matched slot, each ending in "\v", in a fixed order: the standard
        /// roles, then the Kingdom Hall committee, then the three custom roles, and last the group
        /// role. Every check runs independently, so a person holding several roles, or both
        /// assistant slots of one role, gets one line per match.
        /// </summary>
        private string GetCongregationResponsibilitiesText(Person person, bool includeGroupResponsibilities)
        {
            string response = "";
            // Assistant lines reuse the role label, then SPACECHAR, then AssistantWithBrackets. A
            // person in assistant slot 1 of this role therefore reads as the coordinator label, a
            // space, then the bracketed assistant text. Slots 1 and 2 produce identical text.
            response += person.ID == _nwsDataObject.Congregation.COBEPersonID ? _nwsDataObject.CongregationLanguageUI.CoordinatorOfTheBodyOfElders + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.COBEAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.CoordinatorOfTheBodyOfElders + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.COBEAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.CoordinatorOfTheBodyOfElders + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            // The same three-slot pattern, holder plus two assistants, repeats for each standard
            // role through the reports servant below.
            response += person.ID == _nwsDataObject.Congregation.SecretaryPersonID ? _nwsDataObject.CongregationLanguageUI.Secretary + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.SecretaryAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.Secretary + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.SecretaryAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.Secretary + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.ServiceOverseerPersonID ? _nwsDataObject.CongregationLanguageUI.ServiceOverseer + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.ServiceOverseer + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.ServiceOverseer + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.LMMOPersonID ? _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeetingOverseer + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.LMMOAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeetingOverseer + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.LMMOAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeetingOverseer + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.AuxiliaryCounselorPersonID ? _nwsDataObject.CongregationLanguageUI.AuxiliaryCounselor + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.AuxiliaryCounselor + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.AuxiliaryCounselor + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorPersonID ? _nwsDataObject.CongregationLanguageUI.WatchtowerStudyConductor + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.WatchtowerStudyConductor + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.WatchtowerStudyConductor + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorPersonID ? _nwsDataObject.CongregationLanguageUI.PublicTalkCoordinator + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.PublicTalkCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.PublicTalkCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.AttendantsServantPersonID ? _nwsDataObject.CongregationLanguageUI.AttendantsServant + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AttendantsServantAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.AttendantsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AttendantsServantAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.AttendantsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.AccountsServantPersonID ? _nwsDataObject.CongregationLanguageUI.AccountsServant + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AccountsServantAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.AccountsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AccountsServantAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.AccountsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            // The Kingdom Hall committee has three equal member slots rather than a holder and
            // assistants. Each match adds the same label with no assistant suffix.
            response += person.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee1PersonID ? _nwsDataObject.CongregationLanguageUI.KingdomHallOperatingCommittee + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee2PersonID ? _nwsDataObject.CongregationLanguageUI.KingdomHallOperatingCommittee + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee3PersonID ? _nwsDataObject.CongregationLanguageUI.KingdomHallOperatingCommittee + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorPersonID ? _nwsDataObject.CongregationLanguageUI.MaintenanceCoordinator + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.MaintenanceCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.MaintenanceCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.CleaningCoordinatorPersonID ? _nwsDataObject.CongregationLanguageUI.CleaningCoordinator + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.CleaningCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.CleaningCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.LiteratureServantPersonID ? _nwsDataObject.CongregationLanguageUI.LiteratureServant + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.LiteratureServantAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.LiteratureServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.LiteratureServantAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.LiteratureServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.TerritoryServantPersonID ? _nwsDataObject.CongregationLanguageUI.TerritoryServant + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.TerritoryServantAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.TerritoryServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.TerritoryServantAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.TerritoryServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorPersonID ? _nwsDataObject.CongregationLanguageUI.AudioVideoSupportCoordinator + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.AudioVideoSupportCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.AudioVideoSupportCoordinator + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.ReportsServantPersonID ? _nwsDataObject.CongregationLanguageUI.ReportsServant + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.ReportsServantAssistant1PersonID ? _nwsDataObject.CongregationLanguageUI.ReportsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.ReportsServantAssistant2PersonID ? _nwsDataObject.CongregationLanguageUI.ReportsServant + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            // Custom responsibilities take their titles from the congregation record instead of
            // the localized labels, so they print exactly as entered and are not translated.
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility1PersonID ? _nwsDataObject.Congregation.CustomResponsibility1Title + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility1Assistant1PersonID ? _nwsDataObject.Congregation.CustomResponsibility1Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility1Assistant2PersonID ? _nwsDataObject.Congregation.CustomResponsibility1Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility2PersonID ? _nwsDataObject.Congregation.CustomResponsibility2Title + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility2Assistant1PersonID ? _nwsDataObject.Congregation.CustomResponsibility2Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility2Assistant2PersonID ? _nwsDataObject.Congregation.CustomResponsibility2Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility3PersonID ? _nwsDataObject.Congregation.CustomResponsibility3Title + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility3Assistant1PersonID ? _nwsDataObject.Congregation.CustomResponsibility3Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";
            response += person.ID == _nwsDataObject.Congregation.CustomResponsibility3Assistant2PersonID ? _nwsDataObject.Congregation.CustomResponsibility3Title + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.AssistantWithBrackets + "\v" : "";

            // Group roles are added only when the caller asks for them and the person's
            // GroupResponsibility is not None.
            if (includeGroupResponsibilities && person.GroupResponsibility != GroupResponsibilities.None)
            {
                // The group is found by matching the person's FieldServiceGroupID against the
                // loaded group list. If none matches, the group role is silently left out rather
                // than printed without a name.
                var group = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == person.FieldServiceGroupID);
                if (group is not null)
                {
                    // The else belongs to the inner Privilege check by C#'s dangling-else rule,
                    // not to the outer Overseer test. An overseer with Privilege.E gets the
                    // GroupOverseer label, and any other overseer gets GroupServant. Both are
                    // followed by the group name in parentheses.
                    if (person.GroupResponsibility == GroupResponsibilities.Overseer)
                        if (person.Privilege == Privilege.E)
                            response += _nwsDataObject.CongregationLanguageUI.GroupOverseer + " (" + group.Name + ")\v";
                        else
                            response += _nwsDataObject.CongregationLanguageUI.GroupServant + " (" + group.Name + ")\v";

                    // Assistants get the GroupAssistant label whatever their privilege. Only one
                    // of the two group branches can match, since GroupResponsibility holds a
                    // single value.
                    if (person.GroupResponsibility == GroupResponsibilities.Assistant)
                        response += _nwsDataObject.CongregationLanguageUI.GroupAssistant + " (" + group.Name + ")\v";
                }
            }

            // Returns an empty string when no slot matched. The caller relies on that to choose
            // its closing break.
            return response;
        }
    }
}
