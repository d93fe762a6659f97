/*
 * Pairs a day of the week with a text label, and raises a property-changed notification through
 * the base class whenever either value changes.
 */
using System;

internal sealed class MeetingDayOption : MicroMvvm.ObservableObject
{
    /// <summary>
    /// Assigns through the setters, so a change notification fires only where a value differs from
    /// its default; DayOfWeek.Sunday raises none.
    /// </summary>
    public MeetingDayOption(DayOfWeek dayOfWeek, string displayName)
    {
        DayOfWeek = dayOfWeek;
        DisplayName = displayName;
    }

    private DayOfWeek _dayOfWeek;
    public DayOfWeek DayOfWeek
    {
        get => _dayOfWeek;
        set { if (_dayOfWeek != value) { _dayOfWeek = value; RaisePropertyChanged(nameof(DayOfWeek)); } }
    }

    private string _displayName;
    public string DisplayName
    {
        get => _displayName;
        set { if (_displayName != value) { _displayName = value; RaisePropertyChanged(nameof(DisplayName)); } }
    }
}
