/*
 * Turns application data into diagnostic log entries: field-level changes, fingerprints, payload
 * snapshots, server history and monthly report counts. CaptureChanges walks two JSON trees side by
 * side and writes one Before/After entry per changed path into a shared JObject, leaving out
 * credential fields. Each internal entry point calls TryInitializeState first and then a
 * NoInlining Core method. Exceptions that escape a Core method go to ReportFailure, and several
 * Core methods also log their own failure through Write. Remote sharing history is deduplicated by
 * an HMAC fingerprint and indexed into shared collections while QueueLock is held.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Recursive diff that flattens differences into changes, keyed by a path such as
        /// "Address.City" or "Items[3]". A JSON null or missing side is diffed against the other
        /// side, so added and removed subtrees appear as entries with a null Before or After.
        /// Writing the same path twice keeps the later value.
        /// </summary>
        private static void CaptureChanges(JToken before, JToken after, string model, string path, JObject changes)
        {
            if (JToken.DeepEquals(before, after))
                return;

            // Sharing-rule arrays can legitimately be empty; a clear to null (or restore) is one explicit change.
            if (model == "Publisher" && path == "ProtectedConversationTerritoryNumbers" &&
                ((before != null && before.Type == JTokenType.Null && after is JArray && ((JArray)after).Count == 0) ||
                 (after != null && after.Type == JTokenType.Null && before is JArray && ((JArray)before).Count == 0)))
            {
                // Without this branch, the array branch would find no elements on either side and
                // record nothing, so the clear would vanish from the log.
                changes[path] = new JObject
                {
                    ["Before"] = before.DeepClone(),
                    ["After"] = after.DeepClone(),
                };
                return;
            }

            // Without this branch, the array branch would treat the "*" string as absent and emit
            // one per-index entry with a null Before. That would hide the wildcard that was
            // replaced by the explicit list of integers.
            if (model == "Publisher" && path == "ProtectedConversationTerritoryNumbers"
                && before != null && before.Type == JTokenType.String && before.Value<string>() == "*"
                && after is JArray allValues && allValues.All(value => value.Type == JTokenType.Integer))
            {
                changes[path] = new JObject
                {
                    ["Before"] = before.DeepClone(),
                    ["After"] = after.DeepClone(),
                };
                return;
            }

            if (before is JObject || after is JObject)
            {
                var beforeObj = before as JObject;
                var afterObj = after as JObject;
                // Nested records carry their own __type, so FieldLabel and IsCredential judge
                // child properties by that record's model and not the parent's. The after side
                // wins when both sides have a type.
                model = afterObj?["__type"]?.ToString() ?? beforeObj?["__type"]?.ToString() ?? model;
                // The union of property names from both sides visits added and removed properties
                // too, and the side that lacks a property contributes null.
                foreach (string name in (beforeObj?.Properties().Select(property => property.Name) ?? Enumerable.Empty<string>())
                    .Union(afterObj?.Properties().Select(property => property.Name) ?? Enumerable.Empty<string>()))
                {
                    string member = FieldLabel(model, name, null);
                    // The path is built from the display label, not the raw name. With an empty
                    // path, "Name" becomes "Name", and under "Address" it becomes "Address.City".
                    // __type and credential fields are never descended into, so they never appear
                    // in changes.
                    if (name != "__type" && !IsCredential(model, name, member)) CaptureChanges(beforeObj?[name], afterObj?[name], model, string.IsNullOrEmpty(path) ? member : path + "." + member, changes);
                }

                return;
            }

            if (before is JArray || after is JArray)
            {
                var beforeArray = before as JArray; var afterArray = after as JArray;
                var rows = new { beforeItems = beforeArray?.ToList() ?? new List<JToken>(), afterItems = afterArray?.ToList() ?? new List<JToken>() };

                // Identified lists are keyed by their identity property so a record inserted
                // or removed at a lower position is not seen as a shift. Positional diff is
                // kept as fallback for untagged arrays.
                if (rows.beforeItems.Concat(rows.afterItems).All(a => a is JObject && (((JObject)a)["__id"] ?? ((JObject)a)["__addr"]) != null))
                {
                    // Each key is the element's __type, a unit-separator character and its __id
                    // (or __addr), so equal ids under different types stay distinct. The key also
                    // becomes the bracketed path segment.
                    var beforeKeys = rows.beforeItems.Select(a => a["__type"]?.ToString() + "\u001f" + ((a["__id"] ?? a["__addr"])?.ToString())).ToList();
                    var afterKeys = rows.afterItems.Select(a => a["__type"]?.ToString() + "\u001f" + ((a["__id"] ?? a["__addr"])?.ToString())).ToList();
                    // ToDictionary would throw on a repeated key, so arrays with duplicate keys on
                    // either side fall back to the positional diff.
                    if (beforeKeys.Distinct().Count() == beforeKeys.Count && afterKeys.Distinct().Count() == afterKeys.Count)
                    {
                        var beforeByKey = beforeKeys.Select((key, index) => new { key, value = rows.beforeItems[index] }).ToDictionary(entry => entry.key, entry => entry.value);
                        var afterByKey = afterKeys.Select((key, index) => new { key, value = rows.afterItems[index] }).ToDictionary(entry => entry.key, entry => entry.value);
                        // Keys present only before are diffed against null, which records a
                        // removal. Keys present only after record an addition.
                        foreach (var key in beforeKeys.Union(afterKeys))
                        {
                            beforeByKey.TryGetValue(key, out var beforeRecord);
                            afterByKey.TryGetValue(key, out var afterRecord);
                            CaptureChanges(beforeRecord, afterRecord, model, path + "[" + key + "]", changes);
                        }

                        // A reorder is reported only when both sides hold the same set of keys in
                        // a different sequence. For example, A, B becoming B, A adds a ".Order"
                        // entry of "A, B" to "B, A", while an insertion or removal never produces
                        // one.
                        if (beforeKeys.Count == afterKeys.Count && beforeKeys.All(afterByKey.ContainsKey) && !beforeKeys.SequenceEqual(afterKeys))
                        {
                            changes[path + ".Order"] = new JObject
                            {
                                ["Before"] = string.Join(", ", beforeKeys),
                                ["After"] = string.Join(", ", afterKeys),
                            };
                        }

                        return;
                    }
                }

                // The positional diff runs to the longer length, and the missing side is null. If
                // the last element of a 3-item array disappears, index 2 is diffed against null,
                // which records each of its leaves with a null After.
                for (int index = 0; index < Math.Max(beforeArray?.Count ?? 0, afterArray?.Count ?? 0); index++)
                    CaptureChanges(index < (beforeArray?.Count ?? 0) ? beforeArray[index] : null, index < (afterArray?.Count ?? 0) ? afterArray[index] : null, model, path + "[" + index.ToString() + "]", changes);

                return;
            }

            // This handles scalars and mismatched kinds, such as a string against a number. A C#
            // null becomes a JSON null so Before and After are always present.
            changes[path] = new JObject
            {
                ["Before"] = before?.DeepClone() ?? JValue.CreateNull(),
                ["After"] = after?.DeepClone() ?? JValue.CreateNull(),
            };
        }

        /// <summary>
        /// An event counts as a device event when the component name contains "Service" in any
        /// case. It also counts when details has a CorrelationId, Sender or DataType that is a Guid
        /// or parses as one, or any __type at all. Nested "Details" objects are checked recursively
        /// until a level is not an object.
        /// </summary>
        private static bool IsDeviceEvent(string component, JToken details)
        {
            if (component != null &&
                component.IndexOf("Service", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            if (!(details is JObject detailsObject))
                return false;

            string[] fields = new[]
            {
                "CorrelationId",
                "Sender",
                "DataType",
                "__type",
            };
            return fields.Any(field =>
            {
                var value = detailsObject[field];
                return value != null &&
                    (value.Type == JTokenType.Guid ||
                     Guid.TryParse(value.ToString(), out _) ||
                     field == "__type");
            }) ||
                IsDeviceEvent(null, detailsObject["Details"]);
        }

        /// <summary>
        /// Returns null when state cannot be initialized or when anything fails. Callers therefore
        /// have to handle a missing fingerprint.
        /// </summary>
        internal static string SharedRecordFingerprint(object record)
        {
            try
            {
                if (!TryInitializeState())
                    return null;
                return SharedRecordFingerprintCore(record);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string SharedRecordFingerprintCore(object record)
        {
            try
            {
                // Properties holding their type's default value are left out of the JSON, so they
                // do not contribute to the hash.
                string serialized = JsonConvert.SerializeObject(record, new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                });
                return EncryptionHelper.Sha256Hex(serialized);
            }
            catch (Exception ex)
            {
                // Serialization or hashing failure is logged as sharing history being unavailable,
                // and null is returned instead of throwing.
                Write(
                    LogEventKind.RemoteSharingHistoryUnavailable,
                    StringResolver.GetString(-280800302),
                    new { Error = CaptureFailure(ex) },
                    true);
                return null;
            }
        }

        /// <summary>
        /// Keyed hash of already serialized text, with the same null-on-failure contract as
        /// SharedRecordFingerprint.
        /// </summary>
        internal static string Fingerprint(string serialized)
        {
            try
            {
                if (!TryInitializeState())
                    return null;
                return FingerprintCore(serialized);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FingerprintCore(string serialized)
        {
            try
            {
                // Uses the HMAC key from state initialization, so identical text gives identical
                // fingerprints only under the same key. A new HMAC instance is created and
                // disposed per call.
                using (var cryptography = new HMACSHA256(_fingerprintKey))
                {
                    // Null input is hashed as the empty string, and the 32-byte result encodes to
                    // a 44-character Base64 string.
                    byte[] hash = cryptography.ComputeHash(Encoding.UTF8.GetBytes(serialized ?? string.Empty));
                    return Convert.ToBase64String(hash);
                }
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
                return null;
            }
        }

        /// <summary>
        /// Logs a read of a data file with its name, checksum and shape, following the same
        /// initialize-then-Core pattern.
        /// </summary>
        internal static void RecordLoadedSnapshot(string file, string serialized, object data)
        {
            try
            {
                if (!TryInitializeState())
                    return;
                RecordLoadedSnapshotCore(file, serialized, data);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordLoadedSnapshotCore(string file, string serialized, object data)
        {
            // Only the file name is logged, not its directory. Count is filled only for
            // ICollection data and is otherwise null, while NullValue separates a null load from a
            // non-collection one.
            Write(LogEventKind.ReadCompleted, StringResolver.GetString(-280989852), new {
                File = Path.GetFileName(file),
                Checksum = Fingerprint(serialized),
                Count = (data as ICollection)?.Count,
                NullValue = data == null
            }, false);
            // Loaded report lists also get a per-month inventory tagged "Loaded".
            if (data is IEnumerable<PublisherReport> entries)
                RecordPublisherReportInventory(entries, "Loaded");
        }

        internal static void RecordAppPayload(
            LogEventKind kind,
            DataTypes type,
            object serializedPayload,
            string destination,
            bool removed = false,
            Type payloadType = null)
        {
            try
            {
                if (!TryInitializeState())
                    return;
                RecordAppPayloadCore(kind, type, serializedPayload, destination, removed, payloadType);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordAppPayloadCore(
            LogEventKind kind,
            DataTypes type,
            object serializedPayload,
            string destination,
            bool removed = false,
            Type payloadType = null)
        {
            try
            {
                JToken value;
                // String payloads are parsed as JSON. Text that is not valid JSON is kept as one
                // string value, so the event is still written.
                if (serializedPayload is string serializedText)
                {
                    try
                    {
                        value = JToken.Parse(serializedText);
                    }
                    catch (JsonReaderException)
                    {
                        value = new JValue(serializedText);
                    }
                }
                else
                {
                    value = serializedPayload == null
                        ? JValue.CreateNull()
                        : JToken.FromObject(serializedPayload);
                }

                // The three request payload types get their own model name so field labels and
                // credential filtering match them. Everything else uses the DataTypes name.
                string model = payloadType == typeof(AuxiliaryPioneerRequest)
                    ? "AuxiliaryPioneerRequest"
                    : payloadType == typeof(HospitalityRequest)
                        ? "HospitalityRequest"
                        : payloadType == typeof(TerritoryRequest)
                            ? "TerritoryRequest"
                            : type.ToString();
                // ItemCount is 0 for null, the length for an array and 1 for any other value.
                // Value is the relabelled, credential-free copy from CaptureAppPayload.
                var observation = new JObject
                {
                    ["DataType"] = type.ToString(),
                    ["Destination"] = destination,
                    ["Removed"] = removed,
                    ["ItemCount"] = value == null || value.Type == JTokenType.Null ? 0 : (value is JArray list ? list.Count : 1),
                    ["Value"] = CaptureAppPayload(value, model),
                    ["Selected"] = _data?.Settings?.SharedPersonID,
                    ["Count"] = _data == null ? StringResolver.GetString(-280777209) : SharingLogBuilder.GetPersonAndVersion(_data),
                };
                Write(kind, StringResolver.GetString(-280916842), observation, true);
            }
            catch (Exception ex)
            {
                // A failure here is logged as a Failed event carrying only the data type and the
                // captured error, not the payload.
                Write(
                    LogEventKind.Failed,
                    StringResolver.GetString(-280916842),
                    new
                    {
                        Event = type.ToString(),
                        Error = CaptureFailure(ex),
                    },
                    true);
            }
        }

        /// <summary>
        /// Copies a payload tree, renaming each property to its FieldLabel and dropping credential
        /// properties. Under DataState, Reports children use the PublisherReport model and
        /// UserSettings children use Settings. Other properties keep the parent model, and two
        /// properties with the same label overwrite each other.
        /// </summary>
        private static JToken CaptureAppPayload(JToken value, string model)
        {
            if (value is JObject record)
            {
                var result = new JObject();
                foreach (JProperty property in record.Properties())
                {
                    string childModel = model == "DataState" && property.Name == "Publishers" ? "DataState" : model == "DataState" && property.Name == "Reports" ? "PublisherReport" : model == "DataState" && property.Name == "UserSettings" ? "Settings" : model;
                    string member = FieldLabel(model, property.Name, null);
                    if (!IsCredential(model, property.Name, member)) result[member] = CaptureAppPayload(property.Value, childModel);
                }
                return result;
            }
            // Array elements inherit the array's model, so the elements of a DataState Reports
            // array are treated as PublisherReport records.
            if (value is JArray values) return new JArray(values.Select(item => CaptureAppPayload(item, model)));
            return value.DeepClone();
        }

        /// <summary>
        /// Writes one history event per server log, and a null sequence writes nothing.
        /// </summary>
        internal static void RecordAppHistory(IEnumerable<ServerLog> logs)
        {
            try
            {
                if (!TryInitializeState())
                    return;
                RecordAppHistoryCore(logs);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordAppHistoryCore(IEnumerable<ServerLog> logs)
        {
            try
            {
                foreach (ServerLog log in logs ?? Enumerable.Empty<ServerLog>())
                {
                    // Imported takes precedence over Sent, and a log that is neither is logged as
                    // created.
                    Write(
                        log.Imported
                            ? LogEventKind.HistoryImported
                            : log.Sent
                                ? LogEventKind.HistorySent
                                : LogEventKind.HistoryCreated,
                        StringResolver.GetString(-280916842),
                        new
                        {
                            DataType = log.DataType.ToString(),
                            log.DateAndTime,
                            log.PersonAndVersion,
                            log.LogText,
                        },
                        true);
                }
            }
            catch (Exception ex) { ReportFailure(ex); }
        }

        /// <summary>
        /// Logs remote sharing history once per distinct log and indexes its record versions for
        /// later lookup.
        /// </summary>
        internal static void RecordRemoteSharingHistory(IEnumerable<ServerLog> logs)
        {
            try
            {
                if (!TryInitializeState())
                    return;
                RecordRemoteSharingHistoryCore(logs);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordRemoteSharingHistoryCore(IEnumerable<ServerLog> logs)
        {
            try
            {
                // Processing in time order means the related arrays below accumulate oldest first.
                // A null sequence throws here, and the catch reports it.
                foreach (ServerLog log in logs.OrderBy(a => a.DateAndTime))
                {
                    string type = log.DataType.ToString();
                    DateTime publishedUtc = log.DateAndTime;
                    int personId = log.SharedPersonID;
                    // A blank PersonAndVersion is logged as "Unknown publisher". The fingerprint
                    // below includes that substitute text.
                    string personAndVersion = string.IsNullOrWhiteSpace(log.PersonAndVersion) ? "Unknown publisher" : log.PersonAndVersion;
                    string logText = log.LogText; string[] source = log.SharingDataChangeSources?.Select(change => change.ToString()).ToArray();
                    var remoteEvent = new { type, remotePublishedUtc = publishedUtc, remotePersonID = personId, remotePersonAndVersion = personAndVersion, source, logText, recordVersions = log.RecordVersions, recordFingerprints = log.RecordFingerprints, replacementTimestamp = log.ReplacementTimestamp };
                    // The fingerprint covers the whole event, so a log seen before is skipped. The
                    // lock is only tried, not waited for: if it is busy, one drop is counted and
                    // the rest of the batch is abandoned.
                    string evidenceKey = Fingerprint(JsonConvert.SerializeObject(remoteEvent)); if (!Monitor.TryEnter(QueueLock)) { Interlocked.Increment(ref _dropped); return;}
                    try
                    {
                        // continue inside the try still runs the finally, so the monitor is
                        // released for skipped duplicates.
                        if (RemoteHistoryRecorded.Contains(evidenceKey)) continue;
                        var remote = JObject.FromObject(new { type = remoteEvent.type, remotePublishedUtc = remoteEvent.remotePublishedUtc, remotePersonID = remoteEvent.remotePersonID, remotePersonAndVersion = remoteEvent.remotePersonAndVersion, source = remoteEvent.source });
                        // A missing RecordVersions map is treated as empty, so the log is still
                        // written and marked as recorded.
                        foreach (var record in log.RecordVersions ?? new Dictionary<string, long>())
                        {
                            // Only records with a non-empty fingerprint are indexed.
                            // RemoteRecordVersions gets type, record id and version joined by unit
                            // separators, and RemoteRecordHistory's key adds the checksum. Each
                            // match gets its own clone of the summary, so entries never share a
                            // token.
                            if (log.RecordFingerprints != null && log.RecordFingerprints.TryGetValue(record.Key, out string recordChecksum) && !string.IsNullOrEmpty(recordChecksum))
                            { RemoteRecordVersions.Add(type + "\u001f" + record.Key + "\u001f" + record.Value.ToString()); string joinKey = type + "\u001f" + record.Key + "\u001f" + record.Value.ToString() + "\u001f" + recordChecksum; if (!RemoteRecordHistory.TryGetValue(joinKey, out var related)) RemoteRecordHistory[joinKey] = related = new JArray(); related.Add(remote.DeepClone()); }
                        }
                        // A replacement timestamp of 0 means none. Otherwise the summary is filed
                        // under the type and timestamp.
                        if (log.ReplacementTimestamp != 0)
                        {
                            string replacementKey = type + "\u001f" + log.ReplacementTimestamp.ToString();
                            if (!RemoteReplacementHistory.TryGetValue(replacementKey, out var related)) RemoteReplacementHistory[replacementKey] = related = new JArray(); related.Add(remote.DeepClone());
                        }
                        Write(
                            LogEventKind.RemoteSharingHistory,
                            StringResolver.GetString(-280799818),
                            remoteEvent,
                            false);
                        // The key is added only after Write succeeds. If Write throws, the log
                        // stays unrecorded, and a later call processes it again.
                        RemoteHistoryRecorded.Add(evidenceKey);
                    }
                    finally { Monitor.Exit(QueueLock); }
                }
            }
            catch (Exception ex) { ReportFailure(ex); }
        }

        /// <summary>
        /// Summarizes a report list by month for diagnostics, tagged with the caller's reason.
        /// </summary>
        internal static void RecordPublisherReportInventory(IEnumerable<PublisherReport> reports, string reason)
        {
            try
            {
                if (!TryInitializeState())
                    return;
                RecordPublisherReportInventoryCore(reports, reason);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordPublisherReportInventoryCore(IEnumerable<PublisherReport> reports, string reason)
        {
            try
            {

                // A sorted dictionary makes the Months array come out in chronological order.
                var months = new SortedDictionary<DateTime, (int Count, int Deleted, int Empty)>();
                int count = 0;
                int missingDates = 0;
                foreach (PublisherReport report in reports)
                {
                    count++;
                    // Reports without a date are counted in the total and in MissingDateCount but
                    // not in any month.
                    if (report.Date == DateTime.MinValue)
                    {
                        missingDates++;
                        continue;
                    }
                    // Each report is bucketed under the first day of its month, so any day of a
                    // month lands in the same entry.
                    DateTime month = new DateTime(report.Date.Year, report.Date.Month, 1);
                    // A month not seen yet yields the default (0, 0, 0) tuple, so the first report
                    // starts its counts from zero.
                    months.TryGetValue(month, out var summary);
                    // Empty means not deleted and with no ministry flag, hours, studies, credit,
                    // AP or remarks, so a deleted report never counts as empty.
                    bool empty = !report.Deleted && !report.SharedInMinistry && !report.Hours.HasValue && !report.BibleStudies.HasValue && !report.Credit.HasValue && !report.AP && string.IsNullOrEmpty(report.Remarks);
                    months[month] = (summary.Item1 + 1, summary.Item2 + (report.Deleted ? 1 : 0), summary.Item3 + (empty ? 1 : 0));
                }
                // Count includes undated reports, so the month counts sum to Count minus
                // MissingDateCount.
                Write(
                    LogEventKind.DataInventory,
                    StringResolver.GetString(-280762853),
                    new
                    {
                        Reason = reason,
                        Count = count,
                        MissingDateCount = missingDates,
                        Months = months.Select(month => new
                        {
                            Month = month.Key,
                            month.Value.Count,
                            month.Value.Deleted,
                            month.Value.Empty,
                        }).ToArray(),
                    },
                    false);
            }
            catch (Exception ex) { ReportFailure(ex); }
        }
    }
}
