/*
 * Connects this congregation to a shared Firestore database so it can exchange public speaker data
 * with other congregations in its circuits, and reads and writes that data. A sharing endpoint is
 * posted to first, and the token it returns signs in a Firebase user. ConnectFirebaseAsync then
 * builds the FirestoreDb that every later read, write and listener needs, so ConnectAsync or
 * ApplyCircuitSharingStatusAsync must succeed before them. Per-circuit keys returned by the
 * endpoint are kept in _payloadEncryptionPasswords; combined with a configured secret and a
 * congregation ID, they form the passwords for encrypted fields. SendingReference works as a
 * failure epoch: late failures captured under an older value are logged but not shown. Most public
 * methods catch their own exceptions and return a state plus a message instead of throwing.
 */
using Firebase.Auth;
using Flurl.Http;
using Google.Cloud.Firestore;
using Grpc.Core;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

public sealed partial class FirestoreSharingService : ObservableObject
{
    /// <summary>
    /// Application view model that supplies the configuration, the congregation, the local lists
    /// and the UI text that the methods read or change.
    /// </summary>
    private readonly CongregationDataViewModel _app;

    /// <summary>
    /// Raised on the UI thread by HasErrorMessageToDisplay with the failure text and a name that
    /// may be null; when no handler is set, failures are only logged.
    /// </summary>
    public Action<string, string> FailureReported { get; set; }

    /// <summary>
    /// Null until ConnectAsync or ApplyCircuitSharingStatusAsync obtains a token; while it is null,
    /// every Firestore method throws internally and returns an error state. A later connect
    /// replaces it.
    /// </summary>
    private FirestoreDb? firestoreDB = null;

    /// <summary>
    /// Signed-in Firebase user set by ConnectFirebaseAsync; AddAuthorizationHeaderAsync may replace
    /// it with a refreshed one, and the two HTTP update methods send its token.
    /// </summary>
    private FirebaseAuthLink? userCredential = null;

    /// <summary>
    /// Listener most recently returned by StartListener; StopListenerAsync clears it once its
    /// listener task has finished.
    /// </summary>
    private FirestoreChangeListener? firestoreRequestsListener = null;

    /// <summary>
    /// Admits one StopListenerAsync at a time, so two stop calls never race on the listener field
    /// or on _listenerTasks.
    /// </summary>
    private readonly System.Threading.SemaphoreSlim _bw_lock = new System.Threading.SemaphoreSlim(1, 1);

    /// <summary>
    /// Holds the awaited task for a listener whose stop has not finished yet; a later
    /// StopListenerAsync finds the entry and awaits that task instead of calling StopAsync again.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<FirestoreChangeListener, Task> _listenerTasks =
new();

    /// <summary>
    /// Failure epoch. ConnectAsync, ApplyCircuitSharingStatusAsync and StopListenerAsync increment
    /// it; timeouts and listeners read it when they start. A failure whose captured value no longer
    /// matches is only logged. It is accessed through Interlocked and Volatile because listener
    /// callbacks and continuations run off the UI thread.
    /// </summary>
    internal int SendingReference;

    /// <summary>
    /// Marker written into each congregation document and each sync log heading, built from
    /// resolved text and the program's major and minor version.
    /// </summary>
    private readonly string _programSyncConnector = StringResolver.GetString(-280998240) + ProgramConstants.MAJOR_VERSION + StringResolver.GetString(-280921816) + ProgramConstants.MINOR_VERSION.ToString();

    /// <summary>
    /// Circuit from the last ApplyCircuitSharingStatusAsync call; SubmitCircuitAsync uses it when
    /// no circuit is passed.
    /// </summary>
    private string _currentCircuitID = string.Empty;

    /// <summary>
    /// Per-circuit key (cPK) from the sharing endpoint, stored when a circuit is created or
    /// approved. A missing key is used as an empty string, which leaves the password as the secret
    /// plus the congregation ID.
    /// </summary>
    private readonly Dictionary<string, string> _payloadEncryptionPasswords = new Dictionary<string, string>();

    public FirestoreSharingService(CongregationDataViewModel app)
    {
        _app = app;
    }

    /// <summary>
    /// Fetches a token with an empty circuit ID, signs in and opens the database. Any rejection
    /// becomes an exception, so the single catch logs it and returns Error with retry text and
    /// details; success returns Connected with an empty message. Incrementing the epoch first
    /// silences failures left over from earlier connections.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> ConnectAsync()
    {
        Interlocked.Increment(ref SendingReference);

        try
        {
            var (result, errorMessage) = await FetchSharingTokenAsync(_app.Congregation.ID, string.Empty);

            // The reply is accepted only when the fetch reported no error, a response was parsed,
            // its result equals the expected success text, a token is present and no error message
            // came back; every other case reaches the throw.
            if (!string.IsNullOrWhiteSpace(errorMessage) || result == null || result.result != StringResolver.GetString(-281011307) ||
                string.IsNullOrWhiteSpace(result.token) || !string.IsNullOrWhiteSpace(result.errorMessage))
            {
                // The message records the endpoint, the result, whether a token came back (not the
                // token itself) and both error texts, which shows which check failed.
                throw new InvalidOperationException(StringResolver.GetString(-281011227) + _app.Config.bjkj
                    + StringResolver.GetString(-281012192) + result?.result
                    + StringResolver.GetString(-281011257) + (!string.IsNullOrWhiteSpace(result?.token)).ToString()
                    + StringResolver.GetString(-281012173) + result?.errorMessage
                    + StringResolver.GetString(-281011233) + errorMessage);
            }

            // Signs in with the returned token and builds a new client with the configured API key
            // and project ID, replacing any earlier database.
            firestoreDB = await ConnectFirebaseAsync(result.token, _app.Config.bjkg, _app.Config.bjkf);

            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281011401));
            }

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                StringResolver.GetString(-281011337),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)),
                true);

            // The returned message joins retry text, a resolved label and the full exception text
            // for display.
            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + StringResolver.GetString(-281011549) + ex.ToString());
        }
    }

    /// <summary>
    /// Posts the congregation ID and the configured code to the circuits endpoint and returns the
    /// circuits listed in the reply. On any failure the list is empty, and the message holds retry
    /// text, the progress recorded in statusError and the exception.
    /// </summary>
    public async Task<(List<Circuit> circuitsList, SharingRequestStates status, string statusError)> LoadCircuitsAsync()
    {
        List<Circuit> circuitsList = new List<Circuit>();

        // statusError grows as the call proceeds: first the URL, then the HTTP status. The error
        // message therefore shows how far the call got; if the post itself throws, only the URL is
        // included.
        string statusError = StringResolver.GetString(-281016604) + _app.Config.bjkk;

        try
        {
            var response = await _app.Config.bjkk
                .WithHeader(StringResolver.GetString(-280918477), StringResolver.GetString(-280918516))
                .WithTimeout(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS))
                .PostJsonAsync(new { congregationID = _app.Congregation.ID, code = _app.Config.bjkh });

            // The status is appended before the body is read, so a later parse failure still
            // reports it.
            statusError += StringResolver.GetString(-280999581) + response.StatusCode.ToString();

            string responseString = await response.GetStringAsync();

            // The reply is read two ways: as a JObject to check the type of the circuits token,
            // and as an AuthResponse for the typed fields and list.
            var resultJson = JObject.Parse(responseString);
            var result = resultJson.ToObject<AuthResponse>();

            string circuitsKey = StringResolver.GetString(-281016636);

            // Besides a success result and no error message, the circuits entry must exist and be
            // a JSON array. A missing entry, or one of another type, is reported with its actual
            // type or a resolved placeholder.
            if (result.result != StringResolver.GetString(-280919970) || !string.IsNullOrWhiteSpace(result.errorMessage) || resultJson[circuitsKey] == null || resultJson[circuitsKey].Type != JTokenType.Array)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281016604) + _app.Config.bjkk
                    + StringResolver.GetString(-281012192) + result.result
                    + StringResolver.GetString(-281016619) + (resultJson[circuitsKey]?.Type.ToString() ?? StringResolver.GetString(-281016788))
                    + StringResolver.GetString(-281012173) + result.errorMessage);
            }

            // The list comes from the typed AuthResponse, whose circuits field was filled from the
            // token checked above.
            return (result.circuits, SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281016782), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (circuitsList, SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + statusError + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Asks the sharing endpoint for this congregation's state in circuitID and maps the answer to
    /// a CircuitSharedCongregationStatuses value. It stores the circuit key when one is granted,
    /// updates the matching local circuit and reconnects with any returned token. Error is returned
    /// only when the fetch gave no usable result or an exception is thrown.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> ApplyCircuitSharingStatusAsync(string circuitID)
    {
        Interlocked.Increment(ref SendingReference);

        try
        {
            // Recorded before the fetch, so SubmitCircuitAsync with no circuit targets this
            // circuit even when this call later fails.
            _currentCircuitID = circuitID;

            CircuitSharedCongregationStatuses status = CircuitSharedCongregationStatuses.NotRequested;

            var connected = SharingRequestStates.Error;

            (AuthResponse result, string errorMessage) = await FetchSharingTokenAsync(_app.Congregation.ID, circuitID);

            // A failed fetch returns an empty AuthResponse, so an empty result covers both
            // transport errors and a blank reply; a result equal to the resolved failure text is
            // also treated as an error.
            if (string.IsNullOrWhiteSpace(result.result) || result.result == StringResolver.GetString(-280918821))
            {
                return (SharingRequestStates.Error, StringResolver.GetString(-281011567) + Environment.NewLine + errorMessage + Environment.NewLine + result.errorMessage);
            }

            // From here every path inside the try returns Connected, even when no token comes
            // back.
            connected = SharingRequestStates.Connected;

            // Known results map to statuses; any other result keeps NotRequested and clears
            // nothing.
            if (result.result == StringResolver.GetString(-281011513))
            {
                status = CircuitSharedCongregationStatuses.Create;
                // Both Create and Approved carry a circuit key. It is added the first time and
                // replaced on later calls, so a changed key takes effect for the next encryption.
                if (!_payloadEncryptionPasswords.ContainsKey(circuitID))
                {
                    _payloadEncryptionPasswords.Add(circuitID, result.cPK);
                }
                else
                {
                    _payloadEncryptionPasswords[circuitID] = result.cPK;
                }
            }
            else if (result.result == StringResolver.GetString(-281011510))
            {
                status = CircuitSharedCongregationStatuses.NotRequested;

                // The empty list together with NotApproved makes ClearSharedCongregations unshare
                // every shared local congregation of this circuit and log it under the
                // not-approved text.
                ClearSharedCongregations(circuitID, new List<PublicSpeakerCongregation>(), CircuitSharedCongregationStatuses.NotApproved);
            }
            else if (result.result == StringResolver.GetString(-281011674))
            {
                status = CircuitSharedCongregationStatuses.Requested;
            }
            else if (result.result == StringResolver.GetString(-281011658))
            {
                status = CircuitSharedCongregationStatuses.Approved;
                if (!_payloadEncryptionPasswords.ContainsKey(circuitID))
                {
                    _payloadEncryptionPasswords.Add(circuitID, result.cPK);
                }
                else
                {
                    _payloadEncryptionPasswords[circuitID] = result.cPK;
                }
            }
            else if (result.result == StringResolver.GetString(-281011705))
            {
                status = CircuitSharedCongregationStatuses.NotApproved;

                ClearSharedCongregations(circuitID, new List<PublicSpeakerCongregation>(), CircuitSharedCongregationStatuses.NotApproved);
            }

            // Only a circuit already in the local list is updated. Its Type changes only on
            // approval: Primary when the circuit is the congregation's own schedule circuit,
            // otherwise Guest.
            Circuit? circuit = _app.CircuitsList.FirstOrDefault(a => a.ID == circuitID);

            if (circuit != null)
            {
                circuit.Status = status;

                if (status == CircuitSharedCongregationStatuses.Approved)
                {
                    if (circuitID == _app.CongregationSchedule.CircuitID)
                    {
                        circuit.Type = CircuitSharedTypes.Primary;
                    }
                    else
                    {
                        circuit.Type = CircuitSharedTypes.Guest;
                    }
                }
            }

            // A token opens a new database connection that replaces firestoreDB. Without a token,
            // the missing token is logged and Connected is returned with the fetch's error text,
            // which is empty when the post itself succeeded.
            if (!string.IsNullOrWhiteSpace(result.token))
            {
                firestoreDB = await ConnectFirebaseAsync(result.token, _app.Config.bjkg, _app.Config.bjkf);

                return (connected, string.Empty);
            }
            else
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-281011702),
                    () => new StatusResult<string, FailureResult<string>>(connected.ToString(), new FailureResult<string>(StringResolver.GetString(-281011907))),
                    true);

                return (connected, errorMessage);
            }
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                StringResolver.GetString(-281011702),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)),
                true);

            return (SharingRequestStates.Error, StringResolver.GetString(-281011549) + ex.ToString());
        }
    }

    /// <summary>
    /// Posts the congregation ID, the circuit ID and the configured code to the token endpoint,
    /// then deserializes the reply. HTTP and parse exceptions are caught: the method logs them and
    /// returns an empty AuthResponse with the exception text, and callers detect this through the
    /// empty fields.
    /// </summary>
    public async Task<(AuthResponse, string)> FetchSharingTokenAsync(string congregationID, string circuitID)
    {
        try
        {
            // The body is read straight into a string, so, unlike LoadCircuitsAsync, the HTTP
            // status never appears in the error text.
            string responseString = await _app.Config.bjkj
                .WithHeader(StringResolver.GetString(-280918477), StringResolver.GetString(-280918516))
                .WithTimeout(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS))
                .PostJsonAsync(new { congregationID, circuitID, code = _app.Config.bjkh })
                .ReceiveString();

            AuthResponse result = JsonConvert.DeserializeObject<AuthResponse>(responseString);

            return (result, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281016343),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (new AuthResponse(), ex.ToString());
        }
    }

    /// <summary>
    /// Waits for the task or for the sharing timeout, whichever ends first. If the task finishes in
    /// time, its result or exception passes through. Otherwise a TimeoutException is thrown while
    /// the task keeps running, and a continuation reports the task's error if it faults later.
    /// HasErrorMessageToDisplay shows that error only if SendingReference still equals the value
    /// read here. Example: the method reads 5, a stop raises the epoch to 6, then the task faults,
    /// so the error is logged but not shown.
    /// </summary>
    private async Task<T> AwaitWithTimeoutAsync<T>(Task<T> task, string name)
    {
        int failureEpoch = Volatile.Read(ref SendingReference);
        string message = _app.ProgramUI.PublicSpeakerSharingTimedOut + StringResolver.GetString(-280916585) + name + StringResolver.GetString(-280914433);

        var timeout = Task.Delay(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS));

        var completed = await Task.WhenAny(task, timeout);

        if (completed == task)
        {
            // Awaiting the finished task returns its value or rethrows its exception without an
            // AggregateException wrapper.
            return await task;
        }

        // With NotOnRanToCompletion and NotOnCanceled, the continuation runs only for a faulted
        // task, so t.Exception is set. ExecuteSynchronously runs it on the thread that completes
        // the task.
        _ = task.ContinueWith(t =>
        {
            var ex = t.Exception.Flatten();
            HasErrorMessageToDisplay(ex.ToString(), message, failureEpoch);
        },
        CancellationToken.None,
        TaskContinuationOptions.NotOnRanToCompletion |
        TaskContinuationOptions.NotOnCanceled |
        TaskContinuationOptions.ExecuteSynchronously,
        TaskScheduler.Default);

        // The caller sees the timeout at once; the original task is not cancelled.
        throw new TimeoutException(message);
    }

    /// <summary>
    /// Same timeout handling as the generic overload, for tasks with no result such as document
    /// writes.
    /// </summary>
    private async Task AwaitWithTimeoutAsync(Task task, string name)
    {
        int failureEpoch = Volatile.Read(ref SendingReference);
        string message = _app.ProgramUI.PublicSpeakerSharingTimedOut + StringResolver.GetString(-280916585) + name + StringResolver.GetString(-280914433);

        var timeout = Task.Delay(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS));

        var completed = await Task.WhenAny(task, timeout);

        if (completed == task)
        {
            await task;
            return;
        }

        _ = task.ContinueWith(t =>
        {
            var ex = t.Exception.Flatten();
            HasErrorMessageToDisplay(ex.ToString(), message, failureEpoch);
        },
        CancellationToken.None,
        TaskContinuationOptions.NotOnRanToCompletion |
        TaskContinuationOptions.NotOnCanceled |
        TaskContinuationOptions.ExecuteSynchronously,
        TaskScheduler.Default);

        throw new TimeoutException(message);
    }

    /// <summary>
    /// Reports a connector failure only when <paramref name="failureEpoch"/> matches the latest
    /// <see cref="SendingReference"/> or when <paramref name="failureEpoch"/> is omitted.
    /// </summary>
    internal void HasErrorMessageToDisplay(string message, string name, int? failureEpoch)
    {
        // Logged in every case, before the shutdown check and the epoch check.
        DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281015791) + message, null, StringResolver.GetString(-281015681), false);

        // When no epoch is given, the current value is read here, so the check inside the
        // dispatcher passes unless another increment happens in between.
        int expected = failureEpoch ?? Volatile.Read(ref SendingReference);

        Dispatcher dispatcher = Application.Current?.Dispatcher;

        // During or after application shutdown, the failure is only logged and no event is raised.
        if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
        {
            return;
        }

        try
        {
            // Invoke runs synchronously on the UI thread, so handlers can touch UI objects; the
            // epoch is compared there, at the moment of raising.
            dispatcher.Invoke(() =>
            {
                if (expected == Volatile.Read(ref SendingReference))
                {
                    FailureReported?.Invoke(message, name);
                }
            });
        }
        catch (OperationCanceledException ex) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
        {
            DiagnosticLogger.WriteErrorLog(ex.ToString(), null, StringResolver.GetString(-281015681), false);
        }
        catch (InvalidOperationException ex) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
        {
            DiagnosticLogger.WriteErrorLog(ex.ToString(), null, StringResolver.GetString(-281015681), false);
        }
    }

    /// <summary>
    /// Opens a real-time listener on this congregation's request documents that are newer than the
    /// stored incoming-request mark. The snapshot itself is ignored: each change triggers
    /// LoadSpeakerRequestsAsync, which queries again from the current mark. Returns the listener,
    /// or null after logging and reporting when the database is not open or Listen throws.
    /// </summary>
    public FirestoreChangeListener? StartListener()
    {
        // Captured once, so callback failures after a later StopListenerAsync or reconnect are
        // only logged. Example: the listener starts at epoch 3, a stop raises it to 4, then a
        // callback fails, and nothing is shown.
        int failureEpoch = Volatile.Read(ref SendingReference);
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            firestoreRequestsListener = firestoreDB
                .Collection(StringResolver.GetString(-280908467))
                .Document(_app.Congregation.ID)
                .Collection(StringResolver.GetString(-280891624))
                .WhereGreaterThan(StringResolver.GetString(-280917699), _app.DataTimestamps.PublicSpeakerSharingIncomingRequestsTimestamp)
                .Listen(async (querySnapshot, cancellationToken) =>
                {
                    try
                    {
                        // ConfigureAwait(false) keeps the continuation off the UI context. Error
                        // results and exceptions both reach HasErrorMessageToDisplay, with no
                        // name.
                        var result = await LoadSpeakerRequestsAsync(false, null, null).ConfigureAwait(false);

                        if (result.Item1 == SharingRequestStates.Error)
                        {
                            HasErrorMessageToDisplay(result.Item2, null, failureEpoch);
                        }
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLogHelper.Write(
                            DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281011888),
                            () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

                        HasErrorMessageToDisplay(ex.ToString(), null, failureEpoch);
                    }
                }, default(CancellationToken));

            return firestoreRequestsListener;
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281011888),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            HasErrorMessageToDisplay(ex.ToString(), null, failureEpoch);
        }

        return null;
    }

    /// <summary>
    /// Stops the current listener and waits for it to finish. Returns true when there is no
    /// listener or the stop completes, and false after reporting an error. Incrementing the epoch
    /// first means failures captured earlier by listeners or timeouts are no longer shown.
    /// </summary>
    public async Task<bool> StopListenerAsync()
    {
        Interlocked.Increment(ref SendingReference);

        await _bw_lock.WaitAsync();

        FirestoreChangeListener? firestoreListener = firestoreRequestsListener;

        try
        {
            if (firestoreListener != null)
            {
                // A retry after a stop that did not finish awaits the stored listener task instead
                // of stopping again. A first attempt stops the listener unless its task has
                // already ended.
                if (!_listenerTasks.TryGetValue(firestoreListener, out Task stopTask))
                {
                    _listenerTasks[firestoreListener] = firestoreListener.ListenerTask;
                    stopTask = firestoreListener.ListenerTask.IsCompleted ? firestoreListener.ListenerTask : firestoreListener.StopAsync(default(CancellationToken));
                }

                await stopTask.ConfigureAwait(false);
            }

            return true;
        }
        catch (Exception e)
        {
            HasErrorMessageToDisplay(e.ToString(), null, null);
            return false;
        }
        finally
        {
            // The entry and the field are cleared only once the listener task has finished. The
            // field is cleared only if StartListener has not replaced it meanwhile; an unfinished
            // listener stays recorded for a later retry.
            if (firestoreListener != null && firestoreListener.ListenerTask.IsCompleted)
            {
                _listenerTasks.Remove(firestoreListener);

                if (firestoreRequestsListener == firestoreListener)
                {
                    firestoreRequestsListener = null;
                }
            }

            // Released in finally, so a failed stop does not block later calls.
            _bw_lock.Release();
        }
    }

    /// <summary>
    /// Unshares local congregations of circuitID that are marked shared: those absent from the
    /// list, or all of them when status is NotApproved. With NotApproved a heading line is always
    /// added, so the log is written even if no congregation changed. Example: two shared
    /// congregations, an empty list and NotApproved give both Shared = false and a log with the
    /// heading plus two lines.
    /// </summary>
    private void ClearSharedCongregations(string circuitID, List<PublicSpeakerCongregation> list, CircuitSharedCongregationStatuses status)
    {
        string text = string.Empty;

        if (status == CircuitSharedCongregationStatuses.NotApproved)
        {
            text = _app.ProgramUI.PublicSpeakerSharingNotApproved + StringResolver.GetString(-281004622) + _app.GetCircuitName(circuitID) + StringResolver.GetString(-280910316) + circuitID + StringResolver.GetString(-280914433) + Environment.NewLine;
        }

        foreach (var congregation in _app.PublicSpeakerCongregationsList.Where(a => a.CircuitID == circuitID && a.Shared))
        {
            // With any other status, a congregation stays shared only if the list has one with the
            // same ID.
            if (!list.Any(a => a.ID == congregation.ID) || status == CircuitSharedCongregationStatuses.NotApproved)
            {
                congregation.Shared = false;

                text += StringResolver.GetString(-280916328) + _app.ProgramUI.Congregation + StringResolver.GetString(-280913476) + congregation.Name + StringResolver.GetString(-280916585) + congregation.ID + StringResolver.GetString(-281004660) + _app.ProgramUI.PublicSpeakerSharingCongregationNoLongerShared + Environment.NewLine;
            }
        }

        if (!string.IsNullOrWhiteSpace(text))
        {
            // The date, time, sync heading and version marker are put in front only when there is
            // text to log; with nothing to log, no entry is written.
            text = DateTime.Now.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476) + DateTime.Now.ToString(StringResolver.GetString(-281016724), CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476) + _app.ProgramUI.SyncCongregations.ToUpper() + _programSyncConnector + Environment.NewLine + text + Environment.NewLine;

            LogEntry2 log = new LogEntry2();
            log.Date = DateTime.Now;
            log.LogText = text;

            _app.FileWriter.WritePublicSpeakerSharingCongregationsAndSpeakersLog(log);
        }
    }

    /// <summary>
    /// Publishes this congregation's data to an approved circuit with two merge writes to the same
    /// document: first the header, then the full congregation and its away speakers. A null circuit
    /// means the current circuit from ApplyCircuitSharingStatusAsync. An unknown or not-approved
    /// circuit returns Connected with nothing written, and a failed header write stops before the
    /// second write.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> SubmitCircuitAsync(Circuit circuit, bool isNew)
    {
        if (circuit == null)
        {
            circuit = _app.CircuitsList.FirstOrDefault(IsCurrentCircuit);
        }

        if (circuit == null || circuit.Status != CircuitSharedCongregationStatuses.Approved)
        {
            return (SharingRequestStates.Connected, string.Empty);
        }

        // isRequested and isApproved are both false, so no state field is written and the merge
        // keeps whatever state the document already holds.
        var sharedResult = await SetCircuitSharedAsync(circuit.ID, false, false, isNew);

        if (sharedResult.Item1 == SharingRequestStates.Error)
        {
            return sharedResult;
        }

        return await SaveCongregationAsync(circuit.ID, isNew);
    }

    /// <summary>
    /// The timed send of this congregation's public speaker sharing data: the current circuit's document.
    /// </summary>
    public Task<(SharingRequestStates status, string error)> SendPublicSpeakerSharingDataAsync() => SubmitCircuitAsync(null, false);

    /// <summary>
    /// This congregation's document in a circuit: one per congregation, under the circuit.
    /// </summary>
    private DocumentReference CircuitCongregationDocument(string circuitID) =>
        firestoreDB.Collection("circuits").Document(circuitID).Collection("congregations").Document(_app.Congregation.ID);

    /// <summary>
    /// Writes this congregation's header in the circuit (name, contact blocks and the request or approval state),
    /// encrypted with the circuit's key.
    /// </summary>
    private async Task<(SharingRequestStates status, string error)> SetCircuitSharedAsync(string circuitID, bool isRequested, bool isApproved, bool isNew)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            var document = BuildCongregationDocument(circuitID, isRequested, isApproved);
            // A circuit with no stored key encrypts with an empty key, which DecryptSharedField's
            // fallback password also matches.
            _payloadEncryptionPasswords.TryGetValue(circuitID, out string sharedKey);
            EncryptCongregationDocument(document, sharedKey ?? string.Empty, _programSyncConnector, isNew);

            // MergeAll updates only the fields present, so fields from other writes, such as the
            // congregation data, are kept. The write is bounded by the sharing timeout.
            await AwaitWithTimeoutAsync(CircuitCongregationDocument(circuitID).SetAsync(document, SetOptions.MergeAll), nameof(SetCircuitSharedAsync));

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(SetCircuitSharedAsync), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Adds this congregation's shared details and its away speakers to its document in the circuit, both encrypted
    /// with the circuit's key.
    /// </summary>
    private async Task<(SharingRequestStates status, string error)> SaveCongregationAsync(string circuitID, bool isNew)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            _payloadEncryptionPasswords.TryGetValue(circuitID, out string sharedKey);

            // Both payloads are compressed and encrypted with the circuit key and this
            // congregation's ID, so readers need the same key; an empty serialization is stored as
            // an empty string. The marker and timestamp are stored as plain values.
            var document = new Dictionary<string, object>
            {
                { StringResolver.GetString(-280969035), EncryptSharedField(JsonConvert.SerializeObject(HelperMethods.CreatePublicSpeakerCongregation(_app)), sharedKey ?? string.Empty, _app.Congregation.ID) },
                { StringResolver.GetString(-281014815), EncryptSharedField(SerializeAwaySpeakers(), sharedKey ?? string.Empty, _app.Congregation.ID) },
                { StringResolver.GetString(-281015928), _programSyncConnector },
                { StringResolver.GetString(-280917699), HelperMethods.GetTimestampUtcNow }
            };

            await AwaitWithTimeoutAsync(CircuitCongregationDocument(circuitID).SetAsync(document, SetOptions.MergeAll), nameof(SaveCongregationAsync));

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(SaveCongregationAsync), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Reads the request documents addressed to this congregation that are newer than sinceTimestamp (by default the
    /// last processed incoming request), merges them into the local requests and moves that mark on. Requests this
    /// congregation sent itself are skipped unless includeOwnRequests is set; a circuit ID limits them to that circuit.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> LoadSpeakerRequestsAsync(bool includeOwnRequests, string? circuitID, long? sinceTimestamp)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            string timestampKey = StringResolver.GetString(-280917699);
            // latest rises to the highest timestamp over every returned document, including those
            // filtered out below, so later calls that use the stored mark do not read them again.
            // Example: with a mark of 100 and documents at 120 and 150, the mark becomes 150.
            long latest = sinceTimestamp ?? _app.DataTimestamps.PublicSpeakerSharingIncomingRequestsTimestamp;

            // The query is bounded by AwaitWithTimeoutAsync, so a hung read surfaces as a
            // TimeoutException caught below.
            QuerySnapshot snapshot = await AwaitWithTimeoutAsync(firestoreDB
                .Collection(StringResolver.GetString(-280908467))
                .Document(_app.Congregation.ID)
                .Collection(StringResolver.GetString(-280891624))
                .WhereGreaterThan(timestampKey, latest)
                .GetSnapshotAsync(), nameof(LoadSpeakerRequestsAsync));

            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                // The request JSON is decrypted with this congregation's own ID as the key, and a
                // failed decryption yields DecryptPlainField's fallback text.
                PublicSpeakerRequest request = JsonConvert.DeserializeObject<PublicSpeakerRequest>(DecryptPlainField(document.GetValue<string>(StringResolver.GetString(-281005859)), _app.Congregation.ID));
                latest = Math.Max(latest, document.GetValue<long>(timestampKey));

                // A null request is skipped; with no circuit ID, requests from every circuit are
                // kept.
                if (request != null && (includeOwnRequests || IsIncomingRequest(request)) && (circuitID == null || request.CircuitID == circuitID))
                {
                    _app.AddUpdatePublicSpeakerRequest(request, true);
                }
            }

            // Stored even when no document came back, in which case the value is unchanged.
            _app.DataTimestamps.PublicSpeakerSharingIncomingRequestsTimestamp = latest;

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(LoadSpeakerRequestsAsync), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Builds the plain header map for SetCircuitSharedAsync from a fresh snapshot of this
    /// congregation. Each contact block holds the name, phone and email on separate lines, with a
    /// second email appended only when present. The state field is 2 when approved, otherwise 1
    /// when requested, and absent when neither, so a merge leaves the stored state alone. The type
    /// is Primary for the congregation's own schedule circuit and Guest otherwise.
    /// </summary>
    private Dictionary<string, object> BuildCongregationDocument(string circuitID, bool isRequested, bool isApproved)
    {
        PublicSpeakerCongregation congregation = HelperMethods.CreatePublicSpeakerCongregation(_app);

        string COBEInfo = congregation.COBEFirstName + StringResolver.GetString(-280913476) + congregation.COBELastName + Environment.NewLine + congregation.COBEPhone + Environment.NewLine + congregation.COBEEmail;

        if (!string.IsNullOrWhiteSpace(congregation.COBEEmail2))
        {
            COBEInfo = COBEInfo + Environment.NewLine + congregation.COBEEmail2;
        }

        string PTCInfo = congregation.PTCFirstName + StringResolver.GetString(-280913476) + congregation.PTCLastName + Environment.NewLine + congregation.PTCPhone + Environment.NewLine + congregation.PTCEmail;

        if (!string.IsNullOrWhiteSpace(congregation.PTCEmail2))
        {
            PTCInfo = PTCInfo + Environment.NewLine + congregation.PTCEmail2;
        }

        CircuitSharedTypes type = CircuitSharedTypes.Guest;

        if (circuitID == _app.CongregationSchedule.CircuitID)
        {
            type = CircuitSharedTypes.Primary;
        }

        var document = new Dictionary<string, object>
        {
            { StringResolver.GetString(-281010919), congregation.ID },
            { StringResolver.GetString(-280940588), congregation.Name },
            { StringResolver.GetString(-281017714), congregation.CircuitID },
            { StringResolver.GetString(-281017698), congregation.CircuitName },
            { StringResolver.GetString(-281017624), COBEInfo },
            { StringResolver.GetString(-281017608), PTCInfo },
            { StringResolver.GetString(-281017655), congregation.PTCEmail },
            { StringResolver.GetString(-280965621), (int)type }
        };

        if (isApproved)
        {
            document.Add(StringResolver.GetString(-280941415), 2);
        }
        else if (isRequested)
        {
            document.Add(StringResolver.GetString(-280941415), 1);
        }

        return document;
    }

    /// <summary>
    /// Encrypts the header in place and adds the write metadata. The name and email fields use the
    /// plain-field scheme keyed only by this congregation's ID, while the two contact blocks also
    /// need the circuit key. It must run once on a fresh map, because the keys it adds with Add
    /// would throw on a second call. The created time is added only for new documents, so later
    /// merges keep the original one; the expiry is now plus the configured number of days, in UTC.
    /// </summary>
    private void EncryptCongregationDocument(Dictionary<string, object> document, string sharedKey, string marker, bool isNew)
    {
        string nameKey = StringResolver.GetString(-280940588);
        string COBEKey = StringResolver.GetString(-281017624);
        string PTCKey = StringResolver.GetString(-281017608);
        string emailKey = StringResolver.GetString(-281017655);

        document[nameKey] = EncryptPlainField(document[nameKey].ToString(), _app.Congregation.ID);
        document[COBEKey] = EncryptSharedField(document[COBEKey].ToString(), sharedKey, _app.Congregation.ID);
        document[PTCKey] = EncryptSharedField(document[PTCKey].ToString(), sharedKey, _app.Congregation.ID);
        document[emailKey] = EncryptPlainField(document[emailKey].ToString(), _app.Congregation.ID);

        if (isNew)
        {
            document.Add(StringResolver.GetString(-280968772), DateTime.Now.ToUniversalTime());
        }

        document.Add(StringResolver.GetString(-281015928), marker);
        document.Add(StringResolver.GetString(-280917699), HelperMethods.GetTimestampUtcNow);
        document.Add(StringResolver.GetString(-280918197), DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_SHARING_CONGREGATION).ToUniversalTime());
    }

    /// <summary>
    /// Serializes copies of the away speakers that hold only the shared fields.
    /// UseForPublicTalksAway is set to true, and each copy includes the away periods ending after
    /// now and the dates of public talk assignments after now.
    /// </summary>
    private string SerializeAwaySpeakers()
    {
        List<Person> speakers = new List<Person>();

        foreach (Person speaker in _app.AwayPublicSpeakersList)
        {
            Person copy = new Person
            {
                CongregationID = speaker.CongregationID,
                ID = speaker.ID,
                FirstName = speaker.FirstName,
                LastName = speaker.LastName,
                Email = speaker.Email,
                PhoneHome = speaker.PhoneHome,
                PhoneMobile = speaker.PhoneMobile,
                Privilege = speaker.Privilege,
                PublicNotes = speaker.PublicNotes,
                UseForPublicTalksAway = true,
                PublicTalksCanGive = speaker.PublicTalksCanGive,
                AwayFrequencyPeriod = speaker.AwayFrequencyPeriod,
                AwayFrequencyType = speaker.AwayFrequencyType,
                AwayPeriods = _app.AwayPeriodsList.Where(a => speaker.MatchesPersonIDOrID(a.PersonID) && a.ToDate > DateTime.Now).ToList(),
                FuturePublicTalks = _app.AssignmentsList
                    .Where(a => speaker.MatchesPersonIDOrID(a.UserID) && HelperMethods.IsPublicTalkAssignment(a.Type) && a.Date > DateTime.Now)
                    .Select(a => a.Date)
                    .ToList()
            };

            speakers.Add(copy);
        }

        // Ignoring default values leaves unset properties out of the JSON; a reader gets the
        // type's defaults for them.
        return JsonConvert.SerializeObject(speakers, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });
    }

    /// <summary>
    /// Merges a congregation received from the circuit, with its speakers, into the local data and
    /// returns a log line for each change. It marks the congregation shared, resolves or creates
    /// its circuit, and folds in a local congregation that has the same name under another ID. It
    /// then updates or adds the congregation and updates, adds or removes its speakers.
    /// </summary>
    private string ApplySharedCongregation(PublicSpeakerCongregation congregation, List<Person> speakers)
    {
        string text = string.Empty;

        congregation.Shared = true;

        string circuitID = congregation.CircuitID;

        // A circuit matches by ID, or by trimmed, case-insensitive name when a name was received.
        // A match supplies the local circuit ID. Without a match, a named circuit is saved under
        // the received ID, and circuitID stays the received one.
        Circuit circuit = _app.CircuitsList.FirstOrDefault(a => a.ID == congregation.CircuitID || !string.IsNullOrWhiteSpace(congregation.CircuitName) && a.Name.Trim().ToLower() == congregation.CircuitName.Trim().ToLower());

        if (circuit != null)
        {
            circuitID = circuit.ID;
        }
        else if (!string.IsNullOrWhiteSpace(congregation.CircuitName))
        {
            _app.SaveCircuit(new Circuit { ID = congregation.CircuitID, Name = congregation.CircuitName }, false);
        }

        // A local congregation with a different ID but the same trimmed, case-insensitive name is
        // treated as the same congregation. Its assignments move to the received ID, its speakers
        // are matched by name to the received ones, and it is deleted. Example: local A1 named
        // "North" and received B7 named "north " lead to A1's assignments pointing to B7, then A1
        // is removed.
        PublicSpeakerCongregation duplicate = _app.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID != congregation.ID && a.Name.ToLower().Trim() == congregation.Name.ToLower().Trim());

        if (duplicate != null)
        {
            text += StringResolver.GetString(-280916328) + _app.ProgramUI.Updating + _app.ProgramUI.SPACECHAR + congregation.Name + StringResolver.GetString(-280916585) + congregation.ID + StringResolver.GetString(-281004650) + Environment.NewLine;

            string oldID = duplicate.ID;
            string newID = congregation.ID;

            foreach (Assignment assignment in _app.AssignmentsList.Where(a => a.PublicSpeakerCongregationID == oldID))
            {
                assignment.PublicSpeakerCongregationID = newID;
            }

            foreach (Assignment assignment in _app.AssignmentsList.Where(a => a.OutgoingTalkCongregationID == oldID))
            {
                assignment.OutgoingTalkCongregationID = newID;
            }

            if (speakers != null)
            {
                foreach (Person speaker in speakers)
                {
                    Person existing = _app.PublicSpeakersList.FirstOrDefault(a => a.CongregationID == oldID && a.FirstName.ToLower().Trim() == speaker.FirstName.ToLower().Trim() && a.LastName.ToLower().Trim() == speaker.LastName.ToLower().Trim());

                    if (existing != null)
                    {
                        text += StringResolver.GetString(-281018274) + _app.ProgramUI.Updating + _app.ProgramUI.SPACECHAR + _app.ProgramUI.PublicSpeaker + _app.ProgramUI.SPACECHAR + speaker.FirstName + StringResolver.GetString(-280916585) + speaker.ID.ToString() + StringResolver.GetString(-281004758) + Environment.NewLine;

                        // Runs after the congregation IDs above were rewritten, which is why it
                        // selects assignments by newID. Their user moves to the received speaker's
                        // ID before the old speaker is deleted.
                        foreach (Assignment assignment in _app.AssignmentsList.Where(a => a.PublicSpeakerCongregationID == newID && existing.MatchesPersonIDOrID(a.UserID)))
                        {
                            assignment.UserID = speaker.ID;
                        }

                        _app.DeleteSpeaker(existing.ID);
                    }
                }
            }

            _app.DeleteCongregation(duplicate.ID);
        }

        // An existing congregation has its fields overwritten with the received ones and takes the
        // resolved circuit ID. Otherwise the received object itself gets the resolved circuit ID
        // and is saved.
        PublicSpeakerCongregation existingCongregation = _app.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == congregation.ID);

        if (existingCongregation != null)
        {
            text += StringResolver.GetString(-280916328) + _app.ProgramUI.Updating + _app.ProgramUI.SPACECHAR + congregation.Name + StringResolver.GetString(-280916585) + congregation.ID + StringResolver.GetString(-280914433) + Environment.NewLine;

            existingCongregation.CircuitID = circuitID;
            existingCongregation.CircuitName = congregation.CircuitName;
            existingCongregation.Name = congregation.Name;
            existingCongregation.WeekendMeetingDay = congregation.WeekendMeetingDay;
            existingCongregation.WeekendMeetingTime = congregation.WeekendMeetingTime;
            existingCongregation.WeekendMeetingDayNextYear = congregation.WeekendMeetingDayNextYear;
            existingCongregation.WeekendMeetingTimeNextYear = congregation.WeekendMeetingTimeNextYear;
            existingCongregation.KingdomHallAddress = congregation.KingdomHallAddress;
            existingCongregation.COBEFirstName = congregation.COBEFirstName;
            existingCongregation.COBELastName = congregation.COBELastName;
            existingCongregation.COBEEmail = congregation.COBEEmail;
            existingCongregation.COBEEmail2 = congregation.COBEEmail2;
            existingCongregation.COBEPhone = congregation.COBEPhone;
            existingCongregation.PTCFirstName = congregation.PTCFirstName;
            existingCongregation.PTCLastName = congregation.PTCLastName;
            existingCongregation.PTCEmail = congregation.PTCEmail;
            existingCongregation.PTCEmail2 = congregation.PTCEmail2;
            existingCongregation.PTCPhone = congregation.PTCPhone;
            existingCongregation.Notes = congregation.Notes;
            existingCongregation.Events = congregation.Events;
            existingCongregation.MaximumAwaySpeakersPerWeek = congregation.MaximumAwaySpeakersPerWeek;
            existingCongregation.Shared = true;
            existingCongregation.SyncCircuitID = congregation.SyncCircuitID;
        }
        else
        {
            text += StringResolver.GetString(-280916328) + _app.ProgramUI.NewCongregation + _app.ProgramUI.SPACECHAR + congregation.Name + StringResolver.GetString(-280916585) + congregation.ID + StringResolver.GetString(-280914433) + Environment.NewLine;

            congregation.CircuitID = circuitID;

            _app.SaveCongregation(congregation, false);
        }

        if (speakers != null)
        {
            foreach (Person speaker in speakers)
            {
                // Speakers match within the congregation by ID, through MatchesPersonIDOrID.
                Person existing = _app.PublicSpeakersList.FirstOrDefault(a => a.CongregationID == congregation.ID && a.MatchesPersonIDOrID(speaker.ID));

                if (existing != null)
                {
                    text += StringResolver.GetString(-281018274) + _app.ProgramUI.Updating + _app.ProgramUI.SPACECHAR + _app.ProgramUI.PublicSpeaker + _app.ProgramUI.SPACECHAR + speaker.FirstName + StringResolver.GetString(-280916585) + speaker.ID.ToString() + StringResolver.GetString(-280914433) + Environment.NewLine;

                    existing.FirstName = speaker.FirstName;
                    existing.LastName = speaker.LastName;
                    existing.Email = speaker.Email;
                    existing.PhoneHome = speaker.PhoneHome;
                    existing.PhoneMobile = speaker.PhoneMobile;
                    existing.Privilege = speaker.Privilege;
                    existing.PublicNotes = speaker.PublicNotes;
                    existing.PublicTalksCanGive = speaker.PublicTalksCanGive;
                    existing.AwayFrequencyPeriod = speaker.AwayFrequencyPeriod;
                    existing.AwayFrequencyType = speaker.AwayFrequencyType;

                    // Lists are replaced only when their counts differ, or when both are non-empty
                    // and the last entries differ.
                    if (existing.AwayPeriods.Count != speaker.AwayPeriods.Count ||
                        existing.AwayPeriods.Count > 0 && speaker.AwayPeriods.Count > 0 && existing.AwayPeriods.Last().ToDate != speaker.AwayPeriods.Last().ToDate)
                    {
                        existing.AwayPeriods = speaker.AwayPeriods;
                    }

                    if (existing.FuturePublicTalks.Count != speaker.FuturePublicTalks.Count ||
                        existing.FuturePublicTalks.Count > 0 && speaker.FuturePublicTalks.Count > 0 && existing.FuturePublicTalks.Last() != speaker.FuturePublicTalks.Last())
                    {
                        existing.FuturePublicTalks = speaker.FuturePublicTalks;
                    }
                }
                else
                {
                    text += StringResolver.GetString(-281018274) + _app.ProgramUI.NewText + _app.ProgramUI.SPACECHAR + _app.ProgramUI.PublicSpeaker + _app.ProgramUI.SPACECHAR + speaker.FirstName + StringResolver.GetString(-280916585) + speaker.ID.ToString() + StringResolver.GetString(-280914433) + Environment.NewLine;

                    _app.SavePublicSpeaker(speaker, false);
                }
            }

            // Removal runs only for a non-empty received list, so an empty list leaves the
            // congregation's local speakers in place. ToList copies the matches before any
            // DeleteSpeaker call.
            if (speakers.Count > 0)
            {
                foreach (Person person in _app.PublicSpeakersList.Where(a => a.CongregationID == congregation.ID).ToList())
                {
                    if (!speakers.Any(a => a.MatchesPersonIDOrID(person.ID)))
                    {
                        text += StringResolver.GetString(-281018274) + _app.ProgramUI.Remove + _app.ProgramUI.SPACECHAR + _app.ProgramUI.PublicSpeaker + _app.ProgramUI.SPACECHAR + person.FirstName + StringResolver.GetString(-280916585) + person.ID.ToString() + StringResolver.GetString(-280914433) + Environment.NewLine;

                        _app.DeleteSpeaker(person.ID);
                    }
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Posts an encrypted operation-2 payload naming the shared congregation, the circuit and this
    /// congregation to the update endpoint, authorized with the signed-in user's token. It succeeds
    /// only when the reply has the success result and no error message, and userCredential must
    /// have been set by an earlier connect. Failures go to both the diagnostic log and the error
    /// log, then return Error with retry text, the endpoint and the exception.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> NotifyCongregationUpdatedAsync(string sharedCongregationPublicAddress, PublicSpeakerCongregation publicSpeakerCongregation, string circuitID)
    {
        string url = string.Empty;

        try
        {
            // postData is the encrypted string from BuildRequestPayload, sent wrapped in
            // RequestTokenHolder as the JSON body.
            var postData = BuildRequestPayload(sharedCongregationPublicAddress, 2, publicSpeakerCongregation.ID, publicSpeakerCongregation.Name, circuitID, _app.Congregation.Name);

            url = _app.Config.bjkl;

            var response = await url
                .WithHeader(StringResolver.GetString(-280918477), StringResolver.GetString(-280918516))
                .WithOAuthBearerToken(userCredential.FirebaseToken)
                .WithTimeout(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS))
                .PostJsonAsync(new RequestTokenHolder<string>(postData));

            AuthResponse? result = null;

            result = await response.GetJsonAsync<AuthResponse>();

            // A reply that cannot be parsed, a non-success result or any error message is turned
            // into an exception carrying the URL, HTTP status, result and error.
            if (result == null || result.result != StringResolver.GetString(-280919970) || !string.IsNullOrWhiteSpace(result.errorMessage))
            {
                throw new InvalidOperationException(StringResolver.GetString(-281011974) + url +
                   StringResolver.GetString(-280999581) + response.StatusCode.ToString() +
                   StringResolver.GetString(-281012192) + result?.result +
                   StringResolver.GetString(-281012173) + result?.errorMessage);
            }

            // DO NOT DELETE THIS. Leave time for response caching
            await Task.Delay(5000);

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281012216),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281012160) + Environment.NewLine + ex.ToString(), null, StringResolver.GetString(-281011277), false);

            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + StringResolver.GetString(-281011974) + _app.Config.bjkl + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Same request as NotifyCongregationUpdatedAsync, using operation 3 and its own log texts,
    /// including the pause after a successful reply.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> SubmitCongregationUpdateAsync(string sharedCongregationPublicAddress, PublicSpeakerCongregation publicSpeakerCongregation, string circuitID)
    {
        string url = string.Empty;

        try
        {
            var postData = BuildRequestPayload(sharedCongregationPublicAddress, 3, publicSpeakerCongregation.ID, publicSpeakerCongregation.Name, circuitID, _app.Congregation.Name);

            url = _app.Config.bjkl;

            var response = await url
                .WithHeader(StringResolver.GetString(-280918477), StringResolver.GetString(-280918516))
                .WithOAuthBearerToken(userCredential.FirebaseToken)
                .WithTimeout(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS))
                .PostJsonAsync(new RequestTokenHolder<string>(postData));

            AuthResponse? result = null;

            result = await response.GetJsonAsync<AuthResponse>();

            if (result == null || result.result != StringResolver.GetString(-280919970) || !string.IsNullOrWhiteSpace(result.errorMessage))
            {
                throw new InvalidOperationException(StringResolver.GetString(-281017334) + url +
                   StringResolver.GetString(-280999581) + response.StatusCode.ToString() +
                   StringResolver.GetString(-281012192) + result?.result +
                   StringResolver.GetString(-281012173) + result?.errorMessage);
            }

            // DO NOT DELETE THIS. Leave time for response caching
            await Task.Delay(5000);

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-281017225),
                () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281016414) + Environment.NewLine + ex.ToString(), null, StringResolver.GetString(-281016432), false);

            return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + StringResolver.GetString(-281017334) + _app.Config.bjkl + Environment.NewLine + ex.ToString());
        }
    }

    /// <summary>
    /// Returns display text for another congregation's two contact blocks, decrypted with the
    /// stored key for circuitID, or an empty key if none is stored. A block that was never received
    /// shows the no-data text, and one that fails to decrypt shows the value DecryptSharedField
    /// returns on failure. Decryption runs on the thread pool, and trailing CR and LF are trimmed,
    /// so "Name\r\n555\r\n" becomes "Name\r\n555".
    /// </summary>
    public async Task<(string COBEInfo, string PTCInfo)> BuildCongregationInfoAsync(string circuitID, PublicSpeakerCongregation publicSpeakerCongregation)
    {
        string COBEInfo = string.Empty, PTCInfo = string.Empty;

        string decryptionPassword = string.Empty;

        if (_payloadEncryptionPasswords.ContainsKey(circuitID))
        {
            decryptionPassword = _payloadEncryptionPasswords[circuitID];
        }

        if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.EncryptedCOBEInformation))
        {
            await Task.Run(() => COBEInfo = _app.PublicSpeakerSharingConnector.DecryptSharedField(publicSpeakerCongregation.EncryptedCOBEInformation, decryptionPassword, publicSpeakerCongregation.ID));
        }
        else
        {
            COBEInfo = _app.ProgramUI.PublicSpeakerSharingNoDataAvailable;
        }

        if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.EncryptedPTCInformation))
        {
            await Task.Run(() => PTCInfo = _app.PublicSpeakerSharingConnector.DecryptSharedField(publicSpeakerCongregation.EncryptedPTCInformation, decryptionPassword, publicSpeakerCongregation.ID));
        }
        else
        {
            PTCInfo = _app.ProgramUI.PublicSpeakerSharingNoDataAvailable;
        }

        COBEInfo = COBEInfo.TrimEnd(new[] { '\r', '\n' });
        PTCInfo = PTCInfo.TrimEnd(new[] { '\r', '\n' });

        return (COBEInfo, PTCInfo);
    }

    /// <summary>
    /// Joins the six values, each followed by TOKEN_DELIMITER including the last, then encrypts the
    /// string with the configured secret. Example with the delimiter written as D: address D 2 D
    /// congregation ID D name D circuit ID D requester name D.
    /// </summary>
    private string BuildRequestPayload(string sharingAddress, int operation, string congregationID, string congregationName, string circuitID, string requesterCongregationName)
    {
        string result = sharingAddress + ProgramConstants.TOKEN_DELIMITER;

        result += operation.ToString() + ProgramConstants.TOKEN_DELIMITER;

        result += congregationID + ProgramConstants.TOKEN_DELIMITER;

        result += congregationName + ProgramConstants.TOKEN_DELIMITER;

        result += circuitID + ProgramConstants.TOKEN_DELIMITER;

        result += requesterCongregationName + ProgramConstants.TOKEN_DELIMITER;

        return EncryptionHelper.EncryptV2Argon2idGcm(result, _app.Config.bjkm, StringResolver.GetString(-281004728));
    }

    /// <summary>
    /// Empty or whitespace data becomes an empty string without encryption. Otherwise the text is
    /// gzip-compressed, then encrypted with the password secret + sharedKey + congregationID, so
    /// DecryptSharedField needs the same three parts and decompresses after decrypting.
    /// </summary>
    private string EncryptSharedField(string data, string sharedKey, string congregationID)
    {
        if (string.IsNullOrWhiteSpace(data))
        {
            return string.Empty;
        }

        var compressed = GzipStringCodec.Compress(data);

        string encrypted = EncryptionHelper.EncryptV2Argon2idGcm(
            compressed,
            _app.Config.bjkm + sharedKey + congregationID,
            StringResolver.GetString(-281004728));

        return encrypted;
    }

    /// <summary>
    /// Tries the password with the circuit key first, then the secret plus congregationID alone,
    /// which reads data written while no key was stored. If both attempts fail, or decryption or
    /// decompression throws, it logs the congregation ID and returns UNABLE_TO_DECRYPT instead of
    /// throwing.
    /// </summary>
    public string DecryptSharedField(string encrypted, string sharedKey, string congregationID)
    {
        try
        {
            var password = _app.Config.bjkm + sharedKey + congregationID;

            EncryptionHelper.CryptoResult result = EncryptionHelper.DecryptArgon2idAES256_Auto(
                encrypted,
                password,
                StringResolver.GetString(-281004728));

            if (!result.IsSuccess())
            {
                password = _app.Config.bjkm + congregationID;

                result = EncryptionHelper.DecryptArgon2idAES256_Auto(
                    encrypted,
                    password,
                    StringResolver.GetString(-281004728));

                if (!result.IsSuccess())
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281004883) + congregationID + StringResolver.GetString(-281004904) + result.GetError(), null, StringResolver.GetString(-281004848), false);
                    return ProgramConstants.UNABLE_TO_DECRYPT;
                }
            }

            return GzipStringCodec.Decompress(result.Value);
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281004883) + congregationID + StringResolver.GetString(-280916088) + ex?.ToString(), null, StringResolver.GetString(-281004848), false);

            return ProgramConstants.UNABLE_TO_DECRYPT;
        }
    }

    /// <summary>
    /// No circuit key is involved: the password is the first 16 hex characters of the SHA-256 of
    /// the secret plus key, so any holder of the secret and the ID can decrypt. Empty input stays
    /// empty, and unlike shared fields the data is not compressed.
    /// </summary>
    private string EncryptPlainField(string data, string key)
    {
        if (string.IsNullOrWhiteSpace(data))
        {
            return string.Empty;
        }

        var password = EncryptionHelper.Sha256Hex(_app.Config.bjkm + key).Substring(0, 16);

        return EncryptionHelper.EncryptV2Argon2idGcm(data, password, StringResolver.GetString(-281004728));
    }

    /// <summary>
    /// Uses the same password derivation as EncryptPlainField. On failure or exception it logs the
    /// key and returns a resolved fallback string.
    /// </summary>
    public string DecryptPlainField(string encrypted, string key)
    {
        try
        {
            var password = EncryptionHelper.Sha256Hex(_app.Config.bjkm + key).Substring(0, 16);

            EncryptionHelper.CryptoResult result = EncryptionHelper.DecryptArgon2idAES256_Auto(encrypted, password, StringResolver.GetString(-281004728));

            if (!result.IsSuccess())
            {
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281005016) + key + StringResolver.GetString(-280916088) + result.GetError(), null, StringResolver.GetString(-281005030), false);
                return StringResolver.GetString(-280993009);
            }

            return result.Value;
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-281005016) + key + StringResolver.GetString(-280916088) + ex?.ToString(), null, StringResolver.GetString(-281005030), false);

            return StringResolver.GetString(-280993009);
        }
    }

    /// <summary>
    /// Shows the exception in a modal crash window owned by the main window. The text is prefixed
    /// with the line number of the last frame in the exception's stack trace, which is 0 when no
    /// line information is available. Dispatcher.Invoke lets it be called from any thread.
    /// </summary>
    private void ShowExceptionDialog(Exception exception)
    {
        StackTrace stackTrace = new StackTrace(exception, true);

        int lineNumber = stackTrace.GetFrame(stackTrace.FrameCount - 1).GetFileLineNumber();

        Application.Current.Dispatcher.Invoke(() =>
        {
            new NWS_Desktop.Views.OtherViews.CustomErrorCrashView(StringResolver.GetString(-281012075) + lineNumber.ToString() + Environment.NewLine + exception.ToString())
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        });
    }

    /// <summary>
    /// Refreshes an expired token before each gRPC call. The existing metadata is cleared, so only
    /// the bearer header is sent. userCredential must already be set.
    /// </summary>
    /// <summary>
    /// Signs in with the token the sharing function returned and opens the database, whose calls
    /// carry the signed-in user's token through AddAuthorizationHeaderAsync.
    /// </summary>
    private async Task<FirestoreDb> ConnectFirebaseAsync(string token, string firebaseApiKey, string firebaseProjectId)
    {
        userCredential = await new FirebaseAuthProvider(new FirebaseConfig(firebaseApiKey)).SignInWithCustomTokenAsync(token);
        // userCredential is assigned first because the interceptor reads it on every call. The SSL
        // channel credentials are combined with per-call credentials, so each gRPC request gets
        // its bearer header at send time.
        ChannelCredentials channelCredentials = ChannelCredentials.Create(new SslCredentials(), CallCredentials.FromInterceptor(AddAuthorizationHeaderAsync));
        return FirestoreDb.Create(firebaseProjectId, new Google.Cloud.Firestore.V1.FirestoreClientBuilder { ChannelCredentials = channelCredentials }.Build());
    }

    private async Task AddAuthorizationHeaderAsync(AuthInterceptorContext context, Metadata metadata)
    {
        if (userCredential.IsExpired())
        {
            userCredential = await userCredential.GetFreshAuthAsync();
        }

        // With an empty token, the metadata is left as it was.
        if (!string.IsNullOrEmpty(userCredential.FirebaseToken))
        {
            metadata.Clear();
            metadata.Add(StringResolver.GetString(-280913260), StringResolver.GetString(-280913184) + userCredential.FirebaseToken);
        }
    }

    /// <summary>
    /// True for documents whose ID differs from this congregation's ID; a circuit stores one
    /// document per congregation, keyed by congregation ID.
    /// </summary>
    private bool IsOtherCongregationDocument(DocumentSnapshot document)
    {
        return document.Id != _app.Congregation.ID;
    }

    /// <summary>
    /// Selector that SubmitCircuitAsync uses when no circuit is passed.
    /// </summary>
    private bool IsCurrentCircuit(Circuit circuit)
    {
        return circuit.ID == _currentCircuitID;
    }

    /// <summary>
    /// Filter LoadSpeakerRequestsAsync uses to drop requests this congregation sent, unless own
    /// requests are asked for.
    /// </summary>
    private bool IsIncomingRequest(PublicSpeakerRequest request)
    {
        return request.RequesterCongregationID != _app.Congregation.ID;
    }

    /// <summary>
    /// Inverse of IsIncomingRequest: true for requests this congregation sent.
    /// </summary>
    private bool IsOwnRequest(PublicSpeakerRequest request)
    {
        return request.RequesterCongregationID == _app.Congregation.ID;
    }
}
