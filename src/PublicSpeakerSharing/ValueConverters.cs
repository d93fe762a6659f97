/*
 * Two WPF multi-binding converters. One formats a due-date label with the days left, and the other
 * reports whether a person is away on a weekend schedule's date. Both expect their bound values in
 * a fixed order and fall back to empty text or false when the types don't match. Neither converts
 * back.
 */
using System;
using System.Windows.Data;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    public sealed class DueDateConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value[0] must be the due date and value[1] the view model; an unset or wrongly typed
            // binding gives empty text.
            if (value[0] is DateTime && value[1] is CongregationDataViewModel)
            {
                DateTime d = (DateTime)value[0];
                CongregationDataViewModel mw = (CongregationDataViewModel)value[1];
                // Days left are counted from now and clamped at 0, so past dates show 0; a date
                // 2.5 days ahead shows 2 because TimeSpan.Days drops the fraction. The date uses
                // the configured short date format.
                return mw.ProgramUI.DueDate + ": " + d.ToString(mw.Settings.ShortDateFormat) + " - " + Math.Max(0,(d - DateTime.Now).Days) + mw.ProgramUI.SPACECHAR + mw.ProgramUI.Days.ToLower() + StringResolver.GetString(-280914433);
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class PersonAvailabilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values must arrive as person, schedule, view model; any other order or an unset
            // binding yields false.
            if (value[0] is Person && value[1] is DisplayWeekendSchedule && value[2] is CongregationDataViewModel)
            {
                Person person = (Person)value[0];
                DisplayWeekendSchedule schedule = (DisplayWeekendSchedule)value[1];
                CongregationDataViewModel mw = (CongregationDataViewModel)value[2];
                if (person != null && schedule != null && mw != null)
                {
                    // Away status comes from IsPersonAwayOn, given the person's ID and the
                    // schedule's date.
                    return mw.IsPersonAwayOn(person.ID, schedule.Date);
                }
            }
            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
