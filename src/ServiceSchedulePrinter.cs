/*
 * Exposes one public operation, PrintWeeklyOverview, which hands its arguments to
 * WeeklyOverviewPrinter and converts the printer's result into person IDs. The other nested
 * classes hold predicates and key selectors. Each keeps in public fields the day, week, template
 * or assignment it compares against, so its methods can be passed directly to LINQ Where, First or
 * OrderBy. Filters that need the language group or the congregation reach them through the Scope,
 * Filters and Owner links. Those links, and the fields the predicates read, must be set before any
 * predicate runs, or a null reference is thrown.
 */
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

internal sealed class ServiceSchedulePrinter
{
	private readonly CongregationDataViewModel viewModel;

	private Spire.Doc.Document wordDocument;

	private List<int> selectedIDs;

	/// <summary>
	/// Read by the language-group predicates through Owner. It must be set before those predicates
	/// run, because a null group makes them throw.
	/// </summary>
	private NWS_Desktop.Models.OtherGroup languageGroup;

	public ServiceSchedulePrinter(CongregationDataViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	/// <summary>
	/// Returns the printer's success flag together with the person IDs that ToPersonIDs derives
	/// from the printer's output. The cast to NameFormats goes by underlying value, so both enums
	/// need matching numbering.
	/// </summary>
	public (bool, List<int>) PrintWeeklyOverview(NWS_Desktop.Models.OtherGroup selectedLanguageGroup, List<ServiceWeek> weeks, bool includeFieldService, bool includeAddresses, NameFormat nameFormat, ReportTemplate template, string outputPath, ExportFormat format)
	{
		return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.Congregation.WeeklyOverviewPrinter(viewModel).SaveSchedule(selectedLanguageGroup, weeks, includeFieldService, includeAddresses, (NameFormats)nameFormat, template, outputPath, format));
	}

	/// <summary>
	/// Context for one template and one week: the template to match and the week's dates. The Owner
	/// link gives nested filters access to the printer's state.
	/// </summary>
	private sealed class ScheduleFilters
	{
		public ServiceSchedulePrinter Owner;

		public TemplateFile Template;

		public List<CalendarDateItem> WeekDates;

		public Func<TemplateFile, Boolean> MatchesTemplateSingle;

		public Func<TemplateFile, Boolean> MatchesTemplateMultiple;

		public Func<NWS_Desktop.Models.Duty, Boolean> GardenCare1U1Filter;

		public Func<NWS_Desktop.Models.Duty, Boolean> GardenCare1U2Filter;

		public Func<NWS_Desktop.Models.Duty, Boolean> GardenCare2U1Filter;

		public Func<NWS_Desktop.Models.Duty, Boolean> GardenCare2U2Filter;

		/// <summary>
		/// A template matches on Type and Name, and Multiple tells single-page (1) and double (2)
		/// variants apart.
		/// </summary>
		internal Boolean MatchesTemplateMultipleTwo(TemplateFile template)
		{
			return template.Type == Template.Type && template.Name == Template.Name && template.Multiple == 2;
		}

		internal Boolean MatchesTemplateSingleOne(TemplateFile template)
		{
			return template.Type == Template.Type && template.Name == Template.Name && template.Multiple == 1;
		}

		/// <summary>
		/// Compares against day 1 of the month that contains the first week date. A first date on
		/// day 17 of a month matches duties dated day 1 of that month. An empty WeekDates makes
		/// First throw.
		/// </summary>
		internal Boolean IsGardenCare1U1OnWeekStart(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == new DateTime(WeekDates.First().Date.Year, WeekDates.First().Date.Month, 1) && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1;
		}

		internal Boolean IsGardenCare1U2OnWeekStart(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == new DateTime(WeekDates.First().Date.Year, WeekDates.First().Date.Month, 1) && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2;
		}

		internal Boolean IsGardenCare2U1OnWeekStart(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == new DateTime(WeekDates.First().Date.Year, WeekDates.First().Date.Month, 1) && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1;
		}

		internal Boolean IsGardenCare2U2OnWeekStart(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == new DateTime(WeekDates.First().Date.Year, WeekDates.First().Date.Month, 1) && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2;
		}
	}

	/// <summary>
	/// Predicates grouped by the day they compare against. Duty filters use DutyDay, cleaning
	/// filters use CleaningDay, and assignment and schedule filters use ScheduleDay. Scope supplies
	/// the language group and congregation.
	/// </summary>
	private sealed class DutyAndAssignmentFilters
	{
		public DateTime DutyDay;

		public DateTime CleaningDay;

		public DateTime ScheduleDay;

		public NWS_Desktop.Models.Assignment CurrentAssignment;

		public WeekFilters Scope;

		/// <summary>
		/// A duty matches only when its type matches, its calendar day equals DutyDay, UserID is
		/// positive and it is assigned to a person. A matching duty with UserID 0 is rejected.
		/// </summary>
		internal Boolean IsDuty1P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty1P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty1P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty1P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty2P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty2P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty2P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty2P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty3P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty3P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty3P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty3P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty4P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty4P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty4P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty4P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		/// <summary>
		/// Duty4 is the only family here with third and fourth slot predicates; every other family
		/// has P1 and P2 only.
		/// </summary>
		internal Boolean IsDuty4P3(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty4P3)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty4P4(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty4P4)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty5P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty5P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty5P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty5P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty6P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty6P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty6P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty6P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty7P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty7P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty7P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty7P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty8P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty8P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty8P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty8P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty9P1(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty9P1)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		internal Boolean IsDuty9P2(NWS_Desktop.Models.Duty duty)
		{
			if (duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.Duty9P2)
			{
				if (duty.Date.Date == this.DutyDay.Date && duty.UserID > 0)
				{
					return duty.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Person;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the Duty predicates, the cleaning filters check only the day and the type.
		/// Entries assigned to no one, or to something other than a person, still match.
		/// </summary>
		internal Boolean IsCleaningType1U1(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType1U1;
		}

		internal Boolean IsCleaningType1U2(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType1U2;
		}

		internal Boolean IsCleaningType2U1(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType2U1;
		}

		internal Boolean IsCleaningType2U2(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType2U2;
		}

		internal Boolean IsCleaningType3U1(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType3U1;
		}

		internal Boolean IsCleaningType3U2(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType3U2;
		}

		internal Boolean IsCleaningType4U1(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType4U1;
		}

		internal Boolean IsCleaningType4U2(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.CleaningDay.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.CleaningType4U2;
		}

		/// <summary>
		/// Matches local public talks on ScheduleDay for the owner's language group. The ID
		/// comparison needs Scope, Scope.Filters, Owner and languageGroup to be non-null.
		/// </summary>
		internal Boolean IsLanguageGroupMeeting(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.LocalPublicTalk)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		internal Boolean IsChairmanOnDay(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.Chairman)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		internal Boolean IsWatchtowerReaderOnDay(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.WatchtowerReader)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		internal Boolean IsHospitalityOnDay(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.Hospitality)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		internal Boolean IsCustomWeekend1OnDay(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.CustomWeekend1)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		internal Boolean IsCustomWeekend2OnDay(NWS_Desktop.Models.Assignment assignment)
		{
			if (assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.CustomWeekend2)
			{
				if (assignment.Date.Date == this.ScheduleDay.Date)
				{
					return assignment.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
				}
			}
			return false;
		}

		/// <summary>
		/// A weekend schedule matches by calendar day and language group, with no type check.
		/// </summary>
		internal Boolean IsWeekendMeetingOnDay(NWS_Desktop.Models.WeekendMeetingSchedule schedule)
		{
			return schedule.Date.Date == this.ScheduleDay.Date && schedule.LanguageGroupID == this.Scope.Filters.Owner.languageGroup.ID;
		}

		/// <summary>
		/// Matches an outline by number, so CurrentAssignment must be set before this predicate is
		/// used.
		/// </summary>
		internal Boolean IsCurrentOutline(NWS_Desktop.Models.Outline outline)
		{
			return outline.Number == this.CurrentAssignment.OutlineNumber;
		}

		internal Boolean IsAwayPublicTalkOnDay(NWS_Desktop.Models.Assignment assignment)
		{
			// An away talk matches on ScheduleDay unless its outgoing congregation is this
			// congregation. No language-group check applies here.
			return assignment.Date.Date == this.ScheduleDay.Date && assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.AwayPublicTalk && assignment.OutgoingTalkCongregationID != this.Scope.Filters.Owner.viewModel.Congregation.ID;
		}
	}

	/// <summary>
	/// Instance methods serve as sort keys and filters.
	/// </summary>
	[Serializable]
	private sealed class DateSelectors
	{
		public static Func<CalendarDateItem, DateTime> WeekDateSelector;

		public static Func<NWS_Desktop.Models.CongregationEvent, Boolean> MeetingDayChangeFilter;

		public static Func<AssignmentRecord, DateTime> ScheduleDateSelector;

		public static readonly DateSelectors Instance = new DateSelectors();

		internal DateTime GetWeekDate(CalendarDateItem item)
		{
			return item.Date;
		}

		internal Boolean IsMeetingDayChange(NWS_Desktop.Models.CongregationEvent congregationEvent)
		{
			return congregationEvent.Type == NWS_Desktop.UI_Objects.Enums.EventTypes.MeetingDayChange;
		}

		/// <summary>
		/// Sorting by this key orders records by modification time, not by their scheduled Date.
		/// </summary>
		internal DateTime GetScheduleDate(AssignmentRecord record)
		{
			return record.ModifiedDate;
		}
	}

	/// <summary>
	/// Holds one week through its start date. The predicates compare record, duty and schedule
	/// dates to Week.Date or to fixed offsets from it.
	/// </summary>
	private sealed class WeekFilters
	{
		public CalendarDateItem Week;

		public ScheduleFilters Filters;

		public Func<AssignmentRecord, Boolean> InWeekFilter;

		internal Boolean IsCLMScheduleOnWeekDay(NWS_Desktop.Models.CLMSchedule schedule)
		{
			return schedule.Date.Date == this.Week.Date.Date && schedule.LanguageGroupID == this.Filters.Owner.languageGroup.ID;
		}

		/// <summary>
		/// These match duties on the week's start day itself. The ScheduleFilters versions match
		/// day 1 of the month instead.
		/// </summary>
		internal Boolean IsGardenCare1U1OnDay(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.Week.Date.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U1;
		}

		internal Boolean IsGardenCare1U2OnDay(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.Week.Date.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType1U2;
		}

		internal Boolean IsGardenCare2U1OnDay(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.Week.Date.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U1;
		}

		internal Boolean IsGardenCare2U2OnDay(NWS_Desktop.Models.Duty duty)
		{
			return duty.Date.Date == this.Week.Date.Date && duty.Type == NWS_Desktop.UI_Objects.Enums.DutyTypes.GardenCareType2U2;
		}

		/// <summary>
		/// Inclusive seven-day window from Week.Date to six days later, with time ignored. For a
		/// week starting on day 1, records dated day 1 through day 7 match, including day 7 at
		/// 23:59, and day 8 does not.
		/// </summary>
		internal Boolean IsInWeek(AssignmentRecord record)
		{
			DateTime date;
			date = record.Date;
			if (date.Date >= this.Week.Date.Date)
			{
				date = record.Date;
				DateTime recordDay = date.Date;
				date = this.Week.Date;
				date = date.AddDays(6.0);
				return recordDay <= date.Date;
			}
			return false;
		}
		
		internal Boolean IsWeekStart(AssignmentRecord record)
		{
			// Compares against the calendar day of Week.Date, with the time ignored on both
			// sides.
			return record.Date.Date == this.Week.Date.Date;
		}

		/// <summary>
		/// IsWeekStart and these six offset checks cover days 0 through 6. Each record that
		/// IsInWeek accepts therefore matches exactly one of the seven.
		/// </summary>
		internal Boolean IsSecondDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(1.0);
			return date == target.Date;
		}

		internal Boolean IsThirdDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(2.0);
			return date == target.Date;
		}

		internal Boolean IsFourthDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(3.0);
			return date == target.Date;
		}

		internal Boolean IsFifthDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(4.0);
			return date == target.Date;
		}

		internal Boolean IsSixthDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(5.0);
			return date == target.Date;
		}

		/// <summary>
		/// The offset of 6 is also the last day IsInWeek accepts.
		/// </summary>
		internal Boolean IsSeventhDay(AssignmentRecord record)
		{
			DateTime target;
			target = record.Date;
			DateTime date = target.Date;
			target = this.Week.Date;
			target = target.AddDays(6.0);
			return date == target.Date;
		}
	}
}
