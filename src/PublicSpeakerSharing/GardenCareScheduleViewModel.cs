/*
 * Keeps a garden-care schedule with one row per week or per month, each row showing four slots:
 * two care types with two slots each. RebuildSchedule turns the duties held by congregationData
 * into rows. The Select commands set SelectedDutyType and open a dialog bound to this object,
 * which loads candidates of the chosen kind with those who held that care type longest ago (or
 * never) first. On confirmation the old duty is deleted, a new one is saved and the rows are
 * rebuilt. AutoAssign and ClearAll also start from the selected row, and changing the period type
 * deletes every garden-care duty.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	internal sealed partial class GardenCareScheduleViewModel : ObservableObject
	{
		/// <summary>
		/// Source of all duties, people, groups, congregations, labels and settings; every lookup,
		/// save and delete in this view model goes through it.
		/// </summary>
		private readonly CongregationDataViewModel congregationData;

		/// <summary>
		/// Start date of the last non-null selected row, so that RebuildSchedule can select the
		/// same place again. Its first value is the moment of construction, including the time of
		/// day.
		/// </summary>
		private DateTime lastSelectedDate = DateTime.Now;

		/// <summary>
		/// Replaced as a whole by RebuildSchedule, never edited row by row.
		/// </summary>
		private ObservableCollection<ScheduleRow> gardenCareSchedule = new ObservableCollection<ScheduleRow>();

		private ScheduleRow selectedDisplayGardenCareSchedule;

		/// <summary>
		/// Title shown by the select dialog, copied from SelectedTypeName when the dialog opens.
		/// </summary>
		private string selectUserViewTitle;

		private List<NWS_Desktop.Models.SelectUserAssignment> selectUserList = new List<NWS_Desktop.Models.SelectUserAssignment>();

		private NWS_Desktop.Models.SelectUserAssignment selectedUser;

		private string selectUserSearchText = string.Empty;

		private ICollectionView selectUserListView;

		/// <summary>
		/// Name typed for a free-text assignee; it also counts as a selection in IsUserSelected and
		/// CanClearSelectedUser.
		/// </summary>
		private string customUserName = string.Empty;

		private NWS_Desktop.UI_Objects.Enums.AssignToTypes selectedAssignToType;

		private NWS_Desktop.UI_Objects.Enums.DutyTypes selectedDutyType;

		private string selectedTypeName;

		/// <summary>
		/// Number of weeks or months that AutoAssign covers, chosen from AutoAssignPeriodsAvailable
		/// (1 to 12).
		/// </summary>
		private int selectedAutoAssignPeriod = 4;

		/// <summary>
		/// These four flags pick which slots AutoAssignDuties fills; only type 1 slot 1 is on at
		/// first.
		/// </summary>
		private bool autoAssignGardenCareType1U1 = true;

		private bool autoAssignGardenCareType1U2;

		private bool autoAssignGardenCareType2U1;

		private bool autoAssignGardenCareType2U2;

		/// <summary>
		/// Stored in the congregation schedule, not here. 0 casts to Week and 1 to Month.
		/// </summary>
		public int SelectedAssignByPeriodIndex
		{
			get
			{
				return congregationData.CongregationSchedule.GardenCareAssignByPeriod;
			}
			set
			{
				// Rows start on Mondays in week mode and on the 1st in month mode, and duties are
				// matched to rows by exact day, so a switch drops every garden-care duty on any
				// date once the user confirms.
				if (congregationData.CongregationSchedule.GardenCareAssignByPeriod != value)
				{
					if (new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog().GetValueOrDefault())
					{
						List<NWS_Desktop.Models.Duty> list = (from a in congregationData.DutiesList
						where HelperMethods.IsGardenCareDuty(a.Type)
						select a).ToList();
						foreach (NWS_Desktop.Models.Duty duty in list)
						{
							congregationData.DeleteDutyById(duty.ID);
						}
						congregationData.CongregationSchedule.GardenCareAssignByPeriod = value;
						RaisePropertyChanged(nameof(SelectedAssignByPeriodIndex));
						RaisePropertyChanged(nameof(SelectedGardenCareAssignByPeriod));
						RebuildSchedule();
						return;
					}
					// The user declined, so the value is not stored; raising the event makes
					// bindings read the getter again and return to the stored period.
					RaisePropertyChanged(nameof(SelectedAssignByPeriodIndex));
				}
			}
		}

		public AssignByPeriodTypes SelectedGardenCareAssignByPeriod => (AssignByPeriodTypes)SelectedAssignByPeriodIndex;

		public ObservableCollection<ScheduleRow> GardenCareSchedule
		{
			get
			{
				return gardenCareSchedule;
			}
			set
			{
				if (gardenCareSchedule != value)
				{
					gardenCareSchedule = value;
					RaisePropertyChanged(nameof(GardenCareSchedule));
				}
			}
		}

		/// <summary>
		/// Row the dialogs and commands act on; every Select, AutoAssign and ClearAll command stays
		/// disabled while it is null.
		/// </summary>
		public ScheduleRow SelectedDisplayGardenCareSchedule
		{
			get
			{
				return selectedDisplayGardenCareSchedule;
			}
			set
			{
				if (selectedDisplayGardenCareSchedule != value)
				{
					selectedDisplayGardenCareSchedule = value;
					RaisePropertyChanged(nameof(SelectedDisplayGardenCareSchedule));
					RaisePropertyChanged(nameof(IsSelectedDisplayGardenCareScheduleSelected));
					RaisePropertyChanged(nameof(DisplayDate));
					// A null selection keeps lastSelectedDate, so a later rebuild still returns to
					// the last chosen period.
					if (value != null)
					{
						lastSelectedDate = value.Date;
					}
				}
			}
		}

		public bool IsSelectedDisplayGardenCareScheduleSelected => SelectedDisplayGardenCareSchedule != null;

		/// <summary>
		/// A new list is built on each read. Labels come from UiLabelResolver, except free text,
		/// which uses the plain FreeText label.
		/// </summary>
		public List<NWS_Desktop.Models.AssignToTypeItem> SelectUserAssignToTypes => new List<NWS_Desktop.Models.AssignToTypeItem>
		{
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person,
				Text = UiLabelResolver.GetAssignToLabel(congregationData.ProgramUI, NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person, true)
			},
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup,
				Text = UiLabelResolver.GetAssignToLabel(congregationData.ProgramUI, NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup, true)
			},
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup,
				Text = UiLabelResolver.GetAssignToLabel(congregationData.ProgramUI, NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup, true)
			},
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation,
				Text = UiLabelResolver.GetAssignToLabel(congregationData.ProgramUI, NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation, true)
			},
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation,
				Text = UiLabelResolver.GetAssignToLabel(congregationData.ProgramUI, NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation, true)
			},
			new NWS_Desktop.Models.AssignToTypeItem
			{
				Type = NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText,
				Text = congregationData.ProgramUI.FreeText
			}
		};

		public string SelectUserViewTitle
		{
			get
			{
				return selectUserViewTitle;
			}
			set
			{
				if (selectUserViewTitle != value)
				{
					selectUserViewTitle = value;
					RaisePropertyChanged(nameof(SelectUserViewTitle));
				}
			}
		}

		public List<NWS_Desktop.Models.SelectUserAssignment> SelectUserList
		{
			get
			{
				return selectUserList;
			}
			set
			{
				if (selectUserList != value)
				{
					selectUserList = value;
					RaisePropertyChanged(nameof(SelectUserList));
				}
			}
		}

		public NWS_Desktop.Models.SelectUserAssignment SelectedUser
		{
			get
			{
				return selectedUser;
			}
			set
			{
				if (selectedUser != value)
				{
					selectedUser = value;
					RaisePropertyChanged(nameof(SelectedUser));
					RaisePropertyChanged(nameof(IsUserSelected));
				}
			}
		}

		/// <summary>
		/// True when a candidate is picked or a non-blank free-text name is typed.
		/// </summary>
		public bool IsUserSelected => SelectedUser != null || !string.IsNullOrWhiteSpace(CustomUserName);

		public string SelectUserSearchText
		{
			get
			{
				return selectUserSearchText;
			}
			set
			{
				if (!(selectUserSearchText == value))
				{
					selectUserSearchText = value;
					RaisePropertyChanged(nameof(SelectUserSearchText));
					// Refresh runs FilterSelectUser again for every item; the view is null until
					// the first candidate list is loaded.
					SelectUserListView?.Refresh();
				}
			}
		}

		/// <summary>
		/// Replaced with the default view of each newly loaded SelectUserList, with
		/// FilterSelectUser attached.
		/// </summary>
		public ICollectionView SelectUserListView
		{
			get
			{
				return selectUserListView;
			}
			private set
			{
				selectUserListView = value;
			}
		}

		public string CustomUserName
		{
			get
			{
				return customUserName;
			}
			set
			{
				if (customUserName != value)
				{
					customUserName = value;
					RaisePropertyChanged(nameof(CustomUserName));
					RaisePropertyChanged(nameof(IsUserSelected));
				}
			}
		}

		/// <summary>
		/// A change of kind reloads the candidate list for the current row and slot. The index and
		/// flag properties that depend on the kind are raised with it.
		/// </summary>
		public NWS_Desktop.UI_Objects.Enums.AssignToTypes SelectedAssignToType
		{
			get
			{
				return selectedAssignToType;
			}
			set
			{
				if (selectedAssignToType != value)
				{
					selectedAssignToType = value;
					RaisePropertyChanged(nameof(SelectedAssignToTypeIndex));
					RaisePropertyChanged(nameof(SelectedAssignToType));
					RaisePropertyChanged(nameof(IsFreeTextSelected));
					RaisePropertyChanged(nameof(IsPersonSelected));
					RefreshSelectUserList();
				}
			}
		}

		public int SelectedAssignToTypeIndex
		{
			get
			{
				return (int)SelectedAssignToType;
			}
			set
			{
				// Negative indexes are ignored, so a selector that reports -1 for no selection
				// leaves the kind unchanged.
				if (value >= 0 && (int)SelectedAssignToType != value)
				{
					SelectedAssignToType = (NWS_Desktop.UI_Objects.Enums.AssignToTypes)value;
				}
			}
		}

		public bool IsFreeTextSelected => SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText;

		public bool IsPersonSelected => SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;

		/// <summary>
		/// Slot the select dialog edits, set by each Select command before ShowSelectUserDialog
		/// runs; it raises no change event.
		/// </summary>
		public NWS_Desktop.UI_Objects.Enums.DutyTypes SelectedDutyType
		{
			get
			{
				return selectedDutyType;
			}
			set
			{
				selectedDutyType = value;
			}
		}

		public string SelectedTypeName
		{
			get
			{
				return selectedTypeName;
			}
			set
			{
				selectedTypeName = value;
			}
		}

		public List<int> AutoAssignPeriodsAvailable => Enumerable.Range(1, 12).ToList();

		public int SelectedAutoAssignPeriod
		{
			get
			{
				return selectedAutoAssignPeriod;
			}
			set
			{
				if (selectedAutoAssignPeriod != value)
				{
					selectedAutoAssignPeriod = value;
					RaisePropertyChanged(nameof(SelectedAutoAssignPeriod));
				}
			}
		}

		/// <summary>
		/// Any stored period other than 0 (Week) is labelled with the months text.
		/// </summary>
		public string AutoAssignPeriodType
		{
			get
			{
				if (congregationData.CongregationSchedule.GardenCareAssignByPeriod != 0)
				{
					return congregationData.ProgramUI.Months;
				}
				return congregationData.ProgramUI.Weeks;
			}
		}

		/// <summary>
		/// Week rows show the start date through six days later, for example a Monday through the
		/// following Sunday; month rows show the month name and year in the program culture.
		/// </summary>
		public string DisplayDate
		{
			get
			{
				if (SelectedDisplayGardenCareSchedule != null)
				{
					if (SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Week)
					{
						return HelperMethods.GetDateRangeString(SelectedDisplayGardenCareSchedule.Date, SelectedDisplayGardenCareSchedule.Date.AddDays(6.0), congregationData.Settings.DateRangeFormat, congregationData.ProgramLanguageCultureInfo, false, false);
					}
					return SelectedDisplayGardenCareSchedule.Date.ToString("MMMM yyyy", congregationData.ProgramLanguageCultureInfo);
				}
				return string.Empty;
			}
		}

		public bool AutoAssignGardenCareType1U1
		{
			get
			{
				return autoAssignGardenCareType1U1;
			}
			set
			{
				autoAssignGardenCareType1U1 = value;
			}
		}

		public bool AutoAssignGardenCareType1U2
		{
			get
			{
				return autoAssignGardenCareType1U2;
			}
			set
			{
				autoAssignGardenCareType1U2 = value;
			}
		}

		public bool AutoAssignGardenCareType2U1
		{
			get
			{
				return autoAssignGardenCareType2U1;
			}
			set
			{
				autoAssignGardenCareType2U1 = value;
			}
		}

		public bool AutoAssignGardenCareType2U2
		{
			get
			{
				return autoAssignGardenCareType2U2;
			}
			set
			{
				autoAssignGardenCareType2U2 = value;
			}
		}

		/// <summary>
		/// No schedule is built here; RebuildSchedule must be called before the rows or a selection
		/// exist.
		/// </summary>
		public GardenCareScheduleViewModel(CongregationDataViewModel congregationData)
		{
			this.congregationData = congregationData;
		}

		/// <summary>
		/// Builds rows from three months back to six months ahead in week mode, or nine months
		/// ahead in month mode. In month mode, if today is the 15th of month M, rows run from the
		/// 1st of M-3 through the 1st of M+9 (13 rows), because the end is the 15th of M+9 and the
		/// loop stops only when the date reaches it.
		/// </summary>
		public void RebuildSchedule()
		{
			ObservableCollection<ScheduleRow> schedule = new ObservableCollection<ScheduleRow>();
			// Week rows start from the Monday that GetNextWeekday gives for the date three months
			// back, then step 7 days, so every row date is a Monday at midnight.
			DateTime date = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-3), DayOfWeek.Monday);
			DateTime endDate = DateTime.Now.AddMonths(6);
			if (SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Month)
			{
				date = new DateTime(DateTime.Now.Date.AddMonths(-3).Year, DateTime.Now.Date.AddMonths(-3).Month, 1);
				endDate = DateTime.Now.AddMonths(9);
			}
			while (date < endDate)
			{
				// Each slot is looked up on its own; a missing or unassigned duty gives an empty
				// name.
				NWS_Desktop.Models.Duty duty1U1 = FindAssignedDuty(date, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1);
				NWS_Desktop.Models.Duty duty1U2 = FindAssignedDuty(date, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2);
				NWS_Desktop.Models.Duty duty2U1 = FindAssignedDuty(date, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1);
				NWS_Desktop.Models.Duty duty2U2 = FindAssignedDuty(date, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2);
				// The row's fields are reused for the four slots: FirstName holds type 1 slot 1,
				// LastName holds type 1 slot 2, Address1 holds type 2 slot 1, and Address2
				// holds type 2 slot 2.
				schedule.Add(new ScheduleRow
				{
					Date = date,
					DisplayDate = (SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Week) ? HelperMethods.GetDateRangeString(date, date.AddDays(6.0), congregationData.Settings.DateRangeFormat, congregationData.ProgramLanguageCultureInfo, false, false) : date.ToString("MMMM yyyy", congregationData.ProgramLanguageCultureInfo),
					FirstName = GetAssigneeName(duty1U1),
					LastName = GetAssigneeName(duty1U2),
					Address1 = GetAssigneeName(duty2U1),
					Address2 = GetAssigneeName(duty2U2)
				});
				if (SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Week)
				{
					date = date.AddDays(7.0);
				}
				else
				{
					date = date.AddMonths(1);
				}
			}
			GardenCareSchedule = schedule;
			// Reselects the first row starting at or after lastSelectedDate. With the initial
			// value, which holds the current time, this is the first row starting at or after this
			// moment; if none qualifies the selection becomes null.
			SelectedDisplayGardenCareSchedule = GardenCareSchedule.FirstOrDefault((ScheduleRow row) => row.Date >= lastSelectedDate);
		}

		/// <summary>
		/// Returns the first duty of that slot on the same calendar day that has an assignee. Time
		/// of day is ignored on both sides.
		/// </summary>
		private NWS_Desktop.Models.Duty FindAssignedDuty(DateTime date, NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType)
		{
			return (from NWS_Desktop.Models.Duty duty in congregationData.DutiesList
				where duty.Date.Date == date.Date && HasAssignee(duty) && duty.Type == dutyType
				select duty).FirstOrDefault();
		}

		/// <summary>
		/// A duty counts as assigned if it has a user or group ID or a congregation ID. Without
		/// either, only a non-blank free-text name counts.
		/// </summary>
		private bool HasAssignee(NWS_Desktop.Models.Duty duty)
		{
			if (duty.UserID == 0 && string.IsNullOrWhiteSpace(duty.NeighborCongregationID))
			{
				return !string.IsNullOrWhiteSpace(duty.UserName);
			}
			return true;
		}

		/// <summary>
		/// The meaning of UserID depends on AssignTo: a person, a field service group or another
		/// group. Congregation kinds use NeighborCongregationID instead. A null duty or an unknown
		/// kind gives an empty string.
		/// </summary>
		private string GetAssigneeName(NWS_Desktop.Models.Duty duty)
		{
			if (duty == null)
			{
				return string.Empty;
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
			{
				return congregationData.GetPersonLabel(duty.UserID, NameFormat.FirstNameLastName, false);
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup)
			{
				return congregationData.GetFieldServiceGroupName(duty.UserID);
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
			{
				return congregationData.GetOtherGroupName(duty.UserID);
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation)
			{
				return congregationData.GetCongregationNameForAssignment(duty.NeighborCongregationID, null);
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				return congregationData.Congregation.Name;
			}
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText)
			{
				return duty.UserName ?? string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// With no row selected, an empty list is still wrapped in a filtered view so the dialog
		/// always binds to a valid view.
		/// </summary>
		private void RefreshSelectUserList()
		{
			if (SelectedDisplayGardenCareSchedule == null)
			{
				SelectUserList = new List<NWS_Desktop.Models.SelectUserAssignment>();
				SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
				SelectUserListView.Filter = FilterSelectUser;
				SelectUserListView.Refresh();
			}
			else
			{
				LoadSelectUserList(SelectedDisplayGardenCareSchedule.Date, SelectedDutyType, SelectedAssignToType);
			}
		}

		/// <summary>
		/// Swaps in a fresh candidate list and its default view. The filter must be attached again
		/// because the view belongs to the new list.
		/// </summary>
		private void LoadSelectUserList(DateTime date, NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType, NWS_Desktop.UI_Objects.Enums.AssignToTypes assignTo)
		{
			SelectUserList = GetSelectUserCandidates(dutyType, assignTo);
			SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
			SelectUserListView.Filter = FilterSelectUser;
			SelectUserListView.Refresh();
		}

		/// <summary>
		/// Candidates of the given kind for a garden-care slot, those who held the same care type
		/// longest ago (or never) first.
		/// </summary>
		private List<NWS_Desktop.Models.SelectUserAssignment> GetSelectUserCandidates(NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType, NWS_Desktop.UI_Objects.Enums.AssignToTypes assignTo)
		{
			// Person candidates are limited to those flagged for this care type. Neighbor
			// congregations leave out the own congregation, and free text gives an empty list.
			// Because GetLastAssignmentDate compares care types rather than slots, holding slot 1
			// or slot 2 of a type counts the same.
			List<NWS_Desktop.Models.SelectUserAssignment> list = new List<NWS_Desktop.Models.SelectUserAssignment>();
			if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
			{
				list = congregationData.PersonsListHere.Where(p => IsGardenCareType1(dutyType) ? p.UseForGardenCareType1 : p.UseForGardenCareType2).Select(p => new NWS_Desktop.Models.SelectUserAssignment { PersonID = p.ID, LegacyPersonID = p.LegacyPersonID, FirstName = p.FirstName, LastName = p.LastName, RecentThisAssignment = GetLastAssignmentDate(dutyType, assignTo, p.ID, string.Empty) }).ToList();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup)
			{
				list = congregationData.FieldServiceGroupsList.Select(g => new NWS_Desktop.Models.SelectUserAssignment { GroupID = g.ID, Name = g.Name, RecentThisAssignment = GetLastAssignmentDate(dutyType, assignTo, g.ID, string.Empty) }).ToList();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
			{
				list = congregationData.OtherGroupsList.Select(g => new NWS_Desktop.Models.SelectUserAssignment { GroupID = g.ID, Name = g.Name, RecentThisAssignment = GetLastAssignmentDate(dutyType, assignTo, g.ID, string.Empty) }).ToList();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation)
			{
				list = congregationData.PublicSpeakerCongregationsList.Where(c => c.ID != congregationData.Congregation.ID).Select(c => new NWS_Desktop.Models.SelectUserAssignment { NeighborCongregationID = c.ID, Name = c.Name, RecentThisAssignment = GetLastAssignmentDate(dutyType, assignTo, 0, c.ID) }).ToList();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				list.Add(new NWS_Desktop.Models.SelectUserAssignment { NeighborCongregationID = congregationData.Congregation.ID, Name = congregationData.Congregation.Name, RecentThisAssignment = GetLastAssignmentDate(dutyType, assignTo, 0, congregationData.Congregation.ID) });
			}
			// Null (never held) sorts before any date, and OrderBy is stable, so ties keep the
			// order of the source list.
			return list.OrderBy(u => u.RecentThisAssignment).ToList();
		}

		/// <summary>
		/// Gives the slot on that date to the first candidate, the one who held it longest ago;
		/// the list is built again for each slot, so the one just placed moves to the end.
		/// </summary>
		private void AutoAssignDuty(DateTime date, NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType, NWS_Desktop.UI_Objects.Enums.AssignToTypes assignTo)
		{
			// If persons A, B and C have never held type 1, slot 1U1 gets A. A then has a date, so
			// for slot 1U2 in the same period B and C (null) come first and B is chosen. Free text
			// has no candidates, so nothing is saved.
			NWS_Desktop.Models.SelectUserAssignment user = GetSelectUserCandidates(dutyType, assignTo).FirstOrDefault();
			if (user != null)
			{
				// UserID takes PersonID for people and GroupID for every other kind. Congregation
				// entries set only NeighborCongregationID. No UserName is stored.
				congregationData.SaveDuty(new NWS_Desktop.Models.Duty { ID = congregationData.GenerateUniqueDutyId(), Date = date.Date, Type = dutyType, UserID = assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person ? user.PersonID : user.GroupID, NeighborCongregationID = user.NeighborCongregationID, AssignTo = assignTo }, false);
			}
		}

		/// <summary>
		/// Case-insensitive substring match on "first last", "last first" or Name. For first name X
		/// and last name Y, the search "y x" matches through the last-first form. A blank search
		/// shows every candidate.
		/// </summary>
		private bool FilterSelectUser(object item)
		{
			if (!(item is NWS_Desktop.Models.SelectUserAssignment selectUserAssignment))
			{
				return false;
			}
			if (string.IsNullOrWhiteSpace(SelectUserSearchText))
			{
				return true;
			}
			string search = SelectUserSearchText.ToLower();
			string firstLast = (selectUserAssignment.FirstName + " " + selectUserAssignment.LastName).ToLower();
			string lastFirst = (selectUserAssignment.LastName + " " + selectUserAssignment.FirstName).ToLower();
			// Person entries have no Name, so it is treated as empty rather than null.
			string name = (selectUserAssignment.Name ?? string.Empty).ToLower();
			if (!firstLast.Contains(search) && !lastFirst.Contains(search))
			{
				return name.Contains(search);
			}
			return true;
		}

		/// <summary>
		/// Most recent duty of the same care type, in either slot, for this assignee, whatever its
		/// date, including future ones. Gives null if there is none or the kind is free text.
		/// </summary>
		public DateTime? GetLastAssignmentDate(NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType, NWS_Desktop.UI_Objects.Enums.AssignToTypes assignTo, int userId, string congregationId)
		{
			NWS_Desktop.Models.Duty duty = null;
			if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
			{
				// Person duties may store either ID form, so the person is found first and each
				// duty is matched through MatchesPersonIDOrID. If the person is not in
				// PersonsList, no duty matches.
				NWS_Desktop.Models.Person person = congregationData.PersonsList.FirstOrDefault((NWS_Desktop.Models.Person p) => p.MatchesPersonIDOrID(userId));
				duty = (from db in congregationData.DutiesList
					where db.AssignTo == assignTo && IsSameGardenCareType(db.Type, dutyType) && person != null && person.MatchesPersonIDOrID(db.UserID)
					orderby db.Date descending
					select db).FirstOrDefault();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
			{
				duty = (from db in congregationData.DutiesList
					where db.AssignTo == assignTo && db.UserID == userId && IsSameGardenCareType(db.Type, dutyType)
					orderby db.Date descending
					select db).FirstOrDefault();
			}
			else if (assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation || assignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				// Both congregation kinds are matched by the congregation ID string, with userId
				// ignored.
				duty = (from db in congregationData.DutiesList
					where db.AssignTo == assignTo && db.NeighborCongregationID == congregationId && IsSameGardenCareType(db.Type, dutyType)
					orderby db.Date descending
					select db).FirstOrDefault();
			}
			return duty?.Date;
		}

		/// <summary>
		/// Deletes every garden-care duty, in all four slots, from startDate on, then fills the
		/// checked slots one period at a time. Slots are filled in the order 1U1, 1U2, 2U1, 2U2, so
		/// later slots see the choices made just before them.
		/// </summary>
		public void AutoAssignDuties(DateTime startDate, int periods, NWS_Desktop.UI_Objects.Enums.AssignToTypes assignTo)
		{
			using (DiagnosticLogHelper.BeginOperation("GardenCareScheduleViewModel-AutoAssign", () => new { StartDate = startDate }))
			{
				DeleteGardenCareDutiesFrom(startDate);
				DateTime dateTime = startDate;
				// With 4 periods in week mode the end is startDate plus 28 days, so the loop runs
				// for startDate, +7, +14 and +21.
				DateTime endDate = (SelectedGardenCareAssignByPeriod != AssignByPeriodTypes.Week) ? startDate.AddMonths(periods) : startDate.AddDays((double)(7 * periods));
				// The end is capped at the same horizon RebuildSchedule shows: nine months ahead
				// in month mode, six months otherwise.
				if (SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Month && endDate > DateTime.Now.AddMonths(9))
				{
					endDate = DateTime.Now.AddMonths(9);
				}
				else if (SelectedGardenCareAssignByPeriod != AssignByPeriodTypes.Month && endDate > DateTime.Now.AddMonths(6))
				{
					endDate = DateTime.Now.AddMonths(6);
				}
				while (dateTime < endDate)
				{
					if (AutoAssignGardenCareType1U1)
					{
						AutoAssignDuty(dateTime, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1, assignTo);
					}
					if (AutoAssignGardenCareType1U2)
					{
						AutoAssignDuty(dateTime, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2, assignTo);
					}
					if (AutoAssignGardenCareType2U1)
					{
						AutoAssignDuty(dateTime, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1, assignTo);
					}
					if (AutoAssignGardenCareType2U2)
					{
						AutoAssignDuty(dateTime, NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2, assignTo);
					}
					dateTime = ((SelectedGardenCareAssignByPeriod == AssignByPeriodTypes.Week) ? dateTime.AddDays(7.0) : dateTime.AddMonths(1));
				}
			}
		}

		/// <summary>
		/// Matches are copied into a list first, so the loop does not enumerate the collection it
		/// deletes from. The comparison uses the calendar day, so duties later on the start day are
		/// included.
		/// </summary>
		private void DeleteGardenCareDutiesFrom(DateTime startDate)
		{
			List<NWS_Desktop.Models.Duty> list = (from db in congregationData.DutiesList
			where db.Date.Date >= startDate.Date && HelperMethods.IsGardenCareDuty(db.Type)
			select db).ToList();
			foreach (NWS_Desktop.Models.Duty duty in list)
			{
				congregationData.DeleteDutyById(duty.ID);
			}
		}

		/// <summary>
		/// Preloads the dialog with an existing duty's assignee. The explicit refresh matters
		/// because the SelectedAssignToType setter reloads the list only when the kind changes.
		/// </summary>
		private void SelectAssignee(NWS_Desktop.Models.Duty duty)
		{
			if (duty == null)
			{
				return;
			}
			SelectedAssignToType = duty.AssignTo;
			RefreshSelectUserList();
			if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
			{
				// Person duties may hold either the current or the legacy ID, so both are tried.
				SelectedUser = SelectUserList.FirstOrDefault((NWS_Desktop.Models.SelectUserAssignment db) => db.PersonID == duty.UserID || db.LegacyPersonID == duty.UserID);
			}
			else if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
			{
				SelectedUser = SelectUserList.FirstOrDefault((NWS_Desktop.Models.SelectUserAssignment db) => db.GroupID == duty.UserID);
			}
			else if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation || duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				SelectedUser = SelectUserList.FirstOrDefault((NWS_Desktop.Models.SelectUserAssignment db) => db.NeighborCongregationID == duty.NeighborCongregationID);
			}
			else if (duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText)
			{
				CustomUserName = duty.UserName ?? string.Empty;
			}
		}

		/// <summary>
		/// Builds a new duty from the dialog state for the selected row's date. A kind whose
		/// required pick is missing, such as Person with no SelectedUser, leaves every identifier
		/// empty, and nothing is saved.
		/// </summary>
		private void SaveSelectedAssignment(NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType)
		{
			int userId = 0;
			string congregationId = string.Empty;
			string userName = string.Empty;
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person && SelectedUser != null)
			{
				userId = SelectedUser.PersonID;
			}
			else if ((SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup) && SelectedUser != null)
			{
				userId = SelectedUser.GroupID;
			}
			else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation && SelectedUser != null)
			{
				congregationId = SelectedUser.NeighborCongregationID;
			}
			else if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				congregationId = congregationData.Congregation.ID;
			}
			else
			{
				// Any kind outside the known ones returns without saving.
				if (SelectedAssignToType != NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText)
				{
					return;
				}
				userName = CustomUserName ?? string.Empty;
			}
			if (userId != 0 || !string.IsNullOrWhiteSpace(congregationId) || !string.IsNullOrWhiteSpace(userName))
			{
				congregationData.SaveDuty(new NWS_Desktop.Models.Duty
				{
					ID = congregationData.GenerateUniqueDutyId(),
					Date = SelectedDisplayGardenCareSchedule.Date,
					Type = dutyType,
					UserID = userId,
					NeighborCongregationID = congregationId,
					UserName = userName,
					AssignTo = SelectedAssignToType
				}, false);
			}
		}

		/// <summary>
		/// Decides whether confirming the dialog should replace the stored duty. With no existing
		/// duty, any pick or typed name counts as a change.
		/// </summary>
		private bool HasAssignmentChanged(NWS_Desktop.Models.Duty duty)
		{
			if (duty == null)
			{
				if (SelectedUser == null)
				{
					return !string.IsNullOrWhiteSpace(CustomUserName);
				}
				return true;
			}
			if (duty.AssignTo != SelectedAssignToType)
			{
				return true;
			}
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person)
			{
				// For a person the duty is unchanged if its UserID equals either the current or
				// the legacy ID. With no SelectedUser both comparisons against null are true, so
				// clearing the pick counts as a change, and the old duty is deleted with nothing
				// saved in its place.
				if (duty.UserID != SelectedUser?.PersonID)
				{
					return duty.UserID != SelectedUser?.LegacyPersonID;
				}
				return false;
			}
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup || SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.OtherGroup)
			{
				return duty.UserID != SelectedUser?.GroupID;
			}
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.NeighborCongregation)
			{
				return duty.NeighborCongregationID != SelectedUser?.NeighborCongregationID;
			}
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.MyCongregation)
			{
				return duty.NeighborCongregationID != congregationData.Congregation.ID;
			}
			if (SelectedAssignToType == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FreeText)
			{
				return (duty.UserName ?? string.Empty) != (CustomUserName ?? string.Empty);
			}
			return true;
		}

		private bool IsGardenCareType1(NWS_Desktop.UI_Objects.Enums.DutyTypes dutyType)
		{
			if (dutyType != NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1)
			{
				return dutyType == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2;
			}
			return true;
		}

		/// <summary>
		/// Ignores the slot: 1U1 and 1U2 match each other, as do 2U1 and 2U2. Any non-garden-care
		/// type gives false.
		/// </summary>
		private bool IsSameGardenCareType(NWS_Desktop.UI_Objects.Enums.DutyTypes first, NWS_Desktop.UI_Objects.Enums.DutyTypes second)
		{
			if (first == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1 || first == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2)
			{
				if (second == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1 || second == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2)
				{
					return true;
				}
			}
			if (first == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1 || first == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2)
			{
				if (second == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1 || second == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resets the dialog state, preloads the slot's current duty for the selected row, and
		/// opens the grid dialog modally. It needs a selected row, which the commands' CanExecute
		/// checks guarantee.
		/// </summary>
		private void ShowSelectUserDialog()
		{
			SelectUserViewTitle = SelectedTypeName;
			SelectUserSearchText = string.Empty;
			SelectedUser = null;
			CustomUserName = string.Empty;
			// Takes the first duty of this slot on the row's day, even one without an assignee, so
			// that a confirmed edit deletes it too.
			NWS_Desktop.Models.Duty duty = congregationData.DutiesList.FirstOrDefault((NWS_Desktop.Models.Duty d) => d.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date && d.Type == SelectedDutyType);
			if (duty != null)
			{
				SelectAssignee(duty);
			}
			else
			{
				// Setting the kind alone would not reload the list if it was already Person, hence
				// the explicit refresh.
				SelectedAssignToType = NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				RefreshSelectUserList();
			}
			if (new SortableGridDialog
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault() && HasAssignmentChanged(duty))
			{
				// The old duty is deleted before the new one is saved, so a slot never holds two
				// duties from this dialog.
				if (duty != null)
				{
					congregationData.DeleteDutyById(duty.ID);
				}
				SaveSelectedAssignment(SelectedDutyType);
				RebuildSchedule();
			}
			// The selection is cleared whether the dialog was confirmed or not.
			SelectedUser = null;
			CustomUserName = string.Empty;
		}

		/// <summary>
		/// A new command is made on each read. It is enabled only with a selected row and a
		/// ProgramStatus other than 0.
		/// </summary>
		public ICommand SelectGardenType1U1
		{
			get
			{
				return new RelayCommand(SelectGardenType1U1Execute, () => SelectedDisplayGardenCareSchedule != null && congregationData.RegistrationProcessor.ProgramStatus != 0);
			}
		}

		private void SelectGardenType1U1Execute()
		{
			SelectedDutyType = NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1;
			// Both slots of a care type share the type's name as the dialog title.
			SelectedTypeName = congregationData.CongregationSchedule.GardenCareType1;
			ShowSelectUserDialog();
		}

		public ICommand SelectGardenType1U2
		{
			get
			{
				return new RelayCommand(delegate
				{
					SelectedDutyType = NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2;
					SelectedTypeName = congregationData.CongregationSchedule.GardenCareType1;
					ShowSelectUserDialog();
				}, CanSelectGardenType);
			}
		}

		private bool CanSelectGardenType()
		{
			if (SelectedDisplayGardenCareSchedule != null)
			{
				return congregationData.RegistrationProcessor.ProgramStatus != 0;
			}
			return false;
		}

		public ICommand SelectGardenType2U1
		{
			get
			{
				return new RelayCommand(delegate
				{
					SelectedDutyType = NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1;
					SelectedTypeName = congregationData.CongregationSchedule.GardenCareType2;
					ShowSelectUserDialog();
				}, () => SelectedDisplayGardenCareSchedule != null && congregationData.RegistrationProcessor.ProgramStatus != 0);
			}
		}

		public ICommand SelectGardenType2U2
		{
			get
			{
				return new RelayCommand(SelectGardenType2U2Execute, () => SelectedDisplayGardenCareSchedule != null && congregationData.RegistrationProcessor.ProgramStatus != 0);
			}
		}

		private void SelectGardenType2U2Execute()
		{
			SelectedDutyType = NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2;
			SelectedTypeName = congregationData.CongregationSchedule.GardenCareType2;
			ShowSelectUserDialog();
		}

		/// <summary>
		/// Clears both the picked candidate and the typed name. It is enabled while either is set,
		/// and ClearUser exposes the same command.
		/// </summary>
		public ICommand ClearSelectedUser
		{
			get
			{
				return new RelayCommand(ClearSelectedUserExecute, CanClearSelectedUser);
			}
		}

		private bool CanClearSelectedUser()
		{
			if (SelectedUser == null)
			{
				return !string.IsNullOrWhiteSpace(CustomUserName);
			}
			return true;
		}

		private void ClearSelectedUserExecute()
		{
			SelectedUser = null;
			CustomUserName = string.Empty;
		}

		public ICommand ClearUser => ClearSelectedUser;

		public ICommand AutoAssign
		{
			get
			{
				return new RelayCommand(AutoAssignExecute, CanAutoAssign);
			}
		}

		/// <summary>
		/// Besides a selected row and a ProgramStatus other than 0, edit access to the cleaning
		/// schedule is required.
		/// </summary>
		private bool CanAutoAssign()
		{
			if (SelectedDisplayGardenCareSchedule != null && congregationData.RegistrationProcessor.ProgramStatus != 0)
			{
				return congregationData.UserAccess.ScheduleCleaningAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
			}
			return false;
		}

		private void AutoAssignExecute()
		{
			if (new ConfirmDialog6
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				// Starts at the selected row's date and uses the kind currently held in
				// SelectedAssignToType for every checked slot.
				AutoAssignDuties(SelectedDisplayGardenCareSchedule.Date, SelectedAutoAssignPeriod, SelectedAssignToType);
				RebuildSchedule();
			}
		}

		public ICommand ClearAll
		{
			get
			{
				return new RelayCommand(ClearAllExecute, CanClearAll);
			}
		}

		/// <summary>
		/// Same conditions as CanAutoAssign.
		/// </summary>
		private bool CanClearAll()
		{
			if (SelectedDisplayGardenCareSchedule != null && congregationData.RegistrationProcessor.ProgramStatus != 0)
			{
				return congregationData.UserAccess.ScheduleCleaningAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
			}
			return false;
		}

		/// <summary>
		/// After confirmation, deletes all four garden-care slots on the selected row's day only,
		/// then rebuilds the rows.
		/// </summary>
		private void ClearAllExecute()
		{
			if (new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				List<NWS_Desktop.Models.Duty> list = (from a in congregationData.DutiesList
				where a.Date.Date == SelectedDisplayGardenCareSchedule.Date.Date && HelperMethods.IsGardenCareDuty(a.Type)
				select a).ToList();
				foreach (NWS_Desktop.Models.Duty duty in list)
				{
					congregationData.DeleteDutyById(duty.ID);
				}
				RebuildSchedule();
			}
		}
	}

	/// <summary>
	/// The order matters: SelectedAssignByPeriodIndex casts the stored number to this enum, and
	/// AutoAssignPeriodType treats any nonzero value as months.
	/// </summary>
	public enum AssignByPeriodTypes
	{
		Week,
		Month
	}
}
