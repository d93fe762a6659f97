/*
 * Handles turning off public speaker sharing after the user confirms, and resuming sync, which
 * either pushes pending updates over an open connection or signs in and starts realtime listening.
 * Both share the IsBusy flag, the refresh timer and the local PublicSpeakerSharingEnabled flag,
 * and they report failures through ErrorMessage instead of throwing. The nested classes hold
 * captured values and small predicate, selector and copy methods over circuits, congregations,
 * requests, assignments and JSON. CheckpointRefresher applies one collection's batch of document
 * changes and then rewrites that collection's stored sync checkpoints from the snapshot read time.
 * If refreshing congregations then fails, it puts the earlier checkpoints back.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PublicSpeakerSharing;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Google.Api.Gax.Grpc;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using LiveCharts;
using Microsoft.Identity.Client;
using MicroMvvm;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using ThinkGeo.UI.Wpf;
using Color = System.Windows.Media.Color;
using Fonts = System.Windows.Media.Fonts;
using ListBox = System.Windows.Controls.ListBox;
using Timer = System.Timers.Timer;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// Returns without effect when CanManageSharing is false or the user declines the dialog.
    /// Otherwise it disables sharing remotely, stops the refresh timer, clears the local enabled
    /// flag, reloads congregations and sets the status to NotEnabled. An exception from any step
    /// after the dialog ends up in ErrorMessage, leaves the remaining steps undone and still clears
    /// IsBusy.
    /// </summary>
    private async void DisableSharingAsync()
    {
        if (!CanManageSharing())
        {
            return;
        }

        var dialog = new MessageDialog5(appContext.ProgramUI.DisablePublicSpeakerSharingMessage, appContext.ProgramUI.AreYouSure)
        {
            Owner = Application.Current.MainWindow,
            DataContext = this
        };
        // ShowDialog returns a nullable bool, so a dialog closed without a result (null) is
        // treated the same as a refusal.
        if (!dialog.ShowDialog().GetValueOrDefault())
        {
            return;
        }

        IsBusy = true;
        try
        {
            await connection.DisableSharingAsync(CancellationToken.None);
            // Clearing the enabled flag on the next line also makes ResumeSharingSync return at
            // its guard, so a later call does not restart syncing.
            refreshTimer.Stop();
            appContext.CongregationSchedule.PublicSpeakerSharingEnabled = false;
            // If this reload throws, SharingStatus keeps its old value even though sharing was
            // already disabled remotely and locally.
            await RefreshCongregationsAsync();
            SharingStatus = SharingRequestStates.NotEnabled;
            RaisePropertyChanged(StringResolver.GetString(-280692439));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Stops the timer first, so it cannot fire again while this run is in progress. When polling
    /// is active, edit access is missing or sharing is disabled, the method returns and leaves the
    /// timer stopped. When another operation holds IsBusy, it reschedules itself one second later
    /// instead of waiting.
    /// </summary>
    private async void ResumeSharingSync()
    {
        refreshTimer.Stop();
        if (isPolling || !HasPublicSpeakerSharingEditAccess || !appContext.CongregationSchedule.PublicSpeakerSharingEnabled)
        {
            return;
        }

        if (IsBusy)
        {
            refreshTimer.Interval = TimeSpan.FromSeconds(1d);
            refreshTimer.Start();
            return;
        }

        IsBusy = true;
        try
        {
            // With an open connection only pending updates are saved. Without one, the stored
            // authentication key is used to sign in, and realtime listening starts only after
            // sign-in succeeds. A failed sign-in therefore leaves listening off until the next
            // call.
            if (connection.IsConnected)
            {
                await SaveUpdatesAsync();
            }
            else
            {
                await connection.SignInAsync(appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1, CancellationToken.None);
                StartRealtimeListening();
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Carries a source and a target congregation so its methods can serve as single-argument
    /// predicates. IsSameNamedCongregation finds a different congregation with the same name. For
    /// example, source "North " and candidate " north" with different IDs match because both names
    /// are trimmed and compared ignoring case. The same ID, or a blank source name, gives false,
    /// and a candidate with a null name never matches.
    /// </summary>
    private sealed class CongregationChangeContext
    {
        public PublicSpeakerCongregation sourceCongregation;
        public PublicSpeakerCongregation targetCongregation;

        internal bool IsSameCongregation(PublicSpeakerCongregation congregation)
        {
            return congregation.ID == sourceCongregation.ID;
        }

        internal bool IsSameNamedCongregation(PublicSpeakerCongregation congregation)
        {
            if (congregation.ID != sourceCongregation.ID && !string.IsNullOrWhiteSpace(sourceCongregation.Name))
            {
                return string.Equals(congregation.Name?.Trim(), sourceCongregation.Name.Trim(), StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        internal bool IsPersonInCongregation(Person person)
        {
            return person.CongregationID == targetCongregation.ID;
        }
    }

    /// <summary>
    /// Static fields typed for circuit, congregation, request, assignment, checkpoint, JSON and
    /// log-entry selectors, next to instance methods with matching signatures. The single shared
    /// Instance lets those methods be bound as delegates without creating a new object each time.
    /// </summary>
    [Serializable]
    private sealed class DelegateCache
    {
        public static Func<Circuit, bool> CircuitIsRequestedOrApproved;
        public static Func<Circuit, bool> CircuitIsPrimary;
        public static Func<Circuit, bool> CircuitIsApproved;
        public static Func<RegionInfo2, string> EntryKey;
        public static Func<Circuit, CircuitSharedCongregationStatuses> CircuitStatus;
        public static Func<Circuit, string> CircuitKey;
        public static Func<Circuit, string> CircuitNumber;
        public static Func<Circuit, int?> CircuitSortOrder;
        public static Func<Circuit, string> CircuitLocality;
        public static Func<PublicSpeakerCongregation, bool> CongregationIsRequested;
        public static Func<PublicSpeakerCongregation, bool> CongregationIsActive;
        public static Func<PublicSpeakerCongregation, bool> CongregationHasId;
        public static Func<PublicSpeakerCongregation, string> CongregationName;
        public static Func<PublicSpeakerCongregation, string> CongregationDisplayName;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsNotDeleted;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsPendingSync;
        public static Func<Assignment, DateTime> AssignmentDate;
        public static Func<Assignment, DateTime?> AssignmentOptionalDate;
        public static Func<JObject, long> JObjectLongValue;
        public static Func<string, string> PrefixWithPath;
        public static Func<PublicSpeakerRequestItem, bool> RecordNotDeletedForSync;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsCurrent;
        public static Func<PublicSpeakerRequestItem, bool> RecordHasId;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsValid;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsEligible;
        public static Func<PublicSpeakerRequestItem, DateTime> RecordDate;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsPending;
        public static Func<PublicSpeakerRequestItem, DateTime> RecordTimestamp;
        public static Func<Assignment, bool> AssignmentIsActive;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsLocal;
        public static Func<Assignment, DateTime> AssignmentStartDate;
        public static Func<PublicSpeakerRequestItem, bool> RecordIsVisible;
        public static Converter<PublicSpeakerRequest2, PublicSpeakerRequest2> CheckpointCopier;
        public static Func<PublicSpeakerRequest2, bool> CheckpointHasNoOutline;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsConfirmed;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsCancelled;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsCancelledStatus;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsConfirmedStatus;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsConfirmedFlag;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsAccepted;
        public static Func<ServerEndpoint, KeyValuePair<SharingRegion, string>> CollectionTypeEntry;
        public static Func<PublicSpeakerSharingCheckpoint1, (PublicSpeakerSharingCollectionTypes, string)> CheckpointCollectionScope;
        public static Func<PublicSpeakerSharingCheckpoint1, Google.Cloud.Firestore.Timestamp> CheckpointTimestamp;
        public static Func<char, bool> IsDigitCharacter;
        public static Func<KeyValuePair<string, object>, Circuit> CircuitFromSnapshotEntry;
        public static Func<Circuit, bool> CircuitIsApprovedFlag;
        public static Func<Circuit, string> CircuitId;
        public static Func<(PublicSpeakerSharingCollectionTypes, string), string> CollectionScopeText;
        public static Func<DocumentSnapshot, string> SnapshotDocumentId;
        public static Func<Assignment, DateTime> AssignmentCalendarDate;
        public static Func<Circuit, bool> CircuitIsPendingOrApprovedFlag;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsUnconfirmed;
        public static Func<Person, string> PersonLastName;
        public static Func<Person, string> PersonLastNameSort;
        public static Func<PublicSpeakerRequest2, PublicSpeakerRequest2> CheckpointClone;
        public static Func<PublicSpeakerRequest2, PublicSpeakerRequest2> CheckpointCloneForEdit;
        public static Func<PublicSpeakerRequest2, bool> CheckpointIsCancelledFlag;
        public static Func<PublicSpeakerRequest2, PublicSpeakerRequest2> CheckpointCloneForSave;
        public static Func<JObject, IEnumerable<JObject>> JsonChildObjects;
        public static Func<JObject, string> JsonStringValue;
        public static Func<IGrouping<string, JObject>, JToken> FirstJsonGroupItem;
        public static Func<JProperty, bool> JsonPropertyIsData;
        public static Func<LogEntry2, DateTime> LogEntryDate;
        public static Func<LogEntry2, string> LogEntryText;

        public static readonly DelegateCache Instance = new DelegateCache();

        /// <summary>
        /// Requested and Approved both count. Any other status gives false.
        /// </summary>
        internal bool IsPendingOrApproved(Circuit circuit)
        {
            return circuit.Status == CircuitSharedCongregationStatuses.Requested || circuit.Status == CircuitSharedCongregationStatuses.Approved;
        }

        internal bool IsApproved(Circuit circuit)
        {
            return circuit.Status == CircuitSharedCongregationStatuses.Approved;
        }

        internal bool IsPrimaryCircuit(Circuit circuit)
        {
            return circuit.Type == CircuitSharedTypes.Primary;
        }

        /// <summary>
        /// The three circuit-name getters each take a different element of the tuple from
        /// HelperMethods.SplitCodeIntoParts: the first, second and fourth respectively.
        /// </summary>
        internal string GetCircuitNumber(Circuit circuit)
        {
            return HelperMethods.SplitCodeIntoParts(circuit.Name).Item1;
        }

        internal string GetCircuitLocality(Circuit circuit)
        {
            return HelperMethods.SplitCodeIntoParts(circuit.Name).Item2;
        }

        internal string GetCircuitRegion(Circuit circuit)
        {
            return HelperMethods.SplitCodeIntoParts(circuit.Name).Item4;
        }

        internal bool IsCongregationRequested(PublicSpeakerCongregation congregation)
        {
            return congregation.Status == CircuitSharedCongregationStatuses.Requested;
        }

        internal bool IsRecordNotDeleted(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal bool IsRecordActive(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal DateTime? GetAssignmentDate(Assignment assignment)
        {
            return assignment.Date;
        }

        internal long GetJsonLongValue(JObject json)
        {
            return json.Value<long>(StringResolver.GetString(-280691108));
        }

        /// <summary>
        /// Prepends one fixed string to the given path. No separator is added and the path is not
        /// checked.
        /// </summary>
        internal string AddPathPrefix(string path)
        {
            return StringResolver.GetString(-280692307) + path;
        }

        internal bool IsRecordLive(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal bool IsRecordEnabled(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal bool IsRecordPresent(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal DateTime GetRecordDate(PublicSpeakerRequestItem record)
        {
            return record.Date;
        }

        internal DateTime GetAssignmentDay(Assignment assignment)
        {
            return assignment.Date;
        }

        internal bool IsRecordAvailable(PublicSpeakerRequestItem record)
        {
            return !record.Deleted;
        }

        internal PublicSpeakerRequest2 CopyCheckpoint(PublicSpeakerRequest2 request)
        {
            return new PublicSpeakerRequest2(request);
        }

        /// <summary>
        /// An outline of zero or below counts as having no outline.
        /// </summary>
        internal bool HasNoOutline(PublicSpeakerRequest2 request)
        {
            return request.Outline <= 0;
        }

        internal bool IsConfirmed(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Confirmed;
        }

        internal bool IsCancelled(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Cancelled;
        }

        internal bool IsCancelledStatus(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Cancelled;
        }

        internal bool IsConfirmedStatus(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Confirmed;
        }

        internal bool IsConfirmedFlag(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Confirmed;
        }

        /// <summary>
        /// The endpoint's numeric ID becomes the SharingRegion key by a plain cast, and its display
        /// name becomes the value.
        /// </summary>
        internal KeyValuePair<SharingRegion, string> ToCollectionEntry(ServerEndpoint endpoint)
        {
            return new KeyValuePair<SharingRegion, string>((SharingRegion)endpoint.ID, endpoint.DisplayName);
        }

        internal (PublicSpeakerSharingCollectionTypes, string) ToCollectionScope(PublicSpeakerSharingCheckpoint1 checkpoint)
        {
            return (checkpoint.Collection, checkpoint.Scope);
        }

        /// <summary>
        /// Accepts only the ASCII digits 0 to 9, unlike char.IsDigit, which also accepts other
        /// Unicode decimal digits.
        /// </summary>
        internal bool IsDigit(char character)
        {
            return character >= '0' && character <= '9';
        }

        /// <summary>
        /// The entry value must be a Dictionary&lt;string, object&gt;, or the cast throws
        /// InvalidCastException. A missing status or type key throws KeyNotFoundException.
        /// Convert.ToInt32 accepts any convertible numeric value, such as a long 2, before it is
        /// cast to the enum.
        /// </summary>
        internal Circuit CircuitFromSnapshot(KeyValuePair<string, object> entry)
        {
            var values = (Dictionary<string, object>)entry.Value;
            return new Circuit
            {
                ID = entry.Key,
                Status = (CircuitSharedCongregationStatuses)Convert.ToInt32(values[StringResolver.GetString(-280941415)]),
                Type = (CircuitSharedTypes)Convert.ToInt32(values[StringResolver.GetString(-280965621)])
            };
        }

        internal bool IsCircuitApproved(Circuit circuit)
        {
            return circuit.Status == CircuitSharedCongregationStatuses.Approved;
        }

        internal string GetCircuitId(Circuit circuit)
        {
            return circuit.ID;
        }

        /// <summary>
        /// Keeps only the scope string and drops the collection type, so equal scopes from
        /// different collections give the same text.
        /// </summary>
        internal string GetScopeText((PublicSpeakerSharingCollectionTypes, string) scope)
        {
            return scope.Item2;
        }

        internal string GetDocumentId(DocumentSnapshot snapshot)
        {
            return snapshot.Id;
        }

        internal DateTime GetAssignmentDateOnly(Assignment assignment)
        {
            return assignment.Date;
        }

        internal bool IsCircuitPendingOrApproved(Circuit circuit)
        {
            return circuit.Status == CircuitSharedCongregationStatuses.Requested || circuit.Status == CircuitSharedCongregationStatuses.Approved;
        }

        internal string GetPersonLastName(Person person)
        {
            return person.LastName;
        }

        internal string GetPersonLastNameSort(Person person)
        {
            return person.LastName;
        }

        /// <summary>
        /// Like the other copy helpers here, this builds a new request through the
        /// PublicSpeakerRequest2 copy constructor, so edits to the result do not touch the
        /// argument's object.
        /// </summary>
        internal PublicSpeakerRequest2 CloneCheckpoint(PublicSpeakerRequest2 request)
        {
            return new PublicSpeakerRequest2(request);
        }

        internal PublicSpeakerRequest2 CloneCheckpointForEdit(PublicSpeakerRequest2 request)
        {
            return new PublicSpeakerRequest2(request);
        }

        internal bool IsCheckpointCancelled(PublicSpeakerRequest2 request)
        {
            return request.Status == PublicSpeakerRequestApprovalStatuses.Cancelled;
        }

        internal PublicSpeakerRequest2 CloneCheckpointForSave(PublicSpeakerRequest2 request)
        {
            return new PublicSpeakerRequest2(request);
        }

        /// <summary>
        /// A null object, a missing key or a non-array value all yield an empty sequence. Array
        /// elements that are not JSON objects are skipped.
        /// </summary>
        internal IEnumerable<JObject> GetJsonChildObjects(JObject json)
        {
            return (json?[StringResolver.GetString(-280692302)] as JArray ?? new JArray()).OfType<JObject>();
        }

        internal string GetJsonStringValue(JObject json)
        {
            return json.Value<string>(StringResolver.GetString(-280967211));
        }

        /// <summary>
        /// Groups made by GroupBy always contain at least one element, so First does not throw for
        /// them. The deep clone keeps later edits from changing the grouped source object.
        /// </summary>
        internal JToken GetFirstJsonGroup(IGrouping<string, JObject> group)
        {
            return group.First().DeepClone();
        }

        /// <summary>
        /// Treats a property as data unless its name is one of five reserved keys. One of them is
        /// the same key GetJsonChildObjects reads the child array from, so that array is never
        /// counted as data.
        /// </summary>
        internal bool IsJsonDataProperty(JProperty property)
        {
            return property.Name != StringResolver.GetString(-280920001)
                && property.Name != StringResolver.GetString(-280763726)
                && property.Name != StringResolver.GetString(-280763483)
                && property.Name != StringResolver.GetString(-280763527)
                && property.Name != StringResolver.GetString(-280692302);
        }

        internal DateTime GetLogEntryDate(LogEntry2 entry)
        {
            return entry.Date;
        }

        internal string GetLogEntryText(LogEntry2 entry)
        {
            return entry.LogText;
        }
    }

    /// <summary>
    /// Holds the selected congregation and the owning view model. The first predicate matches
    /// requests sent by the selected congregation to this congregation (identified by
    /// CongregationIDHash). The second matches requests in the opposite direction.
    /// </summary>
    private sealed class RequestPairFilter
    {
        public PublicSpeakerCongregation selectedCongregation;
        public PublicSpeakerSharingViewModel2 viewModel;

        internal bool IsOutgoingRequest(PublicSpeakerRequestItem request)
        {
            return request.RequestedCongregationID == viewModel.CongregationIDHash && request.RequesterCongregationID == selectedCongregation.ID;
        }

        internal bool IsIncomingRequest(PublicSpeakerRequestItem request)
        {
            return request.RequesterCongregationID == viewModel.CongregationIDHash && request.RequestedCongregationID == selectedCongregation.ID;
        }

        internal bool IsSameCongregationRecord(PublicSpeakerCongregation congregation)
        {
            return congregation.ID == selectedCongregation.ID;
        }
    }

    /// <summary>
    /// Holds one collection's batch of changes, each paired with its JSON and an optional stored
    /// exception, plus the CollectionFilter that supplies the owner, collection and snapshot.
    /// Adding the collection to sharingAddedTypes marks it as failed. That blocks the snapshot
    /// apply and the checkpoint advance, so the stored read time never moves past changes that were
    /// not applied.
    /// </summary>
    private sealed class CheckpointRefresher
    {
        public IReadOnlyList<(DocumentChange, JObject, Exception)> checkpoints;
        public CollectionFilter context;

        internal async Task RefreshCheckpointsAsync()
        {
            var owner = context.Owner;
            foreach (var change in checkpoints)
            {
                try
                {
                    // Rethrowing the stored exception sends earlier failures through the same
                    // catch as errors raised while handling the change.
                    if (change.Item3 != null)
                    {
                        throw change.Item3;
                    }
                    owner.HandleDocumentChange(context.Collection, change.Item1, change.Item2);
                }
                catch (Exception ex)
                {
                    owner.sharingAddedTypes.Add(context.Collection);
                    // Each failure overwrites ErrorMessage with the document ID, a fixed separator
                    // and the message, so only the last failure in the batch stays visible.
                    owner.ErrorMessage = change.Item1.Document.Id + StringResolver.GetString(-280916254) + ex.Message;
                }
            }

            // HashSet.Add returns true only when the collection was not already in the set. The
            // full snapshot is therefore applied only for a collection that had no failure and is
            // not yet in sharingRemovedTypes.
            if (!owner.sharingAddedTypes.Contains(context.Collection) && owner.sharingRemovedTypes.Add(context.Collection))
            {
                owner.ApplyQuerySnapshot(context.Collection, context.Snapshot);
            }

            // ToList takes a separate copy of the checkpoints before they are rewritten, which the
            // catch below restores if the congregation refresh fails.
            List<PublicSpeakerSharingCheckpoint1> savedCheckpoints = owner.appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1.ToList();
            if (!owner.sharingAddedTypes.Contains(context.Collection))
            {
                // The snapshot read time is converted to a protobuf Timestamp to obtain the whole
                // seconds and the nanoseconds stored in each checkpoint.
                var readTime = context.Snapshot.ReadTime.ToProto();
                // The Requests collection gets one checkpoint scoped to this congregation's hash.
                // Any other collection also gets one per approved circuit, so two approved
                // circuits give three checkpoints.
                IEnumerable<string> scopes = context.Collection != PublicSpeakerSharingCollectionTypes.Requests
                    ? new[] { owner.CongregationIDHash }.Concat(owner.connection.ApprovedCircuitIDs)
                    : new[] { owner.CongregationIDHash };
                // The collection's existing checkpoints are removed before the new ones are added,
                // so none are left duplicated or stale.
                owner.appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1.RemoveAll(context.MatchesCollection);
                foreach (string scope in scopes)
                {
                    owner.appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1.Add(new PublicSpeakerSharingCheckpoint1
                    {
                        Collection = context.Collection,
                        Scope = scope,
                        Seconds = readTime.Seconds,
                        Nanoseconds = readTime.Nanos
                    });
                }
            }

            try
            {
                await owner.RefreshCongregationsAsync();
            }
            catch (Exception ex)
            {
                // Putting back the earlier checkpoints and marking the collection as failed means
                // the changes are read again, not skipped.
                owner.appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1 = savedCheckpoints;
                owner.sharingAddedTypes.Add(context.Collection);
                owner.ErrorMessage = ex.Message;
            }

            // Runs after success or failure, so bound properties reflect any partial updates and
            // the current ErrorMessage.
            owner.RaiseAllSharingProperties();
        }
    }

    private sealed class CircuitIdFilter2
    {
        public Circuit selectedCircuit;

        /// <summary>
        /// Matches by ID only, so a different Circuit instance with the same ID also matches.
        /// </summary>
        internal bool IsSelectedCircuit(Circuit circuit)
        {
            return circuit.ID == selectedCircuit.ID;
        }
    }

    private sealed partial class DocumentIdMatcher
    {
        /// <summary>
        /// pendingRecord is set when the error concerns a request still being created, and Target
        /// is set when it concerns an existing document. In the first case the error is shown only
        /// if that record is still the one in the assignment dialog, and it is ignored otherwise.
        /// </summary>
        public PublicSpeakerRequestItem pendingRecord;
        public PublicSpeakerSharingViewModel2 owner;
        public PublicSpeakerRequestItem Target;

        internal void ApplyRequestError(string error)
        {
            if (pendingRecord != null)
            {
                if (ReferenceEquals(owner.assignmentDialogState, pendingRecord))
                {
                    owner.NewOutgoingRequestError = error;
                }
                return;
            }

            string documentId = Target.DocumentID;
            // A null or empty error removes the document's entry, and any other text replaces it.
            // Removing a key that is absent does nothing.
            if (string.IsNullOrEmpty(error))
            {
                owner.localizedLabels.Remove(documentId);
            }
            else
            {
                owner.localizedLabels[documentId] = error;
            }

            // The change is raised only when the selected request is the affected document, since
            // other documents' errors are not on screen.
            if (owner.SelectedPublicSpeakerRequest?.DocumentID == documentId)
            {
                owner.RaisePropertyChanged(StringResolver.GetString(-280692234));
            }
        }
    }
}
