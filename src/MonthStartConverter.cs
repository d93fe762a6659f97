/*
 * Converts a bound DateTime to the first day of its month for one-way WPF bindings; converting
 * back always throws.
 */
#nullable disable
using System;
using System.Globalization;
using System.Windows.Data;

public sealed class MonthStartConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is DateTime date)
        {
            // A time on the 17th at 14:30 becomes the 1st of the same month and year at midnight.
            return new DateTime(date.Year, date.Month, 1); // Ignores the day part
        }
        // Null or non-DateTime input makes the binding skip this update and keep the target's
        // current value.
        return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
