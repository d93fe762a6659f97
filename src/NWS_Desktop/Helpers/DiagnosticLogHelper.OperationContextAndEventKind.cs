/*
 * Tracks nested diagnostic operations and lists the event kinds that the log records. Creating an
 * OperationContext captures the current ambient context as its parent and then installs itself as
 * the current one. It also serializes and sanitizes its details and claims any event ids scheduled
 * for its event kind. CompleteOperation writes the chain of context records, outermost first.
 * Dispose writes a batch summary for a root context and restores the parent as the ambient
 * context.
 */
using Newtonsoft.Json.Linq;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Holds a prefix and tests strings against it with an ordinal, case-sensitive comparison;
        /// a null Prefix makes StartsWith throw ArgumentNullException.
        /// </summary>
        private sealed class ItemFilter
        {
            public string Prefix;

            internal bool MatchesPrefixFirst(string value)
            {
                return value.StartsWith(Prefix, StringComparison.Ordinal);
            }

            internal bool MatchesPrefixSecond(string value)
            {
                return value.StartsWith(Prefix, StringComparison.Ordinal);
            }

            internal bool MatchesPrefixThird(string value)
            {
                return value.StartsWith(Prefix, StringComparison.Ordinal);
            }
            internal bool MatchesPrefixFourth(string value)
            {
                return value.StartsWith(Prefix, StringComparison.Ordinal);
            }
        }

        private sealed class OperationContext : IDisposable
        {
            internal readonly HashSet<string> AddedKeys = new HashSet<string>();

            internal readonly HashSet<string> ExcludedKeys = new HashSet<string>();

            internal readonly HashSet<string> RemovedKeys = new HashSet<string>();

            internal readonly HashSet<string> RedactedKeys = new HashSet<string>();

            /// <summary>
            /// Maps each key to a nullable count, so a key can be present with no count.
            /// </summary>
            internal readonly Dictionary<string, long?> KeyCounts = new Dictionary<string, long?>();

            /// <summary>
            /// Groups captured values by their type; each entry holds the value, an optional
            /// timestamp and a flag.
            /// </summary>
            internal readonly Dictionary<Type, List<(object, DateTime?, bool)>> CapturedValues = new Dictionary<Type, List<(object, DateTime?, bool)>>();

            internal readonly string BatchName;

            internal readonly JToken Details;

            /// <summary>
            /// Ids claimed from ScheduledEvents for this context's event kind; stays null when none
            /// were scheduled or the lock was busy.
            /// </summary>
            private readonly List<long> eventIds;

            /// <summary>
            /// Set on the first CompleteOperation call, so each context writes its record at most
            /// once.
            /// </summary>
            private bool isWritten;

            internal bool Disposed;

            internal bool IsFailed;

            internal readonly bool IsDetailed;

            internal readonly bool IsSuppressed;

            internal readonly int Depth;

            /// <summary>
            /// Initialized from the ambient slot before the constructor body runs, so it is
            /// whichever context was current when this one was created.
            /// </summary>
            internal readonly OperationContext Parent = Operation.Value;

            /// <summary>
            /// A new GUID for each context; child records refer to it as ParentId.
            /// </summary>
            internal readonly string Id = Guid.NewGuid().ToString(StringResolver.GetString(-280923920));

            internal Dictionary<string, object> Extras;

            public OperationContext(string batchName, object details, LogEventKind? eventKind, bool detailed, bool suppressed)
            {
                // A root context has depth 1, its child 2, and so on.
                Depth = (Parent?.Depth ?? 0) + 1;
                BatchName = batchName;
                // Suppression and detail flags are inherited, so a suppressed parent suppresses
                // every descendant.
                IsSuppressed = suppressed || (Parent != null && Parent.IsSuppressed);
                IsDetailed = detailed || (Parent != null && Parent.IsDetailed);
                try
                {
                    JToken jToken = ((!IsSuppressed && details != null) ? JToken.FromObject(details) : null);
                    // For a named array property, integer entries that are defined DataTypes
                    // values are replaced by their enum names; an undefined integer such as 999
                    // stays numeric.
                    if (jToken?[StringResolver.GetString(-280762915)] is JArray jArray)
                    {
                        for (int j = 0; j < jArray.Count; j++)
                        {
                            if (jArray[j].Type == JTokenType.Integer && Enum.IsDefined(typeof(DataTypes), (int)jArray[j]))
                            {
                                jArray[j] = Enum.GetName(typeof(DataTypes), (int)jArray[j]);
                            }
                        }
                    }
                    Details = ((jToken == null) ? null : DiagnosticLogHelper.SanitizeDetails(jToken, string.Empty, batchName, false, false));
                }
                catch (Exception ex)
                {
                    // A serialization or sanitizing failure is reported and leaves Details null
                    // instead of aborting construction.
                    DiagnosticLogHelper.ReportFailure(ex);
                }
                // TryEnter does not wait, so if the queue lock is held the scheduled ids are left
                // for a later context.
                if (eventKind.HasValue && Monitor.TryEnter(DiagnosticLogHelper.QueueLock))
                {
                    try
                    {
                        if (DiagnosticLogHelper.ScheduledEvents.TryGetValue(eventKind.Value, out List<long> value))
                        {
                            eventIds = value;
                            // Removing the entry means only one context claims a given batch of
                            // scheduled ids.
                            DiagnosticLogHelper.ScheduledEvents.Remove(eventKind.Value);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(DiagnosticLogHelper.QueueLock);
                    }
                }
                // Installs this context as the ambient one; FlushBatch restores Parent when the
                // context is disposed.
                Operation.Value = this;
            }

            internal void CompleteOperation()
            {
                if (isWritten)
                {
                    return;
                }
                isWritten = true;
                // An unnamed or suppressed context is still marked written, so it never writes
                // later.
                if (BatchName == null || IsSuppressed)
                {
                    return;
                }
                OperationContext previous = Operation.Value;
                try
                {
                    // Ancestors are completed first, recursively, so parent records are written
                    // before their children; each write runs with the ambient slot pointing to the
                    // context being written.
                    Operation.Value = Parent;
                    Parent?.CompleteOperation();
                    Operation.Value = this;
                    DiagnosticLogHelper.Write(LogEventKind.OperationContext, this.BatchName, new { ParentId = Parent?.Id, this.Details, EventIds = eventIds, Detailed = this.IsDetailed }, false);
                }
                finally
                {
                    // Restores whichever context was ambient before the call, even if a write
                    // throws.
                    Operation.Value = previous;
                }
            }

            public void Dispose()
            {
                try
                {
                    FlushBatch();
                }
                catch (Exception ex)
                {
                    DiagnosticLogHelper.ReportFailure(ex);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void FlushBatch()
            {
                try
                {
                    FlushExpiredRecords(this);
                    if (Monitor.TryEnter(QueueLock))
                    {
                        try
                        {
                            // A summary is written only for an undisposed root whose three key
                            // sets together hold at least 10 distinct keys; for example, 6 added,
                            // 3 excluded and 2 removed keys with one shared key give 10, so a
                            // summary is written.
                            if (!Disposed && Parent == null && AddedKeys.Union(ExcludedKeys).Union(RemovedKeys).Count() >= 10)
                            {
                                Write(LogEventKind.BatchSummary, BatchName, new
                                {
                                    Added = AddedKeys.Count,
                                    Inserted = ExcludedKeys.Except(AddedKeys).Except(RemovedKeys).Count(),
                                    Removed = RemovedKeys.Count
                                }, false);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(QueueLock);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ReportFailure(ex);
                }
                finally
                {
                    Extras = null;
                    // Runs even on failure, so disposal always pops this context off the ambient
                    // slot.
                    Operation.Value = Parent;
                }
            }
        }

        /// <summary>
        /// Members take sequential values from 0 in declared order, so inserting or reordering
        /// members changes the numbers of all later kinds.
        /// </summary>
        internal enum LogEventKind
        {
            SessionStarted,
            SessionEnded,
            OperationStarted,
            OperationEnded,
            OperationContext,
            OperationCompleted,
            LegacyMessage,
            Error,
            Mutation,
            ReplacementAttempt,
            ReplacementResult,
            RecordVersionAssigned,
            CollectionChanged,
            Baseline,
            SaveScheduled,
            SyncScheduled,
            Skipped,
            ReadStarted,
            ReadCompleted,
            WriteStarted,
            WriteCompleted,
            Failed,
            Comparison,
            PublicationPrepared,
            PublicationCommitted,
            IncomingApplied,
            DuplicateFiltered,
            Expired,
            Email,
            RetentionDeleted,
            EventsDropped,
            StateSummary,
            MaintenanceDecision,
            DataInventory,
            BatchSummary,
            RemoteSharingHistory,
            RemoteSharingHistoryUnavailable,
            AppSendPrepared,
            AppSendAcknowledged,
            AppReceived,
            AppImported,
            AppTransferHistory,
            Diagnostic,
            HistoryImported,
            HistorySent,
            HistoryCreated,
            Imported,
            ImportFailed,
            Warning,
            Success
        }
    }
}

