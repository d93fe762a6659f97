/*
 * Picks which report template to preselect for the report type currently chosen in the view model.
 * GetDefaultTemplate tests SelectedReportType against a chain of report types. The branch that
 * matches searches TemplatesAvailable in one of two ways: it looks for a template whose Name
 * equals a per-report "Last…" value on appContext.Settings, or it uses a MatchesLast… predicate
 * method of this class. Only the first template that matches in the list counts. If no branch
 * applies or nothing matches, the method falls back to the first template whose name contains one
 * of two resource strings, chosen by the PaperSize setting. The method assigns no field itself and
 * only reads SelectedReportType, TemplatesAvailable and the settings.
 */
using System.Linq;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Returns the remembered template for the selected report type, or else the paper-size
        /// fallback, or null when neither search finds anything, so callers must allow a null
        /// result. LINQ's FirstOrDefault throws ArgumentNullException if TemplatesAvailable is
        /// null, so the list must be set before this is called.
        /// </summary>
        public ReportTemplate GetDefaultTemplate()
        {
            // Starting at null means any report type missing from the chain below keeps null and
            // goes straight to the paper-size fallback at the end. A new ReportType member
            // therefore needs its own branch here, or it will always get the fallback template.
            ReportTemplate template = null;

            // Each test compares SelectedReportType with a single enum member, so at most one
            // branch runs. The order of the branches changes only how many comparisons happen, not
            // which template comes back.
            if (SelectedReportType == ReportType.WeeklyOverview)
            {
                // Example: if LastWeeklyOverview is "B" and TemplatesAvailable holds templates
                // named "A", "B", "B" in that order, FirstOrDefault stops at the second item and
                // returns it. The third item is never looked at, so if two templates share a name,
                // the earlier one in the list always wins.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastWeeklyOverview);
            }
            else if (SelectedReportType == ReportType.FieldServiceGroups)
            {
                // The method-group form passes MatchesLastFieldServiceGroups as the predicate, so
                // that method alone decides whether a template fits. Its rule can differ from the
                // plain name equality used by the lambda branches, such as the WeeklyOverview one
                // above.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastFieldServiceGroups);
            }
            else if (SelectedReportType == ReportType.OtherGroups)
            {
                // The lambda reads appContext.Settings.LastOtherGroups again for every template it
                // tests, not once per call. A setting changed between two calls is seen on the
                // next call without any extra refresh.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastOtherGroups);
            }
            else if (SelectedReportType == ReportType.CongregationAnnouncements)
            {
                // string == compares by value, so the match is exact and case-sensitive: "Notices"
                // does not match "notices". If both the setting and a template's Name are null,
                // they compare equal, and that template is returned.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastCongregationAnnouncements);
            }
            else if (SelectedReportType == ReportType.CongregationEvents)
            {
                // A predicate that returns true for no template gives null, and that null falls
                // through to the paper-size fallback like any other miss.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCongregationEvents);
            }
            else if (SelectedReportType == ReportType.CongregationSummary)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCongregationSummary);
            }
            else if (SelectedReportType == ReportType.CongregationResponsibilities)
            {
                // Only the setting read differs between the name-equality branches; each report
                // type has its own "Last…" value, so remembering a template for one report type
                // never changes the default for another.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastCongregationResponsibilities);
            }
            else if (SelectedReportType == ReportType.LiteratureRequests)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastLiteratureRequests);
            }
            else if (SelectedReportType == ReportType.LiteratureRequestsRecurring)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastLiteratureRequestsRecurring);
            }
            else if (SelectedReportType == ReportType.AllAssignmentsAndDutiesByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastAllAssignmentsAndDutiesByPerson);
            }
            else if (SelectedReportType == ReportType.S10CongregationAnalysisReport)
            {
                // Like every predicate branch, the search stops at the first template for which
                // MatchesLastS10CongregationAnalysisReport returns true. The predicate is never
                // called for the templates after that one.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastS10CongregationAnalysisReport);
            }
            else if (SelectedReportType == ReportType.S21PublisherCards)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastS21PublisherCards);
            }
            else if (SelectedReportType == ReportType.S21PublisherCardsForCO)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastS21PublisherCardsForCO);
            }
            else if (SelectedReportType == ReportType.GroupFieldServiceReportsCollection)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastGroupFieldServiceReportsCollection);
            }
            else if (SelectedReportType == ReportType.CongregationFieldServiceSummary)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCongregationFieldServiceSummary);
            }
            else if (SelectedReportType == ReportType.GroupFieldServiceSummary)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastGroupFieldServiceSummary);
            }
            else if (SelectedReportType == ReportType.PublishersFieldServiceSummary)
            {
                // PublishersFieldServiceSummary uses exact name equality here, while the
                // neighbouring field-service summary types use predicate methods; a change to how
                // one of them matches does not carry over to the others.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPublishersFieldServiceSummary);
            }
            else if (SelectedReportType == ReportType.JWOrgSummary)
            {
                // ReportType.JWOrgSummary is paired with MatchesLastPublisherJWOrgSummary. The
                // pairing is set only by this branch, not by the names matching, so renaming
                // either one means updating this line.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublisherJWOrgSummary);
            }
            else if (SelectedReportType == ReportType.MissingReports)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastMissingReports);
            }
            else if (SelectedReportType == ReportType.Pioneers)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPioneers);
            }
            else if (SelectedReportType == ReportType.RegularPioneerHours)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastRegularPioneerHours);
            }
            else if (SelectedReportType == ReportType.Baptized1Year)
            {
                // An empty or stale LastBaptized1Year value, one that matches no template name,
                // gives null here and leads to the fallback below rather than to an error.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastBaptized1Year);
            }
            else if (SelectedReportType == ReportType.PersonList)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPersonList);
            }
            else if (SelectedReportType == ReportType.PersonContactInformation)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonContactInformation);
            }
            else if (SelectedReportType == ReportType.PersonDetailedInformation)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonDetailedInformation);
            }
            else if (SelectedReportType == ReportType.PersonInformationCheck)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonInformationCheck);
            }
            else if (SelectedReportType == ReportType.PersonsMissingInformation)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonsMissingInformation);
            }
            else if (SelectedReportType == ReportType.PersonsSpiritualSummary)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPersonsSpiritualSummary);
            }
            else if (SelectedReportType == ReportType.EmergencyContactList)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastEmergencyContactList);
            }
            else if (SelectedReportType == ReportType.EmergencyContactListCondensed)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastEmergencyContactListCondensed);
            }
            else if (SelectedReportType == ReportType.CongregationResponsibilitiesByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastCongregationResponsibilitiesByPerson);
            }
            else if (SelectedReportType == ReportType.UserAccess)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastUserAccess);
            }
            else if (SelectedReportType == ReportType.PersonAwayPeriods)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonAwayPeriods);
            }
            else if (SelectedReportType == ReportType.LastVisited)
            {
                // The setting consulted for ReportType.LastVisited is LastLastVisited, the "Last"
                // prefix used by every setting here followed by the report's own name.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastLastVisited);
            }
            else if (SelectedReportType == ReportType.PersonsWithPrintedPublications)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPersonsWithPrintedPublications);
            }
            else if (SelectedReportType == ReportType.PersonsWithKingdomHallKey)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPersonsWithKingdomHallKey);
            }
            else if (SelectedReportType == ReportType.ApprovedAssignmentsAndDutiesByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastApprovedAssignmentsAndDutiesByPerson);
            }
            else if (SelectedReportType == ReportType.DutiesPersonList)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastDutiesPersonList);
            }
            else if (SelectedReportType == ReportType.WeekendAssignmentsPersonList)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastWeekendAssignmentsPersonList);
            }
            else if (SelectedReportType == ReportType.FieldServiceAssignmentsPersonList)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastFieldServiceAssignmentsPersonList);
            }
            else if (SelectedReportType == ReportType.NWPAppPersons)
            {
                // ReportType.NWPAppPersons is paired with MatchesLastAppPersons. Keep this pairing
                // in step if either name changes.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastAppPersons);
            }
            else if (SelectedReportType == ReportType.LifeAndMinistrySchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastLifeAndMinistrySchedule);
            }
            else if (SelectedReportType == ReportType.ChairmanOutline)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastChairmanOutline);
            }
            else if (SelectedReportType == ReportType.AssignmentSlips)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastAssignmentSlips);
            }
            else if (SelectedReportType == ReportType.SchoolWorksheets)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastSchoolWorksheets);
            }
            else if (SelectedReportType == ReportType.ApprovedCLMAssignmentsByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastApprovedCLMAssignmentsByPerson);
            }
            else if (SelectedReportType == ReportType.SchoolUsageHistory)
            {
                // SchoolUsageHistory and NonSchoolUsageHistory each read their own setting, so the
                // two reports keep separate remembered templates even though they sit next to each
                // other in the chain.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastSchoolUsageHistory);
            }
            else if (SelectedReportType == ReportType.NonSchoolUsageHistory)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastNonSchoolUsageHistory);
            }
            else if (SelectedReportType == ReportType.LocalNeeds)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastLocalNeeds);
            }
            else if (SelectedReportType == ReportType.PublicTalkSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicTalkSchedule);
            }
            else if (SelectedReportType == ReportType.PublicTalkAssignments)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicTalkAssignments);
            }
            else if (SelectedReportType == ReportType.AwayPublicTalksList)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastAwayPublicTalksList);
            }
            else if (SelectedReportType == ReportType.UpcomingPublicSpeakers)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastUpcomingPublicSpeakers);
            }
            else if (SelectedReportType == ReportType.VisitingSpeakerInvitations)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastVisitingSpeakerInvitations);
            }
            else if (SelectedReportType == ReportType.PublicSpeakersList)
            {
                // As with every branch, no check is made that the returned template belongs to the
                // selected report type beyond what the name or predicate match implies.
                // TemplatesAvailable is trusted to hold suitable candidates.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicSpeakersList);
            }
            else if (SelectedReportType == ReportType.PublicSpeakersAvailability)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicSpeakersAvailability);
            }
            else if (SelectedReportType == ReportType.PublicTalkHistory)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPublicTalkHistory);
            }
            else if (SelectedReportType == ReportType.PublicTalkHistoryByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPublicTalkHistoryByPerson);
            }
            else if (SelectedReportType == ReportType.PublicSpeakersExchangeSummary)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPublicSpeakersExchangeSummary);
            }
            else if (SelectedReportType == ReportType.PublicSpeakersExchangeHistory)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicSpeakersExchangeHistory);
            }
            else if (SelectedReportType == ReportType.PublicTalkOutlineAvailability)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicTalkOutlineAvailability);
            }
            else if (SelectedReportType == ReportType.DutiesSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastDutiesSchedule);
            }
            else if (SelectedReportType == ReportType.DutiesUsageHistory)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastDutiesUsageHistory);
            }
            else if (SelectedReportType == ReportType.CleaningSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCleaningSchedule);
            }
            else if (SelectedReportType == ReportType.GardenCareSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastGardenCareSchedule);
            }
            else if (SelectedReportType == ReportType.TerritoryAssignmentRecords)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastTerritoryAssignmentRecords);
            }
            else if (SelectedReportType == ReportType.TerritoriesAssigned)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastTerritoriesAssigned);
            }
            else if (SelectedReportType == ReportType.AvailableTerritories)
            {
                // If the AvailableTerritories setting names a template that has since been removed
                // from TemplatesAvailable, the lookup simply returns null and the fallback takes
                // over.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastAvailableTerritories);
            }
            else if (SelectedReportType == ReportType.TerritoryCoverage)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastTerritoryCoverage);
            }
            else if (SelectedReportType == ReportType.TerritoryCards)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastTerritoryCards);
            }
            else if (SelectedReportType == ReportType.TerritoryAddresses)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastTerritoryAddresses);
            }
            else if (SelectedReportType == ReportType.LetterWritingMaps)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastLetterWritingMaps);
            }
            else if (SelectedReportType == ReportType.PhoneWitnessingMaps)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastPhoneWitnessingMaps);
            }
            else if (SelectedReportType == ReportType.TerritoryNotes)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastTerritoryNotes);
            }
            else if (SelectedReportType == ReportType.AddressNotesFromPublishers)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastAddressNotesFromPublishers);
            }
            else if (SelectedReportType == ReportType.Campaigns)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCampaigns);
            }
            else if (SelectedReportType == ReportType.MaintenanceCalendar)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastMaintenanceCalendar);
            }
            else if (SelectedReportType == ReportType.MaintenanceScheduleYearly)
            {
                // MaintenanceScheduleYearly matches by name while MaintenanceScheduleMonthly below
                // uses a predicate, so the two schedule reports follow different matching rules.
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastMaintenanceScheduleYearly);
            }
            else if (SelectedReportType == ReportType.MaintenanceScheduleMonthly)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastMaintenanceScheduleMonthly);
            }
            else if (SelectedReportType == ReportType.MaintenanceDutiesByPerson)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastMaintenanceDutiesByPerson);
            }
            else if (SelectedReportType == ReportType.FieldServiceSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastFieldServiceSchedule);
            }
            else if (SelectedReportType == ReportType.PublicWitnessingSchedule)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicWitnessingSchedule);
            }
            else if (SelectedReportType == ReportType.PublicWitnessingLocationsUtilization)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicWitnessingLocationsUtilization);
            }
            else if (SelectedReportType == ReportType.PublicWitnessingPublishersReservations)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastPublicWitnessingPublishersReservations);
            }
            else if (SelectedReportType == ReportType.CircuitOverseerReport)
            {
                template = TemplatesAvailable.FirstOrDefault(a => a.Name == appContext.Settings.LastCircuitOverseerReport);
            }
            else if (SelectedReportType == ReportType.CircuitOverseerVisitSchedule)
            {
                // ReportType.CircuitOverseerVisitSchedule is paired with
                // MatchesLastCOVisitSchedule, whose name uses the shorter CO form.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCOVisitSchedule);
            }
            else if (SelectedReportType == ReportType.CODetailsHostShepherdingMeals)
            {
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCODetailsHostShepherdingMeals);
            }
            else if (SelectedReportType == ReportType.COListScheduledFieldMinistry)
            {
                // This is the last report type in the chain; every other SelectedReportType value
                // leaves template null at this point.
                template = TemplatesAvailable.FirstOrDefault(MatchesLastCOListScheduledFieldMinistry);
            }


            // The "is null" pattern ignores any == operator that ReportTemplate might define, so
            // this test checks only for a real null reference. A found template is returned at
            // once, so the remembered choice always takes priority over the paper-size fallback.
            if (!(template is null))
            {
                return template;
            }

            // The fallback picks between two resource strings: PaperSize equal to exactly 1
            // selects the first key, and any other value, including 0, selects the second. It then
            // returns the first template whose Name contains that text, using the ordinal,
            // case-sensitive string.Contains. Example: with PaperSize 2 and no remembered match,
            // the first template whose name includes the second string is returned. A template
            // earlier in the list with a null Name would throw NullReferenceException here. If no
            // name contains the string, the method returns null.
            return TemplatesAvailable.FirstOrDefault(a => a.Name.Contains(appContext.Settings.PaperSize == 1 ? ResourceStrings.GetString(-280885445) : ResourceStrings.GetString(-280885502)));
        }
    }
}
