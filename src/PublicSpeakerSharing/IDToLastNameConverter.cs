/*
 * Multi-value converter that looks up a number in the congregation data's PersonsListHere, taking
 * the first person whose MatchesPersonIDOrID accepts it, and returns that person's last name, or
 * an empty string when nothing matches.
 */
using System;
using System.Windows.Data;
using System.Linq;
using System.Globalization;

namespace PublicSpeakerSharing
{
    public sealed class IDToLastNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Indexes 0 and 1 are read without a length check, so the binding must supply at least
            // two values.
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                var personIdOrObjectID = (int)values[0];
                var congregationData = (CongregationDataViewModel)values[1];

                var personFound = congregationData.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(personIdOrObjectID));
                if (personFound != null)
                {
                    return personFound.LastName;
                }
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
