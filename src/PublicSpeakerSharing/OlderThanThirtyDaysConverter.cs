/*
 * Flags dates more than thirty days before today and, on the way back, returns the converter
 * parameter when a true value arrives.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing {
    public class OlderThanThirtyDaysConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is DateTime) {
                var date = (DateTime)value;

                // Times are dropped, so a date 31 days back gives 31 > 30, true, while 30 days
                // back or a future date gives false.
                return (DateTime.Now.Date - date.Date).TotalDays > 30d;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!value.Equals(true)) {
                return Binding.DoNothing;
            }

            return parameter;
        }
    }
}
