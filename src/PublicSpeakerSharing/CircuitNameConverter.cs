/*
 * Maps a circuit ID string from a multi-binding to that circuit's name. The type of the second
 * bound value picks the list to search: the current session's Circuits for a
 * PublicSpeakerSharingViewModel2, or CircuitsListWithNone for a CongregationDataViewModel. A small
 * filter object holds the ID so its match methods can serve as FirstOrDefault predicates. An ID
 * with no matching circuit, or inputs of other types, give an empty string.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NWS_Desktop.Models;
using NWS_Desktop.ViewModels;

#endregion

namespace PublicSpeakerSharing;

public sealed class CircuitNameConverter : IMultiValueConverter
{
    public CircuitNameConverter()
    {
    }
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        CircuitIdFilter filter = new CircuitIdFilter();
        object value = values[0];
        filter.PrimaryCircuitId = (value as string);
        if (filter.PrimaryCircuitId != null)
        {
            PublicSpeakerSharingViewModel2 sharingViewModel = values[1] as PublicSpeakerSharingViewModel2;
            if (sharingViewModel != null)
            {
                var brilevioWard = MainWindow.CongregationDataForCurrentSession.Circuits.FirstOrDefault(new Func<Circuit, bool>(filter.MatchesPrimaryCircuit));
                return brilevioWard?.Name ?? string.Empty;
            }
        }

        // Reached only when the first value is not a string or the second is not a
        // PublicSpeakerSharingViewModel2, since a successful first lookup has already returned.
        value = values[0];
        filter.FallbackCircuitId = (value as string);
        if (filter.FallbackCircuitId != null)
        {
            CongregationDataViewModel congregationData = values[1] as CongregationDataViewModel;
            if ((object)congregationData != null)
            {
                Circuit circuit = congregationData.CircuitsListWithNone.FirstOrDefault(new Func<Circuit, bool>(filter.MatchesFallbackCircuit));
                if ((object)circuit == null)
                {
                    return string.Empty;
                }

                return circuit.Name;
            }
        }

        return string.Empty;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    /// <summary>
    /// The == string comparisons are ordinal and case-sensitive, so an ID of "c1" does not match a
    /// circuit whose ID is "C1".
    /// </summary>
    private sealed class CircuitIdFilter
    {
        public string PrimaryCircuitId;
        public string FallbackCircuitId;

        public CircuitIdFilter()
        {
        }
        internal bool MatchesPrimaryCircuit(Circuit circuit)
        {
            return circuit.ID == PrimaryCircuitId;
        }
        internal bool MatchesFallbackCircuit(Circuit circuit)
        {
            return circuit.ID == FallbackCircuitId;
        }
    }
}
