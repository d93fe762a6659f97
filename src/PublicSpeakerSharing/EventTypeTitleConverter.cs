/*
 * Multi-binding converter that turns an event type and the congregation view model into a display
 * title, letting UiLabelResolver pick the title from the congregation's ProgramUI.
 */
using System;

using System.Globalization;

namespace PublicSpeakerSharing
{
    using System;

    using System.Globalization;

    using System.Windows.Data;

    public sealed class EventTypeTitleConverter : System.Windows.Data.IMultiValueConverter
    {
        public EventTypeTitleConverter()
        {
        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The order is fixed: values[0] must be an EventTypes value and values[1] a
            // CongregationDataViewModel. Any other mix, including null or an unset binding value,
            // gives an empty string instead of an error.
            if (values[0] is NWS_Desktop.UI_Objects.Enums.EventTypes && values[1] is CongregationDataViewModel)
            {
                NWS_Desktop.UI_Objects.Enums.EventTypes eventType = (NWS_Desktop.UI_Objects.Enums.EventTypes)values[0];
                CongregationDataViewModel congregationData = (CongregationDataViewModel)values[1];
                return UiLabelResolver.GetEventTypeTitle(congregationData.ProgramUI, eventType);
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so a two-way binding fails here.
            throw new System.NotSupportedException();
        }
    }
}
