/*
 * SyncDataType brings one data type in line with the shared server copy. It fetches and decrypts
 * the server package, merges it with local records, and imports the result. If the user may edit
 * that type, it then encrypts a new package to publish and builds change logs for it. Results go
 * into three dictionaries owned by the caller: the encrypted package per type, the new timestamp
 * per collection key, and the timestamp to store per type. The method also returns log text and
 * server logs. The server clock is checked twice, and data newer than that clock stops the run for
 * this type. The small static helpers build the anonymous objects handed lazily to the diagnostic
 * log, and the access helpers filter publisher reports by the user's group.
 */
using Google.Api.Gax.Grpc;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        #region Private Methods

        /// <summary>
        /// The three dictionaries are changed in place. Early returns for a failed decryption,
        /// newer server data, a record ahead of the clock, failed encryption or a failed save add
        /// nothing to them in this call. The clock check near the end and the general exception
        /// handler remove this type's entries.
        /// </summary>
        private async Task<(string, List<ServerLog>)> SyncDataType(DataTypes dataType, long fromTimestamp, long toTimestamp, bool replaceExisting, Dictionary<DataTypes, string> pathsByType, Dictionary<string, long> revisionsByKey, Dictionary<DataTypes, long> countsByType)
        {
            // The operation scope is disposed when the using block ends, so it covers every return
            // path. The range details are built only if the logger invokes the lambda.
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280771592), () => BuildRangeKey(dataType, fromTimestamp, toTimestamp), null, false, false))
            {
                string log = string.Empty;
                List<ServerLog> serverLogs = new List<ServerLog>();
                string filterText = string.Empty;
                Stopwatch.StartNew();
                // Captured before any import so that the error paths can tell whether the stored
                // timestamp was -1 at the start.
                long lastRevision = AccessRules.GetDataTimestamp(dataType, appContext);
                bool personsLoaded = appContext.SharingPersonsLoadedSuccessfully;

                // For persons the success flag is cleared first. An exception or early return
                // therefore leaves it false, and only the assignment after import can set it
                // again.
                if (dataType == DataTypes.Person)
                    appContext.SharingPersonsLoadedSuccessfully = false;

                try
                {
                    // Get encrypted data package from database
                    (string encryptedData, int shardCount) = await FetchAndCombineJsonAsync(dataType).ConfigureAwait(false);

                    // An empty server package means nothing is shared yet. Replace mode is turned
                    // off so local records are kept, and toTimestamp is raised to at least the
                    // local timestamp: for example 100 and a local 250 give 250.
                    if (string.IsNullOrWhiteSpace(encryptedData))
                    {
                        replaceExisting = false;
                        toTimestamp = Math.Max(toTimestamp, AccessRules.GetDataTimestamp(dataType, appContext));
                    }

                    JArray payload = null;

                    if (!string.IsNullOrWhiteSpace(encryptedData))
                    {
                        // The package is decrypted with pendingCongregationId. On failure the
                        // error is logged and the method returns before anything is imported or
                        // published.
                        EncryptionHelper.CryptoResult decryptedJsonAttempt = EncryptionHelper.DecryptDecompressSharedData(appContext, pendingCongregationId, encryptedData);

                        if (!decryptedJsonAttempt.IsSuccess())
                        {
                            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771618) + dataType.ToString() + StringResolver.GetString(-280916254) + decryptedJsonAttempt.GetError(), null, StringResolver.GetString(-280771592), false);
                            return (log, serverLogs);
                        }

                        payload = JArray.Parse(decryptedJsonAttempt.Value);
                        // Every document's modified value is compared with this single server
                        // reading. A missing field counts as 0 and is never skipped.
                        long serverNow = ServerTimestamp(true);

                        foreach (JToken document in payload)
                        {
                            try
                            {
                                // If reading the field throws, for example because the value is
                                // not numeric, the exception is only logged and the loop moves on
                                // to the next document.
                                JToken modifiedToken = document[StringResolver.GetString(-280920001)];
                                long modified = modifiedToken == null ? 0L : modifiedToken.Value<long>();

                                // Data written by a newer server state is left for the next run
                                if (modified > serverNow)
                                {
                                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => BuildEntry(document, serverNow), false);
                                    // One document newer than the server, such as modified 1500
                                    // against serverNow 1400, abandons the whole type for this
                                    // run, not just that document.
                                    return (log, serverLogs);
                                }
                            }
                            catch (Exception ex)
                            {
                                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771826) + dataType.ToString() + StringResolver.GetString(-280916254) + ex.ToString(), null, StringResolver.GetString(-280771592), false);
                            }
                        }
                    }

                    // In replace mode the merge starts from an empty set, so records that exist
                    // only locally are not carried over. Otherwise the merge starts from the local
                    // records by key.
                    Dictionary<string, IExpiringItem> pendingItems = replaceExisting ? new Dictionary<string, IExpiringItem>() : AccessRules.GetItemsByKey(dataType, appContext);

                    (string, List<JToken>, List<IExpiringItem>, Dictionary<string, IExpiringItem>) mergeResult = ParseAndMerge(dataType, payload, pendingItems, out Dictionary<string, JToken> jsonFieldsByName, replaceExisting);
                    filterText = mergeResult.Item1;
                    List<JToken> jsonItems = mergeResult.Item2;
                    List<IExpiringItem> items = mergeResult.Item3;
                    Dictionary<string, IExpiringItem> itemsByName = mergeResult.Item4;

                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, StringResolver.GetString(-280771721), () => BuildCountKey(dataType, jsonItems, items), false);

                    // Any non-empty filterText is treated as an error description from the merge,
                    // and the later steps branch on it.
                    if (!string.IsNullOrWhiteSpace(filterText))
                    {
                        log += filterText;
                        DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771768) + filterText, null, StringResolver.GetString(-280771592), false);
                    }

                    ServerTimestamp(false);
                    // The shard count from the fetch is stored even if the import below fails.
                    AccessRules.SetShardCount(dataType, appContext, shardCount);

                    // In replace mode with a clean merge, the first import runs in replace mode,
                    // even when there are no server items. If that import reports an error, the
                    // merge-mode import below runs as a second attempt.
                    if (replaceExisting && string.IsNullOrWhiteSpace(filterText))
                    {
                        filterText = filterText + AccessRules.ImportRecords(dataType, appContext, jsonItems, true, false);

                        if (!string.IsNullOrWhiteSpace(filterText))
                            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771768) + filterText, null, StringResolver.GetString(-280771592), false);
                    }

                    if (jsonItems.Count > 0)
                    {
                        log = log + StringResolver.GetString(-280771920) + jsonItems.Count.ToString() + Environment.NewLine;

                        // This import runs when not replacing, or when replace mode already
                        // produced an error. Its last argument is true only in the non-replace
                        // case.
                        if (!replaceExisting || !string.IsNullOrWhiteSpace(filterText))
                            filterText = filterText + AccessRules.ImportRecords(dataType, appContext, jsonItems, false, !replaceExisting);

                        // The event kind is chosen only by whether filterText is empty after both
                        // imports.
                        DiagnosticLogHelper.Write(string.IsNullOrWhiteSpace(filterText) ? DiagnosticLogHelper.LogEventKind.Imported : DiagnosticLogHelper.LogEventKind.ImportFailed, StringResolver.GetString(-280771592), () => BuildFilterKey(dataType, filterText), false);

                        if (!string.IsNullOrWhiteSpace(filterText))
                        {
                            log = log + StringResolver.GetString(-280771946) + filterText + Environment.NewLine;
                            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771768) + filterText, null, StringResolver.GetString(-280771592), false);
                        }
                        else
                        {
                            log = log + StringResolver.GetString(-280771850) + Environment.NewLine;
                        }
                    }

                    // The persons flag becomes true only when there is no error and either a
                    // package was decrypted in this run or persons were already loaded. An empty
                    // server package therefore never turns a false flag true.
                    if (dataType == DataTypes.Person)
                        appContext.SharingPersonsLoadedSuccessfully = string.IsNullOrWhiteSpace(filterText) && (payload != null || personsLoaded);

                    // Read after the import, so these are the records as they now stand locally.
                    // The change check below uses them.
                    Dictionary<string, IExpiringItem> currentItems = AccessRules.GetItemsByKey(dataType, appContext);
                    pendingItems = currentItems;

                    // Limited publisher record access only shares the records of the own group
                    if (dataType == DataTypes.PublisherReport && appContext.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit && appContext.UserAccess.PublisherRecordsGroupID != -1)
                    {
                        // Reports outside the user's group are only logged here. The filtering
                        // happens on the next lines.
                        foreach (PublisherReport report in items.OfType<PublisherReport>().Where(r => IsNotAccessible(r)))
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => CreateReportGroupKey(report), false);
                        }

                        // Only reports the user may access are published. The pending set is
                        // rebuilt from the accessible merged records plus the accessible local
                        // reports, so the change log compares against that subset.
                        items = items.OfType<PublisherReport>().Where(r => IsAccessible(r)).Cast<IExpiringItem>().ToList();
                        pendingItems = itemsByName.Where(kvp => kvp.Value is PublisherReport r && IsAccessible(r)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                        foreach (PublisherReport report in appContext.PublisherReports.Where(r => IsAccessibleReport(r)))
                        {
                            // Local reports are keyed by the ID in invariant culture and replace
                            // any merged entry with the same key.
                            pendingItems[report.ID.ToString(CultureInfo.InvariantCulture)] = report;
                        }
                    }

                    // When local changes exist since fromTimestamp, the publish range moves up to
                    // the local timestamp. Pending records not already in the list are then
                    // appended, using the list's Equals comparison.
                    if (await ExpiryRecordUpdater.HasChangesAsync(appContext, dataType, fromTimestamp, currentItems).ConfigureAwait(false))
                    {
                        toTimestamp = AccessRules.GetDataTimestamp(dataType, appContext);
                        items.AddRange(pendingItems.Values.Where(item => IsNewItem(item, items)));
                    }

                    if (!string.IsNullOrWhiteSpace(filterText))
                    {
                        // After an error the stored timestamp drops to 0, or stays -1 if it was
                        // -1, so the next run starts over from the beginning. The reset is saved; if
                        // saving fails, nothing is published.
                        AccessRules.SetDataTimestamp(dataType, appContext, lastRevision == -1L ? -1 : 0);

                        if (!await appContext.SaveAsync(dataType, true).ConfigureAwait(false))
                            return (log, serverLogs);
                    }

                    // UserTask is always editable here. Publisher reports are also editable with
                    // Edit access to publisher records, whatever the general rule for the type
                    // says.
                    bool canEdit = dataType == DataTypes.UserTask || AccessRules.CanEditDataType(appContext, dataType) || dataType == DataTypes.PublisherReport && appContext.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit;

                    if (!canEdit)
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => BuildTextCountKey(dataType), false);

                    if (canEdit)
                    {
                        string collectionName = AccessRules.GetDataTypeKey(dataType);

                        // A package is also published with zero items when the server is empty,
                        // nothing is pending, the range is non-empty and reports are not
                        // group-limited. For example, fromTimestamp 0, toTimestamp 50 and an empty
                        // server publish an empty list.
                        if (items.Count > 0 || (string.IsNullOrWhiteSpace(encryptedData) && pendingItems.Count == 0 && fromTimestamp < toTimestamp && !(dataType == DataTypes.PublisherReport && appContext.UserAccess.PublisherRecordsGroupID != -1)))
                        {
                            log = log + StringResolver.GetString(-280771895) + items.Count.ToString() + Environment.NewLine;

                            string serializedData = null;
                            long matchedTimestamp = 0L;
                            long serverTimestamp = 0L;

                            // Create new secured data package
                            EncryptionHelper.CryptoResult encryptedResult = await Task.Run(() => BuildPayload(dataType, items, out serializedData, out serverTimestamp, out matchedTimestamp)).ConfigureAwait(false);

                            // A non-zero value means some record is ahead of the server clock. The
                            // new package is dropped and nothing is recorded for this type.
                            if (matchedTimestamp != 0L)
                            {
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => CreateTimingEntry(dataType, serverTimestamp, matchedTimestamp), false);
                                return (log, serverLogs);
                            }

                            if (!encryptedResult.IsSuccess())
                            {
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280771592), () => BuildKindKey(dataType, items), false);
                                log = log + StringResolver.GetString(-280772051) + dataType.ToString() + StringResolver.GetString(-280916254) + encryptedResult.GetError();
                                DiagnosticLogger.WriteErrorLog(log, null, StringResolver.GetString(-280771592), true);
                                return (log, serverLogs);
                            }

                            // The encrypted package is what the caller receives in pathsByType.
                            string secondaryText = encryptedResult.Value;
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.PublicationPrepared, StringResolver.GetString(-280771592), () => CreateDiagnosticEntry(dataType, items, secondaryText), false);

                            try
                            {
                                Dictionary<string, long> recordVersions = new Dictionary<string, long>();
                                Dictionary<string, string> recordFingerprints = new Dictionary<string, string>();

                                // The change log compares the server's JSON fields with the newly
                                // serialised data for the pending record types. It fills
                                // recordVersions and recordFingerprints as it goes.
                                string changeLog = SharingLogBuilder.BuildChangeLog(appContext, jsonFieldsByName, serializedData, pendingItems.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.GetType()), recordVersions, recordFingerprints);

                                if (!string.IsNullOrWhiteSpace(changeLog))
                                {
                                    // The flag passed in tells whether the server had no package
                                    // before this publication.
                                    ServerLog serverLog = SharingLogBuilder.CreateSharingLog(appContext, dataType, changeLog, string.IsNullOrWhiteSpace(encryptedData), appContext.GetPendingChangeSources(dataType, SharingDataChangeSource.ManualUserEdit));
                                    serverLog.RecordVersions = recordVersions;
                                    serverLog.RecordFingerprints = recordFingerprints;
                                    serverLogs.Add(serverLog);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while building the change log is only logged. The
                                // package is still recorded below, with no server log for it.
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280771592), () => CreateLogPayload(ex, dataType), true);
                            }

                            // These entries are recorded only after encryption succeeded.
                            pathsByType[dataType] = secondaryText;
                            revisionsByKey[collectionName] = toTimestamp;
                            log = log + StringResolver.GetString(-280772065) + items.Count.ToString() + Environment.NewLine;
                        }
                        else if (fromTimestamp < toTimestamp)
                        {
                            // With nothing to publish, the revision still advances over a
                            // non-empty range, except when reports are group-limited.
                            if (dataType != DataTypes.PublisherReport || appContext.UserAccess.PublisherRecordsGroupID == -1)
                                revisionsByKey[collectionName] = toTimestamp;
                        }
                    }

                    // A second clock reading after all the work. If toTimestamp is now ahead of
                    // it, this type's entries are removed and an empty list replaces any server
                    // logs built.
                    long revision = ServerTimestamp(true);

                    if (toTimestamp > revision)
                    {
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => CreateRangeEntry(dataType, toTimestamp, revision), false);
                        pathsByType.Remove(dataType);
                        revisionsByKey.Remove(AccessRules.GetDataTypeKey(dataType));
                        return (log, new List<ServerLog>());
                    }

                    // For group-limited reports with nothing published, the stored value stays at
                    // fromTimestamp. For example, from 40 and to 90 store 40, not 90.
                    long latestTimestamp = dataType == DataTypes.PublisherReport && appContext.UserAccess.PublisherRecordsGroupID != -1 && items.Count == 0 ? fromTimestamp : toTimestamp;
                    // After an error the stored value follows the same rule as the reset above: -1
                    // if it was -1 at the start, otherwise 0.
                    countsByType[dataType] = string.IsNullOrWhiteSpace(filterText) ? latestTimestamp : lastRevision == -1L ? -1 : 0;

                    return (log, serverLogs);
                }
                catch (OperationCanceledException ex) when (ex.Message == StringResolver.GetString(-280950054))
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280771592), () => BuildStatusKey(dataType), false);
                    return (log, serverLogs);
                }
                catch (Exception ex)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280771592), () => CreateErrorResult(ex, dataType), false);
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280771970) + dataType.ToString() + StringResolver.GetString(-280772007) + ex?.ToString(), ex, StringResolver.GetString(-280771592), false);

                    // Any other failure removes all three entries for this type and discards the
                    // server logs, so the caller publishes nothing for it.
                    pathsByType.Remove(dataType);
                    revisionsByKey.Remove(AccessRules.GetDataTypeKey(dataType));
                    countsByType.Remove(dataType);
                    serverLogs.Clear();

                    log = log + StringResolver.GetString(-280769106) + dataType.ToString() + StringResolver.GetString(-280772007) + ex?.ToString() + Environment.NewLine;
                    // The last argument is true when no server time is available.
                    HandleSyncException(StringResolver.GetString(-280769131) + dataType.ToString(), ex, !HasServerTime);

                    return (log, serverLogs);
                }
            }
        }

        // Details written to the diagnostic log by SyncDataType.
        private static object BuildRangeKey(DataTypes dataType, long fromTimestamp, long toTimestamp) => new { dataType, fromTimestamp, toTimestamp };
        private static object BuildEntry(JToken document, long serverNow) => new { document, serverNow };
        /// <summary>
        /// serverCount is the number of server JSON items and localCount the number of merged
        /// records, both taken right after the merge.
        /// </summary>
        private static object BuildCountKey(DataTypes dataType, List<JToken> jsonItems, List<IExpiringItem> items) => new { dataType, serverCount = jsonItems.Count, localCount = items.Count };
        private static object BuildFilterKey(DataTypes dataType, string filterText) => new { dataType, filterText };
        private static object CreateReportGroupKey(PublisherReport report) => new { report.ID, report.PersonID };
        private static object BuildTextCountKey(DataTypes dataType) => new { dataType };
        private static object CreateTimingEntry(DataTypes dataType, long serverTimestamp, long matchedTimestamp) => new { dataType, serverTimestamp, matchedTimestamp };
        private static object BuildKindKey(DataTypes dataType, List<IExpiringItem> items) => new { dataType, count = items.Count };
        /// <summary>
        /// packageLength is 0 when the package is null.
        /// </summary>
        private static object CreateDiagnosticEntry(DataTypes dataType, List<IExpiringItem> items, string package) => new { dataType, count = items.Count, packageLength = package?.Length ?? 0 };
        private static object CreateLogPayload(Exception ex, DataTypes dataType) => new { dataType, failure = DiagnosticLogHelper.CaptureFailure(ex) };
        private static object CreateRangeEntry(DataTypes dataType, long toTimestamp, long revision) => new { dataType, toTimestamp, revision };
        private static object BuildStatusKey(DataTypes dataType) => new { dataType };
        private static object CreateErrorResult(Exception ex, DataTypes dataType) => new { dataType, failure = DiagnosticLogHelper.CaptureFailure(ex) };

        /// <summary>A report is within the user's limited access when its person is in the user's publisher records group.</summary>
        private bool IsAccessible(PublisherReport report) => appContext.Persons.FirstOrDefault(p => p.ID == report.PersonID)?.FieldServiceGroupID == appContext.UserAccess.PublisherRecordsGroupID;
        private bool IsNotAccessible(PublisherReport report) => !IsAccessible(report);
        private bool IsAccessibleReport(PublisherReport report) => IsAccessible(report);
        /// <summary>
        /// Each call searches the whole list, so appending many pending records costs time
        /// proportional to both counts.
        /// </summary>
        private static bool IsNewItem(IExpiringItem item, List<IExpiringItem> items) => !items.Contains(item);

        /// <summary>
        /// Serialises and encrypts the records to publish. A record changed after the server's
        /// clock puts its timestamp in matchedTimestamp, and the package is then not used.
        /// </summary>
        private EncryptionHelper.CryptoResult BuildPayload(DataTypes dataType, List<IExpiringItem> items, out string serializedData, out long serverTimestamp, out long matchedTimestamp)
        {
            serverTimestamp = ServerTimestamp(true);
            // An empty list gives 0, which is never ahead of the clock. Timestamps 90 and 120
            // against a server time of 100 give a matchedTimestamp of 120.
            long latest = items.Count > 0 ? items.Max(item => item.Timestamp) : 0L;
            matchedTimestamp = latest > serverTimestamp ? latest : 0L;
            // The records are serialised and encrypted even when matchedTimestamp is set. The
            // caller checks that value first and then discards the result.
            serializedData = JsonConvert.SerializeObject(items);
            return EncryptionHelper.CompressEncryptSharedData(appContext, pendingCongregationId, serializedData);
        }
        #endregion Private Methods
    }
}
