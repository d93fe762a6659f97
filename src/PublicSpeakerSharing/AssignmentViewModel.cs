/*
 * Exposes the signed-in person's dashboard state for data binding: name and initials, role text,
 * task flags, a set of card visibility switches, and three status indicators built from those
 * switches. Values are read on demand through the CongregationDataViewModel given to the
 * constructor. Only the values the setters store are kept here. Setters whose value feeds a
 * derived property also raise PropertyChanged for that property, so a bound view refreshes both.
 * The CLM and Secretary slot properties raise no notification at all, so a bound view sees new
 * values there only when it re-reads them.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using System;
using System.Linq;

namespace PublicSpeakerSharing
{
    sealed partial class AssignmentViewModel : ObservableObject
    {
        // Constructor
        private readonly CongregationDataViewModel context;
        /// <summary>
        /// Keeps the shared program context that the computed properties read on every access. If
        /// it is null, each property that dereferences it throws NullReferenceException on first
        /// read rather than here.
        /// </summary>
        public AssignmentViewModel(CongregationDataViewModel programContext)
        {
            context = programContext;
        }

        #region Statements
        /// <summary>
        /// Reads MyPerson each time it is asked, so it follows whichever person the context holds
        /// at that moment. When no person is set, it falls back to the ProgramUI.Unknown text.
        /// </summary>
        public string MeDisplayName => context.MyPerson == null ? context.ProgramUI.Unknown : context.MyPerson.DisplayName;

        /// <summary>
        /// With a person, joins the first letter of FirstName and the first letter of LastName; for
        /// example, FirstName "Ann" and LastName "Lee" give "AL". Without a person, it uses the
        /// first character of Settings.Email. Enumerable.FirstOrDefault throws
        /// ArgumentNullException when its source string is null, so a null name or e-mail fails
        /// here.
        /// </summary>
        public string MeDisplayInitials => context.MyPerson == null ? context.Settings.Email.FirstOrDefault().ToString() + "" : context.MyPerson.FirstName.FirstOrDefault().ToString() + context.MyPerson.LastName.FirstOrDefault().ToString();

        #region Filter
        // Person filter
        private Person selectedFilterPerson = null;
        /// <summary>
        /// Holds the person chosen to filter the view; null means no filter.
        /// </summary>
        public Person SelectedFilterPerson
        {
            get { return selectedFilterPerson; }
            set
            {
                // Uses Person's != operator, so assigning the same value again raises no
                // notifications.
                if (selectedFilterPerson != value)
                {
                    selectedFilterPerson = value;
                    RaisePropertyChanged(nameof(SelectedFilterPerson));
                    // IsFilterPersonSelected has no setter and is computed from this field, so it
                    // must be announced here or a bound view keeps the old flag.
                    RaisePropertyChanged(nameof(IsFilterPersonSelected));
                }
            }
        }
        /// <summary>
        /// True for any non-null selection, false only when SelectedFilterPerson is null.
        /// </summary>
        public bool IsFilterPersonSelected => SelectedFilterPerson == null ? false : true;

        #endregion

        #region Roles
        /// <summary>
        /// Role text for the signed-in person; it starts empty, which NoRoles treats as having no
        /// roles.
        /// </summary>
        private string _rolesText = string.Empty;
        public string RolesText 
        { 
            get { return _rolesText; }
            set 
            { 
                // Plain string comparison, so only a real change in the text triggers the four
                // notifications below.
                if (_rolesText != value) 
                { 
                    _rolesText = value;
                    RaisePropertyChanged(nameof(RolesText));
                    // CongregationResponsibilitiesText and NoRoles are derived from this text, so
                    // they are announced together with it.
                    RaisePropertyChanged(nameof(CongregationResponsibilitiesText));
                    RaisePropertyChanged(nameof(NoRoles));
                    RaisePropertyChanged(nameof(ShowPersonInformation));
                } 
            } 
        }
        /// <summary>
        /// Whitespace counts as empty, so "  " gives true, the same as an empty string or null.
        /// </summary>
        public bool NoRoles => string.IsNullOrWhiteSpace(RolesText);
        /// <summary>
        /// Shows the ProgramUI no-responsibilities message when RolesText is null, empty or
        /// whitespace. Otherwise it returns RolesText unchanged; for example, "Secretary" stays
        /// "Secretary".
        /// </summary>
        public string CongregationResponsibilitiesText => string.IsNullOrWhiteSpace(RolesText) ? context.ProgramUI.YouHaveNoCongregationResponsibilities : RolesText;
        /// <summary>
        /// Reads the live PersonsListHere count on every access. Nothing in this class raises a
        /// notification for it, so a view sees list changes only when it re-reads the property.
        /// </summary>
        public bool NoPersons => context.PersonsListHere.Count == 0 ? true : false;
        /// <summary>
        /// Needs both a person and an ID above zero. A person object with ID 0 or below counts as
        /// unidentified, which switches off the tick and both warnings below.
        /// </summary>
        public bool PersonIdentified => context.MyPerson != null && context.MyPerson.ID > 0;
        #endregion

        #region Tasks
        /// <summary>
        /// True when TasksAssignedToMe is empty; it is read live from the context each time.
        /// </summary>
        public bool NoTasks => context.TasksAssignedToMe.Count == 0;

        /// <summary>
        /// Looks only at Overdue and ignores Completed, so a completed task that is still flagged
        /// Overdue makes this true.
        /// </summary>
        public bool HasOverdueTasks => context.TasksAssignedToMe.Any(a => a.Overdue);
        /// <summary>
        /// Unlike HasOverdueTasks, skips completed tasks. A task with Completed true and NearlyDue
        /// true does not count; the same task with Completed false does.
        /// </summary>
        public bool HasNearlyDueTasks => context.TasksAssignedToMe.Any(a => a.Completed == false && a.NearlyDue);
        #endregion

        #region ShowCards
        /// <summary>
        /// Each Show switch below stores a bool and raises its own name on a real change. None of
        /// them raises ShowMeViewTick, ShowMeViewOrangeWarning or ShowMeViewRedWarning, so a view
        /// bound to those must re-read them after a switch changes. This switch feeds the tick and
        /// both warnings through the COBE CO-visit checks.
        /// </summary>
        private bool showCobe = false;
        public bool ShowCOBE
        {
            get { return showCobe; }
            set
            {
                if (showCobe != value)
                {
                    showCobe = value;
                    RaisePropertyChanged(nameof(ShowCOBE));
                }
            }
        }
        /// <summary>
        /// Besides the tick and both warnings, this switch feeds ShowPersonInformation, so it
        /// raises that name too.
        /// </summary>
        private bool showSecretary = false;
        public bool ShowSecretary
        {
            get { return showSecretary; }
            set
            {
                if (showSecretary != value)
                {
                    showSecretary = value;
                    RaisePropertyChanged(nameof(ShowSecretary));
                    // ShowPersonInformation is computed as ShowSecretary || ShowFieldServiceGroup,
                    // so changing either switch must announce it.
                    RaisePropertyChanged(nameof(ShowPersonInformation));
                }
            }
        }
        /// <summary>
        /// Feeds the tick and both warnings. For red, it needs either an incomplete field service
        /// schedule or an overdue, incomplete CO visit.
        /// </summary>
        private bool _showServiceOverseer = false;
        public bool ShowServiceOverseer
        {
            get { return _showServiceOverseer; }
            set
            {
                if (_showServiceOverseer != value)
                {
                    _showServiceOverseer = value;
                    RaisePropertyChanged(nameof(ShowServiceOverseer));
                }
            }
        }
        /// <summary>
        /// Feeds the tick and the red warning through IsGroupOverseerFieldServiceGroupsCompleted.
        /// It also drives ShowPersonInformation.
        /// </summary>
        private bool showFieldServiceGroup = false;
        public bool ShowFieldServiceGroup
        {
            get { return showFieldServiceGroup; }
            set
            {
                if (showFieldServiceGroup != value)
                {
                    showFieldServiceGroup = value;
                    RaisePropertyChanged(nameof(ShowFieldServiceGroup));
                    RaisePropertyChanged(nameof(ShowPersonInformation));
                }
            }
        }
        /// <summary>
        /// This switch does not appear in the tick or warning expressions, so changing it leaves
        /// all three indicators as they are.
        /// </summary>
        private bool showMaintenance = false;
        public bool ShowMaintenance
        {
            get { return showMaintenance; }
            set
            {
                if (showMaintenance != value)
                {
                    showMaintenance = value;
                    RaisePropertyChanged(nameof(ShowMaintenance));
                }
            }
        }

        /// <summary>
        /// When on, the tick needs IsCLMCompleted, and the red warning shows while it is false.
        /// </summary>
        private bool showLmmo = false;

        public bool ShowLMMO
        {
            get { return showLmmo; }
            set
            {
                if (showLmmo != value)
                {
                    showLmmo = value;
                    RaisePropertyChanged(nameof(ShowLMMO));
                }
            }
        }
        /// <summary>
        /// When on, the tick needs IsPublicTalksCompleted, and the red warning shows while it is
        /// false.
        /// </summary>
        private bool showPublicTalks = false;
        public bool ShowPublicTalks
        {
            get { return showPublicTalks; }
            set
            {
                if (showPublicTalks != value)
                {
                    showPublicTalks = value;
                    RaisePropertyChanged(nameof(ShowPublicTalks));
                }
            }
        }
        /// <summary>
        /// Tests the same HasFieldServiceGroupMissingReportPerson1 flag as the Secretary card. With
        /// both switches on, one missing report clears the tick for two reasons at once.
        /// </summary>
        private bool showPublisherReports = false;
        public bool ShowPublisherReports
        {
            get { return showPublisherReports; }
            set
            {
                if (showPublisherReports != value)
                {
                    showPublisherReports = value;
                    RaisePropertyChanged(nameof(ShowPublisherReports));
                }
            }
        }
        /// <summary>
        /// When on, any one of overdue territories, publisher notes or address notes clears the
        /// tick and raises the red warning.
        /// </summary>
        private bool showTerritories = false;
        public bool ShowTerritories
        {
            get { return showTerritories; }
            set
            {
                if (showTerritories != value)
                {
                    showTerritories = value;
                    RaisePropertyChanged(nameof(ShowTerritories));
                }
            }
        }
        /// <summary>
        /// When on, LiteratureWarning clears the tick and raises the red warning.
        /// </summary>
        private bool showLiterature = false;
        public bool ShowLiterature
        {
            get { return showLiterature; }
            set
            {
                if (showLiterature != value)
                {
                    showLiterature = value;
                    RaisePropertyChanged(nameof(ShowLiterature));
                }
            }
        }
        /// <summary>
        /// When on, the tick needs IsDutiesCompleted, and the red warning shows while it is false.
        /// </summary>
        private bool showDuties = false;
        public bool ShowDuties
        {
            get { return showDuties; }
            set
            {
                if (showDuties != value)
                {
                    showDuties = value;
                    RaisePropertyChanged(nameof(ShowDuties));
                }
            }
        }
        /// <summary>
        /// When on, the tick needs IsCongregationSharingCompleted, and the red warning shows while
        /// it is false.
        /// </summary>
        private bool showCongregationSharing = false;
        public bool ShowCongregationSharing
        {
            get { return showCongregationSharing; }
            set
            {
                if (showCongregationSharing != value)
                {
                    showCongregationSharing = value;
                    RaisePropertyChanged(nameof(ShowCongregationSharing));
                }
            }
        }
        #endregion

        #region Views
        /// <summary>
        /// The three indicators below all require PersonIdentified. The tick is true only when
        /// every enabled card's checks pass; a card whose switch is off is skipped. Orange marks a
        /// COBE, Secretary or Service Overseer CO visit that is incomplete but not yet overdue. Red
        /// marks any enabled card with a failing check, including an incomplete, overdue CO visit.
        /// For example, with only ShowCOBE on and the COBE visit incomplete and not overdue, orange
        /// is true while the tick and red are false. Once that visit becomes overdue, orange turns
        /// false and red turns true.
        /// </summary>
        public bool ShowPersonInformation => ShowSecretary || ShowFieldServiceGroup;

        // Green tick
        public bool ShowMeViewTick => PersonIdentified && 
            (!ShowCOBE || (ShowCOBE && IsCOVisitCOBECompleted)) && 
                (!ShowSecretary || (ShowSecretary && !HasFieldServiceGroupMissingReportPerson1 && IsSecretaryFieldServiceGroupsCompleted && IsSecretaryContactInformationUpToDate && IsCOVisitSecretaryCompleted )) &&
                    (!ShowServiceOverseer || (ShowServiceOverseer && IsFieldServiceScheduleCompleted && IsCOVisitServiceOverseerCompleted)) &&
                        (!ShowFieldServiceGroup || (ShowFieldServiceGroup && IsGroupOverseerFieldServiceGroupsCompleted)) &&
                            (!ShowLMMO || (ShowLMMO && IsCLMCompleted)) &&
                                (!ShowPublicTalks || (ShowPublicTalks && IsPublicTalksCompleted)) &&
                                    (!ShowPublisherReports || (ShowPublisherReports && !HasFieldServiceGroupMissingReportPerson1)) &&
                                        (!ShowTerritories || (ShowTerritories && !IsTerritoriesOverdue1 && !TerritoryHasPublisherNotes1 && !TerritoryHasAddressNotes1)) &&
                                            (!ShowLiterature || (ShowLiterature && !LiteratureWarning)) &&
                                                (!ShowDuties || (ShowDuties && IsDutiesCompleted)) &&
                                                    (!ShowCongregationSharing || (ShowCongregationSharing && IsCongregationSharingCompleted));
        // Orange warning
        public bool ShowMeViewOrangeWarning => PersonIdentified && 
            ((ShowCOBE && !IsCOVisitCOBECompleted && !IsCOVisitCOBEOverdue) || 
                (ShowSecretary && !IsCOVisitSecretaryCompleted && !IsCOVisitSecretaryOverdue) || 
                    (ShowServiceOverseer && !IsCOVisitServiceOverseerCompleted && !IsCOVisitServiceOverseerOverdue));

        // Red warning
        public bool ShowMeViewRedWarning => PersonIdentified &&
            ((ShowCOBE && !IsCOVisitCOBECompleted && IsCOVisitCOBEOverdue) ||
                (ShowSecretary && (HasFieldServiceGroupMissingReportPerson1 || !IsSecretaryFieldServiceGroupsCompleted || !IsSecretaryContactInformationUpToDate || (!IsCOVisitSecretaryCompleted && IsCOVisitSecretaryOverdue))) ||
                    (ShowServiceOverseer && (!IsFieldServiceScheduleCompleted || (!IsCOVisitServiceOverseerCompleted && IsCOVisitServiceOverseerOverdue))) ||
                        (ShowFieldServiceGroup && !IsGroupOverseerFieldServiceGroupsCompleted) ||
                            (ShowLMMO && !IsCLMCompleted) ||
                                (ShowPublicTalks && !IsPublicTalksCompleted) ||
                                    (ShowPublisherReports && HasFieldServiceGroupMissingReportPerson1) ||
                                        (ShowTerritories && (IsTerritoriesOverdue1 || TerritoryHasPublisherNotes1 || TerritoryHasAddressNotes1)) ||
                                            (ShowLiterature && LiteratureWarning) ||
                                                (ShowDuties && !IsDutiesCompleted) ||
                                                    (ShowCongregationSharing && !IsCongregationSharingCompleted));


        #endregion

        #region CLM
        // All CLM parts not scheduled
        private string clmPartsNotScheduledText = string.Empty;
        /// <summary>
        /// Summary text for unscheduled CLM parts. Like the other CLM members, its setter just
        /// stores the value and raises no notification.
        /// </summary>
        public string CLMPartsNotScheduledText
        {
            get { return clmPartsNotScheduledText; }
            set { clmPartsNotScheduledText = value; }
        }

        /// <summary>
        /// Slots 1 to 6 hold the date of an unscheduled part. Any slot left at default(DateTime),
        /// which is DateTime.MinValue, counts as empty.
        /// </summary>
        private DateTime clmPart1NotScheduledDate = default;
        public DateTime CLMPart1NotScheduledDate
        {
            get { return clmPart1NotScheduledDate; }
            set { clmPart1NotScheduledDate = value; }
        }
        private DateTime _clmPart2NotScheduledDate = default;
        public DateTime CLMPart2NotScheduledDate
        {
            get { return _clmPart2NotScheduledDate; }
            set { _clmPart2NotScheduledDate = value; }
        }
        private DateTime _clmPart3NotScheduledDate = default;
        public DateTime CLMPart3NotScheduledDate
        {
            get { return _clmPart3NotScheduledDate; }
            set { _clmPart3NotScheduledDate = value; }
        }
        private DateTime clmPart4NotScheduledDate = default;
        public DateTime CLMPart4NotScheduledDate
        {
            get { return clmPart4NotScheduledDate; }
            set { clmPart4NotScheduledDate = value; }
        }
        private DateTime clmPart5NotScheduledDate = default;
        public DateTime CLMPart5NotScheduledDate
        {
            get { return clmPart5NotScheduledDate; }
            set { clmPart5NotScheduledDate = value; }
        }
        private DateTime clmPart6NotScheduledDate = default;
        public DateTime CLMPart6NotScheduledDate
        {
            get { return clmPart6NotScheduledDate; }
            set { clmPart6NotScheduledDate = value; }
        }

        /// <summary>
        /// Each flag is true when its date slot holds anything other than default(DateTime).
        /// Setting a slot back to default hides it again.
        /// </summary>
        public bool IsCLMPart1NotScheduled => CLMPart1NotScheduledDate != default;
        public bool IsCLMPart2NotScheduled => CLMPart2NotScheduledDate != default;
        public bool IsCLMPart3NotScheduled => CLMPart3NotScheduledDate != default;
        public bool IsCLMPart4NotScheduled => CLMPart4NotScheduledDate != default;
        public bool IsCLMPart5NotScheduled => CLMPart5NotScheduledDate != default;
        public bool IsCLMPart6NotScheduled => CLMPart6NotScheduledDate != default;

        /// <summary>
        /// The display strings pair with the date slots by number, but nothing links them. Setting
        /// a display string without its date leaves the matching IsCLMPartNNotScheduled flag false.
        /// </summary>
        private string clmPart1NotScheduledDisplay = string.Empty;
        public string CLMPart1NotScheduledDisplay
        {
            get { return clmPart1NotScheduledDisplay; }
            set { clmPart1NotScheduledDisplay = value; }
        }
        private string clmPart2NotScheduledDisplay = string.Empty;
        public string CLMPart2NotScheduledDisplay
        {
            get { return clmPart2NotScheduledDisplay; }
            set { clmPart2NotScheduledDisplay = value; }
        }
        private string clmPart3NotScheduledDisplay = string.Empty;
        public string CLMPart3NotScheduledDisplay
        {
            get { return clmPart3NotScheduledDisplay; }
            set { clmPart3NotScheduledDisplay = value; }
        }
        private string _clmPart4NotScheduledDisplay = string.Empty;
        public string CLMPart4NotScheduledDisplay
        {
            get { return _clmPart4NotScheduledDisplay; }
            set { _clmPart4NotScheduledDisplay = value; }
        }
        private string _clmPart5NotScheduledDisplay = string.Empty;
        public string CLMPart5NotScheduledDisplay
        {
            get { return _clmPart5NotScheduledDisplay; }
            set { _clmPart5NotScheduledDisplay = value; }
        }
        private string _clmPart6NotScheduledDisplay = string.Empty;
        public string CLMPart6NotScheduledDisplay
        {
            get { return _clmPart6NotScheduledDisplay; }
            set { _clmPart6NotScheduledDisplay = value; }
        }

        // CLM Parts away conflicts
        private string _clmAwayConflictsText = string.Empty;
        /// <summary>
        /// Summary text for CLM parts that clash with away periods; it is stored as given, without
        /// notification.
        /// </summary>
        public string CLMAwayConflictsText
        {
            get { return _clmAwayConflictsText; }
            set { _clmAwayConflictsText = value; }
        }

        /// <summary>
        /// Conflict dates follow the same rule as the unscheduled-part slots: default(DateTime)
        /// means no conflict in that slot.
        /// </summary>
        private DateTime _clmAwayPeriodConflict1Date = default;
        public DateTime CLMAwayPeriodConflict1Date
        {
            get { return _clmAwayPeriodConflict1Date; }
            set { _clmAwayPeriodConflict1Date = value; }
        }
        private DateTime _clmAwayPeriodConflict2Date = default;
        public DateTime CLMAwayPeriodConflict2Date
        {
            get { return _clmAwayPeriodConflict2Date; }
            set { _clmAwayPeriodConflict2Date = value; }
        }
        private DateTime _clmAwayPeriodConflict3Date = default;
        public DateTime CLMAwayPeriodConflict3Date
        {
            get { return _clmAwayPeriodConflict3Date; }
            set { _clmAwayPeriodConflict3Date = value; }
        }
        private DateTime clmAwayPeriodConflict4Date = default;
        public DateTime CLMAwayPeriodConflict4Date
        {
            get { return clmAwayPeriodConflict4Date; }
            set { clmAwayPeriodConflict4Date = value; }
        }
        private DateTime _clmAwayPeriodConflict5Date = default;
        public DateTime CLMAwayPeriodConflict5Date
        {
            get { return _clmAwayPeriodConflict5Date; }
            set { _clmAwayPeriodConflict5Date = value; }
        }
        private DateTime clmAwayPeriodConflict6Date = default;
        public DateTime CLMAwayPeriodConflict6Date
        {
            get { return clmAwayPeriodConflict6Date; }
            set { clmAwayPeriodConflict6Date = value; }
        }


        /// <summary>
        /// Each Has flag compares its own slot with default(DateTime), so the slots are
        /// independent. For example, slot 3 can be set while slots 1 and 2 stay empty.
        /// </summary>
        public bool HasCLMAwayPeriodConflict1 => CLMAwayPeriodConflict1Date != default;
        public bool HasCLMAwayPeriodConflict2 => CLMAwayPeriodConflict2Date != default;
        public bool HasCLMAwayPeriodConflict3 => CLMAwayPeriodConflict3Date != default;
        public bool HasCLMAwayPeriodConflict4 => CLMAwayPeriodConflict4Date != default;
        public bool HasCLMAwayPeriodConflict5 => CLMAwayPeriodConflict5Date != default;
        public bool HasCLMAwayPeriodConflict6 => CLMAwayPeriodConflict6Date != default;


        /// <summary>
        /// Text shown for each conflict slot. It is independent of the date, so clearing a date
        /// does not clear its text.
        /// </summary>
        private string _clmAwayPeriodConflict1Display = string.Empty;
        public string CLMAwayPeriodConflict1Display
        {
            get { return _clmAwayPeriodConflict1Display; }
            set { _clmAwayPeriodConflict1Display = value; }
        }
        private string _clmAwayPeriodConflict2Display = string.Empty;
        public string CLMAwayPeriodConflict2Display
        {
            get { return _clmAwayPeriodConflict2Display; }
            set { _clmAwayPeriodConflict2Display = value; }
        }
        private string _clmAwayPeriodConflict3Display = string.Empty;
        public string CLMAwayPeriodConflict3Display
        {
            get { return _clmAwayPeriodConflict3Display; }
            set { _clmAwayPeriodConflict3Display = value; }
        }
        private string _clmAwayPeriodConflict4Display = string.Empty;
        public string CLMAwayPeriodConflict4Display
        {
            get { return _clmAwayPeriodConflict4Display; }
            set { _clmAwayPeriodConflict4Display = value; }
        }
        private string _clmAwayPeriodConflict5Display = string.Empty;
        public string CLMAwayPeriodConflict5Display
        {
            get { return _clmAwayPeriodConflict5Display; }
            set { _clmAwayPeriodConflict5Display = value; }
        }
        private string _clmAwayPeriodConflict6Display = string.Empty;
        public string CLMAwayPeriodConflict6Display
        {
            get { return _clmAwayPeriodConflict6Display; }
            set { _clmAwayPeriodConflict6Display = value; }
        }
        #endregion

        #region Secretary
        // Missing reports
        private string secretaryMissingReportsDisplay = string.Empty;
        /// <summary>
        /// Summary text for missing reports, stored without change notification.
        /// </summary>
        public string SecretaryMissingReportsDisplay
        {
            get { return secretaryMissingReportsDisplay; }
            set { secretaryMissingReportsDisplay = value; }
        }
        /// <summary>
        /// Six date slots for missing reports. default(DateTime) marks an unused slot, as in the
        /// CLM slots.
        /// </summary>
        private DateTime _secretaryMissingReportDate1 = default;
        public DateTime SecretaryMissingReportDate1
        {
            get { return _secretaryMissingReportDate1; }
            set { _secretaryMissingReportDate1 = value; }
        }
        private DateTime _secretaryMissingReportDate2 = default;
        public DateTime SecretaryMissingReportDate2
        {
            get { return _secretaryMissingReportDate2; }
            set { _secretaryMissingReportDate2 = value; }
        }
        private DateTime _secretaryMissingReportDate3 = default;
        public DateTime SecretaryMissingReportDate3
        {
            get { return _secretaryMissingReportDate3; }
            set { _secretaryMissingReportDate3 = value; }
        }
        private DateTime _secretaryMissingReportDate4 = default;
        public DateTime SecretaryMissingReportDate4
        {
            get { return _secretaryMissingReportDate4; }
            set { _secretaryMissingReportDate4 = value; }
        }
        private DateTime _secretaryMissingReportDate5 = default;
        public DateTime SecretaryMissingReportDate5
        {
            get { return _secretaryMissingReportDate5; }
            set { _secretaryMissingReportDate5 = value; }
        }
        private DateTime _secretaryMissingReportDate6 = default;
        public DateTime SecretaryMissingReportDate6
        {
            get { return _secretaryMissingReportDate6; }
            set { _secretaryMissingReportDate6 = value; }
        }

        /// <summary>
        /// Flags exist only for slots 1 to 3. Each is true when its date differs from
        /// default(DateTime).
        /// </summary>
        public bool HasSecretaryMissingReportPerson1 => SecretaryMissingReportDate1 != default;
        public bool HasSecretaryMissingReportPerson2 => SecretaryMissingReportDate2 != default;
        public bool HasSecretaryMissingReportPerson3 => SecretaryMissingReportDate3 != default;
        #endregion

        #region Fields
        /// <summary>
        /// Backing fields with no accessors in this class. Strings start as string.Empty, DateTime
        /// fields as default(DateTime), numbers at 0 and object references as null.
        /// </summary>
        private string _pendingText002 = string.Empty;
        private string _pendingText006 = string.Empty;
        private string pendingText007 = string.Empty;
        private string pendingText008 = string.Empty;
        private string pendingText009 = string.Empty;
        private string pendingText010 = string.Empty;
        private string congregationFieldServiceReportsNotSubmittedDisplay = string.Empty;
        private DateTime _congregationFieldServiceReportNotSubmitted1Date = default;
        private DateTime congregationFieldServiceReportNotSubmitted2Date = default;
        private DateTime congregationFieldServiceReportNotSubmitted3Date = default;
        private DateTime congregationFieldServiceReportNotSubmitted4Date = default;
        private DateTime congregationFieldServiceReportNotSubmitted5Date = default;
        private DateTime congregationFieldServiceReportNotSubmitted6Date = default;
        private string congregationFieldServiceReportNotSubmitted1Display = string.Empty;
        private string _congregationFieldServiceReportNotSubmitted2Display = string.Empty;
        private string congregationFieldServiceReportNotSubmitted3Display = string.Empty;
        private string congregationFieldServiceReportNotSubmitted4Display = string.Empty;
        private string congregationFieldServiceReportNotSubmitted5Display = string.Empty;
        private string congregationFieldServiceReportNotSubmitted6Display = string.Empty;
        private string pendingText018 = string.Empty;
        /// <summary>
        /// Person references start as null, so any code reading them must allow for no person being
        /// set.
        /// </summary>
        private Person _cachedPerson01 = null;
        private Person _cachedPerson02 = null;
        private Person cachedPerson03 = null;
        private Person cachedPerson04 = null;
        private Person cachedPerson05 = null;
        private Person cachedPerson06 = null;
        private string pendingText019 = string.Empty;
        private string pendingText020 = string.Empty;
        private string pendingText021 = string.Empty;
        private string pendingText022 = string.Empty;
        private string pendingText023 = string.Empty;
        private string pendingText024 = string.Empty;
        private string pendingText025 = string.Empty;
        private Person cachedPerson07 = null;
        private Person cachedPerson08 = null;
        private Person cachedPerson09 = null;
        private Person cachedPerson10 = null;
        private Person cachedPerson11 = null;
        private Person cachedPerson12 = null;
        private string pendingText026 = string.Empty;
        private string pendingText027 = string.Empty;
        private string pendingText028 = string.Empty;
        private string pendingText029 = string.Empty;
        private string pendingText030 = string.Empty;
        private string pendingText031 = string.Empty;
        private string pendingText032 = string.Empty;
        private Person cachedPerson13 = null;
        private Person cachedPerson14 = null;
        private Person cachedPerson15 = null;
        private Person cachedPerson16 = null;
        private Person cachedPerson17 = null;
        private Person cachedPerson18 = null;
        private string notAssignedGroupPerson1Display = string.Empty;
        private string notAssignedGroupPerson2Display = string.Empty;
        private string notAssignedGroupPerson3Display = string.Empty;
        private string _notAssignedGroupPerson4Display = string.Empty;
        private string notAssignedGroupPerson5Display = string.Empty;
        private string _notAssignedGroupPerson6Display = string.Empty;
        private string _pendingText039 = string.Empty;
        /// <summary>
        /// FieldServiceGroup references start as null until assigned.
        /// </summary>
        private FieldServiceGroup _fieldServiceGroup01 = null;
        private FieldServiceGroup fieldServiceGroup02 = null;
        private FieldServiceGroup _fieldServiceGroup03 = null;
        private FieldServiceGroup fieldServiceGroup04 = null;
        private FieldServiceGroup _fieldServiceGroup05 = null;
        private FieldServiceGroup fieldServiceGroup06 = null;
        private string _fieldServiceGroupMissingOverseerAssistant1Display = string.Empty;
        private string _fieldServiceGroupMissingOverseerAssistant2Display = string.Empty;
        private string _fieldServiceGroupMissingOverseerAssistant3Display = string.Empty;
        private string _fieldServiceGroupMissingOverseerAssistant4Display = string.Empty;
        private string _fieldServiceGroupMissingOverseerAssistant5Display = string.Empty;
        private string fieldServiceGroupMissingOverseerAssistant6Display = string.Empty;
        private string noTerritoriesOverdueDisplay = string.Empty;
        private string _pendingText047 = string.Empty;
        /// <summary>
        /// Integer counters start at zero.
        /// </summary>
        private int _counter01 = 0;
        private int _counter02 = 0;
        private int counter03 = 0;
        private int counter04 = 0;
        private int counter05 = 0;
        private int counter06 = 0;
        private string _pendingText048 = string.Empty;
        private string pendingText049 = string.Empty;
        private string pendingText050 = string.Empty;
        private string pendingText051 = string.Empty;
        private string pendingText052 = string.Empty;
        private string pendingText053 = string.Empty;
        private string _pendingText054 = string.Empty;
        private string pendingText055 = string.Empty;
        private int counter07 = 0;
        private int _counter08 = 0;
        private int counter09 = 0;
        private int counter10 = 0;
        private int counter11 = 0;
        private int counter12 = 0;
        private string pendingText056 = string.Empty;
        private string pendingText057 = string.Empty;
        private string pendingText058 = string.Empty;
        private string _pendingText059 = string.Empty;
        private string pendingText060 = string.Empty;
        private string pendingText061 = string.Empty;
        private string _pendingText062 = string.Empty;
        private string _pendingText063 = string.Empty;
        /// <summary>
        /// Address note IDs start at 0, the same value PersonIdentified treats as "not identified"
        /// for person IDs.
        /// </summary>
        private int addressNotes1Id = 0;
        private int addressNotes2Id = 0;
        private int addressNotes3Id = 0;
        private int addressNotes4Id = 0;
        private int _addressNotes5Id = 0;
        private int addressNotes6Id = 0;
        private string _addressNotes1Text = string.Empty;
        private string addressNotes2Text = string.Empty;
        private string addressNotes3Text = string.Empty;
        private string _addressNotes4Text = string.Empty;
        private string _addressNotes5Text = string.Empty;
        private string addressNotes6Text = string.Empty;
        private string literatureRequestedText = string.Empty;
        private string _pendingText064 = string.Empty;
        private int _counter19 = 0;
        private int counter20 = 0;
        private string missingReportsText = string.Empty;
        /// <summary>
        /// MissingReportPerson references start as null; their paired text fields start empty.
        /// </summary>
        private MissingReportPerson _missingReportPerson1 = null;
        private MissingReportPerson missingReportPerson2 = null;
        private MissingReportPerson missingReportPerson3 = null;
        private MissingReportPerson _missingReportPerson4 = null;
        private MissingReportPerson missingReportPerson5 = null;
        private MissingReportPerson missingReportPerson6 = null;
        private string _missingReportPerson1Text = string.Empty;
        private string _missingReportPerson2Text = string.Empty;
        private string _missingReportPerson3Text = string.Empty;
        private string missingReportPerson4Text = string.Empty;
        private string missingReportPerson5Text = string.Empty;
        private string missingReportPerson6Text = string.Empty;
        private string missingContactInfoText = string.Empty;
        private Person _cachedPerson19 = null;
        private Person cachedPerson20 = null;
        private Person _cachedPerson21 = null;
        private Person _cachedPerson22 = null;
        private Person _cachedPerson23 = null;
        private Person _cachedPerson24 = null;
        private string _missingContactPerson1Text = string.Empty;
        private string _missingContactPerson2Text = string.Empty;
        private string _missingContactPerson3Text = string.Empty;
        private string missingContactPerson4Text = string.Empty;
        private string _missingContactPerson5Text = string.Empty;
        private string missingContactPerson6Text = string.Empty;
        private string _missingEmergencyInfoText = string.Empty;
        private Person _cachedPerson25 = null;
        private Person _cachedPerson26 = null;
        private Person _cachedPerson27 = null;
        private Person cachedPerson28 = null;
        private Person _cachedPerson29 = null;
        private Person cachedPerson30 = null;
        private string _missingEmergencyPerson1Text = string.Empty;
        private string _missingEmergencyPerson2Text = string.Empty;
        private string _missingEmergencyPerson3Text = string.Empty;
        private string missingEmergencyPerson4Text = string.Empty;
        private string missingEmergencyPerson5Text = string.Empty;
        private string missingEmergencyPerson6Text = string.Empty;
        private string pendingText093 = string.Empty;
        /// <summary>
        /// Unlike the fields around it, this string has no initializer, so it starts as null rather
        /// than empty.
        /// </summary>
        private string _pendingText003;
        private DateTime pendingDate01 = default;
        private DateTime pendingDate02 = default;
        private DateTime pendingDate03 = default;
        private DateTime pendingDate04 = default;
        private DateTime pendingDate05 = default;
        private DateTime _pendingDate06 = default;
        private string pendingText094 = string.Empty;
        private string pendingText095 = string.Empty;
        private string pendingText096 = string.Empty;
        private string pendingText097 = string.Empty;
        private string pendingText098 = string.Empty;
        private string pendingText099 = string.Empty;
        private string pendingText100 = string.Empty;
        private DateTime pendingDate07 = default;
        private DateTime pendingDate08 = default;
        private DateTime pendingDate09 = default;
        private DateTime pendingDate10 = default;
        private DateTime pendingDate11 = default;
        private DateTime pendingDate12 = default;
        private string pendingText101 = string.Empty;
        private string pendingText102 = string.Empty;
        private string pendingText103 = string.Empty;
        private string pendingText104 = string.Empty;
        private string pendingText105 = string.Empty;
        private string pendingText106 = string.Empty;
        private string pendingText107 = string.Empty;
        private string pendingText108 = string.Empty;
        private DateTime pendingDate13 = default;
        private DateTime pendingDate14 = default;
        private DateTime pendingDate15 = default;
        private DateTime pendingDate16 = default;
        private DateTime _pendingDate17 = default;
        private DateTime pendingDate18 = default;
        private string pendingText109 = string.Empty;
        private string pendingText110 = string.Empty;
        private string pendingText111 = string.Empty;
        private string pendingText112 = string.Empty;
        private string pendingText113 = string.Empty;
        private string pendingText114 = string.Empty;
        private string pendingText115 = string.Empty;
        private DateTime pendingDate19 = default;
        private DateTime pendingDate20 = default;
        private DateTime pendingDate21 = default;
        private DateTime pendingDate22 = default;
        private DateTime pendingDate23 = default;
        private DateTime _pendingDate24 = default;
        private string pendingText116 = string.Empty;
        private string pendingText117 = string.Empty;
        private string pendingText118 = string.Empty;
        private string pendingText119 = string.Empty;
        private string pendingText120 = string.Empty;
        private string pendingText121 = string.Empty;
        private string pendingText122 = string.Empty;
        private string pendingText123 = string.Empty;
        private DateTime pendingDate25 = default;
        private DateTime pendingDate26 = default;
        private DateTime pendingDate27 = default;
        private DateTime _pendingDate28 = default;
        private DateTime pendingDate29 = default;
        private DateTime pendingDate30 = default;
        private string pendingText124 = string.Empty;
        private string pendingText125 = string.Empty;
        private string pendingText126 = string.Empty;
        private string pendingText127 = string.Empty;
        private string pendingText128 = string.Empty;
        private string pendingText129 = string.Empty;
        /// <summary>
        /// No initializer here either, so the field is null until assigned.
        /// </summary>
        private string pendingText001;
        private DateTime pendingDate31 = default;
        private DateTime _pendingDate32 = default;
        private DateTime pendingDate33 = default;
        private DateTime pendingDate34 = default;
        private DateTime _pendingDate35 = default;
        private DateTime _pendingDate36 = default;
        private string pendingText130 = string.Empty;
        private string pendingText131 = string.Empty;
        private string pendingText132 = string.Empty;
        private string pendingText133 = string.Empty;
        private string pendingText134 = string.Empty;
        private string pendingText135 = string.Empty;
        private string pendingText136 = string.Empty;
        private string pendingText137 = string.Empty;
        private DateTime pendingDate37 = default;
        private DateTime pendingDate38 = default;
        private DateTime _pendingDate39 = default;
        private DateTime pendingDate40 = default;
        private DateTime pendingDate41 = default;
        private DateTime pendingDate42 = default;
        private string pendingText138 = string.Empty;
        private string pendingText139 = string.Empty;
        private string pendingText140 = string.Empty;
        private string pendingText141 = string.Empty;
        private string pendingText142 = string.Empty;
        private string _pendingText143 = string.Empty;
        private string pendingText144 = string.Empty;
        private DateTime _pendingDate43 = default;
        private DateTime pendingDate44 = default;
        private DateTime pendingDate45 = default;
        private DateTime _pendingDate46 = default;
        private DateTime pendingDate47 = default;
        private DateTime pendingDate48 = default;
        private string pendingText145 = string.Empty;
        private string pendingText146 = string.Empty;
        private string pendingText147 = string.Empty;
        private string pendingText148 = string.Empty;
        private string pendingText149 = string.Empty;
        private string pendingText150 = string.Empty;
        private string pendingText151 = string.Empty;
        private string pendingText152 = string.Empty;
        private DateTime pendingDate49 = default;
        private DateTime pendingDate50 = default;
        private DateTime pendingDate51 = default;
        private DateTime pendingDate52 = default;
        private DateTime pendingDate53 = default;
        private DateTime pendingDate54 = default;
        private string pendingText153 = string.Empty;
        private string pendingText154 = string.Empty;
        private string pendingText155 = string.Empty;
        private string pendingText156 = string.Empty;
        private string pendingText157 = string.Empty;
        private string pendingText158 = string.Empty;
        /// <summary>
        /// The four warning flags start as false.
        /// </summary>
        private bool warningFlag01 = false;
        private bool warningFlag02 = false;
        private bool warningFlag03 = false;
        private bool warningFlag04 = false;
        private DateTime pendingDate55 = default;
        private string pendingText159 = string.Empty;
        /// <summary>
        /// These four strings have no initializer and start as null. Calls such as .Length or
        /// .Trim() on them throw until they are assigned.
        /// </summary>
        private string assignedToText;
        private string assignedByText;
        private string pendingText004;
        private string pendingText005;
        #endregion
        #endregion
    }
}
