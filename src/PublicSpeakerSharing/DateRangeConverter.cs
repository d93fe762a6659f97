/*
 * Builds display text for a date range from three bound values: a nullable start date, a nullable
 * end date and a format string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Multi Converter for the StartDate and EndDate controls. Handles formatting the date based on the values of each.
    /// </summary>
    public sealed class DateRangeConverter : IMultiValueConverter
    {
        public object Convert(object[] aValues, System.Type aTargetType, object aParameter, System.Globalization.CultureInfo aCulture)
        {
            // The third value must be the format string; anything else yields empty text.
            if (aValues[2] is string)
            {
                DateTime? startDate = (DateTime?)aValues[0];
                DateTime? endDate = (DateTime?)aValues[1];
                string format = (string)aValues[2];
                if (startDate == null)
                    return string.Empty;

                // Both dates appear only when the end date is set and differs from the start, e.g.
                // "start - end"; an end date equal to the start shows one date.
                return endDate != null && startDate != endDate ? ((DateTime)startDate).ToString(format) + " - " + ((DateTime)endDate).ToString(format) : ((DateTime)startDate).ToString(format);
            }
            else
                return string.Empty;
        }

        public object[] ConvertBack(object aValue, System.Type[] aTargetType, object aParameter, System.Globalization.CultureInfo aCulture)
        {
            // Text cannot be turned back into dates, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
