/*
 * Multi-value converter that counts how many items in a bound collection of AppDataToReceive have
 * a given AppDataToReceiveTypes value, returning the count as text.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class ReceiveTypeCountConverter : IMultiValueConverter
    {
        public ReceiveTypeCountConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than these types, such as an unset value during loading, yields an
            // empty string rather than a count.
            if (values[0] is AppDataToReceiveTypes && values[1] is ObservableCollection<AppDataToReceive>)
            {
                var receiveType = (AppDataToReceiveTypes)values[0];
                var items = (ObservableCollection<AppDataToReceive>)values[1];
                
                // The whole collection is scanned on each conversion; for example, three matching
                // items out of five give "3", and no matches give "0".
                return items.Where(x => x.Type == receiveType).Count().ToString();
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
