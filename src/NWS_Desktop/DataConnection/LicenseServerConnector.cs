/*
 * Connects the desktop app to a Firebase-hosted license server. CreateLicenseServerConnectionAsync
 * encrypts device data, posts it to an auth function for a custom token, signs in with that token
 * and builds a Firestore client whose gRPC calls get a bearer header from OnCall. The resulting
 * auth link and Firestore handle are shared state: GetRegistrationKeyAsync and CreateFreeTrialKey
 * send the auth link's token to HTTP functions, and UpdateProgramStatusForDiagnostics writes
 * through the Firestore handle, so the connection must be created first. Requests are encrypted
 * with EncryptionHelper using the configured Argon2 salt, and most methods report failure as a
 * returned message instead of throwing.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Api.Gax.Grpc;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Dynamic;
using System.Threading.Tasks;
using static NWS_Desktop.UI_Objects.ProgramConstants;

namespace NWS_Desktop.DataConnection
{
    public class LicenseServerConnector
    {
        /// <summary>
        /// Source of settings, config URLs and salts, congregation, access rights and localized UI
        /// messages; assigned once in the constructor.
        /// </summary>
        readonly CongregationDataViewModel DataObject;

        /// <summary>
        /// Null until CreateFirestoreDb succeeds; UpdateProgramStatusForDiagnostics silently skips
        /// its write while this is null.
        /// </summary>
        FirestoreDb _firestoreDb;

        /// <summary>
        /// Trace of the most recent GetRegistrationKeyAsync call; reset with the URL at the start
        /// of each call and appended to as the call proceeds.
        /// </summary>
        string _registrationKeyLookupDetails = string.Empty;

        public LicenseServerConnector(CongregationDataViewModel nwsDataObject)
        {
            DataObject = nwsDataObject;
        }

        /// <summary>
        /// Becomes true once CreateFirestoreDb has signed in; if sign-in throws, the field keeps
        /// its previous value.
        /// </summary>
        public bool IsAuthenticated => _firebaseAuthLink != null;

        /// <summary>
        /// Signed-in Firebase session whose ID token authorizes both the HTTP function calls and
        /// the Firestore gRPC calls; OnCall replaces it when it expires.
        /// </summary>
        FirebaseAuthLink _firebaseAuthLink;

        /// <summary>
        /// Executed when a user completes the registration process. It requests a token from the license server and
        /// uses it to create the connection to the firestore server.
        /// </summary>
        /// <returns>An error message, or an empty string on success.</returns>
        public async Task<string> CreateLicenseServerConnectionAsync()
        {
            try
            {
                // Plaintext is the device GUID and the configured UUID salt joined by
                // TOKEN_DELIMITER, then encrypted with the GCM application salt before it leaves
                // the machine.
                string deviceData = DataObject.Settings.GUID + TOKEN_DELIMITER + DataObject.Config.UUID_SALT;
                string encryptedText = EncryptionHelper.EncryptV2Argon2idGcm(deviceData, DataObject.Config.ARGON2_SALT, AppSalts.GCM);

                var tokenResponse = await AttemptGetFirebaseTokenAsync(encryptedText);

                // A response carrying both a token and an error message is treated as a failure.
                // An empty return only means a token was obtained, because CreateFirestoreDb logs
                // and returns null on its own errors, leaving _firestoreDb null.
                if (!string.IsNullOrWhiteSpace(tokenResponse.token) && string.IsNullOrWhiteSpace(tokenResponse.errorMessage))
                {
                    _firestoreDb = CreateFirestoreDb(tokenResponse.token);
                }
                else
                {
                    DiagnosticLogger.WriteErrorLog("Failed to get firebase token: " + tokenResponse.errorMessage, null,
                                                   "CreateLicenseServerConnectionAsync", false);
                    return "Failed to get firebase token: " + tokenResponse.errorMessage;
                }

                return string.Empty;
            }
            catch (RpcException ex)
            {
                // The message includes ex.ToString(), so the full exception text with stack trace
                // reaches the caller.
                return "Unable to connect to the license server: " + ex;
            }
            catch (Exception ex)
            {
                return "Unable to create the license server connection: " + ex;
            }
        }

        /// <summary>
        /// Posts the encrypted device data wrapped in RequestTokenHolder to the auth function and
        /// deserializes an AuthResponse. Any exception is logged and turned into an AuthResponse
        /// with only errorMessage set, so the caller sees a null token and takes its failure
        /// branch.
        /// </summary>
        async Task<AuthResponse> AttemptGetFirebaseTokenAsync(string encryptedGUID)
        {
            try
            {
                // The config value is a URL string that Flurl's extension methods turn into a
                // request; no-cache asks intermediaries not to return a stored response.
                var json = await DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_AUTH_FUNCTION
                    .WithHeader("Cache-Control", "no-cache")
                    .PostJsonAsync(new RequestTokenHolder<string>(encryptedGUID))
                    .ReceiveJson<AuthResponse>();

                return json;

            }
            catch (Grpc.Core.RpcException ex)
            {
                DiagnosticLogger.WriteErrorLog("Unable to get firebase token of type " + ex.GetType() + " Exception=" + ex.ToString(), null,
                                               "AttemptGetFirebaseTokenAsync", false);

                AuthResponse errorResponse = new()
                {
                    errorMessage = "Unable to get firebase token of type " + ex.GetType() + " Exception=" + ex.ToString()
                };
                return errorResponse;
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog("Failed to get firebase token of type " + ex.GetType() + " Exception=" + ex.ToString(), null,
                                               "AttemptGetFirebaseTokenAsync", false);
                AuthResponse errorResponse = new()
                {
                    errorMessage = "Failed to get firebase token of type " + ex.GetType() + " Exception=" + ex.ToString()
                };
                return errorResponse;
            }
        }

        /// <summary>
        /// Creates a connector to the firestore server.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        FirestoreDb CreateFirestoreDb(string token)
        {
            FirestoreDb db;

            try
            {
                //  Sign in
                FirebaseConfig config = new(DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_WEB_API);
                FirebaseAuthProvider authProvider = new(config);

                // .Result blocks the calling thread until sign-in finishes; a sign-in failure
                // arrives wrapped in an AggregateException and lands in the general catch below.
                _firebaseAuthLink = authProvider.SignInWithCustomTokenAsync(token).Result;

                // OnCall runs for every Firestore gRPC call to attach the current token; gRPC only
                // allows call credentials over a secure channel, hence the pairing with
                // SslCredentials.
                var credentials = CallCredentials.FromInterceptor(OnCall);
                var channelCredentials = ChannelCredentials.Create(new SslCredentials(), credentials);

                FirestoreClientBuilder builder = new()
                {
                    ChannelCredentials = channelCredentials
                };

                // The first argument is the Firestore project ID, taken from the configured server
                // name.
                db = FirestoreDb.Create(DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_NAME, builder.Build());

                // Only logged; the null still reaches the caller.
                if (db == null)
                {
                    DiagnosticLogger.WriteErrorLog("Firestore server connection is null.", null, "CreateFirestoreDb", false);
                }

            }
            catch (RpcException ex)
            {
                DiagnosticLogger.WriteErrorLog("Unable to create FirestoreDb of type " + ex.GetType() + " Exception=" + ex.ToString(), null,
                                               "CreateFirestoreDb", false);
                db = null;
            }
            catch (Exception e)
            {
                DiagnosticLogger.WriteErrorLog("Unable to create FirestoreDb of type " + e.GetType() + " Exception=" + e.ToString(), null,
                                               "CreateFirestoreDb", false);
                db = null;
            }

            return db;
        }

        /// <summary>
        /// Read-only to callers; written only through SetRegistrationKeyLookDetails.
        /// </summary>
        public string RegistrationKeyLookupDetails
        {
            get { return _registrationKeyLookupDetails; }
        }

        void SetRegistrationKeyLookDetails(string details)
        {
            _registrationKeyLookupDetails = details;
        }

        /// <summary>
        /// This function will retrieve a user's registration key from the server if they have previously registered.
        /// 
        /// The email, congregation ID and device GUID are sent encrypted to the server.
        /// It returns the key together with an error message.
        /// </summary>
        /// <returns></returns>
        public async Task<(string keyString, string errorMessage)> GetRegistrationKeyAsync()
        {
            // Both start empty, so a missing email, congregation ID or device GUID returns an
            // empty pair that looks the same as a response with no key and no error.
            string registrationKey = string.Empty;
            string errorMessage = string.Empty;
            SetRegistrationKeyLookDetails("GetKeyCall url: " + Environment.NewLine + "url: " + DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION);

            try
            {
                string email = DataObject.Settings.Email?.Trim();
                string congregationName = DataObject.Congregation?.ID;
                string deviceGuid = DataObject.Settings.GUID;

                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(congregationName) || string.IsNullOrWhiteSpace(deviceGuid))
                    return (string.Empty, string.Empty);

                string encryptedRequest = PrepareRegistrationKeyRequest(email, congregationName, deviceGuid);

                if (_firebaseAuthLink != null)
                {
                    // The raw response is awaited first so its status code can be logged before
                    // parsing. Flurl throws FlurlHttpException for non-success statuses, which the
                    // catch blocks below handle.
                    var json = await DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION
                        .WithHeader("Cache-Control", "no-cache")
                        .WithOAuthBearerToken(_firebaseAuthLink.FirebaseToken)
                        .PostJsonAsync(new RequestTokenHolder<string>(encryptedRequest));

                    SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine + "json result=" + json.StatusCode);

                    // A body that cannot be parsed as RegistrationKeyResponse raises
                    // FlurlParsingException.
                    var result = await json.GetJsonAsync<RegistrationKeyResponse>();

                    SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine
                                                + "keyString is null=" + (result?.keyString == null ? "true" : "false")
                                                + "\r\nerror is null=" + (result?.errorMessage == null ? "true" : "false")
                                                + "\r\nstring length=" + (result?.keyString?.Length.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "-"));


                    // Both fields must be present, though an empty errorMessage is allowed. For
                    // example {keyString:"K", errorMessage:""} yields ("K", ""), while
                    // {keyString:"K"} with no errorMessage yields an empty key and the
                    // invalid-response message.
                    if (result?.keyString != null && result.errorMessage != null)
                    {
                        registrationKey = result.keyString;
                        errorMessage = result.errorMessage;

                        // A server error is prefixed with the localized ServerError text, and the
                        // key is still returned alongside it.
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            errorMessage = $"{DataObject.ProgramUI.ServerError}{Environment.NewLine}{errorMessage}";
                        }
                    }
                    else
                    {
                        errorMessage = DataObject.ProgramUI.LicenseServerInvalidResponseMessage;
                    }
                }
                else
                {
                    // No request is sent without a prior sign-in through
                    // CreateLicenseServerConnectionAsync.
                    errorMessage = "Unable to get authenticated connection for call.";
                }

                return (registrationKey, errorMessage);
            }
            catch (RpcException ex)
            {
                errorMessage = $"{DataObject.ProgramUI.ConnectionError}{Environment.NewLine}{ex.GetType().Name}{Environment.NewLine}{ex.Message}";
                SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine + "Rpc Exception Code=" + ex.StatusCode.ToString());
                return (registrationKey, errorMessage);
            }
            catch (FlurlParsingException ex)
            {
                errorMessage = DataObject.ProgramUI.LicenseServerInvalidResponseMessage;
                SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine + "Flurl Parsing Exception: " + (ex.InnerException?.GetType().Name ?? ex.GetType().Name) + $"{Environment.NewLine}{ex.InnerException?.Message ?? ex.Message}");
                return (registrationKey, errorMessage);
            }
            catch (FlurlHttpException ex)
            {
                errorMessage = $"{DataObject.ProgramUI.ConnectionError}{Environment.NewLine}{ex.GetType().Name}{Environment.NewLine}{ex.Message}";
                // Response is null when no reply arrived, such as on a timeout or network failure,
                // which logs "Unknown".
                SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine + "json result=" + (ex.Call?.Response?.StatusCode.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "Unknown"));
                return (registrationKey, errorMessage);
            }
            catch (System.Net.WebException ex)
            {
                errorMessage = $"{DataObject.ProgramUI.ConnectionError}{Environment.NewLine}{ex.GetType().Name}{Environment.NewLine}{ex.Message}";
                SetRegistrationKeyLookDetails(RegistrationKeyLookupDetails + Environment.NewLine + "web exception status=" + ex.Status.ToString());
                return (registrationKey, errorMessage);
            }
            catch (Exception ex)
            {
                // Unlike the handlers above, this one adds nothing to the lookup trace.
                errorMessage = $"'Exception Type':{ex.GetType().Name}{Environment.NewLine}{ex.Message}";
                return (registrationKey, errorMessage);
            }
        }


        /// <summary>
        /// Builds a dynamic ExpandoObject that Firestore stores as a map of fields and merges it
        /// into users/&lt;Md5Hex of trimmed email&gt;. It does nothing when no Firestore connection
        /// exists, and commit failures are swallowed.
        /// </summary>
        public async Task UpdateProgramStatusForDiagnostics(ProgramStatusTypes programStatus, DateTime expiryDate)
        {
            dynamic result = new ExpandoObject();
            result.DiagnosticsProgramStatus = programStatus;
            // SpecifyKind relabels the value as UTC without shifting the clock time; Firestore
            // timestamp conversion accepts only UTC DateTime values.
            result.DiagnosticsExpiryDate = DateTime.SpecifyKind(expiryDate, DateTimeKind.Utc);
            result.DiagnosticsFirstName = EncryptionHelper.EncryptV2Argon2idGcm(DataObject.Settings.FirstName, DataObject.Config.ARGON2_SALT, AppSalts.GCM);
            // The email uses the EMAIL_ADR_MAPPING salt, not the GCM salt used for the first name.
            result.DiagnosticsEmail = EncryptionHelper.EncryptV2Argon2idGcm(DataObject.Settings.Email.Trim(), DataObject.Config.ARGON2_SALT, AppSalts.EMAIL_ADR_MAPPING);
            result.DiagnosticsLastAccessTime = DateTime.UtcNow;
            result.DiagnosticsCongregationID = DataObject?.Congregation?.ID ?? string.Empty;
            result.DiagnosticsIsCongregationAdministrator = DataObject.UserAccess.IsCongregationAdministrator;
            result.DiagnosticsNWSWriteDate = DateTime.UtcNow.AddMonths(4);

            if (_firestoreDb != null)
            {
                // The document ID is a hash of the trimmed email, so every device using the same
                // email writes to the same document.
                DocumentReference mappingDocRef = _firestoreDb.Collection("users").Document(EncryptionHelper.Md5Hex(DataObject.Settings.Email.Trim()));

                WriteBatch batch = _firestoreDb.StartBatch();
                // MergeAll updates only the fields set above and keeps any other fields already in
                // the document.
                batch.Set(mappingDocRef, result, SetOptions.MergeAll);

                try
                {
                    // Commit the batchSet operation(s)
                    await batch.CommitAsync();
                }
                catch (Exception)
                {
                    // Ignore any exceptions due to working offline etc.
                }
            }
        }


        /// <summary>
        /// Returns an empty string on success, otherwise a message. Because the auth link is read
        /// inside the try, calling this before sign-in yields a caught exception message.
        /// </summary>
        public async Task<string> CreateFreeTrialKey(DateTime expiry)
        {
            string responseString;

            string encryptedRequest = PrepareFreeTrialKeyRequest(expiry);

            try
            {
                AuthResponse response = await DataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_CREATE_FREE_TRIAL_KEY_FUNCTION
                    .WithHeader("Cache-Control", "no-cache")
                    .WithOAuthBearerToken(_firebaseAuthLink.FirebaseToken)
                    .PostJsonAsync(new RequestTokenHolder<string>(encryptedRequest))
                    .ReceiveJson<AuthResponse>();

                // Success requires the exact, case-sensitive result "success" and a blank error
                // message.
                if (response != null && response.result == "success" && string.IsNullOrWhiteSpace(response.errorMessage))
                {
                    responseString = string.Empty;
                }
                else
                {
                    // A server-supplied error takes precedence; otherwise the generic
                    // invalid-response message is used, which also covers a null response.
                    responseString = !string.IsNullOrWhiteSpace(response?.errorMessage) ? 
                                        $"{DataObject.ProgramUI.ServerError}{Environment.NewLine}{response.errorMessage}" : 
                                        DataObject.ProgramUI.LicenseServerInvalidResponseMessage;
                }
            }
            catch (Exception ex)
            {
                responseString = "Unable to create free trial key: " + ex.ToString();
            }

            return responseString;
        }

        string PrepareRegistrationKeyRequest(string email, string congregationName, string deviceGuid)
        {
            // Plaintext is email, congregation ID and device GUID joined by TOKEN_DELIMITER,
            // encrypted like the device token.
            string tokenRequestString = email + TOKEN_DELIMITER + congregationName + TOKEN_DELIMITER + deviceGuid;
            return EncryptionHelper.EncryptV2Argon2idGcm(tokenRequestString, DataObject.Config.ARGON2_SALT, AppSalts.GCM);
        }

        string PrepareFreeTrialKeyRequest(DateTime expiry)
        {
            // DateTime.MinValue marks an unset expiry and is replaced by a date six months before
            // now, so the date sent is already in the past.
            if (expiry == DateTime.MinValue)
                expiry = DateTime.Now.AddMonths(-6);
            // An invariant yyyy-MM-dd format keeps the sent date independent of the user's locale
            // and drops the time of day.
            string plainTextString = expiry.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                                                + TOKEN_DELIMITER + DataObject.Settings.Email.Trim();
            string encryptedText = EncryptionHelper.EncryptV2Argon2idGcm(plainTextString, DataObject.Config.ARGON2_SALT, AppSalts.GCM);
            return encryptedText;
        }

        /// <summary>
        /// gRPC calls this interceptor before each Firestore request. An expired session is
        /// refreshed and written back to the shared field, so later HTTP calls also use the fresh
        /// token. The metadata is cleared before the header is added, which removes every existing
        /// entry, not only an earlier Authorization header.
        /// </summary>
        async Task OnCall(AuthInterceptorContext context, Metadata metadata)
        {
            if (_firebaseAuthLink.IsExpired())
                _firebaseAuthLink = await _firebaseAuthLink.GetFreshAuthAsync();

            if (!string.IsNullOrEmpty(_firebaseAuthLink.FirebaseToken))
            {
                metadata.Clear();
                metadata.Add("Authorization", $"Bearer {_firebaseAuthLink.FirebaseToken}");
            }
        }
    }

}
