/*
 * Shuts down the realtime Firestore listeners and defines the small helper types used to build and
 * log shared-data publications. StopFirestoreChangeListenersAsync runs under syncLock and waits
 * for every tracked listener to stop. It then resets the readiness flags, and it prunes finished
 * listeners even when stopping fails. PublicationContext reads a ServerSyncContext (pending items,
 * downloaded payload and a ServerState) and builds the encrypted payload. It declines to build one
 * when the data carries timestamps ahead of the server clock, and its other methods turn the same
 * state into log records.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static NWS_Desktop.Helpers.EncryptionHelper;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Both flags are cleared only after every stop task completes, so a failed stop leaves
        /// them unchanged.
        /// </summary>
        private bool _realtimeListenersReady;
        private bool _realtimeListenersStarting;

        public async Task StopFirestoreChangeListenersAsync()
        {
            // Holding syncLock for the whole method stops other code that takes the same lock from
            // changing the listener collections mid-shutdown.
            await syncLock.WaitAsync().ConfigureAwait(false);
            Task whenAllTask = null;
            try
            {
                // Works on a copy, so the congregation listener can be appended without putting it
                // into activeListeners.
                var listenersToStop = activeListeners.ToList();
                if (congregationListener != null && !listenersToStop.Contains(congregationListener))
                    listenersToStop.Add(congregationListener);

                var stopTasks = new List<Task>();
                foreach (var listener in listenersToStop)
                {
                    // A listener already in listenerTasks gets its stored task awaited and
                    // StopAsync is not called again. Otherwise its ListenerTask is recorded so the
                    // finally block can see when it finishes.
                    if (!listenerTasks.TryGetValue(listener, out var stopTask))
                    {
                        listenerTasks[listener] = listener.ListenerTask;
                        stopTask = listener.ListenerTask.IsCompleted
                            ? listener.ListenerTask
                            : listener.StopAsync();
                    }

                    stopTasks.Add(stopTask);
                }

                if (stopTasks.Count > 0)
                {
                    whenAllTask = Task.WhenAll(stopTasks);
                    await whenAllTask.ConfigureAwait(false);
                }

                activeListeners.Clear();
                congregationListener = null;
                _realtimeListenersReady = false;
                _realtimeListenersStarting = false;
            }
            catch (System.Exception ex)
            {
                // Prefers the aggregate exception from WhenAll, because an await surfaces only the
                // first failure.
                DiagnosticLogger.WriteErrorLog("Error stopping listeners: " + (whenAllTask?.Exception ?? ex)?.ToString(), null, nameof(StopFirestoreChangeListenersAsync), false);
                // Rethrows the whole AggregateException so callers see every listener that failed,
                // not just the first.
                if (whenAllTask?.Exception != null)
                    throw whenAllTask.Exception;
                throw;
            }
            finally
            {
                // Even after a failure, listeners whose task has finished are dropped from
                // every collection. Still-running ones stay tracked so they can be stopped later.
                foreach (var stoppedListener in listenerTasks.Keys
                    .Where(listener => listener.ListenerTask.IsCompleted)
                    .ToList())
                {
                    listenerTasks.Remove(stoppedListener);
                    activeListeners.Remove(stoppedListener);
                    if (congregationListener == stoppedListener)
                        congregationListener = null;
                }

                syncLock.Release();
            }
        }

        private sealed class FailureCaptureClosure
        {
            public System.Exception exception;

            internal object CreateFailureReport()
            {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(exception));
            }
        }

        private sealed class PublicationContext
        {
            public string serializedData;
            public long serverTimestamp;
            public long matchedTimestamp;
            public string secondaryText;
            public ServerSyncContext Context;

            internal CryptoResult BuildPayload()
            {
                var state = Context.ServerState;
                // Without a filter, the payload is just the pending items' values.
                serializedData = JsonConvert.SerializeObject(Context.PendingItems.Values, state.owner.jsonSettings);
                // With a filter and a downloaded payload, local items are merged into a copy of it
                // by ID. A matching entry is replaced and an unmatched one is appended, so entries
                // outside the filter survive.
                if (!string.IsNullOrWhiteSpace(state.filterText) && Context.Payload != null)
                {
                    // Payload must be a JArray, or this cast throws.
                    var mergedItems = (JArray)Context.Payload.DeepClone();
                    var localItems = JArray.Parse(JsonConvert.SerializeObject(state.items, state.owner.jsonSettings));
                    foreach (JToken item in localItems)
                    {
                        var matcher = new ListenerKeyMatcher();
                        matcher.personId = item[IDColName]?.ToString();
                        var existingItem = mergedItems.OfType<JObject>().FirstOrDefault(matcher.MatchesPersonId);
                        if (existingItem != null)
                            existingItem.Replace(item.DeepClone());
                        else
                            mergedItems.Add(item.DeepClone());
                    }

                    serializedData = mergedItems.ToString(Formatting.None);
                }
                serverTimestamp = state.owner.ServerTimestamp(true);
                // Scans the JSON for "etm" or "lu" values of ten or more digits. For example, with
                // serverTimestamp 1999999999 and "lu":2000000000 present, that value is stored in
                // matchedTimestamp and a default result is returned instead of an encrypted
                // payload.
                foreach (Match match in Regex.Matches(serializedData, @"\""(?:etm|lu)\"":(\d{10,})"))
                {
                    if (long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) > serverTimestamp)
                    {
                        matchedTimestamp = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                        return default(CryptoResult);
                    }
                }

                // Reached only when no scanned timestamp exceeds the server clock.
                return CompressEncryptSharedData(state.owner.appContext, state.owner.pendingCongregationId, serializedData);
            }

            internal object CreateTimingEntry()
            {
                // Records the conflicting local timestamp beside the server time that rejected it.
                return new TimestampedRecord<string, long, long>(Context.ServerState.dataType.ToString(), matchedTimestamp, serverTimestamp);
            }

            internal object CreateDiagnosticEntry()
            {
                // Logs fingerprints of the serialized and secondary text rather than the text
                // itself.
                return new ValueQuintet<string, string, string, int, JToken>(
                    Context.ServerState.dataType.ToString(),
                    DiagnosticLogHelper.Fingerprint(serializedData),
                    DiagnosticLogHelper.Fingerprint(secondaryText),
                    Context.PendingItems.Count,
                    DiagnosticLogHelper.Capture(Context.ServerState.owner.appContext.UserAccess, 0));
            }
        }

        private sealed class ContextClosure
        {
            public int Index;
            public ListenerTarget Target;
        }

        private const string IDColName = "ID";

        private sealed class ServerSyncContext
        {
            public ServerState ServerState;
            public Dictionary<string, object> PendingItems;
            public JToken Payload;
        }

        private sealed class ServerState
        {
            public SharingConnector1 owner;
            public DataTypes dataType;
            public string filterText;
            public object items;
        }

        private sealed class ListenerKeyMatcher
        {
            /// <summary>
            /// A null personId matches any object whose ID is missing or null, because both sides
            /// compare as null.
            /// </summary>
            public string personId;

            internal bool MatchesPersonId(JObject item) => item[IDColName]?.ToString() == personId;
        }

        private sealed class ListenerTarget
        {
        }

        /// <summary>
        /// Positional records carry the log values with value equality.
        /// </summary>
        private sealed record TimestampedRecord<T0, T1, T2>(T0 DataType, T1 LocalTimestamp, T2 ServerTimestamp);

        private sealed record ValueQuintet<T0, T1, T2, T3, T4>(T0 DataType, T1 DataFingerprint, T2 SecondaryFingerprint, T3 ItemCount, T4 UserAccess);
    }
}
