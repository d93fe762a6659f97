/*
 * Builds the list of day ranges shown on an event calendar from the shared congregation data:
 * dated congregation events first, then away periods of the people picked by a filter. Each filter
 * setter stores a changed value, raises notification and rebuilds the list at once. The rebuild
 * refills the same list instance, so it raises notification for that list by hand at the end.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using WPF.EventCalendar;

namespace PublicSpeakerSharing
{
    internal sealed class CalendarViewModel : ObservableObject
    {
        /// <summary>
        /// Read afresh on every rebuild and never cached here, so later changes to its lists appear
        /// only after the next rebuild.
        /// </summary>
        private readonly CongregationDataViewModel dataContext;

        /// <summary>
        /// The list is not built here, so CalendarEvents stays empty until a filter changes or
        /// RebuildCalendarEvents is called.
        /// </summary>
        public CalendarViewModel(CongregationDataViewModel initAppWindow)
        {
            dataContext = initAppWindow;
        }

        private int selectedAwayPeriodsTypeIndex;
        private int calendarHeight = 700;
        /// <summary>
        /// Both flags start true, so a rebuild with no filter changes includes both kinds of
        /// entries.
        /// </summary>
        private bool showCongregationEvents = true;
        private bool showAwayPeriods = true;

        public int CalendarHeight { get => calendarHeight; set { if (calendarHeight != value) { calendarHeight = value; RaisePropertyChanged(StringResolver.GetString(-280625436)); } } }

        public bool ShowCongregationEvents { get => showCongregationEvents; set { if (showCongregationEvents != value) { showCongregationEvents = value; RaisePropertyChanged(StringResolver.GetString(-280625421)); RebuildCalendarEvents(); } } }

        public bool ShowAwayPeriods { get => showAwayPeriods; set { if (showAwayPeriods != value) { showAwayPeriods = value; RaisePropertyChanged(StringResolver.GetString(-280625450)); RebuildCalendarEvents(); } } }

        public int SelectedCalendarAwayPeriodsToShowTypeIndex
        {
            get => selectedAwayPeriodsTypeIndex;
            set
            {
                if (selectedAwayPeriodsTypeIndex != value)
                {
                    selectedAwayPeriodsTypeIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280625620));
                    RaisePropertyChanged(StringResolver.GetString(-280625633));

                    RebuildCalendarEvents();
                }
            }
        }

        /// <summary>
        /// The int is cast without a range check; an index matching no named case falls to the
        /// final else branch of the rebuild, like All.
        /// </summary>
        public CalendarAwayPeriodsToShowTypes SelectedCalendarAwayPeriodsToShowType => (CalendarAwayPeriodsToShowTypes)SelectedCalendarAwayPeriodsToShowTypeIndex;

        /// <summary>
        /// Public field backing CalendarEvents; assigning it directly swaps the list without any
        /// change notification.
        /// </summary>
        public List<ICalendarEvent> CalendarEventItems = new List<ICalendarEvent>();

        public List<ICalendarEvent> CalendarEvents { get => CalendarEventItems; set { if (CalendarEventItems != value) { CalendarEventItems = value; RaisePropertyChanged(StringResolver.GetString(-280625597)); } } }

        public void RebuildCalendarEvents()
        {
            // Clearing keeps the same list instance, so the property setter never fires and
            // notification is raised at the end instead.
            CalendarEvents.Clear();

            if (ShowCongregationEvents)
            {
                // Events without a start date are skipped, and each group is sorted only within
                // itself, so all events come before all away periods.
                foreach (CongregationEvent congregationEvent in dataContext.CongregationEventsList.Where(a => a.StartDate.HasValue).OrderBy(a => a.StartDate))
                {
                    // With no end date the entry covers one day: a start at 18:00 with no end
                    // gives DateFrom and DateTo both equal to that day, since both ends are cut to
                    // the date.
                    DateTime endDate = congregationEvent.StartDate.Value;

                    if (congregationEvent.EndDate != null)
                    {
                        endDate = (DateTime)congregationEvent.EndDate;
                    }

                    CalendarEvents.Add(new CalendarEventItem { DateFrom = congregationEvent.StartDate.Value.Date, DateTo = endDate.Date, Label = congregationEvent.Name });
                }
            }

            if (ShowAwayPeriods)
            {
                List<Person> persons;

                if (SelectedCalendarAwayPeriodsToShowType == CalendarAwayPeriodsToShowTypes.Elders)
                {
                    persons = dataContext.PersonsListHere.Where(a => a.Privilege == Privilege.E).ToList();
                }
                else if (SelectedCalendarAwayPeriodsToShowType == CalendarAwayPeriodsToShowTypes.MS)
                {
                    persons = dataContext.PersonsListHere.Where(a => a.Privilege == Privilege.MS).ToList();
                }
                else if (SelectedCalendarAwayPeriodsToShowType == CalendarAwayPeriodsToShowTypes.Midweek)
                {
                    persons = dataContext.PersonsListHere.Where(a => a.Privilege == Privilege.E || a.Privilege == Privilege.MS).ToList();
                }
                else if (SelectedCalendarAwayPeriodsToShowType == CalendarAwayPeriodsToShowTypes.Active)
                {
                    persons = dataContext.PersonsListHere.Where(IsPioneer).ToList();
                }
                else
                {
                    // Covers All and any unmatched index: everyone whose Privilege is not No.
                    persons = dataContext.PersonsListHere.Where(a => a.Privilege != Privilege.No).ToList();
                }

                // A period is kept when any picked person matches its PersonID via
                // MatchesPersonIDOrID, so each period scans the whole picked list.
                foreach (AwayPeriod awayPeriod in dataContext.AwayPeriodsList.Where(a => persons.Any(p => p.MatchesPersonIDOrID(a.PersonID))).OrderBy(a => a.FromDate))
                {
                    // The label joins the Away text, the space character and the person's label in
                    // the Id format.
                    CalendarEvents.Add(new CalendarEventItem { DateFrom = awayPeriod.FromDate.Date, DateTo = awayPeriod.ToDate.Date, Label = dataContext.ProgramUI.Away + dataContext.ProgramUI.SPACECHAR + dataContext.GetPersonLabel(awayPeriod.PersonID, NameFormat.Id, false) });
                }
            }

            RaisePropertyChanged(StringResolver.GetString(-280625597));
        }

        /// <summary>
        /// Used by the Active filter: a person counts if their pioneer status is not None, or else
        /// if any of their publisher reports has AP set and falls in the current month and year of
        /// the local clock.
        /// </summary>
        private bool IsPioneer(Person person)
        {
            if (person.PioneerStatus != PioneerStatusTypes.None)
            {
                return true;
            }
            else
            {
                return dataContext.PublisherReportsList.Any(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date.Month == DateTime.Now.Month && r.Date.Year == DateTime.Now.Year && r.AP);
            }
        }
    }

    /// <summary>
    /// The away periods the calendar shows, in the order of ProgramUI.CalendarAwayPeriodsToShowTypes:
    /// elders, ministerial servants, appointed brothers, pioneers, all publishers.
    /// </summary>
    public enum CalendarAwayPeriodsToShowTypes
    {
        Elders,
        MS,
        Midweek,
        Active,
        All
    }
}
