/*
 * Connects this program to a Firestore-backed congregation sharing service and keeps shared data
 * in step with it. Connect checks the congregation ID and region, posts a request token to a cloud
 * function, and maps the returned result string to a SharingStatus. On success it signs in to
 * Firebase with the returned custom token, builds a FirestoreDb whose gRPC calls carry that user's
 * bearer token, and fills the document and collection references under the hashed congregation ID.
 * The listener, sync, shared-person and expiry methods all read those references, so they need a
 * successful Connect first. Most failures are caught, set SharingStatus to an internet or
 * connection error, and append text to ErrorMessage, which the UI observes through property-change
 * notifications.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Stays null until Connect builds it. SyncSharedData returns at once while it is null.
        /// </summary>
        private FirestoreDb? db;
        /// <summary>
        /// The interceptor in CreateFirestoreDbWithToken replaces this link when it expires, so
        /// every later call uses the refreshed token.
        /// </summary>
        private FirebaseAuthLink? firebaseAuth;

        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// CreateFirestoreChangeListeners replaces this list on every call, so
        /// StopFirestoreChangeListeners only sees the listeners from the latest call.
        /// </summary>
        private List<FirestoreChangeListener> firestoreChangeListeners = new List<FirestoreChangeListener>();
        /// <summary>
        /// Kept apart from firestoreChangeListeners. StopFirestoreChangeListeners iterates only
        /// that list.
        /// </summary>
        private FirestoreChangeListener? congregationListener;
        /// <summary>
        /// Set while ReceiveSharedPersonObjectsAsync is reading, so that overlapping listener
        /// events do not start a second read.
        /// </summary>
        private bool _isReceivingSharedPersons = false;
        private SharingStatusTypes _sharingStatus;

        /// <summary>
        /// These references stay null until Connect reaches Connected with a database. They are all
        /// built under the hashed congregation ID.
        /// </summary>
        private DocumentReference? _congregationDocumentReference;
        private CollectionReference? _sharedPersonsCollectionReference;
        private CollectionReference? _sharedDataCollectionReference;
        private DocumentReference? _dataTimestampsDocumentReference;
        private CollectionReference? _sharingLogsCollectionReference;
        /// <summary>
        /// Named after the UTC date at connect time (for example 20240131). It keeps that name for
        /// the whole connection.
        /// </summary>
        private DocumentReference? _sharingLogsDocumentReference;

        private readonly Dictionary<string, DocumentReference> documentReferences = new Dictionary<string, DocumentReference>();

        /// <summary>
        /// Holds the ID from the last Connect that passed validation. SyncSharedData ignores calls
        /// made for any other ID.
        /// </summary>
        private string _congregationID = "";
        private string _responseToken = "";
        private readonly bool _showDebug = true;
        /// <summary>
        /// DefaultValueHandling.Ignore leaves out properties that hold their default value (null,
        /// 0, false) when serialising.
        /// </summary>
        private readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore,
        };
        /// <summary>
        /// Dates are converted to UTC before formatting, so the literal Z in the format string
        /// matches the value.
        /// </summary>
        private readonly JsonSerializerSettings logSerializerSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore,
            DateFormatString = "yyyy-MM-ddTHH:mm:ssZ",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };
        private string _errorMessage = "";
        private string _sharingServerVersion = "";

        public SharingConnector(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public SharingStatusTypes SharingStatus
        {
            get { return _sharingStatus; }
            // Notifies and calls RefreshSharingStatus only when the status actually changes.
            // Setting the same status twice raises nothing.
            set { if (_sharingStatus != value) { _sharingStatus = value; RaisePropertyChanged(nameof(SharingStatus)); RefreshSharingStatus(); } }
        }
        /// <summary>
        /// ShowSharingIcon and ShowSharingConnectingIcon never both hold. Connecting and Syncing
        /// show only the connecting icon, Disabled shows neither, and every other status shows the
        /// sharing icon.
        /// </summary>
        public bool ShowSharingIcon { get { return SharingStatus != SharingStatusTypes.Disabled && SharingStatus != SharingStatusTypes.Connecting && SharingStatus != SharingStatusTypes.Syncing; } }
        public bool ShowSharingConnectingIcon { get { return SharingStatus == SharingStatusTypes.Connecting || SharingStatus == SharingStatusTypes.Syncing; } }
        /// <summary>
        /// True only on the old sharing server, with sharing enabled, when not exported for CO, and
        /// while the status is neither Connecting, Syncing nor Connected.
        /// </summary>
        public bool CongregationSharingHasError { get { return !_nwsDataObject.Settings.IsNewSharingServer && _nwsDataObject.Congregation.CongregationSharingEnabled && _nwsDataObject.Congregation?.ExportedForCO == false && SharingStatus != SharingStatusTypes.Connecting && SharingStatus != SharingStatusTypes.Syncing && SharingStatus != SharingStatusTypes.Connected; } }
        public bool IsNotConnected { get { return SharingStatus != SharingStatusTypes.Connected; } }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Callers append with +=, so messages build up across calls until something assigns a
            // new value.
            set { if (_errorMessage != value) { _errorMessage = value; RaisePropertyChanged(nameof(ErrorMessage)); } }
        }
        public string SharingServerVersion
        {
            get { return _sharingServerVersion; }
            set { if (_sharingServerVersion != value) { _sharingServerVersion = value; RaisePropertyChanged(nameof(SharingServerVersion)); } }
        }

        /// <summary>
        /// Walks through validation, authentication, time check and database setup. The result is
        /// held in a local status and written to SharingStatus only at the end, unless an early
        /// return or an exception sets it first.
        /// </summary>
        public async Task Connect(string congregationID, string verificationCode)
        {
            try
            {
                // An invalid ID returns before _congregationID is changed, so any earlier
                // connection's ID stays in place.
                if (!HelperMethods.IsCongregationIDValid(congregationID))
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                    ErrorMessage += "Congregation ID invalid.";
                    return;
                }

                // The region comes from the settings ID, and the first endpoint with that ID is
                // used.
                ServerEndpoint? sharingServer = _nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion);
                if (sharingServer == null)
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                    ErrorMessage += "Sharing Region Invalid.";
                    return;
                }

                _congregationID = congregationID;
                // The hash, not the raw ID, is used as the Firestore document key below.
                var congregationIDHash = HelperMethods.GetCongregationIDHash(congregationID);

                // Get a token from our sharing cloud function
                SharingStatus = SharingStatusTypes.Connecting;
                _nwsDataObject.SharingSyncProgressTextMain = _nwsDataObject.ProgramUI.Connecting;
                SharingStatusTypes status = SharingStatusTypes.Connecting;
                string requestToken = CreateCongregationSharingRequestToken(congregationID, verificationCode);

                ResponseModel response = await GetAuthenticationToken(sharingServer: sharingServer, requestToken: requestToken);
                // An empty or ERROR result becomes ServerError. Because it is assigned at the end,
                // it replaces any status that GetAuthenticationToken set on failure, while that
                // call's message stays in ErrorMessage.
                if (string.IsNullOrWhiteSpace(response.result) || response.result == "ERROR")
                {
                    status = SharingStatusTypes.ServerError;
                    ErrorMessage += response.errorMessage;
                }
                else if (response.result == "PERSON_REMOTELY_DELETE_DATA") { SharingStatus = SharingStatusTypes.PersonRemotelyDeleteData; return; }
                else if (response.result == "PERSON_NOT_EXIST") { status = SharingStatusTypes.PersonNotExist; }
                else if (response.result == "COMPUTER_NOT_VERIFIED") { status = SharingStatusTypes.DeviceNotVerified; }
                else if (response.result == "VERIFICATION_CODE_INCORRECT") { status = SharingStatusTypes.VerificationCodeIncorrect; }
                else if (response.result == "VERSION_TOO_OLD") { status = SharingStatusTypes.OldVersion; SharingServerVersion = response.serverVersion; }
                else if (response.result == "PASSWORD_INCORRECT") { status = SharingStatusTypes.CongregationKeyIncorrect; }
                else if (response.result == "CONG_RECENTLY_DELETED") { status = SharingStatusTypes.CongregationDeleted; }
                else if (response.result == "CONG_NOT_EXIST") { status = SharingStatusTypes.CongregationNotExist; }
                else if (response.result == "AUTHENTICATED")
                {
                    // The value is in minutes, from TotalMinutes, and up to 61 minutes of drift
                    // either way is accepted. For example, server 12:00 with local 10:30 gives +90
                    // and is rejected, while local 11:30 gives +30 and passes.
                    double secondsOfTimeDifference = (response.serverUTCTime - DateTime.UtcNow).TotalMinutes;
                    if (secondsOfTimeDifference > 61 || secondsOfTimeDifference < -61)
                    {
                        // Time is incorrect. Tell the user to correct
                        SharingStatus = SharingStatusTypes.ConnectionError;
                        ErrorMessage += _nwsDataObject.ProgramUI.CongregationSharingTimeIncorrectMessage + Environment.NewLine + Environment.NewLine + ("Computer Time UTC: " + DateTime.UtcNow.ToString()) + Environment.NewLine + (" Correct Time UTC: " + response.serverUTCTime.ToString());
                        return;
                    }
                    else
                    {
                        status = SharingStatusTypes.Connected;

                        // save the sharedPersonID of the logged in person
                        _nwsDataObject.Settings.SharedPersonID = int.Parse(response.personID);
                        
                        // Save verification token
                        if(!string.IsNullOrWhiteSpace(response.verificationToken))
                        {
                            _nwsDataObject.Settings.VerificationToken = response.verificationToken;
                            _nwsDataObject.Settings.VerificationTokenRefreshed = DateTime.UtcNow;

                        }


                        // Runs before the database and references for this connection are built
                        // below.
                        if (response.firstConnect == true)
                        {
                            ProcessPullData(sharedDataType: SharedDataTypes.Congregation);
                        }
                    }
                }

                // connect to firestore db
                if (!string.IsNullOrWhiteSpace(response.token))
                {
                    _nwsDataObject.SharingSyncProgressTextMain = _nwsDataObject.ProgramUI.Connecting;
                    _responseToken = response.token;
                    // Any non-empty token builds a database, even for a non-Connected status. The
                    // references are only filled when the status is Connected.
                    db = CreateFirestoreDbWithToken(token: _responseToken, firebaseApiKey: sharingServer.API, firebaseProjectId: sharingServer.ServerName);

                    // CreateFirestoreDbWithToken already set an error status. Returning here stops
                    // it being overwritten by Connected at the end.
                    if (db == null && status == SharingStatusTypes.Connected)
                    {
                        // CreateFirestoreDbWithToken has already set the error status.
                        return;
                    }

                    if (db != null && status == SharingStatusTypes.Connected)
                    {
                        _congregationDocumentReference = db.Collection("c1").Document(congregationIDHash);
                        _sharedPersonsCollectionReference = db.Collection("c1").Document(congregationIDHash).Collection("sP");
                        _sharedDataCollectionReference = db.Collection("c1").Document(congregationIDHash).Collection("data");
                        _dataTimestampsDocumentReference = _sharedDataCollectionReference.Document("_dataTimestamps");
                        _sharingLogsCollectionReference = db.Collection("c1").Document(congregationIDHash).Collection("logs");
                        // The invariant culture keeps the yyyyMMdd digits independent of the
                        // user's locale.
                        _sharingLogsDocumentReference = _sharingLogsCollectionReference.Document(DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture));                        

                        // Mark our expiry date.
                        _ = UpdateCongregationExpiryDateAsync();
                    }
                }
                else if (status == SharingStatusTypes.Connected)
                {
                    // An AUTHENTICATED response without a token cannot reach the database, so it
                    // becomes a connection error.
                    status = SharingStatusTypes.ConnectionError;
                    ErrorMessage += "No token returned.";
                }

                SharingStatus = status;
            }
            catch (RpcException ex)
            {
                // RpcException derives from Exception, so this catch must come first to get its
                // own message prefix.
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "Connect Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                // An exception's trace runs from the throw site outward, so the last frame is the
                // outermost recorded one. GetFileLineNumber gives 0 when no line information is
                // available.
                var st = new StackTrace(ex, true);
                var frame = st.GetFrame(st.FrameCount - 1);
                int fileLineNumber = frame.GetFileLineNumber();
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "Connect General Error. Line: " + fileLineNumber.ToString() + ". Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Posts the request token as JSON with a Token property to the endpoint's cloud function
        /// URL plus a fixed path, and reads the reply as a ResponseModel. Flurl throws on
        /// non-success HTTP status codes, and the general catch below handles that.
        /// </summary>
        public async Task<ResponseModel> GetAuthenticationToken(ServerEndpoint sharingServer, string requestToken)
        {
            try
            {
                return await (sharingServer.CloudFunction + ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_VERIFY_CLIENT)
                    .WithHeader("Content-Type", "application/json; charset=utf-8")
                    .PostJsonAsync(new { Token = requestToken })
                    .ReceiveJson<ResponseModel>();
            }
            catch (RpcException ex)
            {
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "GetAuthenticationToken Rpc Error: " + ex.GetType()?.ToString() + ex.ToString();
                // Returns a fresh model rather than null, so Connect can read its fields without a
                // null check.
                return new ResponseModel();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "GetAuthenticationToken General Error: " + ex.GetType()?.ToString() + ex.ToString();
                return new ResponseModel();
            }
        }

        /// <summary>
        /// Signs in with the custom token, then wraps the resulting Firebase ID token in per-call
        /// gRPC credentials over TLS. Returns null after setting an error status if anything fails.
        /// </summary>
        private FirestoreDb? CreateFirestoreDbWithToken(string token, string firebaseApiKey, string firebaseProjectId)
        {
            try
            {
                var config = new FirebaseConfig(firebaseApiKey);
                FirebaseAuthProvider authProvider = new FirebaseAuthProvider(config);

                // Blocking on Result wraps sign-in failures in AggregateException, which the
                // general catch handles.
                firebaseAuth = authProvider.SignInWithCustomTokenAsync(token).Result;

                // Runs before every gRPC call. An expired link is refreshed and written back to
                // the field. If no token is available, the call proceeds without an authorization
                // header.
                var tokenAuthCredentials = Grpc.Core.CallCredentials.FromInterceptor(async (context, metadata) =>
                {
                    if (firebaseAuth.IsExpired())
                    {
                        firebaseAuth = await firebaseAuth.GetFreshAuthAsync();
                    }

                    if (string.IsNullOrEmpty(value: firebaseAuth.FirebaseToken))
                    {
                        return;
                    }

                    // Clear removes every entry already present, so the call carries just this one
                    // authorization header.
                    metadata.Clear();
                    metadata.Add("authorization", $"Bearer {firebaseAuth.FirebaseToken}");
                });
                var channelCredentials = ChannelCredentials.Create(new SslCredentials(), tokenAuthCredentials);

                FirestoreClientBuilder firestoreClientBuilder = new FirestoreClientBuilder
                {
                    ChannelCredentials = channelCredentials
                };
                // The Firestore project ID comes from the endpoint's ServerName, and the API key
                // passed in comes from its API field.
                return FirestoreDb.Create(firebaseProjectId, firestoreClientBuilder.Build());
            }
            catch (RpcException ex)
            {
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "CreateFirestoreDbWithToken Rpc Error: " + ex.ToString();
                return null;
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(error: ex.ToString()) == true)
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage += "CreateFirestoreDbWithToken General Error: " + ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// The parameter is only validated; the listener itself uses the congregation reference
        /// built by Connect. Before Connect that reference is null, and the resulting exception is
        /// caught and returns null.
        /// </summary>
        public FirestoreChangeListener? CreateFirestoreCongregationListener(string congregationID)
        {
            try
            {
                if(!HelperMethods.IsCongregationIDValid(congregationID))
                {
                    ErrorMessage += "SharingConnector - CreateFirestoreCongregationListener Error: Congregation ID invalid. congregationID: " + congregationID;
                    return null;
                }

                congregationListener = _congregationDocumentReference.Listen(documentSnapshot =>
                {
                    try
                    {
                        ProcessCongregationChanged(documentSnapshot: documentSnapshot);
                    }
                    catch (Exception ex)
                    {
                        // Dispatcher.Invoke runs the dialog on the UI thread, which WPF windows
                        // require, since listener callbacks may arrive on other threads.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            var customEx = new CustomErrorCrashView("FirestoreChangeListener ProcessCongregationChanged() - " + ex.ToString())
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            customEx.ShowDialog();
                        });
                    }
                });
                return congregationListener;
            }
            catch (Exception ex)
            {
                ErrorMessage += "SharingConnector - CreateFirestoreCongregationListener Error: " + ex.ToString();
                return null;
            }
        }

        public List<FirestoreChangeListener>? CreateFirestoreChangeListeners(string congregationID)
        {
            // The list is reset first, so after a validation failure or exception the field holds
            // an empty or partly filled list.
            firestoreChangeListeners = new List<FirestoreChangeListener>();

            try
            {
                if (!HelperMethods.IsCongregationIDValid(congregationID))
                {
                    ErrorMessage += "SharingConnector - CreateFirestoreCongregationListener Error: Congregation ID invalid. congregationID: " + congregationID;
                    return null;
                }

                // looking for data changes
                FirestoreChangeListener listener = _dataTimestampsDocumentReference.Listen(async snapshot =>
                {
                    try
                    {
                        // Events are ignored until the initial connect is marked complete,
                        // including the snapshot a listener delivers when it first attaches.
                        // Passing the snapshot spares SyncSharedData a second read.
                        if(_nwsDataObject.InitialSharingConnectCompleted == true)
                        {
                            await SyncSharedData(congregationID: congregationID, snapshot);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            var customEx = new CustomErrorCrashView("FirestoreChangeListener _dataTimestampsDocumentReference.Listen - " + ex.ToString())
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            customEx.ShowDialog();
                        });
                    }
                });
                firestoreChangeListeners.Add(item: listener);

                // looking for shared persons changes
                listener = _sharedPersonsCollectionReference.Listen(querySnapshot =>
                {
                    try
                    {
                        if (_nwsDataObject.InitialSharingConnectCompleted == true)
                        {
                            // The query snapshot is not used; ReceiveSharedPersonObjectsAsync
                            // reads the whole collection again. That method catches its own
                            // errors, so discarding its task loses no unhandled exception.
                            _ = ReceiveSharedPersonObjectsAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            var customEx = new CustomErrorCrashView("FirestoreChangeListener ReceiveSharedPersonObjectsAsync - " + ex.ToString())
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            customEx.ShowDialog();
                        });
                    }
                });
                firestoreChangeListeners.Add(item: listener);

                return firestoreChangeListeners;
            }
            catch (Exception)
            {
                // Any failure yields null, and no text is added to ErrorMessage.
                return null;
            }
        }

        public void StopFirestoreChangeListeners()
        {
            try
            {
                foreach (var listener in firestoreChangeListeners)
                {
                    // Only listeners whose task is still running get StopAsync. The stop is not
                    // awaited, and any exception is swallowed.
                    if (listener.ListenerTask.Status != TaskStatus.RanToCompletion && listener.ListenerTask.Status != TaskStatus.Canceled && listener.ListenerTask.Status != TaskStatus.Faulted)
                    {
                        _ = listener.StopAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The shared data types in the order they are synchronised. Each has a Sync method and a
        /// DataTimestamps property named after it (SyncCircuits, CircuitsTimestamp).
        /// </summary>
        private static readonly string[] syncedDataNames =
        {
            "Congregation", "CongregationApp", "CongregationSchedule", "CongregationTerritory", "CongregationAnnouncements", "CongregationDocuments", "CongregationEvents", "CongregationFieldServiceReports",
            "Persons", "AwayPeriods", "Circuits", "PublicSpeakerCongregations", "PublicSpeakers", "PublicSpeakerRequests", "MeetingAttendanceRecords", "LiteratureItems", "LiteratureRequests",
            "AssignmentsPT", "AssignmentsWeekend", "AssignmentsFieldService", "Duties", "FieldServiceLocations", "FieldServiceMeetings", "FieldServiceTemplates",
            "PublicWitnessingLocations", "PublicWitnessingReservations", "PublicWitnessingTemplates", "MaintenanceTaskCategories", "MaintenanceTasks", "COVisitActivities",
            "Territories1", "Territories2", "Territories3", "TerritoryAddresses1", "TerritoryAddresses2", "TerritoryAddresses3", "TerritoryAddressApartments1", "TerritoryLabels", "TasksUser", "EmailTemplates"
        };

        /// <summary>
        /// Synchronises every data type whose timestamp on the server differs from the local one.
        /// Without a snapshot the timestamps document is read first. The timestamps of the data
        /// uploaded here are merged back into the server's timestamps document.
        /// </summary>
        public async Task SyncSharedData(string congregationID, DocumentSnapshot? snapshot = null)
        {
            // Also rejects calls for a congregation ID other than the current connection's, such
            // as events from listeners created for an earlier ID.
            if (db == null || _dataTimestampsDocumentReference == null || congregationID != _congregationID)
                return;

            try
            {
                SharingStatus = SharingStatusTypes.Syncing;
                // The timestamps document is read only when the listener supplied no snapshot.
                snapshot ??= await _dataTimestampsDocumentReference.GetSnapshotAsync();
                // An ExpandoObject used as a dictionary lets each Sync method add timestamp fields
                // by name. Its keys then become document fields in SetAsync.
                IDictionary<string, object> timestampsUpdated = new System.Dynamic.ExpandoObject();
                string sharingLog = "";

                foreach (string dataName in syncedDataNames)
                {
                    string timestampName = dataName + "Timestamp";
                    // A missing document or field counts as 0. For Circuits, the server's
                    // CircuitsTimestamp is compared with the local
                    // DataTimestamps.CircuitsTimestamp, and SyncCircuits runs only if they differ.
                    // The local property must exist and be a long, or reflection or the unboxing
                    // cast throws.
                    long serverTimestamp = snapshot.Exists && snapshot.ContainsField(timestampName) ? snapshot.GetValue<long>(timestampName) : 0;
                    if (serverTimestamp != (long)typeof(DataTimestamps).GetProperty(timestampName).GetValue(_nwsDataObject.DataTimestamps))
                    {
                        _nwsDataObject.SharingSyncProgressTextSecondary = dataName;
                        // Only non-public instance methods are found. Each method must take the
                        // server timestamp and the shared dictionary, and return Task<string>.
                        // Types run one at a time, in array order.
                        var sync = (Task<string>)GetType().GetMethod("Sync" + dataName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, new object[] { serverTimestamp, timestampsUpdated });
                        sharingLog += await sync;
                    }
                }

                // MergeAll writes only the fields added during this pass and leaves the server's
                // other timestamps in place.
                if (timestampsUpdated.Count > 0)
                    await _dataTimestampsDocumentReference.SetAsync(timestampsUpdated, SetOptions.MergeAll);

                // The local timestamps file is rewritten after every pass, even when nothing
                // changed.
                _nwsDataObject.FileWriter.WriteDataTimestamps(_nwsDataObject.DataTimestamps);
                _nwsDataObject.SharingSyncProgressTextSecondary = "";
                if (!string.IsNullOrWhiteSpace(sharingLog))
                    LogWriter.WriteErrorLog(sharingLog);
                SharingStatus = SharingStatusTypes.Connected;
            }
            catch (Exception ex)
            {
                // An exception stops the remaining types. Timestamps collected before the failure
                // are not merged into the server document, because that write comes after the
                // loop.
                SharingStatus = CongregationSharingHelpers.IsInternetError(ex.ToString()) ? SharingStatusTypes.InternetError : SharingStatusTypes.ConnectionError;
                ErrorMessage += "SyncSharedData Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// A congregation document that no longer exists means the shared congregation was
        /// deleted elsewhere, so listening stops.
        /// </summary>
        private void ProcessCongregationChanged(DocumentSnapshot documentSnapshot)
        {
            // Only a missing document triggers anything; other changes to the congregation
            // document are ignored.
            if (!documentSnapshot.Exists)
            {
                StopFirestoreChangeListeners();
                SharingStatus = SharingStatusTypes.CongregationDeleted;
            }
        }

        /// <summary>
        /// Reads every shared person document (its data field encrypted like the shared data) into
        /// SharedPersons. A call while another is still reading returns at once.
        /// </summary>
        private async Task ReceiveSharedPersonObjectsAsync()
        {
            // Also returns when Connect has not yet built the collection reference.
            if (_isReceivingSharedPersons || _sharedPersonsCollectionReference == null)
                return;

            _isReceivingSharedPersons = true;
            try
            {
                List<SharedPerson> sharedPersons = new List<SharedPerson>();
                foreach (DocumentSnapshot document in (await _sharedPersonsCollectionReference.GetSnapshotAsync()).Documents)
                {
                    (bool success, string data) = document.ContainsField("data") ? DecryptDecompressSharedData(document.GetValue<string>("data")) : (false, "");
                    if (success)
                        sharedPersons.Add(JsonConvert.DeserializeObject<SharedPerson>(data));
                }
                // A new collection is assigned on the UI thread, so bindings see one replacement
                // instead of many item changes.
                Application.Current.Dispatcher.Invoke(() => _nwsDataObject.SharedPersons = new System.Collections.ObjectModel.ObservableCollection<SharedPerson>(sharedPersons));
            }
            catch (Exception ex)
            {
                ErrorMessage += "ReceiveSharedPersonObjectsAsync Error: " + ex.ToString();
            }
            finally
            {
                // The flag is cleared even after an error, so the next listener event can read
                // again.
                _isReceivingSharedPersons = false;
            }
        }

        /// <summary>
        /// Sets expiry to local now plus DATA_EXPIRY_DAYS_SHARED_CONGREGATION days, converted to
        /// UTC, and merges only that field. With no try block, any failure faults the returned
        /// task, which Connect discards.
        /// </summary>
        private async Task UpdateCongregationExpiryDateAsync()
        {
            // Set the expiry date of this congregation's shared data in the cloud.
            Dictionary<string, object> congregationObj = new Dictionary<string, object>
            {
                { "expiryDate", DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() }
            };

            await _congregationDocumentReference.SetAsync(congregationObj, SetOptions.MergeAll);
        }
    }
}
