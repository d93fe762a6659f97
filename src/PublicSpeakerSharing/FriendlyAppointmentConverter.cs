/*
 * Value converter that gives true when a date falls in the current month or either of the next two
 * months, comparing only year and month; any value that is not a date gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class FriendlyAppointmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return false;

            var date = (DateTime)value;
            var date2 = new DateTime(date.Year, date.Month, 1);
            var dateInConstraint = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // Both sides are first-of-month values, so if the current month is March, any day of
            // March, April or May gives true and June gives false.
            return date2 >= dateInConstraint && date2 <= dateInConstraint.AddMonths(2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
