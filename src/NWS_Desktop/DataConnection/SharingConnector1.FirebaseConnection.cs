using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Auth;
using Flurl.Http;
using Google.Cloud.Firestore;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Handles all Firebase connections, related tasks, authentications, rules, firestore listeners, etc.
    /// </summary>
    public partial class SharingConnector1 : ObservableObject
    {
        #region Firebase Connection Methodology

        /// <summary>
        /// Signs in to Firebase with the custom token and creates the Firestore connection of the project.
        /// </summary>
        /// <returns>An error message (empty on success) and the <see cref="FirestoreDb"/> of the connection, which is null on failure.</returns>
        async Task<(string Message, FirestoreDb Database)> InitializeFirestoreAsync(string customToken, string apiKey, string projectId)
        {
            try
            {
                FirebaseAuthLink m_AuthLink = await new FirebaseAuthProvider(new FirebaseConfig(apiKey)).SignInWithCustomTokenAsync(customToken).ConfigureAwait(false);
                // Stored before the connection is built because CheckForAuthenticationRefreshMeta and
                // WriteServerLogDB read firebaseAuthLink; a failed sign-in throws before this line
                // and leaves the previous value in place.
                firebaseAuthLink = m_AuthLink;
                // SSL + OAuth bearer token on every Firestore gRPC call.
                var m_Credentials = CallCredentials.FromInterceptor((context, metadata) => CheckForAuthenticationRefreshMeta(metadata));
                // Combining call credentials with SslCredentials makes the bearer token go out
                // only over TLS; gRPC refuses to attach call credentials to an insecure channel.
                var m_ChannelCredentials = ChannelCredentials.Create(new SslCredentials(), m_Credentials);
                var m_Client = new Google.Cloud.Firestore.V1.FirestoreClientBuilder { ChannelCredentials = m_ChannelCredentials }.Build();
                // The client is passed in explicitly so Firestore uses the Firebase user's token
                // rather than looking for default Google credentials on the machine.
                var m_FirestoreDb = FirestoreDb.Create(projectId, m_Client);
                return (string.Empty, m_FirestoreDb);
            }
            catch (RpcException ex)
            {
                DiagnosticLogHelper.Write
                    (DiagnosticLogHelper.LogEventKind.Failed,
                     "Congregation Sharing - Firestore Conection failure",
                     () => new { error = DiagnosticLogHelper.CaptureFailure(ex) },
                     false);
                // The RpcException branch differs from the general one only in its message prefix,
                // so callers can tell gRPC failures apart; both return a null database.
                return ($"Firebase Connection Error (gRPC): {ex}", null);
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write
                    (DiagnosticLogHelper.LogEventKind.Failed,
                     "Congregation Sharing - Firestore Conection failure",
                     () => new { error = DiagnosticLogHelper.CaptureFailure(ex) },
                     false);
                return ($"Firebase Connection Error: {ex}", null);
            }
        }

        /// <summary>
        /// Extends the expiry date of the shared congregation document.
        /// </summary>
        async Task ResetAdd()
        {
            // MergeAll writes only the expiry field and leaves the rest of the shared document as
            // it is. The local time plus the configured days is turned into UTC, so the stored
            // expiry is the same instant on every machine.
            await congregationDocument.SetAsync(new Dictionary<string, object> { { FirestoreDatabaseVariables.Field_ExpiryDate, DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() } }, SetOptions.MergeAll).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops the congregation listener when the system document holds another authentication key, revokes the access or requires another major version.
        /// </summary>
        async Task RunSharingService(DocumentSnapshot m_Snapshot)
        {
            try
            {
                // A missing system document stops nothing, so the listener keeps running until a
                // snapshot with one of the fields arrives.
                if (m_Snapshot.Exists)
                {
                    if (m_Snapshot.ContainsField(ProgramConstants.COLLECTION_FIELD_INTERNAL_CODE_ID))
                    {
                        // Each field present is checked in turn: the first check that stops the
                        // listener ends the method, otherwise the access and version fields are
                        // read as well.
                        if (m_Snapshot.GetValue<string>(ProgramConstants.COLLECTION_FIELD_INTERNAL_CODE_ID) != appContext.Settings.AuthenticationKey)
                        {
                            await congregationListener.StopAsync();
                            return;
                        }
                    }
                    if (m_Snapshot.ContainsField(ProgramConstants.COLLECTION_FIELD_ACCESS_UNIVERSAL))
                    {
                        if (m_Snapshot.GetValue<bool>(ProgramConstants.COLLECTION_FIELD_ACCESS_UNIVERSAL))
                        {
                            await congregationListener.StopAsync();
                            return;
                        }
                    }
                    if (m_Snapshot.ContainsField(ProgramConstants.DATA_TYPE_MAJOR_VERSION))
                    {
                        if (m_Snapshot.GetValue<string>(ProgramConstants.DATA_TYPE_MAJOR_VERSION) != ProgramConstants.MAJOR_VERSION)
                        {
                            await congregationListener.StopAsync();
                        }
                    }
                }
            }
            catch (Exception ex) { HandleSyncException(nameof(RunSharingService), ex, false); }
        }
        #endregion
        #region Firebase Helper Methods

        async Task<(string Message, AuthResponse Backup)> GetAuthenticationToken(ServerEndpoint publisherRequired, string json)
        {
            AuthResponse Input;

            try
            {
                Input = await (publisherRequired.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_VERIFY_CLIENT2).WithHeader(ProgramConstants.MARKER_USER_AGENT, ProgramConstants.MARKER_COMBO1).PostJsonAsync(new { data = json }).ReceiveJson<AuthResponse>();
                return (string.Empty, Input);
            }
            catch (RpcException m_RpcException)
            {
                var m_Exception = m_RpcException;
                DiagnosticLogHelper.Write
                    (DiagnosticLogHelper.LogEventKind.Failed,
                     "Congregation Sharing",
                     () => new { error = DiagnosticLogHelper.CaptureFailure(m_Exception) },
                     false);
                // The exception text decides the status: a match in AccessRules marks it as an
                // internet error, anything else as a connection error.
                if (AccessRules.ContainsRestrictedTerm(m_RpcException.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                // ErrorMessage accumulates across failures, each entry prefixed by
                // TOKEN_DELIMITER, type name and exception text; the same string is returned to
                // the caller.
                ErrorMessage += ProgramConstants.TOKEN_DELIMITER + m_RpcException.GetType() + m_RpcException;
                // On failure an empty AuthResponse is returned instead of null, so callers can
                // read its members without a null check and must use the message to detect
                // failure.
                return (ProgramConstants.TOKEN_DELIMITER + m_RpcException.GetType() + m_RpcException, new AuthResponse());
            }
            catch (Exception m_Exception)
            {
                DiagnosticLogHelper.Write
                    (DiagnosticLogHelper.LogEventKind.Failed,
                     "Congregation Sharing",
                     () => new { error = DiagnosticLogHelper.CaptureFailure(m_Exception) },
                     false);
                if (AccessRules.ContainsRestrictedTerm(m_Exception.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage += ProgramConstants.TOKEN_DELIMITER + m_Exception.GetType() + m_Exception;
                return (ProgramConstants.TOKEN_DELIMITER + m_Exception.GetType() + m_Exception, new AuthResponse());
            }
        }

        /// <summary>
        /// Sends an encrypted administration log entry to the cloud function of the congregation's sharing region.
        /// </summary>
        async Task<AuthResponse> WriteServerLogDB(string administrationLog)
        {
            AuthResponse AdmConn = new AuthResponse();
            try
            {
                // Nothing is sent without a signed-in link, a non-blank log and a valid
                // congregation ID; in that case an empty AuthResponse is returned.
                if (firebaseAuthLink != null && !string.IsNullOrWhiteSpace(administrationLog) && HelperMethods.IsValidCongregationId(appContext.Congregation.ID))
                {
                    string m_Encoded = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID);
                    // Delimiter escaping (Replace TOKEN_DELIMITER → CONGREGATION_ADMINISTRATION_LOG_DELIMITER) is applied here
                    // before passing to EncryptV2Argon2idGcm, so that log content containing a raw TOKEN_DELIMITER
                    // does not overlap with the payload delimiters.
                    string m_Encrypted = EncryptionHelper.EncryptV2Argon2idGcm(m_Encoded + ProgramConstants.TOKEN_DELIMITER + administrationLog.Replace(ProgramConstants.TOKEN_DELIMITER, ProgramConstants.CONGREGATION_ADMINISTRATION_LOG_DELIMITER), appContext.Config.ServerKey, ProgramConstants.CONGREGATION_SHARING_SERVER_LOG_ENCRYPTED_PACKAGE_MESSAGE);
                    // DESIGN: All cloud function URL paths must derive from SharingRegion.CloudFunction — never hardcoded.
                    string m_Url = appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion7)?.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_ADD_ADMINISTRATION_LOG1;
                    // DESIGN: Cloud function expects a JSON envelope: { "data": "<encrypted-payload>" }
                    AdmConn = await m_Url.WithHeader(ProgramConstants.MARKER_USER_AGENT, ProgramConstants.MARKER_COMBO1).WithOAuthBearerToken(firebaseAuthLink.FirebaseToken).PostJsonAsync(new { data = m_Encrypted }).ReceiveJson<AuthResponse>();
                }
            }
            catch (RpcException m_RpcException) { DiagnosticLogger.WriteErrorLog(ProgramConstants.CONGREGATION_SHARING_SERVER_LOG_WRITING_FAILURE + m_RpcException, m_RpcException, nameof(WriteServerLogDB), false); }
            catch (Exception m_Exception) { DiagnosticLogger.WriteErrorLog(ProgramConstants.CONGREGATION_SHARING_SERVER_LOG_WRITING_FAILURE + m_Exception, m_Exception, nameof(WriteServerLogDB), false); }
            // Failures are only logged, never thrown, so writing an administration log can't break
            // the caller's flow.
            return AdmConn;
        }

        /// <summary>
        /// Sends a request for the given shared data set to its cloud function.
        /// </summary>
        public async Task ShareDataAsync(SharedDataSet dataSet)
        {
            try
            {
                string m_Function;
                switch (dataSet)
                {
                    case SharedDataSet.Schedules:
                        m_Function = "requestSharedSchedules";
                        break;
                    case SharedDataSet.PublisherRecords:
                        m_Function = "requestSharedPublisherRecords";
                        break;
                    case SharedDataSet.Territories:
                        m_Function = "requestSharedTerritories";
                        break;
                    default:
                        // An unknown data set is logged by the catch below rather than thrown to
                        // the caller.
                        throw new ArgumentOutOfRangeException(nameof(dataSet));
                }

                // A fresh GUID per call gives each request its own ID, so repeated requests for
                // the same data set stay distinguishable.
                await SendRequestAsync(m_Function, new { congregation = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID), requestId = Guid.NewGuid().ToString() });
            }
            catch (Exception m_Exception) { DiagnosticLogger.WriteErrorLog("Congregation Sharing - Request failure: " + m_Exception, m_Exception, "Congregation Sharing Request", false); }
        }

        #endregion
    }
}
