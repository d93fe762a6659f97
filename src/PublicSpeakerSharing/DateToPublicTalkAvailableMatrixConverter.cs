/*
 * Converts a congregation context, a date and a person into whether a public talk outline counts
 * as available, handing the check to a shared helper and returning a bool.
 */
namespace PublicSpeakerSharing {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using NWS_Desktop.Helpers;

    using NWS_Desktop.Models;
    using NWS_Desktop.UI_Objects.Enums;

    public class DateToPublicTalkAvailableMatrixConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

            try {
                // Starts as Available, so when the inputs are not a context, a date and a person
                // in that order, the converter answers true.
                var outlineAvailability = PublicTalkOutlineAvailabilityTypes.Available;
                if (values[0] is CongregationDataViewModel && values[1] is DateTime && values[2] is Person) {
                    var context = (CongregationDataViewModel)values[0];
                    var date = (DateTime)values[1];
                    var person = (Person)values[2];

                    outlineAvailability = HelperMethods.GetPublicTalkOutlineAvailability(context, date, person, false).Item1;
                }

                return (outlineAvailability == PublicTalkOutlineAvailabilityTypes.Available);
            } catch (Exception) {
            }

            // Reached only if the helper throws; the binding then gets an empty string rather than
            // a bool.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {

            throw new NotImplementedException();
        }
    }
}
