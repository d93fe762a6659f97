/*
 * Turns a field service location ID plus congregation data from a multi-binding into that
 * location's display name. It returns an empty string when the inputs have other types, when no
 * location has the ID, or when the name is null.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed class FieldServiceLocationNameConverter : System.Windows.Data.IMultiValueConverter {
        
        public FieldServiceLocationNameConverter() {
        }
        
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (((values[0] is int) 
                        && (values[1] is CongregationDataViewModel))) {
                // The matcher object carries the ID into the predicate used by FirstOrDefault, so
                // the first location with that ID wins.
                FieldServiceLocationNameConverter.LocationMatcher matcher = new FieldServiceLocationNameConverter.LocationMatcher();
                matcher.LocationId = ((int)(values[0]));
                CongregationDataViewModel congregationData = ((CongregationDataViewModel)(values[1]));
                return System.Linq.Enumerable.FirstOrDefault<NWS_Desktop.Models.FieldServiceLocation>(congregationData.FieldServiceLocationsList, new System.Func<NWS_Desktop.Models.FieldServiceLocation, bool>(matcher.Matches))?.Name ?? string.Empty;
            }
            return string.Empty;
        }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
        
        /// <summary>
        /// Holds the ID to compare against; it must be set before Matches is used.
        /// </summary>
        private sealed class LocationMatcher {
            public int LocationId;
            
            public LocationMatcher() {
            }
            
            internal bool Matches(NWS_Desktop.Models.FieldServiceLocation location) {
                return (location.ID == this.LocationId);
            }
        }
    }
}
