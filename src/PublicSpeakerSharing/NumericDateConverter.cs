/*
 * One-way converter that reads a long as a date in a fixed exact format under the invariant
 * culture and shows it in another format; ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class NumericDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is long number)
            {
                // Only values above 10000000 are parsed; non-long, smaller or unparseable values
                // give an empty string.
                if (number > 10000000)
                {
                    if (DateTime.TryParseExact(number.ToString(), StringResolver.GetString(-280758861), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    {
                        return date.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture);
                    }
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
