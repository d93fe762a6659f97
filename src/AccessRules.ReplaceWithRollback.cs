/*
 * Replaces a live collection with freshly imported records and restores the earlier state if the
 * import fails. ReplaceWithRollback first records the timestamps of every related data type, then
 * swaps in an empty collection, copies non-custom email templates across and calls ImportRecords.
 * A thrown error and a non-blank message from ImportRecords both land in one catch block, which
 * puts back the original collection and the saved timestamps. DiagnosticLogHelper brackets the
 * whole replacement and is told whether it succeeded and, if not, whether the rollback was clean.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

internal static partial class AccessRules
{
    /// <summary>
    /// Returns an empty string on success, otherwise the accumulated failure text. The caller
    /// supplies assignCollection to install a collection. liveCollection is kept untouched as the
    /// rollback target while emptyCollection receives the import.
    /// </summary>
    private static string ReplaceWithRollback<T>(DataTypes dataType, CongregationDataViewModel loadedData, IReadOnlyList<Newtonsoft.Json.Linq.JToken> loadedTokens, T liveCollection, T emptyCollection, Action<T> assignCollection)
    {
        // Each territory-family type maps to its whole group of four. For example,
        // TerritoryAddress2 records and restores TerritoryAddress through TerritoryAddress3, while
        // any other type maps only to itself.
        DataTypes[] relatedDataTypes = dataType switch
        {
            DataTypes.Territory => new[] { DataTypes.Territory, DataTypes.Territory1, DataTypes.Territory2, DataTypes.Territory3 },
            DataTypes.Territory1 => new[] { DataTypes.Territory, DataTypes.Territory1, DataTypes.Territory2, DataTypes.Territory3 },
            DataTypes.Territory2 => new[] { DataTypes.Territory, DataTypes.Territory1, DataTypes.Territory2, DataTypes.Territory3 },
            DataTypes.Territory3 => new[] { DataTypes.Territory, DataTypes.Territory1, DataTypes.Territory2, DataTypes.Territory3 },
            DataTypes.TerritoryAddress => new[] { DataTypes.TerritoryAddress, DataTypes.TerritoryAddress1, DataTypes.TerritoryAddress2, DataTypes.TerritoryAddress3 },
            DataTypes.TerritoryAddress1 => new[] { DataTypes.TerritoryAddress, DataTypes.TerritoryAddress1, DataTypes.TerritoryAddress2, DataTypes.TerritoryAddress3 },
            DataTypes.TerritoryAddress2 => new[] { DataTypes.TerritoryAddress, DataTypes.TerritoryAddress1, DataTypes.TerritoryAddress2, DataTypes.TerritoryAddress3 },
            DataTypes.TerritoryAddress3 => new[] { DataTypes.TerritoryAddress, DataTypes.TerritoryAddress1, DataTypes.TerritoryAddress2, DataTypes.TerritoryAddress3 },
            DataTypes.TerritoryAddressApartment => new[] { DataTypes.TerritoryAddressApartment, DataTypes.TerritoryAddressApartment1, DataTypes.TerritoryAddressApartment2, DataTypes.TerritoryAddressApartment3 },
            DataTypes.TerritoryAddressApartment1 => new[] { DataTypes.TerritoryAddressApartment, DataTypes.TerritoryAddressApartment1, DataTypes.TerritoryAddressApartment2, DataTypes.TerritoryAddressApartment3 },
            DataTypes.TerritoryAddressApartment2 => new[] { DataTypes.TerritoryAddressApartment, DataTypes.TerritoryAddressApartment1, DataTypes.TerritoryAddressApartment2, DataTypes.TerritoryAddressApartment3 },
            DataTypes.TerritoryAddressApartment3 => new[] { DataTypes.TerritoryAddressApartment, DataTypes.TerritoryAddressApartment1, DataTypes.TerritoryAddressApartment2, DataTypes.TerritoryAddressApartment3 },
            _ => new[] { dataType }
        };

        // Captured before anything changes, so the catch block can write each type's
        // GetDataTimestamp value back through SetDataTimestamp.
        var oldCounts = relatedDataTypes.ToDictionary(relatedDataType => relatedDataType, relatedDataType => GetDataTimestamp(relatedDataType, loadedData));

        string failureMessage;
        // The using disposes the replacement handle only after CompleteSharedReplacement has
        // reported the outcome on either path.
        using (IDisposable replacement = DiagnosticLogHelper.BeginSharedReplacement(dataType, liveCollection))
        {
            try
            {
                assignCollection(emptyCollection);

                ResetSharingFlags(dataType, loadedData);

                // Applies only when the collection holds email templates: before import, the live
                // templates whose Custom flag is false are added to loadedData.EmailTemplates.
                if (liveCollection is ObservableCollection<EmailTemplate> liveTemplateCollection)
                {
                    foreach (EmailTemplate loadedTemplate in liveTemplateCollection.Where(template => !template.Custom))
                    {
                        loadedData.EmailTemplates.Add(loadedTemplate);
                    }
                }

                failureMessage = ImportRecords(dataType, loadedData, loadedTokens, false, false);

                if (!string.IsNullOrWhiteSpace(failureMessage))
                {
                    // Turning a returned failure into an exception sends it through the same
                    // rollback as a thrown error.
                    throw new InvalidOperationException(failureMessage);
                }

                DiagnosticLogHelper.CompleteSharedReplacement(replacement, true, emptyCollection);
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Interpolating the exception includes its type, message and stack trace. Any
                // rollback errors are appended below it.
                var combinedMessage = $"Failed while restoring {dataType}{Environment.NewLine}{ex}";
                // Stays true only if reassigning the collection and every timestamp restore
                // succeed.
                var rollbackClean = true;

                try
                {
                    // Wrapped separately so that a failure here still lets the timestamp restores
                    // run.
                    assignCollection(liveCollection);
                }
                catch (Exception rollbackEx)
                {
                    rollbackClean = false;
                    combinedMessage += $"{Environment.NewLine}{rollbackEx}";
                }

                foreach (var oldCount in oldCounts)
                {
                    try
                    {
                        // Each key has its own try, so one failing type does not stop the rest
                        // from being restored.
                        SetDataTimestamp(oldCount.Key, loadedData, oldCount.Value);
                    }
                    catch (Exception repopulateEx)
                    {
                        rollbackClean = false;
                        combinedMessage += $"{Environment.NewLine}{repopulateEx}";
                    }
                }

                // Passes null because no replacement collection was kept.
                DiagnosticLogHelper.CompleteSharedReplacement(replacement, false, null, rollbackClean);
                failureMessage = combinedMessage;
            }
        }

        // Reached only after the catch, since the success path already returned an empty string.
        return failureMessage;
    }
}
