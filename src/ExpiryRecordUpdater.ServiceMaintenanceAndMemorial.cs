/*
 * Repairs and expires congregation records in place and returns a text log of each change, one
 * line per entry, ended by Environment.NewLine. Each routine takes the CongregationDataViewModel
 * and scans one collection: field service locations, meetings, public witnessing reservations,
 * maintenance categories and tasks, circuit overseer visit activities, or Memorial schedules and
 * roles. Each routine appends to a local string, changes the matching records, then calls the
 * model's dirty marker, save or delete methods where it uses them. The small nested classes hold
 * the state that the LINQ predicates need, such as the current reservation, task, schedule or
 * date. Every routine except EnsureMemorialSchedule runs inside a DiagnosticLogHelper operation
 * scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

internal static partial class ExpiryRecordUpdater
{
	/// <summary>
	/// Clears any location expiry date whose year is 2010 or earlier, logs it, and flags the
	/// locations as changed. An expiry of 2009-05-01 is cleared and reported; 2011-01-01 is left as
	/// it is. A null expiry is skipped.
	/// </summary>
	private static string ExpireFieldServiceLocations(CongregationDataViewModel a)
	{
		string text;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280944799), null, null, false, false))
		{
			text = string.Empty;
			using (IEnumerator<NWS_Desktop.Models.FieldServiceLocation> enumerator = a.FieldServiceLocationsList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.FieldServiceLocation location = enumerator.Current;
					DateTime? expiryDate = location.ExpiryDate;
					if (expiryDate != null)
					{
						expiryDate = location.ExpiryDate;
						DateTime date = expiryDate.Value.Date;
						if (date.Year <= 2010)
						{
							text = string.Concat(new string[]
							{
								text,
								StringResolver.GetString(-280926383),
								location.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture),
								StringResolver.GetString(-280944818),
								location.Name,
								StringResolver.GetString(-280926399),
								location.ID.ToString(),
								StringResolver.GetString(-280914433),
								Environment.NewLine
							});
							// The expiry is formatted into the log before it is nulled, because
							// the log line reads ExpiryDate.Value.
							expiryDate = null;
							location.ExpiryDate = expiryDate;
							// This is called once for each cleared location, not once per pass, so
							// a pass that clears several locations calls it several times.
							a.MarkLocationsDirty();
						}
					}
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Two passes over FieldServiceMeetings build one log. The first pass refreshes the expiry of
	/// meetings that the IsExpiredMeeting predicate selects. The second pass turns group object
	/// lists into group ID lists.
	/// </summary>
	private static string BuildMeetingSummary(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280944975), null, null, false, false))
		{
			string text = string.Empty;
			using (IEnumerator<NWS_Desktop.Models.FieldServiceMeeting> enumerator = a.FieldServiceMeetings.Where(new Func<NWS_Desktop.Models.FieldServiceMeeting, bool>(DelegateCache.Instance.IsExpiredMeeting)).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.FieldServiceMeeting fieldServiceMeeting = enumerator.Current;
					// The log line below reads ExpiryDate.Value, so the expiry must have a value
					// after this call, or an InvalidOperationException is thrown.
					fieldServiceMeeting.RefreshExpiryDate();
					text = string.Concat(new string[]
					{
						text,
						StringResolver.GetString(-280944993),
						fieldServiceMeeting.DateAndTime.ToString(a.Settings.ShortDateFormat),
						StringResolver.GetString(-280913476),
						fieldServiceMeeting.DateAndTime.ToString(StringResolver.GetString(-280921430)),
						StringResolver.GetString(-280925156),
						a.GetLocationDisplayText(fieldServiceMeeting.LocationID, false),
						StringResolver.GetString(-280945120),
						fieldServiceMeeting.ID.ToString(),
						StringResolver.GetString(-280927084),
						fieldServiceMeeting.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat),
						Environment.NewLine
					});
				}
				// Selects only meetings that hold group objects but no group IDs. A meeting that
				// already has IDs is left alone even if it also holds objects.
				using (IEnumerator<NWS_Desktop.Models.FieldServiceMeeting> enumerator2 = (from dt in a.FieldServiceMeetings
				where dt.FieldServiceGroups.Count > 0 && dt.FieldServiceGroupIDs.Count == 0
				select dt).GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						NWS_Desktop.Models.FieldServiceMeeting fieldServiceMeeting2 = enumerator2.Current;
						// The IDs must be taken before the object list is replaced. Doing it in
						// the other order would give an empty ID list. Groups with IDs 3 and 7
						// become IDs {3, 7}, and the log reports a count of 2.
						fieldServiceMeeting2.FieldServiceGroupIDs = new ObservableCollection<int>(from dt in fieldServiceMeeting2.FieldServiceGroups
						select dt.ID);
						fieldServiceMeeting2.FieldServiceGroups = new ObservableCollection<NWS_Desktop.Models.FieldServiceGroup>();
						text = string.Concat(new string[]
						{
							text,
							StringResolver.GetString(-280945101),
							fieldServiceMeeting2.FieldServiceGroupIDs.Count.ToString(),
							StringResolver.GetString(-280945045),
							fieldServiceMeeting2.DateAndTime.ToString(a.Settings.ShortDateFormat),
							StringResolver.GetString(-280913476),
							fieldServiceMeeting2.DateAndTime.ToString(StringResolver.GetString(-280921430)),
							StringResolver.GetString(-280925156),
							a.GetLocationDisplayText(fieldServiceMeeting2.LocationID, false),
							StringResolver.GetString(-280945120),
							fieldServiceMeeting2.ID.ToString(),
							StringResolver.GetString(-280914433),
							Environment.NewLine
						});
					}
					result = text;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Runs four passes over reservations. It first refreshes expired reservations, then deletes
	/// those whose person is unknown, those whose position is outside the shift's range, and those
	/// that duplicate a slot. Each deletion adds a log line built before DeleteReservation is
	/// called.
	/// </summary>
	private static string BuildPublicWitnessingSummary(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280945069), null, null, false, false))
		{
			string text = string.Empty;
			// ToList takes a copy of the filtered reservations, so EnsureExpiryDate runs on a
			// fixed set even if it changes what IsExpiredReservation would select.
			using (List<NWS_Desktop.Models.PublicWitnessingReservation>.Enumerator enumerator = a.PublicWitnessingReservations.Where(new Func<NWS_Desktop.Models.PublicWitnessingReservation, bool>(DelegateCache.Instance.IsExpiredReservation)).ToList<NWS_Desktop.Models.PublicWitnessingReservation>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.PublicWitnessingReservation publicWitnessingReservation = enumerator.Current;
					// Must leave ExpiryDate set, since the log line reads ExpiryDate.Value.
					publicWitnessingReservation.EnsureExpiryDate();
					text = string.Concat(new string[]
					{
						text,
						StringResolver.GetString(-280946303),
						publicWitnessingReservation.Date.ToString(a.Settings.ShortDateFormat),
						StringResolver.GetString(-280925156),
						a.GetPersonLabel(publicWitnessingReservation.PersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false),
						StringResolver.GetString(-280946240),
						publicWitnessingReservation.ShiftID.ToString(),
						StringResolver.GetString(-280946223),
						publicWitnessingReservation.Position.ToString(),
						StringResolver.GetString(-280946397),
						publicWitnessingReservation.ID.ToString(),
						StringResolver.GetString(-280927084),
						publicWitnessingReservation.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat),
						Environment.NewLine
					});
				}
				List<NWS_Desktop.Models.Person> personsList = a.PersonsList;
				// Flattens every location's shifts into one list, so a shift is looked up by ID
				// alone, whatever location it belongs to.
				List<WitnessingSlot> list = a.PublicWitnessingLocationsList.SelectMany<NWS_Desktop.Models.PublicWitnessingLocation, WitnessingSlot>((NWS_Desktop.Models.PublicWitnessingLocation id) => id.PublicWitnessingShifts).ToList<WitnessingSlot>();
				// Loops over a ToList copy, so the list being enumerated is not the one that
				// DeleteReservation acts on.
				foreach (NWS_Desktop.Models.PublicWitnessingReservation current in a.PublicWitnessingReservationsList.ToList<NWS_Desktop.Models.PublicWitnessingReservation>())
				{
					PublicWitnessingFilterContext filter = new PublicWitnessingFilterContext();
					filter.Reservation = current;
					// A PersonID of 0 or less counts as no person and is never deleted here. A
					// positive ID with no match among the persons is an orphan reservation.
					if (filter.Reservation.PersonID > 0 && !personsList.Any(new Func<NWS_Desktop.Models.Person, bool>(filter.MatchesPerson)))
					{
						text = string.Concat(new string[]
						{
							text,
							StringResolver.GetString(-280946370),
							filter.Reservation.PersonID.ToString(),
							StringResolver.GetString(-280946324),
							filter.Reservation.Date.ToString(a.Settings.ShortDateFormat),
							StringResolver.GetString(-280925156),
							a.GetPersonLabel(filter.Reservation.PersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false),
							StringResolver.GetString(-280946240),
							filter.Reservation.ShiftID.ToString(),
							StringResolver.GetString(-280946223),
							filter.Reservation.Position.ToString(),
							StringResolver.GetString(-280946397),
							filter.Reservation.ID.ToString(),
							StringResolver.GetString(-280914433),
							Environment.NewLine
						});
						a.DeleteReservation(filter.Reservation.ID, false);
					}
					else
					{
						// If no shift has this ShiftID, publicWitnessingShift is null and the
						// reservation is kept. Only a known shift can rule a position invalid.
						WitnessingSlot publicWitnessingShift = list.FirstOrDefault(new Func<WitnessingSlot, bool>(filter.MatchesShift));
						// Valid positions run from 1 to MaxPersons. With MaxPersons 2, positions 0
						// and 3 are deleted and positions 1 and 2 are kept.
						if (publicWitnessingShift != null && (filter.Reservation.Position < 1 || filter.Reservation.Position > publicWitnessingShift.MaxPersons))
						{
							text = string.Concat(new string[]
							{
								text,
								StringResolver.GetString(-280946360),
								publicWitnessingShift.MaxPersons.ToString(),
								StringResolver.GetString(-280946458),
								filter.Reservation.Date.ToString(a.Settings.ShortDateFormat),
								StringResolver.GetString(-280925156),
								a.GetPersonLabel(filter.Reservation.PersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false),
								StringResolver.GetString(-280946240),
								filter.Reservation.ShiftID.ToString(),
								StringResolver.GetString(-280946223),
								filter.Reservation.Position.ToString(),
								StringResolver.GetString(-280946397),
								filter.Reservation.ID.ToString(),
								StringResolver.GetString(-280914433),
								Environment.NewLine
							});
							a.DeleteReservation(filter.Reservation.ID, false);
						}
					}
				}
				// The copy is ordered by Position, but the check below runs against the live list.
				// Take a slot shared by reservation IDs 1 and 2. ID 1 is visited first, finds ID 2
				// and is deleted. Whether ID 2 then survives depends on DeleteReservation having
				// removed ID 1 from that list.
				foreach (NWS_Desktop.Models.PublicWitnessingReservation current2 in (from id in a.PublicWitnessingReservationsList
				orderby id.Position
				select id).ToList<NWS_Desktop.Models.PublicWitnessingReservation>())
				{
					// A duplicate is the same calendar day, shift and position under a different
					// ID. The time of day is ignored through .Date.
					if (a.PublicWitnessingReservationsList.Any((NWS_Desktop.Models.PublicWitnessingReservation id) => id.Date.Date == current2.Date.Date && id.ShiftID == current2.ShiftID && id.Position == current2.Position && id.ID != current2.ID))
					{
						text = string.Concat(new string[]
						{
							text,
							StringResolver.GetString(-280946436),
							current2.Date.ToString(a.Settings.ShortDateFormat),
							StringResolver.GetString(-280925156),
							a.GetPersonLabel(current2.PersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false),
							StringResolver.GetString(-280946240),
							current2.ShiftID.ToString(),
							StringResolver.GetString(-280946223),
							current2.Position.ToString(),
							StringResolver.GetString(-280946397),
							current2.ID.ToString(),
							StringResolver.GetString(-280914433),
							Environment.NewLine
						});
						a.DeleteReservation(current2.ID, false);
					}
				}
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Same rule as for locations: a category expiry in 2010 or earlier is logged, set to null, and
	/// the categories are flagged as changed. A null expiry is skipped.
	/// </summary>
	private static string ExpireMaintenanceTaskCategories(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280946620), null, null, false, false))
		{
			string text = string.Empty;
			using (IEnumerator<NWS_Desktop.Models.MaintenanceTaskCategory> enumerator = a.MaintenanceTaskCategoriesList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.MaintenanceTaskCategory maintenanceTaskCategory = enumerator.Current;
					DateTime? expiryDate = maintenanceTaskCategory.ExpiryDate;
					if (expiryDate != null)
					{
						expiryDate = maintenanceTaskCategory.ExpiryDate;
						DateTime date = expiryDate.Value.Date;
						if (date.Year <= 2010)
						{
							text = string.Concat(new string[]
							{
								text,
								StringResolver.GetString(-280926383),
								maintenanceTaskCategory.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture),
								StringResolver.GetString(-280945751),
								maintenanceTaskCategory.Name,
								StringResolver.GetString(-280926399),
								maintenanceTaskCategory.ID.ToString(),
								StringResolver.GetString(-280914433),
								Environment.NewLine
							});
							NWS_Desktop.Models.MaintenanceTaskCategory maintenanceTaskCategory2 = maintenanceTaskCategory;
							expiryDate = null;
							maintenanceTaskCategory2.ExpiryDate = expiryDate;
							a.MarkCategoriesDirty();
						}
					}
				}
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Two independent checks run on each task. A category ID that no longer exists is reset to 0,
	/// and an expiry in 2010 or earlier is cleared. A task can trigger both and then gets two log
	/// lines.
	/// </summary>
	private static string ExpireMaintenanceTasks(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280945776), null, null, false, false))
		{
			string text = string.Empty;
			using (IEnumerator<NWS_Desktop.Models.MaintenanceTask> enumerator = a.MaintenanceTasksList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// A new filter object is made for each task, so MatchesCategory compares
					// against the current task and not one left over from an earlier pass.
					MaintenanceCategoryFilter categoryFilter = new MaintenanceCategoryFilter();
					categoryFilter.SelectedTask = enumerator.Current;
					// A CategoryID of 0 or less already means no category, so it is not checked or
					// reset.
					if (categoryFilter.SelectedTask.CategoryID > 0 && !a.MaintenanceTaskCategoriesList.Any(new Func<NWS_Desktop.Models.MaintenanceTaskCategory, bool>(categoryFilter.MatchesCategory)))
					{
						// This reset only changes the task object. The MarkTasksDirty call below
						// belongs to the expiry branch alone.
						categoryFilter.SelectedTask.CategoryID = 0;
						text = string.Concat(new string[]
						{
							text,
							StringResolver.GetString(-280945678),
							categoryFilter.SelectedTask.Name,
							StringResolver.GetString(-280926399),
							categoryFilter.SelectedTask.ID.ToString(),
							StringResolver.GetString(-280914433),
							Environment.NewLine
						});
					}
					DateTime? expiryDate = categoryFilter.SelectedTask.ExpiryDate;
					if (expiryDate != null)
					{
						expiryDate = categoryFilter.SelectedTask.ExpiryDate;
						DateTime date = expiryDate.Value.Date;
						if (date.Year <= 2010)
						{
							text = string.Concat(new string[]
							{
								text,
								StringResolver.GetString(-280926383),
								categoryFilter.SelectedTask.ExpiryDate.Value.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture),
								StringResolver.GetString(-280945861),
								categoryFilter.SelectedTask.Name,
								StringResolver.GetString(-280926399),
								categoryFilter.SelectedTask.ID.ToString(),
								StringResolver.GetString(-280914433),
								Environment.NewLine
							});
							NWS_Desktop.Models.MaintenanceTask task = categoryFilter.SelectedTask;
							expiryDate = null;
							task.ExpiryDate = expiryDate;
							a.MarkTasksDirty();
						}
					}
				}
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Gives an expiry to every visit activity whose current ExpiryDate fails HasValidExpiryDate,
	/// and logs each one with its new expiry.
	/// </summary>
	private static string ExpireCoVisitActivities(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280945818), null, null, false, false))
		{
			string text = string.Empty;
			// ToList fixes the set before SetExpiryDate changes ExpiryDate, which is the value the
			// filter tests.
			using (List<NWS_Desktop.Models.COVisitActivity>.Enumerator enumerator = (from dt in a.COVisitActivities
			where !NWS_Desktop.Helpers.HelperMethods.HasValidExpiryDate(dt.ExpiryDate)
			select dt).ToList<NWS_Desktop.Models.COVisitActivity>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.COVisitActivity covisitActivity = enumerator.Current;
					covisitActivity.SetExpiryDate();
					text = string.Concat(new string[]
					{
						text,
						StringResolver.GetString(-280945853),
						covisitActivity.DateAndTime.ToString(a.Settings.ShortDateFormat),
						StringResolver.GetString(-280913476),
						covisitActivity.DateAndTime.ToString(StringResolver.GetString(-280921430)),
						StringResolver.GetString(-280946032),
						covisitActivity.ID.ToString(),
						StringResolver.GetString(-280927084),
						covisitActivity.ExpiryDate.Value.ToString(a.Settings.ShortDateFormat),
						Environment.NewLine
					});
				}
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Makes sure a Memorial schedule exists, has roles, has each role flagged as Memorial, and has
	/// a selected date that matches the earliest Memorial event. The steps run in that order,
	/// because the later ones use the schedule found or made first. An empty return value means
	/// nothing was changed.
	/// </summary>
	public static string EnsureMemorialSchedule(CongregationDataViewModel a)
	{
		MemorialContext memorialContext = new MemorialContext();
		memorialContext.Context = a;
		string result = string.Empty;
		// If several Memorial schedules exist, only the first in list order is used.
		// RemoveDuplicateMemorialSchedules keeps the same first one.
		memorialContext.Schedule = memorialContext.Context.SchedulesList.FirstOrDefault((NWS_Desktop.Models.Schedule dt) => dt.Type == NWS_Desktop.UI_Objects.Enums.CustomScheduleTypes.Memorial);
		if (memorialContext.Schedule == null)
		{
			result = result + StringResolver.GetString(-280945950) + Environment.NewLine;
			// A new schedule starts with an empty SelectedDates list, so the date step below finds
			// no match and fills it in if a Memorial event exists.
			memorialContext.Schedule = new NWS_Desktop.Models.Schedule
			{
				ID = memorialContext.Context.GenerateUniqueScheduleId(),
				Name = memorialContext.Context.CongregationLanguageUI.Memorial,
				Type = NWS_Desktop.UI_Objects.Enums.CustomScheduleTypes.Memorial,
				DateMode = NWS_Desktop.UI_Objects.Enums.ScheduleDateMode.SelectedDates,
				SelectedDates = new List<DateTime>()
			};
			memorialContext.Context.SaveSchedule(memorialContext.Schedule, false);
		}
		// Roles are built only when no role at all points at this schedule. A schedule that
		// already has one role gets none added.
		if (!memorialContext.Context.RolesList.Any(new Func<NWS_Desktop.Models.Role, bool>(memorialContext.IsInSchedule)))
		{
			List<NWS_Desktop.Models.Role> list = RoleFactory.BuildRoles(memorialContext.Context, memorialContext.Schedule.ID);
			result = result + StringResolver.GetString(-280945975) + string.Join(StringResolver.GetString(-280914452), from dt in list
			select dt.Name) + StringResolver.GetString(-280892894) + Environment.NewLine;
			using (List<NWS_Desktop.Models.Role>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NWS_Desktop.Models.Role role = enumerator.Current;
					memorialContext.Context.SaveRole(role, false);
				}
			}
		}
		// Roles built in the step above may already carry the flag; any role still lacking it is
		// flagged here. Only the in-memory flag is set; SaveRole is not called.
		List<NWS_Desktop.Models.Role> list2 = memorialContext.Context.RolesList.Where(new Func<NWS_Desktop.Models.Role, bool>(memorialContext.IsInScheduleNotMemorial)).ToList<NWS_Desktop.Models.Role>();
		if (CollectionHelpers.HasElements<NWS_Desktop.Models.Role>(list2))
		{
			result = result + StringResolver.GetString(-280946176) + list2.Count.ToString() + StringResolver.GetString(-280946157) + string.Join(StringResolver.GetString(-280914452), from dt in list2
			select dt.Name) + Environment.NewLine;
			foreach (NWS_Desktop.Models.Role current in list2)
			{
				current.Memorial = true;
			}
		}
		// Picks the Memorial event with the earliest StartDate. StartDate.Value is read for every
		// Memorial event during sorting, so a null start would throw.
		NWS_Desktop.Models.CongregationEvent congregationEvent = (from ev in (from dt in memorialContext.Context.CongregationEventsList
		where dt.Type == NWS_Desktop.UI_Objects.Enums.EventTypes.Memorial
		select dt)
		orderby ev.StartDate.Value
		select ev).FirstOrDefault<NWS_Desktop.Models.CongregationEvent>();
		if (congregationEvent != null)
		{
			DateFilterContext dateFilter = new DateFilterContext();
			dateFilter.Date = congregationEvent.StartDate.Value.Date;
			// A null or empty SelectedDates list counts as no match. Dates are compared by day
			// only, so a different time on the same day still matches.
			bool flag = memorialContext.Schedule.SelectedDates != null && memorialContext.Schedule.SelectedDates.Any(new Func<DateTime, bool>(dateFilter.IsOnDate));
			if (!flag)
			{
				result = string.Concat(new string[]
				{
					result,
					StringResolver.GetString(-280946107),
					(memorialContext.Schedule.SelectedDates != null && memorialContext.Schedule.SelectedDates.Count != 0) ? string.Join(StringResolver.GetString(-280914452), memorialContext.Schedule.SelectedDates.Select(new Func<DateTime, string>(memorialContext.FormatDate))) : StringResolver.GetString(-280947326),
					StringResolver.GetString(-280925943),
					dateFilter.Date.ToString(memorialContext.Context.Settings.ShortDateFormat),
					StringResolver.GetString(-280951382),
					Environment.NewLine
				});
				// Replaces the whole list, dropping any other dates. It stores the full StartDate
				// including its time, not only the day used in the comparison.
				memorialContext.Schedule.SelectedDates = new List<DateTime>
				{
					congregationEvent.StartDate.Value
				};
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps the first Memorial schedule in list order and deletes the rest by ID. With three
	/// Memorial schedules, indices 1 and 2 are deleted and the log reports 2.
	/// </summary>
	private static string RemoveDuplicateMemorialSchedules(CongregationDataViewModel a)
	{
		string result;
		using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280951407), null, null, false, false))
		{
			string text = string.Empty;
			List<NWS_Desktop.Models.Schedule> list = (from dt in a.SchedulesList
			where dt.Type == NWS_Desktop.UI_Objects.Enums.CustomScheduleTypes.Memorial
			select dt).ToList<NWS_Desktop.Models.Schedule>();
			// Loops over a ToList copy, so the indices stay stable while DeleteSchedule runs.
			// Starting at 1 keeps index 0.
			for (int i = 1; i < list.Count; i++)
			{
				a.DeleteSchedule(list[i].ID);
			}
			// With zero or one Memorial schedule nothing is deleted and an empty string is
			// returned.
			if (list.Count > 1)
			{
				text = text + string.Format(StringResolver.GetString(-280951312), list.Count - 1) + Environment.NewLine;
			}
			result = text;
		}
		return result;
	}

	/// <summary>
	/// Holds the reservation under test, so the person and shift predicates can be passed as
	/// delegates inside the cleanup loop.
	/// </summary>
	private sealed class PublicWitnessingFilterContext
	{
		/// <summary>
		/// Must be set before either predicate is called, or they dereference null.
		/// </summary>
		public NWS_Desktop.Models.PublicWitnessingReservation Reservation;

		/// <summary>
		/// The comparison itself is done by MatchesPersonIDOrID on the person.
		/// </summary>
		internal bool MatchesPerson(NWS_Desktop.Models.Person person) => person.MatchesPersonIDOrID(Reservation.PersonID);

		internal bool MatchesShift(WitnessingSlot shift) => shift.ID == Reservation.ShiftID;
	}

	/// <summary>
	/// Holds the task under test, so MatchesCategory can be used with Any against the category
	/// list.
	/// </summary>
	private sealed class MaintenanceCategoryFilter
	{
		public NWS_Desktop.Models.MaintenanceTask SelectedTask;

		internal bool MatchesCategory(NWS_Desktop.Models.MaintenanceTaskCategory category) => category.ID == SelectedTask.CategoryID;
	}

	/// <summary>
	/// Shares the view model and the chosen Memorial schedule among the predicates used in
	/// EnsureMemorialSchedule.
	/// </summary>
	private sealed class MemorialContext
	{
		public CongregationDataViewModel Context;
		/// <summary>
		/// Must be set before IsInSchedule or IsInScheduleNotMemorial runs, because both read
		/// Schedule.ID.
		/// </summary>
		public NWS_Desktop.Models.Schedule Schedule;

		internal bool IsInSchedule(NWS_Desktop.Models.Role role) => role.ScheduleID == Schedule.ID;

		internal bool IsInScheduleNotMemorial(NWS_Desktop.Models.Role role) => role.ScheduleID == Schedule.ID && !role.Memorial;

		/// <summary>
		/// Formats a date with the congregation's short date setting for the log of replaced dates.
		/// </summary>
		internal string FormatDate(DateTime date) => date.ToString(Context.Settings.ShortDateFormat);
	}

	/// <summary>
	/// Holds the event day that the selected schedule dates are tested against.
	/// </summary>
	private sealed class DateFilterContext
	{
		/// <summary>
		/// Stored as a date with no time part, so IsOnDate compares days only.
		/// </summary>
		public DateTime Date;

		internal bool IsOnDate(DateTime date) => date.Date == Date;
	}
}
