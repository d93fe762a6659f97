/*
 * Holds the report screen's selection state for service periods, persons, territories, e-mail
 * options and the circuit overseer visit, and maps the chosen report type to the user's access
 * level. Most setters assign only when the new value differs by reference or value and then raise
 * a change notification, so setting an equal value does nothing. Some setters chain further work:
 * SelectedMonth reloads the weeks, and the three territory selectors re-run ApplyTerritoryFilter
 * after notifying. TerritoryFilterDataList is rebuilt on every read from
 * SelectedTerritoryFilterIndex, so it follows that index without its own stored state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

using System.Collections.Generic;
using MicroMvvm;
using System.Windows;
using System.Text;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : ObservableObject
	{
		private ServiceYear selectedYear;
		private ObservableCollection<ReportMonth> monthsList;
		private ObservableCollection<ServiceWeek> weeksList;
		/// <summary>
		/// Starts as an empty list rather than null, so readers get a usable list before anything
		/// is assigned.
		/// </summary>
		private List<Person> selectedPersonsToPrint = new List<Person>();

		private int selectedTerritoryAreaIndex;

		/// <summary>
		/// True only for the five territory report types listed; every other type, NotSelected
		/// included, gives false.
		/// </summary>
		public bool ReportNeedsTerritories
		{
			get
			{
				return this.SelectedReportType == ReportType.TerritoryCards ||
				this.SelectedReportType == ReportType.TerritoryAddresses ||
				this.SelectedReportType == ReportType.LetterWritingMaps ||
				this.SelectedReportType == ReportType.PhoneWitnessingMaps ||
				this.SelectedReportType == ReportType.TerritoryNotes;
			}
		}

		/// <summary>
		/// Backed by the groups field; LoadYears refills this collection in place, so its setter
		/// and notification only run when a different collection is assigned.
		/// </summary>
		public ObservableCollection<ServiceYear> YearsList
		{
			get { return this.groups; }
			set
			{
				if (this.groups != value)
				{
					this.groups = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280680115));
				}
			}
		}

		public ServiceYear SelectedYear
		{
			get { return this.selectedYear; }
			set
			{
				if (this.selectedYear != value)
				{
					this.selectedYear = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280626536));
				}
			}
		}

		public ObservableCollection<ReportMonth> MonthsList
		{
			get { return this.monthsList; }
			set
			{
				if (this.monthsList != value)
				{
					this.monthsList = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280706344));
				}
			}
		}

		public ObservableCollection<ServiceWeek> Weeks
		{
			get { return this.weeksList; }
			set
			{
				if (this.weeksList != value)
				{
					this.weeksList = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280706517));
				}
			}
		}

		/// <summary>
		/// LoadWeeks runs after the notification and only on a real change, so Weeks is recomputed
		/// once per new month and not when the same month is set again.
		/// </summary>
		public ReportMonth SelectedMonth
		{
			get { return this.selectedItem; }
			set
			{
				if (this.selectedItem != value)
				{
					this.selectedItem = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280626238)); this.LoadWeeks();
				}
			}
		}

		/// <summary>
		/// Together with SelectedEndMonth this forms a month range; neither setter checks that the
		/// start comes before the end.
		/// </summary>
		public ReportMonth SelectedStartMonth
		{
			get { return this.selectedSecondaryItem; }
			set
			{
				if (this.selectedSecondaryItem != value)
				{
					this.selectedSecondaryItem = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280706497));
				}
			}
		}

		public ReportMonth SelectedEndMonth
		{
			get { return this.selectedEndMonth; }
			set
			{
				if (this.selectedEndMonth != value)
				{
					this.selectedEndMonth = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280706538));
				}
			}
		}

		/// <summary>
		/// Replacing the collection notifies here; NotifyPersonObjectsChanged raises the same
		/// resource key, which lets callers refresh bindings after editing this collection in
		/// place.
		/// </summary>
		public ObservableCollection<object> SelectedPersonObjects
		{
			get { return rows; }
			set
			{
				if (rows != value)
				{
					rows = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280706449));
				}
			}
		}

		/// <summary>
		/// No equality check and no notification, so bound controls are not told when this list is
		/// replaced.
		/// </summary>
		public List<Person> SelectedPersonsToPrint
		{
			get { return this.selectedPersonsToPrint; }
			set
			{
				this.selectedPersonsToPrint = value;
			}
		}

		public void NotifyPersonObjectsChanged()
		{
			this.RaisePropertyChanged(ResourceStrings.GetString(-280706449));
		}

		/// <summary>
		/// Raises its own notification first and then re-applies the territory filter, so the
		/// filter reads the new category index.
		/// </summary>
		public int SelectedTerritoryCategoryIndex
		{
			get { return pageIndex; }
			set
			{
				if (pageIndex != value)
				{
					pageIndex = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280706493));
					this.ApplyTerritoryFilter();
				}
			}
		}

		/// <summary>
		/// ElementAtOrDefault returns null for an index outside the list, for example -1 or a value
		/// past the end, instead of throwing.
		/// </summary>
		public TerritoryCategory SelectedTerritoryCategory
		{
			get { return this.appContext.TerritoryCategoriesListWithAll.ElementAtOrDefault(this.SelectedTerritoryCategoryIndex); }
		}

		/// <summary>
		/// Raises three notifications before filtering so that properties derived from this index,
		/// such as the sub-filter list, are re-read by the view.
		/// </summary>
		public int SelectedTerritoryFilterIndex
		{
			get { return publisherCount; }
			set
			{
				if (publisherCount != value)
				{
					publisherCount = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280703570)); RaisePropertyChanged(ResourceStrings.GetString(-280703605)); RaisePropertyChanged(ResourceStrings.GetString(-280703518));
					ApplyTerritoryFilter();
				}
			}
		}

		/// <summary>
		/// True for indices 1 to 4, exactly the cases in which TerritoryFilterDataList adds entries
		/// beyond its "All" item.
		/// </summary>
		public bool CanSelectSubFilter
		{
			get
			{
				return SelectedTerritoryFilterIndex == 1 || SelectedTerritoryFilterIndex == 2 || SelectedTerritoryFilterIndex == 3 || SelectedTerritoryFilterIndex == 4;
			}
		}

		public int SelectedTerritoryDataID
		{
			get { return pioneerCount; }
			set
			{
				if (pioneerCount != value)
				{
					pioneerCount = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280703552));
					ApplyTerritoryFilter();
				}
			}
		}

		/// <summary>
		/// A new dictionary is built on each read, always starting with key -1 for the "All" label;
		/// the selected filter index decides which source fills the rest.
		/// </summary>
		public Dictionary<int, string> TerritoryFilterDataList
		{
			get
			{
				Dictionary<int, string> territoryFilterDataList = new Dictionary<int, string>() { { -1, appContext.ProgramUI.All } };

				// Type filter: each key is the type name's position from IndexOf, so for a list of
				// two names the keys are 0 and 1.
				if (SelectedTerritoryFilterIndex == 1)
				{
					foreach (string item in appContext.ProgramUI.TerritoryTypes)
					{
						territoryFilterDataList.Add(appContext.ProgramUI.TerritoryTypes.IndexOf(item), item);
					}
				}
				else if (SelectedTerritoryFilterIndex == 2)
				{
					// Area filter keys entries by area ID and uses the area name as the label.
					foreach (TerritoryArea item in appContext.TerritoryAreasList)
					{
						territoryFilterDataList.Add(item.ID, item.Name);
					}
					
				}
				else if (SelectedTerritoryFilterIndex == 3)
				{
					// Person filter: the ContainsKey check skips a repeated ID, so the first
					// person with that ID keeps the entry.
					foreach (Person item in this.appContext.PersonListAssignTerritory)
					{
						if (!territoryFilterDataList.ContainsKey(item.ID))
						{
							territoryFilterDataList.Add(item.ID, item.FullNameReverseComma);
						}
					}
				}
				else if (SelectedTerritoryFilterIndex == 4)
				{
					// Group filter takes only groups with a positive ID, so no group can collide
					// with the -1 "All" key; repeated IDs are skipped as for persons.
					foreach (FieldServiceGroup item in this.appContext.FieldServiceGroupsList.Where(a => a.ID > 0))
					{
						if (!territoryFilterDataList.ContainsKey(item.ID))
						{
							territoryFilterDataList.Add(item.ID, item.Name);
						}
					}
				}

				return territoryFilterDataList;
			}
		}

		/// <summary>
		/// This property and the next two are plain stores with no notification, so code that
		/// changes them does not refresh the view.
		/// </summary>
		public int SelectedTerritoryTypeIndex
		{
			get { return selectedTerritoryTypeIndex; }
			set { selectedTerritoryTypeIndex = value; }
		}

		public int SelectedTerritoryAreaIndex
		{
			get { return selectedTerritoryAreaIndex; }
			set { selectedTerritoryAreaIndex = value; }
		}

		public int SelectedTerritoryNotesType
		{
			get { return meetingCount; }
			set { meetingCount = value; }
		}

		/// <summary>
		/// Compared by reference, so adding to or removing from the current list raises no
		/// notification.
		/// </summary>
		public List<Territory> TerritoriesList
		{
			get { return this.territories; }
			set
			{
				if (this.territories != value)
				{
					this.territories = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280826742));
				}
			}
		}

		/// <summary>
		/// Same pattern as SelectedPersonObjects; NotifyTerritoryObjectsChanged raises this
		/// property's resource key for in-place edits.
		/// </summary>
		public ObservableCollection<object> SelectedTerritoryObjects
		{
			get { return displayRows; }
			set
			{
				if (displayRows != value)
				{
					displayRows = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280703706));
				}
			}
		}

		/// <summary>
		/// Like SelectedPersonsToPrint, replaced without an equality check or notification.
		/// </summary>
		public List<Territory> SelectedTerritorysToPrint
		{
			get { return this.selectedTerritories; }
			set
			{
				this.selectedTerritories = value;
			}
		}

		public void NotifyTerritoryObjectsChanged()
		{
			this.RaisePropertyChanged(ResourceStrings.GetString(-280703706));
		}

		public int TerritoryAddressStatusTypeIndex
		{
			get { return scheduleCount; }
			set { scheduleCount = value; }
		}

		/// <summary>
		/// Notifies only when a different ExportItem instance is assigned.
		/// </summary>
		public ExportItem Attachment
		{
			get { return this.attachment; }
			set
			{
				if (attachment != value)
				{
					this.attachment = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280703737));
				}
			}
		}

		/// <summary>
		/// Plain store with no notification.
		/// </summary>
		public RecipientGroups EmailSpecialFilter
		{
			get { return emailSpecialFilter; }
			set { emailSpecialFilter = value; }
		}

		public bool CreateNewEmail
		{
			get { return createNewEmail; }
			set 
			{
				if (createNewEmail != value)
				{
					createNewEmail = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280659588));
				}
			}
		}

		public int SelectedPublishersFieldServiceDetailedType
		{
			get { return defaultColumnCount; }
			set
			{
				if (defaultColumnCount != value)
				{
					defaultColumnCount = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280703722));
				}
			}
		}

		public int SelectedSlipOption
		{
			get { return selectedServiceYear; }
			set
			{
				if (selectedServiceYear != value)
				{
					selectedServiceYear = value;
					RaisePropertyChanged(ResourceStrings.GetString(-280703679));
				}
			}
		}

		/// <summary>
		/// Raises two notifications on change so that a second dependent property is re-read along
		/// with this one.
		/// </summary>
		public CongregationEvent NextCOVisit
		{
			get { return nextCoVisit; }
			set
			{
				if (nextCoVisit != value)
				{
					nextCoVisit = value;
					this.RaisePropertyChanged(ResourceStrings.GetString(-280703656)); this.RaisePropertyChanged(ResourceStrings.GetString(-280703830));
				}
			}
		}

		/// <summary>
		/// Chooses one UserAccess level per report type; report types not listed fall to the
		/// default and get None.
		/// </summary>
		public ViewAccessTypes ReportViewAccess
		{
			get
			{
				switch (this.SelectedReportType)
				{
					// With no report chosen the screen is treated as editable.
					case ReportType.NotSelected:
						{
							return ViewAccessTypes.Edit;
						}
					// Edit if any of the four schedule accesses is not None; for example, a user
					// whose only access is View on duties still gets Edit here, while a user with
					// none of the four gets None.
					case ReportType.WeeklyOverview:
						{
							if (appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess != ViewAccessTypes.None || appContext.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None || 
								appContext.UserAccess.ScheduleFieldServiceAccess != ViewAccessTypes.None || appContext.UserAccess.ScheduleDutiesAccess != ViewAccessTypes.None)
							{
								return ViewAccessTypes.Edit;
							}

							return ViewAccessTypes.None;
						}
					case ReportType.FieldServiceGroups:
						{
							return appContext.UserAccess.PersonInformationAccess;
						}
					case ReportType.OtherGroups:
						{
							return appContext.UserAccess.CongregationOtherGroupsAccess;
						}
					case ReportType.CongregationAnnouncements:
						{
							return appContext.UserAccess.InformationBoardAccess;
						}
					case ReportType.CongregationEvents:
						{
							return appContext.UserAccess.CongregationEventsAccess;
						}
					case ReportType.CongregationSummary:
						{
							return appContext.UserAccess.CongregationFieldServiceReportAccess;
						}
					case ReportType.CongregationResponsibilities:
					case ReportType.CongregationResponsibilitiesByPerson:
					case ReportType.UserAccess:
						{
							return appContext.UserAccess.CongregationAdministration;
						}
					case ReportType.AllAssignmentsAndDutiesByPerson:
						{
							if (appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess != ViewAccessTypes.None || appContext.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None ||
								appContext.UserAccess.ScheduleFieldServiceAccess != ViewAccessTypes.None || appContext.UserAccess.ScheduleDutiesAccess != ViewAccessTypes.None)
							{
								return ViewAccessTypes.Edit;
							}

							return ViewAccessTypes.None;
						}
					case ReportType.S88MeetingAttendanceRecord:
						{
							return appContext.UserAccess.CongregationMeetingAttendanceAccess;
						}
					case ReportType.LiteratureRequests:
					case ReportType.LiteratureRequestsRecurring:
						{
							return appContext.UserAccess.LiteratureAccess;
						}
					// Needs Edit on publisher records: View there gives None, so only editors can
					// produce the overseer version of the cards.
					case ReportType.S21PublisherCardsForCO:
						{
							return appContext.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit ? ViewAccessTypes.Edit : ViewAccessTypes.None;
						}
					// The normal publisher cards pass the publisher records level through
					// unchanged, View included.
					case ReportType.S21PublisherCards:
					case ReportType.GroupFieldServiceReportsCollection:
					case ReportType.Pioneers:
					case ReportType.RegularPioneerHours:
						{
							return appContext.UserAccess.PersonPublisherRecordsAccess;
						}
					case ReportType.S10CongregationAnalysisReport:
					case ReportType.CongregationFieldServiceSummary:
					case ReportType.GroupFieldServiceSummary:
					case ReportType.PublishersFieldServiceSummary:
					case ReportType.JWOrgSummary:
					case ReportType.MissingReports:
						{
							return appContext.UserAccess.CongregationFieldServiceReportAccess;
						}
					case ReportType.Baptized1Year:
						{
							return appContext.UserAccess.PersonSpiritualAccess;
						}
					case ReportType.PersonList:
					case ReportType.PersonContactInformation:
					case ReportType.PersonDetailedInformation:
					case ReportType.PersonInformationCheck:
					case ReportType.PersonsMissingInformation:
					case ReportType.EmergencyContactList:
					case ReportType.EmergencyContactListCondensed:
					case ReportType.PersonAwayPeriods:
					case ReportType.ApprovedAssignmentsAndDutiesByPerson:
					case ReportType.WeekendAssignmentsPersonList:
					case ReportType.FieldServiceAssignmentsPersonList:
					case ReportType.DutiesPersonList:
						{
							return appContext.UserAccess.PersonInformationAccess;
						}
					case ReportType.PersonsSpiritualSummary:
					case ReportType.LastVisited:
					case ReportType.PersonsWithPrintedPublications:
					case ReportType.PersonsWithKingdomHallKey:
						{
							return appContext.UserAccess.PersonSpiritualAccess;
						}
					case ReportType.NWPAppPersons:
						{
							return appContext.UserAccess.CongregationAdministration;
						}
					case ReportType.LifeAndMinistrySchedule:
					case ReportType.ChairmanOutline:
					case ReportType.AssignmentSlips:
					case ReportType.SchoolWorksheets:
					case ReportType.ApprovedCLMAssignmentsByPerson:
					case ReportType.SchoolUsageHistory:
					case ReportType.NonSchoolUsageHistory:
					case ReportType.LocalNeeds:
						{
							return appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess;
						}
					case ReportType.PublicTalkSchedule:
					case ReportType.PublicTalkAssignments:
					case ReportType.AwayPublicTalksList:
					case ReportType.PublicSpeakersList:
					case ReportType.PublicSpeakersAvailability:
					case ReportType.UpcomingPublicSpeakers:
					case ReportType.VisitingSpeakerInvitations:
					case ReportType.PublicTalkHistory:
					case ReportType.PublicTalkHistoryByPerson:
					case ReportType.PublicSpeakersExchangeSummary:
					case ReportType.PublicSpeakersExchangeHistory:
					case ReportType.PublicTalkOutlineAvailability:
						{
							return appContext.UserAccess.SchedulePublicTalksAccess;
						}
					case ReportType.FieldServiceSchedule:
					case ReportType.PublicWitnessingSchedule:
					case ReportType.PublicWitnessingLocationsUtilization:
					case ReportType.PublicWitnessingPublishersReservations:
						{
							return appContext.UserAccess.ScheduleFieldServiceAccess;
						}
					case ReportType.DutiesSchedule:
					case ReportType.DutiesUsageHistory:
						{
							return appContext.UserAccess.ScheduleDutiesAccess;
						}
					case ReportType.CleaningSchedule:
					case ReportType.GardenCareSchedule:
						{
							return appContext.UserAccess.ScheduleCleaningAccess;
						}
					case ReportType.MemorialSchedule:
						{
							return appContext.UserAccess.CongregationEventsAccess;
						}
					case ReportType.CustomSchedules:
						{
							return appContext.UserAccess.ScheduleCustomSchedulesAccess;
						}
					// All territory reports, including the five that ReportNeedsTerritories
					// checks, share the territories access level.
					case ReportType.TerritoryAssignmentRecords:
					case ReportType.TerritoriesAssigned:
					case ReportType.AvailableTerritories:
					case ReportType.TerritoryCoverage:
					case ReportType.TerritoryCards:
					case ReportType.TerritoryAddresses:
					case ReportType.LetterWritingMaps:
					case ReportType.PhoneWitnessingMaps:
					case ReportType.TerritoryNotes:
					case ReportType.AddressNotesFromPublishers:
					case ReportType.Campaigns:
						{
							return appContext.UserAccess.TerritoriesAccess;
						}
					case ReportType.MaintenanceCalendar:
					case ReportType.MaintenanceScheduleYearly:
					case ReportType.MaintenanceScheduleMonthly:
					case ReportType.MaintenanceDutiesByPerson:
						{
							return appContext.UserAccess.ScheduleMaintenanceAccess;
						}
					// Overseer visit reports follow congregation events access, except the field
					// ministry list below, which follows field service scheduling.
					case ReportType.CircuitOverseerReport:
					case ReportType.CircuitOverseerVisitSchedule:
					case ReportType.CODetailsHostShepherdingMeals:
						{
							return appContext.UserAccess.CongregationEventsAccess;
						}
					case ReportType.COListScheduledFieldMinistry:
						{
							return appContext.UserAccess.ScheduleFieldServiceAccess;
						}
					default:
						{
							return ViewAccessTypes.None;
						}
				}
			}
		}

		/// <summary>
		/// Requires YearsList to be assigned already; the collection is cleared and refilled in
		/// place rather than replaced.
		/// </summary>
		private void LoadYears()
		{
			this.YearsList.Clear();
			// Adds three years counting back from the year of PUBLISHER_RECORD_KEEP_END_DATE,
			// newest first: if that year is Y, the list becomes Y, Y-1, Y-2.
			for (int i = 0; i < 3; i++)
			{
				YearsList.Add(new ServiceYear() { Number = ProgramConstants.PUBLISHER_RECORD_KEEP_END_DATE.Year - i });
			}
		}
	}
}
