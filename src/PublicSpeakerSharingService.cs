using Google.Cloud.Firestore;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// The public speaker sharing session of one congregation with the store of one sharing region: the
/// congregation's key and its verification, circuits and memberships, the congregation's shared details and
/// speakers, the speaker requests, and the listeners on the three shared collections. The store knows a
/// congregation only by the SHA-256 hex of its ID.
/// </summary>
public sealed class PublicSpeakerSharingService
{
    private const string CircuitsCollection = "publicSpeakerSharingCircuits", CongregationsCollection = "publicSpeakerSharingCongregations",
        PrivateCollection = "publicSpeakerSharingCongregationData", RequestsCollection = "publicSpeakerSharingRequests",
        RegistrationsCollection = "publicSpeakerSharingRegistrations", VerificationsCollection = "publicSpeakerSharingVerifications";

    private const string Updated = "updated", Congregation = "congregation", CircuitIDs = "circuitIDs", Parties = "parties",
        Data = "data", Dates = "dates", Country = "country", Region = "region", Key = "key", Code = "code", Email = "email";

    // The fields the view model reads from the documents.
    private static readonly string Name = StringResolver.GetString(-280940588), Expiry = StringResolver.GetString(-280918197),
        Deleted = StringResolver.GetString(-280918203), Memberships = StringResolver.GetString(-281004464),
        Status = StringResolver.GetString(-280941415), Type = StringResolver.GetString(-280965621),
        Requester = StringResolver.GetString(-281006030), Requested = StringResolver.GetString(-281006073),
        Request = StringResolver.GetString(-281005859), Response = StringResolver.GetString(-281006050),
        Messages = StringResolver.GetString(-281004515), Stamp = StringResolver.GetString(-280920001),
        CongregationData = StringResolver.GetString(-280969035), Speakers = StringResolver.GetString(-281014815),
        Unavailable = StringResolver.GetString(-280692498);

    private readonly CongregationDataViewModel appContext;
    private readonly FirestoreDb db;
    private readonly string congregationHash;
    private readonly List<FirestoreChangeListener> listeners = new List<FirestoreChangeListener>();
    private bool signedIn;

    public PublicSpeakerSharingService(CongregationDataViewModel appContext, SharingRegion region)
    {
        this.appContext = appContext;
        congregationHash = EncryptionHelper.Sha256Hex(appContext.Congregation.ID);
        db = FirestoreDb.Create("public-speaker-sharing-" + ((int)region).ToString(CultureInfo.InvariantCulture));
    }

    public Action<string, string> FailureReported { get; set; }

    /// <summary>
    /// A session lasts an hour and counts as closed once it is inside the renewal margin, so the view model's
    /// refresh signs in again then.
    /// </summary>
    public bool IsConnected => signedIn && DateTimeOffset.UtcNow < SessionExpiresAt.AddSeconds(-ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS);

    public DateTimeOffset SessionExpiresAt { get; private set; }

    /// <summary>
    /// The circuits in which this congregation's membership was approved when the session last read it.
    /// </summary>
    public List<string> ApprovedCircuitIDs { get; private set; } = new List<string>();

    /// <summary>
    /// Every shared collection is reached through here, so nothing is read or written without a session.
    /// </summary>
    private CollectionReference Store(string collection) => signedIn ? db.Collection(collection) : throw new UnauthorizedAccessException();

    private static T Field<T>(DocumentSnapshot document, string field) => document.TryGetValue(field, out T value) ? value : default;

    private static bool IsDeleted(DocumentSnapshot document) => !document.Exists || Field<bool>(document, Deleted);

    private static List<Circuit> MembershipsOf(DocumentSnapshot document) =>
        (Field<Dictionary<string, Dictionary<string, object>>>(document, Memberships) ?? new Dictionary<string, Dictionary<string, object>>())
        .Select(m => new Circuit { ID = m.Key, Status = (CircuitSharedCongregationStatuses)Convert.ToInt32(m.Value[Status]), Type = (CircuitSharedTypes)Convert.ToInt32(m.Value[Type]) }).ToList();

    /// <summary>
    /// The congregation's public header; the empty membership map keeps the memberships already stored.
    /// </summary>
    private Dictionary<string, object> OwnHeader() => new Dictionary<string, object>
    {
        [Congregation] = congregationHash, [Name] = appContext.Congregation.Name, [Memberships] = new Dictionary<string, object>(), [Deleted] = false,
        [Expiry] = DateTime.UtcNow.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_SHARING_CONGREGATION), [Updated] = DateTime.UtcNow
    };

    /// <summary>
    /// Writes one membership of a congregation; this congregation's own header goes with its own memberships.
    /// </summary>
    private Task SetMembershipAsync(string congregation, string circuitID, CircuitSharedCongregationStatuses status, CircuitSharedTypes type)
    {
        var data = congregation == congregationHash ? OwnHeader() : new Dictionary<string, object> { [Updated] = DateTime.UtcNow };
        data[Memberships] = new Dictionary<string, object> { [circuitID] = new Dictionary<string, object> { [Status] = (int)status, [Type] = (int)type } };
        data[CircuitIDs] = FieldValue.ArrayUnion(circuitID);
        return Store(CongregationsCollection).Document(congregation).SetAsync(data, SetOptions.MergeAll);
    }

    /// <summary>
    /// Request and response are stamped with the time of the write, in nanoseconds, as the version the next writer
    /// has to know.
    /// </summary>
    private static string Stamped(JObject json, DateTime now)
    {
        json[Stamp] = json[nameof(PublicSpeakerRequestItem.Timestamp)] = (now - DateTime.UnixEpoch).Ticks * 100;
        return json.ToString(Formatting.None);
    }

    #region Sign-in

    /// <summary>
    /// Keeps a six-digit code for the coordinator who enables (or recovers) sharing and gives the ID of the
    /// verification it belongs to. No mail leaves this program: the code stays in the store's verification document.
    /// </summary>
    public async Task<string> RequestVerificationCodeAsync(string name, string email, CancellationToken cancellationToken)
    {
        var verification = db.Collection(VerificationsCollection).Document();
        await verification.SetAsync(new Dictionary<string, object> { [Congregation] = congregationHash, [Name] = name, [Email] = email, [Code] = RandomNumberGenerator.GetInt32(1000000).ToString("D6", CultureInfo.InvariantCulture), [Updated] = DateTime.UtcNow }, null, cancellationToken);
        return verification.Id;
    }

    /// <summary>
    /// A correct code gives the congregation's key: the one already registered (so an account is recovered) or a new one.
    /// </summary>
    public async Task<string> VerifyAuthenticationCode(string verificationID, string code, CancellationToken cancellationToken)
    {
        var verification = await db.Collection(VerificationsCollection).Document(verificationID).GetSnapshotAsync(cancellationToken);
        if (!verification.Exists || Field<string>(verification, Congregation) != congregationHash || Field<string>(verification, Code) != code)
            throw new UnauthorizedAccessException();
        var registration = db.Collection(RegistrationsCollection).Document(congregationHash);
        string key = Field<string>(await registration.GetSnapshotAsync(cancellationToken), Key) ?? Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        await registration.SetAsync(new Dictionary<string, object> { [Key] = key, [Updated] = DateTime.UtcNow }, null, cancellationToken);
        await verification.Reference.DeleteAsync(cancellationToken);
        return key;
    }

    /// <summary>
    /// Opens a session with the congregation's key; a key the store does not hold for this congregation is refused.
    /// </summary>
    public async Task SignInAsync(string key, CancellationToken cancellationToken)
    {
        var registration = await db.Collection(RegistrationsCollection).Document(congregationHash).GetSnapshotAsync(cancellationToken);
        if (string.IsNullOrEmpty(key) || Field<string>(registration, Key) != key)
            throw new UnauthorizedAccessException();
        var own = await db.Collection(CongregationsCollection).Document(congregationHash).GetSnapshotAsync(cancellationToken);
        ApprovedCircuitIDs = MembershipsOf(own).Where(c => c.Status == CircuitSharedCongregationStatuses.Approved).Select(c => c.ID).ToList();
        SessionExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        signedIn = true;
    }

    /// <summary>
    /// Withdraws the congregation from sharing (its shared documents are marked deleted) and closes the session.
    /// </summary>
    public async Task DisableSharingAsync(CancellationToken cancellationToken)
    {
        foreach (string collection in new[] { CongregationsCollection, PrivateCollection })
            await Store(collection).Document(congregationHash).SetAsync(new Dictionary<string, object> { [Deleted] = true, [Updated] = DateTime.UtcNow }, SetOptions.MergeAll, cancellationToken);
        await DisposeAsync();
    }

    /// <summary>
    /// Stops the listeners and closes the session; a listener that fails to stop is reported.
    /// </summary>
    public async Task DisposeAsync()
    {
        signedIn = false;
        foreach (var listener in listeners.ToList())
        {
            try { await listener.StopAsync(); }
            catch (Exception ex) { FailureReported?.Invoke(nameof(DisposeAsync), ex.Message); }
        }
        listeners.Clear();
    }

    #endregion

    #region Circuits

    public async Task<List<Circuit>> GetCircuitDataInSelectedCountry(string country, CancellationToken cancellationToken) =>
        (await Store(CircuitsCollection).WhereEqualTo(Country, country).GetSnapshotAsync(cancellationToken)).Documents.Where(d => !IsDeleted(d))
        .Select(d => new Circuit { ID = d.Id, Name = Field<string>(d, Name), Country = country, Region = Field<string>(d, Region) }).ToList();

    /// <summary>
    /// The circuit as the store holds it, or null when it is gone.
    /// </summary>
    public async Task<Circuit> GetCircuitAsync(string circuitID)
    {
        var circuit = await Store(CircuitsCollection).Document(circuitID).GetSnapshotAsync();
        return IsDeleted(circuit) ? null : new Circuit { ID = circuitID, Name = Field<string>(circuit, Name), Country = Field<string>(circuit, Country), Region = Field<string>(circuit, Region) };
    }

    /// <summary>
    /// Creates a circuit, with this congregation as its approved primary member; an existing circuit is refused.
    /// </summary>
    public async Task AddCircuit(string circuitID, string name, string country, string region, CancellationToken cancellationToken)
    {
        var circuit = Store(CircuitsCollection).Document(circuitID);
        if (!IsDeleted(await circuit.GetSnapshotAsync(cancellationToken)))
            throw new InvalidOperationException(appContext.ProgramUI.PublicSpeakerSharingAlreadyExists);
        await circuit.SetAsync(new Dictionary<string, object> { [Name] = name, [Country] = country, [Region] = region, [Deleted] = false, [Updated] = DateTime.UtcNow }, null, cancellationToken);
        await SetMembershipAsync(congregationHash, circuitID, CircuitSharedCongregationStatuses.Approved, CircuitSharedTypes.Primary);
        ApprovedCircuitIDs.Add(circuitID);
    }

    public Task UpdateCircuitAsync(string circuitID, string name, string country, string region, CancellationToken cancellationToken) =>
        Store(CircuitsCollection).Document(circuitID).UpdateAsync(new Dictionary<string, object> { [Name] = name, [Country] = country, [Region] = region, [Updated] = DateTime.UtcNow }, cancellationToken);

    /// <summary>
    /// Joins the circuit with the given type, or changes the type of a membership already held. A new membership
    /// waits for approval, unless the circuit has no approved member who could give it. Only one circuit is primary.
    /// </summary>
    public async Task SelectCircuitAsync(string circuitID, CircuitSharedTypes type, CancellationToken cancellationToken)
    {
        var own = MembershipsOf(await Store(CongregationsCollection).Document(congregationHash).GetSnapshotAsync(cancellationToken));
        var status = own.FirstOrDefault(c => c.ID == circuitID)?.Status
            ?? ((await GetCircuitCongregationsAsync(circuitID)).Any(c => c.Status == CircuitSharedCongregationStatuses.Approved) ? CircuitSharedCongregationStatuses.Requested : CircuitSharedCongregationStatuses.Approved);
        if (type == CircuitSharedTypes.Primary)
            foreach (var primary in own.Where(c => c.ID != circuitID && c.Type == CircuitSharedTypes.Primary))
                await SetMembershipAsync(congregationHash, primary.ID, primary.Status, CircuitSharedTypes.Guest);
        await SetMembershipAsync(congregationHash, circuitID, status, type);
    }

    /// <summary>
    /// Leaves the circuit; with deleteCircuit the circuit itself is deleted as well.
    /// </summary>
    public async Task DeleteCircuitAsync(string circuitID, CancellationToken cancellationToken, bool deleteCircuit)
    {
        var own = Store(CongregationsCollection).Document(congregationHash);
        var circuits = Field<List<string>>(await own.GetSnapshotAsync(cancellationToken), CircuitIDs) ?? new List<string>();
        circuits.Remove(circuitID);
        await own.UpdateAsync(new Dictionary<string, object> { [Memberships + "." + circuitID] = FieldValue.Delete, [CircuitIDs] = circuits, [Updated] = DateTime.UtcNow }, cancellationToken);
        if (deleteCircuit)
            await Store(CircuitsCollection).Document(circuitID).UpdateAsync(new Dictionary<string, object> { [Deleted] = true, [Updated] = DateTime.UtcNow }, cancellationToken);
        ApprovedCircuitIDs.Remove(circuitID);
    }

    /// <summary>
    /// The congregations with a membership in the circuit, with its status and type.
    /// </summary>
    public async Task<List<PublicSpeakerCongregation>> GetCircuitCongregationsAsync(string circuitID) =>
        (await Store(CongregationsCollection).WhereArrayContains(CircuitIDs, circuitID).GetSnapshotAsync()).Documents.Where(d => !IsDeleted(d))
        .SelectMany(d => MembershipsOf(d).Where(c => c.ID == circuitID).Select(c => new PublicSpeakerCongregation { ID = d.Id, Name = Field<string>(d, Name), Status = c.Status, Type = c.Type, CircuitID = circuitID })).ToList();

    /// <summary>
    /// Approves or denies another congregation's membership; only the circuit's approved primary congregation may.
    /// </summary>
    public async Task SetMembershipStatusAsync(string circuitID, string congregationID, CircuitSharedCongregationStatuses status)
    {
        var members = await GetCircuitCongregationsAsync(circuitID);
        if (!members.Any(c => c.ID == congregationHash && c.Status == CircuitSharedCongregationStatuses.Approved && c.Type == CircuitSharedTypes.Primary))
            throw new UnauthorizedAccessException();
        await SetMembershipAsync(congregationID, circuitID, status, members.First(c => c.ID == congregationID).Type);
    }

    #endregion

    #region Congregation data

    /// <summary>
    /// Writes the congregation's public header and its details and speakers, which the congregations of its approved
    /// circuits may read. True when the approved circuits differ from those the session knew.
    /// </summary>
    public async Task<bool> SaveCongregationAsync(PublicSpeakerCongregation congregation, List<Person> speakers)
    {
        var own = Store(CongregationsCollection).Document(congregationHash);
        var approved = MembershipsOf(await own.GetSnapshotAsync()).Where(c => c.Status == CircuitSharedCongregationStatuses.Approved).Select(c => c.ID).ToList();
        await own.SetAsync(OwnHeader(), SetOptions.MergeAll);
        await Store(PrivateCollection).Document(congregationHash).SetAsync(new Dictionary<string, object>
        {
            [Congregation] = congregationHash, [CircuitIDs] = approved, [Deleted] = false, [Updated] = DateTime.UtcNow,
            [Data] = new JObject { [CongregationData] = JObject.FromObject(congregation), [Speakers] = JArray.FromObject(speakers) }.ToString(Formatting.None)
        });
        bool changed = !approved.ToHashSet().SetEquals(ApprovedCircuitIDs);
        ApprovedCircuitIDs = approved;
        return changed;
    }

    /// <summary>
    /// Each congregation that cannot receive a request (not sharing or no longer in the store) is given the
    /// unavailable status; the others are left out.
    /// </summary>
    public async Task<Dictionary<string, string>> GetCongregationStatusesAsync(IEnumerable<string> congregationIDs)
    {
        var statuses = new Dictionary<string, string>();
        foreach (string congregationID in congregationIDs)
            if (IsDeleted(await Store(CongregationsCollection).Document(congregationID).GetSnapshotAsync()))
                statuses[congregationID] = Unavailable;
        return statuses;
    }

    #endregion

    #region Requests

    /// <summary>
    /// A request document may be read only by the two congregations of the request.
    /// </summary>
    public async Task<DocumentSnapshot> GetRequestAsync(string documentID)
    {
        var request = await Store(RequestsCollection).Document(documentID).GetSnapshotAsync();
        if (request.Exists && !(Field<List<string>>(request, Parties) ?? new List<string>()).Contains(congregationHash))
            throw new RpcException(new Grpc.Core.Status(StatusCode.PermissionDenied, documentID));
        return request;
    }

    /// <summary>
    /// Creates the request document, whose ID has to begin with the requesting congregation's hash.
    /// </summary>
    public Task CreateRequestAsync(string documentID, string requestedCongregationID, JObject request, List<DateTime> requestedDates)
    {
        if (!documentID.StartsWith(congregationHash, StringComparison.Ordinal))
            throw new UnauthorizedAccessException();
        var now = DateTime.UtcNow;
        return Store(RequestsCollection).Document(documentID).SetAsync(new Dictionary<string, object>
        {
            [Requester] = congregationHash, [Requested] = requestedCongregationID, [Parties] = new[] { congregationHash, requestedCongregationID },
            [Request] = Stamped(request, now), [Dates] = requestedDates, [Deleted] = false, [Updated] = now,
            [Expiry] = now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST)
        });
    }

    /// <summary>
    /// Writes the request side (requester) or the response side (requested congregation) of the document; new
    /// requested dates are kept when given.
    /// </summary>
    public Task UpdateRequestAsync(DocumentSnapshot document, JObject json, bool isResponse, List<DateTime> requestedDates)
    {
        var now = DateTime.UtcNow;
        var update = new Dictionary<string, object> { [isResponse ? Response : Request] = Stamped(json, now), [Updated] = now, [Expiry] = now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST) };
        if (requestedDates != null)
            update[Dates] = requestedDates;
        return Store(RequestsCollection).Document(document.Id).UpdateAsync(update);
    }

    /// <summary>
    /// Marks the request deleted, so that the other congregation learns of it too.
    /// </summary>
    public Task DeleteRequestAsync(string documentID) =>
        Store(RequestsCollection).Document(documentID).UpdateAsync(new Dictionary<string, object> { [Deleted] = true, [Updated] = DateTime.UtcNow });

    public async Task AddRequestMessageAsync(string documentID, JObject message)
    {
        var messages = JArray.Parse(Field<string>(await GetRequestAsync(documentID), Messages) ?? "[]");
        messages.Add(message);
        await Store(RequestsCollection).Document(documentID).UpdateAsync(new Dictionary<string, object> { [Messages] = messages.ToString(Formatting.None), [Updated] = DateTime.UtcNow });
    }

    /// <summary>
    /// The JSON a document holds: for a congregation its details and speakers, for a request the request, the
    /// response and the messages; null for public documents and for documents without data, unless required.
    /// </summary>
    public Task<JObject> ReadDocumentJsonAsync(PublicSpeakerSharingCollectionTypes collection, DocumentSnapshot document, CancellationToken cancellationToken, bool required)
    {
        JObject json = null;
        if (collection == PublicSpeakerSharingCollectionTypes.Private && document.TryGetValue(Data, out string data))
            json = JObject.Parse(data);
        else if (collection == PublicSpeakerSharingCollectionTypes.Requests && document.TryGetValue(Request, out string request))
        {
            json = new JObject { [Request] = JObject.Parse(request), [Messages] = JArray.Parse(Field<string>(document, Messages) ?? "[]") };
            if (document.TryGetValue(Response, out string response))
                json[Response] = JObject.Parse(response);
        }
        if (json == null && required)
            throw new InvalidDataException(document.Id);
        return Task.FromResult(json);
    }

    #endregion

    #region Listening

    /// <summary>
    /// One query for each collection and scope: the congregation's own documents and, for congregation data, those
    /// of each approved circuit. A scope with a checkpoint asks only for what changed after it (less a minute, as
    /// writes carry their own clock); the others are read in full and listed in fullReads.
    /// </summary>
    public Dictionary<(PublicSpeakerSharingCollectionTypes, string), Query> BuildSharingQueries(Dictionary<(PublicSpeakerSharingCollectionTypes, string), Timestamp> checkpoints, out IReadOnlyList<(PublicSpeakerSharingCollectionTypes, string)> fullReads)
    {
        var queries = new Dictionary<(PublicSpeakerSharingCollectionTypes, string), Query>
        {
            [(PublicSpeakerSharingCollectionTypes.Requests, congregationHash)] = Store(RequestsCollection).WhereArrayContains(Parties, congregationHash),
            [(PublicSpeakerSharingCollectionTypes.Public, congregationHash)] = Store(CongregationsCollection).WhereEqualTo(Congregation, congregationHash),
            [(PublicSpeakerSharingCollectionTypes.Private, congregationHash)] = Store(PrivateCollection).WhereEqualTo(Congregation, congregationHash)
        };
        foreach (string circuitID in ApprovedCircuitIDs)
        {
            queries[(PublicSpeakerSharingCollectionTypes.Public, circuitID)] = Store(CongregationsCollection).WhereArrayContains(CircuitIDs, circuitID);
            queries[(PublicSpeakerSharingCollectionTypes.Private, circuitID)] = Store(PrivateCollection).WhereArrayContains(CircuitIDs, circuitID);
        }
        fullReads = queries.Keys.Where(scope => !checkpoints.ContainsKey(scope)).ToList();
        return queries.ToDictionary(q => q.Key, q => checkpoints.TryGetValue(q.Key, out Timestamp since) ? q.Value.WhereGreaterThan(Updated, since.ToDateTime().AddMinutes(-1)) : q.Value);
    }

    /// <summary>
    /// Replaces the listeners; each snapshot goes to onSnapshot and a listener that fails to onError.
    /// </summary>
    public void StartListening(Dictionary<(PublicSpeakerSharingCollectionTypes, string), Query> queries, Func<PublicSpeakerSharingCollectionTypes, QuerySnapshot, Task> onSnapshot, Action<PublicSpeakerSharingCollectionTypes, Exception> onError, CancellationToken cancellationToken)
    {
        listeners.ForEach(listener => listener.StopAsync());
        listeners.Clear();
        foreach (var query in queries)
        {
            var listener = query.Value.Listen((snapshot, token) => onSnapshot(query.Key.Item1, snapshot), cancellationToken);
            listener.ListenerTask.ContinueWith(task => onError(query.Key.Item1, task.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
            listeners.Add(listener);
        }
    }

    #endregion
}
