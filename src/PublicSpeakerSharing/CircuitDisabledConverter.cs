/*
 * Decides whether a circuit is disabled, for a WPF multi-binding. The circuit ID is looked up in
 * the view model's CircuitsListWithNone. Only a found circuit with Disabled set yields true.
 */
using System;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    public sealed class CircuitDisabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Wrong value types, or an ID matching no circuit, fall through to false. ConvertBack
            // throws, so the binding must be one-way.
            if (values[0] is string circuitId
                && values[1] is CongregationDataViewModel dataViewModel)
            {
                Circuit circuit = dataViewModel.CircuitsListWithNone.FirstOrDefault(c => c.ID == circuitId);
                return circuit != null && circuit.Disabled;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
