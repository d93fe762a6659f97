/*
 * Two one-way WPF binding converters. One joins two DateTime values into a range string, using a
 * format given as the third binding value and a separator from StringResolver. The other gives
 * true for any value whose text parses as a positive integer. Converting back throws.
 */
using System;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class DateRangeConverter2 : IMultiValueConverter
    {
        public object Convert(object[] values, Type t, object p, System.Globalization.CultureInfo c)
        {
            // The binding must supply at least three values. The third one is the format string.
            if (values[0] is DateTime && values[1] is DateTime)
            {
                var dt1 = (DateTime)values[0];
                var dt2 = (DateTime)values[1];
                string dateTimeFormat = values[2] as string;

                // Without a string format the result is empty, just as when either date is not a
                // DateTime.
                if (dateTimeFormat != null)
                {
                    return dt1.ToString(dateTimeFormat) + StringResolver.GetString(-280916328) + dt2.ToString(dateTimeFormat); 
                }
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] t, object p, System.Globalization.CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }
    public sealed class PositiveIntConverter : IValueConverter
    {
        public object Convert(object value, Type t, object p, System.Globalization.CultureInfo c)
        {
            int count;
            // A failed parse of null, "abc" or "2.5" leaves count at 0, so the result is false.
            // Parsing "3" yields true.
            int.TryParse(value?.ToString(), out count);
            return count > 0;
        }

        public object ConvertBack(object value, Type t, object p, System.Globalization.CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }
}
