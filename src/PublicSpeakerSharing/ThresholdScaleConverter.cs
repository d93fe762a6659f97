/*
 * Scales a base size by a numeric level: a level of 500 or more keeps the full size, 400 to 499
 * gets 80 percent, and anything lower gets 70 percent.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed class ThresholdScaleConverter : System.Windows.Data.IMultiValueConverter {
        
        public ThresholdScaleConverter() {
        }
        
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if ((((values == null) 
                        || ((2 > values.Length) 
                        || ((null == values[0]) || (null == values[1]) || (values[0] == System.Windows.DependencyProperty.UnsetValue) || (values[1] == System.Windows.DependencyProperty.UnsetValue)))))) {
                // Fewer than two values, or a null or unset one, give a fixed 24.0.
                return 24.0;
            }
            // Both values are converted with the invariant culture, so numeric strings must use
            // that format.
            double baseSize = System.Convert.ToDouble(values[0], System.Globalization.CultureInfo.InvariantCulture);
            int level = System.Convert.ToInt32(values[1], System.Globalization.CultureInfo.InvariantCulture);
            // Example: a base of 20 with level 450 gives 16; with level 300 it gives 14.
            if ((level >= 500)) {
                return baseSize;
            }
            else if ((level >= 400)) {
                return (baseSize * 0.8);
            }
            else {
                return (baseSize * 0.7);
            }
        }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
