/*
 * Works out, for the current user's dashboard, which role panels to show and whether each area's
 * tasks are complete or overdue. The completion and overdue properties are recomputed on every
 * read from context settings, shared persons and status flags kept elsewhere in the class.
 * UpdateRoles clears RolesText and every Show flag, then checks the current person against each
 * congregation role's main and two assistant IDs. Each match appends a localized role name, turns
 * on that role's panels and runs the refresh methods for those areas. Circuit overseer visit
 * checklists count as complete when no visit is upcoming, and as overdue once the visit date is
 * within seven days.
 */
using System;
using System.Linq;
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        //COVisit
        public bool HasUpcomingCOVisitNotPreparedServiceOverseer
        {
            get
            {
                // True only while a visit is upcoming and the service overseer's preparation has
                // not been marked complete; with no upcoming visit it is always false.
                return HasUpcomingCOVisit && !COVisitPreparationCompleteServiceOverseer;
            }
        }

        /// <summary>
        /// A plain wrapper over pendingDate55 that raises no change notification, so bindings to it
        /// or to the texts derived from it refresh only when they are notified some other way.
        /// </summary>
        public DateTime UpcomingCOVisitDate
        {
            get { return pendingDate55; }
            set { pendingDate55 = value; }
        }

        public string UpcomingCircuitOverseerVisitText
        {
            get 
            {
                if (!HasUpcomingCOVisit)
                {
                    return string.Empty;
                }
                else
                {
                    // TimeSpan.Days truncates the full date-time difference rather than comparing
                    // calendar dates, and Math.Max turns a past visit into 0. For example, a visit
                    // 9.6 days away shows "(9 days)", and a visit that has passed shows "(0
                    // days)".
                    return context.ProgramUI.UpcomingCircuitOverseerVisit + context.ProgramUI.SPACECHAR + UpcomingCOVisitDate.ToString(context.Settings.ShortDateFormat)
                        + " (" + Math.Max(0, (UpcomingCOVisitDate - DateTime.Now).Days).ToString() + context.ProgramUI.SPACECHAR + context.ProgramUI.Days.ToLower() + ")";
                }
            }                
        }

        public string PersonsNotRecentlyConnectedText
        {
            get { return pendingText159; }
            set
            {
                // The equality guard avoids raising notifications when the value is unchanged.
                // HasPersonsNotRecentlyConnected is raised as well because it depends on this
                // text.
                if (pendingText159 != value)
                {
                    pendingText159 = value;
                    RaisePropertyChanged("PersonsNotRecentlyConnectedText");
                    RaisePropertyChanged("HasPersonsNotRecentlyConnected");
                }
            }
        }

        public string AllPersonsRecentlyConnectedText
        {
            get 
            {
                // For a configured period of 6 this gives the localized sentence followed by "(6
                // months)", using the localized word for months.
                return context.ProgramUI.AllSharedPersonsRecentlyConnected + " (" + context.Settings.SharedPersonsNotRecentlyConnectedPeriod.ToString() + context.ProgramUI.SPACECHAR + context.ProgramUI.Months + ")";
            }
        }

        public bool HasAllPersonsRecentlyConnected
        {
            get 
            {
                // Null, empty or whitespace-only text all count as every shared person having
                // connected recently.
                return string.IsNullOrWhiteSpace(PersonsNotRecentlyConnectedText);
            }
        }

        public bool SharingPasswordNeedsUpdating
        {
            get
            {
                return context.ShouldChangeCongregationSharingPassword;
            }
        }

        public bool SharingOnlyOneAdministrator
        {
            get 
            {
                // Counts shared persons with Edit access to congregation administration. A result
                // of zero or one gives true, so IsCongregationSharingCompleted stays false until
                // at least two such administrators exist.
                return context.SharedPersons.Count(a => a.UserAccess.CongregationAdministration == ViewAccessTypes.Edit) <= 1;
            }
        }

        public bool IsCOVisitCOBECompleted
        {
            get
            {
                // With no upcoming visit the checklist is treated as done. Otherwise all seven
                // COBE checkbox settings must be set, and clearing any one of them makes the
                // result false.
                return !HasUpcomingCOVisit ||
                    (HasUpcomingCOVisit && context.Settings.COVisitCOBECheckbox1 && context.Settings.COVisitCOBECheckbox2 && context.Settings.COVisitCOBECheckbox3 && context.Settings.COVisitCOBECheckbox4 &&
                    context.Settings.COVisitCOBECheckbox5 && context.Settings.COVisitCOBECheckbox6 && context.Settings.COVisitCOBECheckbox7);
            }
        }

        public bool IsCOVisitCOBEOverdue
        {
            get
            {
                // Compares dates only. If today is the 1st, a visit on the 8th gives 8 <= 8 and is
                // overdue, while a visit on the 9th is not. A visit date already in the past also
                // counts as overdue while the checklist stays incomplete.
                return HasUpcomingCOVisit && !IsCOVisitCOBECompleted && UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
            }
        }

        public bool IsSecretaryFieldServiceGroupsCompleted
        {
            get 
            {
                // Both flags are kept elsewhere in the class. The group setup counts as done only
                // when no person lacks a group and no group lacks its overseer or assistant.
                return !HasNotAssignedGroupPerson1 && !HasFieldServiceGroupMissingOverseerAssistant1;
            }
        }

        public bool IsCOVisitSecretaryCompleted
        {
            get
            {
                // Same pattern as the COBE checklist, but with six secretary checkbox settings.
                return !HasUpcomingCOVisit ||
                    (HasUpcomingCOVisit && context.Settings.COVisitSecretaryCheckbox1 && context.Settings.COVisitSecretaryCheckbox2 && context.Settings.COVisitSecretaryCheckbox3 &&
                    context.Settings.COVisitSecretaryCheckbox4 && context.Settings.COVisitSecretaryCheckbox5 && context.Settings.COVisitSecretaryCheckbox6);
            }
        }

        public bool IsCOVisitSecretaryOverdue
        {
            get
            {
                // Uses the same seven-day, date-only window as IsCOVisitCOBEOverdue.
                return HasUpcomingCOVisit && !IsCOVisitSecretaryCompleted && UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
            }
        }

        public bool IsFieldServiceScheduleCompleted
        {
            get 
            {
                // Complete only when there are neither unscheduled field service meetings nor
                // conflicts with away periods.
                return !IsFieldServiceNotScheduled1 && !IsFieldServiceAwayConflicts1;
            }
        }

        public bool IsCOVisitServiceOverseerCompleted
        {
            get
            {
                // Same pattern again, with six service overseer checkbox settings; no upcoming
                // visit means complete.
                return !HasUpcomingCOVisit ||
                    (HasUpcomingCOVisit && context.Settings.COVisitServiceOverseerCheckbox1 && context.Settings.COVisitServiceOverseerCheckbox2 && context.Settings.COVisitServiceOverseerCheckbox3 &&
                    context.Settings.COVisitServiceOverseerCheckbox4 && context.Settings.COVisitServiceOverseerCheckbox5 && context.Settings.COVisitServiceOverseerCheckbox6);
            }
        }

        public bool IsCOVisitServiceOverseerOverdue
        {
            get
            {
                // Uses the same seven-day window, applied to the service overseer checklist.
                return HasUpcomingCOVisit && !IsCOVisitServiceOverseerCompleted && UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
            }
        }

        public bool IsGroupOverseerFieldServiceGroupsCompleted
        {
            get 
            {
                // Mixes a negated flag with a positive one: nothing may be missing a report, and
                // the contact information must be up to date.
                return !HasFieldServiceGroupMissingReportPerson1 && IsFieldServiceGroupContactInformationUpToDate;
            }
        }

        public bool IsCLMCompleted
        {
            get 
            {
                // Complete only if the first meeting part is scheduled and no assignment clashes
                // with an away period.
                return !IsCLMPart1NotScheduled && !HasCLMAwayPeriodConflict1;
            }
        }

        public bool IsPublicTalksCompleted
        {
            get
            {
                // Both the talks and the other weekend assignments must be scheduled.
                return PublicTalksScheduled && WeekendAssignmentsScheduled;
            }
        }

        public bool IsDutiesCompleted
        {
            get
            {
                // All three conditions must be clear: regular duties scheduled, no away conflicts,
                // and cleaning duties scheduled.
                return !IsDutiesNotScheduled1 && !IsDutiesAwayConflicts1 && !IsCleaningDutiesNotScheduled1;
            }
        }

        public bool IsCongregationSharingCompleted
        {
            get 
            {
                // Requires every shared person to have connected recently and more than one
                // administrator (see SharingOnlyOneAdministrator).
                return (HasAllPersonsRecentlyConnected && !SharingOnlyOneAdministrator);
            }
        }

        public bool IsTerritoriesCompleted
        {
            get
            {
                // Any overdue territory or any territory note flag leaves this area incomplete.
                return !IsTerritoriesOverdue1 && !TerritoryHasPublisherNotes1 && !TerritoryHasAddressNotes1;
            }
        }

        private void UpdateRoles()
        {
            // Returns before anything is reset, so with no current person the previous RolesText
            // and Show flags stay as they were.
            if (context.MyPerson == null)
            {
                return;
            }

            // Resetting first stops roles and panels from an earlier call from lingering when
            // assignments change.
            RolesText = string.Empty;
            ShowCOBE = ShowSecretary = ShowServiceOverseer = ShowFieldServiceGroup = ShowLMMO = ShowMaintenance = ShowPublicTalks = ShowPublisherReports = ShowTerritories = ShowLiterature = ShowDuties = ShowCongregationSharing = false;
            
            // A match on the main ID or on either assistant ID counts as holding the role. Every
            // role below follows this three-ID test.
            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.COBEPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.COBEAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.COBEAssistant2PersonID))
            {
                RolesText += context.ProgramUI.CoordinatorOfTheBodyOfElders;

                // The assistant suffix is added only when an assistant ID matches. A person listed
                // both as the main holder and as an assistant still gets the suffix.
                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.COBEAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.COBEAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                // Each role adds its own trailing separator; the final TrimEnd removes the last
                // one.
                RolesText += ", ";
                // The COBE role also opens the public talks panel, so RefreshDisplays runs here as
                // well as for the public talk coordinator.
                ShowCOBE = ShowPublicTalks = true;
                // UpdateCoVisitStatus can run up to three times in one call when the person is
                // also secretary or service overseer. Each run follows the Show flags set just
                // before it.
                UpdateCoVisitStatus();
                RefreshDisplays();
            }
    
            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.SecretaryPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant2PersonID))
            {
                RolesText += context.ProgramUI.Secretary;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // The secretary also sees publisher reports, which is why
                // UpdateSecretaryMissingReports runs both here and for the reports servant.
                ShowSecretary = ShowPublisherReports = true;
                UpdateSecretaryMissingReports();
                UpdateFieldServiceReportsNotSubmitted();
                UpdateUnassignedPersons();
                ResolveSecretaryMissingContacts();
                UpdateCoVisitStatus();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.ServiceOverseerPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant2PersonID))
            {
                RolesText += context.ProgramUI.ServiceOverseer;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // The service overseer also gets the territory and literature panels, so their
                // status updates run here as well as in the dedicated servant branches below.
                ShowServiceOverseer = ShowTerritories = ShowLiterature = true;
                UpdateCoVisitStatus();
                UpdateFieldServiceStatus();
                UpdateTerritoryStatus();
                UpdateLiteratureStatus();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.LMMOPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LMMOAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LMMOAssistant2PersonID))
            {
                RolesText += context.ProgramUI.LifeAndMinistryMeetingOverseer;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.LMMOAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LMMOAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // This role opens only the meeting panel and refreshes unscheduled parts.
                ShowLMMO = true;
                UpdatePartsNotScheduled();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant2PersonID))
            {
                RolesText += context.ProgramUI.PublicTalkCoordinator;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // RefreshDisplays may already have run in the COBE branch; holding both roles
                // refreshes twice.
                ShowPublicTalks = true;
                RefreshDisplays();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.ReportsServantPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant2PersonID))
            {
                RolesText += context.ProgramUI.ReportsServant;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // Shares the publisher reports panel and its refresh with the secretary.
                ShowPublisherReports = true;
                UpdateSecretaryMissingReports();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.TerritoryServantPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant2PersonID))
            {
                RolesText += context.ProgramUI.TerritoryServant;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // UpdateTerritoryStatus may already have run in the service overseer branch.
                ShowTerritories = true;
                UpdateTerritoryStatus();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.LiteratureServantPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant2PersonID))
            {
                RolesText += context.ProgramUI.LiteratureServant;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // UpdateLiteratureStatus may already have run in the service overseer branch.
                ShowLiterature = true;
                UpdateLiteratureStatus();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AttendantsServantPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant2PersonID))
            {
                RolesText += context.ProgramUI.AttendantsServant;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // The attendants servant, the audio-video coordinator and the cleaning coordinator
                // all set the same ShowDuties panel and run both duty and cleaning computations.
                // Holding more than one of these roles repeats that work.
                ShowDuties = true;
                ComputeDutyDisplays();
                ComputeCleaningDisplays();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID))
            {
                RolesText += context.ProgramUI.AudioVideoSupportCoordinator;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                ShowDuties = true;
                ComputeDutyDisplays();
                ComputeCleaningDisplays();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorPersonID)
               || context.MyPerson.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant1PersonID)
               || context.MyPerson.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant2PersonID))
            {
                RolesText += context.ProgramUI.CleaningCoordinator;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                ShowDuties = true;
                ComputeDutyDisplays();
                ComputeCleaningDisplays();
            }

            // Group responsibility comes from the member record itself, not from a congregation
            // role ID. Any value other than None or Overseer is shown as an assistant.
            if (context.MyPerson.GroupResponsibility != GroupResponsibilities.None)
            {
                // Overseer gets the overseer label; every other non-None value falls through to
                // the assistant label.
                if (context.MyPerson.GroupResponsibility == GroupResponsibilities.Overseer)
                {
                    RolesText += context.ProgramUI.GroupOverseer + ", ";
                }
                else
                {
                    RolesText += context.ProgramUI.GroupAssistant + ", ";
                }

                // Group roles open the field service group panel and refresh that group's missing
                // reports and contacts.
                ShowFieldServiceGroup = true;
                UpdateFieldServiceGroupMissingReports();
                ResolveFieldServiceGroupMissingContacts();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant2PersonID))
            {
                RolesText += context.ProgramUI.MaintenanceCoordinator;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                RolesText += ", ";
                // The maintenance panel opens for this role and for the operating committee below;
                // neither runs a status refresh.
                ShowMaintenance = true;
            }

            // The committee uses three equal member slots, so no assistant suffix applies.
            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee2PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee3PersonID))
            {
                RolesText += context.ProgramUI.KingdomHallOperatingCommittee;
                RolesText += ", ";
                ShowMaintenance = true;
            }

            // Sharing administration is decided from the SharedPersons entries, not a congregation
            // role ID. The current person must match an entry that has Edit access to congregation
            // administration.
            if (context.SharedPersons.Any(a => context.MyPerson.MatchesPersonIDOrID(a.ID) && a.UserAccess.CongregationAdministration == ViewAccessTypes.Edit))
            {
                RolesText += context.ProgramUI.SharingAdministrator + ", ";
                ShowCongregationSharing = true;
                UpdateUnconnectedText();
            }

            if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AccountsServantPersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant1PersonID)
                || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant2PersonID))
            {
                RolesText += context.ProgramUI.AccountsServant;

                if (context.MyPerson.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant1PersonID)
                    || context.MyPerson.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant2PersonID))
                {
                    RolesText += " (" + context.ProgramUI.Assistant + ")";
                }

                // This role adds only its label; no panel is shown and no refresh runs.
                RolesText += ", ";
            }

            // Removes every trailing comma and space. For example, "Secretary, Reports Servant, "
            // becomes "Secretary, Reports Servant", and with no matched role the text stays empty.
            RolesText = RolesText.TrimEnd(',', ' ');
        }
    }
}
