/*
 * Runs the public speaker sharing session and the circuit commands of the sharing view model.
 * StartStopSharing loops over the sharing settings, disposes the connection when they no longer
 * match the current session, and calls ConnectAsync when sharing is ready. The circuit commands
 * (leave, refresh, rename, reconnect) check CanManageSharing, ask for confirmation, call the
 * connection, and reload circuits and congregations while IsBusy is set. The small nested classes
 * hold values that their methods use as predicates or callbacks. All of this code shares
 * connection, IsBusy, isPolling and isCongregationAccessChecked.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
	public async Task StartStopSharing()
	{
		// isCongregationAccessChecked blocks a second concurrent run, so a pass starts only when
		// the settings changed and no polling is in progress.
		if (!isCongregationAccessChecked && isSharingChanged && !isPolling)
		{
			isCongregationAccessChecked = true;

			try
			{
				do
				{
					// Yields at the start of each pass so the method returns to its caller before
					// it starts waiting.
					await Task.Yield();

					// Waits in 50 ms steps for other busy work to end; if polling starts
					// meanwhile, the check below ends the method.
					while (IsBusy && !isPolling)
						await Task.Delay(50);

					if (isPolling)
						return;

					// The do-while repeats only if isSpeakerListLoaded becomes true again during
					// this pass.
					isSpeakerListLoaded = false;
					var congregationSchedule = appContext.CongregationSchedule;

					// Sharing is ready only with edit access, sharing enabled, a region set and a
					// non-empty authentication key.
					var sharingReady = HasPublicSpeakerSharingEditAccess && congregationSchedule.PublicSpeakerSharingEnabled && congregationSchedule.PublicSpeakerSharingRegion1 != null && !string.IsNullOrEmpty(congregationSchedule.PublicSpeakerSharingAuthenticationKey1);

					// Stop session if the region or the authentication key has changed
					if (!sharingReady || pendingOperation != congregationSchedule.PublicSpeakerSharingRegion1 || queuedCountryText != congregationSchedule.PublicSpeakerSharingAuthenticationKey1)
					{
						refreshTimer.Stop();

						// !(access && !connected) equals (!access || connected). For example, with
						// edit access kept, a dropped connection, the same region and sharing not
						// ready, the connection is not disposed.
						if (connection != null && (!(HasPublicSpeakerSharingEditAccess && !connection.IsConnected)
							|| pendingOperation != congregationSchedule.PublicSpeakerSharingRegion1
							|| sharingReady))
						{
							// IsBusy is cleared in finally even when DisposeAsync throws, so the
							// wait loop above and other commands are not blocked.
							IsBusy = true;

							try
							{
								await connection.DisposeAsync();
							}
							finally
							{
								IsBusy = false;
							}

							// With connection null, the check below sees no connected session and
							// calls ConnectAsync if sharing is ready.
							connection = null;
							queuedCountryText = string.Empty;
						}
					}

					if (sharingReady)
					{
						// Start session if not already started
						if (connection?.IsConnected != true)
						{
							await ConnectAsync();
						}
					}
					else
					{
						// Set when any of the readiness conditions fails, whether or not a
						// connection was disposed above.
						SharingStatus = SharingRequestStates.NotEnabled;
					}
				}
				while (isSpeakerListLoaded);
			}
			catch (Exception ex)
			{
				// Any exception ends the loop and only shows its message.
				ErrorMessage = ex.Message;
			}
			finally
			{
				// Cleared in finally so later calls can run again; InvalidateRequerySuggested
				// makes WPF re-evaluate the CanExecute state of commands.
				isCongregationAccessChecked = false;
				System.Windows.Input.CommandManager.InvalidateRequerySuggested();
			}
		}
	}

	private async void MarkAssignmentArrangementAsCanceled()
	{
		// Builds a request item from the edited outgoing request, marks it and each of its
		// approvals as cancelled, then saves it.
		var request = new PublicSpeakerRequestItem(NewEditOutgoingPublicSpeakerRequest)
		{
			RequestStatus = PublicSpeakerRequestStatuses.Cancelled
		};

		foreach (var arrangement in request.PublicSpeakerRequestApprovals)
		{
			arrangement.Status = PublicSpeakerRequestApprovalStatuses.Cancelled;
		}

		await SaveRequestAsync(request, false);
	}

	private async void LeaveCircuit()
	{
		// The context holds the circuit for the IsDifferentCircuit predicate used to filter
		// Circuits below.
		var deleteContext = new CircuitDeleteContext();

		if (!CanManageSharing())
			return;

		deleteContext.circuit = SelectedCircuit;
		var showDeleteAction = ShowCircuitDeleteAction;
		var programUI = appContext.ProgramUI;

		bool? confirmed;

		// The delete path uses a stronger dialog that names the circuit and shows the warnings;
		// otherwise a plain "are you sure" notice is shown.
		if (showDeleteAction)
		{
			confirmed = new MessageDialog5(programUI.DeleteCircuit + StringResolver.GetString(-280916254) + deleteContext.circuit.Name
				+ Environment.NewLine + Environment.NewLine + programUI.WarningAffectAllSharedCongregations
				+ Environment.NewLine + Environment.NewLine + programUI.WarningCannotBeUndone, programUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}
		else
		{
			confirmed = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		// A closed dialog (null) and a refusal (false) both cancel.
		if (confirmed != true)
			return;

		IsBusy = true;

		try
		{
			try
			{
				// showDeleteAction is passed on, so the call receives which of the two confirmed
				// actions was chosen.
				await connection.DeleteCircuitAsync(deleteContext.circuit.ID, default, showDeleteAction);

				deleteContext.circuit.Status = CircuitSharedCongregationStatuses.NotRequested;
				SelectedCircuit = null;
				SelectedPublicSpeakerCongregation = null;
				PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>();

				// The circuit is removed from the list only in the delete case.
				if (showDeleteAction)
					Circuits = Circuits.Where(deleteContext.IsDifferentCircuit).ToList();

				RaiseAllSharingProperties();
				// Reloads in order: the circuit, its congregations, pending updates, then the
				// country's circuit list.
				await GetCircuitAsync(deleteContext.circuit.ID);
				await RefreshCongregationsAsync();
				await SaveUpdatesAsync();
				await GetCircuitsInCountry();
			}
			catch (Exception ex)
			{
				// When the error message equals this resolved string, the circuit is joined again
				// before the error is shown.
				if (ex.Message == StringResolver.GetString(-280692362))
					await JoinCircuitAsync(deleteContext.circuit);

				ErrorMessage = ex.Message;
			}
		}
		finally
		{
			IsBusy = false;
		}
	}

	private async void RefreshCircuitFromRemote()
	{
		if (!CanManageSharing())
			return;

		var circuit = SelectedCircuit;
		var congregationID = appContext.CongregationSchedule.CircuitID;
		// Gives null when the schedule's CircuitID is not in CircuitsList.
		var congregationName = appContext.CircuitsList.FirstOrDefault(c => c.ID == congregationID)?.Name;

		var importCircuit = new CircuitTypeDialog(congregationName, circuit.Name)
		{
			Owner = Application.Current.MainWindow
		};

		if (importCircuit.ShowDialog() == true)
		{
			// Loads the selected circuit again using the type chosen in the dialog.
			await LoadNewCircuit(circuit.ID, importCircuit.GetSelectedCircuitType(), circuit, congregationID, false);
		}
	}

	private async void ReconnectAsync()
	{
		if (!CanManageSharing())
			return;

		// Set before connecting, so ConnectAsync sees that there is data to send.
		appContext.HasPublicSpeakerSharingDataToSend1 = true;
		await ConnectAsync();
	}

	private async void RenameCircuit2()
	{
		if (!CanManageSharing())
			return;

		var circuit = SelectedCircuit;
		// Pre-fills the name bound to the dialog through DataContext.
		NewCircuitName = circuit.Name;
		var dialog = new SpaceBlockingDialog()
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		};

		// Returns when the dialog is cancelled, the name is blank, or the name is unchanged.
		if (dialog.ShowDialog() != true || string.IsNullOrWhiteSpace(NewCircuitName) || NewCircuitName == circuit.Name)
			return;

		IsBusy = true;

		try
		{
			// A null region is sent as an empty string. The local name changes only after the
			// remote update succeeds.
			await connection.UpdateCircuitAsync(circuit.ID, NewCircuitName, circuit.Country, circuit.Region ?? string.Empty, default);
			circuit.Name = NewCircuitName;
			appContext.MarkCircuitsChanged();
			await GetCircuitsInCountry();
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

	private sealed class ErrorMessageSetter
	{
		public string Message;
		public PublicSpeakerSharingViewModel2 Owner;

		/// <summary>
		/// Sets the message only when no polling is in progress.
		/// </summary>
		internal void SetErrorMessage()
		{
			if (!Owner.isPolling)
				Owner.ErrorMessage = Message;
		}
	}

	private sealed class PersonMatchFilter
	{
		public string CongregationId;
		public int PersonId;

		internal bool MatchesCongregationAndPerson(Person person)
		{
			return person.CongregationID == CongregationId && person.MatchesPersonIDOrID(PersonId);
		}

		internal bool MatchesHashedCongregationAndPerson(Person person)
		{
			// Here CongregationId holds a SHA-256 hex hash, which is compared with the hashed
			// congregation ID of the person.
			return EncryptionHelper.Sha256Hex(person.CongregationID) == CongregationId && person.MatchesPersonIDOrID(PersonId);
		}
	}

	private sealed class NewerRecordFilter
	{
		public JObject Reference;

		internal bool IsNewerThanReference(JObject record)
		{
			// True only when the record's numeric field is greater than the reference's and at
			// least one of two child entries exists under the same named object.
			if (record.Value<long>(StringResolver.GetString(-280691108)) > Reference.Value<long>(StringResolver.GetString(-280920001)))
			{
				return record[StringResolver.GetString(-280758261)]?[StringResolver.GetString(-280908591)] != null
					|| record[StringResolver.GetString(-280758261)]?[StringResolver.GetString(-280763467)] != null;
			}

			return false;
		}
	}

	private sealed class OutlineNumberMatcher
	{
		public Outline Outline;

		internal bool HasNumber(int number)
		{
			return number == Outline.Number;
		}
	}

	private sealed class DocumentChangeContext
	{
		public DocumentSnapshot Snapshot;
		public JObject Reference;
		public PublicSpeakerSharingViewModel2 Owner;

		/// <summary>
		/// These members match a congregation or request to the changed document by its ID.
		/// </summary>
		internal bool MatchesSpeakerCongregation(PublicSpeakerCongregation congregation)
		{
			return congregation.ID == Snapshot.Id;
		}

		internal bool MatchesDocument(PublicSpeakerRequestItem request)
		{
			return request.DocumentID == Snapshot.Id;
		}

		internal bool MatchesReferenceRecord(JToken record)
		{
			// Requires the same key value as the reference record and an owner field equal to this
			// congregation's hash.
			return (string)record[StringResolver.GetString(-280967211)] == (string)Reference[StringResolver.GetString(-280967211)]
				&& (string)record[StringResolver.GetString(-281004446)] == Owner.CongregationIDHash;
		}
	}

	private sealed class RequestMatchFilter
	{
		public PublicSpeakerRequestItem Request;
		public Func<Assignment, bool> AssignmentFilter;

		internal bool MatchesRequestId(Assignment assignment)
		{
			return assignment.RequestID == Request.ID;
		}
	}

	private sealed class CircuitRequestFilter
	{
		public string CircuitId;
		public Func<PublicSpeakerRequestItem, bool> RequestPredicate;

		internal bool IsActiveCircuitRequest(PublicSpeakerRequestItem request)
		{
			// A request is active when it belongs to this circuit, was sent, is not deleted, and
			// CanSendRequest accepts it.
			return request.CircuitID == CircuitId && request.Sent && !request.Deleted && CanSendRequest(request);
		}
	}

	private sealed class RequestHistoryFormatter
	{
		public ProgramUI ProgramUi;
		public PublicSpeakerSharingViewModel2 Owner;

		/// <summary>
		/// The first line joins the local-time date, a record field and the status text. For each
		/// changed property, any previous values come first with one prefix, and the current values
		/// follow with a second prefix. Without previous values, a third prefix is used, so 1
		/// previous and 2 current values give 3 lines.
		/// </summary>
		internal string BuildRequestSummary(JObject record)
		{
			var status = (PublicSpeakerRequestStatuses)record.Value<int>(StringResolver.GetString(-280941415));
			var statusText = UiLabelResolver.GetSpeakerRequestSummary(ProgramUi, status, record.Value<bool>(StringResolver.GetString(-281006050)));
			var date = record.Value<DateTime>(StringResolver.GetString(-280758227)).ToLocalTime().ToString(Owner.appContext.Settings.LogDateFormat);

			var lines = new List<string>
			{
				date + StringResolver.GetString(-280692352) + record.Value<string>(StringResolver.GetString(-280969035)) + StringResolver.GetString(-280692352) + statusText
			};

			var references = (JObject)record[StringResolver.GetString(-280692332)];

			foreach (var property in ((JObject)record[StringResolver.GetString(-280758261)]).Properties())
			{
				var currentLines = Owner.BuildRequestHistoryLines(property.Name, (JArray)property.Value, references);
				var previous = record[StringResolver.GetString(-280758241)]?[property.Name] as JArray;

				if (previous != null)
				{
					lines.AddRange(Owner.BuildRequestHistoryLines(property.Name, previous, references)
						.Select(line => StringResolver.GetString(-280692307) + line));
				}

				lines.AddRange(currentLines.Select(line => previous != null
					? StringResolver.GetString(-280692328) + line
					: StringResolver.GetString(-280692243) + line));
			}

			return string.Join(Environment.NewLine, lines);
		}
	}

	private sealed class CongregationIdMatcher
	{
		public string CongregationId;

		internal bool MatchesSpeakerId(PublicSpeakerCongregation congregation)
		{
			return congregation.ID == CongregationId;
		}

		internal bool MatchesHashedSharedCongregation(PublicSpeakerCongregation congregation)
		{
			// The hashed match also requires the congregation to be shared.
			return congregation.Shared && EncryptionHelper.Sha256Hex(congregation.ID) == CongregationId;
		}
	}
}
