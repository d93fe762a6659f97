/*
 * Multi-binding converter that yields true only when the first two bound values are both ints,
 * equal and not zero; any other input yields false, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class NonZeroEqualityConverter : IMultiValueConverter
    {
        public NonZeroEqualityConverter() { }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 1 && values[0] is int && values[1] is int)
            {
                int first = (int)values[0];
                int second = (int)values[1];

                // For example 3 and 3 give true, while 0 and 0 give false even though they are
                // equal.
                return (first != 0 && first == second);
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
