/*
 * Turns an int and a CongregationDataViewModel into a month name via UI.MonthNames. Only positive
 * values are used as the index; for example, 3 returns MonthNames[3].
 */
using System;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class MonthNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is int outreachDayHomeId
                && values[1] is CongregationDataViewModel programVM)
            {
                // Zero, negative values or wrong value types return an empty string. ConvertBack
                // throws.
                if (outreachDayHomeId > 0)
                    return programVM.UI.MonthNames[outreachDayHomeId]; // return the month's name
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
