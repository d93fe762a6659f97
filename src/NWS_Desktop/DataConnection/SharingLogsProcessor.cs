/*
 * Uploads and downloads encrypted sharing logs for a congregation in Firestore.
 * SendSharingLogsAsync groups logs by shared-data type, serializes each group to JSON, compresses
 * and encrypts it with the congregation ID, and appends the result to a per-type, per-UTC-day
 * document, committing every type in one batch. DownloadSharingLogsForTypeAsync reads every day
 * document for one type under the same path, decrypts each stored string back into a list of logs,
 * updates the shared progress percentage and returns the logs newest first. The round trip only
 * works while both methods share the path layout and the encryption helper.
 */
using CsvHelper;
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    internal class SharingLogsProcessor
    {
        /// <summary>
        /// Properties holding their default value are left out of the JSON, which keeps each
        /// encrypted row smaller; on download they deserialize back to those defaults.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore
        };


        /// <summary>
        /// Errors are logged and never rethrown; if the commit fails, none of the batch's types are
        /// written.
        /// </summary>
        public static async Task SendSharingLogsAsync(NWSDataObject _nwsDataObject, FirestoreDb db, List<SharingLog1> sharingLogs)
        {
            try
            {
                if (sharingLogs == null || sharingLogs.Count == 0) return;

                // Partition key (1 doc per congregation). Storing hash here avoids storing congregation ID in plain text.
                string congregationIDHash = HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID);

                // 1 doc per UTC day, sharded by type
                string dateStr = DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                // Group logs by SharedDataType (belt + suspenders; in case caller passes mixed types)
                var byType = sharingLogs
                    .GroupBy(l => l.SharedDataType)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // A single batch covers all types, so their writes commit together or not at all.
                WriteBatch batch = db.StartBatch();

                // Each group becomes one array element in that type's document for the current UTC
                // day, whose id is the eight-digit yyyyMMdd string. The whole JSON list is
                // encrypted as a single string, and ArrayUnion appends it without touching earlier
                // rows; an identical string is not added twice. Each write also resets expiryDate
                // to now plus DATA_EXPIRY_DAYS_SHARING_LOGS.
                foreach (var kv in byType)
                {
                    var sharedDataType = kv.Key;
                    var listForType = kv.Value;
                    if (listForType == null || listForType.Count == 0) continue;

                    // JSON (not CSV) for logs
                    var plainResult = EncryptionHelper.CompressEncryptSharedData(
                        _nwsDataObject,
                        _nwsDataObject.Congregation.ID,
                        JsonConvert.SerializeObject(listForType, jsonSettings));

                    var plain = plainResult.Value;
                    if (!plainResult.Ok)
                    {
                        // Log failure but don't rethrow; crash logging or other callers may call this without try-catch.
                        LogWriter.WriteErrorLog($"SharingConnector1 => WARNING: encrypt/compress failed for type={(int)sharedDataType}. Data: {plainResult.Error}");
                        // Only this type is dropped; the other types in the batch are still
                        // committed.
                        continue;
                    }

                    // Shard doc id by type so we don't create one massive field shared across all types
                    var docRef = db
                        .Collection("c")
                        .Document(congregationIDHash)
                        .Collection("logs")       // reserved log collection
                        .Document("type")
                        .Collection(((int)sharedDataType).ToString())
                        .Document(dateStr);

                    // Add entry, create doc if missing
                    batch.Set(
                        docRef,
                        new Dictionary<string, object>
                        {
                            ["logs"] = FieldValue.ArrayUnion(new[] { plain }),
                            ["expiryDate"] = DateTime.UtcNow.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARING_LOGS)
                        },
                        SetOptions.MergeAll);
                }

                await batch.CommitAsync();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("SharingConnector1 => SendSharingLogsAsync() ERROR: " + ex.ToString());
            }
        }




        /// <summary>
        /// Failures inside the try come back as a status plus error text, and logs then holds
        /// whatever was collected before the failure. Hashing the ID runs before the try, so an
        /// error there is thrown instead. Empty results return Connected with an empty list.
        /// </summary>
        public static async Task<(SharingStatusTypes result, string error, List<SharingLog1> logs)> DownloadSharingLogsForTypeAsync(
    NWSDataObject _nwsDataObject,
    FirestoreDb db,
    SharedDataTypes sharedDataType)
        {
            var logs = new List<SharingLog1>();
            string congregationIDHash = HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID);

            try
            {
                // 1) Get log shard docs for this congregation + type
                var typeColRef = db
                    .Collection("c")
                    .Document(congregationIDHash)
                    .Collection("logs")
                    .Document("type")
                    .Collection(((int)sharedDataType).ToString());

                // There is one document per UTC day on which logs of this type were sent; every
                // day is read, with no date filter.
                var snapshot = await typeColRef.GetSnapshotAsync();

                if (snapshot.Count == 0)
                    return (SharingStatusTypes.Connected, "", logs);

                // 2) Count total items so we can do percentage progress
                int totalItems = 0;
                // A first pass counts stored rows, which are encrypted array entries rather than
                // individual logs, so the second pass can report progress as a percentage.
                foreach (var doc in snapshot.Documents)
                {
                    if (!doc.ContainsField("logs")) continue;
                    var rows = doc.GetValue<List<string>>("logs");
                    if (rows != null) totalItems += rows.Count;
                }

                if (totalItems == 0)
                    return (SharingStatusTypes.Connected, "", logs);

                int processedItems = 0;

                // 3) Decrypt/decompress/deserialize each row => add to logs
                foreach (var doc in snapshot.Documents)
                {
                    // Documents with no logs field or an empty array are skipped, and they added
                    // nothing to totalItems either.
                    List<string> rows = null;

                    if (doc.ContainsField("logs"))
                        rows = doc.GetValue<List<string>>("logs");

                    if (rows == null || rows.Count == 0)
                        continue;

                    foreach (var row in rows)
                    {
                        try
                        {
                            // Each row decrypts to a JSON list, because the sender stored a whole
                            // group per array element.
                            var cacheItemDecryptResult = EncryptionHelper.DecryptDecompressSharedData(
                                _nwsDataObject,
                                _nwsDataObject.Congregation.ID,
                                row);

                            string plain = cacheItemDecryptResult.Value;

                            // A row that fails to decrypt, decodes to blank text or throws is
                            // skipped, but it still counts toward progress.
                            if (cacheItemDecryptResult.Ok && !string.IsNullOrWhiteSpace(plain))
                            {
                                var list = JsonConvert.DeserializeObject<List<SharingLog1>>(plain);
                                if (list != null)
                                    logs.AddRange(list);
                            }
                        }
                        catch
                        {
                            // ignore malformed rows
                        }

                        processedItems++;

                        // With totalItems = 3, the values are 33.3 rounded to 33, then 66.7
                        // rounded to 67, then 100; the clamp keeps the result within 0 to 100.
                        int percent = (int)Math.Round(processedItems * 100d / totalItems);
                        _nwsDataObject.WaitingProgressPercent = Math.Min(100, Math.Max(0, percent));
                    }
                }

                // 4) Sort newest first
                logs.Sort((a, b) => b.Date.CompareTo(a.Date));

                return (SharingStatusTypes.Connected, "", logs);
            }
            catch (Grpc.Core.RpcException rpcEx)
            {
                // Both handlers classify the failure by searching the exception text, so an RPC
                // failure and any other exception map to NoInternet or Unspecified the same way;
                // they differ only in the error prefix.
                var result = CongregationSharingHelpers.IsInternetError(rpcEx.ToString())
                    ? SharingStatusTypes.NoInternet
                    : SharingStatusTypes.Unspecified;

                return (result, "DownloadSharingLogsForTypeAsync Rpc Error: " + rpcEx, logs);
            }
            catch (Exception ex)
            {
                var result = CongregationSharingHelpers.IsInternetError(ex.ToString())
                    ? SharingStatusTypes.NoInternet
                    : SharingStatusTypes.Unspecified;

                return (result, "DownloadSharingLogsForTypeAsync General Error: " + ex, logs);
            }
        }
    }
}
