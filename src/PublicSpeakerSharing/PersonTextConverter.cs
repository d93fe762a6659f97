/*
 * Builds display text by passing a congregation view model, a date and a person to
 * HelperMethods.GetPublicTalkOutlineAvailability and returning the text half of its result.
 */
using System;
using System.Windows.Data;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    public sealed class PersonTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Extract values
                var result = string.Empty;
                // A null or wrongly typed value in any of the first three slots yields an empty
                // string. Fewer than three values throws, and the catch also returns an empty
                // string.
                if (values[0] != null && values[1] != null
                    && values[0] is CongregationDataViewModel
                    && values[1] is DateTime
                    && values[2] is Person)
                {
                    var evt = (CongregationDataViewModel)values[0];
                    var date = (DateTime)values[1];
                    var cAssn = (Person)values[2];

                    // Only Item2 of the returned pair is used.
                    var estimatedTimes = HelperMethods.GetPublicTalkOutlineAvailability(evt, date, cAssn, false);
                    result = estimatedTimes.Item2;
                }

                return result;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Binding is one-way: pushing a value back throws NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
