/*
 * Deletes and saves outgoing public speaker requests over the sharing connection, and sets up
 * sharing state once at startup. Deletion asks for confirmation, deletes the remote document, then
 * updates the local list and selection. Saving reads the remote request from a snapshot cache or
 * the connection, rejects stale edits by timestamp, builds a trimmed JSON payload, then creates or
 * updates the document and copies the result into the app context. Save and delete set IsBusy
 * while they run, and both they and initialization report failures through ErrorMessage.
 * Initialization copies the sharing key and region from Settings into the congregation schedule
 * and then starts or stops sharing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Grpc.Core;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{

	public async void DeleteSelectedRequestAsync()
	{
		var req = SelectedPublicSpeakerRequest;
		// Permissions, selection and connection are checked before the modal dialog and checked
		// again after it closes, because either may change while the dialog is open; the delete
		// goes ahead only if the same request object is still selected.
		if (CanManageSharing() && CanEditInlineOutgoingRequest && connection?.IsConnected == true && new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty){ Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog()==true && ReferenceEquals(SelectedPublicSpeakerRequest, req) && CanManageSharing() && CanEditInlineOutgoingRequest)
		{
			IsBusy = true;
			ErrorMessage = string.Empty;
            try
			{
				// The remote delete runs first, so a failure leaves the local list and selection
				// untouched and only sets ErrorMessage.
				await connection.DeleteRequestAsync(req.DocumentID);
				RemoveRequestFromList(req.DocumentID);
				if (SelectedPublicSpeakerRequest?.DocumentID == req.DocumentID) SelectedPublicSpeakerRequest = null;
				RaiseAllSharingProperties();
				await RefreshCongregationsAsync();
			}
			catch (Exception ex) { ErrorMessage = ex.Message; }
			finally { IsBusy = false; }
        }
		
     }

	private async Task<bool> SaveRequestAsync(PublicSpeakerRequestItem request, bool isEditing = false)
    {
		// Returns false without changing any state when another operation is running, polling is
		// active, the user lacks admin rights or the connection is down.
		if (IsBusy || isPolling || !CanEditSharingAdministration || connection?.IsConnected != true) return false;
		// Errors go to NewOutgoingRequestError only for a new request whose ID matches the open
		// assignment dialog; otherwise they go to ErrorMessage.
		var existingRequest = !isEditing && assignmentDialogState?.DocumentID == request.DocumentID ? assignmentDialogState : null;
		void ApplyRequestError(string message)
		{
			if (existingRequest != null) NewOutgoingRequestError = message;
			else ErrorMessage = message;
		}
		#region Validation
		// Clears any earlier error from the same target before the new attempt; IsBusy and
		// SharingStatus are restored in the finally block.
		ApplyRequestError(string.Empty);
		IsBusy = true;
		SharingStatus = SharingRequestStates.Connecting;
		// Becomes true only after the remote create or update succeeds, so a later failure, such
		// as during the refresh, still reports the request as sent.
		var sent = false;
		try
		{
			if (request.RequestedDates.Count == 0) throw new InvalidOperationException(appContext.ProgramUI.PublicSpeakerSharingAddRequestedSpeakersAndDates);
			#endregion Validation
			// A cached snapshot is reused without a fetch; it is added when a save finds the
			// request already on the server, and removed after each successful write.
			if (!documentSnapshotCache.TryGetValue(request.DocumentID, out var requestDoc))
			{
				// PermissionDenied is ignored only for a new, unsent request; requestDoc then
				// stays null and the request goes down the create path.
				try { requestDoc = await connection.GetRequestAsync(request.DocumentID); }
				catch (Grpc.Core.RpcException ex) when (!isEditing && !request.Sent && ex.StatusCode == StatusCode.PermissionDenied) { }
            }
			var firestoreRequest = requestDoc?.Exists == true ? await connection.ReadDocumentJsonAsync(PublicSpeakerSharingCollectionTypes.Requests, requestDoc, default, true) : null;
			var remoteRequest = firestoreRequest?[StringResolver.GetString(-281005859)] as JObject;
			// Takes the larger of the two stored timestamps, using 0 for any that is missing, so a
			// document with neither compares as 0.
			var currentTimestamp = Math.Max(remoteRequest?.Value<long?>(StringResolver.GetString(-280920001)) ?? 0, firestoreRequest?[StringResolver.GetString(-281006050)]?.Value<long?>(StringResolver.GetString(-280920001)) ?? 0);
			// The server already holds this request but the local copy thinks it was never sent,
			// so the edit item takes the remote timestamp, the snapshot is cached for the next
			// try, and the save stops with an error.
			if (remoteRequest != null && !request.Sent)
			{
				if (NewEditOutgoingPublicSpeakerRequest != null)
				{
					NewEditOutgoingPublicSpeakerRequest.Sent = true;
					NewEditOutgoingPublicSpeakerRequest.Timestamp = currentTimestamp;
                }
                documentSnapshotCache[request.DocumentID] = requestDoc;
                ApplyRequestError(StringResolver.GetString(-280692402));
                return false;
            }
            // Rejects the save when the local timestamp (the edited copy's when editing) differs
            // from the server's, so a change made elsewhere is not overwritten.
            if (requestDoc?.Exists == true && (isEditing ? editedRequest?.Timestamp : request.Timestamp) != currentTimestamp) throw new InvalidOperationException(StringResolver.GetString(-280692571));
			// Compares one property of the remote and local JSON; the result decides at the final
			// update whether the requested dates are sent too.
			var datesChanged = remoteRequest != null && !JToken.DeepEquals(remoteRequest[StringResolver.GetString(-280908591)], JObject.FromObject(request)[StringResolver.GetString(-280908591)]);
			var updateTime = requestDoc?.UpdateTime?.ToProto();
			// Stores the snapshot's update time in nanoseconds: Seconds 2 and Nanos 500 give
			// 2000000500. The checked block throws OverflowException rather than wrapping.
			request.Timestamp = updateTime == null ? 0 : checked(updateTime.Seconds * 1000000000L + updateTime.Nanos);
			var requestJObject = JObject.FromObject(request);
			requestJObject.Remove(StringResolver.GetString(-280692557));
			requestJObject.Remove(StringResolver.GetString(-280910368));
			// A new save keeps any messages already on the server; the next line sets a first
			// message only when no document exists yet.
			if (!isEditing) if (remoteRequest?[StringResolver.GetString(-280692608)] is JObject messages) requestJObject[StringResolver.GetString(-280692608)] = messages.DeepClone();
            if (!isEditing) if (requestDoc?.Exists != true && !string.IsNullOrWhiteSpace(request.Message)) requestJObject[StringResolver.GetString(-280692608)] = new JObject() { [StringResolver.GetString(-281005982)] = request.Message, [StringResolver.GetString(-281005961)] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            var previousRequest = firestoreRequest?[StringResolver.GetString(-281006050)] as JObject;
            UpdateRequestJson(requestJObject, remoteRequest, previousRequest, request, isEditing);
            foreach (var key in new[] { StringResolver.GetString(-280908659), StringResolver.GetString(-280692577), StringResolver.GetString(-280842075), StringResolver.GetString(-280922194), StringResolver.GetString(-280922180), StringResolver.GetString(-280922225), StringResolver.GetString(-280763575) }) requestJObject.Remove(key);
			// ToList copies the matching properties first, because removing them from the JObject
			// while enumerating it directly would throw.
			if (isEditing) foreach (var property in requestJObject.Properties().Where(p => p.Name.StartsWith(StringResolver.GetString(-280844669)) || p.Name.StartsWith(StringResolver.GetString(-281005749)) || p.Name.StartsWith(StringResolver.GetString(-281004606)) || p.Name.StartsWith(StringResolver.GetString(-281004567)) || p.Name.StartsWith(StringResolver.GetString(-281006248)) || p.Name.StartsWith(StringResolver.GetString(-280763558)) || p.Name.StartsWith(StringResolver.GetString(-280921818)) || p.Name.StartsWith(StringResolver.GetString(-281004483))).ToList()) property.Remove();
			if (isEditing) await connection.UpdateRequestAsync(requestDoc, requestJObject, true, null);
			else if (requestDoc?.Exists != true)
			{
				// Before a create, the receiving congregation's status is looked up: one status
				// value reports it unavailable, any other entry is thrown as an error, and only a
				// missing entry lets creation continue.
				var congregationSchedules = await connection.GetCongregationStatusesAsync(new[] { request.RequestedCongregationID });
				if (congregationSchedules.TryGetValue(request.RequestedCongregationID, out var congSchedule) && congSchedule == StringResolver.GetString(-280692498))
				{
					// Falls back to the raw status text when the localized message is null.
					ApplyRequestError(appContext.ProgramUI.PublicSpeakerSharingReceivingCongregationUnavailable ?? congSchedule);
					return false;
				}
				if (congregationSchedules.TryGetValue(request.RequestedCongregationID, out var congSchedError)) throw new InvalidOperationException(congSchedError);
				// The document ID begins with the congregation hash, which the sharing service
				// requires of a new request.
				await connection.CreateRequestAsync(request.DocumentID, request.RequestedCongregationID, requestJObject, request.RequestedDates.ToList());
			}
			else await connection.UpdateRequestAsync(requestDoc, requestJObject, false, datesChanged ? request.RequestedDates.ToList() : null);
			sent = true;
			// When editing, the history compares the server version with the new payload;
			// otherwise it compares the new payload with the stored previous version.
			request.RequestHistory = GroupRequestJson(isEditing ? remoteRequest : requestJObject, isEditing ? requestJObject : previousRequest);
			request.Sent = true;
			documentSnapshotCache.Remove(request.DocumentID);
			request.Messages = appContext.PublicSpeakerRequests1.FirstOrDefault(r => r.DocumentID == request.DocumentID)?.Messages ?? new JArray();
			// If no messages are known locally, a copy of the message just sent is added and
			// tagged with the requester congregation; the deep clone keeps requestJObject
			// unchanged.
			if (request.Messages.Count == 0 && requestJObject[StringResolver.GetString(-280692608)] is JObject requestMessage)
			{
				var messageCopy = (JObject)requestMessage.DeepClone();
				messageCopy[StringResolver.GetString(-281004446)] = request.RequesterCongregationID;
				request.Messages.Add(messageCopy);
			}
			appContext.UpsertPublicSpeakerRequest(request);
			SelectedPublicSpeakerRequest = request;
			if (!isEditing) NewEditOutgoingPublicSpeakerRequest = new PublicSpeakerRequestItem(request);
			SyncAssignments(request);
			await RefreshCongregationsAsync();
			SendSuccess = true;
			// Clears the circuit flags so circuits load again after a successful save.
			isRefreshingCircuits = false;
            isCircuitsLoaded = false;
			ApplyRequestError(string.Empty);
			RaiseAllSharingProperties();
			return true;
		}
		#region Catch & Finally
		catch (Exception ex)
		{
			// An exception after the write still counts as success, and the method returns true.
			SendSuccess = sent;
			if (sent)
			{
				isRefreshingCircuits = false;
				isCircuitsLoaded = false;
            }
			ApplyRequestError(ex.Message);
			return sent;
		}
		finally
		{
			IsBusy = false;
			SharingStatus = SharingRequestStates.Connected;
        }
		#endregion Catch & Finally
	}

	public async Task InitializeSharingAsync()
    {
		if (isPolling) return;
		// The server region is mapped only when nothing is in progress and no key is held
		// anywhere: codes 11 to 15 select the five named regions, and any other code clears the
		// region.
		if (!IsBusy && !HasVerificationCode && string.IsNullOrEmpty(appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1) && string.IsNullOrEmpty(appContext.Settings.PublicSpeakerSharingAuthenticationKey1))
		{
			switch (appContext.Settings.SharingServerRegion)
			{
				case 11:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = SharingRegion.NorthAmerica;
					break;
				case 12:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = SharingRegion.SouthAmerica;
					break;
				case 13:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = SharingRegion.Europe;
					break;
				case 14:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = SharingRegion.AsiaPacific;
					break;
				case 15:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = SharingRegion.Africa;
					break;
				default:
					appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = null;
					break;
			}
		}
		// This flag is set further down, so the migration and the sharing start run once; because
		// it is set before the final steps, an exception after it does not lead to a retry.
		if (isSharingChanged) return;
		try
		{
			// Moves the key and region from Settings into the congregation schedule when the
			// schedule has no key of its own.
			if (string.IsNullOrEmpty(appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1) && !string.IsNullOrEmpty(appContext.Settings.PublicSpeakerSharingAuthenticationKey1))
			{
				appContext.CongregationSchedule.PublicSpeakerSharingRegion1 = appContext.Settings.PublicSpeakerSharingRegion1;
				appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1 = appContext.Settings.PublicSpeakerSharingAuthenticationKey1;
				await RefreshCongregationsAsync();
            }
			// Settings values are cleared whether or not they were copied above, and congregations
			// are refreshed after the change.
			if (!string.IsNullOrEmpty(appContext.Settings.PublicSpeakerSharingAuthenticationKey1) || appContext.Settings.PublicSpeakerSharingRegion1 != null)
			{
				appContext.Settings.PublicSpeakerSharingAuthenticationKey1 = string.Empty;
                appContext.Settings.PublicSpeakerSharingRegion1 = null;
                await RefreshCongregationsAsync();
            }
            isSharingChanged = true;
            SelectedCountryCode = appContext.Settings.LastCountryCode;
            SelectedRegionCode = appContext.Settings.LastRegionCode;
			#region Final UI Updates
			foreach (var property in new[] { StringResolver.GetString(-280692451), StringResolver.GetString(-280692439) }) RaisePropertyChanged(property);
			OnDependentPropertyChanged(null, null);
			RaiseAllSharingProperties();
			// Runs after the property notifications, so sharing starts or stops from the updated
			// state.
			await StartStopSharing();
			#endregion Final UI Updates
		}
		catch (Exception ex)
		{
			ErrorMessage = ex.Message;
			SharingStatus = SharingRequestStates.Error;
		}
	}

}
