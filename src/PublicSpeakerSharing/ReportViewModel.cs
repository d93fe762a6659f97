/*
 * Holds the state behind a report-building screen and exposes it as bindable properties. It tracks
 * the chosen report category and type, a large set of option flags and counters, and the lists the
 * user picks from. Most getters compare SelectedReportType or SelectedReportCategory against enum
 * values and report whether an option, filter or section applies to the current report. Some
 * combine that check with language-group flags read from the shared CongregationDataViewModel.
 * Setters raise PropertyChanged only when the value really changes, and some also raise it for a
 * property computed from them. A running job is tracked through a CancellationTokenSource, which
 * drives the cancel button's visibility and enabled state.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using MicroMvvm;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject
	{
		/// <summary>
		/// Built by the constructor from the same app context as the chart renderer, so both work
		/// against the same congregation data.
		/// </summary>
		private readonly NWS_Desktop.DataConnection.FileWriter fileWriter;

		private readonly ReportChartRenderer chartRenderer;

		/// <summary>
		/// Shared app context that the derived properties read: settings, language-group flags,
		/// schedules and congregation events.
		/// </summary>
		private readonly CongregationDataViewModel appContext;

		private bool optionFlag1;

		/// <summary>
		/// Whether this is null decides ShowCancelProcessing, and it gates the CancelProcessing
		/// command together with IsCancellationRequested.
		/// </summary>
		private System.Threading.CancellationTokenSource cancellationSource;

		private bool isProcessing;

		private int selectedLanguageGroupIndex;

		private NWS_Desktop.Models.Schedule customSchedule;

		private int optionValue1;

		private NWS_Desktop.UI_Objects.Enums.ReportTypes reportType;

		private bool optionFlag2;

		private bool optionFlag3;

		private bool optionFlag4;

		private bool showLanguageOption;

		private bool showFamilyHeadsOnly;

		private bool optionFlag5;

		private bool optionFlag6;

		private bool optionFlag7;

		private bool includeCoordinates;

		private bool showPublicTalkOption;

		private bool optionFlag8;

		private bool futureDatesOnly;

		private bool showAssignmentOption;

		private bool optionFlag9;

		private bool combineInto1File;

		private bool showDetails;

		private bool showLiteratureOption;

		private bool showCongregationOption;

		private bool optionFlag10;

		private bool showMaintenanceOption;

		private bool optionFlag11;

		private bool showCitySuburb;

		private bool showPioneerOption;

		private bool showBaptismOption;

		private bool optionFlag12;

		private bool showAwayOption;

		private bool optionFlag13;

		private bool optionFlag14;

		private bool optionFlag15;

		private bool includeAddresses;

		private bool separateByGroup;

		private string reportTitle;

		private int optionValue2;

		private bool optionFlag16;

		private ReportTemplate reportOptions;

		private int optionValue3;

		private ServiceYear selectedGroup;

		private ReportMonth selectedItem;

		private ReportMonth selectedSecondaryItem;

		private ReportMonth selectedEndMonth;

		private int pageIndex;

		private int publisherCount;

		private int pioneerCount;

		private int selectedTerritoryTypeIndex;

		private int optionValue4;

		private int meetingCount;

		private int scheduleCount;

		private ExportItem attachment;

		private NWS_Desktop.UI_Objects.Enums.RecipientGroups emailSpecialFilter;

		private bool createNewEmail;

		private int selectedServiceYear;

		private NWS_Desktop.Models.CongregationEvent nextCoVisit;

		/// <summary>
		/// Starts as an empty string rather than null, so the setter's first comparison runs
		/// against a real value.
		/// </summary>
		private string processingName = string.Empty;

		/// <summary>
		/// From here through canSelectYear the bool fields start as true, while every bool field
		/// declared above starts as false.
		/// </summary>
		private bool canExportPdf = true;

		private bool optionFlag17 = true;

		private bool optionFlag18 = true;

		private bool optionFlag19 = true;

		private bool optionFlag20 = true;

		private bool optionFlag21 = true;

		private bool canShowHeader = true;

		private bool optionFlag22 = true;

		private bool canShowTotals = true;

		private bool canSelectTerritory = true;

		private bool canSelectMeeting = true;

		private bool optionFlag23 = true;

		private bool optionFlag24 = true;

		private bool canSelectLiterature = true;

		private bool canSelectCard = true;

		private bool optionFlag25 = true;

		private bool optionFlag26 = true;

		private bool canSelectCleaning = true;

		private bool optionFlag27 = true;

		private bool optionFlag28 = true;

		private bool optionFlag29 = true;

		private bool optionFlag30 = true;

		private bool canSelectYear = true;

		private string optionText = ResourceStrings.GetString(-280824177);

		/// <summary>
		/// The collections and lists are created up front so bindings and callers never meet a null
		/// collection before the first load.
		/// </summary>
		private ObservableCollection<ServiceYear> groups = new ObservableCollection<ServiceYear>();

		private ObservableCollection<ReportMonth> months = new ObservableCollection<ReportMonth>();

		private ObservableCollection<ServiceWeek> weeks = new ObservableCollection<ServiceWeek>();

		private ObservableCollection<object> rows = new ObservableCollection<object>();

		private List<Person> persons = new List<Person>();

		private List<PublicSpeakerCongregation> speakerCongregations = new List<PublicSpeakerCongregation>();

		private List<Territory> territories = new List<Territory>();

		private ObservableCollection<object> displayRows = new ObservableCollection<object>();

		private List<Territory> selectedTerritories = new List<Territory>();

		private int defaultColumnCount = 2;

		/// <summary>
		/// The context is stored first because each of the next three statements reads it: the
		/// saved category and the two helpers' constructors.
		/// </summary>
		public ReportViewModel(CongregationDataViewModel context)
		{
			this.appContext = context;
			// Restores the report category last used, taken from the saved settings, through the
			// property rather than the backing field.
			this.SelectedReportCategoryIndex = this.appContext.Settings.LastReportCategory;
			this.fileWriter = new FileWriter(this.appContext);
			this.chartRenderer = new ReportChartRenderer(this.appContext);
		}

		/// <summary>
		/// Has no change notification of its own; the ProcessingName setter raises one for it, so
		/// the view refreshes it when the processing label changes.
		/// </summary>
		public bool ShowCancelProcessing
		{
			get
			{
				return this.cancellationSource != null;
			}
		}

		/// <summary>
		/// A new RelayCommand is built on each read and runs CancelProcessing2. It can run only
		/// while a source exists and has not been cancelled yet, so a second cancel request is
		/// disabled once the first has been made.
		/// </summary>
		public ICommand CancelProcessing
		{
			get
			{
				return new RelayCommand(this.CancelProcessing2, () => this.cancellationSource != null && !this.cancellationSource.IsCancellationRequested);
			}
		}

		/// <summary>
		/// Raises its change notification only when the value flips, so setting the same state
		/// twice does not refresh the bindings.
		/// </summary>
		public bool IsProcessing
		{
			get
			{
				return this.isProcessing;
			}
			set
			{
				if (this.isProcessing != value)
				{
					this.isProcessing = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280637586));
				}
			}
		}

		/// <summary>
		/// Also notifies ShowCancelProcessing, because that property has no setter to raise its own
		/// change when the processing state moves on.
		/// </summary>
		public string ProcessingName
		{
			get
			{
				return this.processingName;
			}
			set
			{
				if (this.processingName != value)
				{
					this.processingName = value;
					this.RaisePropertyChanged("ProcessingName");
					this.RaisePropertyChanged("ShowCancelProcessing");
				}
			}
		}

		/// <summary>
		/// Returns true in four cases. The report is S88 and the congregation has language groups.
		/// The report is WeeklyOverview and there are midweek or weekend language groups. There are
		/// midweek groups and the report is one of the four midweek reports. There are weekend
		/// groups and the report is PublicTalkSchedule or PublicTalkHistory. Because &amp;&amp;
		/// binds tighter than ||, each outer condition reads "no matching groups or a different
		/// report". Example: AssignmentSlips with only weekend groups passes both outer ifs, fails
		/// both inner ifs, and returns false.
		/// </summary>
		public bool CanSelectLanguageGroup
		{
			get
			{
				if (!this.appContext.HasLanguageGroups || this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.S88MeetingAttendanceRecord)
				{
					if (!this.appContext.HasLanguageGroupsMidweekMeeting && !this.appContext.HasLanguageGroupsWeekendMeeting || this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.WeeklyOverview)
					{
						if (this.appContext.HasLanguageGroupsMidweekMeeting && (this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.LifeAndMinistrySchedule || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.ChairmanOutline || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.AssignmentSlips || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.SchoolWorksheets))
						{
							return true;
						}

						if (this.appContext.HasLanguageGroupsWeekendMeeting && (this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkSchedule || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkHistory))
						{
							return true;
						}

						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// The field service group picker applies only to the group summary report.
		/// </summary>
		public bool CanSelectFieldServiceGroup
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.GroupFieldServiceSummary;
			}
		}

		/// <summary>
		/// True for AllAssignmentsAndDutiesByPerson, for any Persons-category report except the
		/// four excluded in the second condition, for the seven types in the third condition, and
		/// for PublicWitnessingPublishersReservations. Example: PersonsWithKingdomHallKey is a
		/// Persons report, but it is excluded, is not among the seven, and is not the reservations
		/// report, so the result is false.
		/// </summary>
		public bool CanSelectPersons
		{
			get
			{
				if (this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.AllAssignmentsAndDutiesByPerson)
				{
					if (this.SelectedReportCategory != NWS_Desktop.UI_Objects.Enums.ReportCategories.Persons || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.WeekendAssignmentsPersonList || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsWithKingdomHallKey || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsWithPrintedPublications || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsMissingInformation)
					{
						if (this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCards && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.PublishersFieldServiceSummary && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonContactInformation && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationResponsibilitiesByPerson && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.ApprovedCLMAssignmentsByPerson && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactList && this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkHistoryByPerson)
						{
							return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicWitnessingPublishersReservations;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// True for the listed report types and also for every report in the Persons, CLM,
		/// PublicTalks, FieldService and Duties categories.
		/// </summary>
		public bool ShowNameFormat
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.WeeklyOverview || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceGroups || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.OtherGroups || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationResponsibilities || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.UserAccess || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.LiteratureRequests || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.LiteratureRequestsRecurring || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.AllAssignmentsAndDutiesByPerson || this.SelectedReportCategory == NWS_Desktop.UI_Objects.Enums.ReportCategories.Persons || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCards || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.GroupFieldServiceReportsCollection || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublishersFieldServiceSummary || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCardsForCO || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CircuitOverseerReport || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.MissingReports || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.Pioneers || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.RegularPioneerHours || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.Baptized1Year || this.SelectedReportCategory == NWS_Desktop.UI_Objects.Enums.ReportCategories.CLM || this.SelectedReportCategory == NWS_Desktop.UI_Objects.Enums.ReportCategories.PublicTalks || this.SelectedReportCategory == NWS_Desktop.UI_Objects.Enums.ReportCategories.FieldService || this.SelectedReportCategory == NWS_Desktop.UI_Objects.Enums.ReportCategories.Duties || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAssignmentRecords || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoriesAssigned || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceScheduleMonthly || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceScheduleYearly || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceDutiesByPerson || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CODetailsHostShepherdingMeals || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.COListScheduledFieldMinistry;
			}
		}

		/// <summary>
		/// Also notifies SelectedLanguageGroup, because that value is derived from this index and
		/// has no setter of its own.
		/// </summary>
		public int SelectedLanguageGroupIndex
		{
			get
			{
				return this.selectedLanguageGroupIndex;
			}
			set
			{
				if (this.selectedLanguageGroupIndex != value)
				{
					this.selectedLanguageGroupIndex = value;
					this.RaisePropertyChanged("SelectedLanguageGroupIndex");
					this.RaisePropertyChanged("SelectedLanguageGroup");
				}
			}
		}

		/// <summary>
		/// ElementAtOrDefault yields null instead of throwing when the index is negative or past
		/// the end. Example: with three language groups, index 3 returns null.
		/// </summary>
		public NWS_Desktop.Models.OtherGroup SelectedLanguageGroup
		{
			get
			{
				return this.appContext.LanguageGroupsAll.ElementAtOrDefault(this.SelectedLanguageGroupIndex);
			}
		}

		public bool IsReportSelected
		{
			get
			{
				// NotSelected means no report is chosen; every other report type counts as selected.
				return this.SelectedReportType != NWS_Desktop.UI_Objects.Enums.ReportTypes.NotSelected;
			}
		}

		/// <summary>
		/// Precedence makes this (!IncludeGraphs &amp;&amp; S21PublisherCards) ||
		/// TerritoryAssignmentRecords. Territory assignment records therefore always allow several
		/// service years, while publisher cards allow several only when graphs are off.
		/// </summary>
		public SelectionMode SelectedServiceYearsSelectionMode
		{
			get
			{
				if (!this.IncludeGraphs && this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCards || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAssignmentRecords)
				{
					return SelectionMode.Multiple;
				}

				return SelectionMode.Single;
			}
		}

		/// <summary>
		/// Most Is...Selected properties from here on are a single comparison of SelectedReportType
		/// with one enum value. They raise no notification themselves, so they stay current only
		/// when a change for them is raised from elsewhere.
		/// </summary>
		public bool IsWeeklyOverviewSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.WeeklyOverview;
			}
		}

		/// <summary>
		/// Needs both the weekly overview report and the IncludeFieldService option to be on.
		/// </summary>
		public bool IsWeeklyOverviewSelectedAndIncludeFSGroups
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.WeeklyOverview && this.IncludeFieldService;
			}
		}

		public bool IsFieldServiceGroupsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceGroups;
			}
		}

		public bool IsOtherGroupsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.OtherGroups;
			}
		}

		/// <summary>
		/// Needs both the field service groups report and the IncludeFieldServiceMeetings option to
		/// be on.
		/// </summary>
		public bool IsFSGroupsSelectedAndIncludeFSMeetings
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceGroups && this.IncludeFieldServiceMeetings;
			}
		}

		public bool IsS88MeetingAttendanceRecordSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S88MeetingAttendanceRecord;
			}
		}

		public bool IsTerritoryAssignmentRecordsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAssignmentRecords;
			}
		}

		public bool IsTerritoryCoverageSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryCoverage;
			}
		}

		public bool IsTerritoryCardsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryCards;
			}
		}

		public bool IsTerritoryAddressesSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAddresses;
			}
		}

		public bool IsLetterWritingMapsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.LetterWritingMaps;
			}
		}

		public bool IsPhoneWitnessingMapsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PhoneWitnessingMaps;
			}
		}

		public bool IsTerritoryNotesSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryNotes;
			}
		}

		public bool IsS21PublisherCardsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCards;
			}
		}

		public bool IsCOPublisherCardsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCardsForCO;
			}
		}

		public bool IsCongregationFieldServiceSummarySelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationFieldServiceSummary;
			}
		}

		public bool IsMissingReportsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.MissingReports;
			}
		}

		public bool IsPioneersSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.Pioneers;
			}
		}

		/// <summary>
		/// Ten person-oriented report types offer the option to split output by group; every other
		/// type reports false.
		/// </summary>
		public bool CanSeparateByGroup
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublishersFieldServiceSummary || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonContactInformation || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactList || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactListCondensed || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsSpiritualSummary || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.LastVisited || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.ApprovedAssignmentsAndDutiesByPerson || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonAwayPeriods || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.NWPAppPersons || this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.ApprovedCLMAssignmentsByPerson;
			}
		}

		public bool IsPersonContactInformation
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonContactInformation;
			}
		}

		public bool IsPersonDetailedInformationSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonDetailedInformation;
			}
		}

		public bool IsPersonsSpiritualSummary
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsSpiritualSummary;
			}
		}

		public bool IsEmergencyContactListCondensedSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactListCondensed;
			}
		}

		public bool IsPersonAwayPeriods
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonAwayPeriods;
			}
		}

		public bool IsCongregationResponsibilitiesByPersonSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationResponsibilitiesByPerson;
			}
		}

		public bool IsPersonsWithPrintedPublicationsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsWithPrintedPublications;
			}
		}

		public bool IsAssignmentSlipsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.AssignmentSlips;
			}
		}

		public bool IsPublicTalkScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkSchedule;
			}
		}

		public bool IsPublicSpeakersListSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersList;
			}
		}

		public bool IsPublicSpeakersAvailabilitySelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersAvailability;
			}
		}

		public bool IsAwayPublicTalksListSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.AwayPublicTalksList;
			}
		}

		public bool IsUpcomingPublicSpeakersSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.UpcomingPublicSpeakers;
			}
		}

		public bool IsVisitingSpeakerInvitationsSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.VisitingSpeakerInvitations;
			}
		}

		public bool IsPublicSpeakersExchangeSummarySelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeSummary;
			}
		}

		public bool IsPublicSpeakersExchangeHistorySelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeHistory;
			}
		}

		/// <summary>
		/// Each of the three congregation filter variants here is tied to a different public
		/// speaker report type.
		/// </summary>
		public bool ShowCongregationsFilter
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersList;
			}
		}

		public bool ShowCongregationsNoSelfFilter
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeHistory;
			}
		}

		public bool ShowCongregationsNoAllNoSelfFilter
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeSummary;
			}
		}

		public bool IsFieldServiceScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceSchedule;
			}
		}

		public bool IsPublicWitnessingScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicWitnessingSchedule;
			}
		}

		public bool IsDutiesScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.DutiesSchedule;
			}
		}

		public bool IsCleaningScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CleaningSchedule;
			}
		}

		public bool IsCustomSchedulesSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CustomSchedules;
			}
		}

		/// <summary>
		/// Returns the first schedule whose type is Memorial, or null when the list holds none.
		/// </summary>
		public Schedule MemorialSchedule
		{
			get
			{
				return this.appContext.SchedulesList.FirstOrDefault(a => a.Type == NWS_Desktop.UI_Objects.Enums.CustomScheduleTypes.Memorial);
			}
		}

		/// <summary>
		/// The filter date is the earliest selected date of the memorial schedule. It is null when
		/// there is no such schedule or it has no dates. The dates are cast to DateTime? before
		/// FirstOrDefault so that an empty list yields null and not DateTime.MinValue. The result
		/// is the earliest Memorial event with a start date for which the query's MatchesFilterDate
		/// returns true, or null when none does.
		/// </summary>
		public CongregationEvent MemorialEvent
		{
			get
			{
				MemorialQuery query = new MemorialQuery();
				// Null-conditional access keeps a missing schedule or a null date list from
				// throwing; the filter date simply stays null.
				query.filterDate = this.MemorialSchedule?.SelectedDates?.OrderBy(a => a).Select(a => (DateTime?)a).FirstOrDefault();

				// Events without a StartDate are dropped before ordering, because the ordering
				// reads StartDate.Value and would throw on them.
				return this.appContext.CongregationEventsList
					.Where(a => a.Type == NWS_Desktop.UI_Objects.Enums.EventTypes.Memorial && a.StartDate.HasValue)
					.OrderBy((CongregationEvent item) => item.StartDate.Value)
					.FirstOrDefault(query.MatchesFilterDate);
			}
		}

		public List<Schedule> CustomSchedulesAvailable
		{
			get
			{
				return this.appContext.SchedulesListUser;
			}
		}

		/// <summary>
		/// Compared by reference, so assigning the same schedule instance again raises no
		/// notification.
		/// </summary>
		public Schedule SelectedCustomSchedule
		{
			get
			{
				return this.customSchedule;
			}
			set
			{
				if (this.customSchedule != value)
				{
					this.customSchedule = value;
					this.RaisePropertyChanged("SelectedCustomSchedule");
				}
			}
		}

		/// <summary>
		/// The remaining properties match one report type each, in the same way as the selection
		/// checks above.
		/// </summary>
		public bool IsCircuitOverseerVisitScheduleSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.CircuitOverseerVisitSchedule;
			}
		}

		public bool IsEmergencyContactListSelected
		{
			get
			{
				return this.SelectedReportType == NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactList;
			}
		}
	}
}
