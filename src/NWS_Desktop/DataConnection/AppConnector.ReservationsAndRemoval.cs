/*
 * Uploads public witnessing reservations to Firestore, deletes handled fields from the
 * congregation's received-app-data document, and removes a congregation from an app server through
 * a cloud function before deleting its app users. All three methods report progress through
 * AppStatus and the two status texts, and catch every exception, appending it to ErrorMessage
 * instead of rethrowing. They rely on congregationData, db and authLink, which are shared with the
 * rest of the partial class. Only the upload method reports its outcome to the caller, as a bool.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static NWS_Desktop.UI_Objects.ProgramConstants;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Objects and methods used in App Connections.
    /// </summary>
    public partial class AppConnector : ObservableObject
    {
        #region METHODS: UPLOAD MULTIPLE DATA
        /// <summary>
        /// Keys are reservation document IDs and values are their field maps. Every document write
        /// and the congregation expiry update go into one batch, so they reach the server together.
        /// Server logs are saved only after the commit.
        /// </summary>
        public async Task<bool> SendPublicWitnessingReservations(Dictionary<string, Dictionary<string, object>> appDataObjects)
        {
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(SendPublicWitnessingReservations));
            try
            {
                // A null or empty input counts as success and leaves status and server untouched.
                if (appDataObjects is null || appDataObjects.Count == 0) return true;
                // This exception is caught below, so the caller sees false and an error status
                // rather than an exception.
                if (!congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(congregationData, DataTypes.PublicWitnessingReservation))
                    throw new UnauthorizedAccessException();

                AppStatus = AppStatus.Connecting;
                List<ServerLog> serverLogs = new List<ServerLog>();

                // SEND DATA
                var congregation = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID));
                var congregationsCollections = congregation.Collection(FirestoreDatabaseVariables.Collection_PublicWitnessingReservations);
                // Nothing is sent before CommitAsync, so an invalid entry that throws inside the
                // loop leaves the server unchanged.
                WriteBatch writer = db.StartBatch();

                foreach (var item in appDataObjects)
                {
                    var uid = item.Key;
                    var data = item.Value;
                    // One blank key or empty field map aborts the whole upload, not just that
                    // entry.
                    if (string.IsNullOrWhiteSpace(uid) || data is null || data.Count == 0)
                        throw new InvalidOperationException(nameof(SendPublicWitnessingReservations));

                    var document = congregationsCollections.Document(uid);
                    // Set without options replaces the whole document with this field map.
                    writer.Set(document, data);
                    DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.PublicWitnessingReservation, data, uid);

                    var message = congregationData.CongregationLanguageUI.PublicWitnessingReservationsUpdated + ": " + uid + Environment.NewLine;
                    // One log entry is made per reservation, and each is written only after the
                    // commit succeeds.
                    serverLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, DataTypes.PublicWitnessingReservation, message, true, false, null));
                }

                // The shared data's expiry moves to DATA_EXPIRY_DAYS_SHARED_CONGREGATION days from
                // now, stored in UTC.
                Dictionary<string, object> updateExpiry = new()
                {
                    { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() }
                };
                // MergeAll writes only the expiry field and keeps the congregation document's
                // other fields.
                writer.Set(congregation, updateExpiry, SetOptions.MergeAll);

                await writer.CommitAsync();
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, $"Send App data acknowledged by server", () => new { dataType = DataTypes.PublicWitnessingReservation.ToString() });

                // DATA HISTORY
                await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);

                // Send flags are cleared only after both the commit and the log save succeed. If
                // SaveAppLogs throws, the reservations are already committed, but the flags stay
                // set and false is returned.
                congregationData.ResetSendToAppFlags(DataTypes.PublicWitnessingReservation, false, true);
                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Bulk SendPublicWitnessingReservations failed", () => new { failure = DiagnosticLogHelper.CaptureFailure(ex) });
                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                // ErrorMessage is appended to rather than replaced, so messages from earlier calls
                // remain.
                ErrorMessage += congregationData.ProgramUI.ErrorMessageAppPublicWitnessingReservationUpdate + Environment.NewLine + ex?.ToString();
                return false;
            }
        }


        /// <summary>
        /// Clears received App data only from new provided UIDs (mandatory param) upon uploading
        /// </summary>
        public async Task DeleteNWPAppInterchangeDataFields(DataChangeTypes appDataFlag, IEnumerable<string> uids)
        {
            try
            {
                AppStatus = AppStatus.Connecting;
                AppStatusTextMain = congregationData.ProgramUI.ClearingReceivedAppData;
                AppStatusTextSecondary = string.Empty;

                if (db is null)
                {
                    AppStatus = AppStatus.Error;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    ErrorMessage += congregationData.ProgramUI.ErrorMessageAppServerConnection + Environment.NewLine;
                    return;
                }

                // Blank IDs are dropped and duplicates are collapsed, so {"a", " ", "a"} becomes
                // ["a"]. A null sequence is treated as empty.
                var uidsList = uids?.Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList() ?? new List<string>();
                if (uidsList.Count == 0)
                {
                    AppStatus = AppStatus.Connected;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    return;
                }

                var doc = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID)).Collection(FirestoreDatabaseVariables.Collection_ReceivedAppData).Document(FirestoreDatabaseVariables.Document_ReceivedAppData);

                // Instructions to delete the list of uids from the document on Firestore
                var snapshot = await doc.GetSnapshotAsync();
                // Firestore updates require an existing document, so a missing one is treated as
                // nothing to delete.
                if (!snapshot.Exists)
                {
                    AppStatus = AppStatus.Connected;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    return;
                }

                var prefix = DataExportHelper.GetReportLabel(appDataFlag, false);
                var deleteData = new Dictionary<string, object>();
                foreach (var uid in uidsList)
                {
                    // Field names are normally the report label, an underscore and the UID, so UID
                    // "X" with label "P" gives "P_X". For RequestHospitality, a UID that already
                    // starts with the alternate label and an underscore is used unchanged.
                    var fieldName = appDataFlag == DataChangeTypes.RequestHospitality && uid.StartsWith(DataExportHelper.GetReportLabel(appDataFlag, true) + "_", StringComparison.Ordinal) ? uid : prefix + "_" + uid;
                    // Deleting every field through one UpdateAsync removes them in a single server
                    // call.
                    deleteData[fieldName] = FieldValue.Delete;
                }

                await doc.UpdateAsync(deleteData);
                AppStatus = AppStatus.Connected;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                uidsList = null;
                doc = null;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "DeleteNWPAppInterchangeDataFields failed", () => new { failure = DiagnosticLogHelper.CaptureFailure(ex) });
                AppStatus = AppStatus.Error;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage += congregationData.ProgramUI.ErrorMessageAppImportingData + ex?.ToString() + Environment.NewLine;
                return;
            }
        }
        #endregion

        #region METHODS: REMOVE CONGREGATION
        /// <summary>
        /// Asks the chosen app server's cloud function to delete the congregation's data, either
        /// for all users or only for the listed shared persons, and then requests deletion of the
        /// app user accounts.
        /// </summary>
        public async Task DeleteApp(int appServerID, bool removeCurrentRegion)
        {
            try
            {
                AppStatus = AppStatus.Connecting;
                AppStatusTextMain = removeCurrentRegion ? congregationData.ProgramUI.RemovingCurrentAppRegion : congregationData.ProgramUI.DisableApp;
                AppStatusTextSecondary = string.Empty;

                // With an invalid congregation ID or no sign-in, no server call is made and the
                // status simply ends as NotConnected.
                if (HelperMethods.IsValidCongregationId(congregationData.Congregation.ID) && authLink is not null)
                {
                    var congregationCode = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);
                    var appServer = congregationData.AppServers.FirstOrDefault(a => a.ID == appServerID);
                    if (appServer is null)
                    {
                        AppStatus = AppStatus.Error;
                        AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                        ErrorMessage += "App server not found: " + appServerID.ToString();
                    }
                    else
                    {
                        var emails = string.Empty;
                        // Shared persons other than this user, not removed, are sent, ordered by reversed
                        // full name and joined by commas with no trailing comma.
                        foreach (var sharedPerson in congregationData.SharedPersons.Where(a => a.Email != congregationData.Settings.Email && !a.RemotelyDeleteData).OrderBy(a => a.FullNameReverse))
                            emails += sharedPerson.Email + ",";
                        // For example, "a@x,b@y," becomes "a@x,b@y".
                        emails = emails.TrimEnd(',');

                        var url = appServer.CloudFunctions + NW_PUBLISHER_CLOUD_FUNCTION_DELETE_CONGREGATION;
                        // When removeCurrentRegion is true, "*" is sent in place of the email
                        // list. Flurl throws on a non-success HTTP status, so a server failure
                        // lands in the catch below.
                        await url.WithHeader("Content-Type", "application/json")
                                 .WithOAuthBearerToken(authLink.FirebaseToken)
                                 .PostJsonAsync(new
                                 {
                                     congregation = congregationCode,
                                     emails = removeCurrentRegion ? "*" : emails,
                                     requestedBy = congregationData.MyPerson?.FullName + " - " + congregationData.Settings.Email
                                 })
                                 .ReceiveString();

                        // Each person yields three account IDs. For congregation "C" and person 7
                        // these are "C_7", "C_7_2" and "C_7_3".
                        var userIDs = new List<string>();
                        foreach (var person in congregationData.PersonsListAppWithCO)
                        {
                            userIDs.Add(congregationData.Congregation.ID + "_" + person.ID.ToString());
                            userIDs.Add(congregationData.Congregation.ID + "_" + person.ID.ToString() + "_2");
                            userIDs.Add(congregationData.Congregation.ID + "_" + person.ID.ToString() + "_3");
                        }

                        // This call is not awaited, so DeleteApp goes on without waiting for it,
                        // and its outcome does not reach the catch below.
                        if (userIDs.Count > 0)
                            congregationData.AppConnector.DeleteUsersAsync(appServerID, userIDs);
                    }
                }

                // The app connection is marked NotConnected because the congregation has been
                // removed from the server.
                AppStatus = AppStatus.NotConnected;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "DeleteApp failed", () => new { failure = DiagnosticLogHelper.CaptureFailure(ex) });
                AppStatus = AppStatus.Error;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage += "Failed to remove the congregation from the app server." + Environment.NewLine + ex.ToString();
            }
        }
        #endregion

    }
}
