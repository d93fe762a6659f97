/*
 * Turns a person ID into a display name. Given an int and the view model, it returns the
 * FullNameReverseComma of a matching person, or an empty string when the types don't match or no
 * one matches.
 */
using NWS_Desktop.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class PersonNameConverter : IMultiValueConverter
    {
        public PersonNameConverter() { }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                CongregationDataViewModel App = (CongregationDataViewModel)values[1];
                int PIID = ((int)values[0]);
                // This is a linear search on each conversion, and when several persons match the
                // ID, the first in list order wins.
                Person person = App.PersonsListHere.FirstOrDefault(u => u.MatchesPersonIDOrID(PIID));
                if (person != null) return person.FullNameReverseComma;
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
