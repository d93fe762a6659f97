/*
 * Two-way sync of territory labels, user tasks and custom email templates with one Firestore
 * document per kind. Each method keys the local items by ID and reads the shared document. It
 * passes both to SyncSpecificSharedDataList, which returns log text, an error message, server
 * items to apply locally and local items to push. Server items are merged in first. If anything
 * needs pushing, the deduplicated local list is compressed, encrypted and written back under a
 * fresh timestamp; otherwise the server timestamp is adopted. All three return their log text
 * rather than throwing.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Returns log text for the caller, empty when nothing was reported; exceptions are written
        /// to the error log and returned too.
        /// </summary>
        private async Task<string> SyncTerritoryLabels(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", errorMessage = "";

            try
            {
                // Keys are ID strings. Two labels with the same ID make ToDictionary throw, which
                // lands in the catch below instead of syncing.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.TerritoryLabels.ToDictionary(x => x.ID.ToString(), x => (dynamic)x);

                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_LABELS).GetSnapshotAsync();

                (string, string, List<dynamic>, List<dynamic>) sharedDataList = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);

                // Item3 holds server items to merge locally and Item4 holds local items that need
                // pushing; the order of the assignments below does not match the tuple order.
                sharingLog = sharedDataList.Item1;
                errorMessage = sharedDataList.Item2;
                List<dynamic> localDataToPushToServerList = sharedDataList.Item4;
                List<dynamic> serverDataToUpdateLocalList = sharedDataList.Item3;

                // Ends any log text with a newline so the error message or a later entry starts on
                // its own line.
                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                // With an error, nothing is merged, pushed or re-timestamped, so the local labels
                // and timestamp stay as they were.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    sharingLog += errorMessage + System.Environment.NewLine;
                }
                else
                {
                    foreach (var convertedData in serverDataToUpdateLocalList)
                    {
                        // The dynamic server item is turned into a typed TerritoryLabel by a JSON
                        // round trip, serializing and then deserializing it.
                        string serializedJson = JsonConvert.SerializeObject(convertedData);
                        TerritoryLabel serverTerritoryLabel = JsonConvert.DeserializeObject<TerritoryLabel>(serializedJson);

                        _nwsDataObject.AddUpdateTerritoryLabel(serverTerritoryLabel, true);
                    }

                    // A push happens only when the comparison found local changes and the user has
                    // edit access. Users without access still receive server changes but never
                    // write.
                    if (localDataToPushToServerList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.TerritoryLabel))
                    {
                        // The new local timestamp is also set on timestampsUpdated so the caller
                        // can see which kinds were pushed and with what value.
                        _nwsDataObject.DataTimestamps.TerritoryLabelsTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.TerritoryLabelsTimestamp = _nwsDataObject.DataTimestamps.TerritoryLabelsTimestamp;

                        (bool Succeeded, string EncryptedData) encryptedResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.TerritoryLabels.GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                        // The whole label list is uploaded, not just the changed items. GroupBy
                        // keeps the first label of each ID, so labels 1, 1, 2 upload as 1, 2.
                        if (encryptedResult.Succeeded)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORY_LABELS).SetAsync(new SharedDataDocument<string>(encryptedResult.EncryptedData));
                        }
                        else
                        {
                            // On failure the log is replaced with this message, which carries the
                            // text returned in place of the encrypted data.
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedResult.EncryptedData;
                        }
                    }
                    else
                    {
                        // With nothing pushed, the local timestamp takes the server's value so
                        // both sides match.
                        _nwsDataObject.DataTimestamps.TerritoryLabelsTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The method name is put into the log so the three sync paths can be told apart in
                // the error log.
                sharingLog += System.Environment.NewLine + "SyncTerritoryLabels Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Works like SyncTerritoryLabels for tasks, except that it leaves out the current user's
        /// local tasks and does not check edit access before pushing.
        /// </summary>
        private async Task<string> SyncTasksUser(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", errorMessage = "";

            try
            {
                // Tasks for which IsMyLocalTask is true for the shared person ID are left out of
                // the comparison. The same filter is applied again when building the upload, so
                // those tasks are never sent.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.TasksUser
                    .Where((x) => !x.IsMyLocalTask(_nwsDataObject.Settings.SharedPersonID))
                    .ToDictionary(x => x.ID.ToString(), x => (dynamic)x);

                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TASKS_USER).GetSnapshotAsync();

                (string, string, List<dynamic>, List<dynamic>) sharedDataList = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);

                sharingLog = sharedDataList.Item1;
                errorMessage = sharedDataList.Item2;
                List<dynamic> localDataToPushToServerList = sharedDataList.Item4;
                List<dynamic> serverDataToUpdateLocalList = sharedDataList.Item3;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    sharingLog += errorMessage + System.Environment.NewLine;
                }
                else
                {
                    foreach (var convertedData in serverDataToUpdateLocalList)
                    {
                        string serializedJson = JsonConvert.SerializeObject(convertedData);
                        UserTask serverTask = JsonConvert.DeserializeObject<UserTask>(serializedJson);

                        _nwsDataObject.AddUpdateUserTask(serverTask, true);
                    }

                    // Unlike labels and templates, any pending local task change triggers a push
                    // without an edit-access check.
                    if (localDataToPushToServerList.Count > 0)
                    {
                        _nwsDataObject.DataTimestamps.TasksUserTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.TasksUserTimestamp = _nwsDataObject.DataTimestamps.TasksUserTimestamp;

                        (bool Succeeded, string EncryptedData) encryptedResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.TasksUser
                            .Where((x) => !x.IsMyLocalTask(_nwsDataObject.Settings.SharedPersonID))
                            .GroupBy(x => x.ID)
                            .Select(x => x.First())
                            .ToList(), jsonSettings));

                        if (encryptedResult.Succeeded)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_TASKS_USER).SetAsync(new SharedDataDocument<string>(encryptedResult.EncryptedData));
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedResult.EncryptedData;
                        }
                    }
                    else
                    {
                        // Adopts the server timestamp when no task changes needed pushing.
                        _nwsDataObject.DataTimestamps.TasksUserTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                sharingLog += System.Environment.NewLine + "SyncTasksUser Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }

        /// <summary>
        /// Works like SyncTerritoryLabels but covers only user-made (Custom) email templates, with
        /// its own edit-access check.
        /// </summary>
        private async Task<string> SyncEmailTemplates(long serverDataTimestamp, dynamic timestampsUpdated)
        {
            string sharingLog = "", errorMessage = "";

            try
            {
                // Only Custom templates take part in the sync, so templates with Custom false are
                // never compared or uploaded.
                Dictionary<string, dynamic> localDataDictionary = _nwsDataObject.EmailTemplates.Where((x) => x.Custom).ToDictionary(x => x.ID.ToString(), x => (dynamic)x);

                DocumentSnapshot sharedDataSnapshot = await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_EMAIL_TEMPLATE).GetSnapshotAsync();

                (string, string, List<dynamic>, List<dynamic>) sharedDataList = SyncSpecificSharedDataList(sharedDataSnapshot, localDataDictionary);

                sharingLog = sharedDataList.Item1;
                errorMessage = sharedDataList.Item2;
                List<dynamic> localDataToPushToServerList = sharedDataList.Item4;
                List<dynamic> serverDataToUpdateLocalList = sharedDataList.Item3;

                if (!string.IsNullOrWhiteSpace(sharingLog))
                {
                    sharingLog += System.Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    sharingLog += errorMessage + System.Environment.NewLine;
                }
                else
                {
                    foreach (var convertedData in serverDataToUpdateLocalList)
                    {
                        string serializedJson = JsonConvert.SerializeObject(convertedData);
                        EmailTemplate template = JsonConvert.DeserializeObject<EmailTemplate>(serializedJson);

                        _nwsDataObject.AddUpdateEmailTemplate(template, true);
                    }

                    // Both a pending change and edit access for email templates are needed before
                    // anything is written.
                    if (localDataToPushToServerList.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.EmailTemplate))
                    {
                        _nwsDataObject.DataTimestamps.EmailTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                        timestampsUpdated.EmailTemplatesTimestamp = _nwsDataObject.DataTimestamps.EmailTemplatesTimestamp;

                        (bool Succeeded, string EncryptedData) encryptedResult = CompressEncryptSharedData(JsonConvert.SerializeObject(_nwsDataObject.EmailTemplates.Where((x) => x.Custom).GroupBy(x => x.ID).Select(x => x.First()).ToList(), jsonSettings));

                        if (encryptedResult.Succeeded)
                        {
                            await _sharedDataCollectionReference.Document(ProgramConstants.CONGREGATION_SHARING_EMAIL_TEMPLATE).SetAsync(new SharedDataDocument<string>(encryptedResult.EncryptedData));
                        }
                        else
                        {
                            sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedResult.EncryptedData;
                        }
                    }
                    else
                    {
                        // Reached with no pending changes or without edit access; either way the
                        // server timestamp is adopted.
                        _nwsDataObject.DataTimestamps.EmailTemplatesTimestamp = serverDataTimestamp;
                    }
                }

                return sharingLog;
            }
            catch (Exception e)
            {
                // The error is appended to any log gathered so far, written to the error log and
                // returned.
                sharingLog += System.Environment.NewLine + "SyncEmailTemplates Error: " + e.ToString();
                LogWriter.WriteErrorLog(sharingLog);
                return sharingLog;
            }
        }
    }
}
