/*
 * Writes diagnostic entries as JSON into a bounded in-memory queue and hands them off for
 * flushing. Initialize stores the data view model, starts a repeating timer that requests flushes
 * and logs a session-start entry. The Write overloads drop entries for uninitialized state or a
 * suppressed current operation, then call WriteCore. WriteCore converts the details to JSON and
 * enriches them from the chain of OperationContext parents. Under QueueLock it wraps the details
 * in an envelope with session, sequence and active sources, and enqueues the text within a byte
 * budget. QueueFlush runs FlushCore on the thread pool, with _flushQueued keeping it to one
 * pending or running request, while Flush runs FlushCore on the caller's thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Does nothing when TryInitializeState returns false; exceptions are passed to
        /// ReportFailure instead of reaching the caller.
        /// </summary>
        internal static void Initialize(CongregationDataViewModel data)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return;
                }
                InitializeCore(data);
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeCore(CongregationDataViewModel data)
        {
            try
            {
                // _data is replaced on every call, even when the timer already exists, so a later
                // call changes the model used to enrich mutation records.
                _data = data;
                // The timer is created only once, and never after shutdown has started.
                if (_timer != null || Volatile.Read(ref _shuttingDown) != 0)
                {
                    return;
                }
                // Each tick only requests a flush through QueueFlush, so ticks that arrive while a
                // background flush is pending are merged into it. Due time and period are both the
                // delay constant times 1000 ms; with 5 seconds, the first tick comes at 5000 ms
                // and then every 5000 ms.
                _timer = new Timer(_ =>
                {
                    try
                    {
                        QueueFlush();
                    }
                    catch (Exception error)
                    {
                        ReportFailure(error);
                    }
                }, null, ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS * 1000, ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS * 1000);
                // Passing checkpoint true makes WriteCore request a flush as soon as the
                // session-start entry is queued; the version is built from the major and minor
                // constants with 1 as the third value.
                Write(LogEventKind.SessionStarted, StringResolver.GetString(-280758031), new VersionInfo<string, int, int>(ProgramConstants.MAJOR_VERSION, ProgramConstants.MINOR_VERSION, 1), true);
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }

        /// <summary>
        /// Only the innermost operation's suppression is checked here; WriteCore also checks every
        /// ancestor.
        /// </summary>
        internal static void Write(LogEventKind kind, string component, object details = null, bool checkpoint = false)
        {
            try
            {
                if (!TryInitializeState() || Operation.Value?.IsSuppressed == true)
                {
                    return;
                }
                WriteCore(kind, component, details, checkpoint);
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }

        /// <summary>
        /// The delegate runs only after the checks pass, so costly details are never built for
        /// entries that get skipped; a null delegate means null details.
        /// </summary>
        internal static void Write(LogEventKind kind, string component, Func<object> details, bool checkpoint = false)
        {
            try
            {
                if (!TryInitializeState() || Operation.Value?.IsSuppressed == true)
                {
                    return;
                }
                WriteCore(kind, component, details != null ? details.Invoke() : null, checkpoint);
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }

        /// <summary>
        /// Enriches and enqueues one entry; callers must have passed the initialization check, and
        /// every exception goes to ReportFailure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteCore(LogEventKind kind, string component, object details, bool checkpoint)
        {
            // Because && binds tighter than ||, this reads as: skip while a failure is being
            // reported, or skip after shutdown unless the entry is SessionEnded.
            if (_reportingFailure || Volatile.Read(ref _shuttingDown) != 0 && kind != LogEventKind.SessionEnded)
            {
                return;
            }
            try
            {
                int i;
                OperationContext operation;
                // Null details give a null payload, so every later check that needs the payload to
                // be a JObject fails and no enrichment happens.
                JToken payload = details == null ? null : JToken.FromObject(details);
                // Integer elements of this array that are defined DataTypes values are replaced in
                // place by the enum member name; undefined integers and non-integer elements are
                // left as they are.
                if (payload?[StringResolver.GetString(-280762915)] is JArray types)
                {
                    for (i = 0; i < types.Count; i++)
                    {
                        if (types[i].Type == JTokenType.Integer && Enum.IsDefined(typeof(DataTypes), types[i].Value<int>()))
                        {
                            types[i] = Enum.GetName(typeof(DataTypes), types[i].Value<int>());
                        }
                    }
                }
                // Device events are dropped before any operation state or queue state is touched.
                if (IsDeviceEvent(component, payload))
                {
                    return;
                }
                // A mutation raised while some operation in the chain is disposed but not failed
                // is relabelled ReplacementAttempt; the first such operation found ends the
                // search.
                if (kind == LogEventKind.Mutation)
                {
                    for (operation = Operation.Value; operation != null; operation = operation.Parent)
                    {
                        if (operation.Disposed && !operation.IsFailed)
                        {
                            kind = LogEventKind.ReplacementAttempt;
                            break;
                        }
                    }
                }
                // Any suppressed ancestor, or any ancestor whose batch name and details count as a
                // device event, drops the entry.
                for (operation = Operation.Value; operation != null; operation = operation.Parent)
                {
                    if (operation.IsSuppressed || IsDeviceEvent(operation.BatchName, operation.Details))
                    {
                        return;
                    }
                }
                // This block and the two after it each set the same marker key on a matching
                // mutation payload when an ancestor has a particular batch name; the innermost
                // match wins.
                if (kind == LogEventKind.Mutation && component == StringResolver.GetString(-280758196) && payload is JObject modifiedObject)
                {
                    for (operation = Operation.Value; operation != null; operation = operation.Parent)
                    {
                        if (operation.BatchName == StringResolver.GetString(-280776902))
                        {
                            modifiedObject[StringResolver.GetString(-280776859)] = StringResolver.GetString(-280776855);
                            break;
                        }
                    }
                }
                if (kind == LogEventKind.Mutation && component == StringResolver.GetString(-280763088) && payload is JObject dataChangedObject)
                {
                    for (operation = Operation.Value; operation != null; operation = operation.Parent)
                    {
                        if (operation.BatchName == StringResolver.GetString(-280776882))
                        {
                            dataChangedObject[StringResolver.GetString(-280776859)] = StringResolver.GetString(-280777033);
                            break;
                        }
                    }
                }
                if (kind == LogEventKind.Mutation && component == StringResolver.GetString(-280763267) && payload is JObject applicableRuleObject)
                {
                    for (operation = Operation.Value; operation != null; operation = operation.Parent)
                    {
                        if (operation.BatchName == StringResolver.GetString(-280777079))
                        {
                            // Any missing node along the three-level path counts as false, which
                            // selects the second marker value.
                            bool sharingEnabled = applicableRuleObject[StringResolver.GetString(-280758267)]?[StringResolver.GetString(-280922194)]?[StringResolver.GetString(-280758261)]?.Value<bool>() == true;
                            applicableRuleObject[StringResolver.GetString(-280776859)] = sharingEnabled ? StringResolver.GetString(-280777002) : StringResolver.GetString(-280776967);
                            break;
                        }
                    }
                }
                // The lock is tried without waiting: when another thread holds it, the entry is
                // counted in _dropped and the caller is never blocked.
                if (!Monitor.TryEnter(QueueLock))
                {
                    Interlocked.Increment(ref _dropped);
                    return;
                }
                try
                {
                    JObject record;
                    // Shutdown is checked again because it may have started between the first
                    // check and taking the lock.
                    if (Volatile.Read(ref _shuttingDown) != 0 && kind != LogEventKind.SessionEnded)
                    {
                        return;
                    }
                    if (kind == LogEventKind.Mutation || kind == LogEventKind.ReplacementAttempt)
                    {
                        // record refers to the same object as payload, so fields written here also
                        // appear in the sanitized details of the envelope.
                        record = payload as JObject;
                        if (record != null)
                        {
                            try
                            {
                                // If building the person and version value throws, the catch
                                // stores the fallback placeholder in its place; the shared person
                                // ID may already have been written.
                                record[StringResolver.GetString(-280775834)] = _data?.Settings?.SharedPersonID;
                                record[StringResolver.GetString(-280777174)] = _data == null ? StringResolver.GetString(-280777209) : SharingLogBuilder.GetPersonAndVersion(_data);
                            }
                            catch { record[StringResolver.GetString(-280777174)] = StringResolver.GetString(-280777209); }
                            string remoteOperation = component;
                            bool sharingAttempt = false;
                            long remoteReference = 0;
                            // The walk goes from innermost to outermost, so the outermost ancestor
                            // that carries an operation name, a reference or a nonzero identifier
                            // sets those values. sharingAttempt becomes true if any ancestor
                            // qualifies.
                            for (operation = Operation.Value; operation != null; operation = operation.Parent)
                            {
                                if (operation.Details?[StringResolver.GetString(-280773561)]?.Value<bool>() == true || operation.BatchName == StringResolver.GetString(-280771592) || operation.BatchName == StringResolver.GetString(-280769046)) sharingAttempt = true;
                                if (operation.Details?[StringResolver.GetString(-280965621)] != null) remoteOperation = operation.Details[StringResolver.GetString(-280965621)].ToString();
                                if (operation.Details?[StringResolver.GetString(-280776012)] != null) remoteReference = operation.Details[StringResolver.GetString(-280776012)].Value<long>();
                                if ((operation.Details?[StringResolver.GetString(-280757251)]?.Value<long>() ?? 0) != 0) record[StringResolver.GetString(-280757251)] = operation.Details[StringResolver.GetString(-280757251)].DeepClone();
                            }
                            record[StringResolver.GetString(-280773561)] = sharingAttempt;
                            // This flag is only ever set to true, never false.
                            for (operation = Operation.Value; operation != null; operation = operation.Parent)
                            {
                                if (operation.Details?[StringResolver.GetString(-280757875)]?.Value<bool>() == true)
                                {
                                    record[StringResolver.GetString(-280757875)] = true;
                                }
                            }
                            // workType joins the remote operation with three record fields, using
                            // the separator; a missing field adds an empty segment. Replacement
                            // history is checked first, keyed by operation and reference, and only
                            // when the reference is nonzero. Its items are filtered by the
                            // identifier copied from an ancestor, or all are kept when there is
                            // none. Otherwise record history for workType is used, and if neither
                            // matches, a status marker is set.
                            if (sharingAttempt)
                            {
                                string separator = StringResolver.GetString(-280921364);
                                string workType = remoteOperation + separator + record[StringResolver.GetString(-280967211)]?.ToString() + separator + record[StringResolver.GetString(-280775881)]?.ToString() + separator + record[StringResolver.GetString(-280777117)]?.ToString();
                                JObject[] similarWork = remoteReference != 0 && RemoteReplacementHistory.TryGetValue(remoteOperation + separator + remoteReference.ToString(), out JArray currentWork)
                                    ? currentWork.OfType<JObject>().Where(item => record[StringResolver.GetString(-280757251)] == null || item[StringResolver.GetString(-280757298)]?.ToString() == record[StringResolver.GetString(-280757251)].ToString()).ToArray()
                                    : Array.Empty<JObject>();
                                if (similarWork.Length > 0)
                                {
                                    record[StringResolver.GetString(-280777093)] = new JArray(similarWork.Select(item => item.DeepClone()));
                                }
                                else if (RemoteRecordHistory.TryGetValue(workType, out JArray remoteDiffs))
                                {
                                    record[StringResolver.GetString(-280777093)] = remoteDiffs.DeepClone();
                                }
                                else
                                {
                                    record[StringResolver.GetString(-280777134)] = StringResolver.GetString(-280778326);
                                }
                                // More than one prior difference overwrites the status with a
                                // different marker.
                                if (record[StringResolver.GetString(-280777093)] is JArray repeatedDifferences && repeatedDifferences.Count > 1)
                                {
                                    record[StringResolver.GetString(-280777134)] = StringResolver.GetString(-280778445);
                                }
                            }
                        }
                    }
                    // Only runs for IncomingApplied summaries that have an active operation. The
                    // action maps to a key prefix: one action maps to its own scope, three others
                    // share a second scope, and any other action is used unchanged.
                    if (kind == LogEventKind.IncomingApplied && payload is JObject incomingSummary && Operation.Value != null)
                    {
                        var filter = new ItemFilter();
                        string summaryAction = incomingSummary[StringResolver.GetString(-280965621)]?.ToString();
                        string summaryScope = summaryAction == StringResolver.GetString(-280758160) ? StringResolver.GetString(-280922366) : new[] { StringResolver.GetString(-280758177), StringResolver.GetString(-280757328), StringResolver.GetString(-280757368) }.Contains(summaryAction) ? StringResolver.GetString(-280758196) : summaryAction;
                        filter.Prefix = summaryScope + StringResolver.GetString(-280921364);
                        OperationContext current = Operation.Value;
                        // Each key is counted in only one group, in the order added, removed,
                        // excluded, redacted, because each later set excludes the keys already
                        // counted; every group is further filtered by its ItemFilter predicate.
                        string[] added = current.AddedKeys.Where(filter.MatchesPrefixFirst).ToArray();
                        string[] removed = current.RemovedKeys.Except(added).Where(filter.MatchesPrefixSecond).ToArray();
                        string[] excluded = current.ExcludedKeys.Except(added).Except(removed).Where(filter.MatchesPrefixThird).ToArray();
                        int redacted = current.RedactedKeys.Except(added).Except(removed).Except(excluded).Count(filter.MatchesPrefixFourth);
                        incomingSummary[StringResolver.GetString(-280773287)] = added.Length;
                        incomingSummary[StringResolver.GetString(-280773464)] = excluded.Length;
                        incomingSummary[StringResolver.GetString(-280773499)] = removed.Length;
                        incomingSummary[StringResolver.GetString(-280773482)] = redacted;
                        // The remainder is the payload total (0 if missing) minus the four counts,
                        // clamped at zero. A total of 10 with counts 3, 2, 1, 1 gives 3; a total
                        // of 5 with the same counts gives 0.
                        incomingSummary[StringResolver.GetString(-280773395)] = Math.Max(0, (incomingSummary[StringResolver.GetString(-280775977)]?.Value<int>() ?? 0) - added.Length - removed.Length - excluded.Length - redacted);
                    }
                    // The operation is completed before the envelope is built, and this happens
                    // even if the entry is later dropped for size.
                    Operation.Value?.CompleteOperation();
                    // The sequence is incremented under QueueLock, so numbers rise in enqueue
                    // order; an entry dropped for size still uses up a number, which leaves a gap.
                    JObject completed = new JObject
                    {
                        [StringResolver.GetString(-280778580)] = 1,
                        [StringResolver.GetString(-280758227)] = DateTime.UtcNow,
                        [StringResolver.GetString(-280758174)] = Session,
                        [StringResolver.GetString(-280778573)] = ++_sequence,
                        [StringResolver.GetString(-280757413)] = Operation.Value?.Id,
                        [StringResolver.GetString(-280757445)] = kind.ToString(),
                        [StringResolver.GetString(-280757589)] = component,
                        [StringResolver.GetString(-280757560)] = new JArray(ActiveSources.Select(item => item.Key.ToString())),
                        [StringResolver.GetString(-280758217)] = SanitizeDetails(payload, string.Empty, component, kind == LogEventKind.Mutation || kind == LogEventKind.ReplacementAttempt, kind == LogEventKind.MaintenanceDecision || kind == LogEventKind.Comparison)
                    };
                    // Sequence numbers of scheduled saves and syncs are kept per kind, with each
                    // list capped at 4096 by removing the oldest number first.
                    if (kind == LogEventKind.SaveScheduled || kind == LogEventKind.SyncScheduled)
                    {
                        if (!ScheduledEvents.TryGetValue(kind, out List<long> events))
                        {
                            ScheduledEvents[kind] = events = new List<long>();
                        }
                        if (events.Count >= 4096)
                        {
                            events.RemoveAt(0);
                        }
                        events.Add(_sequence);
                    }
                    string json = completed.ToString(Formatting.None);
                    // Each entry is budgeted at its UTF-8 length plus one byte, so 120 bytes of
                    // JSON counts as 121.
                    int bytes = Encoding.UTF8.GetByteCount(json) + 1;
                    // An entry over budget is counted as dropped, and the key bookkeeping below is
                    // skipped for it as well.
                    if (_queuedBytes + bytes > MaximumQueuedBytes)
                    {
                        Interlocked.Increment(ref _dropped);
                    }
                    else
                    {
                        Pending.Enqueue(json);
                        _queuedBytes += bytes;
                        // The key is component, separator and record identifier. For each
                        // operation up the chain, its count value is stored and, except for
                        // RecordVersionAssigned, the key is placed in exactly one of the added,
                        // removed or excluded sets. The walk stops after updating the first
                        // disposed, non-failed operation.
                        if (kind == LogEventKind.Mutation || kind == LogEventKind.ReplacementAttempt || kind == LogEventKind.RecordVersionAssigned)
                        {
                            record = payload as JObject;
                            if (record != null && record[StringResolver.GetString(-280967211)] != null)
                            {
                                for (operation = Operation.Value; operation != null; operation = operation.Parent)
                                {
                                    string key = component + StringResolver.GetString(-280921364) + record[StringResolver.GetString(-280967211)]?.ToString();
                                    operation.KeyCounts[key] = record[StringResolver.GetString(-280775881)]?.Value<long?>();
                                    if (kind != LogEventKind.RecordVersionAssigned)
                                    {
                                        if (record[StringResolver.GetString(-280757792)]?.ToString() == StringResolver.GetString(-280772934))
                                        {
                                            operation.AddedKeys.Add(key);
                                        }
                                        else if (record[StringResolver.GetString(-280757792)]?.ToString() == StringResolver.GetString(-280774419) || record[StringResolver.GetString(-280758267)]?[StringResolver.GetString(-280922194)]?[StringResolver.GetString(-280758261)]?.Value<bool>() == true)
                                        {
                                            operation.RemovedKeys.Add(key);
                                        }
                                        else
                                        {
                                            operation.ExcludedKeys.Add(key);
                                        }
                                    }
                                    if (operation.Disposed && !operation.IsFailed)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // A checkpoint, or reaching BatchBytes, requests a background flush;
                    // QueueFlush only queues work, so the lock is not held during the flush
                    // itself.
                    if (checkpoint || _queuedBytes >= BatchBytes)
                    {
                        QueueFlush();
                    }
                }
                finally
                {
                    Monitor.Exit(QueueLock);
                }
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }

        private static void QueueFlush()
        {
            // Exchange returns the previous value: 1 means a flush is already pending or running,
            // so this request is merged into it.
            if (Interlocked.Exchange(ref _flushQueued, 1) != 0)
            {
                return;
            }
            try
            {
                // The work item clears the flag when it finishes, whether or not it succeeded, so
                // later ticks can queue again.
                if (!ThreadPool.QueueUserWorkItem(flush =>
                {
                    try
                    {
                        FlushCore();
                    }
                    catch (Exception error)
                    {
                        ReportFailure(error);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _flushQueued, 0);
                    }
                }))
                {
                    // The flag is cleared right away if queuing returns false or throws; otherwise
                    // no flush could ever be queued again.
                    Interlocked.Exchange(ref _flushQueued, 0);
                }
            }
            catch (Exception error)
            {
                Interlocked.Exchange(ref _flushQueued, 0);
                ReportFailure(error);
            }
        }

        /// <summary>
        /// Flushes on the caller's thread without using _flushQueued, so it can run at the same
        /// time as a background flush; does nothing when state cannot be initialized.
        /// </summary>
        internal static void Flush()
        {
            try
            {
                if (!TryInitializeState())
                {
                    return;
                }
                FlushCore();
            }
            catch (Exception error)
            {
                ReportFailure(error);
            }
        }
    }
}
