/*
 * Works out, for the signed-in person's overview screen, which congregation roles that person
 * holds and whether each role's work is done or overdue. SetMe finds the person whose PersonID
 * matches Settings.SharedPersonID, stores it in Me, and calls SetRolesAndStatus, which rebuilds
 * RolesText, switches the Show section flags and runs the status setters for each role held. Then
 * it refreshes the display. The read-only Is...Completed and Is...Overdue properties combine those
 * status flags with the checkbox settings held in _nwsDataObject. Setters with backing fields
 * raise change notifications for themselves and for the computed properties that read them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels.MeViewModels {
    internal partial class MeViewModel : ObservableObject {
        /// <summary>
        /// True once a date has been stored, meaning any value other than default(DateTime). The
        /// same rule holds for slots 4 to 6 below. These properties have no setter, so a binding
        /// sees a new value only when a notification for the name is raised.
        /// </summary>
        public bool IsCleaningDutiesNotScheduled3 {
            get {
                return CleaningDutiesNotScheduled3Date != default;
            }
        }
        public bool IsCleaningDutiesNotScheduled4 {
            get {
                return CleaningDutiesNotScheduled4Date != default;
            }
        }
        public bool IsCleaningDutiesNotScheduled5 {
            get {
                return CleaningDutiesNotScheduled5Date != default;
            }
        }
        public bool IsCleaningDutiesNotScheduled6 {
            get {
                return CleaningDutiesNotScheduled6Date != default;
            }
        }
        /// <summary>
        /// Changing the flag also notifies the visit text and the three NotPrepared flags, because
        /// each of them reads this value.
        /// </summary>
        public bool HasUpcomingCOVisit {
            get => _hasUpcomingCOVisit;
            set {
                if (_hasUpcomingCOVisit != value) {
                    _hasUpcomingCOVisit = value;
                    RaisePropertyChanged(nameof(HasUpcomingCOVisit));
                    RaisePropertyChanged(nameof(UpcomingCircuitOverseerVisitText));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedCOBE));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedSecretary));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedServiceOverseer));
                }
            }
        }
        /// <summary>
        /// Only the matching NotPrepared flag depends on this value, so that is the only other
        /// notification raised. The Secretary and ServiceOverseer setters below follow the same
        /// pattern.
        /// </summary>
        public bool COVisitPreparationCompleteCOBE {
            get => _cOVisitPreparationCompleteCOBE;
            set {
                if (_cOVisitPreparationCompleteCOBE != value) {
                    _cOVisitPreparationCompleteCOBE = value;
                    RaisePropertyChanged(nameof(COVisitPreparationCompleteCOBE));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedCOBE));
                }
            }
        }
        public bool COVisitPreparationCompleteSecretary {
            get => _cOVisitPreparationCompleteSecretary;
            set {
                if (_cOVisitPreparationCompleteSecretary != value) {
                    _cOVisitPreparationCompleteSecretary = value;
                    RaisePropertyChanged(nameof(COVisitPreparationCompleteSecretary));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedSecretary));
                }
            }
        }
        public bool COVisitPreparationCompleteServiceOverseer {
            get => _cOVisitPreparationCompleteServiceOverseer;
            set {
                if (_cOVisitPreparationCompleteServiceOverseer != value) {
                    _cOVisitPreparationCompleteServiceOverseer = value;
                    RaisePropertyChanged(nameof(COVisitPreparationCompleteServiceOverseer));
                    RaisePropertyChanged(nameof(HasUpcomingCOVisitNotPreparedServiceOverseer));
                }
            }
        }
        /// <summary>
        /// True only when a visit is pending and this role's preparation is not marked complete.
        /// For example, a pending visit with preparation done gives false, and no visit gives false
        /// whatever the preparation state.
        /// </summary>
        public bool HasUpcomingCOVisitNotPreparedCOBE {
            get {
                return HasUpcomingCOVisit && !COVisitPreparationCompleteCOBE;
            }
        }
        public bool HasUpcomingCOVisitNotPreparedSecretary {
            get {
                return HasUpcomingCOVisit && !COVisitPreparationCompleteSecretary;
            }
        }
        public bool HasUpcomingCOVisitNotPreparedServiceOverseer {
            get {
                return HasUpcomingCOVisit && !COVisitPreparationCompleteServiceOverseer;
            }
        }
        /// <summary>
        /// The setter raises no notification. The visit text below refreshes only when something
        /// raises a notification for that name, such as the HasUpcomingCOVisit setter.
        /// </summary>
        public DateTime UpcomingCOVisitDate { get; set; }
        public string UpcomingCircuitOverseerVisitText {
            get {
                // With no pending visit the text is empty, so the label can collapse instead of
                // showing a stale date.
                if (!HasUpcomingCOVisit) {
                    return "";
                }
                // Builds the visit label, a space, the date in the configured short format, and
                // the remaining whole days in parentheses. TimeSpan.Days drops partial days, so a
                // visit at midnight ten days away, read at 14:00, shows 9. A visit that has
                // already passed gives a negative span, which Math.Max turns into 0. The word for
                // days is lowercased with the current culture.
                return _nwsDataObject.ProgramUI.UpcomingCircuitOverseerVisit + _nwsDataObject.ProgramUI.SPACECHAR + UpcomingCOVisitDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + Math.Max(0, (UpcomingCOVisitDate- System.DateTime.Now).Days) + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.Days.ToLower() + ")";
            }
        }
        /// <summary>
        /// HasAllPersonsRecentlyConnected is computed from this text, so it is notified along with
        /// it.
        /// </summary>
        public string PersonsNotRecentlyConnectedText {
            get => _personsNotRecentlyConnectedText;
            set {
                if (_personsNotRecentlyConnectedText != value) {
                    _personsNotRecentlyConnectedText = value;
                    RaisePropertyChanged(nameof(PersonsNotRecentlyConnectedText));
                    RaisePropertyChanged(nameof(HasAllPersonsRecentlyConnected));
                }
            }
        }
        public string AllPersonsRecentlyConnectedText {
            get {
                // Localized message followed by the configured look-back period in months, for
                // example "(6 months)" when the setting is 6. It raises no notification of its
                // own.
                return _nwsDataObject.ProgramUI.AllSharedPersonsRecentlyConnected + " (" + _nwsDataObject.Settings.SharedPersonsNotRecentlyConnectedPeriod + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.Months + ")";
            }
        }
        public bool HasAllPersonsRecentlyConnected {
            get {
                // An empty, null or whitespace-only list of names counts as everyone having
                // connected recently.
                return string.IsNullOrWhiteSpace(PersonsNotRecentlyConnectedText);
            }
        }
        public bool SharingPasswordNeedsUpdating {
            get {
                return _nwsDataObject.ShouldChangeCongregationSharingPassword;
            }
        }
        public bool SharingOnlyOneAdministrator {
            get {
                // Counts shared persons who have Edit access to congregation sharing. A count of
                // zero also gives true, so the flag means "fewer than two administrators".
                return _nwsDataObject.SharedPersons.Count(x => x.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit) <= 1;
            }
        }
        public bool IsCOVisitCOBECompleted {
            get {
                // Without a pending visit there is nothing to prepare, so this counts as complete.
                // With a visit, all seven COBE checkboxes must be ticked.
                return !HasUpcomingCOVisit || (HasUpcomingCOVisit && _nwsDataObject.Settings.COVisitCOBECheckbox1 && _nwsDataObject.Settings.COVisitCOBECheckbox2 && _nwsDataObject.Settings.COVisitCOBECheckbox3 && _nwsDataObject.Settings.COVisitCOBECheckbox4 && _nwsDataObject.Settings.COVisitCOBECheckbox5 && _nwsDataObject.Settings.COVisitCOBECheckbox6 && _nwsDataObject.Settings.COVisitCOBECheckbox7);
            }
        }
        public bool IsCOVisitCOBEOverdue {
            get {
                // Overdue only applies while a visit is pending and preparation is incomplete.
                if (HasUpcomingCOVisit && !IsCOVisitCOBECompleted) {
                    // Compares dates only, so the result flips at midnight. If today is the 3rd, a
                    // visit on the 10th is overdue (10 <= 10), one on the 11th is not, and a visit
                    // already past is overdue too.
                    return UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
                }
                return false;
            }
        }
        public bool IsSecretaryFieldServiceGroupsCompleted {
            get {
                // Complete when no person is left out of a group and no group lacks an overseer or
                // assistant, as reported by the two flags read here.
                return !HasNotAssignedGroupPerson1 && !HasFieldServiceGroupMissingOverseerAssistant1;
            }
        }
        public bool IsCOVisitSecretaryCompleted {
            get {
                // Same rule as the COBE version, but with the six secretary checkboxes.
                return !HasUpcomingCOVisit || (HasUpcomingCOVisit && _nwsDataObject.Settings.COVisitSecretaryCheckbox1 && _nwsDataObject.Settings.COVisitSecretaryCheckbox2 && _nwsDataObject.Settings.COVisitSecretaryCheckbox3 && _nwsDataObject.Settings.COVisitSecretaryCheckbox4 && _nwsDataObject.Settings.COVisitSecretaryCheckbox5 && _nwsDataObject.Settings.COVisitSecretaryCheckbox6);
            }
        }
        public bool IsCOVisitSecretaryOverdue {
            get {
                // Same seven-day window as the COBE overdue check.
                if (HasUpcomingCOVisit && !IsCOVisitSecretaryCompleted) {
                    return UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
                }
                return false;
            }
        }
        public bool IsFieldServiceScheduleCompleted {
            get {
                // Needs both the not-scheduled flag and the away-conflict flag to be clear.
                return !IsFieldServiceNotScheduled1 && !IsFieldServiceAwayConflicts1;
            }
        }
        public bool IsCOVisitServiceOverseerCompleted {
            get {
                // Same rule again, with the six service overseer checkboxes.
                return !HasUpcomingCOVisit || (HasUpcomingCOVisit && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox1 && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox2 && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox3 && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox4 && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox5 && _nwsDataObject.Settings.COVisitServiceOverseerCheckbox6);
            }
        }
        public bool IsCOVisitServiceOverseerOverdue {
            get {
                // Same seven-day window as the other overdue checks.
                if (HasUpcomingCOVisit && !IsCOVisitServiceOverseerCompleted) {
                    return UpcomingCOVisitDate.Date <= DateTime.Now.AddDays(7).Date;
                }
                return false;
            }
        }
        public bool IsGroupOverseerFieldServiceGroupsCompleted {
            get {
                // Unlike the other checks, one flag must be false and the other true: no group may
                // be missing a report person, and contact information must be up to date.
                return !HasFieldServiceGroupMissingReportPerson1 && IsFieldServiceGroupContactInformationUpToDate;
            }
        }
        public bool IsCLMCompleted {
            get {
                // Complete when part 1 is scheduled and no away-period conflict exists.
                return !IsCLMPart1NotScheduled && !HasCLMAwayPeriodConflict1;
            }
        }
        public bool IsPublicTalksCompleted {
            get {
                // Both the talks and the weekend assignments must be scheduled.
                return PublicTalksScheduled && WeekendAssignmentsScheduled;
            }
        }
        public bool IsDutiesCompleted {
            get {
                // Regular duties must be scheduled without away conflicts, and the first cleaning
                // slot must also be scheduled.
                return !IsDutiesNotScheduled1 && !IsDutiesAwayConflicts1 && !IsCleaningDutiesNotScheduled1;
            }
        }
        public bool IsCongregationSharingCompleted {
            get {
                // Needs everyone to have connected recently and at least two Edit administrators,
                // since SharingOnlyOneAdministrator is true for zero or one.
                return HasAllPersonsRecentlyConnected && !SharingOnlyOneAdministrator;
            }
        }
        public bool IsTerritoriesCompleted {
            get {
                // Any overdue territory, new address, publisher note or address note leaves this
                // incomplete.
                return !IsTerritoriesOverdue1 && !IsNewAddress1 && !TerritoryHasPublisherNotes1 && !TerritoryHasAddressNotes1;
            }
        }

        /// <summary>
        /// If no person matches SharedPersonID, Me keeps its previous value and roles are not
        /// rebuilt, but RefreshMeDisplay still runs. Me must be set before SetRolesAndStatus
        /// because every role check reads Me.PersonID.
        /// </summary>
        public void SetMe() {
            var me = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == _nwsDataObject.Settings.SharedPersonID);
            if (me != null) {
                Me = me;
                SetRolesAndStatus();
                RefreshStatusDisplay();
            }
            RefreshMeDisplay();
        }

        /// <summary>
        /// Each role block tests Me.PersonID against the role's main slot and its two assistant
        /// slots. A match appends the localized role name, adds "(Assistant)" for assistant slots,
        /// and ends with " | ". It then turns on that role's sections and refreshes their status.
        /// Flags are only ever set to true after the reset, so a person with several roles sees
        /// every section those roles show. Some status setters can run more than once in one pass;
        /// for example, SetUpcomingCOVisitStatus runs for COBE, secretary and service overseer.
        /// </summary>
        private void SetRolesAndStatus() {
            RolesText = "";
            // Clearing every section flag first keeps a section from staying visible after the
            // person loses the role that enabled it.
            ShowCOBE = ShowSecretary = ShowServiceOverseer = ShowFieldServiceGroup = ShowLMMO = ShowPublicTalks = ShowPublisherReports = ShowTerritories = ShowLiterature = ShowDuties = ShowMaintenance = ShowCongregationSharing = false;
            // The COBE block also turns on public talks, so a COBE who is not public talk
            // coordinator still sees that section.
            if (Me.PersonID == _nwsDataObject.Congregation.COBEPersonID || Me.PersonID == _nwsDataObject.Congregation.COBEAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.COBEAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.CoordinatorOfTheBodyOfElders;
                if (Me.PersonID == _nwsDataObject.Congregation.COBEAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.COBEAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowCOBE = ShowPublicTalks = true;
                SetUpcomingCOVisitStatus();
                SetPublicTalksStatus();
            }
            // A secretary also gets the publisher reports section, plus the reports, groups,
            // missing-info and visit statuses.
            if (Me.PersonID == _nwsDataObject.Congregation.SecretaryPersonID || Me.PersonID == _nwsDataObject.Congregation.SecretaryAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.SecretaryAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.Secretary;
                if (Me.PersonID == _nwsDataObject.Congregation.SecretaryAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.SecretaryAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowSecretary = ShowPublisherReports = true;
                SetSecretaryReportsMissing();
                SetCongregationFieldServiceReportsStatus();
                SetFieldServiceGroupsStatus();
                SetSecretaryMissingInfo();
                SetUpcomingCOVisitStatus();
            }
            // A service overseer also sees territories and literature, the same sections the
            // territory and literature servant blocks turn on below.
            if (Me.PersonID == _nwsDataObject.Congregation.ServiceOverseerPersonID || Me.PersonID == _nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.ServiceOverseer;
                if (Me.PersonID == _nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowServiceOverseer = ShowTerritories = ShowLiterature = true;
                SetUpcomingCOVisitStatus();
                SetFieldServiceScheduleStatus();
                SetTerritoriesStatus();
                SetLiteratureStatus();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.LMMOPersonID || Me.PersonID == _nwsDataObject.Congregation.LMMOAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.LMMOAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.LifeAndMinistryMeetingOverseer;
                if (Me.PersonID == _nwsDataObject.Congregation.LMMOAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.LMMOAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowLMMO = true;
                SetCLMStatus();
            }
            // If the person is also COBE, ShowPublicTalks is already true and SetPublicTalksStatus
            // simply runs a second time.
            if (Me.PersonID == _nwsDataObject.Congregation.PublicTalkCoordinatorPersonID || Me.PersonID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.PublicTalkCoordinator;
                if (Me.PersonID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.PublicTalkCoordinatorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowPublicTalks = true;
                SetPublicTalksStatus();
            }
            // The reports servant shares the publisher reports section and its missing-reports
            // refresh with the secretary.
            if (Me.PersonID == _nwsDataObject.Congregation.ReportsServantPersonID || Me.PersonID == _nwsDataObject.Congregation.ReportsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.ReportsServantAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.ReportsServant;
                if (Me.PersonID == _nwsDataObject.Congregation.ReportsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.ReportsServantAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowPublisherReports = true;
                SetSecretaryReportsMissing();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.TerritoryServantPersonID || Me.PersonID == _nwsDataObject.Congregation.TerritoryServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.TerritoryServantAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.TerritoryServant;
                if (Me.PersonID == _nwsDataObject.Congregation.TerritoryServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.TerritoryServantAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowTerritories = true;
                SetTerritoriesStatus();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.LiteratureServantPersonID || Me.PersonID == _nwsDataObject.Congregation.LiteratureServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.LiteratureServantAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.LiteratureServant;
                if (Me.PersonID == _nwsDataObject.Congregation.LiteratureServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.LiteratureServantAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowLiterature = true;
                SetLiteratureStatus();
            }
            // Attendants, audio/video and cleaning roles all lead to the same Duties section. Each
            // calls the same two duty setters, so holding several of these roles repeats that
            // work.
            if (Me.PersonID == _nwsDataObject.Congregation.AttendantsServantPersonID || Me.PersonID == _nwsDataObject.Congregation.AttendantsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AttendantsServantAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.AttendantsServant;
                if (Me.PersonID == _nwsDataObject.Congregation.AttendantsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AttendantsServantAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowDuties = true;
                SetDutiesStatus();
                SetCleaningDutiesStatus();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorPersonID || Me.PersonID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.AudioVideoSupportCoordinator;
                if (Me.PersonID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowDuties = true;
                SetDutiesStatus();
                SetCleaningDutiesStatus();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.CleaningCoordinatorPersonID || Me.PersonID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.CleaningCoordinator;
                if (Me.PersonID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CleaningCoordinatorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowDuties = true;
                SetDutiesStatus();
                SetCleaningDutiesStatus();
            }
            // Group roles come from Me.GroupResponsibility, not from congregation slot IDs. Any
            // value other than None or Overseer is labelled as group assistant.
            if (Me.GroupResponsibility != GroupResponsibilities.None) {
                if (Me.GroupResponsibility == GroupResponsibilities.Overseer) {
                    RolesText += _nwsDataObject.ProgramUI.GroupOverseer + " | ";
                }
                else {
                    RolesText += _nwsDataObject.ProgramUI.GroupAssistant + " | ";
                }
                ShowFieldServiceGroup = true;
                SetFieldServiceGroupReportsMissing();
                SetFieldServiceGroupMissingInfo();
            }
            if (Me.PersonID == _nwsDataObject.Congregation.MaintenanceCoordinatorPersonID || Me.PersonID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.MaintenanceCoordinator;
                if (Me.PersonID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.MaintenanceCoordinatorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
                ShowMaintenance = true;
            }
            // The operating committee has three equal member slots and no assistants, so no
            // "(Assistant)" suffix is added. Like the maintenance coordinator, it enables the
            // maintenance section.
            if (Me.PersonID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee1PersonID || Me.PersonID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee2PersonID || Me.PersonID == _nwsDataObject.Congregation.KingdomHallOperatingCommittee3PersonID) {
                RolesText += _nwsDataObject.ProgramUI.KingdomHallOperatingCommittee;
                RolesText += $" | ";
                ShowMaintenance = true;
            }
            // Sharing administrator status comes from the shared persons list: an entry whose ID
            // equals Me.PersonID and has Edit access to congregation sharing.
            if (_nwsDataObject.SharedPersons.Any(x => x.ID == Me.PersonID && x.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit)) {
                RolesText += _nwsDataObject.ProgramUI.SharingAdministrator + " | ";
                ShowCongregationSharing = true;
                SetCongregationSharingStatus();
            }
            // Accounts servant, auxiliary counselor and Watchtower study conductor only add text
            // to RolesText and enable no section.
            if (Me.PersonID == _nwsDataObject.Congregation.AccountsServantPersonID || Me.PersonID == _nwsDataObject.Congregation.AccountsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AccountsServantAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.AccountsServant;
                if (Me.PersonID == _nwsDataObject.Congregation.AccountsServantAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AccountsServantAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            if (Me.PersonID == _nwsDataObject.Congregation.AuxiliaryCounselorPersonID || Me.PersonID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.AuxiliaryCounselor;
                if (Me.PersonID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.AuxiliaryCounselorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            if (Me.PersonID == _nwsDataObject.Congregation.WatchtowerStudyConductorPersonID || Me.PersonID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant2PersonID) {
                RolesText += _nwsDataObject.ProgramUI.WatchtowerStudyConductor;
                if (Me.PersonID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.WatchtowerStudyConductorAssistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            // Custom responsibilities use the titles the congregation typed in instead of
            // ProgramUI strings. A null title adds nothing, but the separator is still added.
            if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility1Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility1Assistant2PersonID) {
                RolesText += _nwsDataObject.Congregation.CustomResponsibility1Title;
                if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility1Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility1Assistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility2PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility2Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility2Assistant2PersonID) {
                RolesText += _nwsDataObject.Congregation.CustomResponsibility2Title;
                if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility2Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility2Assistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility3PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility3Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility3Assistant2PersonID) {
                RolesText += _nwsDataObject.Congregation.CustomResponsibility3Title;
                if (Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility3Assistant1PersonID || Me.PersonID == _nwsDataObject.Congregation.CustomResponsibility3Assistant2PersonID) {
                    RolesText += $" ({_nwsDataObject.ProgramUI.Assistant})";
                }
                RolesText += $" | ";
            }
            // Removes any trailing run of spaces, commas and pipes. "Secretary | Reports Servant |
            // " becomes "Secretary | Reports Servant", and a person with no roles ends with an
            // empty string. A custom title that itself ends in one of those characters is trimmed
            // as well when it comes last.
            RolesText = RolesText.TrimEnd(' ', ',', '|');
        }
    }
}
