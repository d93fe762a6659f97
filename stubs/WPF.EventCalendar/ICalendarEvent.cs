// Stand-in for the WPF.EventCalendar library: an event item a calendar shows.
using System;

namespace WPF.EventCalendar
{
    public interface ICalendarEvent
    {
        DateTime? DateFrom { get; set; }
        DateTime? DateTo { get; set; }
        string Label { get; set; }
    }
}
