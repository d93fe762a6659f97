/*
 * Shows the full name of the person assigned to a local need. A WPF multi-binding passes the need
 * and the congregation data, and the converter returns an empty string when no assignment exists.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class LocalNeedAssignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The need must be at index 0 and the congregation data at index 1. Other types, or no
            // assignment found, fall through to the empty string.
            if (values[0] is LocalNeed localNeed && values[1] is CongregationDataViewModel congregationData)
            {
                var assignment = congregationData.FindAssignmentForNeed(localNeed);
                if (assignment != null)
                {
                    return congregationData.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false);
                }
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
