/*
 * Fills a Word document loaded from disk with a congregation's name, localized responsibility
 * titles, a printed-on stamp and the people holding each responsibility, then saves the result as
 * Word, PDF, RTF or a PNG picture of its first page. The single export method reads everything
 * from the view model captured at construction: the congregation record, the person list, the
 * language strings and the settings. Each responsibility section follows the same path: look up up
 * to three people by the IDs stored on the congregation, build one line per person found, trim the
 * trailing line break, and hand the text to HelperMethods.ReplaceDocumentText with the marker
 * string from resources. Leftover marker text is removed with a regex only after every
 * substitution has run, and only then is the file written. Success or failure comes back as a
 * bool, and exceptions are reported rather than thrown.
 */
using System;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Properties = NWS_Desktop.Properties;

/// <summary>
/// Stateless apart from the captured view model, so one instance can run any number of exports,
/// each loading its own fresh document.
/// </summary>
internal sealed class AssignmentDocumentExporter
{
    /// <summary>
    /// Source of all exported data: Congregation holds the stored person IDs and custom titles,
    /// PersonsListHere holds the people, CongregationLanguageUI holds the localized labels, and
    /// Settings holds the date format. It is read, never written, during an export.
    /// </summary>
    private readonly CongregationDataViewModel mainWindow;

    /// <summary>
    /// Stores the view model as given, with no null check. A null context only fails later, inside
    /// the export's try block, where the exception is reported and the method returns false.
    /// </summary>
    public AssignmentDocumentExporter(CongregationDataViewModel context)
    {
        mainWindow = context;
    }

    /// <summary>
    /// Returns true once the chosen output branch has run. It returns false when inputPath names no
    /// existing file, or when any step throws. nameFormat is passed unchanged to every
    /// GetPersonLabel call, so all names in one export share one format.
    /// </summary>
    public bool ExportAssignmentsDocument(NameFormat nameFormat, string inputPath, string outputPath, ExportFormat exportFormat)
    {
        // Everything from document creation to saving sits inside this try, so a failure in
        // loading, in any lookup or in saving ends in the catch below instead of reaching the
        // caller.
        try
        {
            // A new empty document is filled from inputPath below. Because every call builds a new
            // document, edits from one export never carry into the next.
            var document = new Spire.Doc.Document();

            // File.Exists returns false for a null, empty or unreachable path as well as for a
            // missing file. In that case nothing is loaded or written and the else branch returns
            // false without reporting anything.
            if (document != null && System.IO.File.Exists(inputPath))
            {
                // The loaded file is changed only in memory. inputPath itself is never saved over
                // unless outputPath happens to name the same file.
                document.LoadFromFile(inputPath);

                #region Replace main congregation text

                // The congregation name goes in first, using the same helper as every later step,
                // which takes the loaded document, the marker text from resources and the
                // replacement value.
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_Congregation, mainWindow.Congregation.Name);

                #endregion

                #region Replace all title calling texts

                // These markers take titles from CongregationLanguageUI, so the wording follows
                // the congregation's chosen language rather than the program's own resources. The
                // three custom titles further down come from the Congregation record instead.
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CongregationResponsibilities, mainWindow.CongregationLanguageUI.CongregationResponsibilities);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CoordinatorOfTheBodyOfElders, mainWindow.CongregationLanguageUI.CoordinatorOfTheBodyOfElders);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AttendantsServant, mainWindow.CongregationLanguageUI.AttendantsServant);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AudioVideoSupportCoordinator, mainWindow.CongregationLanguageUI.AudioVideoSupportCoordinator);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_PublicTalkCoordinator, mainWindow.CongregationLanguageUI.PublicTalkCoordinator);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_Secretary, mainWindow.CongregationLanguageUI.Secretary);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_ReportsServant, mainWindow.CongregationLanguageUI.ReportsServant);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AccountsServant, mainWindow.CongregationLanguageUI.AccountsServant);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_ServiceOverseer, mainWindow.CongregationLanguageUI.ServiceOverseer);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_LiteratureServant, mainWindow.CongregationLanguageUI.LiteratureServant);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_TerritoryServant, mainWindow.CongregationLanguageUI.TerritoryServant);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_LifeAndMinistryMeetingOverseer, mainWindow.CongregationLanguageUI.LifeAndMinistryMeetingOverseer);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AuxiliaryCounselor, mainWindow.CongregationLanguageUI.AuxiliaryCounselor);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_WatchtowerStudyConductor, mainWindow.CongregationLanguageUI.WatchtowerStudyConductor);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_MaintenanceCoordinator, mainWindow.CongregationLanguageUI.MaintenanceCoordinator);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CleaningCoordinator, mainWindow.CongregationLanguageUI.CleaningCoordinator);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_KingdomHallOperatingCommittee, mainWindow.CongregationLanguageUI.KingdomHallOperatingCommittee);
                // Custom titles are typed by the user and stored on the congregation, so they go
                // in exactly as stored, with no translation step.
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility1Title, mainWindow.Congregation.CustomResponsibility1Title);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility2Title, mainWindow.Congregation.CustomResponsibility2Title);
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility3Title, mainWindow.Congregation.CustomResponsibility3Title);
                // The stamp is built from the localized Printed label, a colon and a space, then
                // the local current time in the user's DateFormat. The date is taken when this
                // line runs, not when the file is saved.
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_BackupDate, $"{mainWindow.CongregationLanguageUI.Printed}: {DateTime.Now.ToString(mainWindow.Settings.DateFormat)}");

                #endregion

                #region Replace COBE section

                // Each slot is found by scanning PersonsListHere for the first person for whom
                // MatchesPersonIDOrID returns true against the stored ID. FirstOrDefault yields
                // null when nobody matches, and that null is what drops the slot's line below.
                var cobePerson = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.COBEPersonID));
                var cobeAssistant1Person = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.COBEAssistant1PersonID));
                var cobeAssistant2Person = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.COBEAssistant2PersonID));

                // Text is built up from empty, so a section with no people found ends as an empty
                // string and is still passed to the replace call.
                string cobeText = string.Empty;
                // The holder's line gets no suffix. Every line except the last one ends in
                // Environment.NewLine, so the lines stay apart whichever slots are filled.
                cobeText += (cobePerson != null) ? mainWindow.GetPersonLabel(cobePerson.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                // Assistants are marked by appending the localized SPACECHAR and
                // AssistantWithBrackets after the label. Each label is looked up by the found
                // person's own ID, not by the stored congregation ID.
                cobeText += (cobeAssistant1Person != null) ? mainWindow.GetPersonLabel(cobeAssistant1Person.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                // The second assistant adds no line break because nothing can follow it, so a
                // fully filled section needs no trimming.
                cobeText += (cobeAssistant2Person != null) ? mainWindow.GetPersonLabel(cobeAssistant2Person.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                // TrimEnd removes any run of trailing CR and LF characters. For example, holder
                // plus first assistant builds "Holder\r\nA1 suffix\r\n", which becomes
                // "Holder\r\nA1 suffix". Without the trim, the document would show an empty last
                // line.
                cobeText = cobeText.TrimEnd('\r', '\n');
                // The marker is replaced only after the whole block of names is ready, so it is
                // swapped once rather than once per person.
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_COBECongregationName, cobeText);

                #endregion

                #region Replace AttendantsServant section

                // Three separate scans of the list run for each section, and each scan stops at
                // its first match. With nineteen sections, one export makes 57 such scans.
                var attendantsServant = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AttendantsServantPersonID));
                var attendantsServantAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AttendantsServantAssistant1PersonID));
                var attendantsServantAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AttendantsServantAssistant2PersonID));

                // When none of the three IDs match anyone, all three ternaries add string.Empty,
                // so the text stays empty, TrimEnd leaves it empty, and an empty string is what
                // reaches the replace call.
                string attendantsServantText = string.Empty;
                attendantsServantText += (attendantsServant != null) ? mainWindow.GetPersonLabel(attendantsServant.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                attendantsServantText += (attendantsServantAssistant1 != null) ? mainWindow.GetPersonLabel(attendantsServantAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                attendantsServantText += (attendantsServantAssistant2 != null) ? mainWindow.GetPersonLabel(attendantsServantAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                attendantsServantText = attendantsServantText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AttendantsServantInCongregation, attendantsServantText);

                #endregion

                #region Replace Audio & Video Support Coordinator section

                // Slots are independent: the holder can be missing while assistants are present.
                // The lookups do not depend on each other, so their order only decides line order.
                var audioVideoCoordinator = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AudioVideoSupportCoordinatorPersonID));
                var audioVideoCoordinatorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID));
                var audioVideoCoordinatorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID));

                string audioVideoCoordinatorText = string.Empty;
                // When only the second assistant is found, the first two ternaries add nothing, so
                // the text starts directly with that assistant's line. No leading blank line
                // appears, because line breaks are only added after a name.
                audioVideoCoordinatorText += (audioVideoCoordinator != null) ? mainWindow.GetPersonLabel(audioVideoCoordinator.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                audioVideoCoordinatorText += (audioVideoCoordinatorAssistant1 != null) ? mainWindow.GetPersonLabel(audioVideoCoordinatorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                audioVideoCoordinatorText += (audioVideoCoordinatorAssistant2 != null) ? mainWindow.GetPersonLabel(audioVideoCoordinatorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                audioVideoCoordinatorText = audioVideoCoordinatorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AudioVideoSupportCoordinatorInCong, audioVideoCoordinatorText);

                #endregion

                #region Replace Public Talk Coordinator section

                var publicTalkCoordinator = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.PublicTalkCoordinatorPersonID));
                var publicTalkCoordinatorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.PublicTalkCoordinatorAssistant1PersonID));
                var publicTalkCoordinatorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.PublicTalkCoordinatorAssistant2PersonID));

                // With the holder and the second assistant found but no first assistant, the text
                // is "Holder\r\nA2 suffix". It already ends in a name, so the trim below changes
                // nothing.
                string publicTalkCoordinatorText = string.Empty;
                publicTalkCoordinatorText += (publicTalkCoordinator != null) ? mainWindow.GetPersonLabel(publicTalkCoordinator.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                publicTalkCoordinatorText += (publicTalkCoordinatorAssistant1 != null) ? mainWindow.GetPersonLabel(publicTalkCoordinatorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                publicTalkCoordinatorText += (publicTalkCoordinatorAssistant2 != null) ? mainWindow.GetPersonLabel(publicTalkCoordinatorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                publicTalkCoordinatorText = publicTalkCoordinatorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_PublicTalkCoordinatorInCongregation, publicTalkCoordinatorText);

                #endregion

                #region Replace Secretary section

                var secretary = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.SecretaryPersonID));
                var secretaryAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.SecretaryAssistant1PersonID));
                var secretaryAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.SecretaryAssistant2PersonID));

                // With only the holder found, the text is "Holder" plus Environment.NewLine, which
                // the trim reduces to just the holder's label.
                string secretaryText = string.Empty;
                secretaryText += (secretary != null) ? mainWindow.GetPersonLabel(secretary.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                secretaryText += (secretaryAssistant1 != null) ? mainWindow.GetPersonLabel(secretaryAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                secretaryText += (secretaryAssistant2 != null) ? mainWindow.GetPersonLabel(secretaryAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                secretaryText = secretaryText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_SecretaryInCongregation, secretaryText);

                #endregion

                #region Replace Reports Servant section

                var reportsServant = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ReportsServantPersonID));
                var reportsServantAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ReportsServantAssistant1PersonID));
                var reportsServantAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ReportsServantAssistant2PersonID));

                // The order is fixed by these lines (holder, then first assistant, then second
                // assistant), no matter where the people sit in PersonsListHere.
                string reportsServantText = string.Empty;
                reportsServantText += (reportsServant != null) ? mainWindow.GetPersonLabel(reportsServant.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                reportsServantText += (reportsServantAssistant1 != null) ? mainWindow.GetPersonLabel(reportsServantAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                reportsServantText += (reportsServantAssistant2 != null) ? mainWindow.GetPersonLabel(reportsServantAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                // With the holder and first assistant found and no second assistant, this trim
                // removes the CR and LF left by the first assistant's line.
                reportsServantText = reportsServantText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_ReportsServantInCongregation, reportsServantText);

                #endregion

                #region Replace Accounts Servant section

                var accountsServant = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AccountsServantPersonID));
                var accountsServantAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AccountsServantAssistant1PersonID));
                var accountsServantAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AccountsServantAssistant2PersonID));

                // When only the first assistant is found, the section is that one line, suffix
                // included, and its trailing break is trimmed below.
                string accountsServantText = string.Empty;
                accountsServantText += (accountsServant != null) ? mainWindow.GetPersonLabel(accountsServant.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                accountsServantText += (accountsServantAssistant1 != null) ? mainWindow.GetPersonLabel(accountsServantAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                accountsServantText += (accountsServantAssistant2 != null) ? mainWindow.GetPersonLabel(accountsServantAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                accountsServantText = accountsServantText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AccountsServantInCongregation, accountsServantText);

                #endregion

                #region Replace Service Overseer section

                var serviceOverseer = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ServiceOverseerPersonID));
                var serviceOverseerAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ServiceOverseerAssistant1PersonID));
                var serviceOverseerAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.ServiceOverseerAssistant2PersonID));

                // When all three are found, the text is three lines with breaks after the first
                // two only, for example "Holder\r\nA1 suffix\r\nA2 suffix". The trim then finds
                // nothing to remove.
                string serviceOverseerText = string.Empty;
                serviceOverseerText += (serviceOverseer != null) ? mainWindow.GetPersonLabel(serviceOverseer.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                serviceOverseerText += (serviceOverseerAssistant1 != null) ? mainWindow.GetPersonLabel(serviceOverseerAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                serviceOverseerText += (serviceOverseerAssistant2 != null) ? mainWindow.GetPersonLabel(serviceOverseerAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                serviceOverseerText = serviceOverseerText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_ServiceOverseerInCongregation, serviceOverseerText);

                #endregion

                #region Replace Literature Servant section

                // If the same ID is stored in two slots, both lookups return the same person, so
                // that name appears twice, once plain and once with the assistant suffix. Nothing
                // here removes duplicates.
                var literatureServant = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LiteratureServantPersonID));
                var literatureServantAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LiteratureServantAssistant1PersonID));
                var literatureServantAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LiteratureServantAssistant2PersonID));

                string literatureServantText = string.Empty;
                literatureServantText += (literatureServant != null) ? mainWindow.GetPersonLabel(literatureServant.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                literatureServantText += (literatureServantAssistant1 != null) ? mainWindow.GetPersonLabel(literatureServantAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                literatureServantText += (literatureServantAssistant2 != null) ? mainWindow.GetPersonLabel(literatureServantAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                literatureServantText = literatureServantText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_LiteratureServantInCongregation, literatureServantText);

                #endregion

                #region Replace Territory Servant section

                // A stored ID that matches nobody in PersonsListHere gives null, and that slot is
                // skipped without any error, exactly as for an empty slot.
                var territoryServant = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.TerritoryServantPersonID));
                var territoryServantAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.TerritoryServantAssistant1PersonID));
                var territoryServantAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.TerritoryServantAssistant2PersonID));

                string territoryServantText = string.Empty;
                territoryServantText += (territoryServant != null) ? mainWindow.GetPersonLabel(territoryServant.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                territoryServantText += (territoryServantAssistant1 != null) ? mainWindow.GetPersonLabel(territoryServantAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                territoryServantText += (territoryServantAssistant2 != null) ? mainWindow.GetPersonLabel(territoryServantAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                territoryServantText = territoryServantText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_TerritoryServantInCongregation, territoryServantText);

                #endregion

                #region Replace LMMO section

                // Section variables here use short names, but the pattern is unchanged: stored IDs
                // for the holder and two assistants, then LMMOInCongregation as the marker.
                var lmmOverseer = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LMMOPersonID));
                var lmmOverseerAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LMMOAssistant1PersonID));
                var lmmOverseerAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.LMMOAssistant2PersonID));

                string lmmText = string.Empty;
                lmmText += (lmmOverseer != null) ? mainWindow.GetPersonLabel(lmmOverseer.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                lmmText += (lmmOverseerAssistant1 != null) ? mainWindow.GetPersonLabel(lmmOverseerAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                lmmText += (lmmOverseerAssistant2 != null) ? mainWindow.GetPersonLabel(lmmOverseerAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                // Environment.NewLine is "\r\n" on Windows. Because TrimEnd treats its arguments
                // as a set, it removes a trailing "\r\n", a lone "\n" or repeated pairs alike.
                lmmText = lmmText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_LMMOInCongregation, lmmText);

                #endregion

                #region Replace Auxiliary Counselor section

                // When two people in the list both satisfy MatchesPersonIDOrID for one stored ID,
                // FirstOrDefault returns whichever comes first in PersonsListHere, and the other
                // never appears.
                var auxiliaryCounselor = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AuxiliaryCounselorPersonID));
                var auxiliaryCounselorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AuxiliaryCounselorAssistant1PersonID));
                var auxiliaryCounselorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.AuxiliaryCounselorAssistant2PersonID));

                string auxiliaryCounselorText = string.Empty;
                auxiliaryCounselorText += (auxiliaryCounselor != null) ? mainWindow.GetPersonLabel(auxiliaryCounselor.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                auxiliaryCounselorText += (auxiliaryCounselorAssistant1 != null) ? mainWindow.GetPersonLabel(auxiliaryCounselorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                auxiliaryCounselorText += (auxiliaryCounselorAssistant2 != null) ? mainWindow.GetPersonLabel(auxiliaryCounselorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                auxiliaryCounselorText = auxiliaryCounselorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_AuxiliaryCounselorInCongregation, auxiliaryCounselorText);

                #endregion

                #region Replace Watchtower Study Conductor section

                // Every label in this method is made with the same nameFormat and the same false
                // third argument, so each person is rendered the same way in every section.
                var watchtowerStudyConductor = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.WatchtowerStudyConductorPersonID));
                var watchtowerStudyConductorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.WatchtowerStudyConductorAssistant1PersonID));
                var watchtowerStudyConductorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.WatchtowerStudyConductorAssistant2PersonID));

                string watchtowerStudyConductorText = string.Empty;
                watchtowerStudyConductorText += (watchtowerStudyConductor != null) ? mainWindow.GetPersonLabel(watchtowerStudyConductor.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                watchtowerStudyConductorText += (watchtowerStudyConductorAssistant1 != null) ? mainWindow.GetPersonLabel(watchtowerStudyConductorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                watchtowerStudyConductorText += (watchtowerStudyConductorAssistant2 != null) ? mainWindow.GetPersonLabel(watchtowerStudyConductorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                watchtowerStudyConductorText = watchtowerStudyConductorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_WatchtowerStudyConductorInCongregation, watchtowerStudyConductorText);

                #endregion

                #region Replace MaintenanceCoordinator section

                // Each section reads the congregation's stored IDs fresh at export time, so a
                // change made in the view model before the call shows up in the output.
                var maintenanceCoordinator = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.MaintenanceCoordinatorPersonID));
                var maintenanceCoordinatorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.MaintenanceCoordinatorAssistant1PersonID));
                var maintenanceCoordinatorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.MaintenanceCoordinatorAssistant2PersonID));

                string maintenanceCoordinatorText = string.Empty;
                maintenanceCoordinatorText += (maintenanceCoordinator != null) ? mainWindow.GetPersonLabel(maintenanceCoordinator.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                maintenanceCoordinatorText += (maintenanceCoordinatorAssistant1 != null) ? mainWindow.GetPersonLabel(maintenanceCoordinatorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                maintenanceCoordinatorText += (maintenanceCoordinatorAssistant2 != null) ? mainWindow.GetPersonLabel(maintenanceCoordinatorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                maintenanceCoordinatorText = maintenanceCoordinatorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_MaintenanceCoordinatorInCongregation, maintenanceCoordinatorText);

                #endregion

                #region Replace Cleaning Coordinator section

                // If two different slots hold the same person, that person is listed once per
                // slot, with or without the suffix as each slot dictates.
                var cleaningCoordinator = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CleaningCoordinatorPersonID));
                var cleaningCoordinatorAssistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CleaningCoordinatorAssistant1PersonID));
                var cleaningCoordinatorAssistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CleaningCoordinatorAssistant2PersonID));

                string cleaningCoordinatorText = string.Empty;
                cleaningCoordinatorText += (cleaningCoordinator != null) ? mainWindow.GetPersonLabel(cleaningCoordinator.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                cleaningCoordinatorText += (cleaningCoordinatorAssistant1 != null) ? mainWindow.GetPersonLabel(cleaningCoordinatorAssistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                cleaningCoordinatorText += (cleaningCoordinatorAssistant2 != null) ? mainWindow.GetPersonLabel(cleaningCoordinatorAssistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                cleaningCoordinatorText = cleaningCoordinatorText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CleaningCoordinatorInCongregation, cleaningCoordinatorText);

                #endregion

                #region Replace Kingdom Hall Operating Committee section

                // This committee section treats its three IDs as equal members. No
                // holder-versus-assistant split exists here, and no assistant suffix is added to
                // any line.
                var kingdomHallOperatingCommittee1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.KingdomHallOperatingCommittee1PersonID));
                var kingdomHallOperatingCommittee2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.KingdomHallOperatingCommittee2PersonID));
                var kingdomHallOperatingCommittee3 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.KingdomHallOperatingCommittee3PersonID));

                // With members one and three found and member two not, the text is "M1\r\nM3".
                // Member two's line is simply left out, so no gap is left between the names.
                string kingdomHallOperatingCommitteeText = string.Empty;
                kingdomHallOperatingCommitteeText += (kingdomHallOperatingCommittee1 != null) ? mainWindow.GetPersonLabel(kingdomHallOperatingCommittee1.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                kingdomHallOperatingCommitteeText += (kingdomHallOperatingCommittee2 != null) ? mainWindow.GetPersonLabel(kingdomHallOperatingCommittee2.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                // The third member adds no break, matching the last line of the other sections.
                // The trim below only matters when this member is missing.
                kingdomHallOperatingCommitteeText += (kingdomHallOperatingCommittee3 != null) ? mainWindow.GetPersonLabel(kingdomHallOperatingCommittee3.ID, nameFormat, false) : string.Empty;

                kingdomHallOperatingCommitteeText = kingdomHallOperatingCommitteeText.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_KingdomHallOperatingCommitteeInCongregation, kingdomHallOperatingCommitteeText);

                #endregion

                #region Replace Custom Responsibility 1 section

                // The people for the custom responsibilities are filled the same way as the fixed
                // ones. Their section headings were filled earlier from the congregation's custom
                // title fields.
                var customResponsibility1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility1PersonID));
                var customResponsibility1Assistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility1Assistant1PersonID));
                var customResponsibility1Assistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility1Assistant2PersonID));

                string customResponsibility1Text = string.Empty;
                customResponsibility1Text += (customResponsibility1 != null) ? mainWindow.GetPersonLabel(customResponsibility1.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                customResponsibility1Text += (customResponsibility1Assistant1 != null) ? mainWindow.GetPersonLabel(customResponsibility1Assistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                customResponsibility1Text += (customResponsibility1Assistant2 != null) ? mainWindow.GetPersonLabel(customResponsibility1Assistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                customResponsibility1Text = customResponsibility1Text.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility1InCongregation, customResponsibility1Text);

                #endregion

                #region Replace Custom Responsibility 2 section

                // Custom responsibility 2 has its own stored IDs and its own marker, so it fills
                // correctly even when responsibility 1 is left empty.
                var customResponsibility2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility2PersonID));
                var customResponsibility2Assistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility2Assistant1PersonID));
                var customResponsibility2Assistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility2Assistant2PersonID));

                string customResponsibility2Text = string.Empty;
                customResponsibility2Text += (customResponsibility2 != null) ? mainWindow.GetPersonLabel(customResponsibility2.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                customResponsibility2Text += (customResponsibility2Assistant1 != null) ? mainWindow.GetPersonLabel(customResponsibility2Assistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                customResponsibility2Text += (customResponsibility2Assistant2 != null) ? mainWindow.GetPersonLabel(customResponsibility2Assistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                customResponsibility2Text = customResponsibility2Text.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility2InCongregation, customResponsibility2Text);

                #endregion

                #region Replace Custom Responsibility 3 section

                // This is the last substitution. Everything above must be finished before the
                // regex cleanup, which acts on the document as it stands at that point.
                var customResponsibility3 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility3PersonID));
                var customResponsibility3Assistant1 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility3Assistant1PersonID));
                var customResponsibility3Assistant2 = mainWindow.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(mainWindow.Congregation.CustomResponsibility3Assistant2PersonID));

                string customResponsibility3Text = string.Empty;
                customResponsibility3Text += (customResponsibility3 != null) ? mainWindow.GetPersonLabel(customResponsibility3.ID, nameFormat, false) + Environment.NewLine : string.Empty;
                customResponsibility3Text += (customResponsibility3Assistant1 != null) ? mainWindow.GetPersonLabel(customResponsibility3Assistant1.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets + Environment.NewLine : string.Empty;
                customResponsibility3Text += (customResponsibility3Assistant2 != null) ? mainWindow.GetPersonLabel(customResponsibility3Assistant2.ID, nameFormat, false) + mainWindow.CongregationLanguageUI.SPACECHAR + mainWindow.CongregationLanguageUI.AssistantWithBrackets : string.Empty;

                // Same trim as the other sections: an empty result stays empty, and a result
                // ending in a name is left unchanged.
                customResponsibility3Text = customResponsibility3Text.TrimEnd('\r', '\n');
                HelperMethods.ReplaceDocumentText(document, Properties.Resources.Text_CustomResponsibility3InCongregation, customResponsibility3Text);

                #endregion

                // The pattern comes from resources and is compiled on every export. It is not
                // built from user input.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(Properties.Resources.Text_GraySelectableTextPattern);
                // Every match anywhere in the document is replaced with nothing. Because this runs
                // after all substitutions, it also removes matching text that came from names or
                // titles just inserted.
                document.Replace(regex, string.Empty);

                // The four ExportFormat values are checked one by one. A value outside these four
                // writes no file, and control still reaches Close and return true.
                if (exportFormat is ExportFormat.Word)
                    document.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
                else if (exportFormat is ExportFormat.PDF)
                    document.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
                else if (exportFormat is ExportFormat.RTF)
                    document.SaveToFile(outputPath, Spire.Doc.FileFormat.Rtf);
                else if (exportFormat is ExportFormat.Image)
                {
                    // SaveToImages with page index 0 renders only the first page, so content on
                    // later pages is missing from the picture. The rendered page is then written
                    // as PNG on the next line, despite the Bitmap image type requested here.
                    var image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    // The file is written as PNG at outputPath whatever extension that path has,
                    // so the caller's path decides the file name but not the encoding.
                    image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                }

                // The document is closed only on the success path, after the output has been
                // written. Closing it earlier would leave nothing to save.
                document.Close();

                // True means only that no exception occurred and the input file existed. It does
                // not confirm that a file was written for every format value.
                return true;
            }
            else
                return false;
        }
        catch (Exception ex)
        {
            // The exception goes to the program's reporting helper with the UI reference held by
            // the view model, so the caller sees only false and never the exception.
            HelperMethods.ReportException(ex, mainWindow.ProgramUI);
            // Load errors, lookup errors and save errors all end here as the same false that a
            // missing input file produces, so a caller cannot tell them apart by the return value
            // alone.
            return false;
        }
    }
}
