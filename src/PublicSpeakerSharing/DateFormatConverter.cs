/*
 * Formats a bound DateTime with a resolved format string in a second bound CultureInfo, and
 * ignores the converter's own culture argument. Any other pair of inputs yields an empty string,
 * and converting back is not supported.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed class DateFormatConverter : System.Windows.Data.IMultiValueConverter {
        
        public DateFormatConverter() {
        }
        
        /// <summary>
        /// Expects at least two values; a date paired with anything other than a CultureInfo, such
        /// as an unset binding, gives an empty string.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (((values[0] is System.DateTime) 
                        && (values[1] is System.Globalization.CultureInfo))) {
                System.DateTime date = ((System.DateTime)(values[0]));
                System.Globalization.CultureInfo displayCulture = ((System.Globalization.CultureInfo)(values[1]));
                return date.ToString(StringResolver.GetString(-280908459), displayCulture);
            }
            return string.Empty;
        }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
