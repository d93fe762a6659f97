/*
 * Picks the string at a given index from a list of strings, returning an empty string when the
 * inputs are of other types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing {
    public class ListItemConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values[0] is int && values[1] is List<string>) {
                var selectedLocalNeedID = (int)values[0];
                var reasonList = (List<string>)values[1];

                // An index outside the list, such as 2 or -1 on a two-item list, gives null here
                // and so an empty string.
                var localNeed = reasonList.ElementAtOrDefault(selectedLocalNeedID);

                return localNeed ?? string.Empty;
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
