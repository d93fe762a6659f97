/*
 * Partial AppConnector methods that talk to the shared app backend. One posts the congregation's
 * person IDs to a cloud function and checks the verification states it returns. One forwards
 * server logs. One writes territory assignments, a data timestamp and an expiry date to Firestore
 * in one batch. The person-status and upload methods set the shared AppStatus to Connecting at the
 * start, set it to Error on failure and append to ErrorMessage; failures inside their try blocks
 * come back as null or false rather than exceptions.
 */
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

namespace NWS_Desktop.DataConnection
{
    #region App

    public partial class AppConnector : ObservableObject
    {
        /// <summary>
        /// Returns the app-side record for each requested person ID, or null on any failure,
        /// because every exception is caught below, so callers must check for null.
        /// </summary>
        public async Task<List<PersonVerificationState>> GetAppPersonsStatus()
        {
            try
            {
                AppStatus = AppStatus.Connecting;
                
                // The server used is the one whose ID matches the congregation settings; a missing
                // server or auth link throws straight into the catch, which reports it as a status
                // failure.
                var appServer = congregationData.AppServers.FirstOrDefault(a => a.ID == congregationData.Settings.AppServerID);
                if (appServer == null || authLink == null) 
                    throw new InvalidOperationException("Could not get authentication.");
                
                // An expired token is replaced before the request, and the refreshed link is kept
                // for later calls.
                if (authLink.IsExpired())
                    authLink = await authLink.GetFreshAuthAsync();
                
                // We need to look up the records in the shared app database for the approval status of the various individuals.
                var appPeopleIDs = congregationData.Persons.SelectMany(a => new int[] { a.ID, a.LegacyPersonID })
                    .Where(x => x > 0).Append(ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER).Distinct().ToList();
                // As an example, persons (ID 5, legacy 0) and (ID 7, legacy 5) produce the list 5,
                // 7 plus the circuit overseer constant, because zero and repeated IDs are dropped;
                // the list is posted with the Firebase token as bearer.
                var appStatus = await (appServer.CloudFunctions + ProgramConstants.NW_PUBLISHER_CLOUD_FUNCTION_APP_PERSONS_STATUS)
                    .WithOAuthBearerToken(authLink.FirebaseToken).PostJsonAsync(new
                    {
                        congregationID = congregationData.Congregation.ID,
                        personIDs = appPeopleIDs,
                    }).ReceiveJson<AuthResponse>();

                //The result should be "success" and the record count should match the request count. If not throw an error.
                if (appStatus.result != "success" 
                    || appStatus.appPersons == null 
                    || appStatus.appPersons.Select(a => a.PersonID).Distinct().Count() != appStatus.appPersons.Count
                    || appPeopleIDs.Except(appStatus.appPersons.Select(a => a.PersonID)).Any()
                    || appStatus.appPersons.Any(a => a.accountStatus == "undefined")) 
                {
                    // The reply is rejected if any person ID repeats, any requested ID is missing,
                    // or any account is "undefined"; extra IDs that were not requested still pass.
                    throw new InvalidOperationException("The app connector returned an error or an invalid list." + appStatus.result + " - " + appStatus.errorMessage);
                }

                return appStatus.appPersons;
            }
            catch (Exception exception)
            {
                // ErrorMessage is appended to, not replaced, so messages from repeated failures
                // build up.
                AppStatus = AppStatus.Error;
                ErrorMessage += "Could not get status." + Environment.NewLine + exception;
                
                return null;
            }
        }

        /// <summary>
        /// Delegates to ServerLogSync with this connector's congregation data and Firestore handle.
        /// </summary>
        public async Task SendAppDataServerLogsAsync(List<ServerLog> list)
        {
            await ServerLogSync.SaveAppLogs(congregationData, db, list);
        }

        // Returns true if the upload is successful.
        public async Task<bool> SendTerritoryAssignmentsAppData(Dictionary<string, Dictionary<string, object>> territoryAssignment, string territoryRecord)
        {
            // The diagnostic operation is disposed when the method exits, on both the success and
            // the failure path.
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation("SendTerritoryAssignmentsAppData");

            // These checks sit outside the try, so a null argument or missing rights throws to the
            // caller instead of returning false.
            if (territoryAssignment == null)
                throw new ArgumentNullException();
            
            // Congregation administrators pass; anyone else needs edit rights on territory
            // assignments.
            if (!congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(congregationData, DataTypes.TerritoryAssignment))
                throw new UnauthorizedAccessException();

            AppStatus = AppStatus.Connecting;

            var serverLogs = new List<ServerLog>();
            // Maps the data-type key to the current UTC timestamp before being merged into the
            // shared timestamps document.
            var metadataList = new Dictionary<string, long>();
            try
            {
                var congregationDocumentID = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);
                var congregationLanguageRoot = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(congregationDocumentID);
                var dataRoot = congregationLanguageRoot.Collection(FirestoreDatabaseVariables.Collection_SharedData);
                var dataRootMetadata = congregationLanguageRoot.Collection(FirestoreDatabaseVariables.Collection_SharedData).Document(FirestoreDatabaseVariables.Document_DataTimestamps);
                var group = AccessRules.GetDataTypeKey(DataTypes.TerritoryAssignment);
                var territoryAssignmentID = AccessRules.GetSharingConstant(DataTypes.TerritoryAssignment);
                var territoryAssignmentData = dataRoot.Document(territoryAssignmentID);
                // The document write, timestamp, last-modified fields and expiry date share this
                // batch, so none of them is saved unless the commit succeeds.
                var batch = db.StartBatch();

                //Update log(s)
                serverLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, DataTypes.TerritoryAssignment, territoryRecord, true, false, null));
                
                DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.TerritoryAssignment, territoryAssignment, territoryAssignmentID, territoryAssignment.Count == 0);
                // An empty dictionary deletes the shared document instead of writing an empty one.
                if (territoryAssignment.Count == 0)
                    batch.Delete(territoryAssignmentData);
                else
                    batch.Set(territoryAssignmentData, territoryAssignment);

                //Data update
                metadataList[group] = HelperMethods.GetTimestampUtcNow;
                // MergeAll leaves the timestamps of other data types in this document untouched.
                batch.Set(dataRootMetadata, metadataList, SetOptions.MergeAll);
                SetFieldsForLastModifiedStampInBatch(batch, dataRootMetadata);

                //Data expiry notice
                batch.Set(congregationLanguageRoot, new Dictionary<string, object>
                {
                    { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() },
                }, SetOptions.MergeAll);

                await batch.CommitAsync();
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, "We find out if your changes were saved in the app database.", () => new
                {
                    DataType = DataTypes.TerritoryAssignment.ToString(),
                }, true);

                // If saving the logs throws, the method still returns false even though the batch
                // has already been committed.
                await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);
                
                // The send-to-app flags are reset only after both the commit and the log save
                // succeed.
                congregationData.ResetSendToAppFlags(DataTypes.TerritoryAssignment, false, true);
                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception exception)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to save the changes to the app database.", () => new
                {
                    Error = DiagnosticLogHelper.CaptureFailure(exception),
                }, true);
                AppStatus = AppStatus.Error;
                // Both status texts are cleared so that only the Error state and ErrorMessage
                // describe the failure.
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage += "\r\nCould not save the changes to the app database." + Environment.NewLine + exception;
                return false;
            }
        }
    }

    #endregion App
}
