/*
 * Maps a bool to a grid row or column size: true collapses it to zero, false gives it one star
 * share of the remaining space.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed class CollapseToGridLengthConverter : System.Windows.Data.IValueConverter {
        
        public CollapseToGridLengthConverter() {
        }
        
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The value must be a bool; anything else fails the cast.
            bool collapsed = ((bool)(value));
            if (collapsed) {
                return new System.Windows.GridLength(0);
            }
            else {
                return new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            }
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
