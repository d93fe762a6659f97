/*
 * Writes queued diagnostic records to disk, reports the logger's own failures to a separate error
 * log, and opens and closes the operation scopes that group record changes. FlushCore holds
 * FileLock for the whole flush and briefly takes QueueLock inside it to drain Pending. It wraps
 * the drained records in one envelope, compresses and protects it, and appends it as a
 * length-prefixed frame to a rolling part file. If any step throws, the records go back on the
 * queue within the byte limit. Every public entry point catches its own exceptions and sends them
 * to ReportFailure, which throttles them and hands them to a thread-pool writer. Most of these
 * entry points return null when state cannot be initialised or something throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Lock order is FileLock first, then QueueLock, so only one flush writes at a time, while
        /// producers are blocked only for the short drain step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FlushCore()
        {
            lock (FileLock)
            {
                // Declared outside the try so the catch block can put back the records that were
                // already taken off Pending when the write failed.
                List<string> batch = new List<string>();
                try
                {
                    Directory.CreateDirectory(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER);
                    lock (QueueLock)
                    {
                        // The dropped counter is read and reset in one atomic step and turned into
                        // a single EventsDropped record. For example, 5 drops since the last flush
                        // produce one record with N = 5, queued after the records already pending.
                        long dropped = Interlocked.Exchange(ref _dropped, 0);
                        if (dropped > 0)
                        {
                            Pending.Enqueue(new JObject
                            {
                                [nameof(PersistedRecord.V)] = 1,
                                [nameof(PersistedRecord.T)] = DateTime.UtcNow,
                                [nameof(PersistedRecord.S)] = Session,
                                [nameof(PersistedRecord.Q)] = ++_sequence,
                                [nameof(PersistedRecord.K)] = LogEventKind.EventsDropped.ToString(),
                                [nameof(PersistedRecord.N)] = dropped
                            }.ToString(Formatting.None));
                        }

                        // Takes every pending record, so each flush empties the queue completely.
                        while (Pending.Count > 0)
                        {
                            batch.Add(Pending.Dequeue());
                        }

                        // The byte total is reset because the queue is now empty; the catch block
                        // rebuilds it if the records come back.
                        _queuedBytes = 0;
                    }

                    if (batch.Count > 0)
                    {
                        // Each record is followed by one separator, including the last. For
                        // example, the batch [a, b] becomes "a{sep}b{sep}".
                        JObject envelope = new JObject
                        {
                            [nameof(PersistedRecordEnvelope.V)] = 1,
                            [nameof(PersistedRecordEnvelope.R)] = string.Join(DiagnosticLogSchema.RecordSeparator, batch) +
                                DiagnosticLogSchema.RecordSeparator
                        };
                        // The envelope JSON is gzip-compressed, protected for the current user
                        // with the schema key, and the resulting string is encoded as UTF-8 bytes
                        // for the frame.
                        byte[] data = Encoding.UTF8.GetBytes(EncryptionHelper.ProtectForCurrentUser(
                            GzipStringCodec.Compress(envelope.ToString(Formatting.None)), DiagnosticLogSchema.EncryptionKey));
                        // A new part file starts when there is no current file, when the UTC day
                        // has changed, or when this frame would push the file past
                        // MaximumQueuedBytes. The extra 8 bytes are the two Int32 header values
                        // written below. If the limit were 1000, a 900-byte file plus a 150-byte
                        // frame gives 1058, so a new part is started.
                        if (_file == null || _fileDay != DateTime.UtcNow.Date ||
                            new FileInfo(_file).Length + data.Length + 8 > MaximumQueuedBytes)
                        {
                            // The name is the session file name, the marker, and a four-digit part
                            // counter; the third roll gives "0003".
                            _file = Path.Combine(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER,
                                SessionFile + DiagnosticLogSchema.LogFileMarker + (++_part).ToString("0000") +
                                DiagnosticLogSchema.LogFileExtension);
                            _fileDay = DateTime.UtcNow.Date;
                            // Setting this to MinValue makes the cleanup pass below run on every
                            // flush that opens a new part file.
                            _lastCleanup = DateTime.MinValue;
                        }
                        // Append creates the file if it is missing, and FileShare.Read lets
                        // readers open the log while it is being written.
                        using (FileStream stream = new FileStream(_file, FileMode.Append, FileAccess.Write,
                            FileShare.Read))
                        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
                        {
                            // Each frame is an Int32 with the value 1, then the Int32 payload
                            // length, then the payload. BinaryWriter writes both integers
                            // little-endian, and leaveOpen lets the outer using dispose the
                            // stream.
                            writer.Write(1);
                            writer.Write(data.Length);
                            writer.Write(data);
                            writer.Flush();
                            // Flush(true) also asks the operating system to write its buffers to
                            // the disk before the file is closed.
                            stream.Flush(true);
                        }
                    }

                    // Cleanup runs at most once an hour, unless a new part file has just reset the
                    // timestamp.
                    if (DateTime.UtcNow - _lastCleanup > TimeSpan.FromHours(1))
                    {
                        _lastCleanup = DateTime.UtcNow;
                        // Lists every file in the folder with the log extension, including parts
                        // from other sessions.
                        List<FileInfo> oldFiles = new DirectoryInfo(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER)
                            .GetFiles(string.Concat("*", DiagnosticLogSchema.LogFileExtension))
                            .OrderBy(a => a.LastWriteTime).ToList();
                        // The file being written is skipped so a live part is never deleted.
                        foreach (FileInfo file in oldFiles.Where(a => a.FullName != _file))
                        {
                            // A file is deleted only when its UTC last-write time is older than
                            // LOCAL_LOG_FILES_MAX_DAYS; newer files stay whatever their number.
                            if (file.LastWriteTimeUtc < DateTime.UtcNow.AddDays(-ProgramConstants.LOCAL_LOG_FILES_MAX_DAYS))
                            {
                                file.Delete();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the path makes the next flush start a fresh part file instead of
                    // appending to the one that failed.
                    _file = null;
                    lock (QueueLock)
                    {
                        // The failed batch is queued again ahead of records added since, so order
                        // is kept. Any record that would push the total past MaximumQueuedBytes is
                        // counted as dropped, and that count becomes an EventsDropped record on
                        // the next flush.
                        string[] remaining = Pending.ToArray();
                        Pending.Clear();
                        _queuedBytes = 0;
                        foreach (string record in batch.Concat(remaining))
                        {
                            // Each record counts as its UTF-8 byte length plus one.
                            int size = Encoding.UTF8.GetByteCount(record) + 1;
                            if (_queuedBytes + size > MaximumQueuedBytes)
                            {
                                Interlocked.Increment(ref _dropped);
                                continue;
                            }

                            Pending.Enqueue(record);
                            _queuedBytes += size;
                        }
                    }

                    // Called while FileLock is still held; ReportFailure only queues work and does
                    // not write the error log itself.
                    ReportFailure(ex);
                }
            }
        }

        /// <summary>
        /// Must never throw or block, because every catch block in the logger calls it.
        /// </summary>
        private static void ReportFailure(Exception ex)
        {
            // Returns at once while the _reportingFailure flag is set.
            if (_reportingFailure)
            {
                return;
            }

            // The report counter is not reset here, so after 16 reports every later call only adds
            // to the suppressed count.
            if (Interlocked.Increment(ref _failureReports) > 16)
            {
                Interlocked.Increment(ref _suppressedFailures);
                return;
            }

            try
            {
                // TryEnter keeps callers from waiting; a contended lock counts the failure as
                // suppressed instead of stalling the thread that failed.
                if (!Monitor.TryEnter(FailureLock))
                {
                    Interlocked.Increment(ref _suppressedFailures);
                    return;
                }

                try
                {
                    // At most 16 exceptions wait in the queue; overflow only raises the suppressed
                    // count, which is written with the next entry.
                    if (PendingFailures.Count < 16)
                    {
                        PendingFailures.Enqueue(ex);
                    }
                    else
                    {
                        Interlocked.Increment(ref _suppressedFailures);
                    }

                    // If a writer is already scheduled, its loop will also pick up the exception
                    // just queued, so no second work item is needed.
                    if (_failureLogQueued != 0)
                    {
                        return;
                    }

                    // The flag is set under FailureLock, and the writer clears it under the same
                    // lock once the queue is empty. Each queued exception is therefore either seen
                    // by a running writer or leads to a new work item.
                    _failureLogQueued = 1;
                }
                finally
                {
                    Monitor.Exit(FailureLock);
                }

                // If the thread pool refuses the item, the flag is cleared so a later failure can
                // try again; the queued exception stays queued.
                if (!ThreadPool.QueueUserWorkItem(_ => WriteFailureLogsCore()))
                {
                    Interlocked.Exchange(ref _failureLogQueued, 0);
                }
            }
            catch
            {
                // Any exception here is swallowed after clearing the flag, so a failure in failure
                // reporting cannot spread to the caller.
                Interlocked.Exchange(ref _failureLogQueued, 0);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and drains PendingFailures one entry at a time, ending only
        /// when the queue is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteFailureLogsCore()
        {
            while (true)
            {
                Exception ex;
                int suppressed;
                lock (FailureLock)
                {
                    // The flag is cleared under the same lock that ReportFailure checks, so no
                    // exception can be queued without a writer to handle it.
                    if (PendingFailures.Count == 0)
                    {
                        _failureLogQueued = 0;
                        break;
                    }

                    ex = PendingFailures.Dequeue();
                    // Each entry carries the number of failures suppressed since the previous
                    // entry; the count is then reset to zero.
                    suppressed = Interlocked.Exchange(ref _suppressedFailures, 0);
                }

                try
                {
                    // The file write happens outside FailureLock so slow disk I/O does not make
                    // ReportFailure count new failures as suppressed.
                    Directory.CreateDirectory(ProgramConstants.ERROR_LOGS_FOLDER);
                    DateTime now = DateTime.Now;
                    // The file name comes from LogWriter's date format applied to local time. Each
                    // entry is the timestamp, "[Error]", the exception text and the suppressed
                    // count, followed by a blank line. Write errors are swallowed so the loop
                    // cannot throw on the pool thread.
                    File.AppendAllText(Path.Combine(ProgramConstants.ERROR_LOGS_FOLDER, now.ToString(NWS_Desktop.DataConnection.LogWriter.LOG_FILE_DATE_FORMAT) + NWS_Desktop.DataConnection.LogWriter.LOG_FILE_EXTENSION),
                        now.ToString("yyyy-MM-dd HH:mm:ss") + ": [Error]" + ex + Environment.NewLine +
                        "Additional Errors: " + suppressed + Environment.NewLine + Environment.NewLine);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns an operation scope, or null when state cannot be initialised or an error occurs.
        /// A C# using statement accepts null, so callers can wrap the call without checking.
        /// </summary>
        internal static IDisposable BeginOperation(string component, object details = null,
            LogEventKind? scheduledKind = null, bool readingExistingData = false, bool suppressDiagnostics = false)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return null;
                }

                return BeginOperationCore(component, details, scheduledKind, readingExistingData, suppressDiagnostics);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        /// <summary>
        /// The details callback runs only after initialisation succeeds, so nothing is built when
        /// logging is off; an exception thrown by the callback is reported and null is returned.
        /// </summary>
        internal static IDisposable BeginOperation(string component, Func<object> details,
            LogEventKind? scheduledKind = null, bool readingExistingData = false, bool suppressDiagnostics = false)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return null;
                }

                return BeginOperationCore(component, details == null ? null : details(), scheduledKind,
                    readingExistingData, suppressDiagnostics);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        /// <summary>
        /// Refuses to nest more than 64 scopes: if the ambient operation already has depth 64 or
        /// more, no new context is created and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDisposable BeginOperationCore(string component, object details = null,
            LogEventKind? scheduledKind = null, bool readingExistingData = false, bool suppressDiagnostics = false)
        {
            try
            {
                if (Operation.Value?.Depth >= 64)
                {
                    return null;
                }

                return new OperationContext(component, details, scheduledKind, readingExistingData,
                    suppressDiagnostics);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        internal static IDisposable BeginSharedReplacement(DataTypes type, object originalData)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return null;
                }

                return BeginSharedReplacementCore(type, originalData);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        /// <summary>
        /// Opens a "SharedData" scope and snapshots the original records so
        /// CompleteSharedReplacement can later find the ones the replacement removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDisposable BeginSharedReplacementCore(DataTypes type, object originalData)
        {
            OperationContext result = BeginOperationCore("SharedData",
                new { DataType = type.ToString(), Replacement = true }) as OperationContext;
            if (result == null)
            {
                return null;
            }

            // CompleteSharedReplacementCore goes on only for contexts with this flag set, so the
            // flag marks contexts created here.
            result.Disposed = true;
            try
            {
                // Baseline keys have the form "model|id"; for a model named Widget with id 42 the
                // key is "Widget|42". A later item with the same key replaces the earlier one.
                Dictionary<string, object> originals = new Dictionary<string, object>(StringComparer.Ordinal);
                IEnumerable original = originalData as IEnumerable;
                // A string is treated as one value even though it is enumerable, and a
                // non-enumerable value is wrapped in a one-element array. A null originalData
                // therefore gives an empty baseline.
                IEnumerable source = original != null && !(originalData is string)
                    ? original
                    : new object[] { originalData };
                foreach (object value in source)
                {
                    if (value == null)
                    {
                        continue;
                    }

                    Dictionary<string, (JsonProperty Property, int Index)> properties = GetScalarProperties(value.GetType());
                    // A0 is used as the identity when it exists, otherwise UniqueId; items with
                    // neither are not put in the baseline.
                    if (properties.TryGetValue("A0", out (JsonProperty Property, int Index) field) ||
                        properties.TryGetValue("UniqueId", out field))
                    {
                        // The name falls back to the CLR type name here, while RecordRequestCore
                        // falls back to an empty string.
                        string modelName = ModelNames.TryGetValue(value.GetType(), out string configuredName)
                            ? configuredName : value.GetType().Name;
                        originals[modelName + "|" + field.Property.ValueProvider.GetValue(value)] = value;
                    }
                }

                // If building the map throws, Extras is not assigned here; the scope is still
                // returned and the error is reported.
                result.Extras = originals;
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }

            return result;
        }

        internal static void CompleteSharedReplacement(IDisposable operation, bool applied,
            object currentData = null, bool? restored = null)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return;
                }

                CompleteSharedReplacementCore(operation, applied, currentData, restored);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CompleteSharedReplacementCore(IDisposable operation, bool applied,
            object currentData, bool? restored)
        {
            OperationContext current = operation as OperationContext;
            // Returns unless the context came from BeginSharedReplacementCore and has not been
            // completed yet. Setting IsFailed below makes any second completion call for the same
            // context stop here.
            if (current == null || !current.Disposed || current.IsFailed)
            {
                return;
            }

            try
            {
                // Removed records are found only when the replacement was applied, a baseline
                // exists and the current data is an enumerable other than a string.
                if (applied && current.Extras != null && currentData is IEnumerable currentItems &&
                    !(currentData is string))
                {
                    HashSet<string> currentKeys = new HashSet<string>(StringComparer.Ordinal);
                    foreach (object value in currentItems)
                    {
                        if (value == null)
                        {
                            continue;
                        }

                        Dictionary<string, (JsonProperty Property, int Index)> properties = GetScalarProperties(value.GetType());
                        if (properties.TryGetValue("A0", out (JsonProperty Property, int Index) field) ||
                            properties.TryGetValue("UniqueId", out field))
                        {
                            string modelName = ModelNames.TryGetValue(value.GetType(), out string configuredName)
                                ? configuredName : value.GetType().Name;
                            currentKeys.Add(modelName + "|" + field.Property.ValueProvider.GetValue(value));
                        }
                    }

                    // Every baseline key missing from the current data is recorded as a
                    // replacement with no new value. With baseline {X|1, X|2} and current {X|2,
                    // X|3}, only X|1 is recorded.
                    foreach (KeyValuePair<string, object> removed in current.Extras.Where(a =>
                        !currentKeys.Contains(a.Key)))
                    {
                        RecordReplacement(removed.Value, null);
                    }
                }

                current.IsFailed = true;
                // RetiredRecords counts excluded keys that were neither added nor removed. With
                // excluded {a, b, c}, added {a} and removed {b}, it is 1.
                Write(LogEventKind.ReplacementResult, "SharedData",
                    new
                    {
                        PersistedJSON = current.Details?[DiagnosticLogSchema.PersistedJsonField],
                        Applied = applied,
                        Restored = restored,
                        HasBaseline = current.Extras != null,
                        ChangedRecords = current.AddedKeys.Count,
                        RetiredRecords = current.ExcludedKeys.Except(current.AddedKeys).Except(current.RemovedKeys).Count(),
                        BaselineRetired = current.RemovedKeys.Count,
                        SourceCurrentRetired = current.RedactedKeys.Count
                    });

                // A replacement that was not applied still writes its result but passes no keys up
                // to the enclosing scopes.
                if (!applied)
                {
                    return;
                }

                // If QueueLock is contended, the propagation is skipped and counted as dropped
                // rather than waiting.
                if (!Monitor.TryEnter(QueueLock))
                {
                    Interlocked.Increment(ref _dropped);
                    return;
                }

                try
                {
                    // Each key set is merged into every enclosing scope, not only the direct
                    // parent, so outer operations see changes made in nested replacements.
                    for (OperationContext ancestor = current.Parent; ancestor != null; ancestor = ancestor.Parent)
                    {
                        ancestor.AddedKeys.UnionWith(current.AddedKeys);
                        ancestor.ExcludedKeys.UnionWith(current.ExcludedKeys);
                        ancestor.RemovedKeys.UnionWith(current.RemovedKeys);
                        ancestor.RedactedKeys.UnionWith(current.RedactedKeys);
                    }
                }
                finally
                {
                    Monitor.Exit(QueueLock);
                }
            }
            finally
            {
                // Runs on every path after the first check, so the baseline objects are released
                // once completion has been attempted.
                current.Extras = null;
            }
        }

        internal static IDisposable BeginDutyAutoAssign(DateTime startDate, int weeks,
            ScheduleGroupings period, List<int> types, DutyMatchModes recentFilter)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return null;
                }

                return BeginDutyAutoAssignCore(startDate, weeks, period, types, recentFilter);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds the details in its own try, so a failure there, such as a null types list making
        /// Select throw, still opens the scope with null details.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDisposable BeginDutyAutoAssignCore(DateTime startDate, int weeks,
            ScheduleGroupings period, List<int> types, DutyMatchModes recentFilter)
        {
            object details = null;
            try
            {
                details = new
                {
                    StartDate = startDate,
                    Weeks = weeks,
                    Period = period.ToString(),
                    RecentFilter = recentFilter.ToString(),
                    Types = types.Select(a => a.ToString()).ToArray(),
                    MinimumTimeBetweenDuties = _data.Settings.MinimumTimeBetweenDuties
                };
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }

            // Goes back through the public BeginOperation, which checks initialisation again and
            // catches its own errors.
            return BeginOperation("DutyCalendar", details);
        }

        internal static void SetActiveSource(SharingDataChangeSource source, bool active)
        {
            try
            {
                if (!TryInitializeState())
                {
                    return;
                }

                SetActiveSourceCore(source, active);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        /// <summary>
        /// ActiveSources is used as a set with unused byte values: adding a source that is already
        /// there, or removing one that is absent, changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetActiveSourceCore(SharingDataChangeSource source, bool active)
        {
            if (active)
            {
                ActiveSources.TryAdd(source, default(byte));
            }
            else
            {
                ActiveSources.TryRemove(source, out byte ignored);
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one leaves the initialisation check to the core method,
        /// where it is tested after the cheaper null and Device checks.
        /// </summary>
        internal static void RecordRequest(object item, bool deleted, bool fromSharing,
            bool fromApp, object id = null)
        {
            try
            {
                RecordRequestCore(item, deleted, fromSharing, fromApp, id);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordRequestCore(object item, bool deleted, bool fromSharing,
            bool fromApp, object id = null)
        {
            // Nulls, Device objects and requests inside a suppressed operation produce no event.
            if (item == null || item is Device || !TryInitializeState() || Operation.Value?.IsSuppressed == true)
            {
                return;
            }

            Type type = item.GetType();
            Dictionary<string, (JsonProperty Property, int Index)> properties = GetScalarProperties(type);
            // Types without a configured name use an empty model name.
            string modelName = ModelNames.TryGetValue(type, out string configuredName) ? configuredName : "";
            // An explicit id wins over A0 and UniqueId. With neither, the key is null and
            // identityKey becomes "Model|", so every item of that model without an id shares one
            // key.
            object key = id ?? (properties.TryGetValue("A0", out (JsonProperty Property, int Index) field) ||
                properties.TryGetValue("UniqueId", out field) ? field.Property.ValueProvider.GetValue(item) : null);
            string identityKey = modelName + "|" + key?.ToString();
            OperationContext operation;
            // TryEnter keeps the caller from blocking; on contention the request is counted as
            // dropped and nothing is written.
            if (!Monitor.TryEnter(QueueLock))
            {
                Interlocked.Increment(ref _dropped);
                return;
            }

            try
            {
                operation = Operation.Value;
                // Requests that do not come from the app, for records this operation already
                // tracks (removed, or, if not a delete, added or excluded) and that have an entry
                // in KeyCounts, are handled here. They write at most a version event and never the
                // legacy message below.
                if (operation != null && !fromApp &&
                    (operation.RemovedKeys.Contains(identityKey) || (!deleted &&
                        (operation.AddedKeys.Contains(identityKey) || operation.ExcludedKeys.Contains(identityKey)))) &&
                    operation.KeyCounts.TryGetValue(identityKey, out long? previousVersion))
                {
                    // A missing timestamp gives null, and the version event is written only when
                    // it differs from the stored value.
                    long? version = (item as IExpiringItem)?.Timestamp;
                    if (version != previousVersion)
                    {
                        Write(LogEventKind.RecordVersionAssigned, modelName,
                            new { Key = key, OldVersion = version, FromSharedData = fromSharing, PersistedJSON = Capture(item, 0) });
                    }

                    return;
                }
            }
            finally
            {
                Monitor.Exit(QueueLock);
            }

            // Written after QueueLock is released, for requests not handled by the tracked-record
            // branch.
            Write(LogEventKind.LegacyMessage, modelName,
                new { Key = key, Deleted = deleted, FromSharedData = fromSharing, FromApp = fromApp, PersistedJSON = Capture(item, 0) });
        }

        internal static void RecordExpired(object item)
        {
            try
            {
                RecordExpiredCore(item);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordExpiredCore(object item)
        {
            if (item == null || item is Device || !TryInitializeState() || Operation.Value?.IsSuppressed == true)
            {
                return;
            }

            // Items inside an operation are buffered and later written in groups; all other items
            // are written at once, one event each.
            OperationContext operation = Operation.Value;
            Type type = item.GetType();
            Dictionary<string, (JsonProperty Property, int Index)> properties = GetScalarProperties(type);
            // A single immediate Expired event is written when there is no operation, when the
            // item is not an IExpiringItem, or when it has no A0 or UniqueId property.
            if (operation == null || !(item is IExpiringItem expirable) || (!properties.TryGetValue("A0", out (JsonProperty Property, int Index) field) &&
                !properties.TryGetValue("UniqueId", out field)))
            {
                string modelName = ModelNames.TryGetValue(type, out string configuredName) ? configuredName : "";
                Write(LogEventKind.Expired, modelName, new { PersistedJSON = Capture(item, 0), ExpiryChanged = "false" });
                return;
            }

            if (!Monitor.TryEnter(QueueLock))
            {
                Interlocked.Increment(ref _dropped);
                return;
            }
            try
            {
                // The buffer is kept per type, so each type becomes its own grouped event when
                // flushed.
                if (!operation.CapturedValues.TryGetValue(type, out List<(object Key, DateTime? Before, bool Deleted)> records))
                {
                    operation.CapturedValues[type] = records = new List<(object, DateTime?, bool)>();
                }

                // Deleted is true only when the type has a Deleted property whose value is the
                // bool true.
                records.Add((field.Property.ValueProvider.GetValue(item), expirable.ExpiryDate,
                    properties.TryGetValue("Deleted", out (JsonProperty Property, int Index) deleted) &&
                    deleted.Property.ValueProvider.GetValue(item) is bool deletedValue && deletedValue));
                // When any one type reaches 256 buffered entries, all types are flushed. Monitor
                // locks are reentrant, so the TryEnter inside FlushExpiredRecords succeeds while
                // this thread holds QueueLock.
                if (records.Count >= 256)
                {
                    FlushExpiredRecords(operation);
                }
            }
            finally
            {
                Monitor.Exit(QueueLock);
            }
        }

        /// <summary>
        /// If another thread holds QueueLock, nothing is written, the drop is counted, and the
        /// buffer stays in place for a later flush.
        /// </summary>
        private static void FlushExpiredRecords(OperationContext scope)
        {
            if (!Monitor.TryEnter(QueueLock))
            {
                Interlocked.Increment(ref _dropped);
                return;
            }

            try
            {
                // Writes one Expired event per type that has entries, holding its count and each
                // key, expiry date and Deleted flag.
                foreach (KeyValuePair<Type, List<(object Key, DateTime? Before, bool Deleted)>> pair in scope.CapturedValues)
                {
                    if (pair.Value.Count == 0)
                    {
                        continue;
                    }

                    string modelName = ModelNames.TryGetValue(pair.Key, out string configuredName) ? configuredName : "";
                    Write(LogEventKind.Expired, modelName,
                        new
                        {
                            ExpiryChanged = "false",
                            Count = pair.Value.Count,
                            Items = pair.Value.Select(a => new { a.Key, Expiry = a.Before, a.Deleted }).ToArray()
                        });
                }
                // All types are cleared together, including the empty lists that were skipped.
                scope.CapturedValues.Clear();
            }
            finally
            {
                Monitor.Exit(QueueLock);
            }
        }

        /// <summary>
        /// Property maps are cached per type. Under a race, ConcurrentDictionary.GetOrAdd may run
        /// the factory more than once but keeps only one result.
        /// </summary>
        private static Dictionary<string, (JsonProperty Property, int Index)> GetScalarProperties(Type type)
        {
            return ScalarProperties.GetOrAdd(type, GetScalarPropertiesCore);
        }

        // Every readable JSON property of the type under its C# name, numbered in contract order.
        private static Dictionary<string, (JsonProperty Property, int Index)> GetScalarPropertiesCore(Type type)
        {
            // Types whose contract is not an object contract, such as primitives or collections,
            // give an empty list and so an empty map; Index is the position after unreadable and
            // ignored properties are removed.
            var properties = (Contracts.ResolveContract(type) as JsonObjectContract)?.Properties.Where(a => a.Readable && !a.Ignored).ToList() ?? new List<JsonProperty>();
            return properties.Select((a, i) => (a, i)).ToDictionary(a => a.a.UnderlyingName, a => (a.a, a.i), StringComparer.Ordinal);
        }

        internal static void RememberRecord(object item)
        {
            try
            {
                if (item == null || item is Device || !TryInitializeState())
                {
                    return;
                }

                // The creation callback runs only when the item has no stored snapshot yet, so
                // later calls keep the first snapshot.
                ScalarStates.GetValue(item, ReadScalarValues);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        internal static void RecordFieldChange(object item, string propertyName)
        {
            try
            {
                RecordFieldChangeCore(item, propertyName);
            }
            catch (Exception ex)
            {
                try
                {
                    if (item != null)
                    {
                        // If change tracking fails, the item's stored snapshot is removed so a
                        // later RememberRecord takes a fresh one. Errors during removal are
                        // swallowed so the original exception is still reported.
                        ScalarStates?.Remove(item);
                    }
                }
                catch
                {
                }

                ReportFailure(ex);
            }
        }
    }
}
