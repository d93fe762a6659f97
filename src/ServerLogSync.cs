/*
 * Stores lists of ServerLog entries in Firestore under the encoded congregation ID and reads them
 * back. On upload, entries are grouped by data type or app log group, and each group is serialized
 * to JSON and compressed and encrypted into a single string. That string is appended to a records
 * array in a document keyed by the group number and the UTC day, so repeated sends on one day add
 * to the same document. All groups go into one write batch, committed once. On load, matching
 * documents are queried, every array element is decrypted and deserialized, and the entries are
 * sorted newest first. The result is a tuple of status, error text and list; errors are turned
 * into a status rather than thrown.
 */
using Google.Cloud.Firestore;
using Grpc.Core;
using Newtonsoft.Json;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

internal sealed class ServerLogSync
{
    /// <summary>
    /// Properties that hold their type's default value are left out of the JSON, which keeps each
    /// encrypted payload smaller. Deserialization uses no settings, so an omitted property keeps
    /// whatever value a newly constructed ServerLog gives it.
    /// </summary>
    private static readonly JsonSerializerSettings jsonSettings = new()
    {
        DefaultValueHandling = DefaultValueHandling.Ignore
    };

    /// <summary>
    /// Saves the local cloud storage (communication history) To Firestore.
    /// </summary>
    public static Task SaveSharedLogs(CongregationDataViewModel av, FirestoreDb db, List<ServerLog> localCloudStorage)
    {
        // Passes encrypt as false, so shared logs always go through the congregation shared-data
        // encryption. LoadSharedLogs also passes false, so the write and read branches match.
        return SendDailyRecordsAsync(av, db, localCloudStorage, false);
    }

    /// <summary>
    ///  Saves the app history (activities) To Firestore.
    /// </summary>
    public static Task SaveAppLogs(CongregationDataViewModel av, FirestoreDb db, List<ServerLog> appHistory)
    {
        // App activity has only one path, and it always uses the app data key.
        return SendAppHistoryAsync(av, db, appHistory);
    }

    /// <summary>
    /// Saves the app history To Firestore.
    /// </summary>
    private static async Task SendAppHistoryAsync(CongregationDataViewModel av, FirestoreDb db, List<ServerLog> appHistory)
    {
        // A null or empty list returns here, before anything is recorded locally or sent.
        if (appHistory == null || appHistory.Count == 0) return;

        // RECORD LOCALLY FIRST
        DiagnosticLogHelper.RecordAppHistory(appHistory);

        try
        {
            // The local record above is already written, so activity is kept on the device even
            // when the key is missing and nothing reaches Firestore.
            if (string.IsNullOrWhiteSpace(av.AppCongregationDataKey))
            {
                DiagnosticLogger.WriteErrorLog("AppCongregationDataKey is missing; app activity logs were not sent.", null, nameof(SendAppHistoryAsync), false);
                return;
            }

            var nowUtc = DateTime.UtcNow;
            // The encoded ID is the document under the root collection.
            // CollectDeviceLogActionsHistoryAsync builds the same path with the same call, so both
            // sides must encode the ID the same way.
            var congregationID_Encoded = HelperMethods.FormatEncryptedCode(av.Congregation.ID);
            // Invariant culture and UTC keep the day key identical on every device, whatever its
            // locale or time zone.
            var utcDateKey = nowUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The expiry is recomputed on every send and overwrites the field, so the last send of
            // the day sets when the document expires.
            var expiryAnchor = nowUtc.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARING_LOGS);

            // Each group becomes one encrypted array element. For example, ten entries spread
            // across two groups give two writes in the batch.
            var grouped = appHistory
                .GroupBy(l => l.AppLogDataGroup)
                .ToDictionary(g => g.Key, g => g.ToList());

            // A single batch means nothing is written until CommitAsync. Firestore batches are
            // applied as a whole, so either every group's write lands or none do.
            var batchNrDataTypes = db.StartBatch();

            foreach (var kvp in grouped)
            {
                var groupType = kvp.Key;          // enum
                var entries = kvp.Value;          // List<ServerLog>

                if (entries == null || entries.Count == 0) continue;

                int groupInt = (int)groupType;

                // ENCRYPT/COMPRESS MATCHING receive expectations
                var encrypted = await Task.Run(() =>
                {
                    var json = JsonConvert.SerializeObject(entries, jsonSettings);
                    return EncryptionHelper.CompressEncryptAppData(json, av.AppCongregationDataKey);
                });

                // The key is built only from the group number and the UTC day. For example, group
                // 3 gives "3_" followed by that day's year-month-day, so every send of group 3 on
                // that day merges into one document.
                var countKeyName = $"{groupInt}_{utcDateKey}"; // deterministic
                var countDocRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                    .Document(congregationID_Encoded)
                    .Collection(FirestoreDatabaseVariables.Collection_DeviceActionDailyRecords)
                    .Document(countKeyName);

                // The group number is stored as a field because the load query filters on it, not
                // on the document ID.
                var fields = new Dictionary<string, object>
                {
                    [FirestoreDatabaseVariables.Field_AppLogDataGroupInt] = groupInt,
                    [FirestoreDatabaseVariables.Field_RecordsArray] = FieldValue.ArrayUnion(encrypted),
                    [FirestoreDatabaseVariables.Field_ExpiryDate] = expiryAnchor // UTC Timestamp
                };

                // MergeAll creates the document if it is missing. Otherwise it updates only the
                // listed fields and leaves any other fields in place.
                batchNrDataTypes.Set(countDocRef, fields, SetOptions.MergeAll);
            }

            await batchNrDataTypes.CommitAsync();
        }
        catch (Exception ex)
        {
            var error = $"SendAppHistoryAsync failed ({ex})";
            // The failure is logged on a thread-pool thread and the task completes normally, so
            // callers cannot tell that the send failed.
            await Task.Run(() => DiagnosticLogger.WriteErrorLog(error, null, nameof(SendAppHistoryAsync), false));
        }
    }

    /// <summary>
    ///   Saves the local cloud storage (communication history) To Firestore, grouped per data type and day.
    /// </summary>
    private static async Task SendDailyRecordsAsync(CongregationDataViewModel av, FirestoreDb db, List<ServerLog> localCloudStorage, bool encrypt)
    {
        // Empty or null input sends nothing. Unlike SendAppHistoryAsync, nothing is recorded
        // locally here.
        if (localCloudStorage == null || localCloudStorage.Count == 0) return;
        try
        {
            var nowUtc = DateTime.UtcNow;
            var congregationID_Encoded = HelperMethods.FormatEncryptedCode(av.Congregation.ID);
            // The day key, ID encoding and expiry rule are the same as in SendAppHistoryAsync;
            // only the collection and the filter field differ.
            var utcDateKey = nowUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var expiryAnchor = nowUtc.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARING_LOGS);

            // Grouping is by DataType. The numeric value of each type becomes both the document
            // key prefix and the queried field.
            var grouped = localCloudStorage
                .GroupBy(l => l.DataType)
                .ToDictionary(g => g.Key, g => g.ToList());

            var batchNrDataTypes = db.StartBatch();

            foreach (var kvp in grouped)
            {
                var dataType = kvp.Key;
                var logs = kvp.Value;

                if (logs == null || logs.Count == 0) continue;

                int dataTypeInt = (int)dataType;

                // The key is the same for every data type. When it is missing, each type is
                // skipped and logged separately rather than ending the whole send.
                if (encrypt)
                {
                    if (string.IsNullOrWhiteSpace(av.AppCongregationDataKey))
                    {
                        DiagnosticLogger.WriteErrorLog($"AppCongregationDataKey is missing; daily records for dataType {dataTypeInt} were not sent.", null, nameof(SendDailyRecordsAsync), false);
                        continue;
                    }
                }

                var json = JsonConvert.SerializeObject(logs, jsonSettings);

                string encrypted;
                // The encrypt flag picks the scheme, and the reader must use the same one. The app
                // key path returns a string directly, while the shared path returns a result that
                // must be checked.
                if (encrypt)
                {
                    encrypted = EncryptionHelper.CompressEncryptAppData(json, av.AppCongregationDataKey);
                }
                else
                {
                    // Shared data is encrypted with the congregation ID. A failure drops only this
                    // data type, and the other types in the batch are still written.
                    var encResult = EncryptionHelper.CompressEncryptSharedData(av, av.Congregation.ID, json);
                    if (!encResult.IsSuccess())
                    {
                        DiagnosticLogger.WriteErrorLog($"Failed to compress/encrypt congregation communication for dataType {dataTypeInt}: {encResult.GetError()}", null, nameof(SendDailyRecordsAsync), false);
                        continue;
                    }

                    encrypted = encResult.Value;
                }

                var countKeyName = $"{dataTypeInt}_{utcDateKey}";
                // The collection is named by the Field_RecordsArray constant.
                // CollectConCommunicationHistoryAsync queries that same collection, so both must
                // change together.
                var countDocRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                    .Document(congregationID_Encoded)
                    .Collection(FirestoreDatabaseVariables.Field_RecordsArray)
                    .Document(countKeyName);

                var fields = new Dictionary<string, object>
                {
                    [FirestoreDatabaseVariables.Field_CommunicationKeyInt] = dataTypeInt,
                    [FirestoreDatabaseVariables.Field_RecordsArray] = FieldValue.ArrayUnion(encrypted),
                    [FirestoreDatabaseVariables.Field_ExpiryDate] = expiryAnchor
                };

                batchNrDataTypes.Set(countDocRef, fields, SetOptions.MergeAll);
            }

          // The commit is the only network write. Encryption failures skipped above do not stop
          // it.
          await batchNrDataTypes.CommitAsync();
        }
        catch (Exception ex)
        {
            // This also covers commit failures. The exception is logged and swallowed, so the
            // returned task never faults from inside this block.
            var error = $"Failed to send data to congregation members ({ex})";
            DiagnosticLogger.WriteErrorLog(error, null, nameof(SendDailyRecordsAsync), false);
        }
    }

    /// <summary>
    /// Collects the Congregation communication history (From the firestore)
    /// </summary>
    public static Task<(SharingStatusTypes, string?, List<ServerLog>?)> LoadSharedLogs(CongregationDataViewModel av, FirestoreDb db, DataTypes dataType)
    {
        // The load always passes encrypt as false, which matches SaveSharedLogs.
        return CollectConCommunicationHistoryAsync(av, db, dataType, false);
    }

    /// <summary>
    /// Collects the Device action history.
    /// </summary>
    public static Task<(SharingStatusTypes, string?, List<ServerLog>?)> LoadAppLogs(CongregationDataViewModel av, FirestoreDb db, AppLogDataGroups dataType)
    {
        return CollectDeviceLogActionsHistoryAsync(av, db, dataType);
    }

    /// <summary>
    /// Collects the Device action history (From the firestore).
    /// </summary>
    private static async Task<(SharingStatusTypes, string?, List<ServerLog>?)> CollectDeviceLogActionsHistoryAsync(CongregationDataViewModel av, FirestoreDb db, AppLogDataGroups dataType)
    {
        // The list is created outside the try, so the catch blocks can return whatever was
        // decrypted before a failure. That partial list is returned unsorted.
        List<ServerLog> appHistory = new();
        var congregationID_Encoded = HelperMethods.FormatEncryptedCode(av.Congregation.ID);
        // The query selects every day document whose group field equals the requested group,
        // across all days that have not been deleted.
        try
        {
            // Fetch the daily record summaries for the specified app log data type
            var deviceActionDailyCounts = await db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                .Document(congregationID_Encoded)
                .Collection(FirestoreDatabaseVariables.Collection_DeviceActionDailyRecords)
                .WhereEqualTo(FirestoreDatabaseVariables.Field_AppLogDataGroupInt, (int)dataType)
                .GetSnapshotAsync();

            // No documents for this group is not an error: the status is Connected and the error
            // text is empty.
            if (deviceActionDailyCounts.Count == 0)
            {
                // If there are no daily summary records, return empty, but Success
                return (SharingStatusTypes.Connected, string.Empty, appHistory);
            }

            // Sum the total number of records from daily counts
            var numOfAllDailyRecords = 0;
            // The first pass only counts array elements, to give a denominator for progress.
            // Documents with the field missing or null add nothing.
            foreach (var document in deviceActionDailyCounts.Documents)
            {
                if (document.ContainsField(FirestoreDatabaseVariables.Field_RecordsArray))
                {
                    var records = document.GetValue<List<string>>(FirestoreDatabaseVariables.Field_RecordsArray);
                    if (records != null)
                    {
                        numOfAllDailyRecords += records.Count;
                    }
                }
            }
            // This return also keeps the progress division below from dividing by zero.
            if (numOfAllDailyRecords == 0)
            {
                // Still return success with whatever app history we have
                return (SharingStatusTypes.Connected, string.Empty, appHistory);
            }
            var processedCount = 0;

            // The second pass decrypts each element. The list is sorted newest first only after
            // every document has been processed.
            foreach (var document in deviceActionDailyCounts.Documents)
            {
                List<string>? chunkedRecords = null;
                if (document.ContainsField(FirestoreDatabaseVariables.Field_RecordsArray))
                {
                    chunkedRecords = document.GetValue<List<string>>(FirestoreDatabaseVariables.Field_RecordsArray);
                }

                if (chunkedRecords == null || chunkedRecords.Count == 0) continue;

                // Each element is one encrypted JSON list from a single send, so one chunk can
                // yield many entries.
                foreach (var currentEncryptedFromBase64 in chunkedRecords)
                {
                    try
                    {
                        var appHistoryJson = "";

                        //Decrypt Chunks
                        var payloadResult = EncryptionHelper.DecryptDecompressAppData(av, currentEncryptedFromBase64, av.AppCongregationDataKey);
                        // Value is read before success is checked, but it is used only when
                        // IsSuccess is true.
                        appHistoryJson = payloadResult.Value;

                        // A failed or blank decryption adds nothing and records no error. The
                        // overall result still reports Connected.
                        if (payloadResult.IsSuccess() && !string.IsNullOrWhiteSpace(appHistoryJson))
                        {
                            // Safety empty check
                            var appHistoryLogItems = JsonConvert.DeserializeObject<List<ServerLog>>(appHistoryJson);
                            if (appHistoryLogItems != null)
                            {
                                appHistory.AddRange(appHistoryLogItems); // Add decrypted logs to the list
                            }
                        }
                        else
                        {
                            if (!payloadResult.IsSuccess())
                            {
                                payloadResult.GetError();
                            }
                            // returns success, with missing decrypted data..
                        }
                    }
                    catch (Exception)
                    {
                        // Skip this chunk if it cannot be decrypted
                    }
                    finally
                    {
                        // The count rises for every chunk, decoded or not, so progress reaches 100
                        // after the last one. For example, after 3 of 8 chunks, 3 × 100 / 8 =
                        // 37.5, which Math.Round rounds to 38.
                        processedCount++;
                        var progress = (int)Math.Round(processedCount * 100.0 / numOfAllDailyRecords);
                        // The clamp keeps the value within 0 to 100.
                        av.WaitingProgressPercent = Math.Min(100, Math.Max(0, progress));
                    }
                }
            }

            // Sort by most recent
            appHistory.Sort((a, d) => d.DateAndTime.CompareTo(a.DateAndTime));

            // All good
            return (SharingStatusTypes.Connected, string.Empty, appHistory);
        }
        catch (RpcException ex)
        {
            // The status depends only on the exception text. If AccessRules reports a restricted
            // term, the result is InternetError; otherwise it is ConnectionError.
            var status = AccessRules.ContainsRestrictedTerm(ex.ToString())
                ? SharingStatusTypes.InternetError
                : SharingStatusTypes.ConnectionError;

            var log = $"Firestore communication error (App Activity Logs): {ex}";

            return (status, log, appHistory);
        }
        catch (Exception ex)
        {
            // Any other exception, such as one raised by the query or the sort, is classified in
            // the same way, and the partial list is still returned.
            var status = AccessRules.ContainsRestrictedTerm(ex.ToString())
                ? SharingStatusTypes.InternetError
                : SharingStatusTypes.ConnectionError;

            var log = $"An error occurred while collecting congregation communication history " +
                      $"using database key: {ex}";

            return (status, log, appHistory);
        }
    }

    ///<summary>
    ///Gets the Congregation communication history (From the firestore).
    ///</summary>
    private static async Task<(SharingStatusTypes, string?, List<ServerLog>?)> CollectConCommunicationHistoryAsync(CongregationDataViewModel av, FirestoreDb db, DataTypes dataType, bool encrypt)
    {
        // The read side mirrors CollectDeviceLogActionsHistoryAsync. The differences are the
        // collection, the filter field and the choice of decryption.
        List<ServerLog> appHistory = new();
        var congregationID_Encoded = HelperMethods.FormatEncryptedCode(av.Congregation.ID);
        // The query reads the collection named by Field_RecordsArray and filters on
        // Field_CommunicationKeyInt, the same names SendDailyRecordsAsync writes.
        try
        {
            // Fetch the daily record summaries for the specified data type
            var congregationConDailyCounts = await db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                .Document(congregationID_Encoded)
                .Collection(FirestoreDatabaseVariables.Field_RecordsArray)
                .WhereEqualTo(FirestoreDatabaseVariables.Field_CommunicationKeyInt, (int)dataType)
                .GetSnapshotAsync();

            // An empty query result returns success with an empty list.
            if (congregationConDailyCounts.Count == 0)
            {
                // If there are no daily summary records, return empty, but Success
                return (SharingStatusTypes.Connected, string.Empty, appHistory);
            }

            // Sum the total number of records from daily counts
            var numOfAllDailyRecords = 0;
            // This counting pass works as in the app log reader. Chunks that later fail to decrypt
            // are still counted in the total.
            foreach (var document in congregationConDailyCounts.Documents)
            {
                if (document.ContainsField(FirestoreDatabaseVariables.Field_RecordsArray))
                {
                    var records = document.GetValue<List<string>>(FirestoreDatabaseVariables.Field_RecordsArray);
                    if (records != null)
                    {
                        numOfAllDailyRecords += records.Count;
                    }
                }
            }
            // A zero total returns early, before progress is divided by it.
            if (numOfAllDailyRecords == 0)
            {
                // Still return success with whatever app history we have
                return (SharingStatusTypes.Connected, string.Empty, appHistory);
            }
            var processedCount = 0;

            // Documents without a records array are skipped, so they do not add to progress.
            foreach (var document in congregationConDailyCounts.Documents)
            {
                List<string>? chunkedRecords = null;
                if (document.ContainsField(FirestoreDatabaseVariables.Field_RecordsArray))
                {
                    chunkedRecords = document.GetValue<List<string>>(FirestoreDatabaseVariables.Field_RecordsArray);
                }

                if (chunkedRecords == null || chunkedRecords.Count == 0) continue;

                foreach (var currentEncryptedFromBase64 in chunkedRecords)
                {
                    try
                    {
                        var appHistoryJson = "";

                        // The branch must match the scheme used on write. Shared data encrypted
                        // with the congregation ID cannot be read through the app key path.
                        if (encrypt)
                        {
                            //Decrypt Chunks
                            var payloadResult = EncryptionHelper.DecryptDecompressAppData(av, currentEncryptedFromBase64, av.AppCongregationDataKey);
                            appHistoryJson = payloadResult.Value;

                            // A chunk is used only when decryption succeeds and yields non-blank
                            // JSON; otherwise it is skipped without error.
                            if (payloadResult.IsSuccess() && !string.IsNullOrWhiteSpace(appHistoryJson))
                            {
                                // Safety empty check
                                var appHistoryLogItems = JsonConvert.DeserializeObject<List<ServerLog>>(appHistoryJson);
                                if (appHistoryLogItems != null)
                                {
                                    appHistory.AddRange(appHistoryLogItems); // Add decrypted logs to the list
                                }
                            }
                            else
                            {
                                if (!payloadResult.IsSuccess())
                                {
                                    payloadResult.GetError();
                                }
                                // returns success, with missing decrypted data..
                            }
                        }
                        else
                        {

                            // Decrypts with the congregation ID, the counterpart of
                            // CompressEncryptSharedData on the write side.
                            var cloudProtectStringResult = EncryptionHelper.DecryptDecompressSharedData(av, av.Congregation.ID, currentEncryptedFromBase64);

                            appHistoryJson = cloudProtectStringResult.Value;

                            // A failed or blank result is ignored, so a key mismatch yields an
                            // empty list with status Connected.
                            if (cloudProtectStringResult.IsSuccess() && !string.IsNullOrWhiteSpace(appHistoryJson))
                            {
                                // Safety empty check
                                var appHistoryLogItems = JsonConvert.DeserializeObject<List<ServerLog>>(appHistoryJson);
                                if (appHistoryLogItems != null)
                                {
                                    appHistory.AddRange(appHistoryLogItems); // Add decrypted logs to the list
                                }
                            }
                            else
                            {
                                if (!cloudProtectStringResult.IsSuccess())
                                {
                                    cloudProtectStringResult.GetError();
                                }
                                // returns success, with missing decrypted data..
                            }
                        }

                    }
                    catch (Exception)
                    {
                        // Skip this chunk if it cannot be decrypted
                    }
                    finally
                    {
                        // Every chunk advances progress, including those skipped or thrown by the
                        // catch.
                        processedCount++;
                        var progress = (int)Math.Round(processedCount * 100.0 / numOfAllDailyRecords);
                        av.WaitingProgressPercent = Math.Min(100, Math.Max(0, progress));
                    }
                }
            }

            // Sort by most recent
            appHistory.Sort((a, d) => d.DateAndTime.CompareTo(a.DateAndTime));

            // All good
            return (SharingStatusTypes.Connected, string.Empty, appHistory);
        }
        catch (RpcException ex)
        {
            // This classification matches the app log reader, using only the exception text.
            var status = AccessRules.ContainsRestrictedTerm(ex.ToString())
                ? SharingStatusTypes.InternetError
                : SharingStatusTypes.ConnectionError;

            var log = $"Firestore communication error (Congregation communication history): {ex}";

            return (status, log, appHistory);
        }
        catch (Exception ex)
        {
            // The partial, unsorted list is returned with the error text.
            var status = AccessRules.ContainsRestrictedTerm(ex.ToString())
                ? SharingStatusTypes.InternetError
                : SharingStatusTypes.ConnectionError;

            var log = $"An error occurred while collecting congregation communication history " +
                      $"using database key: {ex}";

            return (status, log, appHistory);
        }
    }
}
