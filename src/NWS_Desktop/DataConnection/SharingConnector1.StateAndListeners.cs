/*
 * Holds the state of a Firestore-backed sharing connection for one congregation's data and exposes
 * it to a WPF view as bindable properties that raise change notifications only when a value really
 * changes. ServerTimestamp turns a server time base plus a running stopwatch into a sortable edit
 * stamp. The listener methods attach Firestore snapshot listeners whose callbacks start the
 * class's sync methods, but only after the initial sync is done. The document and collection
 * references must be set before those methods are called; a failure inside them is caught, added
 * to ErrorMessage and returned as null. HandleSyncException sorts failures into network-type and
 * other errors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Firebase.Auth;
using Flurl.Http;
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Server time taken when serverClock was started; base plus stopwatch elapsed gives the
        /// current server time.
        /// </summary>
        private DateTime? serverTimeBase;
        private FirestoreDb firestoreDb;
        private FirebaseAuthLink firebaseAuthLink;
        private FirestoreChangeListener congregationListener;
        private DocumentReference congregationDocument;
        private CollectionReference congregationQuery;
        private CollectionReference dataCollection;
        private DocumentReference serverTimestampsDocument;
        private int reconnectAttempts;
        private bool _congregationListenerHandlingChange;
        private bool _serverListenerHandlingChange;
        /// <summary>
        /// Volatile, so a write made on one thread is seen by reads on listener or task threads
        /// without a lock.
        /// </summary>
        private volatile bool _isStopping;
        private readonly CongregationDataViewModel appContext;

        private SharingStatusTypes sharingStatus;
        private readonly Stopwatch serverClock = new();
        private List<FirestoreChangeListener> activeListeners = new();
        private readonly Dictionary<string, DocumentReference> documentRefs = new();
        private string pendingCongregationId = String.Empty;
        private string syncToken = String.Empty;
        private readonly bool retainListeners = true;
        private readonly bool retryOnFailure = true;
        /// <summary>
        /// Leaves members that hold their default value out of the serialized JSON.
        /// </summary>
        private JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore };
        /// <summary>
        /// Each semaphore has a count of one, so it admits one holder at a time and can be awaited.
        /// </summary>
        private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim syncLock = new SemaphoreSlim(1, 1);
        private readonly Dictionary<FirestoreChangeListener, Task> listenerTasks = new();
        private readonly SemaphoreSlim listenerLock = new SemaphoreSlim(1, 1);
        private string _errorMessage = String.Empty;
        private string minorErrorText = String.Empty;
        private string serverVersionText = String.Empty;

        public SharingConnector1(CongregationDataViewModel brilevioDataObject)
        {
            appContext = brilevioDataObject;
        }

        /// <summary>
        /// Static, so every connector instance shares it; keys ignore case, so "Abc" and "ABC" get
        /// the same semaphore.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> semaphoresByKey = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Both parts are needed: the base alone says nothing about how much time has passed since
        /// it was received.
        /// </summary>
        public bool HasServerTime => serverTimeBase.HasValue && serverClock.IsRunning;
        /// <summary>
        /// Picks the local clock when it agrees with the server estimate, otherwise the server
        /// estimate; maximum gives an upper bound instead.
        /// </summary>
        public long ServerTimestamp(bool maximum = false)
        {
            if (!HasServerTime)
            {
                throw new InvalidOperationException("Server timestamp has not been received.");
            }

            // For example, a base of 12:00:00 with 30 seconds elapsed gives 12:00:30.
            var serverTimeNow = serverTimeBase.GetValueOrDefault() + serverClock.Elapsed;
            var internetTimeNow = DateTime.UtcNow;

            // With a server estimate of 12:00:30, a local 12:01:10 (40 s off) is used, a local
            // 12:02:00 (90 s off) is not, and maximum returns 12:01:30.
            var useServerTime = maximum ? serverTimeNow.AddSeconds(60) : Math.Abs((internetTimeNow - serverTimeNow).TotalSeconds) <= 60 ? internetTimeNow : serverTimeNow;  // Only return user's clock if the difference is 60 seconds or less.
            // The result packs the time into a number in the form of the records' edit stamps
            // (HelperMethods.GetTimestampUtcNow), so later times compare as larger. For example,
            // 2024-03-05 14:07:09 UTC becomes 20240305140709.
            return long.Parse(useServerTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// On the dispatcher thread the action runs at once; from another thread it is queued and
        /// the call returns without waiting. With no running application the action is dropped.
        /// </summary>
        private static void RunOnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null) { return; }

            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public SharingStatusTypes SharingStatus
        {
            get => sharingStatus;
            // The equality check stops repeated status writes from raising the notification and
            // the status-changed event again.
            set
            {
                if (sharingStatus != value)
                {
                    sharingStatus = value;
                    RaisePropertyChanged(nameof(SharingStatus));
                    RaiseSharingStatusChanged();
                }
            }
        }

        /// <summary>
        /// Connected alone is not enough: until the initial sync completes the connecting icon
        /// below is shown instead.
        /// </summary>
        public bool ShowSharingIcon => appContext.Congregation.CongregationSharingEnabled && appContext.SharingConnectedInitialSyncCompleted && this.SharingStatus == SharingStatusTypes.Connected;
        /// <summary>
        /// Connecting, Syncing, or Connected before the initial sync all show the connecting icon
        /// while sharing is enabled.
        /// </summary>
        public bool ShowSharingConnectingIcon => appContext.Congregation.CongregationSharingEnabled && (this.SharingStatus == SharingStatusTypes.Connecting || this.SharingStatus == SharingStatusTypes.Syncing || (this.SharingStatus == SharingStatusTypes.Connected && !appContext.SharingConnectedInitialSyncCompleted));
        /// <summary>
        /// Any other status counts as an error, but only when sharing is enabled and the
        /// congregation is not flagged ExportedForCO.
        /// </summary>
        public bool CongregationSharingHasError => appContext.Congregation.CongregationSharingEnabled && appContext?.Congregation?.ExportedForCO == false && this.SharingStatus != SharingStatusTypes.Connecting && this.SharingStatus != SharingStatusTypes.Syncing && this.SharingStatus != SharingStatusTypes.Connected;
        public bool IsNotConnected => SharingStatus != SharingStatusTypes.Connected;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged(nameof(ErrorMessage));
                    RaisePropertyChanged(nameof(HasErrorMessage));
                }
            }
        }
        public bool HasErrorMessage => ErrorMessage != String.Empty;
        public string MinorErrorMessage
        {
            get => minorErrorText;
            set
            {
                if (minorErrorText != value)
                {
                    minorErrorText = value;
                    RaisePropertyChanged(nameof(MinorErrorMessage));
                    RaisePropertyChanged(nameof(HasMinorErrorMessage));
                }
            }
        }
        public bool HasMinorErrorMessage => MinorErrorMessage != String.Empty;

        // Function to check if is a on demand network error. 
        internal bool HandleSyncException(string viewName, Exception ex, bool isNetworkException)
        {
            // Built up front so the dispatcher can append it to ErrorMessage later, on the UI
            // thread.
            var errorReport = new ErrorReportContext { Connector = this, Context = viewName, Error = ex };

            // Log the exception but retains the raw exception but adds contextual info
            DiagnosticLogger.WriteErrorLog(viewName + StringResolver.GetString(-280916254) + ex?.ToString(), ex, StringResolver.GetString(-280768996), false);

            // GetBaseException unwraps wrapping exceptions, such as an AggregateException from a
            // task, down to the innermost cause, which is then tested.
            Exception baseError = ex.GetBaseException();
            // A caller-supplied true wins; otherwise gRPC Unauthenticated or Unavailable, an HTTP
            // 401, or a socket or HttpRequestException count as network errors.
            isNetworkException = isNetworkException
                                 || (baseError is Grpc.Core.RpcException { StatusCode: Grpc.Core.StatusCode.Unauthenticated }
                                     || (baseError is FlurlHttpException httpException && httpException.StatusCode == 401))
                                    || (baseError is Grpc.Core.RpcException { StatusCode: Grpc.Core.StatusCode.Unavailable }
                                        || baseError is SocketException
                                        || baseError is HttpRequestException);
            // Other errors are not shown; once the initial sync has finished a new sync is
            // scheduled, and false tells the caller the error was not network-type.
            if (isNetworkException == false)
            {
                if (appContext.SharingConnectedInitialSyncCompleted)
                {
                    appContext.ScheduleSync();
                }
                return false;
            }

            var dispatcher = Application.Current?.Dispatcher;
            // During shutdown the report is skipped but the error still counts as network-type.
            if (dispatcher is null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return true;
            }

            // Invoke blocks until the text is appended, so ErrorMessage changes on the UI thread.
            dispatcher.Invoke(errorReport.AppendError);
            return true;
        }

        // ReSharper disable once UnusedMember.Global
        public String SharingServerVersion
        {
            get => serverVersionText;
            set
            {
                if (serverVersionText != value)
                {
                    serverVersionText = value;
                    RaisePropertyChanged(nameof(SharingServerVersion));
                }
            }
        }

        /// <summary>
        /// Created a FirestoreChangeListener for the Congregation document on the server.
        /// </summary>
        /// <param name="congregationID"></param>
        /// <returns></returns>
        public FirestoreChangeListener CreateFirestoreCongregationListener(string congregationID)
        {
            // Needs congregationDocument set beforehand; if it is null the Listen call throws and
            // the catch below returns null.
            try
            {
                if (HelperMethods.IsValidCongregationId(congregationID))
                {
                    // The returned task is discarded, so this catch sees only exceptions thrown
                    // before RunSharingService returns its task.
                    congregationListener = congregationDocument.Listen(snapshot =>
                    {
                        try
                        {
                            _ = RunSharingService(snapshot);
                        }
                        catch (Exception e)
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "CongregationListenerCallback", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(e)), true);
                            DiagnosticLogger.WriteErrorLog("Error in CongregationListenerCallback (not handled).\n" + e.ToString(), e, "CongregationListenerCallback", false);
                        }
                    });
                    return congregationListener;
                }

                // An invalid ID makes no listener; the caller gets null and the reason is appended
                // to ErrorMessage.
                ErrorMessage = ErrorMessage + "\nCongregation cannot be created" + congregationID;
                return null;
            }
            catch (Exception exception)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "CongregationListenerCallback", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(exception)), true);
                ErrorMessage = ErrorMessage + "\nCongregation Listener cannot be created " + exception.ToString();
                return null;
            }
        }

        /// <summary>
        /// Create listeners to monitor for changes to Congregation.
        /// </summary>
        /// <param name="congregationID"></param>
        /// <returns></returns>
        public List<FirestoreChangeListener> CreateFirestoreChangeListeners(string congregationID)
        {
            // The closure carries the connector and the congregation ID into the listener
            // callbacks.
            var listenerClosure = new ListenerClosure { Connector = this, sharedDataKey = congregationID };
            // Each call starts a fresh list and clears both handling flags, so the result holds
            // only the listeners made here.
            activeListeners = new List<FirestoreChangeListener>();
            _congregationListenerHandlingChange = false;
            _serverListenerHandlingChange = false;
            try
            {
                if (HelperMethods.IsValidCongregationId(congregationID))
                {
                    // The server timestamps document is watched first, then the congregation
                    // collection; both need their references set before this call.
                    FirestoreChangeListener CongregationListener = serverTimestampsDocument.Listen(listenerClosure.OnDocumentSnapshot);
                    activeListeners.Add(CongregationListener);

                    CongregationListener = congregationQuery.Listen(listenerClosure.OnSnapshotReceived);
                    activeListeners.Add(CongregationListener);
                }
                else
                {
                    // An invalid ID returns null with nothing attached.
                    ErrorMessage = ErrorMessage + "\nCongregationID cannot be empty" + congregationID;
                    return null;
                }

                return activeListeners;
            }
            catch (Exception exception)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "CreateFirestoreChangeListeners failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(exception)), true);
                ErrorMessage = ErrorMessage + "\nCongregation Listener cannot be created " + exception?.ToString();
                return null;
            }
        }

        /// <summary>A failure HandleSyncException reports: AppendError adds it to ErrorMessage.</summary>
        private sealed class ErrorReportContext
        {
            /// <summary>
            /// Set by HandleSyncException before AppendError is invoked.
            /// </summary>
            public SharingConnector1 Connector;
            public string Context;
            public Exception Error;

            internal void AppendError()
            {
                // Each report goes on its own line as "context: exception text", after any earlier
                // text.
                Connector.ErrorMessage += Context + ": " + Error + Environment.NewLine;
            }
        }

        /// <summary>
        /// The listeners of CreateFirestoreChangeListeners. Once the initial sync is done, new server
        /// timestamps start a sync (unless this program is writing them itself) and a change of the
        /// shared persons downloads them again.
        /// </summary>
        private sealed class ListenerClosure
        {
            public SharingConnector1 Connector;
            public string sharedDataKey;

            internal void OnDocumentSnapshot(DocumentSnapshot snapshot)
            {
                // While publishInProgress is set the timestamp change is ignored, so the program's
                // own writes do not start another sync.
                if (Connector.appContext.SharingConnectedInitialSyncCompleted && !Connector.publishInProgress)
                    _ = Connector.SyncAllSharedData(sharedDataKey, null, snapshot);
            }

            internal void OnSnapshotReceived(QuerySnapshot snapshot)
            {
                // Downloads the shared persons again on any change to the collection, without
                // looking at the snapshot contents.
                if (Connector.appContext.SharingConnectedInitialSyncCompleted)
                    _ = Connector.ReceiveSharedPersonObjectsAsync(null);
            }
        }
    }
}
