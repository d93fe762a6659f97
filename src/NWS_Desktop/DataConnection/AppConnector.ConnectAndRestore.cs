/*
 * Connects the desktop app to a chosen app server and Firestore, clears the congregation's
 * territory documents on the server, and deletes app users through a cloud function. Connect
 * stores the Firestore handle in the shared db field, which RemoveTerritoryAppData then uses for
 * its reads and batched writes. DeleteUsersAsync relies on the shared authLink field. Each method
 * reports progress and outcome through AppStatus, the status texts and ErrorMessage. Exceptions
 * are caught and logged; they surface as AppStatus.Error with text appended to ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Firebase.Auth;

using Flurl.Http;

using Google.Cloud.Firestore;

using MicroMvvm;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
	#region AppConnector Class
	public partial class AppConnector : ObservableObject
	{
		#region Initialize
		/// <summary>
		/// Turns the server's result string into a final AppStatus, published once at the end, and
		/// never lets an exception escape. For example, result "new" with a token gives
		/// AppStatus.NoData and a new db, "failed-precondition" gives CodeIncorrect, and an unknown
		/// result gives Error with the result and error text appended.
		/// </summary>
		public async Task Connect(string enteredAccessCode)
		{
			try
			{
				// Cleared first because every branch below appends with +=, so only this attempt's
				// messages remain.
				ErrorMessage = string.Empty;
				AppStatus = AppStatus.Connecting;
				AppStatusTextMain = congregationData.ProgramUI.AppConnecting;
				// Starts as Error, so any path that does not assign a status ends as a failure.
				var connectionStatus = AppStatus.Error;

				// Resolve an app server for authentication.
				var selectedServer = congregationData.AppServers.FirstOrDefault(Server => Server.ID == congregationData.Settings.AppServerID);

				// Null when no server's ID matches Settings.AppServerID; the else branch then
				// reports AppServerNull and appends that ID.
				if (selectedServer != null)
				{
					// Check if the congregation is connected to Firebase with our parameters.
					var (functionResponse, responseDiagnostic) = await GetAuthenticationToken(selectedServer, enteredAccessCode);

					// Three results count as accepted, but only "success" maps to Connected; "new"
					// and "inprogress" map to NoData.
					if (functionResponse.result == "success" || functionResponse.result == "new" || functionResponse.result == "inprogress")
					{
						connectionStatus = functionResponse.result == "success" ? AppStatus.Connected : AppStatus.NoData;

						// An accepted result without a token is still a failure; the message
						// carries the result, the diagnostic and the server's error text.
						if (!string.IsNullOrEmpty(functionResponse.token))
						{
							string error_message = string.Empty;
							// Item1 is the database and Item2 the error text. The shared db field
							// is overwritten even when Item1 is null, so a failed attempt does not
							// keep an earlier connection.
							var databaseConnection = CreateFirestoreDbFromToken(functionResponse.token, selectedServer.API, selectedServer.ServerName);
							db = databaseConnection.Item1;
							error_message = databaseConnection.Item2;

							if (db == null)
							{
								// Something wrong with import of Firebase Key.
								connectionStatus = AppStatus.Error;
								ErrorMessage += congregationData.ProgramUI.FirestoreConnectionFailed + Environment.NewLine + error_message;
							}
						}
						else
						{
							connectionStatus = AppStatus.Error;
							ErrorMessage += congregationData.ProgramUI.ServerConnectionFailed + Environment.NewLine +
								congregationData.ProgramUI.ResultColon + functionResponse.result + Environment.NewLine +
								congregationData.ProgramUI.ResponseMessageColon + responseDiagnostic + Environment.NewLine +
								congregationData.ProgramUI.ErrorMessageColon + functionResponse.errorMessage;
						}
					}
					else if (functionResponse.result == "failed-precondition")
					{
						// Only the status reports a wrong access code; nothing is appended to
						// ErrorMessage.
						connectionStatus = AppStatus.CodeIncorrect;
					}
					else if (functionResponse.result == "resource-exhausted")
					{
						// Too many failed attempts.
						connectionStatus = AppStatus.Error;
						ErrorMessage += congregationData.ProgramUI.TooManyFailedAttempts;
					}
					else if (!string.IsNullOrWhiteSpace(responseDiagnostic))
					{
						connectionStatus = AppStatus.Error;
						ErrorMessage += congregationData.ProgramUI.ServerResponseFailed + Environment.NewLine + responseDiagnostic;
					}
					else if (string.IsNullOrWhiteSpace(functionResponse.result) || functionResponse.result == "unavailable")
					{
						// Placeholder texts stand in for an empty result or an empty error
						// message.
						connectionStatus = AppStatus.Error;
						ErrorMessage += congregationData.ProgramUI.ServerConnectionFailed + Environment.NewLine + congregationData.ProgramUI.ResultColon +
							(!string.IsNullOrWhiteSpace(functionResponse.result) ? functionResponse.result : congregationData.ProgramUI.NoResultReturned) + Environment.NewLine +
							(!string.IsNullOrWhiteSpace(functionResponse.errorMessage) ? functionResponse.errorMessage : congregationData.ProgramUI.NoErrorMessage);
					}
					else
					{
						// Some unhandled response.
						connectionStatus = AppStatus.Error;
						ErrorMessage += congregationData.ProgramUI.ServerResponseFailed
							+ Environment.NewLine + congregationData.ProgramUI.ResultColon + functionResponse.result
							+ Environment.NewLine + congregationData.ProgramUI.ErrorMessageColon + functionResponse.errorMessage;
					}
				}
				else
				{
					connectionStatus = AppStatus.AppServerNull;
					ErrorMessage += congregationData.ProgramUI.NoSelectedServerAvailable + congregationData.Settings.AppServerID.ToString();
				}

				// Observers see Connecting while the request runs, then this single final value.
				AppStatus = connectionStatus;

				// Only failed outcomes are logged. Connected and NoData both count as a reachable
				// server.
				if (connectionStatus != AppStatus.Connected && connectionStatus != AppStatus.NoData)
				{
					DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, ProgramConstants.LogEvent.APP_CONNECTION, () => new
					{
						LifecycleState = connectionStatus.ToString()
					});
				}

				// Send back to structure.
				AppStatusTextSecondary = AppStatusTextMain = string.Empty;
			}
			catch (Exception ex)
			{
				// The full exception text goes into ErrorMessage so the user can see it.
				DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, ProgramConstants.LogEvent.APP_CONNECTION, () => new { Failure = DiagnosticLogHelper.CaptureFailure(ex) });

				AppStatus = AppStatus.Error;
				ErrorMessage += congregationData.ProgramUI.AppConnectionFailed + Environment.NewLine + ex.ToString();
			}
		}
		#endregion
		#region Restore Territories
        /// <summary>
        /// Clears the congregation's territory documents on the server and resets their sync timestamps.
        /// </summary>
        /// <returns>True when the territories were cleared; otherwise false.</returns>
        public async Task<bool> RemoveTerritoryAppData()
        {
            // The using declaration disposes the operation when the method exits, on both the true
            // and the false return paths.
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation(ProgramConstants.MissingExpectedDataIssue.TERRITORIES_DATA_FAILED);

            try
            {
                // Refuses when AppShowTerritories is set, or when the user is neither an
                // administrator nor allowed to edit territories. The throw lands in the catch, so
                // the method returns false.
                if (congregationData.CongregationApp.AppShowTerritories || (!congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(congregationData, DataTypes.Territory)))
                {
                    throw new InvalidOperationException(ProgramConstants.MissingExpectedDataIssue.TERRITORIES_DATA_FAILED);
                }

                AppStatus = AppStatus.Connecting;
                // All references sit under the congregation's document, whose ID is formatted by
                // FormatEncryptedCode.
                string id = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);
                var congregationDocumentReference = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(id);
                var territoryCollectionReference = congregationDocumentReference.Collection(FirestoreDatabaseVariables.Collection_Territories);
                var dateSetsDocumentReference = congregationDocumentReference.Collection(FirestoreDatabaseVariables.Collection_SharedData).Document(FirestoreDatabaseVariables.Document_DataTimestamps);
                var serverRestoreDocumentReference = congregationDocumentReference.Collection(FirestoreDatabaseVariables.Collection_ServerRestore).Document(FirestoreDatabaseVariables.Document_ServerRestorePending);
                // One timestamp is taken up front and written as the territory sync time after the
                // deletes.
                long timestampNow = HelperMethods.GetTimestampUtcNow;

                #region Get Documents
                // The snapshot is read once, so documents added after this read are not deleted.
                var territorySnapshot = await territoryCollectionReference.GetSnapshotAsync().ConfigureAwait(false);
                #endregion

                #region Clear Server Documents
                WriteBatch batch;

                // ########## CLEAR EXISTING DATA ##########
                for (int i = 0; i < territorySnapshot.Documents.Count; i += 450)
                {
                    batch = db.StartBatch();

                    // The document IDs of each chunk are logged before its commit.
                    DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.Territory, territorySnapshot.Documents.Skip(i).Take(450).Select(documentSnapshot => documentSnapshot.Id), FirestoreDatabaseVariables.Collection_Territories);

                    foreach (var documentSnapshot in territorySnapshot.Documents.Skip(i).Take(450))
                        batch.Delete(documentSnapshot.Reference);

                    var sentData = await batch.CommitAsync().ConfigureAwait(false);

                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, ProgramConstants.LogEvent.FIRESTORE_CLEAR, () => new { i, TotalTerritoryDocumentCount = territorySnapshot.Documents.Count });
                }

                // ########## SET SYNC TIMESTAMPS ##########
                var serverLogs = new List<ServerLog>();

                // Variable to store the key changes and batch the changes at once
                batch = db.StartBatch();
                // Holds only the territory data-type key. MergeAll on the next line updates that
                // key and leaves the other data types' timestamps as they are.
                var personsDateSetTimestamps = new Dictionary<string, long>() { { AccessRules.GetDataTypeKey(DataTypes.Territory), timestampNow } };

                batch.Set(dateSetsDocumentReference, personsDateSetTimestamps, SetOptions.MergeAll);
                // Last-modified fields join the same batch, so they commit together with the
                // timestamp.
                SetFieldsForLastModifiedStampInBatch(batch, dateSetsDocumentReference);

                // :::congregations/<congregation>:::
                batch.Set(congregationDocumentReference, new Dictionary<string, object>() { { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() } }, SetOptions.MergeAll);

                // :::congregations/<congregation>/server_restore/pending:::
                batch.Delete(serverRestoreDocumentReference);

                // Records the deletion of the pending server-restore document before the batch is
                // sent.
                DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppSendPrepared, DataTypes.TerritoryAssignment, FieldValue.Delete.ToString(), FirestoreDatabaseVariables.Collection_ServerRestore, true);

                // The timestamp, the expiry date and the removal of the pending restore document
                // commit together, and only after every delete chunk has succeeded.
                var sentSuccess = await batch.CommitAsync().ConfigureAwait(false);
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.AppSendAcknowledged, ProgramConstants.LogEvent.FIRESTORE_CLEAR, () => new { DataType = DataTypes.TerritoryAssignment.ToString() });
                #endregion

                await ServerLogSync.SaveAppLogs(congregationData, db, serverLogs);

                // Local send-to-app flags are reset for territories, addresses and apartments only
                // after the server commits succeed.
                congregationData.ResetSendToAppFlags(DataTypes.Territory, false, true);
                congregationData.ResetSendToAppFlags(DataTypes.TerritoryAddress, false, true);
                congregationData.ResetSendToAppFlags(DataTypes.TerritoryAddressApartment, false, true);

                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including the permission guard, is logged and shown. The method
                // then falls through to return false.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, ProgramConstants.LogEvent.TERRITORY_RECEIVED_MAIN_APP, () => new { Failure = DiagnosticLogHelper.CaptureFailure(ex) });

                AppStatus = AppStatus.Error;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage = ErrorMessage + congregationData.ProgramUI.RestoreTerritoryFailed + Environment.NewLine + ex;
            }

            return false;
        }
		#endregion
        #region Update Users' Registration Details
        /// <summary>
        /// Sends the deduplicated UIDs to the delete-users cloud function in chunks. Returns true
        /// only when every chunk reports success.
        /// </summary>
        public async Task<bool> DeleteUsersAsync(int serverId, List<string> personsToUpdate)
        {
            try
            {
                AppStatus = AppStatus.Connecting;

                var choosenServer = congregationData.AppServers.FirstOrDefault(Server => Server.ID == serverId);

                // Needs both an existing authLink and a server whose ID matches serverId;
                // otherwise it throws, and the catch returns false.
                if (authLink == null || choosenServer == null) throw new InvalidOperationException(ProgramConstants.MissingExpectedDataIssue.USER_REMOVE_NOT_AUTHENTICATED_FIREBASE + ProgramConstants.MissingExpectedDataIssue.PERSON_SYNC_FAILED);

                // An expired token is refreshed, and the refreshed auth replaces the shared
                // authLink for later calls.
                if (((FirebaseAuth)authLink).IsExpired())
                {
                    authLink = await authLink.GetFreshAuthAsync();
                }
                
                // Duplicates are removed so no UID is sent twice. The parameter now points to a
                // new list, so the caller's list is unchanged.
                personsToUpdate = personsToUpdate.Distinct().ToList();

                // Each request carries at most 100 UIDs: 250 UIDs give requests of 100, 100 and
                // 50. An empty list makes no requests and returns true.
                for (int step = 0; step < personsToUpdate.Count; step += 100)
                {
                    // get result from cloud function
                    AuthResponse functionResponse = null;

                    // Calls the Cloud Function
                    functionResponse = await (choosenServer.CloudFunctions + ProgramConstants.NW_PUBLISHER_CLOUD_FUNCTION_DELETE_USERS)
                        .WithOAuthBearerToken(((FirebaseAuth)authLink).FirebaseToken)
                        .PostJsonAsync(new
                        {
                            congregationId = congregationData.Congregation.ID,
                            uids = personsToUpdate.Skip(step).Take(100).ToList()
                        }).ReceiveJson<AuthResponse>();

                    // A null response or any result other than success stops the remaining chunks.
                    // Chunks already sent are not retried.
                    if (functionResponse == null || functionResponse.result != ProgramConstants.FIREBASE_CLOUD_FUNCTION_RESULT_SUCCESS) throw new InvalidOperationException(ProgramConstants.MissingExpectedDataIssue.SERVER_UPDATE + functionResponse?.result + congregationData.ProgramUI.MessageColon + functionResponse?.errorMessage);
                }

                AppStatus = AppStatus.Connected;
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged, the status texts are cleared, and the exception is appended
                // to ErrorMessage.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, ProgramConstants.LogEvent.APP_UPDATE_USERS_REGISTRATION, () => new { Failure = DiagnosticLogHelper.CaptureFailure(ex) });

                AppStatus = AppStatus.Error;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage = ErrorMessage + congregationData.ProgramUI.UpdateUsersRegistrationFailed + Environment.NewLine + ex;
                return false;
            }
        }
        #endregion
    }
	#endregion
}
