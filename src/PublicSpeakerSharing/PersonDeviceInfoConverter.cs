/*
 * Turns a person and the congregation data into one of two results, chosen by the binding's target
 * type. A collection target gets the person's devices. A text target gets a status text: negative
 * IDs give an empty string and delegates get a delegate label. Otherwise the text joins the number
 * of matched devices with the highest reported app version, or shows a not-connected label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing;

public sealed class PersonDeviceInfoConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length < 2 || values[0] is not Person person || values[1] is not CongregationDataViewModel congregationData)
        {
            return string.Empty;
        }

        // Any enumerable target except string receives the matching devices as a list. When
        // Devices is null, it receives an empty list.
        if (typeof(IEnumerable).IsAssignableFrom(targetType) && targetType != typeof(string))
        {
            return congregationData.Devices?.Where(d => person.MatchesPersonIDOrID(d.PersonID)).ToList() ?? new List<Device>();
        }

        if (person.ID < 0)
        {
            return string.Empty;
        }

        if (person.DelegateID > 0)
        {
            return congregationData.ProgramUI.DelegateText;
        }

        if (congregationData.Devices is { } devices && devices.Count() > 0)
        {
            var connected = devices
                .Where(d => person.MatchesPersonIDOrID(d.PersonID))
                .ToList();

            if (connected.Count > 0)
            {
                // Versions sort by their parsed Version value, with ties broken by text. For
                // example, "1.10" ranks above "1.9", and unparsable strings count as 0.0.
                var versions = connected
                    .Select(d => d.Version?.Trim())
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .OrderByDescending(CompareVersions)
                    .ThenByDescending(v => v);
                // If no connected device reports a non-blank version, the old-app label takes its
                // place.
                var firstVersion = versions.FirstOrDefault() ?? congregationData.ProgramUI.OldAppVersion;
                return $"{connected.Count}{congregationData.ProgramUI.ConnectedTo}{firstVersion}{StringResolver.GetString(-280914433)}";
            }
        }

        return congregationData.ProgramUI.NotConnected;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Gives a sort key for a version string, using 0.0 for anything Version.TryParse rejects.
    /// </summary>
    private static Version CompareVersions(string v)
    {
        if (!Version.TryParse(v, out var parsed))
            return new Version(0, 0);
        return parsed;
    }
}
