/*
 * Runs one full two-way sync of shared congregation data against a Firestore server timestamps
 * document, with a lock so that only one run goes ahead at a time. Types changed locally are
 * pushed first, then the server snapshot is read and each remaining data type is pulled through
 * HandleMultiDocumentCombinedDataAsync. That call fills shared collections of temporary IDs, dirty
 * sections, server logs, timestamps and push IDs, which later steps use. Queued shared persons are
 * then sent, dirty sections updated, accepted timestamps stored and push timestamps applied. The
 * pass repeats while reconnectAttempts was set to 1 during it, and the outcome is shown in the UI
 * as a sharing status and a dialog message.
 */
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static NWS_Desktop.UI_Objects.ProgramConstants;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Set to Visible when a run ends with an error message, and to Collapsed when it ends
        /// cleanly or when an exception inside the loop is recovered.
        /// </summary>
        public Visibility SharingRevokedDialogVisibility { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// Takes the ErrorMessage text when a failing run ends; a successful run leaves it
        /// unchanged.
        /// </summary>
        public string SharingRevokedDialogMessage { get; set; } = string.Empty;

        /// <summary>
        /// Returns the log text and the resulting status. Most log lines are built only when a
        /// stopwatch is passed, and each one is stamped with the elapsed time. A caller that
        /// already has the server timestamps snapshot can pass it to skip the first read. It is
        /// dropped after pushes and after each completed pass, so later passes read fresh data.
        /// </summary>
        public async Task<(string, SharingStatusTypes)> SyncAllSharedData(string congregationId, Stopwatch stopwatch = null, DocumentSnapshot serverSnapshot = null)
        {
            using var _diag = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280772421), () => congregationId, DiagnosticLogHelper.LogEventKind.SyncScheduled, false, false); // Since sync operations can be called frequently, log it as scheduled rather than user initiated.
            string log = string.Empty;
            SharingStatusTypes status = SharingStatusTypes.Connected;

            // An invalid ID ends the run before the lock is taken, so there is nothing to release
            // on this path.
            if (!HelperMethods.IsValidCongregationId(congregationId))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280772421), () => "Skipped: sharing is disabled.", false);
                status = SharingStatusTypes.ConnectionError;
                // The text is appended to ErrorMessage rather than replacing it, so earlier error
                // text is kept.
                this.ErrorMessage += StringResolver.GetString(-280772461) + congregationId;
                if (stopwatch != null)
                    log += stopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280772553) + congregationId + Environment.NewLine;
                return (log, status);
            }
            // Wait(0) does not block, so a second caller returns at once with Syncing instead of
            // waiting in a queue.
            if (!connectLock.Wait(0))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280772421), () => "Skipped: Already syncing.", false);
                // Setting the flag to 1 asks the run that holds the lock to make one more pass, so
                // the changes behind this call are still picked up.
                Interlocked.Exchange(ref reconnectAttempts, 1);
                return (string.Empty, SharingStatusTypes.Syncing);
            }
            try
            {
                do
                {
                    // Clearing the flag at the start of each pass means that only requests made
                    // during this pass cause another one.
                    var _ = Interlocked.Exchange(ref reconnectAttempts, 0);
                    try
                    {
                        // The pending pushes are copied to a list because pushing a type can
                        // change PendingPushes while it is being enumerated.
                        List<KeyValuePair<DataTypes, bool>> pendingPushes = appContext.DataTimestamps.PendingPushes.ToList();
                        foreach (var kvp in pendingPushes) // Are there shared files that have been updated locally, but the server doesn't yet know about these changes? Then send these to the server right away.
                        {
                            try
                            {
                                await ExpiryRecordUpdater.HasChangesAsync(appContext, kvp.Key, 0L, null).ConfigureAwait(false);
                                // Each type is pushed on its own, so one failing type goes to the
                                // catch and the others are still tried, unless that failure set an
                                // error message.
                                await PushSharedData(new() { kvp.Key }, kvp.Value, true).ConfigureAwait(false);
                            }
                            catch (Exception log2)
                            {
                                HandleSyncException(StringResolver.GetString(-280765575) + kvp.Key.ToString(), log2, false);
                            }
                            if (HasErrorMessage)
                            {
                                // A return inside the try skips the status block after the loop,
                                // and SharingStatus is returned as it currently stands.
                                return (log, SharingStatus);
                            }
                        }

                        if (pendingPushes.Count > 0)
                        {
                            // Pushes change the server timestamps, so a snapshot passed in by the
                            // caller would be out of date and is read again below.
                            serverSnapshot = null;
                        }
                        status = SharingStatusTypes.Syncing;
                        // Dispatcher.Invoke waits for the UI thread. When Application.Current is
                        // null, the ?. skips the call and the status is not updated.
                        Application.Current?.Dispatcher.Invoke(() => { SharingStatus = status; });

                        // Download the server timestamps (only relevant for this program instance).
                        try
                        {
                            if (serverSnapshot == null)
                            {
                                serverSnapshot = await serverTimestampsDocument.GetSnapshotAsync().ConfigureAwait(false);
                            }
                        }
                        catch (Exception log2)
                        {
                            // Without the snapshot no type can be compared with the server, so the
                            // whole run stops here.
                            HandleSyncException(StringResolver.GetString(-280772421), log2, true);
                            return (log, SharingStatus);
                        }

                        // These collections are filled by HandleMultiDocumentCombinedDataAsync for
                        // every type and read together after the loop, so they must live for the
                        // whole pass.
                        List<ServerLog> serverLogs = new List<ServerLog>();
                        Dictionary<string, long> temporaryIdList = new Dictionary<string, long>();
                        Dictionary<DataTypes, string> dataTypesWaitingForAssignmentUpdate = new Dictionary<DataTypes, string>();
                        Dictionary<DataTypes, long> localTimestamps = new Dictionary<DataTypes, long>();
                        Dictionary<DataTypes, string> dataTypesWaitingForAssignmentDeletionUpdate = new Dictionary<DataTypes, string>();
                        foreach (DataTypes dataType in (DataTypes[])Enum.GetValues(typeof(DataTypes)))
                        {
                            // Types still waiting to be pushed are skipped so that server data
                            // cannot overwrite unsent local changes. The nine territory-related
                            // types are never pulled by this loop.
                            if (appContext.DataTimestamps.PendingPushes.ContainsKey(dataType) || dataType == DataTypes.Territory1 || dataType == DataTypes.Territory2 || dataType == DataTypes.Territory3 || dataType == DataTypes.TerritoryAddress1 || dataType == DataTypes.TerritoryAddress2 || dataType == DataTypes.TerritoryAddress3 ||
                                dataType == DataTypes.TerritoryAddressApartment1 || dataType == DataTypes.TerritoryAddressApartment2 || dataType == DataTypes.TerritoryAddressApartment3)
                            {
                                continue;
                            }

                            if (dataType == DataTypes.PublisherReport && appContext.Congregation.DisablePublisherReportsSharing)
                            {
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280772421), () => StringResolver.GetString(-280773085) + dataType.ToString(), false);
                                continue; // We should not pull down the publisher data if we are not going to upload it.
                            }

                            if (stopwatch != null)
                                log += StringResolver.GetString(-280767183) + stopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280772511) + dataType.ToString() + Environment.NewLine;

                            try
                            {
                                string l2 = await HandleMultiDocumentCombinedDataAsync(dataType, serverSnapshot, temporaryIdList, dataTypesWaitingForAssignmentUpdate, localTimestamps, serverLogs, dataTypesWaitingForAssignmentDeletionUpdate).ConfigureAwait(false);
                                if (stopwatch != null)
                                    log += l2 + Environment.NewLine;
                            }
                            catch (Exception log2)
                            {
                                // A failed Person pull is flagged so that other code can tell the
                                // person list is incomplete.
                                if (dataType == DataTypes.Person)
                                    appContext.SharingPersonsLoadedSuccessfully = false;
                                // When HandleSyncException returns false, the failure counts as
                                // recoverable and the loop moves on to the next type.
                                if (HandleSyncException(StringResolver.GetString(-280772496) + dataType.ToString(), log2, false))
                                    return (log, SharingStatus);
                            }
                            if (HasErrorMessage)
                                return (log, SharingStatus);
                        }

                        if (appContext.SharedPersonsWaitingToSend.Count > 0)
                            RunOnUiThread(() => appContext.SharingSyncProgressTextMain = OnlineConstants.axb + appContext.SharedPersonsWaitingToSend.Count + StringResolver.GetString(-280689062)); // At the end of synchronize, we display how many persons still need to be sent
                        // The queue is copied to a list because persons are removed through
                        // RunOnUiThread while the loop runs.
                        List<SharedPerson> personsToSend = appContext.SharedPersonsWaitingToSend.ToList();
                        foreach (SharedPerson sharedPerson in personsToSend)
                        {
                            // A person leaves the queue only when sending returns true; the others
                            // stay queued for the next run.
                            if (await ProcessSendSharedPersons(new() { sharedPerson }).ConfigureAwait(false))
                            {
                                RunOnUiThread(() => appContext.SharedPersonsWaitingToSend.Remove(sharedPerson));
                            }

                            if (HasErrorMessage)
                            {
                                return (log, SharingStatus);
                            }
                        }

                        // The long temporary IDs are boxed to object values to match this call's
                        // dictionary type.
                        await UpdateDirtySectionsAsync(dataTypesWaitingForAssignmentUpdate, temporaryIdList.ToDictionary(k => k.Key, v => (object)v.Value), serverLogs, localTimestamps).ConfigureAwait(false);

                        foreach (var kvp in localTimestamps.Where(k => appContext.DataTimestamps.PendingPushes.ContainsKey(k.Key) == false))
                        {
                            // If the stored local timestamp is already newer than the server time,
                            // storing the pulled value would move it backwards. The type is left
                            // alone and another pass is requested instead. For example, with local
                            // 1500 and server 1400 nothing is stored and the do-while runs again.
                            if (AccessRules.GetDataTimestamp(kvp.Key, appContext) > ServerTimestamp(true))
                            {
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280772421), () => StringResolver.GetString(-280772534) + kvp.Key.ToString() + StringResolver.GetString(-280772019) + kvp.Value, false);
                                Interlocked.Exchange(ref reconnectAttempts, 1);
                            }
                            else
                            {
                                AccessRules.SetDataTimestamp(kvp.Key, appContext, kvp.Value);
                                // A zero timestamp means nothing was pulled for that type, so its
                                // pending changes are not cleared.
                                if (kvp.Value > 0)
                                {
                                    appContext.ClearPendingChanges(kvp.Key);
                                }
                            }
                        }

                        // The push IDs of the types taken in are recorded as applied, except for types
                        // that still have pending pushes (as their timestamps above); the loop runs
                        // over a copied key list so removing entries does not break the enumeration.
                        foreach (DataTypes dataType in dataTypesWaitingForAssignmentDeletionUpdate.Keys.Where(k => appContext.DataTimestamps.PendingPushes.ContainsKey(k)).ToList())
                        {
                            dataTypesWaitingForAssignmentDeletionUpdate.Remove(dataType);
                        }
                        try
                        {
                            // Only types with no pending push are passed here, after the filtering
                            // above.
                            await appContext.ApplyPushTimestampsAsync(dataTypesWaitingForAssignmentDeletionUpdate).ConfigureAwait(false);

                            if (HasErrorMessage)
                            {
                                return (log, SharingStatus);
                            }
                        }
                        catch (Exception log2)
                        {
                            HandleSyncException(StringResolver.GetString(-280765783), log2, true);
                            return (log, SharingStatus);
                        }

                        if (appContext.DataTimestamps.PendingEnableNWSMobile.HasValue)
                        {
                            // A queued mobile-enable setting is applied only after all pulls and
                            // sends in this pass have finished.
                            await RunSyncAsync(appContext.DataTimestamps.PendingEnableNWSMobile.Value, false).ConfigureAwait(false);
                        }
                        if (HasErrorMessage)
                        {
                            return (log, SharingStatus);
                        }
                        // Clearing the snapshot makes any further pass read a new one.
                        serverSnapshot = null;
                        status = SharingStatusTypes.Connected;
                        // Shows how many persons are still queued after this pass.
                        Application.Current?.Dispatcher.Invoke(() => { appContext.SharingSyncProgressTextMain = OnlineConstants.axb + appContext.SharedPersonsWaitingToSend.Count; });
                    }
                    catch (Exception log2)
                    {
                        // Any other exception in the pass ends the run only when
                        // HandleSyncException reports it as fatal or an error message is set.
                        // Otherwise the status goes back to Connected, the dialog is hidden, and
                        // the exception text is logged even without a stopwatch.
                        if (HandleSyncException(StringResolver.GetString(-280772421), log2, false) || HasErrorMessage)
                        {
                            return (log, SharingStatus);
                        }
                        else
                        {
                            status = SharingStatusTypes.Connected;
                            RunOnUiThread(() =>
                            {
                                SharingStatus = status;
                                SharingRevokedDialogVisibility = Visibility.Collapsed;
                            });
                            log += StringResolver.GetString(-280772522) + log2?.ToString() + Environment.NewLine;
                        }
                    }
                }
                while (Interlocked.Exchange(ref reconnectAttempts, 0) == 1);
            }
            finally
            {
                // The lock is released and the shared persons are refreshed on every way out of the
                // loop, including the early returns above.
                connectLock.Release();
                appContext.InvokeRefreshOnDispatcher();
            }
            // This is reached only when the loop ends without an early return, so the dialog and
            // status set here reflect the last pass.
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                // An error message containing a restricted term is shown as an internet error
                // rather than a connection error.
                status = AccessRules.ContainsRestrictedTerm(ErrorMessage) ? SharingStatusTypes.InternetError : SharingStatusTypes.ConnectionError;
                RunOnUiThread(() =>
                {
                    SharingStatus = status;
                    SharingRevokedDialogVisibility = Visibility.Visible;
                    SharingRevokedDialogMessage = ErrorMessage;
                });
                if (stopwatch != null)
                    log += stopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280771659) + ErrorMessage + Environment.NewLine;
            }
            else
            {
                // The licence refresh is started without being awaited, so the run does not wait
                // for it and its errors are not seen here.
                status = SharingStatusTypes.Connected;
                // The first run that ends without an error also refreshes the licence once, while
                // the initial sync has not yet been marked complete.
                if (!appContext.SharingConnectedInitialSyncCompleted)
                    _ = appContext.RegistrationProcessor.RefreshLicenseAsync(true);
                RunOnUiThread(() =>
                {
                    SharingStatus = status;
                    SharingRevokedDialogVisibility = Visibility.Collapsed;
                });
                if (stopwatch != null)
                    log += stopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280771696) + Environment.NewLine;
            }
            // The completion entry records the final status; early returns never reach it.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationCompleted, StringResolver.GetString(-280772421), () => StringResolver.GetString(-281007764) + status.ToString(), false);
            // The local status is returned here, set just above from the error message check.
            return (log, status);
        }
    }
}
