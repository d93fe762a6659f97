using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    /// <summary>
    /// What the piece src/PublicSpeakerSharing/PublicSpeakerSharingViewModel.RefreshCongregationsAndJoin.cs (the refresh of all approved circuits,
    /// the join and their filters) calls and no built file holds: the fields of its filters and the circuit tests.
    /// </summary>
    public partial class PublicSpeakerSharingViewModel
    {
        private sealed partial class CongregationRequestFilter
        {
            public PublicSpeakerSharingViewModel Owner;

            public DateTime Date;

            public Func<DateTime, bool> DateMatcher;

            public Func<PublicSpeakerRequestApproval, bool> ApprovalMatcher;
        }

        private sealed class RequestIdFilter
        {
            public PublicSpeakerSharingViewModel Owner;
        }

        private sealed class CircuitCongregationFilter
        {
            public Circuit circuit;

            internal bool IsInCircuit(PublicSpeakerCongregation congregation) => congregation.CircuitID == circuit.ID;
        }

        private sealed class MeetingDateFilter
        {
            public WeekendMeetingSchedule Schedule;

            internal bool IsOnMeetingDate(PublicSpeakerRequestApproval approval) => approval.Date.Date == Schedule.Date.Date;
        }

        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new DelegateCache();

            public static Func<Circuit, bool> CircuitDisabledFilter;

            internal bool IsApprovedCircuitState(Circuit circuit) => circuit.Status == CircuitSharedCongregationStatuses.Approved;
        }

        private bool IsScheduledCircuitMatch(Circuit circuit) => circuit.ID == _nwsDataObject.CongregationSchedule.CircuitID;

        private bool IsOtherCircuit(Circuit circuit) => circuit.ID != _nwsDataObject.CongregationSchedule.CircuitID;

        private bool HasSelectedCircuitName(Circuit circuit) => circuit.Name.Trim() == SelectedCircuit.Name.Trim();
    }
}
