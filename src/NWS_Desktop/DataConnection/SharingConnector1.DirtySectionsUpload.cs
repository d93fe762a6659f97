/*
 * Publishes changed data sections to Firestore in one write batch. Each data type's text goes into
 * a run of numbered shard documents, and the accompanying fields are merged into the server
 * timestamps document. UpdateDirtySectionsAsync first drops any type whose incoming field is newer
 * than the server cutoff. It then halves the work recursively when it is too large, and after a
 * failed commit it retries each type alone. GetShardWriteCount and AddDataToBatch share the
 * ShardLength split and the stored shard count, so documents the text no longer fills are deleted.
 * After a commit the new shard counts, timestamps and pending-change state are written to
 * appContext, and server logs are saved on a background task.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        // Set while UpdateDirtySectionsAsync writes, so the server timestamps listener passes over
        // the change this program made itself.
        private bool publishInProgress;

        // A Firestore document holds at most 1 MiB, so a data type's text is stored in pieces of
        // this many characters.
        private const int ShardLength = 1000000;

        /// <summary>
        /// Writes the given data sections and fields as one Firestore batch. Sections whose
        /// stored value is newer than the server time are skipped, a large batch is split in
        /// two, and a failed batch is retried one data type at a time.
        /// </summary>
        private async Task<bool> UpdateDirtySectionsAsync(Dictionary<DataTypes, string> dirtySections, Dictionary<string, object> cloudEvent, List<ServerLog> pendingServerLogs, Dictionary<DataTypes, long> dataTimestamps)
        {
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280766994), null, null, false, false))
            {

            // Nothing to publish: true comes back without touching Firestore or publishInProgress.
            if (dirtySections.Count == 0 && cloudEvent.Count == 0)
            {
                return true;
            }

            // The cutoff is read once. The same value is used for the pre-write skip check and for
            // the post-commit check of local timestamps.
            var publicationCutoff = ServerTimestamp(true);
            foreach (DataTypes dataType in Enum.GetValues(typeof(DataTypes)))
            {
                var typeName = AccessRules.GetDataTypeKey(dataType);
                var normalizedKey = AccessRules.GetNormalizedKey(dataType);
                // A type is skipped when either its type-key field or its normalized-key field
                // holds a value above the cutoff. With cutoff 1000, a field value of 1200 skips
                // the type, while 1000 does not.
                if ((cloudEvent.TryGetValue(typeName, out var cloudValue) && Convert.ToInt64(cloudValue) > publicationCutoff)
                    || (cloudEvent.TryGetValue(normalizedKey, out var normalizedValue) && Convert.ToInt64(normalizedValue) > publicationCutoff))
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped,
                        StringResolver.GetString(-280766994),
                        () => new
                        {
                            DataType = dataType,
                            Key = normalizedKey,
                            Value = cloudValue,
                        }, false);
                    // The type is removed from all four inputs. These are the caller's own
                    // collections, so the caller sees the removals and never treats the type as
                    // published.
                    dirtySections.Remove(dataType);
                    cloudEvent.Remove(typeName);
                    cloudEvent.Remove(normalizedKey);
                    cloudEvent.Remove(AccessRules.GetNormalizedCountKey(dataType));
                    cloudEvent.Remove(typeName + StringResolver.GetString(-281006423));
                    dataTimestamps?.Remove(dataType);
                    pendingServerLogs.RemoveAll(log => log.DataType == dataType);
                }
            }
            // Pruning may have emptied both inputs, so the early exit is checked again.
            if (dirtySections.Count == 0 && cloudEvent.Count == 0)
            {
                return true;
            }

            // Types are listed in enum order. A type counts as dirty when it has a section or only
            // a type-key field.
            var dirtyTypes = Enum.GetValues(typeof(DataTypes))
                .Cast<DataTypes>()
                .Where(dataType => dirtySections.ContainsKey(dataType) || cloudEvent.ContainsKey(AccessRules.GetDataTypeKey(dataType)))
                .ToList();
            // The total is a sum of string lengths in characters. It is compared against 8388608
            // below.
            var cloudByteTotal = dirtySections.Sum(pair => (long)pair.Value.Length);
            // One write goes to the timestamps document, plus the shard writes for each section. A
            // single 2,500,000-character section with a stored count of 1 gives 3 pieces, max(3,
            // 1) = 3 writes, so the cost is 4.
            var queryCost = 1 + dirtySections.Sum(pair => GetShardWriteCount(pair.Key, pair.Value));
            // Only batches with more than one type are split. A single type is written as one
            // batch whatever its size.
            if (dirtyTypes.Count > 1 && (cloudByteTotal > 8388608L || queryCost > 400))
            {
                var published = true;
                // Five dirty types split into the first two and the last three. Each half may be
                // split again by the nested call.
                var ranges = new List<DataTypes>[]
                {
                    dirtyTypes.Take(dirtyTypes.Count / 2).ToList(),
                    dirtyTypes.Skip(dirtyTypes.Count / 2).ToList(),
                };
                for (var rangeIndex = 0; rangeIndex < ranges.Length; rangeIndex++)
                {
                    var range = ranges[rangeIndex];
                    // These are the four field keys a type can own in cloudEvent. They are used to
                    // pick out this half's fields.
                    var rangeKeys = new HashSet<string>(
                        range.SelectMany(type => new[]
                        {
                            AccessRules.GetDataTypeKey(type),
                            AccessRules.GetNormalizedKey(type),
                            AccessRules.GetNormalizedCountKey(type),
                            AccessRules.GetDataTypeKey(type) + StringResolver.GetString(-281006423),
                        }));
                    var rangeFields = cloudEvent
                        .Where(pair => rangeKeys.Contains(pair.Key))
                        .ToDictionary(pair => pair.Key, pair => pair.Value);
                    // Every half runs even if an earlier half failed. The result is true only when
                    // all halves succeed.
                    published &= await UpdateDirtySectionsAsync(
                        dirtySections.Where(pair => range.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value),
                        rangeFields,
                        pendingServerLogs.Where(log => range.Contains(log.DataType)).ToList(),
                        dataTimestamps).ConfigureAwait(false);

                    // Sections dropped by the nested pass are dropped here as well.
                    foreach (var dataType in range.Where(type => !rangeFields.ContainsKey(AccessRules.GetDataTypeKey(type))))
                    {
                        // The nested call works on copies. A type whose type-key field is gone
                        // from rangeFields afterwards is removed from this level's inputs too,
                        // together with any of its keys the nested pass removed.
                        dirtySections.Remove(dataType);
                        foreach (var key in rangeKeys.Where(fieldKey => !rangeFields.ContainsKey(fieldKey)))
                        {
                            cloudEvent.Remove(key);
                        }
                    }
                }
                // The halves have done all the writing, so this level commits nothing itself.
                return published;
            }

            // Shard counts are gathered here but stored only after the commit. A failed commit
            // therefore leaves the stored counts describing the old documents.
            var shardCounts = new Dictionary<DataTypes, int>();
            try
            {
                // This flag is reset in the finally block on every exit from the try, including a
                // rethrow.
                publishInProgress = true;
                var batch = firestoreDb.StartBatch();
                foreach (var pair in dirtySections)
                {
                    shardCounts[pair.Key] = AddDataToBatch(batch, pair.Key, pair.Value);
                }
                if (cloudEvent.Count > 0)
                {
                    // MergeAll merges these fields into the existing timestamps document instead
                    // of replacing it.
                    batch.Set(serverTimestampsDocument, cloudEvent, SetOptions.MergeAll);
                }
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.WriteStarted,
                    StringResolver.GetString(-280766994),
                    () => new { ChangedDataTypes = dirtySections.Keys.ToArray(), FieldKeys = cloudEvent.Keys.ToArray() },
                    false);
                // A Firestore batch commits all of its writes or none of them, so no shard set is
                // left half-replaced.
                await batch.CommitAsync().ConfigureAwait(false);
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.PublicationCommitted,
                    StringResolver.GetString(-280766994),
                    () => new { ChangedDataTypes = dirtySections.Keys.ToArray() },
                    true);
                foreach (var pair in shardCounts)
                {
                    // The stored count tells the next GetShardWriteCount how many documents exist,
                    // so surplus ones can be deleted.
                    AccessRules.SetShardCount(pair.Key, appContext, pair.Value);
                }
                foreach (var dataType in dirtyTypes)
                {
                    // The local timestamp moved past the publication cutoff while the write ran.
                    // The stored timestamp is kept and the reconnect counter is set to 1 instead of
                    // marking the type as published.
                    if (AccessRules.GetDataTimestamp(dataType, appContext) > publicationCutoff)
                    {
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped,
                            StringResolver.GetString(-280766994),
                            () => new { DataType = dataType, PublicationCutoff = publicationCutoff },
                            false);
                        Interlocked.Exchange(ref reconnectAttempts, 1);
                    }
                    else
                    {
                        // A timestamp supplied by the caller for this type becomes the stored data
                        // timestamp.
                        if (dataTimestamps != null && dataTimestamps.TryGetValue(dataType, out var timestamp))
                        {
                            AccessRules.SetDataTimestamp(dataType, appContext, timestamp);
                        }
                        // Pending changes are cleared unless the caller supplied a timestamp of
                        // zero or less for this type. With no dictionary or no entry, they are
                        // cleared.
                        if (dataTimestamps == null || !dataTimestamps.TryGetValue(dataType, out var publishedTimestamp) || publishedTimestamp > 0)
                        {
                            appContext.ClearPendingChanges(dataType);
                        }
                    }
                }
                try
                {
                    if (pendingServerLogs.Count > 0)
                    {
                        // The save runs unawaited on the thread pool. The surrounding catch only
                        // sees exceptions from starting the task, not from the save itself.
                        _ = Task.Run(() => ServerLogSync.SaveSharedLogs(appContext, firestoreDb, pendingServerLogs));
                    }
                }
                catch (Exception uploadException)
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280767019) + uploadException?.ToString(), uploadException, StringResolver.GetString(-280766994), false);
                }
                // The result reports the commit only. Server log saving does not affect it.
                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-280766994),
                    () => new { ChangedDataTypes = dirtySections.Keys.ToArray(), Error = ex.Message },
                    true);
                // When HandleSyncException returns true the exception propagates. The finally
                // block still clears publishInProgress.
                if (HandleSyncException(StringResolver.GetString(-280766994), ex, false))
                {
                    throw;
                }

                // A single-type batch that fails returns false. With several types, the result
                // depends on the per-type retries.
                var published = dirtyTypes.Count > 1;
                foreach (var dataType in dirtyTypes)
                {
                    var typeName = AccessRules.GetDataTypeKey(dataType);
                    var typeKeys = new HashSet<string>(new[]
                    {
                        typeName,
                        AccessRules.GetNormalizedKey(dataType),
                        AccessRules.GetNormalizedCountKey(dataType),
                        typeName + StringResolver.GetString(-281006423),
                    });
                    // Each type is retried in a batch of its own. A failed single-type retry takes
                    // the drop path below with a count of one, so the recursion ends there.
                    if (dirtyTypes.Count > 1)
                    {
                        var typeFields = cloudEvent
                            .Where(pair => typeKeys.Contains(pair.Key))
                            .ToDictionary(pair => pair.Key, pair => pair.Value);
                        published &= await UpdateDirtySectionsAsync(
                            dirtySections.Where(pair => pair.Key == dataType).ToDictionary(pair => pair.Key, pair => pair.Value),
                            typeFields,
                            pendingServerLogs.Where(log => log.DataType == dataType).ToList(),
                            dataTimestamps).ConfigureAwait(false);
                        // The type-key field is still present after the retry, so the type stays
                        // in this level's inputs.
                        if (typeFields.ContainsKey(typeName))
                        {
                            continue;
                        }
                    }
                    // A type that failed or was skipped is removed from every input, so the caller
                    // does not treat it as published.
                    dirtySections.Remove(dataType);
                    foreach (var key in typeKeys)
                    {
                        cloudEvent.Remove(key);
                    }
                    dataTimestamps?.Remove(dataType);
                    pendingServerLogs.RemoveAll(log => log.DataType == dataType);
                }
                return published;
            }
            finally
            {
                publishInProgress = false;
            }
            }
        }

        /// <summary>
        /// The writes one data section takes: one for each piece of its text, and a delete for each
        /// earlier document that the text no longer fills.
        /// </summary>
        private int GetShardWriteCount(DataTypes dataType, string data)
        {
            // With a stored count of 3 and new text of 1,500,000 characters, there are 2 pieces
            // and 3 writes. The third write deletes the old document.
            return Math.Max(AccessRules.SplitIntoChunks(data, ShardLength).Count, AccessRules.GetShardCount(dataType, appContext));
        }

        /// <summary>
        /// Adds a data type's text to the batch in the documents FetchAndCombineJsonAsync reads: the
        /// pieces in order, the first one also holding the document count. Earlier documents beyond
        /// the new count are deleted. Returns the new document count.
        /// </summary>
        private int AddDataToBatch(WriteBatch batch, DataTypes dataType, string data)
        {
            List<string> shards = AccessRules.SplitIntoChunks(data, ShardLength);
            int writeCount = GetShardWriteCount(dataType, data);
            // Document numbers start at 1. The first document also carries the total count read
            // back when the pieces are combined.
            for (int i = 1; i <= writeCount; i++)
            {
                DocumentReference document = dataCollection.Document(AccessRules.FormatDataTypeWithCount(dataType, i));
                // A number beyond the new piece count belongs to an earlier, longer text, so that
                // document is deleted.
                if (i > shards.Count)
                    batch.Delete(document);
                else if (i == 1)
                    batch.Set(document, new Dictionary<string, object> { ["DataBytes"] = shards[0], [FirestoreDatabaseVariables.Field_DocumentCount] = shards.Count });
                else
                    batch.Set(document, new Dictionary<string, object> { ["DataBytes"] = shards[i - 1] });
            }
            // The piece count is returned, not the write count. Deleted documents are not counted.
            return shards.Count;
        }
    }
}
