/*
 * Backs a personal dashboard view. It holds the current person, the roles text, per-section
 * visibility flags, and many display strings and dates that describe outstanding items, and
 * exposes them as properties a binding can read. When a setter changes its stored value, it raises
 * PropertyChanged for that property and for each computed property that reads it, so dependent
 * displays refresh together. Three computed flags, ShowMeViewTick, ShowMeViewOrangeWarning and
 * ShowMeViewRedWarning, combine the visibility flags with completion and overdue checks to choose
 * a status indicator. UI text, settings and collections come from the NWSDataObject passed to the
 * constructor and are read again on every get.
 */
using MicroMvvm;
using System;
using System.Linq;
using NWS_Desktop.Models;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// Shared data source that supplies UI strings, settings, the persons list and the tasks
        /// list. It is set once in the constructor and read by the computed properties, so it must
        /// be non-null before any of them is read.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Starts as a fresh Person rather than null, so MeDisplayName and MeDisplayInitials take
        /// the person branch until Me is explicitly set to null.
        /// </summary>
        private Person _me = new Person();
        /// <summary>
        /// Empty at start, so NoRoles is true and CongregationResponsibilitiesText shows the
        /// no-responsibilities message until a roles text is assigned.
        /// </summary>
        private string _rolesText = "";
        /// <summary>
        /// Null until a person is chosen, which keeps IsFilterPersonSelected false at start.
        /// </summary>
        private Person _selectedFilterPerson;
        /// <summary>
        /// Each Show flag defaults to false. A false flag makes its section count as satisfied in
        /// all three status indicators, so only the sections that are switched on can block the
        /// tick or raise a warning.
        /// </summary>
        private bool _showCOBE;
        private bool _showSecretary;
        private bool _showServiceOverseer;
        private bool _showFieldServiceGroup;
        private bool _showMaintenance;
        private bool _showLMMO;
        private bool _showPublicTalks;
        private bool _showPublisherReports;
        private bool _showTerritories;
        private bool _showLiterature;
        private bool _showDuties;
        private bool _showCongregationSharing;
        private bool _hasUpcomingCOVisit;
        private bool _cOVisitPreparationCompleteCOBE;
        private bool _cOVisitPreparationCompleteSecretary;
        private bool _cOVisitPreparationCompleteServiceOverseer;
        /// <summary>
        /// Each group is a heading string followed by six numbered slot strings. These are plain
        /// auto-properties, so assigning them raises no PropertyChanged, and a bound view only sees
        /// new values after a separate notification.
        /// </summary>
        public string CLMPartsNotScheduledText { get; set; } = "";
        public string CLMPart1NotScheduledDisplay { get; set; } = "";
        public string CLMPart2NotScheduledDisplay { get; set; } = "";
        public string CLMPart3NotScheduledDisplay { get; set; } = "";
        public string CLMPart4NotScheduledDisplay { get; set; } = "";
        public string CLMPart5NotScheduledDisplay { get; set; } = "";
        public string CLMPart6NotScheduledDisplay { get; set; } = "";

        /// <summary>
        /// Away-period conflicts for CLM use the same heading-plus-six-slots pattern as the
        /// unscheduled parts above.
        /// </summary>
        public string CLMAwayConflictsText { get; set; } = "";
        public string CLMAwayPeriodConflict1Display { get; set; } = "";
        public string CLMAwayPeriodConflict2Display { get; set; } = "";
        public string CLMAwayPeriodConflict3Display { get; set; } = "";
        public string CLMAwayPeriodConflict4Display { get; set; } = "";
        public string CLMAwayPeriodConflict5Display { get; set; } = "";
        public string CLMAwayPeriodConflict6Display { get; set; } = "";
        /// <summary>
        /// Secretary missing reports and the congregation reports not submitted each get a heading
        /// and six slots; both groups start empty.
        /// </summary>
        public string SecretaryMissingReportsDisplay { get; set; } = "";
        public string SecretaryMissingReportPerson1Display { get; set; } = "";
        public string SecretaryMissingReportPerson2Display { get; set; } = "";
        public string SecretaryMissingReportPerson3Display { get; set; } = "";
        public string SecretaryMissingReportPerson4Display { get; set; } = "";
        public string SecretaryMissingReportPerson5Display { get; set; } = "";
        public string SecretaryMissingReportPerson6Display { get; set; } = "";
        public string CongregationFieldServiceReportsNotSubmittedDisplay { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted1Display { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted2Display { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted3Display { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted4Display { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted5Display { get; set; } = "";
        public string CongregationFieldServiceReportNotSubmitted6Display { get; set; } = "";

        public string SecretaryMissingContactInfoDisplay { get; set; } = "";
        public string SecretaryMissingContactInfoPerson1Display { get; set; } = "";
        public string SecretaryMissingContactInfoPerson2Display { get; set; } = "";
        public string SecretaryMissingContactInfoPerson3Display { get; set; } = "";
        public string SecretaryMissingContactInfoPerson4Display { get; set; } = "";
        public string SecretaryMissingContactInfoPerson5Display { get; set; } = "";
        public string SecretaryMissingContactInfoPerson6Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsDisplay { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson1Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson2Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson3Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson4Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson5Display { get; set; } = "";
        public string SecretaryMissingEmergencyContactsPerson6Display { get; set; } = "";
        /// <summary>
        /// Publishers without a group and groups lacking an overseer or assistant follow the same
        /// heading-plus-six-slots layout.
        /// </summary>
        public string PublishersNotAssignedGroupDisplay { get; set; } = "";
        public string NotAssignedGroupPerson1Display { get; set; } = "";
        public string NotAssignedGroupPerson2Display { get; set; } = "";
        public string NotAssignedGroupPerson3Display { get; set; } = "";
        public string NotAssignedGroupPerson4Display { get; set; } = "";
        public string NotAssignedGroupPerson5Display { get; set; } = "";
        public string NotAssignedGroupPerson6Display { get; set; } = "";
        public string FieldServiceGroupsMissingOverseerAssistantDisplay { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant1Display { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant2Display { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant3Display { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant4Display { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant5Display { get; set; } = "";
        public string FieldServiceGroupMissingOverseerAssistant6Display { get; set; } = "";
        /// <summary>
        /// Each territory group has two headings: a No… string for when nothing is found, and a
        /// plain heading for the list that follows in the six slots.
        /// </summary>
        public string NoTerritoriesOverdueDisplay { get; set; } = "";
        public string TerritoriesOverdueDisplay { get; set; } = "";
        public string TerritoriesOverdue1Display { get; set; } = "";
        public string TerritoriesOverdue2Display { get; set; } = "";
        public string TerritoriesOverdue3Display { get; set; } = "";
        public string TerritoriesOverdue4Display { get; set; } = "";
        public string TerritoriesOverdue5Display { get; set; } = "";
        public string TerritoriesOverdue6Display { get; set; } = "";
        public string NoNewAddressDisplay { get; set; } = "";
        public string NewAddressDisplay { get; set; } = "";
        public string NewAddress1Display { get; set; } = "";
        public string NewAddress2Display { get; set; } = "";
        public string NewAddress3Display { get; set; } = "";
        public string NewAddress4Display { get; set; } = "";
        public string NewAddress5Display { get; set; } = "";
        public string NewAddress6Display { get; set; } = "";
        public string NoTerritoryHasPublisherNotesDisplay { get; set; } = "";
        public string TerritoryHasPublisherNotesDisplay { get; set; } = "";
        public string TerritoryHasPublisherNotes1Display { get; set; } = "";
        public string TerritoryHasPublisherNotes2Display { get; set; } = "";
        public string TerritoryHasPublisherNotes3Display { get; set; } = "";
        public string TerritoryHasPublisherNotes4Display { get; set; } = "";
        public string TerritoryHasPublisherNotes5Display { get; set; } = "";
        public string TerritoryHasPublisherNotes6Display { get; set; } = "";
        public string NoTerritoryHasAddressNotesDisplay { get; set; } = "";
        public string TerritoryHasAddressNotesDisplay { get; set; } = "";
        public string TerritoryHasAddressNotes1Display { get; set; } = "";
        public string TerritoryHasAddressNotes2Display { get; set; } = "";
        public string TerritoryHasAddressNotes3Display { get; set; } = "";
        public string TerritoryHasAddressNotes4Display { get; set; } = "";
        public string TerritoryHasAddressNotes5Display { get; set; } = "";
        public string TerritoryHasAddressNotes6Display { get; set; } = "";
        /// <summary>
        /// The two literature strings stand alone, with no numbered slots.
        /// </summary>
        public string LiteratureRequestedDisplay { get; set; } = "";
        public string LiteratureWaitingToDeliverDisplay { get; set; } = "";
        public string FieldServiceGroupMissingReportsDisplay { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson1Display { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson2Display { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson3Display { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson4Display { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson5Display { get; set; } = "";
        public string FieldServiceGroupMissingReportPerson6Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoDisplay { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson1Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson2Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson3Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson4Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson5Display { get; set; } = "";
        public string FieldServiceGroupMissingContactInfoPerson6Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsDisplay { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson1Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson2Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson3Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson4Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson5Display { get; set; } = "";
        public string FieldServiceGroupMissingEmergencyContactsPerson6Display { get; set; } = "";
        /// <summary>
        /// Public talks have one heading for the scheduled state, while the six not-scheduled slots
        /// have no heading string of their own, unlike the away-conflicts group that follows.
        /// </summary>
        public string PublicTalksScheduledDisplay { get; set; } = "";
        public string PublicTalksNotScheduled1Display { get; set; } = "";
        public string PublicTalksNotScheduled2Display { get; set; } = "";
        public string PublicTalksNotScheduled3Display { get; set; } = "";
        public string PublicTalksNotScheduled4Display { get; set; } = "";
        public string PublicTalksNotScheduled5Display { get; set; } = "";
        public string PublicTalksNotScheduled6Display { get; set; } = "";
        public string PublicTalksAwayConflictsDisplay { get; set; } = "";
        public string PublicTalksAwayConflicts1Display { get; set; } = "";
        public string PublicTalksAwayConflicts2Display { get; set; } = "";
        public string PublicTalksAwayConflicts3Display { get; set; } = "";
        public string PublicTalksAwayConflicts4Display { get; set; } = "";
        public string PublicTalksAwayConflicts5Display { get; set; } = "";
        public string PublicTalksAwayConflicts6Display { get; set; } = "";
        /// <summary>
        /// Weekend assignments carry both a scheduled and a not-scheduled heading ahead of their
        /// six slots.
        /// </summary>
        public string WeekendAssignmentsScheduledDisplay { get; set; } = "";
        public string WeekendAssignmentsNotScheduledDisplay { get; set; } = "";
        public string WeekendAssignmentsNotScheduled1Display { get; set; } = "";
        public string WeekendAssignmentsNotScheduled2Display { get; set; } = "";
        public string WeekendAssignmentsNotScheduled3Display { get; set; } = "";
        public string WeekendAssignmentsNotScheduled4Display { get; set; } = "";
        public string WeekendAssignmentsNotScheduled5Display { get; set; } = "";
        public string WeekendAssignmentsNotScheduled6Display { get; set; } = "";
        public string WeekendAwayConflictsDisplay { get; set; } = "";
        public string WeekendAwayConflicts1Display { get; set; } = "";
        public string WeekendAwayConflicts2Display { get; set; } = "";
        public string WeekendAwayConflicts3Display { get; set; } = "";
        public string WeekendAwayConflicts4Display { get; set; } = "";
        public string WeekendAwayConflicts5Display { get; set; } = "";
        public string WeekendAwayConflicts6Display { get; set; } = "";
        public string FieldServiceScheduledDisplay { get; set; } = "";
        public string FieldServiceNotScheduledDisplay { get; set; } = "";
        public string FieldServiceNotScheduled1Display { get; set; } = "";
        public string FieldServiceNotScheduled2Display { get; set; } = "";
        public string FieldServiceNotScheduled3Display { get; set; } = "";
        public string FieldServiceNotScheduled4Display { get; set; } = "";
        public string FieldServiceNotScheduled5Display { get; set; } = "";
        public string FieldServiceNotScheduled6Display { get; set; } = "";
        /// <summary>
        /// These six field service away-conflict slots have no heading string, unlike the other
        /// away-conflict groups.
        /// </summary>
        public string FieldServiceAwayConflicts1Display { get; set; } = "";
        public string FieldServiceAwayConflicts2Display { get; set; } = "";
        public string FieldServiceAwayConflicts3Display { get; set; } = "";
        public string FieldServiceAwayConflicts4Display { get; set; } = "";
        public string FieldServiceAwayConflicts5Display { get; set; } = "";
        public string FieldServiceAwayConflicts6Display { get; set; } = "";
        public string DutiesScheduledDisplay { get; set; } = "";
        public string DutiesNotScheduledDisplay { get; set; } = "";
        public string DutiesNotScheduled1Display { get; set; } = "";
        public string DutiesNotScheduled2Display { get; set; } = "";
        public string DutiesNotScheduled3Display { get; set; } = "";
        public string DutiesNotScheduled4Display { get; set; } = "";
        public string DutiesNotScheduled5Display { get; set; } = "";
        public string DutiesNotScheduled6Display { get; set; } = "";
        public string DutiesAwayConflictsDisplay { get; set; } = "";
        public string DutiesAwayConflicts1Display { get; set; } = "";
        public string DutiesAwayConflicts2Display { get; set; } = "";
        public string DutiesAwayConflicts3Display { get; set; } = "";
        public string DutiesAwayConflicts4Display { get; set; } = "";
        public string DutiesAwayConflicts5Display { get; set; } = "";
        public string DutiesAwayConflicts6Display { get; set; } = "";
        /// <summary>
        /// Cleaning duties repeat the duties layout: a scheduled heading, a not-scheduled heading
        /// and six slots.
        /// </summary>
        public string CleaningDutiesScheduledDisplay { get; set; } = "";
        public string CleaningDutiesNotScheduledDisplay { get; set; } = "";
        public string CleaningDutiesNotScheduled1Display { get; set; } = "";
        public string CleaningDutiesNotScheduled2Display { get; set; } = "";
        public string CleaningDutiesNotScheduled3Display { get; set; } = "";
        public string CleaningDutiesNotScheduled4Display { get; set; } = "";
        public string CleaningDutiesNotScheduled5Display { get; set; } = "";
        public string CleaningDutiesNotScheduled6Display { get; set; } = "";


        /// <summary>
        /// Stores the data source without reading it. Nothing is validated here, so a null argument
        /// only surfaces when a computed property first dereferences it.
        /// </summary>
        public MeViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Setting Me also notifies PersonIdentified, MeDisplayName and MeDisplayInitials, because
        /// each of them is computed from Me and has no storage of its own.
        /// </summary>
        public Person Me 
        {
            get { return _me; }
            set
            {
                // The != check skips all four notifications when the current value is assigned
                // again.
                if (_me != value)
                {
                    _me = value;
                    RaisePropertyChanged("Me");
                    RaisePropertyChanged("PersonIdentified");
                    RaisePropertyChanged("MeDisplayName");
                    RaisePropertyChanged("MeDisplayInitials");
                }
            }
        }

        public string MeDisplayName 
        {
            get
            {
                // Falls back to the Unknown text from ProgramUI when there is no person.
                if (Me == null)
                { return _nwsDataObject.ProgramUI.Unknown; }
                return Me.DisplayName;
            }
        }

        /// <summary>
        /// Builds a two-character badge from the first letters of the first and last names.
        /// Example: FirstName "Anna" and LastName "Berg" give "AB". FirstOrDefault on an empty
        /// string yields the default char, which ToString turns into a one-character string rather
        /// than an empty one.
        /// </summary>
        public string MeDisplayInitials
        {
            get
            {
                // With no person, the badge is the first character of the configured email
                // followed by "@". For example, an email starting with "j" gives "j@".
                if (Me == null)
                { return _nwsDataObject.Settings.Email.FirstOrDefault().ToString() + "@"; }
                return Me.FirstName.FirstOrDefault().ToString() + Me.LastName.FirstOrDefault().ToString();
            }
        }

        /// <summary>
        /// Assigning a person switches IsFilterPersonSelected on and assigning null switches it
        /// off. The setter announces both properties, and only when the value actually changes.
        /// </summary>
        public Person SelectedFilterPerson
        {
            get { return _selectedFilterPerson; }
            set
            {
                if (_selectedFilterPerson != value)
                {
                    _selectedFilterPerson = value;
                    RaisePropertyChanged("SelectedFilterPerson");
                    RaisePropertyChanged("IsFilterPersonSelected");
                }
            }
        }

        /// <summary>
        /// Computed on every read. Bindings see it change only because the SelectedFilterPerson
        /// setter raises its name.
        /// </summary>
        public Boolean IsFilterPersonSelected { get { return SelectedFilterPerson != null; } }

        /// <summary>
        /// Changing the roles text notifies NoRoles and CongregationResponsibilitiesText, which
        /// derive from it. It also notifies NoPersons, which reads the persons list, so that flag
        /// is re-evaluated on every roles change.
        /// </summary>
        public string RolesText 
        {
            get { return _rolesText; }
            set
            {
                if (_rolesText != value)
                {
                    _rolesText = value;
                    RaisePropertyChanged("RolesText");
                    RaisePropertyChanged("NoPersons");
                    RaisePropertyChanged("CongregationResponsibilitiesText");
                    RaisePropertyChanged("NoRoles");
                }
            }
        }

        /// <summary>
        /// Whitespace-only text counts as no roles. This matches the test in
        /// CongregationResponsibilitiesText, so the two properties always agree.
        /// </summary>
        public Boolean NoRoles { get { return string.IsNullOrWhiteSpace(RolesText); } }

        public string CongregationResponsibilitiesText
        {
            get
            { 
                // Example: a RolesText of "  " is treated as empty and returns the ProgramUI
                // no-responsibilities message, while "Secretary" is returned unchanged.
                if (string.IsNullOrWhiteSpace(RolesText))
                {
                    return _nwsDataObject.ProgramUI.YouHaveNoCongregationResponsibilities;
                }
                else
                {
                    return RolesText;
                }
            }
        }

        /// <summary>
        /// Reads PersonsListHere.Count on each get without caching, so a binding shows it as of the
        /// last NoPersons notification.
        /// </summary>
        public Boolean NoPersons { get { return _nwsDataObject.PersonsListHere.Count == 0; } }

        /// <summary>
        /// Requires both a non-null Me and a positive PersonID. A Person whose PersonID is 0 or
        /// negative counts as unidentified, which makes all three status indicators return false.
        /// </summary>
        public Boolean PersonIdentified { get { return Me != null && Me.PersonID > 0; } }

        /// <summary>
        /// Counts TasksAssignedToMe on every read. An empty list gives true.
        /// </summary>
        public Boolean NoTasks { get { return _nwsDataObject.TasksAssignedToMe.Count == 0; } }

        /// <summary>
        /// True when at least one task is incomplete and flagged Overdue. Completed tasks are
        /// ignored even if their Overdue flag is set, and an empty list gives false.
        /// </summary>
        public Boolean HasOverdueTasks { get { return _nwsDataObject.TasksAssignedToMe.Any(x => x.Completed == false && x.Overdue); } }

        /// <summary>
        /// Same scan using NearlyDue. A single task with both flags set makes this and
        /// HasOverdueTasks true at once.
        /// </summary>
        public Boolean HasNearlyDueTasks { get { return _nwsDataObject.TasksAssignedToMe.Any(x => x.Completed == false && x.NearlyDue); } }

        string _personsNotRecentlyConnectedText = "";

        /// <summary>
        /// Every Show setter follows one pattern: store the value, then notify only on an actual
        /// change.
        /// </summary>
        public bool ShowCOBE
        {
            get { return _showCOBE; }
            set { if (_showCOBE != value) { _showCOBE = value; RaisePropertyChanged("ShowCOBE"); } }
        }

        public bool ShowSecretary
        {
            get { return _showSecretary; }
            // Also notifies ShowPersonInformation, which is computed from this flag and
            // ShowFieldServiceGroup.
            set { if (_showSecretary != value) { _showSecretary = value; RaisePropertyChanged("ShowSecretary"); RaisePropertyChanged("ShowPersonInformation"); } }
        }

        public bool ShowServiceOverseer
        {
            get { return _showServiceOverseer; }
            set { if (_showServiceOverseer != value) { _showServiceOverseer = value; RaisePropertyChanged("ShowServiceOverseer"); } }
        }

        public bool ShowFieldServiceGroup
        {
            get { return _showFieldServiceGroup; }
            // Raises the same extra ShowPersonInformation notification as ShowSecretary.
            set { if (_showFieldServiceGroup != value) { _showFieldServiceGroup = value; RaisePropertyChanged("ShowFieldServiceGroup"); RaisePropertyChanged("ShowPersonInformation"); } }
        }

        public bool ShowMaintenance
        {
            get { return _showMaintenance; }
            set { if (_showMaintenance != value) { _showMaintenance = value; RaisePropertyChanged("ShowMaintenance"); } }
        }

        public bool ShowLMMO
        {
            get { return _showLMMO; }
            set { if (_showLMMO != value) { _showLMMO = value; RaisePropertyChanged("ShowLMMO"); } }
        }

        public bool ShowPublicTalks
        {
            get { return _showPublicTalks; }
            set { if (_showPublicTalks != value) { _showPublicTalks = value; RaisePropertyChanged("ShowPublicTalks"); } }
        }

        public bool ShowPublisherReports
        {
            get { return _showPublisherReports; }
            set { if (_showPublisherReports != value) { _showPublisherReports = value; RaisePropertyChanged("ShowPublisherReports"); } }
        }

        public bool ShowTerritories
        {
            get { return _showTerritories; }
            set { if (_showTerritories != value) { _showTerritories = value; RaisePropertyChanged("ShowTerritories"); } }
        }

        public bool ShowLiterature
        {
            get { return _showLiterature; }
            set { if (_showLiterature != value) { _showLiterature = value; RaisePropertyChanged("ShowLiterature"); } }
        }

        public bool ShowDuties
        {
            get { return _showDuties; }
            set { if (_showDuties != value) { _showDuties = value; RaisePropertyChanged("ShowDuties"); } }
        }

        public bool ShowCongregationSharing
        {
            get { return _showCongregationSharing; }
            set { if (_showCongregationSharing != value) { _showCongregationSharing = value; RaisePropertyChanged("ShowCongregationSharing"); } }
        }

        /// <summary>
        /// True when either the secretary or the field service group section is on. Only those two
        /// setters announce it, so any new input added here also needs the notification in its own
        /// setter.
        /// </summary>
        public bool ShowPersonInformation { get { return ShowSecretary || ShowFieldServiceGroup; } }

        /// <summary>
        /// True only when the person is identified and every switched-on section is complete. Each
        /// nested if lets a section pass either because its flag is off or because its checks hold;
        /// the first failing section drops through to the final false. Example: ShowLMMO true with
        /// IsCLMCompleted false gives false, even if every other section passes. Here CO visit
        /// checks require completion, whereas the red warning only requires that they are not
        /// overdue.
        /// </summary>
        public bool ShowMeViewTick
        {
            get
            {
                if (PersonIdentified)
                {
                    // The ShowCOBE && part adds nothing to the !ShowCOBE || test, so the condition
                    // reduces to !ShowCOBE || IsCOVisitCOBECompleted.
                    if (!ShowCOBE || (ShowCOBE && IsCOVisitCOBECompleted))
                    {
                        // Secretary completeness tests HasSecretaryMissingReportPerson1, while the
                        // publisher reports level tests HasFieldServiceGroupMissingReportPerson1.
                        if (!ShowSecretary || (ShowSecretary && !HasSecretaryMissingReportPerson1 && IsSecretaryFieldServiceGroupsCompleted && IsSecretaryContactInformationUpToDate && IsCOVisitSecretaryCompleted))
                        {
                            // The service overseer section needs both a completed field service
                            // schedule and completed CO visit preparation.
                            if (!ShowServiceOverseer || (ShowServiceOverseer && IsFieldServiceScheduleCompleted && IsCOVisitServiceOverseerCompleted))
                            {
                                if (!ShowFieldServiceGroup || (ShowFieldServiceGroup && IsGroupOverseerFieldServiceGroupsCompleted))
                                {
                                    if (!ShowLMMO || (ShowLMMO && IsCLMCompleted))
                                    {
                                        if (!ShowPublicTalks || (ShowPublicTalks && IsPublicTalksCompleted))
                                        {
                                            // Only the first slot is tested, so a missing-report
                                            // date set only in slot 2 or higher does not block the
                                            // tick.
                                            if (!ShowPublisherReports || (ShowPublisherReports && !HasFieldServiceGroupMissingReportPerson1))
                                            {
                                                // Territories pass only when none of the four
                                                // first-slot flags is set: no overdue territory, no
                                                // new address, and no publisher or address notes.
                                                if (!ShowTerritories || (ShowTerritories && !IsTerritoriesOverdue1 && !IsNewAddress1 && !TerritoryHasPublisherNotes1 && !TerritoryHasAddressNotes1))
                                                {
                                                    if (!ShowLiterature || (ShowLiterature && !LiteratureWarning))
                                                    {
                                                        if (!ShowDuties || (ShowDuties && IsDutiesCompleted))
                                                        {
                                                            if (!ShowCongregationSharing || (ShowCongregationSharing && IsCongregationSharingCompleted))
                                                            {
                                                                return true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when the person is unidentified or any switched-on section fails.
                return false;
            }
        }

        /// <summary>
        /// Flags CO visit preparation that is neither completed nor overdue for a switched-on COBE,
        /// secretary or service overseer section. A section passes if its flag is off, its
        /// preparation is completed, or it is already overdue, since overdue preparation is caught
        /// by the red warning. Example: ShowSecretary true, with IsCOVisitSecretaryCompleted and
        /// IsCOVisitSecretaryOverdue both false, fails the secretary test, skips the return false
        /// and reaches return true.
        /// </summary>
        public bool ShowMeViewOrangeWarning
        {
            get
            {
                if (PersonIdentified)
                {
                    if (!ShowCOBE || IsCOVisitCOBECompleted || IsCOVisitCOBEOverdue)
                    {
                        if (!ShowSecretary || IsCOVisitSecretaryCompleted || IsCOVisitSecretaryOverdue)
                        {
                            if (!ShowServiceOverseer || IsCOVisitServiceOverseerCompleted || IsCOVisitServiceOverseerOverdue)
                            {
                                // All three sections pass, so there is no pending preparation to
                                // warn about.
                                return false;
                            }
                        }
                    }
                    // Reached when any of the three sections has preparation that is still pending
                    // but not overdue.
                    return true;
                }
                // An unidentified person never gets the orange warning.
                return false;
            }
        }

        /// <summary>
        /// True when the person is identified and any switched-on section has an outstanding item
        /// or overdue CO visit preparation. It checks the same sections as ShowMeViewTick, but
        /// accepts incomplete preparation until it becomes overdue. Example: ShowServiceOverseer
        /// true, IsFieldServiceScheduleCompleted true, and preparation neither completed nor
        /// overdue passes here. With everything else satisfied, this returns false, ShowMeViewTick
        /// also returns false, and ShowMeViewOrangeWarning returns true.
        /// </summary>
        public bool ShowMeViewRedWarning
        {
            get
            {
                if (PersonIdentified)
                {
                    // COBE fails here only when its preparation is overdue and not completed.
                    if (!ShowCOBE || IsCOVisitCOBECompleted || !IsCOVisitCOBEOverdue)
                    {
                        // The secretary needs no first-slot missing report, completed groups and
                        // up-to-date contact information, and its CO visit preparation must be
                        // completed or not yet overdue.
                        if (!ShowSecretary || (!HasSecretaryMissingReportPerson1 && IsSecretaryFieldServiceGroupsCompleted && IsSecretaryContactInformationUpToDate && (IsCOVisitSecretaryCompleted || !IsCOVisitSecretaryOverdue)))
                        {
                            // The service overseer still needs a completed schedule; only the CO
                            // visit part is relaxed to not overdue.
                            if (!ShowServiceOverseer || (IsFieldServiceScheduleCompleted && (IsCOVisitServiceOverseerCompleted || !IsCOVisitServiceOverseerOverdue)))
                            {
                                if (!ShowFieldServiceGroup || IsGroupOverseerFieldServiceGroupsCompleted)
                                {
                                    if (!ShowLMMO || IsCLMCompleted)
                                    {
                                        if (!ShowPublicTalks || IsPublicTalksCompleted)
                                        {
                                            if (!ShowPublisherReports || !HasFieldServiceGroupMissingReportPerson1)
                                            {
                                                if (!ShowTerritories || (!IsTerritoriesOverdue1 && !IsNewAddress1 && !TerritoryHasPublisherNotes1 && !TerritoryHasAddressNotes1))
                                                {
                                                    if (!ShowLiterature || !LiteratureWarning)
                                                    {
                                                        if (!ShowDuties || IsDutiesCompleted)
                                                        {
                                                            if (!ShowCongregationSharing || IsCongregationSharingCompleted)
                                                            {
                                                                // Every switched-on section passes, so there is no
                                                                // red warning.
                                                                return false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached as soon as any switched-on section fails its test.
                    return true;
                }
                // An unidentified person never gets the red warning.
                return false;
            }
        }

        /// <summary>
        /// These six dates default to DateTime.MinValue, which marks a slot as empty; any other
        /// value marks the slot as holding an unscheduled part.
        /// </summary>
        public DateTime CLMPart1NotScheduledDate { get; set; }
        public DateTime CLMPart2NotScheduledDate { get; set; }
        public DateTime CLMPart3NotScheduledDate { get; set; }
        public DateTime CLMPart4NotScheduledDate { get; set; }
        public DateTime CLMPart5NotScheduledDate { get; set; }
        public DateTime CLMPart6NotScheduledDate { get; set; }

        /// <summary>
        /// Each flag compares its date only with DateTime.MinValue. A slot is cleared by resetting
        /// its date to MinValue, not by clearing its display string, because nothing here links the
        /// flags to the strings.
        /// </summary>
        public bool IsCLMPart1NotScheduled { get { return CLMPart1NotScheduledDate != DateTime.MinValue; } }
        public bool IsCLMPart2NotScheduled { get { return CLMPart2NotScheduledDate != DateTime.MinValue; } }
        public bool IsCLMPart3NotScheduled { get { return CLMPart3NotScheduledDate != DateTime.MinValue; } }
        public bool IsCLMPart4NotScheduled { get { return CLMPart4NotScheduledDate != DateTime.MinValue; } }
        public bool IsCLMPart5NotScheduled { get { return CLMPart5NotScheduledDate != DateTime.MinValue; } }
        public bool IsCLMPart6NotScheduled { get { return CLMPart6NotScheduledDate != DateTime.MinValue; } }

        /// <summary>
        /// The CLM away-period conflict dates use the same MinValue sentinel.
        /// </summary>
        public DateTime CLMAwayPeriodConflict1Date { get; set; }
        public DateTime CLMAwayPeriodConflict2Date { get; set; }
        public DateTime CLMAwayPeriodConflict3Date { get; set; }
        public DateTime CLMAwayPeriodConflict4Date { get; set; }
        public DateTime CLMAwayPeriodConflict5Date { get; set; }
        public DateTime CLMAwayPeriodConflict6Date { get; set; }

        public bool HasCLMAwayPeriodConflict1 { get { return CLMAwayPeriodConflict1Date != DateTime.MinValue; } }
        public bool HasCLMAwayPeriodConflict2 { get { return CLMAwayPeriodConflict2Date != DateTime.MinValue; } }
        public bool HasCLMAwayPeriodConflict3 { get { return CLMAwayPeriodConflict3Date != DateTime.MinValue; } }
        public bool HasCLMAwayPeriodConflict4 { get { return CLMAwayPeriodConflict4Date != DateTime.MinValue; } }
        public bool HasCLMAwayPeriodConflict5 { get { return CLMAwayPeriodConflict5Date != DateTime.MinValue; } }
        public bool HasCLMAwayPeriodConflict6 { get { return CLMAwayPeriodConflict6Date != DateTime.MinValue; } }

        /// <summary>
        /// The secretary missing-report dates use the same sentinel. Only slot 1 feeds
        /// ShowMeViewTick and ShowMeViewRedWarning, through HasSecretaryMissingReportPerson1.
        /// </summary>
        public DateTime SecretaryMissingReportDate1 { get; set; }
        public DateTime SecretaryMissingReportDate2 { get; set; }
        public DateTime SecretaryMissingReportDate3 { get; set; }
        public DateTime SecretaryMissingReportDate4 { get; set; }
        public DateTime SecretaryMissingReportDate5 { get; set; }
        public DateTime SecretaryMissingReportDate6 { get; set; }

        /// <summary>
        /// Example: SecretaryMissingReportDate1 left at its default gives false here and lets the
        /// secretary section pass; any real date gives true and blocks the tick.
        /// </summary>
        public bool HasSecretaryMissingReportPerson1 { get { return SecretaryMissingReportDate1 != DateTime.MinValue; } }
        public bool HasSecretaryMissingReportPerson2 { get { return SecretaryMissingReportDate2 != DateTime.MinValue; } }
        public bool HasSecretaryMissingReportPerson3 { get { return SecretaryMissingReportDate3 != DateTime.MinValue; } }
        public bool HasSecretaryMissingReportPerson4 { get { return SecretaryMissingReportDate4 != DateTime.MinValue; } }
        public bool HasSecretaryMissingReportPerson5 { get { return SecretaryMissingReportDate5 != DateTime.MinValue; } }
        public bool HasSecretaryMissingReportPerson6 { get { return SecretaryMissingReportDate6 != DateTime.MinValue; } }

        /// <summary>
        /// The congregation field service reports not submitted also use the MinValue sentinel per
        /// slot.
        /// </summary>
        public DateTime CongregationFieldServiceReportNotSubmitted1Date { get; set; }
        public DateTime CongregationFieldServiceReportNotSubmitted2Date { get; set; }
        public DateTime CongregationFieldServiceReportNotSubmitted3Date { get; set; }
        public DateTime CongregationFieldServiceReportNotSubmitted4Date { get; set; }
        public DateTime CongregationFieldServiceReportNotSubmitted5Date { get; set; }
        public DateTime CongregationFieldServiceReportNotSubmitted6Date { get; set; }

        /// <summary>
        /// True as soon as the first slot's date is anything other than DateTime.MinValue.
        /// </summary>
        public bool IsCongregationFieldServiceReportNotSubmitted1 { get { return CongregationFieldServiceReportNotSubmitted1Date != DateTime.MinValue; } }
    }
}
