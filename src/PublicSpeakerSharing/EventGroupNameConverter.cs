/*
 * Turns an event and the congregation view model into the display name of the event's group, or
 * the view model's Everyone text when no group ID is set. ConvertBack throws, so the binding only
 * flows from source to target.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class EventGroupNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects the event first and the CongregationDataViewModel second. Otherwise it returns an empty
        /// string.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is CongregationEvent && values[1] is CongregationDataViewModel)
            {
                CongregationEvent congregationEvent = (CongregationEvent)values[0];
                CongregationDataViewModel program = (CongregationDataViewModel)values[1];

                // Group IDs are checked in a fixed order: language, then field service, then
                // other. The first ID above zero wins, so an event with LanguageGroupID 0 and
                // FieldServiceGroupID 3 returns GetFieldServiceGroupName(3). The language group is
                // looked up through GetOtherGroupName, the same call used for OtherGroupID.
                if (congregationEvent.LanguageGroupID > 0)
                {
                    return program.GetOtherGroupName(congregationEvent.LanguageGroupID);
                }
                else if (congregationEvent.FieldServiceGroupID > 0)
                {
                    return program.GetFieldServiceGroupName(congregationEvent.FieldServiceGroupID);
                }
                else if (congregationEvent.OtherGroupID > 0)
                {
                    return program.GetOtherGroupName(congregationEvent.OtherGroupID);
                }
                else
                {
                    return program.ProgramUI.Everyone;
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
