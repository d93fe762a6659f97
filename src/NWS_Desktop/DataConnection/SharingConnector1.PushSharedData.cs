/*
 * Pushes the requested shared data types to the sharing server while holding a connection lock.
 * For each distinct type it checks that there is something to send, fills per-type timestamp
 * fields, serializes and compresses-encrypts the records, and builds a server log. It then saves
 * local state for each type and drops the fields of any type whose save failed. The encrypted
 * payloads, the merged fields and the logs go to UpdateDirtySectionsAsync in one call. Finally it
 * clears pending-push markers, applies push timestamps and sets the connection status; skipped
 * types do not count as failures.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// skipLocking lets a caller that already holds connectLock run a push without waiting on
        /// it again; the finally block releases the lock only when this call took it.
        /// </summary>
        public async Task<bool> PushSharedData(List<DataTypes> dataTypes, bool includeAll = false, bool skipLocking = false)
        {
            // The using declaration disposes the diagnostic scope on every exit path, including
            // the early returns and the outer catch.
            using var pushOperation = DiagnosticLogHelper.BeginOperation(nameof(PushSharedData), () => new
            {
                CongregationID = pendingCongregationId,
                ConnectionStatus = SharingStatus,
                DataTypes = string.Join(",", dataTypes ?? []),
                includeAll,
                skipLocking,
                Persons = appContext.Persons.Count,
                Reports = appContext.PublisherReports.Count
            });
            // One log per type that got past encryption is collected here and sent with the
            // payloads in the single UpdateDirtySectionsAsync call.
            var serverLogs = new List<ServerLog>();
            if (!skipLocking)
            {
                await connectLock.WaitAsync();
            }
            try
            {
                // Status is set to Syncing before the database check, so a missing connection ends
                // as NotConnected rather than staying Syncing.
                Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Syncing);

                if (firestoreDb == null)
                {
                    RunOnUiThread(() => SharingStatus = SharingStatusTypes.NotConnected);
                    return false;
                }

                // Merged timestamp fields of every successfully encrypted type, sent together as
                // one server timestamps update.
                Dictionary<string, object> commonFingerprints = [];

                // pushIDLogs maps each type to its encrypted payload; legacyPushIDLogs maps a type
                // to its generated document name, but only when the type was pushed from its own
                // records.
                Dictionary<DataTypes, string> pushIDLogs = [];
                Dictionary<DataTypes, string> legacyPushIDLogs = [];
                var allSucceeded = true;
                // Distinct means a type listed twice is pushed once.
                foreach (var type in dataTypes.Distinct())
                {
                    try
                    {
                        // Fields are gathered per type first, so a type that fails partway never
                        // leaks entries into commonFingerprints.
                        Dictionary<string, object> typeFingerprints = [];
                        if (!HasDataChanged(type, typeFingerprints, out var secondaryProgressText, includeAll))
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, nameof(PushSharedData), () => new
                            {
                                type,
                                message = "Skipped unchanged or empty shared data"
                            });
                            continue;
                        }
                        // The type stays marked as pending until a successful upload removes it
                        // below, so skipped or failed types keep the marker and can trigger a
                        // rescheduled sync at the end.
                        appContext.DataTimestamps.PendingPushes[type] = includeAll;
                        // A full publisher-report push sends an empty record set: items serializes
                        // to an empty array, the server log lists no record versions, and the
                        // fields written by HasDataChanged are kept.
                        var usePreparedPersonRecords = includeAll && type == DataTypes.PublisherReport;
                        var recordsToPush =
                            usePreparedPersonRecords ?
                                new Dictionary<string, IExpiringItem>() :
                                AccessRules.GetItemsByKey(type, appContext);
                        RunOnUiThread(() => appContext.SharingSyncProgressTextSecondary = secondaryProgressText);
                        var items = recordsToPush.Values.ToList();

                        _ = await ExpiryRecordUpdater.HasChangesAsync(appContext, type, 0L, null).ConfigureAwait(false);
                        if (!usePreparedPersonRecords)
                        {
                            // Rewrites the timestamp fields after HasChangesAsync has run,
                            // replacing the values HasDataChanged stored.
                            AccessRules.StoreSyncValues(typeFingerprints, type, AccessRules.GetDataTimestamp(type, appContext), appContext.Settings.SharedPersonID);
                        }

                        // ConfigureAwait(false) lets the rest of the method run off the UI thread,
                        // which is why status changes go through the dispatcher or RunOnUiThread.
                        var label = await Task.Run(() => JsonConvert.SerializeObject(items)).ConfigureAwait(false);
                        var elapsedTicks = ServerTimestamp(true);
                        // Skips the type when any record carries a LastSharingUpdatedTimestamp
                        // later than the server time: with a server value of 1000, a record at
                        // 1005 skips the push. A missing field casts to null, the comparison is
                        // false, and that record does not block the push.
                        if (JArray.Parse(label).Any(token => (long?)token["LastSharingUpdatedTimestamp"] > elapsedTicks))
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, nameof(PushSharedData), () => new
                            {
                                type,
                                serverTimestamp = elapsedTicks
                            });
                            continue;
                        }

                        var encryptResult = await Task.Run(() => EncryptionHelper.CompressEncryptSharedData(appContext, pendingCongregationId, label)).ConfigureAwait(false);
                        // A failed encryption marks the push unsuccessful, but the remaining types
                        // are still processed.
                        if (!encryptResult.IsSuccess())
                        {
                            DiagnosticLogger.WriteErrorLog("Handling Exception for sharing push data type:" + type + StringResolver.GetString(-280765609) + encryptResult.GetError(), null, nameof(PushSharedData), false);
                            allSucceeded = false;
                            continue;
                        }

                        pushIDLogs[type] = encryptResult.Value;
                        // A fresh hyphenated GUID names the encrypted push document and is stored
                        // under the type key plus a suffix.
                        var encryptedPushFingerprintDocumentName = Guid.NewGuid().ToString("D");
                        typeFingerprints[AccessRules.GetDataTypeKey(type) + StringResolver.GetString(-281006423)] = encryptedPushFingerprintDocumentName;
                        if (!usePreparedPersonRecords)
                        {
                            legacyPushIDLogs[type] = encryptedPushFingerprintDocumentName;
                        }

                        foreach (var fingerprint in typeFingerprints)
                        {
                            commonFingerprints[fingerprint.Key] = fingerprint.Value;
                        }

                        try
                        {
                            var serverLog = SharingLogBuilder.CreateSharingLog(appContext, type,
                                appContext.CongregationLanguageUI.PushDataLogMessage + Environment.NewLine + appContext.ProgramUI.TotalRecords + StringResolver.GetString(-280916254) + items.Count + Environment.NewLine,
                                false, appContext.GetPendingChangeSources(type, SharingDataChangeSource.ManualPush));
                            // Convert.ToInt64 reads the normalized-key field written by
                            // StoreSyncValues; a missing or non-numeric value throws into the
                            // catch below, which logs it while the type still uploads without a
                            // server log.
                            serverLog.ReplacementTimestamp = Convert.ToInt64(typeFingerprints[AccessRules.GetNormalizedKey(type)]);
                            serverLog.RecordVersions = recordsToPush.ToDictionary(a => a.Key, a => a.Value.Timestamp);
                            serverLog.RecordFingerprints = recordsToPush.ToDictionary(a => a.Key, a => DiagnosticLogHelper.SharedRecordFingerprint(a.Value));
                            serverLogs.Add(serverLog);
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(PushSharedData), () => new
                            {
                                type,
                                error = DiagnosticLogHelper.CaptureFailure(ex)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        allSucceeded = false;
                        // Returns at once when the handler asks to stop or an error message is
                        // set; otherwise the loop moves on to the next type.
                        if (HandleSyncException($"Handling Exception for sharing push data type:{type}", ex, false) || HasErrorMessage)
                        {
                            return false;
                        }
                    }
                }

                // ToList takes a copy because entries are removed inside the loop.
                foreach (var type in pushIDLogs.Keys.ToList())
                {
                    // Local data is saved before upload; on failure the type's payload and its
                    // four timestamp fields are dropped, so the server never receives state that
                    // was not saved locally.
                    if (!await appContext.SaveAsync(type, true).ConfigureAwait(false))
                    {
                        allSucceeded = false;
                        pushIDLogs.Remove(type);
                        var dataTypeKey = AccessRules.GetDataTypeKey(type);
                        foreach (var name in new[] { dataTypeKey, AccessRules.GetNormalizedKey(type), AccessRules.GetNormalizedCountKey(type), dataTypeKey + StringResolver.GetString(-281006423) })
                        {
                            commonFingerprints.Remove(name);
                        }
                    }

                    if (HasErrorMessage)
                    {
                        return false;
                    }
                }

                // A general save with no type runs both before and after the upload, and either
                // failure ends the push with false.
                if (!await appContext.SaveAsync(null, true).ConfigureAwait(false))
                {
                    return false;
                }

                // The &= keeps any earlier failure.
                allSucceeded &= await UpdateDirtySectionsAsync(pushIDLogs, commonFingerprints, serverLogs, null).ConfigureAwait(false);
                // Only types that stayed in pushIDLogs lose their pending marker.
                foreach (var type in pushIDLogs.Keys)
                {
                    appContext.DataTimestamps.PendingPushes.Remove(type);
                }

                if (!await appContext.SaveAsync(null, true).ConfigureAwait(false))
                {
                    return false;
                }

                // Drops legacy entries whose type key was removed after a failed save; ToList is
                // needed because the set is modified during enumeration.
                foreach (var type in legacyPushIDLogs.Keys.Where(a => !commonFingerprints.ContainsKey(AccessRules.GetDataTypeKey(a))).ToList())
                {
                    legacyPushIDLogs.Remove(type);
                }

                try
                {
                    await appContext.ApplyPushTimestampsAsync(legacyPushIDLogs).ConfigureAwait(false);
                    if (HasErrorMessage)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Errors while applying timestamps are passed to HandleSyncException with
                    // true, and the push ends as failed.
                    HandleSyncException(StringResolver.GetString(-280765783), ex, true);
                    return false;
                }

                Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Connected);
                // Types still marked pending, whether failed or skipped, cause another sync once
                // the initial connected sync has completed.
                if (appContext.DataTimestamps.PendingPushes.Count > 0 && appContext.SharingConnectedInitialSyncCompleted)
                {
                    appContext.ScheduleSync();
                }

                return allSucceeded;
            }
            catch (Exception ex)
            {
                // Status falls back to NotConnected only when the handler does not take over and
                // the status is still Syncing.
                if (!HandleSyncException(nameof(PushSharedData), ex, false) && SharingStatus == SharingStatusTypes.Syncing)
                {
                    _ = Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.NotConnected);
                }

                return false;
            }
            finally
            {
                if (!skipLocking)
                {
                    _ = connectLock.Release();
                    // Interlocked.Exchange reads and zeroes reconnectAttempts in one step; a
                    // non-zero value starts a full sync that is not awaited.
                    if (Interlocked.Exchange(ref reconnectAttempts, 0) is not 0)
                    {
                        _ = SyncAllSharedData(pendingCongregationId, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Names the type for the progress line and fills its timestamp fields for the server
        /// timestamps document. A type without local records is pushed only with includeAll.
        /// </summary>
        private bool HasDataChanged(DataTypes dataType, Dictionary<string, object> fingerprints, out string progressText, bool includeAll)
        {
            progressText = dataType.ToString();
            // Without includeAll an empty type is skipped; with it, its timestamp fields are still
            // sent.
            if (!includeAll && AccessRules.GetItemsByKey(dataType, appContext).Count == 0)
                return false;
            AccessRules.StoreSyncValues(fingerprints, dataType, AccessRules.GetDataTimestamp(dataType, appContext), appContext.Settings.SharedPersonID);
            return true;
        }
    }
}
