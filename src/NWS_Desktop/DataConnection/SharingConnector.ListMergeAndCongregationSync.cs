using System;
using System.Linq;
using MicroMvvm;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using Google.Cloud.Firestore;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;
using System.IO.Compression;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        #region Private methods

        /// <summary>
        /// Merges one shared list by record ID and returns two lists: server records to apply
        /// locally and local records to upload. Errors go into errorMessage rather than being
        /// thrown, and sharingLog is always returned empty.
        /// </summary>
        private (string sharingLog, string errorMessage, List<object> addOrReplaceServerDataList, List<object> addOrReplaceLocalDataList) SyncSpecificSharedDataList(DocumentSnapshot documentSnapshot, Dictionary<string, object> localDataDictionary)
        {
            string sharingLog = "";
            string errorMessage = "";
            List<object> addOrReplaceServerDataList = new List<object>();
            List<object> addOrReplaceLocalDataList = new List<object>();

            try
            {
                // If there is no data saved on the server, then use local version of all Publishers to update the server
                if (!documentSnapshot.ContainsField("data"))
                {
                    if (localDataDictionary.Count > 0)
                        addOrReplaceLocalDataList.AddRange(localDataDictionary.Values);

                    return new ValueTuple<string, string, List<object>, List<object>>(sharingLog, errorMessage, addOrReplaceServerDataList, addOrReplaceLocalDataList); // Return without writing anything to sharing log because there are no errors or anything to report
                }

                // server data exists
                (bool success, string result) serverData = DecryptDecompressSharedData(documentSnapshot.GetValue<string>("data"));
                if (serverData.success)
                {
                    // loop through all server Publishers and compare them against local Publishers
                    var serverDataList = JsonConvert.DeserializeObject<List<dynamic>>(serverData.result); // Analyze server data against current local data one at a time rather than deserializing to all List<Publisher> all at once to keep the memory usage as small as possible
                    Dictionary<string, dynamic> serverDataDictionary = new Dictionary<string, dynamic>();
                    foreach (var data in serverDataList)
                    {
                        try
                        {
                            // Dictionary.Add throws on a repeated ID or a record without an ID;
                            // the empty catch drops it, so the first copy of an ID wins and one
                            // bad record doesn't stop the merge.
                            serverDataDictionary.Add(data.ID.ToString(), data);
                        }
                        catch { }
                    }

                    foreach (var serverKVP in serverDataDictionary)
                    {
                        localDataDictionary.TryGetValue(serverKVP.Key, out dynamic localData);

                        // If the local publisher isn't null, then it exists locally, too and needs to be compared for differences
                        if (localData != null)
                        {
                            // Equal timestamps fall through both branches, so a record that
                            // matches on both sides is neither uploaded nor downloaded.
                            if ((long)localData.Timestamp > (long)serverKVP.Value.Timestamp) // Local data is more recent
                                addOrReplaceLocalDataList.Add(localData);
                            else if ((long)localData.Timestamp < (long)serverKVP.Value.Timestamp) // Server data is more recent
                            {
                                // An expired server copy is skipped even when it is newer, so the
                                // older local copy stays and is not re-uploaded either.
                                if (!CongregationSharingHelpers.HasDataExpired((DateTime?)serverKVP.Value.ExpiryDate))  // Only update data if the ExpiryDate hasn't passed
                                    addOrReplaceServerDataList.Add(serverKVP.Value);
                            }
                        }

                        // Local publisher doesn't exist. Just download it from the server
                        else
                        {
                            // Expired records that exist only on the server are never downloaded.
                            if (!CongregationSharingHelpers.HasDataExpired((DateTime?)serverKVP.Value.ExpiryDate)) // Only update data if the ExpiryDate hasn't passed
                                addOrReplaceServerDataList.Add(serverKVP.Value);
                        }
                    }

                    // Finally loop through all of the local data and add new records to the server if any exist
                    var newLocalDataWhereClause = localDataDictionary.Where(x => !serverDataDictionary.ContainsKey(x.Key)); // Build up criteria to compare against
                    // Local IDs the server lacks are uploaded as new records; there is no expiry
                    // check on this side.
                    foreach (var publisher in newLocalDataWhereClause)
                        addOrReplaceLocalDataList.Add(publisher.Value);
                }
                else
                    errorMessage = $"{_nwsDataObject.ProgramUI.DataCouldNotBeDecrypted}: {serverData.result}";
            }
            catch (Exception ex)
            {
                StackTrace trace = new StackTrace(ex, true);
                // Takes the line number of the deepest frame, which is where the exception was
                // thrown; it reads 0 when no debug symbols are available.
                int ln = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber();
                errorMessage = $"SyncSpecificSharedData() Error line: {ln}, Error:" + ex.ToString();
            }

            return (sharingLog, errorMessage, addOrReplaceServerDataList, addOrReplaceLocalDataList);
        }

        /// <summary>
        /// Reconciles the congregation profile by newest Timestamp. In every successful path
        /// CongregationTimestamp ends up set, either to serverDataTimestamp or to a fresh UTC time
        /// after an upload.
        /// </summary>
        private async Task<string> SyncCongregation(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "";
            bool updateServerCongregation = false;

            try
            {
                var congregationDocument = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION).GetSnapshotAsync();
                // A missing document means the server has never had a profile, so the local copy
                // is uploaded.
                if (!congregationDocument.ContainsField("data"))
                    updateServerCongregation = true;
                else
                {
                    (bool success, string result) data = DecryptDecompressSharedData(congregationDocument.GetValue<string>("data"));
                    // If decryption fails, updateServerCongregation stays false and only the
                    // metadata timestamp is aligned; the server copy is not overwritten.
                    if (data.success)
                    {
                        var importCongregation = JsonConvert.DeserializeObject<Congregation>(data.result);

                        // Last edit wins... update the Server or current Congregation depending on which has the other Timestamp
                        if (_nwsDataObject.Congregation.Timestamp > importCongregation.Timestamp)
                            updateServerCongregation = true;
                        else if (_nwsDataObject.Congregation.Timestamp < importCongregation.Timestamp)
                        {
                            _nwsDataObject.UpdateCongregation(importCongregation, true);
                            // Matches the local metadata timestamp to the server's so this profile
                            // is not seen as changed on the next sync.
                            _nwsDataObject.DataTimestamps.CongregationTimestamp = serverDataTimestamp; // Update the metadata timestamp to match server since data was just downloaded
                        }
                    }
                }

                if (updateServerCongregation)
                {
                    // A user without edit access only takes the server's metadata timestamp, so
                    // their newer local edit stays local and is not uploaded.
                    if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Congregation))
                    {
                        // The new timestamp is set before the upload and reported through
                        // timestampsUpdated; it is still set even if the encryption below fails.
                        _nwsDataObject.DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.CongregationTimestamp = _nwsDataObject.DataTimestamps.CongregationTimestamp;

                        (bool success, string result) data = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.Congregation, jsonSettings));
                        if (data.success)
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_CONGREGATION).SetAsync(new { data = data.result });
                    }
                    else // User updates metadata only, but no permissions to update Congregation
                        _nwsDataObject.DataTimestamps.CongregationTimestamp = serverDataTimestamp;
                }
                else
                    _nwsDataObject.DataTimestamps.CongregationTimestamp = serverDataTimestamp;

                return sharingLog;
            }
            catch (Exception)
            {
                // sharingLog is always empty at this point, and the exception itself is not
                // logged.
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        #endregion
    }
}
