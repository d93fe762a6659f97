/*
 * Builds the status text and numbered slot values for four areas: field service meetings,
 * territories, literature requests, and missing reports in the user's field service group. Each
 * method first clears every property it writes. It then scans lists held by `context`, counts the
 * matches, and puts the first six into numbered slots (a date or ID plus a display string). A
 * seventh match appends one extra resolved string to slot 6. Later matches are only counted.
 * Finally each method sets summary strings from the counts. The methods share only `context` and
 * do not depend on each other's results, so they can run in any order.
 */
using NWS_Desktop.Helpers;
using System;
using System.Linq;
using System.Windows;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using MicroMvvm;

namespace PublicSpeakerSharing
{
	internal sealed partial class AssignmentViewModel : ObservableObject
	{
		/// <summary>
		/// Checks the next `FieldServiceNotScheduledPeriod` weeks, starting from a Monday. It
		/// reports two things: weeks with no field service meeting, and meetings whose conductor or
		/// custom-assignment person is away on the meeting date. Both results go into six-slot
		/// groups plus a summary line.
		/// </summary>
		private void UpdateFieldServiceStatus()
		{
			// Everything is reset first because the loop writes only as many slots as there are
			// matches. With two empty weeks, for example, slots 3 to 6 keep the empty string and
			// `default(DateTime)` set here.
			FieldServiceScheduledDisplay = FieldServiceNotScheduledDisplay = string.Empty;

			FieldServiceNotScheduled1Date = FieldServiceNotScheduled2Date = FieldServiceNotScheduled3Date = FieldServiceNotScheduled4Date = FieldServiceNotScheduled5Date = FieldServiceNotScheduled6Date = default(DateTime);

			FieldServiceNotScheduled1Display = FieldServiceNotScheduled2Display = FieldServiceNotScheduled3Display = FieldServiceNotScheduled4Display = FieldServiceNotScheduled5Display = FieldServiceNotScheduled6Display = string.Empty;

			// This running count decides which numbered slot the next empty week fills. It is also
			// the number shown in the summary, so it keeps counting past six.
			var fieldServiceNotScheduledCount = 0;

			FieldServiceAwayConflictsDisplay = string.Empty;

			FieldServiceAwayConflicts1Date = FieldServiceAwayConflicts2Date = FieldServiceAwayConflicts3Date = FieldServiceAwayConflicts4Date = FieldServiceAwayConflicts5Date = FieldServiceAwayConflicts6Date = default(DateTime);

			FieldServiceAwayConflicts1Display = FieldServiceAwayConflicts2Display = FieldServiceAwayConflicts3Display = FieldServiceAwayConflicts4Display = FieldServiceAwayConflicts5Display = FieldServiceAwayConflicts6Display = string.Empty;

			// Away conflicts have their own counter, separate from the empty-week count.
			var fieldServiceAwayConflictsCount = 0;

			// Get Scheduled Statistics
			var currentDate = DateTime.Now;

			// The scan starts at the Monday that `GetNextWeekday` finds from six days before now,
			// and steps seven days at a time. The loop stops before `monday + period*7`. With a
			// period of 4, the weeks start at `monday`, +7, +14 and +21. Each week's window runs
			// from its start to six days later, and both ends are inclusive. The query is
			// deferred, so `Count()` runs it once and the `foreach` below runs it again.
			var monday = HelperMethods.GetNextWeekday(currentDate.AddDays(-6), DayOfWeek.Monday);

			// Scan remaining weeks for statistics
			for (var weekCount = monday; weekCount < monday.AddDays(context.Settings.FieldServiceNotScheduledPeriod * 7); weekCount = weekCount.AddDays(7))
			{
				// Select meetings scheduled for this week
				var query = from a in context.FieldServiceMeetingsList where a.DateAndTime >= weekCount && a.DateAndTime <= weekCount.AddDays(6) select a;

				// Count weeks without a scheduled meeting
				if (query.Count() == 0)
				{
					// A week counts as not scheduled only when no meeting falls in its window.
					// Weeks with a meeting are skipped here, but they still go through the away
					// check below.
					fieldServiceNotScheduledCount++;

					// The slot is chosen by the running count. Slot 1 has no leading string; slots
					// 2 to 6 start with the string resolved from -280913476. The seventh match
					// appends a different resolved string to slot 6 just once. From the eighth
					// match on, only the count grows. Example: nine empty weeks fill slots 1 to 6
					// with the first six weeks, add the suffix to slot 6 once, and leave the count
					// at 9.
					if (fieldServiceNotScheduledCount == 1)
					{
						// The slot date is the week start, not a meeting date, since the week has
						// no meetings.
						FieldServiceNotScheduled1Date = weekCount;
						// The display covers the whole week, from `weekCount` to `weekCount + 6`,
						// in the configured date-range format and program culture.
						FieldServiceNotScheduled1Display = HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 2)
					{
						FieldServiceNotScheduled2Date = weekCount;
						FieldServiceNotScheduled2Display = StringResolver.GetString(-280913476) + HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 3)
					{
						FieldServiceNotScheduled3Date = weekCount;
						FieldServiceNotScheduled3Display = StringResolver.GetString(-280913476) + HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 4)
					{
						FieldServiceNotScheduled4Date = weekCount;
						FieldServiceNotScheduled4Display = StringResolver.GetString(-280913476) + HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 5)
					{
						FieldServiceNotScheduled5Date = weekCount;
						FieldServiceNotScheduled5Display = StringResolver.GetString(-280913476) + HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 6)
					{
						FieldServiceNotScheduled6Date = weekCount;
						FieldServiceNotScheduled6Display = StringResolver.GetString(-280913476) + HelperMethods.GetDateRangeString(weekCount, weekCount.AddDays(6), context.Settings.DateRangeFormat, context.ProgramLanguageCultureInfo, true, false);
					}
					else if (fieldServiceNotScheduledCount == 7)
						FieldServiceNotScheduled6Display += StringResolver.GetString(-280816346);
				}

				// Check for away period conflicts
				foreach (var item in query)
				{
					// Each meeting in the week is tested twice, first for its conductor and then
					// for its custom-assignment person. Both tests use the meeting's own date and
					// time.
					if (context.IsPersonAwayOn(item.ConductorPersonID, item.DateAndTime))
					{
						// Conductor and custom-assignment conflicts share one counter. This puts
						// both kinds into a single six-slot list in the order they are found.
						fieldServiceAwayConflictsCount++;

						// Same slot scheme as the empty weeks: slot 1 without a leading string,
						// slots 2 to 6 with one, and the seventh conflict appends the resolved
						// suffix to slot 6.
						if (fieldServiceAwayConflictsCount == 1)
						{
							// The slot date is the start of the week that holds the meeting. The
							// display text below shows the meeting's own short date instead.
							FieldServiceAwayConflicts1Date = weekCount;
							// The text is the meeting date in `ShortDateFormat`, the resolved
							// string, then the conductor's display name.
							FieldServiceAwayConflicts1Display = item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 2)
						{
							FieldServiceAwayConflicts2Date = weekCount;
							FieldServiceAwayConflicts2Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 3)
						{
							FieldServiceAwayConflicts3Date = weekCount;
							FieldServiceAwayConflicts3Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 4)
						{
							FieldServiceAwayConflicts4Date = weekCount;
							FieldServiceAwayConflicts4Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 5)
						{
							FieldServiceAwayConflicts5Date = weekCount;
							FieldServiceAwayConflicts5Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 6)
						{
							FieldServiceAwayConflicts6Date = weekCount;
							FieldServiceAwayConflicts6Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.ConductorPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 7)
							FieldServiceAwayConflicts6Display += StringResolver.GetString(-280816346);
					}

					// This second test is independent of the first. If both the conductor and the
					// custom-assignment person are away, the same meeting takes two slots and adds
					// 2 to the count.
					if (context.IsPersonAwayOn(item.CustomAssignmentPersonID, item.DateAndTime))
					{
						fieldServiceAwayConflictsCount++;

						if (fieldServiceAwayConflictsCount == 1)
						{
							FieldServiceAwayConflicts1Date = weekCount;
							// Same layout as the conductor text, but the name shown is the
							// custom-assignment person's.
							FieldServiceAwayConflicts1Display = item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 2)
						{
							FieldServiceAwayConflicts2Date = weekCount;
							FieldServiceAwayConflicts2Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 3)
						{
							FieldServiceAwayConflicts3Date = weekCount;
							FieldServiceAwayConflicts3Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 4)
						{
							FieldServiceAwayConflicts4Date = weekCount;
							FieldServiceAwayConflicts4Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 5)
						{
							FieldServiceAwayConflicts5Date = weekCount;
							FieldServiceAwayConflicts5Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 6)
						{
							FieldServiceAwayConflicts6Date = weekCount;
							FieldServiceAwayConflicts6Display = StringResolver.GetString(-280913476) + item.DateAndTime.ToString(context.Settings.ShortDateFormat) + StringResolver.GetString(-280913476) + context.GetPersonLabel(item.CustomAssignmentPersonID, NameFormat.DisplayName, false);
						}
						else if (fieldServiceAwayConflictsCount == 7)
							FieldServiceAwayConflicts6Display += StringResolver.GetString(-280816346);
					}
				}
			}

			// Each summary is the count, the resolved string, then the program's label. A summary
			// is set only when its own count is above zero.
			if (fieldServiceNotScheduledCount > 0)
				FieldServiceNotScheduledDisplay = fieldServiceNotScheduledCount.ToString() + StringResolver.GetString(-280913476) + context.ProgramUI.FieldServiceNotScheduled;

			if (fieldServiceAwayConflictsCount > 0)
				FieldServiceAwayConflictsDisplay = fieldServiceAwayConflictsCount.ToString() + StringResolver.GetString(-280913476) + context.ProgramUI.AwayPeriodConflicts;

			// The all-scheduled message is shown only when both counts are zero. It includes the
			// scan length in weeks, taken from the same setting that bounds the loop.
			if (fieldServiceNotScheduledCount == 0 && fieldServiceAwayConflictsCount == 0)
				FieldServiceScheduledDisplay = context.ProgramUI.AllFieldServiceScheduled + StringResolver.GetString(-280916585) + context.Settings.FieldServiceNotScheduledPeriod.ToString() + StringResolver.GetString(-280913476) + context.ProgramUI.Weeks.ToLower() + StringResolver.GetString(-280914433);
		}

		/// <summary>
		/// Builds three territory status groups one after another, each with its own counter, six
		/// ID/display slots and a summary: overdue territories, territories with publisher notes,
		/// and territories whose addresses or apartments have publisher notes.
		/// </summary>
		private void UpdateTerritoryStatus()
		{
			TerritoriesOverdueDisplay = NoTerritoriesOverdueDisplay = string.Empty;

			// 0 marks an unused ID slot. Only as many slots as there are matches are overwritten
			// below.
			TerritoriesOverdue1ID = 0;
			TerritoriesOverdue2ID = 0;
			TerritoriesOverdue3ID = 0;
			TerritoriesOverdue4ID = 0;
			TerritoriesOverdue5ID = 0;
			TerritoriesOverdue6ID = 0;

			TerritoriesOverdue1Display = TerritoriesOverdue2Display = TerritoriesOverdue3Display = TerritoriesOverdue4Display = TerritoriesOverdue5Display = TerritoriesOverdue6Display = string.Empty;

			var territoriesOverdueCount = 0;

			// Every territory in `TerritoriesList` is checked, in list order, so the first six
			// overdue territories found are the ones that get slots.
			foreach (var item in context.TerritoriesList)
			{
				// A territory with no current completion date (`null`) is skipped entirely. It is
				// never counted as overdue.
				var territoryCompletedDate = context.GetTerritoryDateCurrentlyCompleted(item.ID);

				if (territoryCompletedDate != null)
				{
					// A territory is overdue when its completion date is earlier than now minus
					// `TerritoriesOverduePeriod` months. Example: with a period of 4 and a current
					// date of the 15th of month 6, the cutoff is the 15th of month 2. A territory
					// completed on the 10th of month 2 is overdue; one completed on the 20th of
					// month 2 is not.
					if (territoryCompletedDate < DateTime.Now.AddMonths(-context.CongregationTerritory.TerritoriesOverduePeriod))
					{
						territoriesOverdueCount++;

						// Same slot scheme as elsewhere: slot 1 is unprefixed, slots 2 to 6 are
						// prefixed, and the seventh match adds the resolved suffix to slot 6.
						if (territoriesOverdueCount == 1)
						{
							TerritoriesOverdue1ID = item.ID;
							// The display number is looked up by passing the territory object with
							// an ID of 0.
							TerritoriesOverdue1Display = context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 2)
						{
							TerritoriesOverdue2ID = item.ID;
							TerritoriesOverdue2Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 3)
						{
							TerritoriesOverdue3ID = item.ID;
							TerritoriesOverdue3Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 4)
						{
							TerritoriesOverdue4ID = item.ID;
							TerritoriesOverdue4Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 5)
						{
							TerritoriesOverdue5ID = item.ID;
							TerritoriesOverdue5Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 6)
						{
							TerritoriesOverdue6ID = item.ID;
							TerritoriesOverdue6Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
						}
						else if (territoriesOverdueCount == 7)
							TerritoriesOverdue6Display += StringResolver.GetString(-280816346);
					}
				}
			}

			// Exactly one of the two strings is filled. The no-overdue text includes the overdue
			// period in months, taken from the same setting used for the cutoff.
			if (territoriesOverdueCount > 0)
				TerritoriesOverdueDisplay = territoriesOverdueCount.ToString() + StringResolver.GetString(-280913476) + context.ProgramUI.TerritoriesOverdue;
			else
				NoTerritoriesOverdueDisplay = context.ProgramUI.NoTerritoriesOverdue + StringResolver.GetString(-280916585) + context.CongregationTerritory.TerritoriesOverduePeriod.ToString() + StringResolver.GetString(-280913476) + context.ProgramUI.Months.ToLower() + StringResolver.GetString(-280914433);





			// The second group lists territories whose own `NotesFromPublisher` is not blank.
			TerritoryHasPublisherNotesDisplay = NoTerritoryHasPublisherNotesDisplay = string.Empty;

			TerritoryHasPublisherNotes1ID = 0;
			TerritoryHasPublisherNotes2ID = 0;
			TerritoryHasPublisherNotes3ID = 0;
			TerritoryHasPublisherNotes4ID = 0;
			TerritoryHasPublisherNotes5ID = 0;
			TerritoryHasPublisherNotes6ID = 0;

			TerritoryHasPublisherNotes1Display = TerritoryHasPublisherNotes2Display = TerritoryHasPublisherNotes3Display = TerritoryHasPublisherNotes4Display = TerritoryHasPublisherNotes5Display = TerritoryHasPublisherNotes6Display = string.Empty;

			var territoryHasPublisherNotesCount = 0;

			// Notes that are null, empty or only whitespace are filtered out, so they neither
			// count nor take a slot.
			foreach (var item in from a in context.TerritoriesList where !string.IsNullOrWhiteSpace(a.NotesFromPublisher) select a)
			{
				territoryHasPublisherNotesCount++;

				// In this group slot 1 also starts with the string resolved from -280913476, like
				// slots 2 to 6.
				if (territoryHasPublisherNotesCount == 1)
				{
					TerritoryHasPublisherNotes1ID = item.ID;
					TerritoryHasPublisherNotes1Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 2)
				{
					TerritoryHasPublisherNotes2ID = item.ID;
					TerritoryHasPublisherNotes2Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 3)
				{
					TerritoryHasPublisherNotes3ID = item.ID;
					TerritoryHasPublisherNotes3Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 4)
				{
					TerritoryHasPublisherNotes4ID = item.ID;
					TerritoryHasPublisherNotes4Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 5)
				{
					TerritoryHasPublisherNotes5ID = item.ID;
					TerritoryHasPublisherNotes5Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 6)
				{
					TerritoryHasPublisherNotes6ID = item.ID;
					TerritoryHasPublisherNotes6Display = StringResolver.GetString(-280913476) + context.GetDbTerritoryDisplayNumberById(0, item);
				}
				else if (territoryHasPublisherNotesCount == 7)
					TerritoryHasPublisherNotes6Display += StringResolver.GetString(-280816346);
			}

			// This summary puts the label first, then the resolved string, then the count. The
			// overdue summary uses the opposite order: count first.
			if (territoryHasPublisherNotesCount > 0)
				TerritoryHasPublisherNotesDisplay = context.ProgramUI.NotesFromPublisher + StringResolver.GetString(-280916254) + territoryHasPublisherNotesCount.ToString();
			else
				NoTerritoryHasPublisherNotesDisplay = context.ProgramUI.NoTerritoryNotesFromPublishers;





			// The third group counts publisher notes on addresses and on apartments together. Each
			// entry points to the address's or apartment's territory.
			TerritoryHasAddressNotesDisplay = NoTerritoryHasAddressNotesDisplay = string.Empty;

			TerritoryHasAddressNotes1ID = 0;
			TerritoryHasAddressNotes2ID = 0;
			TerritoryHasAddressNotes3ID = 0;
			TerritoryHasAddressNotes4ID = 0;
			TerritoryHasAddressNotes5ID = 0;
			TerritoryHasAddressNotes6ID = 0;

			TerritoryHasAddressNotes1Display = TerritoryHasAddressNotes2Display = TerritoryHasAddressNotes3Display = TerritoryHasAddressNotes4Display = TerritoryHasAddressNotes5Display = TerritoryHasAddressNotes6Display = string.Empty;

			var territoryHasAddressNotesCount = 0;

			// Addresses are processed before apartments, so addresses fill the low-numbered slots
			// first.
			foreach (var item in from a in context.TerritoryAddressesList where !string.IsNullOrWhiteSpace(a.NotesFromPublisher) select a)
			{
				// The display number is looked up by `TerritoryID` with no territory object. If
				// the lookup gives a blank display, the entry is skipped and not counted.
				var display = context.GetDbTerritoryDisplayNumberById(item.TerritoryID, null);

				if (!string.IsNullOrWhiteSpace(display))
				{
					territoryHasAddressNotesCount++;

					if (territoryHasAddressNotesCount == 1)
					{
						// The slot stores the owning territory's ID. Several noted addresses in
						// one territory therefore fill several slots with the same ID.
						TerritoryHasAddressNotes1ID = item.TerritoryID;
						TerritoryHasAddressNotes1Display = display;
					}
					else if (territoryHasAddressNotesCount == 2)
					{
						TerritoryHasAddressNotes2ID = item.TerritoryID;
						TerritoryHasAddressNotes2Display = StringResolver.GetString(-280913476) + display;
					}
					else if (territoryHasAddressNotesCount == 3)
					{
						TerritoryHasAddressNotes3ID = item.TerritoryID;
						TerritoryHasAddressNotes3Display = StringResolver.GetString(-280913476) + display;
					}
					else if (territoryHasAddressNotesCount == 4)
					{
						TerritoryHasAddressNotes4ID = item.TerritoryID;
						TerritoryHasAddressNotes4Display = StringResolver.GetString(-280913476) + display;
					}
					else if (territoryHasAddressNotesCount == 5)
					{
						TerritoryHasAddressNotes5ID = item.TerritoryID;
						TerritoryHasAddressNotes5Display = StringResolver.GetString(-280913476) + display;
					}
					else if (territoryHasAddressNotesCount == 6)
					{
						TerritoryHasAddressNotes6ID = item.TerritoryID;
						TerritoryHasAddressNotes6Display = StringResolver.GetString(-280913476) + display;
					}
					else if (territoryHasAddressNotesCount == 7)
						TerritoryHasAddressNotes6Display += StringResolver.GetString(-280816346);
				}
			}

			// Apartments continue the same counter after addresses. Example: four noted addresses
			// and five noted apartments give addresses in slots 1 to 4 and apartments in slots 5
			// and 6. The seventh match, an apartment, adds the suffix to slot 6, and the total
			// reaches 9.
			foreach (var item in from a in context.TerritoryAddressApartmentsList where !string.IsNullOrWhiteSpace(a.NotesFromPublisher) select a)
			{
				var display = context.GetDbTerritoryDisplayNumberById(item.TerritoryID, null);

				if (!string.IsNullOrWhiteSpace(display))
				{
					territoryHasAddressNotesCount++;

					if (territoryHasAddressNotesCount == 1)
					{
						TerritoryHasAddressNotes1ID = item.TerritoryID;
						// Apartment entries end with an extra string resolved from -280914429.
						// Address entries do not have it.
						TerritoryHasAddressNotes1Display = display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 2)
					{
						TerritoryHasAddressNotes2ID = item.TerritoryID;
						TerritoryHasAddressNotes2Display = StringResolver.GetString(-280913476) + display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 3)
					{
						TerritoryHasAddressNotes3ID = item.TerritoryID;
						TerritoryHasAddressNotes3Display = StringResolver.GetString(-280913476) + display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 4)
					{
						TerritoryHasAddressNotes4ID = item.TerritoryID;
						TerritoryHasAddressNotes4Display = StringResolver.GetString(-280913476) + display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 5)
					{
						TerritoryHasAddressNotes5ID = item.TerritoryID;
						TerritoryHasAddressNotes5Display = StringResolver.GetString(-280913476) + display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 6)
					{
						TerritoryHasAddressNotes6ID = item.TerritoryID;
						TerritoryHasAddressNotes6Display = StringResolver.GetString(-280913476) + display + StringResolver.GetString(-280914429);
					}
					else if (territoryHasAddressNotesCount == 7)
						TerritoryHasAddressNotes6Display += StringResolver.GetString(-280816346);
				}
			}

			// The count here is the combined total of noted addresses and apartments.
			if (territoryHasAddressNotesCount > 0)
				TerritoryHasAddressNotesDisplay = context.ProgramUI.TerritoryAddresses + StringResolver.GetString(-280913476) + context.ProgramUI.NotesFromPublisher + StringResolver.GetString(-280916254) + territoryHasAddressNotesCount.ToString();
			else
				NoTerritoryHasAddressNotesDisplay = context.ProgramUI.NoTerritoryAddressNotesFromPublishers;
		}

		/// <summary>
		/// Counts literature requests by status code and sets two summary strings. Each summary
		/// always gets either a count text or a "none" text.
		/// </summary>
		private void UpdateLiteratureStatus()
		{
			LiteratureRequestedDisplay = LiteratureWaitingToDeliverDisplay = string.Empty;

			LiteratureRequestedCount = LiteratureWaitingToDeliverCount = 0;

			// Status 0 counts toward `LiteratureRequestedCount` and status 1 toward
			// `LiteratureWaitingToDeliverCount`. Requests with any other status are in neither
			// count.
			LiteratureRequestedCount = context.LiteratureRequestsList.Count(a => a.Status == 0);

			LiteratureWaitingToDeliverCount = context.LiteratureRequestsList.Count(a => a.Status == 1);

			// With a count above zero, the text is the label, the resolved string, then the count;
			// with zero, the program's "no requests" label is used.
			if (LiteratureRequestedCount > 0)
				LiteratureRequestedDisplay = context.ProgramUI.LiteratureRequestsWaitingToBeOrdered + StringResolver.GetString(-280916254) + LiteratureRequestedCount.ToString();
			else
				LiteratureRequestedDisplay = context.ProgramUI.NoLiteratureRequestsWaitingToBeOrdered;

			if (LiteratureWaitingToDeliverCount > 0)
				LiteratureWaitingToDeliverDisplay = context.ProgramUI.LiteratureRequestsWaitingToBeDelivered + StringResolver.GetString(-280916254) + LiteratureWaitingToDeliverCount.ToString();
			else
				LiteratureWaitingToDeliverDisplay = context.ProgramUI.NoLiteratureRequestsWaitingToBeDelivered;
		}

		/// <summary>
		/// Lists active people in the user's own field service group who have missing reports. Up
		/// to six of them get slots; each slot holds a selection record and a text showing up to
		/// three missing dates. A final line gives the total number of missing reports.
		/// </summary>
		private void UpdateFieldServiceGroupMissingReports()
		{
			FieldServiceGroupMissingReportPerson1 = FieldServiceGroupMissingReportPerson2 = FieldServiceGroupMissingReportPerson3 = FieldServiceGroupMissingReportPerson4 = FieldServiceGroupMissingReportPerson5 = FieldServiceGroupMissingReportPerson6 = null;

			FieldServiceGroupMissingReportPerson1Display = FieldServiceGroupMissingReportPerson2Display = FieldServiceGroupMissingReportPerson3Display = FieldServiceGroupMissingReportPerson4Display = FieldServiceGroupMissingReportPerson5Display = FieldServiceGroupMissingReportPerson6Display = string.Empty;

			FieldServiceGroupMissingReportsDisplay = string.Empty;

			var missingPublishersCount = 0;

			var missingPublishersPersonCount = 0;

			// The first day of the current month at midnight. A current time of 15:30 on the 17th
			// gives the 1st at 00:00. This is the reference date passed to `GetMissingReports` for
			// every person.
			var monthDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

			// Only people in `PersonsListActive` whose group ID equals `MyPerson`'s are checked.
			// The user's own entry is included if it is in that list.
			foreach (var person in context.PersonsListActive.Where(a => a.FieldServiceGroupID == context.MyPerson.FieldServiceGroupID))
			{
				var missingPublishers = GetMissingReports(person, monthDate);

				// Two counters: this one adds up every missing report across all people for the
				// final line. `missingPublishersPersonCount` counts people and picks their slot.
				missingPublishersCount += missingPublishers.Count;

				if (missingPublishers.Count > 0)
				{
					missingPublishersPersonCount++;

					// Each person's text starts with their display name followed by the resolved
					// string.
					var missingPublishersList = person.DisplayName + StringResolver.GetString(-280913476);

					// At most the first three missing dates are listed, in the order returned.
					// Each is formatted with a resolved format string in the invariant culture and
					// followed by the resolved string.
					foreach (var item in missingPublishers.Take(3))
						missingPublishersList += item.Date.ToString(StringResolver.GetString(-280911684), System.Globalization.CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476);

					// Trailing spaces and commas are trimmed from the end of the built text before
					// the closing string is added.
					missingPublishersList = missingPublishersList.TrimEnd([' ', ',']);

					// A person with more than three missing reports gets one closing string,
					// marking that not all dates are shown. Three or fewer get the other.
					if (missingPublishers.Count > 3)
						missingPublishersList += StringResolver.GetString(-280664947);
					else
						missingPublishersList += StringResolver.GetString(-280816886);

					// This uses the same six-slot scheme, counted per person. `First()` cannot
					// throw here because the enclosing check guarantees at least one missing
					// report.
					if (missingPublishersPersonCount == 1)
					{
						// The selection keeps the person's ID and the date of the first missing
						// report in the returned order.
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson1 = selection;
						FieldServiceGroupMissingReportPerson1Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 2)
					{
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson2 = selection;
						FieldServiceGroupMissingReportPerson2Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 3)
					{
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson3 = selection;
						FieldServiceGroupMissingReportPerson3Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 4)
					{
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson4 = selection;
						FieldServiceGroupMissingReportPerson4Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 5)
					{
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson5 = selection;
						FieldServiceGroupMissingReportPerson5Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 6)
					{
						var selection = new MissingReportPerson { ReportMissingPerson = person.ID, ReportMissingDate = missingPublishers.First().Date };
						FieldServiceGroupMissingReportPerson6 = selection;
						FieldServiceGroupMissingReportPerson6Display = missingPublishersList;
					}
					else if (missingPublishersPersonCount == 7)
						FieldServiceGroupMissingReportPerson6Display += StringResolver.GetString(-280816346);
				}
			}

			// This summary is always set, even when the total is 0. It is the count, `SPACECHAR`,
			// then the missing-reports label.
			FieldServiceGroupMissingReportsDisplay = missingPublishersCount.ToString() + context.ProgramUI.SPACECHAR + context.ProgramUI.MissingReports;
		}
	}
}
