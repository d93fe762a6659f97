/*
 * Multi-binding converter that maps a territory category ID to that category's Color from the view
 * model, falling back to a black brush for one-way bindings.
 */
using NWS_Desktop.Models;
using System;
using System.Windows.Data;
using System.Linq;

namespace PublicSpeakerSharing {
    /// multi value converter helps account for multiple variables that affect the result
    /// single value converter only accounts for one variable
    public sealed class TerritoryColorConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            // Any non-int ID, including an unset binding value, shows black.
            if (!(values[0] is int))
                return System.Windows.Media.Brushes.Black;
            if (!(values[1] is CongregationDataViewModel))
                return System.Windows.Media.Brushes.Black;

            try {
                int ID = (int)values[0];
                CongregationDataViewModel obj = (CongregationDataViewModel)values[1];
                // The first category with a matching ID wins; an ID with no category falls through
                // to black at the end.
                var category = obj.TerritoryCategories.FirstOrDefault(x => x.ID == ID);
                if (category != null) {
                    return category.Color;
                }
            } catch (Exception) {
                return System.Windows.Media.Brushes.Black;
            }
            return System.Windows.Media.Brushes.Black;
        }

        public object[] ConvertBack(object value, Type[] targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
