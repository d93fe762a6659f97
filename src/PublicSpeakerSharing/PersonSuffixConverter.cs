/*
 * Multi-value converter that shows the suffix of the person matching a bound int id. It searches
 * the PersonsListHere collection of the CongregationDataViewModel given as the second value and
 * converts one way only.
 */
using NWS_Desktop.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class PersonSuffixConverter : IMultiValueConverter
    {
        public PersonSuffixConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                int personId = (int)values[0];
                CongregationDataViewModel viewModel = (CongregationDataViewModel)values[1];
                // Takes the first person for whom MatchesPersonIDOrID accepts the id. If no person
                // matches, or either value has an unexpected type, the result is an empty string.
                Person person = viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(personId));

                if (person != null)
                {
                    return person.Suffix;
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
