/*
 * A one-way WPF multi-binding converter that turns a list of person IDs into a single line of
 * person labels. It uses the congregation data view model passed as the second binding value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    public sealed class IdListToTextConverter : IMultiValueConverter
    {
        public IdListToTextConverter()
        {
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return string.Empty;
            }
            // If either value has another type, the result is an empty string instead of an
            // exception.
            if (values[0] is List<int> ids && values[1] is CongregationDataViewModel viewModel)
            {
                if (ids == null || ids.Count == 0)
                {
                    return string.Empty;
                }
                string text = string.Empty;
                foreach (int id in ids)
                {
                    text = text + viewModel.GetPersonLabel(id, Enums.NameFormat.ElderOrMinisterialServant, false) + StringResolver.GetString(-280914452);
                }
                // `TrimEnd` strips every trailing space and comma, both from a final separator
                // made of those characters and from the end of the last label.
                return text.TrimEnd(new char[] { ' ', ',' });
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotSupportedException();
        }
    }
}
