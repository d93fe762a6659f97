/*
 * Synchronises three congregation-shared lists (public witnessing templates, maintenance task
 * categories and maintenance tasks) with one Firestore document each, one method per list, all
 * following the same steps. Each method keys the local items by ID, reads the shared document and
 * passes both to SyncSpecificSharedDataList, which returns log text, an import status and two
 * lists. Unless the import status has text, the first list is merged into local data. A user with
 * edit access then uploads the whole local list, compressed and encrypted, under a fresh
 * timestamp; any other user takes the server timestamp. Each method returns its log text instead
 * of throwing.
 */
#region Usings
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Responses;
using System.Security.Policy;
using NWS_Desktop.UI_Objects;
using System.Net.NetworkInformation;
using System.Media;
using CsvHelper.Configuration;

#endregion
namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        #region Congregation Shared Data
        /// <summary>
        /// Returns the accumulated log text, which is empty when nothing was reported;
        /// serverDataTimestamp is adopted locally only when no upload happens, and
        /// timestampsUpdated receives the new timestamp only when one does.
        /// </summary>
        private async Task<string> SyncPublicWitnessingTemplates(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog, importStatus;
            sharingLog = importStatus = "";

            try
            {
                // ToDictionary throws on two templates with the same ID; that exception is caught
                // below and ends the sync with only an error entry in the log.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.PublicWitnessingTemplates.ToDictionary(x => x.ID.ToString(), x => (dynamic)x);
                // The shared document is read before any merge, so the comparison is made against
                // server data as it stood at this moment.
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_TEMPLATES).GetSnapshotAsync();
                (string, string, List<dynamic>, List<dynamic>) returnData = SyncSpecificSharedDataList(snapshot, localDataDictionary);
                sharingLog = returnData.Item1;
                importStatus = returnData.Item2;
                List<dynamic> returnList = returnData.Item3;
                List<dynamic> returnListAll = returnData.Item4;

                // Separates the comparison log from whatever is appended after it, so the import
                // status or encryption message starts on its own line.
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += Environment.NewLine;
                }

                // A non-empty import status skips the merge, the upload and both timestamp
                // changes, so the local timestamp keeps its old value and the next sync compares
                // again.
                if (!string.IsNullOrWhiteSpace(importStatus))
                {
                    sharingLog = sharingLog + importStatus + Environment.NewLine;
                }
                else
                {
                    foreach (dynamic dynamicObj in returnList)
                    {
                        // Serialising the dynamic item and deserialising it as
                        // PublicWitnessingTemplate turns it into the typed model that
                        // AddUpdatePublicWitnessingTemplate accepts.
                        var convertedObj = JsonConvert.SerializeObject(dynamicObj);
                        PublicWitnessingTemplate obj = JsonConvert.DeserializeObject<PublicWitnessingTemplate>(convertedObj);
                        _nwsDataObject.AddUpdatePublicWitnessingTemplate(obj, true);

                    }

                    // Edit access is checked only after the merge, so a user without it still
                    // receives server changes but never writes the document back.
                    bool hasEditAccess = CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublicWitnessingTemplate);

                    // An upload needs both a non-empty fourth list and edit access; with an empty
                    // fourth list, or no edit access, the server timestamp is adopted instead.
                    if (returnListAll.Count > 0 && hasEditAccess)
                    {
                        // The new timestamp is stored locally and copied onto timestampsUpdated,
                        // so the caller can learn which lists changed on the server.
                        _nwsDataObject.DataTimestamps.PublicWitnessingTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.PublicWitnessingTemplatesTimestamp = _nwsDataObject.DataTimestamps.PublicWitnessingTemplatesTimestamp;

                        bool compressEncryptWasSuccessful = false;
                        // GroupBy on ID with First keeps one template per ID before serialising;
                        // for example IDs 1, 1, 2 upload as two entries, the first template with
                        // ID 1 and the one with ID 2.
                        string dataString = string.Empty;

                        (compressEncryptWasSuccessful, dataString) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.PublicWitnessingTemplates
                            .GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                        // SetAsync replaces the whole shared document with the new encrypted
                        // string, so other users receive the full merged list.
                        if (compressEncryptWasSuccessful)
                        {
                            SharedDataDocument<string> textToFirestore = new SharedDataDocument<string>(dataString);
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_TEMPLATES).SetAsync(textToFirestore);
                        }
                        else
                        {
                            // On failure dataString holds the text shown after the message, and
                            // this assignment replaces any log text gathered earlier; the
                            // timestamp set above is kept.
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {dataString}";
                        }
                    }
                    else
                    {
                        // Adopting the server timestamp marks local data as matching the server
                        // without writing to it.
                        _nwsDataObject.DataTimestamps.PublicWitnessingTemplatesTimestamp = serverDataTimestamp;
                    }
                }

                // An empty string here means the list synced with nothing to report.
                return sharingLog;
            }
            catch (Exception ex)
            {
                // The method name is included so that entries from the three methods can be told
                // apart in the error log.
                sharingLog += $"{Environment.NewLine}SyncPublicWitnessingTemplates Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        /// <summary>
        /// Same steps as SyncPublicWitnessingTemplates, applied to maintenance task categories and
        /// their own shared document and timestamp.
        /// </summary>
        private async Task<string> SyncMaintenanceTaskCategories(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog, importStatus;
            sharingLog = importStatus = "";
            try
            {
                // Category IDs must be unique for ToDictionary; a duplicate throws and is logged
                // by the catch below.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.MaintenanceTaskCategories.ToDictionary(x => x.ID.ToString(), x => (dynamic)x);
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_CATEGORIES).GetSnapshotAsync();
                (string, string, List<dynamic>, List<dynamic>) returnData = SyncSpecificSharedDataList(snapshot, localDataDictionary);
                sharingLog = returnData.Item1;
                importStatus = returnData.Item2;
                List<dynamic> returnList = returnData.Item3;
                List<dynamic> returnListAll = returnData.Item4;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog = sharingLog + Environment.NewLine;
                }

                // As with templates, a reported import status leaves local categories and
                // MaintenanceTaskCategoriesTimestamp untouched.
                if (!string.IsNullOrWhiteSpace(importStatus))
                {
                    sharingLog = sharingLog + importStatus + Environment.NewLine;
                }
                else
                {
                    foreach (dynamic dynamicObj in returnList)
                    {
                        var convertedObj = JsonConvert.SerializeObject(dynamicObj);
                        // Each returned item is converted through JSON to MaintenanceTaskCategory
                        // before AddUpdateMaintenanceTaskCategory merges it.
                        MaintenanceTaskCategory obj = JsonConvert.DeserializeObject<MaintenanceTaskCategory>(convertedObj);
                        _nwsDataObject.AddUpdateMaintenanceTaskCategory(obj, true);
                    }

                    // Access is checked against the MaintenanceTaskCategory shared type, which can
                    // differ from the template permission.
                    bool hasEditAccess = CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.MaintenanceTaskCategory);

                    if (returnListAll.Count > 0 && hasEditAccess)
                    {
                        _nwsDataObject.DataTimestamps.MaintenanceTaskCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.MaintenanceTaskCategoriesTimestamp = _nwsDataObject.DataTimestamps.MaintenanceTaskCategoriesTimestamp;

                        bool compressEncryptWasSuccessful = false;
                        // The upload below sends one category per ID, taking the first when
                        // several share an ID.
                        string dataString = string.Empty;

                        (compressEncryptWasSuccessful, dataString) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.MaintenanceTaskCategories
                            .GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                        if (compressEncryptWasSuccessful)
                        {
                            SharedDataDocument<string> textToFirestore = new SharedDataDocument<string>(dataString);
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_CATEGORIES).SetAsync(textToFirestore);
                        }
                        else
                        {
                            // The encryption message replaces earlier log text for this list.
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {dataString}";
                        }
                    }
                    else
                    {
                        // Without an upload, the local categories timestamp becomes the server
                        // value and timestampsUpdated is left unchanged.
                        _nwsDataObject.DataTimestamps.MaintenanceTaskCategoriesTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // The error is appended after any log text gathered before the exception and
                // written to the error log before returning.
                sharingLog += $"{Environment.NewLine}SyncMaintenanceTaskCategories Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        /// <summary>
        /// Same steps again for maintenance tasks, using the CONGREGATION_SHARING_MAINTENANCE_TASKS
        /// document and MaintenanceTasksTimestamp.
        /// </summary>
        private async Task<string> SyncMaintenanceTasks(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog, importStatus;
            sharingLog = importStatus = "";

            try
            {
                // A duplicate task ID makes ToDictionary throw, ending this sync in the catch
                // without touching local data.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.MaintenanceTasks.ToDictionary(x => x.ID.ToString(), x => (dynamic)x);
                DocumentSnapshot snapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_TASKS).GetSnapshotAsync();
                (string, string, List<dynamic>, List<dynamic>) returnData = SyncSpecificSharedDataList(snapshot, localDataDictionary);
                sharingLog = returnData.Item1;
                importStatus = returnData.Item2;
                List<dynamic> returnList = returnData.Item3;
                List<dynamic> returnListAll = returnData.Item4;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog = sharingLog + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(importStatus))
                {
                    sharingLog = sharingLog + importStatus + Environment.NewLine;
                }
                else
                {
                    foreach (dynamic dynamicObj in returnList)
                    {
                        var convertedObj = JsonConvert.SerializeObject(dynamicObj);
                        // Conversion to MaintenanceTask goes through JSON so that the dynamic item
                        // becomes the typed model before merging.
                        MaintenanceTask obj = JsonConvert.DeserializeObject<MaintenanceTask>(convertedObj);
                        _nwsDataObject.AddUpdateMaintenanceTask(obj, true);
                    }

                    // Write-back is allowed only with edit access for the MaintenanceTask shared
                    // type.
                    bool hasEditAccess = CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.MaintenanceTask);

                    if (returnListAll.Count > 0 && hasEditAccess)
                    {
                        // The caller sees the new value through
                        // timestampsUpdated.MaintenanceTasksTimestamp, set just after this line.
                        _nwsDataObject.DataTimestamps.MaintenanceTasksTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.MaintenanceTasksTimestamp = _nwsDataObject.DataTimestamps.MaintenanceTasksTimestamp;

                        bool compressEncryptWasSuccessful = false;
                        string dataString = string.Empty;

                        (compressEncryptWasSuccessful, dataString) = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.MaintenanceTasks
                            .GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                        if (compressEncryptWasSuccessful)
                        {
                            SharedDataDocument<string> textToFirestore = new SharedDataDocument<string>(dataString);
                            // Overwrites the shared tasks document with the full deduplicated
                            // local list.
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_TASKS).SetAsync(textToFirestore);
                        }
                        else
                        {
                            sharingLog = $"{_nwsDataObject.ProgramUI.DataCouldNotBeEncrypted}: {dataString}";
                        }
                    }
                    else
                    {
                        // Adopting serverDataTimestamp records that local tasks match the server
                        // at that time.
                        _nwsDataObject.DataTimestamps.MaintenanceTasksTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception ex)
            {
                // Failures return log text instead of throwing, so a caller syncing several lists
                // can continue.
                sharingLog += $"{Environment.NewLine}SyncMaintenanceTasks Error: {ex}";
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
        #endregion Congregation Shared Data
    }
}
