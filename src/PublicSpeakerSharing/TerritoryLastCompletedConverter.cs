/*
 * Shows a territory's status from a multi-binding of a territory and congregation data. While the
 * territory is checked out, it shows the coverage percentage with a resolved suffix. Otherwise it
 * shows the later of the recorded and historical completion dates in the short date format.
 * Missing inputs, an ID of zero or less, a negative percentage or no completion date at all give
 * an empty string.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed class TerritoryLastCompletedConverter : System.Windows.Data.IMultiValueConverter {
        
        public TerritoryLastCompletedConverter() {
        }
        
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            NWS_Desktop.Models.Territory territory = values[0] as NWS_Desktop.Models.Territory;
            if (((territory == null) 
                        || ((!(values[1] is CongregationDataViewModel) 
                        || (territory.ID <= 0))))) {
                return string.Empty;
            }
            CongregationDataViewModel congregationData = ((CongregationDataViewModel)(values[1]));
            // A current checkout date takes precedence over any completion date.
            if (congregationData.GetCurrentTerritoryCheckoutDate(territory.ID, true).HasValue) {
                int coveragePercent = NWS_Desktop.Helpers.HelperMethods.GetTerritoryCoveragePercent(congregationData, territory.ID);
                if ((coveragePercent < 0)) {
                    return string.Empty;
                }
                return (coveragePercent.ToString() + StringResolver.GetString(-280949905));
            }
            System.Nullable<System.DateTime> lastCompleted = congregationData.GetLatestTerritoryCompleteDate(territory.ID);
            System.Nullable<System.DateTime> historicalLastCompleted = territory.HistoricalLastCompleted;
            System.Nullable<System.DateTime> latestCompleted = default(System.DateTime?);
            // When both dates exist the strictly later one wins, so equal dates yield the
            // historical value; when only one exists, that one is used.
            if ((lastCompleted.HasValue && historicalLastCompleted.HasValue)) {
                latestCompleted = ((lastCompleted.Value > historicalLastCompleted.Value) ? lastCompleted : historicalLastCompleted);
            }
            else if (lastCompleted.HasValue) {
                latestCompleted = lastCompleted;
            }
            else if (historicalLastCompleted.HasValue) {
                latestCompleted = historicalLastCompleted;
            }
            if (!latestCompleted.HasValue) {
                return string.Empty;
            }
            return latestCompleted.Value.ToString(congregationData.Settings.ShortDateFormat);
        }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
