/*
 * Filters public speaker requests, approvals, assignments and schedules for the sharing screen,
 * refreshes circuit and congregation data from the sharing service, and joins the user to a
 * circuit. The nested context classes each hold a captured date, circuit, request, approval or
 * outline, so their methods can be passed to LINQ calls as predicates. RefreshCongregationData and
 * JoinSharing both write each service result into SharingStatus and ErrorMessage, and set
 * Connecting before their service calls. Both are async void, so callers cannot await them or
 * observe their exceptions.
 */
namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
	public sealed partial class PublicSpeakerSharingViewModel : global::MicroMvvm.ObservableObject
	{
		private sealed partial class CongregationRequestFilter
		{
			/// <summary>
			/// Matches only requests from this user's own congregation that ask for Date on at
			/// least one requested date. NewRequest, Edited and RepliedApprovals requests then
			/// match outright. Confirmed and ConfirmedUpdated requests match only if an approval on
			/// that day is Confirmed, and every other status fails. For example, an Edited request
			/// asking for the Date day matches, but a Confirmed request whose approval for that day
			/// is not Confirmed does not.
			/// </summary>
			internal bool MatchesRequest(global::NWS_Desktop.Models.PublicSpeakerRequest a)
			{
				if (a.RequesterCongregationID == this.Owner._nwsDataObject.Congregation.ID)
				{
					// The predicate is created once on first use and kept in DateMatcher, so Date
					// must be set before the first call.
					if (global::System.Linq.Enumerable.Any<global::System.DateTime>(a.RequestedDates, this.DateMatcher ?? (this.DateMatcher = this.IsSameDate)))
					{
						if (a.RequestStatus != global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.NewRequest && a.RequestStatus != global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.Edited && a.RequestStatus != global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.RepliedApprovals)
						{
							if (a.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.Confirmed || a.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.ConfirmedUpdated)
							{
								// The approval predicate is cached in ApprovalMatcher in the same
								// lazy way as DateMatcher.
								return global::System.Linq.Enumerable.Any<global::NWS_Desktop.Models.PublicSpeakerRequestApproval>(a.PublicSpeakerRequestApprovals, this.ApprovalMatcher ?? (this.ApprovalMatcher = this.IsConfirmedApprovalOnDate));
							}
							return false;
						}
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Compares only the calendar day, so 10:00 and 18:30 on the same date count as equal.
			/// </summary>
			internal bool IsSameDate(global::System.DateTime a)
			{
				return a.Date == this.Date.Date;
			}

			/// <summary>
			/// True only for an approval on the same day as Date whose status is Confirmed.
			/// </summary>
			internal bool IsConfirmedApprovalOnDate(global::NWS_Desktop.Models.PublicSpeakerRequestApproval a)
			{
				return a.Date.Date == this.Date.Date && a.Status == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestApprovalStatuses.Confirmed;
			}

			/// <summary>
			/// Applies the same day-and-Confirmed test as IsConfirmedApprovalOnDate.
			/// </summary>
			internal bool IsApprovalConfirmedOnDate(global::NWS_Desktop.Models.PublicSpeakerRequestApproval a)
			{
				return a.Date.Date == this.Date.Date && a.Status == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestApprovalStatuses.Confirmed;
			}

			/// <summary>
			/// Requires the same day as Date and a LanguageGroupID of -2.
			/// </summary>
			internal bool IsSpecialGroupMeetingOnDate(global::NWS_Desktop.Models.WeekendMeetingSchedule a)
			{
				return a.Date.Date == this.Date.Date && a.LanguageGroupID == -2;
			}
		}

		/// <summary>
		/// Asks the user to confirm, then resubmits every circuit that passes the approved-state
		/// filter and reconnects to the circuit that was selected at the start.
		/// </summary>
		private async void RefreshCongregationData()
		{
			// ShowDialog returns a nullable bool, and GetValueOrDefault treats a null result like
			// Cancel, so nothing is changed.
			if (!new global::PublicSpeakerSharing.MessageDialog5(string.Concat(this._nwsDataObject.ProgramUI.RefreshCongregationsAndSpeakers, global::System.Environment.NewLine, global::System.Environment.NewLine, this._nwsDataObject.ProgramUI.AreYouSure), this._nwsDataObject.ProgramUI.AppDataAutomaticallyRefreshed) { Owner = global::System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
			{
				return;
			}
			// Saved before any await, so the final reconnect uses the circuit selected when the
			// refresh began, even if SelectedCircuit changes meanwhile.
			global::NWS_Desktop.Models.Circuit previousCircuit = this.SelectedCircuit;
			this.SharingStatus = global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Connecting;
			// The filter delegate is stored in a static field on first use and reused by later
			// refreshes.
			global::System.Func<global::NWS_Desktop.Models.Circuit, bool> circuitFilter = global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.DelegateCache.CircuitDisabledFilter;
			if (circuitFilter == null)
			{
				circuitFilter = global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.DelegateCache.Instance.IsApprovedCircuitState;
				global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.DelegateCache.CircuitDisabledFilter = circuitFilter;
			}
			// ToList takes a snapshot, so the loop covers the circuits present when it started
			// even if CircuitsList changes during the awaits.
			foreach (global::NWS_Desktop.Models.Circuit circuit in global::System.Linq.Enumerable.ToList<global::NWS_Desktop.Models.Circuit>(global::System.Linq.Enumerable.Where<global::NWS_Desktop.Models.Circuit>(this._nwsDataObject.CircuitsList, circuitFilter)))
			{
				this.ConnectingMessage = string.Concat(this._nwsDataObject.ProgramUI.Connecting, this._nwsDataObject.ProgramUI.SPACECHAR, circuit.Name);
				// An Error from either call ends the whole refresh at once. Remaining circuits are
				// skipped, the reconnect never runs, and SharingStatus stays Error with its
				// message.
				global::System.ValueTuple<global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates, string> result = await this._nwsDataObject.PublicSpeakerSharingConnector.ApplyCircuitSharingStatusAsync(circuit.ID);
				this.SharingStatus = result.Item1;
				this.ErrorMessage = result.Item2;
				if (this.SharingStatus == global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Error)
				{
					return;
				}
				result = await this._nwsDataObject.PublicSpeakerSharingConnector.SubmitCircuitAsync(circuit, true);
				this.SharingStatus = result.Item1;
				this.ErrorMessage = result.Item2;
				if (this.SharingStatus == global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Error)
				{
					return;
				}
			}
			// Zeroing this timestamp comes just before the reconnect, which receives false as its
			// second argument.
			this._nwsDataObject.DataTimestamps.PublicSpeakerSharingCongregationsAndSpeakersTimestamp = 0L;
			await this.ConnectToCircuitAndSync(previousCircuit, false);
		}

		private sealed class DateFilterContext
		{
			public global::System.DateTime Date;

			internal bool IsSameDay(global::NWS_Desktop.Models.DisplayWeekendSchedule a)
			{
				return a.Date.Date == this.Date.Date;
			}
		}

		/// <summary>
		/// Holds the circuit that IsSameCircuit compares against.
		/// </summary>
		private sealed class CircuitMatchContext
		{
			public global::NWS_Desktop.Models.Circuit Circuit;

			internal bool IsSameCircuit(global::NWS_Desktop.Models.Circuit a)
			{
				// Either a name or an ID match is enough, so a circuit with the same name but a
				// different ID still matches.
				return a.Name == this.Circuit.Name || a.ID == this.Circuit.ID;
			}
		}

		private sealed class AwayTalkMatchContext
		{
			public global::System.DateTime Date;

			public global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.RequestIdFilter RequestFilter;

			/// <summary>
			/// Matches away public talks on Date that go to the congregation which made the
			/// selected request. The selected request is read on every call, so it must be set.
			/// </summary>
			internal bool IsAwayTalkOnDate(global::NWS_Desktop.Models.Assignment a)
			{
				if (a.Type == global::NWS_Desktop.UI_Objects.Enums.AssignmentTypes.AwayPublicTalk && a.Date.Date == this.Date.Date)
				{
					return a.OutgoingTalkCongregationID == this.RequestFilter.Owner.SelectedPublicSpeakerRequest.RequesterCongregationID;
				}
				return false;
			}
		}

		private sealed class RequestAssignmentContext
		{
			public global::NWS_Desktop.Models.PublicSpeakerRequestApproval Approval;

			public global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel Owner;

			public global::System.Func<global::NWS_Desktop.Models.Assignment, bool> AssignmentMatcher;

			/// <summary>
			/// Pairs an assignment with the selected request by same day and RequestID.
			/// IsRequestAssignmentMatch applies the same test.
			/// </summary>
			internal bool IsAssignmentOnRequestDate(global::NWS_Desktop.Models.Assignment a)
			{
				return a.Date.Date == this.Approval.Date.Date && a.RequestID == this.Owner.SelectedPublicSpeakerRequest.ID;
			}

			internal bool IsRequestAssignmentMatch(global::NWS_Desktop.Models.Assignment a)
			{
				return a.Date.Date == this.Approval.Date.Date && a.RequestID == this.Owner.SelectedPublicSpeakerRequest.ID;
			}
		}

		/// <summary>
		/// Checks the join limit, asks for a circuit type, updates local circuit data, syncs this
		/// congregation, and then loads the chosen circuit's congregations.
		/// </summary>
		private async void JoinSharing()
		{
			// Yields an empty string when no circuit passes IsScheduledCircuitMatch.
			string primaryCircuitName = global::System.Linq.Enumerable.FirstOrDefault<global::NWS_Desktop.Models.Circuit>(this._nwsDataObject.CircuitsList, this.IsScheduledCircuitMatch)?.Name ?? string.Empty;
			// Once the limit is reached, the method only shows the primary and guest circuit names
			// and returns without joining.
			if (this.MyCircuitsList.Count >= global::NWS_Desktop.UI_Objects.ProgramConstants.MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS)
			{
				string guestCircuitNames = string.Empty;
				foreach (global::NWS_Desktop.Models.Circuit circuit in global::System.Linq.Enumerable.Where<global::NWS_Desktop.Models.Circuit>(this.MyCircuitsList, this.IsOtherCircuit))
				{
					// Appends each guest name followed by a resolved separator string, and the
					// next line strips trailing commas and spaces.
					guestCircuitNames = string.Concat(guestCircuitNames, circuit.Name, global::StringResolver.GetString(-280914452));
				}
				guestCircuitNames = guestCircuitNames.TrimEnd(',', ' ');
				new global::PublicSpeakerSharing.MessageDialog(string.Concat(new string[] { this._nwsDataObject.ProgramUI.JoinedMaximumCircuits, global::System.Environment.NewLine, global::System.Environment.NewLine, this._nwsDataObject.ProgramUI.PrimaryCircuit, global::StringResolver.GetString(-280916254), primaryCircuitName, global::System.Environment.NewLine, this._nwsDataObject.ProgramUI.GuestCircuit, global::StringResolver.GetString(-280916254), guestCircuitNames }), string.Empty) { Owner = global::System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
				return;
			}
			// Cancelling this dialog, or closing it with no result, leaves all data untouched.
			if (!new global::PublicSpeakerSharing.CircuitTypeDialog { Owner = global::System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
			{
				return;
			}
			global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.CircuitCongregationFilter congregationFilter = new global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.CircuitCongregationFilter();
			if (this.SelectedCircuitType == global::NWS_Desktop.UI_Objects.Enums.CircuitSharedTypes.Primary)
			{
				// Only a primary join moves the congregation schedule to the selected circuit's
				// ID.
				this._nwsDataObject.CongregationSchedule.CircuitID = this.SelectedCircuit.ID;
			}
			else if (string.IsNullOrWhiteSpace(primaryCircuitName))
			{
				// A guest join needs a primary circuit name, so without one a message is shown and
				// nothing is changed.
				new global::PublicSpeakerSharing.TwoLineMessageWindow(this._nwsDataObject.ProgramUI.PublicSpeakerSharingJoinCircuitAsGuestNoCircuitName, this._nwsDataObject.ProgramUI.PublicSpeakerSharingCircuitMissing1) { Owner = global::System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
				return;
			}
			// If a local circuit with the same name exists, it and all its congregations are moved
			// to the selected circuit's ID and marked Requested. Otherwise the selected circuit
			// itself is marked Requested and passed to AddUpdateCircuit.
			congregationFilter.circuit = global::System.Linq.Enumerable.FirstOrDefault<global::NWS_Desktop.Models.Circuit>(this._nwsDataObject.CircuitsList, this.HasSelectedCircuitName);
			if (congregationFilter.circuit != null)
			{
				foreach (global::NWS_Desktop.Models.PublicSpeakerCongregation congregation in global::System.Linq.Enumerable.ToList<global::NWS_Desktop.Models.PublicSpeakerCongregation>(global::System.Linq.Enumerable.Where<global::NWS_Desktop.Models.PublicSpeakerCongregation>(this._nwsDataObject.PublicSpeakerCongregationsList, congregationFilter.IsInCircuit)))
				{
					congregation.CircuitID = this.SelectedCircuit.ID;
				}
				congregationFilter.circuit.ID = this.SelectedCircuit.ID;
				congregationFilter.circuit.Status = global::NWS_Desktop.UI_Objects.Enums.CircuitSharedCongregationStatuses.Requested;
			}
			else
			{
				this.SelectedCircuit.Status = global::NWS_Desktop.UI_Objects.Enums.CircuitSharedCongregationStatuses.Requested;
				this._nwsDataObject.AddUpdateCircuit(this.SelectedCircuit, false);
			}
			// The sync and the congregation fetch each set Connecting before they start and copy
			// their result afterwards.
			this.SharingStatus = global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Connecting;
			global::System.ValueTuple<global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates, string> result = await this._nwsDataObject.PublicSpeakerSharingConnector.SyncMyCongregationPublic(this.SelectedCircuit.ID);
			this.SharingStatus = result.Item1;
			this.ErrorMessage = result.Item2;
			// The congregation list is fetched only if the sync did not fail, so an Error keeps
			// the sync's message.
			if (this.SharingStatus != global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Error)
			{
				this.SharingStatus = global::NWS_Desktop.UI_Objects.Enums.SharingRequestStates.Connecting;
				result = await this.GetSelectedCircuitPublicCongregationsList(this.SelectedCircuit);
				this.SharingStatus = result.Item1;
				this.ErrorMessage = result.Item2;
			}
			// These notifications and the switch to MyCircuitsSelected happen whether or not
			// either service call failed.
			this.RaisePropertyChanged(global::StringResolver.GetString(-280692888));
			this.RaisePropertyChanged(global::StringResolver.GetString(-280692921));
			this.MyCircuitsSelected = true;
		}

		private sealed class ApprovalFilterContext
		{
			public bool IncludeAllApprovals;

			public global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses RequestStatus;

			public global::NWS_Desktop.Models.PublicSpeakerRequest Request;

			public global::NWS_Desktop.UI_Objects.Enums.AssignmentTypes AssignmentType;

			public global::System.Collections.Generic.List<global::NWS_Desktop.Models.PublicSpeakerRequestApproval> Approvals;

			public global::System.Func<global::NWS_Desktop.Models.WeekendMeetingSchedule, bool> ScheduleMatcher;

			/// <summary>
			/// Cancelled approvals never pass. With IncludeAllApprovals false, every other approval
			/// passes when the request is RepliedApprovals, Confirmed or ConfirmedUpdated. With it
			/// true, the request must be Confirmed or ConfirmedUpdated and the approval itself
			/// Confirmed.
			/// </summary>
			internal bool IsActiveApproval(global::NWS_Desktop.Models.PublicSpeakerRequestApproval a)
			{
				if (a.Status != global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestApprovalStatuses.Cancelled)
				{
					if (!this.IncludeAllApprovals)
					{
						return this.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.RepliedApprovals || this.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.Confirmed || this.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.ConfirmedUpdated;
					}
					return (this.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.Confirmed || this.RequestStatus == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.ConfirmedUpdated) && a.Status == global::NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestApprovalStatuses.Confirmed;
				}
				return false;
			}

			/// <summary>
			/// Builds a fresh MeetingDateFilter for each schedule. It passes only when
			/// LanguageGroupID is -2 and some approval in Approvals satisfies IsOnMeetingDate for
			/// that schedule.
			/// </summary>
			internal bool IsSpecialGroupMeeting(global::NWS_Desktop.Models.WeekendMeetingSchedule a)
			{
				global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.MeetingDateFilter dateFilter = new global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel.MeetingDateFilter();
				dateFilter.Schedule = a;
				return dateFilter.Schedule.LanguageGroupID == -2 && global::System.Linq.Enumerable.Any<global::NWS_Desktop.Models.PublicSpeakerRequestApproval>(this.Approvals, dateFilter.IsOnMeetingDate);
			}
		}

		private sealed class OutlineMatchContext
		{
			public global::NWS_Desktop.Models.Outline Outline;

			internal bool IsOutlineAssignment(global::NWS_Desktop.Models.Assignment a)
			{
				// Only public talk assignments that carry this outline's number
				// count.
				return a.Type == global::NWS_Desktop.UI_Objects.Enums.AssignmentTypes.PublicTalk && a.OutlineNumber == this.Outline.Number;
			}
		}

		private sealed class ApprovalAssignmentContext
		{
			public global::NWS_Desktop.Models.PublicSpeakerRequestApproval Approval;

			public global::NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel Owner;

			public global::System.Func<global::NWS_Desktop.Models.Assignment, bool> AssignmentMatcher;

			/// <summary>
			/// Same-day and RequestID test against the selected request, which
			/// IsRequestAssignmentOnDate repeats.
			/// </summary>
			internal bool IsAssignmentOnApprovalDate(global::NWS_Desktop.Models.Assignment a)
			{
				return a.Date.Date == this.Approval.Date.Date && a.RequestID == this.Owner.SelectedPublicSpeakerRequest.ID;
			}

			internal bool IsRequestAssignmentOnDate(global::NWS_Desktop.Models.Assignment a)
			{
				return a.Date.Date == this.Approval.Date.Date && a.RequestID == this.Owner.SelectedPublicSpeakerRequest.ID;
			}
		}
	}
}
