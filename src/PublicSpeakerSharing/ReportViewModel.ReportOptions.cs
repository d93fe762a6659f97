/*
 * Holds the report options of the report view model: the chosen category, report type and
 * template, plus many option flags. Changing the category stores it in settings and resets the
 * report type to NotSelected. Changing the report type rebuilds the offered templates and picks a
 * default template, and changing the template can clear SendIndividually. Derived properties such
 * as CanSendIndividually, the access-based flags and the ReportNeeds* flags are worked out from
 * these selections on each read. RaiseAllPropertiesChanged lets bound views pick up their new
 * values, while most plain flags raise no notification of their own.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : ObservableObject
	{
		/// <summary>
		/// Backing fields for the options below, starting at their default values; the speaker
		/// congregation ID starts as an empty string rather than null.
		/// </summary>
		private int selectedReportCategoryIndex;
		private ReportTypes selectedReportType;
		private bool includeGraphs;
		private bool includeFieldServiceMeetings;
		private bool groupByFamily;
		private bool groupByFieldServiceGroup;
		private bool useShortDateFormat;
		private bool includeTotals;
		private bool includeInactive;
		private bool includeChildren;
		private bool includeCLMStudents;
		private bool includeCleaningDescription;
		private bool includeTerritories;
		private bool hideGroupArrangements;
		private bool includeAwaySpeakers;
		private bool showFirstEmergencyContactOnly;
		private bool includeAssign;
		private bool showAwayPeriodConflicts;
		private bool includeLocalSpeakers;
		private bool includeOtherSpeakers;
		private bool showDayNames;
		private bool showAddressStatus;
		private bool showName;
		private bool useActualLastCompletedDate;
		private bool includeTerritoryCardsQRCode;
		private bool includeTerritoryCardsNotes1;
		private bool includeTerritoryCardsNotes2;
		private bool includeNotHomeAndHomeColumns;
		private bool combinedMeetingAttendance;
		private bool includeCustomMeetingAttendance;
		private string selectedPublicSpeakerCongregationID = string.Empty;
		private int selectedMeetingAttendanceTypeIndex;
		private bool sendIndividually;
		private int selectedFieldServiceGroupIndex;

		public bool IsPersonListSelected => SelectedReportType == ReportTypes.PersonList;

		public bool ShowNoNextCOVisit => SelectedReportCategory == ReportCategories.CO && NextCOVisit == null;

		/// <summary>
		/// Decides whether the send-individually option applies to the current report type. A fixed
		/// set of types always allows it. EmergencyContactList, PersonsSpiritualSummary and
		/// NWPAppPersons allow it only with SeparateByGroup, and MissingReports only with
		/// OnePagePerGroup. AssignmentSlips allows it only when a template is selected whose file
		/// path lacks a particular resource string, which is the same check the SelectedTemplate
		/// setter uses to clear SendIndividually.
		/// </summary>
		public bool CanSendIndividually
		{
			get
			{
				switch (SelectedReportType)
				{
					case ReportTypes.AllAssignmentsAndDutiesByPerson:
					case ReportTypes.TerritoriesAssigned:
					case ReportTypes.MaintenanceDutiesByPerson:
					case ReportTypes.PublishersFieldServiceSummary:
					case ReportTypes.GroupFieldServiceReportsCollection:
					case ReportTypes.PersonInformationCheck:
					case ReportTypes.PersonContactInformation:
					case ReportTypes.PersonAwayPeriods:
					case ReportTypes.LastVisited:
					case ReportTypes.ChairmanOutline:
					case ReportTypes.SchoolWorksheets:
					case ReportTypes.PublicTalkAssignments:
					case ReportTypes.VisitingSpeakerInvitations:
						return true;
					case ReportTypes.EmergencyContactList:
					case ReportTypes.PersonsSpiritualSummary:
					case ReportTypes.NWPAppPersons:
						// The SeparateByGroup setter clears SendIndividually when the flag is
						// turned off, so the stored choice stays in line with this result.
						if (SeparateByGroup) return true;
						break;
					case ReportTypes.MissingReports:
						if (OnePagePerGroup) return true;
						break;
					case ReportTypes.AssignmentSlips:
						// With no template selected this case yields false; otherwise it returns
						// true only when the path does not contain the resource string.
						if (SelectedTemplate != null && !SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280706881))) return true;
						break;
					default:
						// These four types are tested inside the default branch instead of as case
						// labels but return true in the same way; for example, TerritoryAddresses
						// reaches default, matches here and returns true.
						if (SelectedReportType == ReportTypes.TerritoryCards || SelectedReportType == ReportTypes.TerritoryAddresses || SelectedReportType == ReportTypes.PhoneWitnessingMaps || SelectedReportType == ReportTypes.LetterWritingMaps)
						{
							return true;
						}
						break;
				}

				// Reached by any unlisted type, including NotSelected, and by a conditional type
				// whose condition is false.
				return false;
			}
		}

		/// <summary>
		/// Locks the field service group choice for S21 publisher cards when the user has only View
		/// access to publisher records and a group ID of 0 or above; a group ID of -1 or below
		/// leaves the choice open.
		/// </summary>
		public bool PreventChangeFieldServiceGroup => (IsS21PublisherCardsSelected && appContext.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.View && appContext.UserAccess.PublisherRecordsGroupID > -1);

		/// <summary>
		/// Any access level other than None counts, so View access is enough, but only while the
		/// detailed person information report is selected.
		/// </summary>
		public bool CanIncludeSpiritual => appContext.UserAccess.PersonSpiritualAccess != ViewAccessTypes.None && IsPersonDetailedInformationSelected;

		public bool CanIncludeAssign => appContext.UserAccess.PersonAssignAccess != ViewAccessTypes.None && IsPersonDetailedInformationSelected;

		/// <summary>
		/// When the index changes, the setter stores it as the last report category in settings and
		/// resets the report type to NotSelected, which runs that setter and picks a default
		/// template again. It then raises two named notifications and refreshes everything; index 9
		/// also calls LoadNextVisit. Setting the same index again does nothing.
		/// </summary>
		public int SelectedReportCategoryIndex { get => selectedReportCategoryIndex; set { if (selectedReportCategoryIndex != value) { selectedReportCategoryIndex = value; appContext.Settings.LastReportCategory = value; SelectedReportType = ReportTypes.NotSelected; RaisePropertyChanged(ResourceStrings.GetString(-280706938)); RaisePropertyChanged(ResourceStrings.GetString(-280706848)); RaiseAllPropertiesChanged(); if (value == 9) LoadNextVisit(); } } }
		/// <summary>
		/// Casts the index directly, so the order of the category list must match the enum values;
		/// an index with no enum member still casts without error.
		/// </summary>
		public ReportCategories SelectedReportCategory => (ReportCategories)SelectedReportCategoryIndex;
		/// <summary>
		/// Setting the report type offers its templates and preselects the one GetDefaultTemplate
		/// picks, then refreshes the dependent flags.
		/// </summary>
		public ReportTypes SelectedReportType { get => selectedReportType; set { if (selectedReportType != value) { selectedReportType = value; RaisePropertyChanged(nameof(SelectedReportType)); RaisePropertyChanged(nameof(TemplatesAvailable)); SelectedTemplate = GetDefaultTemplate(); RaiseAllPropertiesChanged(); } } }

		//General
		public bool IncludeGraphs { get => includeGraphs; set { if (includeGraphs != value) { includeGraphs = value; RaisePropertyChanged(ResourceStrings.GetString(-280707041)); RaisePropertyChanged(ResourceStrings.GetString(-280707017)); } } }
		/// <summary>
		/// Reads and writes the canExportPdf field, so any other code that sets that field changes
		/// this option too; the setter raises two notifications, and only on a real change.
		/// </summary>
		public bool IncludeFieldService { get => canExportPdf; set { if (canExportPdf != value) { canExportPdf = value; RaisePropertyChanged(ResourceStrings.GetString(-280706965)); RaisePropertyChanged(ResourceStrings.GetString(-280706995)); } } }
		/// <summary>
		/// Raises two notifications, and only when the value actually changes.
		/// </summary>
		public bool IncludeFieldServiceMeetings { get => includeFieldServiceMeetings; set { if (includeFieldServiceMeetings != value) { includeFieldServiceMeetings = value; RaisePropertyChanged(ResourceStrings.GetString(-280706116)); RaisePropertyChanged(ResourceStrings.GetString(-280706146)); } } }
		public bool GroupByFamily { get => groupByFamily; set { if (groupByFamily != value) { groupByFamily = value; RaisePropertyChanged(ResourceStrings.GetString(-280706099)); } } }
		/// <summary>
		/// From here most options are plain stores with no change notification, so a bound view
		/// sees changes made in code only after a notification such as RaiseAllPropertiesChanged.
		/// </summary>
		public bool GroupByFieldServiceGroup { get => groupByFieldServiceGroup; set => groupByFieldServiceGroup = value; }
		public bool UseShortDateFormat { get => useShortDateFormat; set => useShortDateFormat = value; }
		public bool IncludeTotals { get => includeTotals; set => includeTotals = value; }
		public bool IncludeInactive { get => includeInactive; set => includeInactive = value; }
		/// <summary>
		/// Several options below, this one included, use backing fields whose names differ from the
		/// property; changing such a field elsewhere changes the option.
		/// </summary>
		public bool ShowUnassigned { get => showLanguageOption; set => showLanguageOption = value; }
		public bool ShowFamilyHeadsOnly { get => showFamilyHeadsOnly; set => showFamilyHeadsOnly = value; }
		public bool IncludeChildren { get => includeChildren; set => includeChildren = value; }
		public bool IncludeCLMStudents { get => includeCLMStudents; set => includeCLMStudents = value; }
		public bool IncludeCleaningDescription { get => includeCleaningDescription; set => includeCleaningDescription = value; }
		public bool IncludeCoordinates { get => includeCoordinates; set => includeCoordinates = value; }
		public bool IncludeTerritories { get => includeTerritories; set => includeTerritories = value; }
		public bool SimplifyGroupArrangements { get => showPublicTalkOption; set => showPublicTalkOption = value; }
		public bool HideGroupArrangements { get => hideGroupArrangements; set => hideGroupArrangements = value; }
		public bool IncludeHospitality { get => canShowHeader; set => canShowHeader = value; }
		public bool IncludeAwaySpeakers { get => includeAwaySpeakers; set => includeAwaySpeakers = value; }
		public bool IncludeOnlineMeetingDetails { get => canShowTotals; set => canShowTotals = value; }
		public bool FutureDatesOnly { get => futureDatesOnly; set => futureDatesOnly = value; }
		public bool ShowEmergencyNotes { get => showAssignmentOption; set => showAssignmentOption = value; }
		public bool ShowFirstEmergencyContactOnly { get => showFirstEmergencyContactOnly; set => showFirstEmergencyContactOnly = value; }
		public bool IncludePrivilegeTags { get => canSelectTerritory; set => canSelectTerritory = value; }
		public bool IncludeSpiritual { get => canSelectMeeting; set => canSelectMeeting = value; }
		public bool IncludeAssign { get => includeAssign; set => includeAssign = value; }
		public bool ShowAwayPeriodConflicts { get => showAwayPeriodConflicts; set => showAwayPeriodConflicts = value; }
		public bool CombineInto1File { get => combineInto1File; set => combineInto1File = value; }
		public bool ShowDetails { get => showDetails; set => showDetails = value; }
		public bool ShowReservedShiftsOnly { get => showLiteratureOption; set => showLiteratureOption = value; }
		public bool ShowContactDetails { get => showCongregationOption; set => showCongregationOption = value; }
		public bool ShowOutlineNumbers { get => canSelectLiterature; set => canSelectLiterature = value; }
		public bool IncludeLocalSpeakers { get => includeLocalSpeakers; set => includeLocalSpeakers = value; }
		public bool VisitingSpeakersOnly { get => showMaintenanceOption; set => showMaintenanceOption = value; }
		public bool IncludeGroupResponsibilities { get => canSelectCard; set => canSelectCard = value; }
		public bool IncludeOtherSpeakers { get => includeOtherSpeakers; set => includeOtherSpeakers = value; }
		public bool ShowDayNames { get => showDayNames; set => showDayNames = value; }
		public bool ShowAddressStatus { get => showAddressStatus; set => showAddressStatus = value; }
		public bool ShowAddressNotes { get => canSelectCleaning; set => canSelectCleaning = value; }
		public bool ShowCitySuburb { get => showCitySuburb; set => showCitySuburb = value; }
		public bool ShowPostalCode { get => showPioneerOption; set => showPioneerOption = value; }
		public bool ShowStateProvince { get => showBaptismOption; set => showBaptismOption = value; }
		public bool ShowName { get => showName; set => showName = value; }
		public bool ShowPhone { get => showAwayOption; set => showAwayOption = value; }
		public bool UseActualLastCompletedDate { get => useActualLastCompletedDate; set => useActualLastCompletedDate = value; }
		public bool IncludeTerritoryCardsQRCode { get => includeTerritoryCardsQRCode; set => includeTerritoryCardsQRCode = value; }
		public bool IncludeTerritoryCardsNotes1 { get => includeTerritoryCardsNotes1; set => includeTerritoryCardsNotes1 = value; }
		public bool IncludeTerritoryCardsNotes2 { get => includeTerritoryCardsNotes2; set => includeTerritoryCardsNotes2 = value; }
		public bool IncludeNotHomeAndHomeColumns { get => includeNotHomeAndHomeColumns; set => includeNotHomeAndHomeColumns = value; }
		public bool CombinedMeetingAttendance { get => combinedMeetingAttendance; set => combinedMeetingAttendance = value; }
		public bool IncludeCustomMeetingAttendance { get => includeCustomMeetingAttendance; set => includeCustomMeetingAttendance = value; }
		/// <summary>
		/// One of the few flags here that notifies, and only when the value differs.
		/// </summary>
		public bool IncludeAddresses { get => includeAddresses; set { if (includeAddresses != value) { includeAddresses = value; RaisePropertyChanged(ResourceStrings.GetString(-280706087)); } } }
		/// <summary>
		/// Turning this off forces SendIndividually off, because CanSendIndividually allows the
		/// group-split report types only while SeparateByGroup is set; two notifications follow.
		/// </summary>
		public bool SeparateByGroup { get => separateByGroup; set { if (separateByGroup != value) { separateByGroup = value; if (!value) SendIndividually = false; RaisePropertyChanged(ResourceStrings.GetString(-280706250)); RaisePropertyChanged(ResourceStrings.GetString(-280706292)); } } }
		/// <summary>
		/// Stored in canSelectYear; turning it off clears SendIndividually, since MissingReports
		/// can be sent individually only with one page per group.
		/// </summary>
		public bool OnePagePerGroup { get => canSelectYear; set { if (canSelectYear != value) { canSelectYear = value; if (!value) SendIndividually = false; RaisePropertyChanged(ResourceStrings.GetString(-280706202)); RaisePropertyChanged(ResourceStrings.GetString(-280706292)); } } }
		/// <summary>
		/// Builds the label from UI words joined by the UI space character, then a resource
		/// separator, the congregation's custom name for the first territory notes and a closing
		/// resource string; it is rebuilt on each read.
		/// </summary>
		public string IncludeTerritoryCardsNotes1Text => appContext.ProgramUI.Include + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Territory + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Notes + ResourceStrings.GetString(-280706180) + appContext.CongregationTerritory.CustomTerritoryNotes1 + ResourceStrings.GetString(-280914433);
		/// <summary>
		/// Same build as the first notes label except for the middle resource string and the use of
		/// the second custom notes name.
		/// </summary>
		public string IncludeTerritoryCardsNotes2Text => appContext.ProgramUI.Include + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Territory + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Notes + ResourceStrings.GetString(-280706239) + appContext.CongregationTerritory.CustomTerritoryNotes2 + ResourceStrings.GetString(-280914433);

		/// <summary>
		/// Stored in the reportTitle field; a notification is raised only when the ID actually
		/// differs.
		/// </summary>
		public string SelectedCircuitID
		{
			get => reportTitle;
			set
			{
				if (reportTitle != value)
				{
					reportTitle = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280823831));
				}
			}
		}

		/// <summary>
		/// Compared with != as strings, so setting an equal ID raises nothing.
		/// </summary>
		public string SelectedPublicSpeakerCongregationID { get => selectedPublicSpeakerCongregationID; set { if (selectedPublicSpeakerCongregationID != value) { selectedPublicSpeakerCongregationID = value; RaisePropertyChanged(ResourceStrings.GetString(-280706230)); } } }
		/// <summary>
		/// Raises two notifications on a change, and nothing when the same index is set again.
		/// </summary>
		public int SelectedMeetingAttendanceTypeIndex { get => selectedMeetingAttendanceTypeIndex; set { if (selectedMeetingAttendanceTypeIndex != value) { selectedMeetingAttendanceTypeIndex = value; RaisePropertyChanged(ResourceStrings.GetString(-280706372)); RaisePropertyChanged(ResourceStrings.GetString(-280706329)); } } }
		/// <summary>
		/// Direct cast of the index, so the order of the list must follow the enum values.
		/// </summary>
		public MeetingAttendanceType SelectedMeetingAttendanceType => (MeetingAttendanceType)SelectedMeetingAttendanceTypeIndex;

		/// <summary>
		/// The SeparateByGroup, OnePagePerGroup and SelectedTemplate setters also clear this flag.
		/// </summary>
		public bool SendIndividually { get => sendIndividually; set { if (sendIndividually != value) { sendIndividually = value; RaisePropertyChanged(ResourceStrings.GetString(-280705931)); } } }

		/// <summary>
		/// Builds a new list on each read from appContext.Templates.
		/// </summary>
		public List<ReportTemplate> TemplatesAvailable
		{
			get
			{
				// Publisher cards for the CO take the publisher card templates.
				if (SelectedReportType == ReportTypes.S21PublisherCardsForCO)
					return appContext.Templates.Where(template => template.Type == ReportTypes.S21PublisherCards.ToString()).ToList();
				// For other report types, keeps the templates that pass MatchesReportType and
				// shows each name once, keeping the first in list order; for example, two
				// templates named the same for one type give one entry.
				return appContext.Templates.Where(MatchesReportType).GroupBy(template => template.Name).Select(template => template.FirstOrDefault()).ToList();
			}
		}

		/// <summary>
		/// Stored in the reportOptions field; assigning the template already selected does nothing.
		/// </summary>
		public ReportTemplate SelectedTemplate
		{
			get => reportOptions;
			set
			{
				if (reportOptions != value)
				{
					reportOptions = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280706365));
					// A template whose path contains this resource string cannot be sent
					// individually, which matches the AssignmentSlips rule in CanSendIndividually;
					// a null template skips the check.
					if (SelectedTemplate != null && SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280706881))) SendIndividually = false;
					// Refreshes everything, since availability flags such as CanSendIndividually
					// depend on the template.
					RaiseAllPropertiesChanged();
				}
			}
		}

		/// <summary>
		/// Raises its notification only when the index actually changes.
		/// </summary>
		public int SelectedFieldServiceGroupIndex { get => selectedFieldServiceGroupIndex; set { if (selectedFieldServiceGroupIndex != value) { selectedFieldServiceGroupIndex = value; RaisePropertyChanged(ResourceStrings.GetString(-280626249)); } } }

		/// <summary>
		/// The four ReportNeeds* flags say which date inputs a report type needs. NotSelected
		/// appears in none of them, so all four are false before a type is chosen. The years, month
		/// and multiple-months lists share no types.
		/// </summary>
		public bool ReportNeedsYears => SelectedReportType == ReportTypes.S10CongregationAnalysisReport || SelectedReportType == ReportTypes.S88MeetingAttendanceRecord || SelectedReportType == ReportTypes.S21PublisherCards || SelectedReportType == ReportTypes.RegularPioneerHours || SelectedReportType == ReportTypes.TerritoryAssignmentRecords || SelectedReportType == ReportTypes.MaintenanceCalendar || SelectedReportType == ReportTypes.MaintenanceScheduleYearly;
		public bool ReportNeedsMonth => SelectedReportType == ReportTypes.WeeklyOverview || SelectedReportType == ReportTypes.CongregationSummary || SelectedReportType == ReportTypes.LifeAndMinistrySchedule || SelectedReportType == ReportTypes.ChairmanOutline || SelectedReportType == ReportTypes.CongregationFieldServiceSummary || SelectedReportType == ReportTypes.GroupFieldServiceSummary || SelectedReportType == ReportTypes.PublishersFieldServiceSummary || SelectedReportType == ReportTypes.PersonsNoReport || SelectedReportType == ReportTypes.JWOrgSummary || SelectedReportType == ReportTypes.Pioneers || SelectedReportType == ReportTypes.GroupFieldServiceReportsCollection || SelectedReportType == ReportTypes.PublicSpeakersAvailability || SelectedReportType == ReportTypes.MaintenanceScheduleMonthly || SelectedReportType == ReportTypes.AssignmentSlips || SelectedReportType == ReportTypes.SchoolWorksheets || SelectedReportType == ReportTypes.FieldServiceSchedule || SelectedReportType == ReportTypes.PublicWitnessingSchedule;
		public bool ReportNeedsMultipleMonths => SelectedReportType == ReportTypes.CongregationEvents || SelectedReportType == ReportTypes.AllAssignmentsAndDutiesByPerson || SelectedReportType == ReportTypes.SchoolUsageHistory || SelectedReportType == ReportTypes.NonSchoolUsageHistory || SelectedReportType == ReportTypes.DutiesUsageHistory || SelectedReportType == ReportTypes.PublicTalkSchedule || SelectedReportType == ReportTypes.PublicTalkAssignments || SelectedReportType == ReportTypes.UpcomingPublicSpeakers || SelectedReportType == ReportTypes.VisitingSpeakerInvitations || SelectedReportType == ReportTypes.DutiesSchedule || SelectedReportType == ReportTypes.CleaningSchedule || SelectedReportType == ReportTypes.GardenCareSchedule || SelectedReportType == ReportTypes.MaintenanceDutiesByPerson || SelectedReportType == ReportTypes.CircuitOverseerReport;
		/// <summary>
		/// Each type here is also in ReportNeedsMonth; for example, WeeklyOverview needs both a
		/// month and weeks.
		/// </summary>
		public bool ReportNeedsWeeks => SelectedReportType == ReportTypes.WeeklyOverview || SelectedReportType == ReportTypes.LifeAndMinistrySchedule || SelectedReportType == ReportTypes.ChairmanOutline || SelectedReportType == ReportTypes.AssignmentSlips || SelectedReportType == ReportTypes.SchoolWorksheets || SelectedReportType == ReportTypes.FieldServiceSchedule || SelectedReportType == ReportTypes.PublicWitnessingSchedule;
	}
}
