/*
 * Uploads local attachment files to Firebase Storage and reads or syncs data that is stored in the
 * cloud. UploadFile checks its inputs and builds a storage path from the selected sharing region,
 * the data type's folder and the formatted congregation ID, and the announcement and document
 * wrappers copy the returned link onto their model. FetchAndCombineJsonAsync rebuilds one JSON
 * payload that is split across numbered Firestore documents. HandleMultiDocumentCombinedDataAsync
 * compares app timestamps, server timestamps and push IDs to decide whether SyncDataType must run
 * for a data type. RunSyncAsync saves the congregation first and sends a config request only if
 * that save succeeds.
 */
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Firestore;
using Firebase.Auth;
using Firebase.Storage;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;


namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {

        #region Connection Management

        /// <summary>
        /// Returns an empty ErrorMessage and the download link on success, or a message and an
        /// empty link on failure, so callers test for an empty message rather than catching
        /// exceptions. The checks run in order: file name, auth token, local file existence,
        /// non-zero length, configured region, then supported data type, and the first one that
        /// fails decides the message.
        /// </summary>
        public async Task<(string ErrorMessage, string DownloadUrl)> UploadFile(DataTypes DataType, string Path, string StorageFileName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(StorageFileName))
                    return (ErrorMessage: ("No file name provided."), string.Empty);

                if (firebaseAuthLink == null || string.IsNullOrWhiteSpace(firebaseAuthLink.FirebaseToken))
                    return (ErrorMessage: ("No Firebase authentication token available."), string.Empty);

                // A null Path becomes an empty string here so FileInfo does not throw, and the
                // Exists check then reports the file as missing.
                var localInfo = new FileInfo(Path ?? string.Empty);
                if (!localInfo.Exists)
                {
                    return (ErrorMessage: (appContext.ProgramUI.AttachmentNotExistMessage + Environment.NewLine + Path), string.Empty);
                }

                if (localInfo.Length <= 0)
                {
                    return (ErrorMessage: ("Attachment not sent: " + Path), string.Empty);
                }

                // The region whose ID matches the SharingServerRegion setting supplies the server
                // name that becomes the bucket prefix. If no region matches, the upload stops
                // before any file is opened.
                var region = appContext.SharingRegions.FirstOrDefault(a => a.ID == appContext.Settings.SharingServerRegion);
                if(region == null)
                {
                    return (ErrorMessage: ("Error: No server name found for region: " + appContext.Settings.SharingServerRegion.ToString()), string.Empty);
                }

                // Only announcements, documents and territory maps have a storage folder, and any
                // other data type returns an error without uploading.
                string storageBucketPath = string.Empty;
                if (DataType == DataTypes.CongregationAnnouncement)
                {
                    storageBucketPath = ProgramConstants.ONLINE_ANNOUNCEMENTS_FOLDER;
                }
                else if (DataType == DataTypes.CongregationDocument)
                {
                    storageBucketPath = ProgramConstants.ONLINE_DOCUMENTS_FOLDER;
                }
                else if (DataType == DataTypes.Territory)
                {
                    storageBucketPath = ProgramConstants.ONLINE_MAPS_FOLDER;
                }
                else
                {
                    return (ErrorMessage: ("Error: Unsupported data type for storage upload: " + DataType.ToString()), string.Empty);
                }

                var storageBucket = region.ServerName + storageBucketPath;
                var programCongregationId = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID);

                // FileShare.Read lets other readers keep the file open during the upload. Because
                // the await happens inside the using block, the stream stays open until PutAsync
                // completes and is disposed afterwards.
                using (var stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var storage = new FirebaseStorage(storageBucket , new FirebaseStorageOptions
                    {
                        AuthTokenAsyncFactory = GetFirebaseTokenAsync,
                    });

                    // The object path is the root folder, then the formatted congregation ID, then
                    // StorageFileName. Each congregation's files therefore sit under their own
                    // folder inside the region bucket.
                    var task = storage.Child(ProgramConstants.FIREBASE_STORAGE_ROOT_FOLDER_NAME).Child(programCongregationId).Child(StorageFileName).PutAsync(stream);

                    var downloadUrl = await task;

                    string link = downloadUrl.ToString();
                    return (ErrorMessage: string.Empty, DownloadUrl: link);
                }
            }
            catch (RpcException rex)
            {
                // RpcException is handled before the general catch so gRPC connection failures get
                // their own message. These failures are not written to the diagnostic log.
                return (ErrorMessage: "Error: Could not connect to server. " + "\n\n" + rex?.ToString(), string.Empty);
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write( DiagnosticLogHelper.LogEventKind.Failed, "Sending Attachment - Can happen if the attachment is too large", () => new { ex }, true);
                var message = ex.ToString();
                var messageLower = message.ToLowerInvariant();
                // When the exception text mentions an existing object or a failed precondition,
                // the path and the two local-attachment UI messages are appended to help the user.
                if (messageLower.Contains("already exists") || messageLower.Contains("preconditions") || messageLower.Contains("precondition"))
                {
                    message = message + Environment.NewLine + Environment.NewLine + appContext.ProgramUI.LocalAttachmentNotOpenMessage1 + Environment.NewLine + Environment.NewLine + Path + Environment.NewLine + Environment.NewLine + appContext.ProgramUI.LocalAttachmentNotOpenMessage2;
                }

                return (ErrorMessage: "Error: Could not send attachment. " + "\n\n" + message, string.Empty);
            }

        }

        /// <summary>
        /// Uploads the announcement's attachment under its server file name and stores the download
        /// link on the announcement. The message is empty on success.
        /// </summary>
        public async Task<(bool Success, string Message)> UploadAnnouncementAttachment(CongregationAnnouncement congregationAnnouncement)
        {
            (string error, string downloadUrl) = await UploadFile(DataTypes.CongregationAnnouncement, congregationAnnouncement.AttachmentLocalPath, congregationAnnouncement.ServerFileName);
            // Success is decided by an exact comparison with string.Empty, because UploadFile sets
            // an empty ErrorMessage only on its success path. The link is stored on the
            // announcement only in that case.
            if (error == string.Empty)
                congregationAnnouncement.AttachmentDownloadURL = downloadUrl;
            return (error == string.Empty, error);
        }

        /// <summary>As UploadAnnouncementAttachment, for a document.</summary>
        public async Task<(bool Success, string Message)> UploadDocumentAttachment(CongregationDocument congregationDocument)
        {
            (string error, string downloadUrl) = await UploadFile(DataTypes.CongregationDocument, congregationDocument.AttachmentLocalPath, congregationDocument.ServerFileName);
            if (error == string.Empty)
                congregationDocument.AttachmentDownloadURL = downloadUrl;
            return (error == string.Empty, error);
        }

        /// <summary>Downloads the territory's map from its stored link into the maps folder.</summary>
        public Task<(bool, string)> DownloadMap(Territory territory)
        {
            // The map's stored link, the local maps folder and the map file name are passed to
            // DownloadFile, and its result is returned unchanged.
            return DownloadFile(DataTypes.Territory, territory.MapDownloadURL, ProgramConstants.MAPS_FOLDER, territory.MapFileName);
        }

        #endregion


        #region Send Data To/From The Cloud

        /// <summary>
        /// Returns the concatenated DataBytes strings of the numbered documents for dataType,
        /// together with how many documents were read. For example, if document 1 has a
        /// DocumentCount of 3, then documents 1, 2 and 3 are read in that order and their text is
        /// joined.
        /// </summary>
        private async Task<(string json, int totalDocumentCount)> FetchAndCombineJsonAsync(DataTypes dataType)
        {
            var id = AccessRules.FormatDataTypeWithCount(dataType, 1);
            var snapshot = await dataCollection.Document(id).GetSnapshotAsync().ConfigureAwait(false);
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadCompleted, "Cloud Connection - Get Data from Cloud",
                () => new { DataType = dataType, Document = id }, false);

            StringBuilder pageBuilder = null;

            // A missing first document is not an error here. It yields an empty string and a count
            // of 1, so callers must handle an empty payload.
            if (!snapshot.Exists)
            {
                return (string.Empty, 1);
            }

            // A first document that exists but has no DataBytes, or has only whitespace in it, is
            // treated as corrupt and throws instead of returning partial data.
            if (!snapshot.ContainsField("DataBytes") || string.IsNullOrWhiteSpace(snapshot.GetValue<string>("DataBytes")))
            {
                throw new JsonSerializationException("Invalid document content for dataType " + dataType.ToString());
            }

            pageBuilder = new StringBuilder();
            pageBuilder.Append(snapshot.GetValue<string>("DataBytes"));

            // If the count field is missing, only document 1 is read. A stored count of 0 or a
            // negative count is raised to 1 by Math.Max.
            int documentCount = 1;
            if(snapshot.ContainsField(FirestoreDatabaseVariables.Field_DocumentCount))
                documentCount = Math.Max(1, snapshot.GetValue<int>(FirestoreDatabaseVariables.Field_DocumentCount));

            // Pages are appended strictly in index order, because the combined text only forms
            // valid JSON when the pieces follow each other. Any missing or empty page aborts the
            // whole read.
            for (int i = 2; i <= documentCount; i++)
            {
                var nextId = AccessRules.FormatDataTypeWithCount(dataType, i);
                var nextSnapshot = await dataCollection.Document(nextId).GetSnapshotAsync().ConfigureAwait(false);
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadCompleted, "Cloud Connection - Get Data from Cloud",
                    () => new { DataType = dataType, Document = nextId }, false);

                if (!nextSnapshot.Exists || !nextSnapshot.ContainsField("DataBytes") || string.IsNullOrWhiteSpace(nextSnapshot.GetValue<string>("DataBytes")))
                {
                    throw new JsonSerializationException("Invalid document content for dataType " + dataType.ToString() + " for document " + i.ToString() );
                }
                pageBuilder.Append(nextSnapshot.GetValue<string>("DataBytes"));
            }

            return (pageBuilder.ToString(), documentCount);
        }


        /// <summary>
        /// Returns a text log of the decisions it made. Logs fetched by the sync are added to the
        /// caller's serverLogs list, and when a changed push ID has been applied it is written into
        /// appliedPushIds.
        /// </summary>
        public async Task<string> HandleMultiDocumentCombinedDataAsync(DataTypes dataType, DocumentSnapshot snapshot,
            Dictionary<string, long> DataFileDateTimeTicks, Dictionary<DataTypes, string> pushIdsByType,
            Dictionary<DataTypes, long> timestampsByType, List<ServerLog> serverLogs, Dictionary<DataTypes, string> appliedPushIds)
        {
            var resultLog = string.Empty;

            void SetSyncOperationStatus()
            {
                SharingStatus = SharingStatusTypes.Syncing;
                appContext.SharingSyncProgressTextSecondary = string.Empty;;
            }

            // The status change and the clearing of the secondary progress text go through
            // RunOnUiThread because they are UI-bound properties.
            RunOnUiThread(SetSyncOperationStatus);

            var appLastTimestamp = AccessRules.GetDataTimestamp(dataType, appContext);
            var timestampKey = AccessRules.GetDataTypeKey(dataType);
            var pushTimestampKey = AccessRules.GetNormalizedKey(dataType);
            var serverLastTimestamp = AccessRules.GetSnapshotLong(snapshot, timestampKey);
            var serverPushTimestamp = AccessRules.GetSnapshotLong(snapshot, pushTimestampKey);
            var serverTimestamp = ServerTimestamp(true);
            // If either server timestamp for this type is later than the value from
            // ServerTimestamp(true), the type is skipped and an empty log is returned. For
            // persons, the loaded-successfully flag is also cleared.
            if (serverLastTimestamp > serverTimestamp || serverPushTimestamp > serverTimestamp)
            {
                if (dataType == DataTypes.Person) { appContext.SharingPersonsLoadedSuccessfully = false; }
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "Cloud Connection - Check Data Map Status", () => new
                {
                    DataType = dataType,
                    Timestamp = serverLastTimestamp,
                    PushTimestamp = serverPushTimestamp,
                }, false);
                return resultLog;
            }

            // ExpiryRecordUpdater is consulted only when the app timestamp is greater than the
            // value from ServerTimestamp(true). The app timestamp is read again afterwards because
            // that call may change it.
            var isTimestampChanged = appLastTimestamp > serverTimestamp;
            if (isTimestampChanged)
            {
                isTimestampChanged = await ExpiryRecordUpdater.HasChangesAsync(appContext, dataType, serverLastTimestamp, null).ConfigureAwait(false);
            }

            appLastTimestamp = AccessRules.GetDataTimestamp(dataType, appContext);

            // The push ID field name is the timestamp key followed by a resolved suffix.
            string PushIDFieldName = string.Concat(timestampKey, StringResolver.GetString(-281006423));
            string pushId = snapshot.ContainsField(PushIDFieldName) ? snapshot.GetValue<string>(PushIDFieldName) : null;
            // A change counts only when the server has a non-empty push ID and the app has either
            // no applied ID for this type or a different one.
            var pushIdChanged = !string.IsNullOrEmpty(pushId) && (!appContext.DataTimestamps.AppliedPushIDs.TryGetValue(dataType, out var applied) || applied != pushId);

            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, "Cloud Connection - Check Data Map Status", () => new
            {
                DataType = dataType,
                AppTimestamp = appLastTimestamp,
                ServerTimestamp = serverLastTimestamp,
            }, false);

            bool updateNeeded = false;
            // An app timestamp of -1 forces a download. If there is no push ID, a server push
            // timestamp that is non-zero and newer than the app timestamp also forces one.
            if (appLastTimestamp == -1L)
            {
                updateNeeded = true;
                resultLog += "0) Server timestamps are not matching." + Environment.NewLine;
            }
            else if ( pushIdChanged ||  (string.IsNullOrEmpty(pushId) && serverPushTimestamp != 0L && serverPushTimestamp > appLastTimestamp))
            {
                object operationDetails = new
                {
                    DataType = dataType.ToString(),
                    ServerPushTimestamp = serverPushTimestamp,
                };
                // The more detailed log data also reads the normalized count key. If that read
                // throws, the simpler details are kept so that logging cannot stop the sync.
                try
                {
                    operationDetails = new
                    {
                        DataType = dataType.ToString(),
                        ServerPushTimestamp = serverPushTimestamp,
                        LastAppliedTimestamp = AccessRules.GetSnapshotLong(snapshot, AccessRules.GetNormalizedCountKey(dataType))
                    };
                }
                catch (Exception)
                {
                }
                using (DiagnosticLogHelper.BeginOperation("Cloud Connection - Server Lost Events", operationDetails, null, false, false))
                {
                    updateNeeded = true;
                    resultLog += "0) Server push events did not match." + Environment.NewLine;
                }
            }

            // The method returns early only when no download is forced, ExpiryRecordUpdater found
            // no change and both timestamps are equal.
            if (!(updateNeeded || isTimestampChanged) && (appLastTimestamp == serverLastTimestamp))
            {
                resultLog += "1) Nothing found to update, because the timestamps are equal, edit time really is the same! :)" + Environment.NewLine;
                return resultLog;
            }


            // A forced update uses the server timestamp as it is. Otherwise the later of the two
            // is used: for example, with a server value of 500 and an app value of 700,
            // lastTimestamp becomes 700.
            var lastTimestamp = updateNeeded ? serverLastTimestamp : Math.Max(serverLastTimestamp, appLastTimestamp);
            resultLog += "1) Attempting to Download: " + Environment.NewLine;

            var (serverSyncLog, fetchedServerLogs) = await SyncDataType(dataType, serverLastTimestamp, lastTimestamp, updateNeeded, pushIdsByType, DataFileDateTimeTicks, timestampsByType).ConfigureAwait(false);
            serverLogs.AddRange(fetchedServerLogs);
            resultLog += serverSyncLog + Environment.NewLine;

            // The push ID is recorded as applied only if the sync left a positive timestamp for
            // this type in timestampsByType. A failed sync therefore leaves the ID unapplied, and
            // the next pass sees it as changed again.
            if (pushIdChanged && timestampsByType.TryGetValue(dataType, out var pushedTimestamp) && pushedTimestamp > 0L)
            {
                appliedPushIds[dataType] = pushId;
            }

            return resultLog;
        }

        public async Task RunSyncAsync(bool enableNwsMobile, bool showErrors)
        {
            // The pending flag is set before anything else, so it holds the requested value while
            // the save and the request are in progress.
            appContext.DataTimestamps.PendingEnableNWSMobile = enableNwsMobile;
            try
            {
                // Saving the congregation must succeed before any request is sent. On failure the
                // unsaved-changes dialog is shown only when showErrors is true.
                var ccs = await appContext.SaveAsync(DataTypes.Congregation, true).ConfigureAwait(false);
                if(!ccs)
                {
                    if (showErrors)
                    {
                        RunOnUiThread(ShowUnsavedChangesDialog);
                    }
                    return;
                }

                // The function name is the mobile-version collection name followed by SetConfig
                // when enabling, or by GetConfig otherwise. The congregation ID is sent in the
                // same formatted form that UploadFile uses for its storage folder.
                var snapshot = await SendRequestAsync(enableNwsMobile ? ProgramConstants.FIREBASE_NWSMOBILEVERSION_COLLECTION_NAME + "SetConfig" : ProgramConstants.FIREBASE_NWSMOBILEVERSION_COLLECTION_NAME + "GetConfig", new { CongregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID) }).ConfigureAwait(false);

                // The pending flag is cleared only if it still holds this call's value, so a newer
                // request made in the meantime keeps its own pending state.
                if (appContext.DataTimestamps.PendingEnableNWSMobile == enableNwsMobile) { appContext.DataTimestamps.PendingEnableNWSMobile = null; }
            }
            catch (Exception ex)
            {
                // Exceptions are handed to HandleSyncException. The ConnectionError status is set
                // only when showErrors is true.
                HandleSyncException("HandleSendReceiveOperationFirestoreAsync", ex, false);
                if (showErrors) { RunOnUiThread(() => SharingStatus = SharingStatusTypes.ConnectionError); }
                return;
            }
        }
        #endregion
    }
}
