/*
 * Links the desktop program to a Firestore database shared with a companion app, and reports each
 * operation's progress through observable status properties. CreateFirestoreDbFromToken signs in
 * with a custom token and keeps the result in authLink. That token later authorises the
 * notification cloud function call. SendStandardAppData writes encrypted data for each data type,
 * plus timestamps, in one batch. DeleteNWPAppInterchangeData removes received fields by key
 * prefix. Each public operation sets AppStatus to Connecting, then Connected or Error, and appends
 * failures to ErrorMessage rather than replacing it, so messages from several failed calls pile
 * up.
 */
using FontAwesome5;
using Flurl.Http;
using Google.Api.Gax;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Google.Protobuf.WellKnownTypes;
using Firebase.Auth;
using Grpc.Core;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    public partial class AppConnector : ObservableObject
    {
        /// <summary>
        /// Supplies the congregation ID, encryption keys, access rights, UI strings and app server
        /// list that every operation reads.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        /// <summary>
        /// Firestore handle used by the send and delete operations; DeleteNWPAppInterchangeData
        /// stops with an error when it is null.
        /// </summary>
        private FirestoreDb db;
        private AppStatus appStatus;
        private string appStatusTextMain = string.Empty;
        private string appStatusTextSecondary = string.Empty;
        private string errorMessage = string.Empty;

        /// <summary>
        /// Result of the custom-token sign-in; SendNotifications uses its FirebaseToken as the
        /// bearer token.
        /// </summary>
        private FirebaseAuthLink authLink;
        /// <summary>
        /// Settings that leave null members out of serialized JSON.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public AppConnector(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }

        /// <summary>Signs in with the custom token and opens the app database; every call carries the (refreshed) token.</summary>
        private (FirestoreDb, string) CreateFirestoreDbFromToken(string token, string apiKey, string projectId)
        {
            try
            {
                // Result blocks until sign-in completes; a sign-in failure surfaces as an
                // exception and reaches the catch below.
                authLink = new FirebaseAuthProvider(new FirebaseConfig(apiKey)).SignInWithCustomTokenAsync(token).Result;
                // The interceptor runs on every gRPC call, so RefreshFirebaseTokenAsync fills each
                // call's metadata instead of a token fixed at creation time.
                var credentials = ChannelCredentials.Create(new SslCredentials(), CallCredentials.FromInterceptor((context, metadata) => RefreshFirebaseTokenAsync(metadata)));
                return (FirestoreDb.Create(projectId, new FirestoreClientBuilder { ChannelCredentials = credentials }.Build()), string.Empty);
            }
            catch (Exception ex)
            {
                // On failure the caller gets a null database and the full exception text, so it
                // must check the first item before use.
                return (null, ex.ToString());
            }
        }

        /// <summary>
        /// Joins the hashed access key, major version and minor version with TOKEN_DELIMITER, then
        /// encrypts that string with the configured auth token key.
        /// </summary>
        private string CreateAuthenticationToken(string hashAccessKey)
        {
            return EncryptionHelper.EncryptArgon2idAES256(hashAccessKey + ProgramConstants.TOKEN_DELIMITER + ProgramConstants.MAJOR_VERSION + ProgramConstants.TOKEN_DELIMITER + ProgramConstants.MINOR_VERSION, congregationData.Config.NWP_AUTH_TOKEN_KEY);
        }

        /// <summary>
        /// Same compress-and-encrypt step the send path uses, but with unindented JSON.
        /// </summary>
        private string SerializeAndEncrypt(object payload)
        {
            return EncryptionHelper.CompressEncryptAppData(JsonConvert.SerializeObject(payload), congregationData.AppCongregationDataKey);
        }

        /// <summary>Stamps the document with the time of this change, in the same batch as the change.</summary>
        private static void SetFieldsForLastModifiedStampInBatch(WriteBatch batch, DocumentReference document)
        {
            // MergeAll writes only the last-modified field and leaves the document's other fields
            // untouched.
            batch.Set(document, new Dictionary<string, object> { { FirestoreDatabaseVariables.Field_LastModified, HelperMethods.GetTimestampUtcNow } }, SetOptions.MergeAll);
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning
        /// the current value again notifies nobody.
        /// </summary>
        public AppStatus AppStatus
        {
            get { return appStatus; }
            set { if (appStatus != value) { appStatus = value; RaisePropertyChanged(nameof(AppStatus)); } }
        }
        public string AppStatusTextMain
        {
            get { return appStatusTextMain; }
            set { if (appStatusTextMain != value) { appStatusTextMain = value; RaisePropertyChanged(nameof(AppStatusTextMain)); } }
        }
        public string AppStatusTextSecondary
        {
            get { return appStatusTextSecondary; }
            set { if (appStatusTextSecondary != value) { appStatusTextSecondary = value; RaisePropertyChanged(nameof(AppStatusTextSecondary)); } }
        }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { if (errorMessage != value) { errorMessage = value; RaisePropertyChanged(nameof(ErrorMessage)); } }
        }

        /// <summary>
        /// Returns true after a successful commit, and also when DataByType is empty (nothing is
        /// written then). Returns false on any exception, including access denial or a null value.
        /// Nothing is committed if the exception happens before CommitAsync.
        /// </summary>
        public async Task<bool> SendStandardAppData(Dictionary<DataTypes, object> DataByType, List<ServerLog> serverLogs)
        {
            // The diagnostic scope is disposed in finally, so it closes on both success and
            // failure.
            var logScope = DiagnosticLogHelper.BeginOperation("AppSendLog");
            try
            {
                AppStatus = AppStatus.Connecting;
                // Maps each data type's key to its upload time; later entries with the same key
                // overwrite earlier ones.
                var timestamps = new Dictionary<string, long>();

                // Save shared data to server
                DocumentReference doc_congToEdit = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID));

                CollectionReference docCollection_SharedData = doc_congToEdit.Collection(FirestoreDatabaseVariables.Collection_SharedData);

                DocumentReference timestampDoc = docCollection_SharedData.Document(FirestoreDatabaseVariables.Document_DataTimestamps);
                // All deletes, sets and timestamp writes go into this one batch, so they reach the
                // server together in one commit.
                var batch = db.StartBatch();

                foreach (var item in DataByType)
                {
                    // A null value aborts the whole send before anything is committed.
                    var objItem = item.Value ?? throw new ArgumentNullException(item.Key.ToString());

                    // A user with edit access to publisher records may send PublisherReport even
                    // without general edit rights for that type.
                    bool publisherReportCanSendWithoutGovernor = item.Key == DataTypes.PublisherReport
                        && congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit;

                    // Sending is refused only when all three allowances fail: not an
                    // administrator, no edit right for the type, and not the publisher-report
                    // exception.
                    if (!congregationData.UserAccess.IsCongregationAdministrator
                        && !AccessRules.CanEditDataType(congregationData, item.Key)
                        && !publisherReportCanSendWithoutGovernor)
                    {
                        throw new UnauthorizedAccessException(item.Key.ToString());
                    }

                    var dataTypeKey = AccessRules.GetDataTypeKey(item.Key);
                    var fireStoreDocName = AccessRules.GetSharingConstant(item.Key);

                    DocumentReference itemDoc = docCollection_SharedData.Document(fireStoreDocName);
                    // For a non-administrator limited to one publisher records group (ID not -1),
                    // the payload is replaced by the result of converting it against the existing
                    // document.
                    if (item.Key == DataTypes.PublisherReport
                        && !congregationData.UserAccess.IsCongregationAdministrator
                        && congregationData.UserAccess.PublisherRecordsGroupID != -1)
                    {
                        var readOnlyJArray = await JSonTerritoryConvertAppToFormatAsync(itemDoc, objItem).ConfigureAwait(false);
                        objItem = readOnlyJArray;
                    }

                    // Only empty IList payloads are deleted; any other object, including an empty
                    // non-list, is serialized and stored.
                    if (objItem is IList objItemListCount && objItemListCount.Count == 0)
                    {
                        // Delete empty lists
                        batch.Delete(itemDoc);
                        DiagnosticLogHelper.RecordAppPayload(
                            DiagnosticLogHelper.LogEventKind.AppSendPrepared,
                            item.Key,
                            "(deleted)",
                            fireStoreDocName,
                            true);
                    }
                    else
                    {
                        // Serialization, logging and encryption run on a thread-pool thread, so
                        // large payloads do not block the calling thread.
                        string compressedJsonString = await Task.Run(() =>
                        {
                            var jsonString = JsonConvert.SerializeObject(objItem, Formatting.Indented);
                            DiagnosticLogHelper.RecordAppPayload(
                                DiagnosticLogHelper.LogEventKind.AppSendPrepared,
                                item.Key,
                                jsonString,
                                fireStoreDocName,
                                false);
                            return EncryptionHelper.CompressEncryptAppData(jsonString, congregationData.AppCongregationDataKey);
                        }).ConfigureAwait(false);
                        // Set without merge options replaces the whole document, leaving only the
                        // encrypted data field.
                        batch.Set(itemDoc, new Dictionary<string, object> { [FirestoreDatabaseVariables.Field_Data] = compressedJsonString });
                    }

                    // update fireStore with lastModified property for each upload
                    timestamps[dataTypeKey] = HelperMethods.GetTimestampUtcNow;
                }

                // The count is zero only when DataByType was empty, because every completed loop
                // pass adds a timestamp.
                if (timestamps.Count > 0)
                {
                    // Merging keeps the stored timestamps of data types not sent this time.
                    batch.Set(timestampDoc, timestamps, SetOptions.MergeAll);

                    //  Update overall shared congregation lastModified
                    SetFieldsForLastModifiedStampInBatch(batch, timestampDoc);

                    // Each successful send moves the expiry forward: current local time plus
                    // DATA_EXPIRY_DAYS_SHARED_CONGREGATION days, stored in UTC.
                    batch.Set(doc_congToEdit, new Dictionary<string, object> { { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() } }, SetOptions.MergeAll);

                    // If the commit throws, control goes to the catch, so the send flags below
                    // stay set and the data can be sent again.
                    await batch.CommitAsync();

                    DiagnosticLogHelper.Write(
                        DiagnosticLogHelper.LogEventKind.AppSendAcknowledged,
                        "AppSendLog",
                        () => DataByType.Keys.Select(dataType => dataType.ToString()).ToArray(),
                        true);

                    // Server logs are saved only after the batch commit has succeeded.
                    await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);
                }

                foreach (var item in DataByType)
                {
                    // Clearing the flags comes after the write, so a failed send never marks data
                    // as sent.
                    congregationData.ResetSendToAppFlags(item.Key, false, true);
                }

                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "AppSendLog",
                    () => DiagnosticLogHelper.CaptureFailure(ex),
                    true);
                AppStatus = AppStatus.Error;
                // Clearing both status texts in one chained assignment leaves only the appended
                // error message describing the failure.
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                ErrorMessage += "Send congregation data" + Environment.NewLine + ex?.ToString();

                return false;

            }
            finally
            {
                logScope?.Dispose();
            }
        }

        // Deliver FCM to specific device tokens 
        public async Task<IDictionary<string, object>> SendNotifications(int serverId, PushNotificationItem progMessage, string deviceTokens)
        {
            try
            {
                AppStatus = AppStatus.Connecting;
                AppStatusTextMain = congregationData.ProgramUI.SendingAppNotifications;
                AppStatusTextSecondary = string.Empty;

                // Looks up the target server by ID; no match counts as an outdated app and returns
                // null.
                var appServer = congregationData.AppServers.FirstOrDefault(y => y.ID == serverId);
                if (appServer == null)
                {
                    AppStatus = AppStatus.Error;
                    AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                    ErrorMessage += "The app needs an update!";
                    return null;
                }

                // Title, description and device tokens are joined with TOKEN_DELIMITER and
                // encrypted as one string, so none of them travels in plain text.
                var sendString = progMessage.Title + ProgramConstants.TOKEN_DELIMITER + progMessage.Description + ProgramConstants.TOKEN_DELIMITER + deviceTokens;
                sendString = EncryptionHelper.EncryptV2Argon2idGcm(sendString, congregationData.Config.NWP_MESSAGING_KEY, EncryptionHelper.AadNwpClientMessaging);

                // The server's cloud functions base address followed by the send-notification
                // path.
                string nw_publisherCloudFunctionUrl = $"{appServer.CloudFunctions}" + ProgramConstants.NW_PUBLISHER_CLOUD_FUNCTION_SEND_NOTIFICATION;

                // The Origin header and the signed-in user's Firebase token go with the POST; the
                // body wraps the congregation ID and the encrypted string under "data".
                var result = await nw_publisherCloudFunctionUrl
                    .WithHeader(ProgramConstants.ORIGIN, ProgramConstants.ORIGIN_URL)
                    .WithOAuthBearerToken(authLink.FirebaseToken)
                    .PostJsonAsync(new { data = new { congregationId = congregationData.Congregation.ID.ToString(), data = sendString } })
                    .ReceiveJson<AuthResponse>();


                // Only a result of exactly "success" counts as delivered; the per-device results
                // are returned to the caller.
                if (result != null && result.result == "success")
                {
                    AppStatus = AppStatus.Connected;
                    AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                    return result.sendToDeviceResult;
                }

                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                // A null response and an unsuccessful one give different messages; empty result or
                // error fields show as "N/A".
                ErrorMessage += result == null ? $"Call to NW Publisher server function failed.{Environment.NewLine}{Environment.NewLine}" :
                    $"{Environment.NewLine}result:{(string.IsNullOrWhiteSpace(result.result) ? "N/A" : result.result)}{Environment.NewLine}error message:{(string.IsNullOrWhiteSpace(result.errorMessage) ? "N/A" : result.errorMessage)}";
                return null;

            }
            catch (Exception ex)
            {
                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                ErrorMessage += $"Server call error.{Environment.NewLine}{ex}";
                return null;
            }
        }

        public async Task DeleteNWPAppInterchangeData(DataChangeTypes DataScope)
        {
            try
            {
                AppStatus = AppStatus.Connecting;
                AppStatusTextMain = congregationData.ProgramUI.ClearingReceivedAppData;
                AppStatusTextSecondary = string.Empty;

                if (db == null)
                {
                    AppStatus = AppStatus.Error;
                    AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                    ErrorMessage += $"Database connection failed.{Environment.NewLine}";
                    return;
                }
                DocumentReference docRef = db.Collection(FirestoreDatabaseVariables.CollectionRoot)
                    .Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID))
                    .Collection(FirestoreDatabaseVariables.Collection_ReceivedAppData)
                    .Document(FirestoreDatabaseVariables.Document_ReceivedAppData);

                DocumentSnapshot oldDocSnapshot = await docRef.GetSnapshotAsync();
                // When no received-data document exists there is nothing to clear, and this counts
                // as success.
                if (!oldDocSnapshot.Exists)
                {
                    AppStatus = AppStatus.Connected;
                    AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                    return;
                }

                // Received fields are named after a report label plus an underscore, so the prefix
                // picks out only this scope's entries.
                var reportLabel = DataExportHelper.GetReportLabel(DataScope, false);
                var keyPrefix = reportLabel + "_";
                // Hospitality requests are matched under two labels (the second call passes true),
                // so both sets of fields are removed.
                var alternateKeyPrefix = DataScope == DataChangeTypes.RequestHospitality
                    ? DataExportHelper.GetReportLabel(DataScope, true) + "_"
                    : null;

                var docDict = oldDocSnapshot.ToDictionary();
                var updates = new Dictionary<string, object>();
                foreach (var entry in docDict)
                {
                    // Ordinal comparison matches prefixes by exact characters, regardless of
                    // culture or letter case rules.
                    if (entry.Key.StartsWith(keyPrefix, StringComparison.Ordinal)
                        || alternateKeyPrefix != null && entry.Key.StartsWith(alternateKeyPrefix, StringComparison.Ordinal))
                    {
                        // FieldValue.Delete removes just that field; other scopes' fields in the
                        // same document stay.
                        updates[entry.Key] = FieldValue.Delete;
                    }
                }

                // The update is skipped when nothing matched, so the server sees no empty update.
                if (updates.Count > 0)
                {
                    await docRef.UpdateAsync(updates);
                }

                AppStatus = AppStatus.Connected;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "AppClearReceivedLog",
                    () => DiagnosticLogHelper.CaptureFailure(ex),
                    true);
                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                ErrorMessage += "Clear received app data: " + ex?.ToString() + Environment.NewLine;
            }
        }
    }
}
