/*
 * Flat, display-only row for one date of the away public talk schedule: a date with its month
 * label, two flags, and twelve numbered speaker slots. Each slot N is spread over three parallel
 * properties, SpeakerNAssignmentText, SpeakerNAvailability and SpeakerNSharingRequestStatus, so
 * code that fills or reads slot N must use the same N in all three. Nothing here raises change
 * notifications or validates, and every property is a plain field behind a get and set. Whatever
 * builds the row must therefore set every value it needs before the row is shown.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// No constructor logic: a new instance has Date at default(DateTime), every text empty, both
    /// flags false, and every availability and status at its enum's zero value.
    /// </summary>
    public class DisplayAwayPublicTalkSchedule
    {
        /// <summary>
        /// Stored exactly as assigned, time of day included; nothing here strips the time or checks
        /// the range.
        /// </summary>
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Stored independently of Date: assigning Date does not update this text, so the caller
        /// must set both together to keep them matching.
        /// </summary>
        private string month = string.Empty;

        public string Month
        {
            get { return month; }
            set { month = value; }
        }

        /// <summary>
        /// Plain flag set by the caller; it is not computed from the date or from any slot.
        /// </summary>
        private bool hasEvent = false;

        public bool HasEvent
        {
            get { return hasEvent; }
            set { hasEvent = value; }
        }

        /// <summary>
        /// Also set only by the caller. No member here counts the slots, so nothing keeps this flag
        /// in step with the twelve texts or availabilities.
        /// </summary>
        private bool tooManySpeakersAway = false;

        public bool TooManySpeakersAway
        {
            get { return tooManySpeakersAway; }
            set { tooManySpeakersAway = value; }
        }

        /// <summary>
        /// First of twelve text slots. It starts as empty text rather than null, so an untouched
        /// slot reads as empty, though a caller can still assign null through the setter.
        /// </summary>
        private string speaker1AssignmentText = string.Empty;

        public string Speaker1AssignmentText
        {
            get { return speaker1AssignmentText; }
            set { speaker1AssignmentText = value; }
        }

        private string speaker2AssignmentText = string.Empty;

        public string Speaker2AssignmentText
        {
            get { return speaker2AssignmentText; }
            set { speaker2AssignmentText = value; }
        }

        private string speaker3AssignmentText = string.Empty;

        public string Speaker3AssignmentText
        {
            get { return speaker3AssignmentText; }
            set { speaker3AssignmentText = value; }
        }

        private string speaker4AssignmentText = string.Empty;

        public string Speaker4AssignmentText
        {
            get { return speaker4AssignmentText; }
            set { speaker4AssignmentText = value; }
        }

        private string speaker5AssignmentText = string.Empty;

        public string Speaker5AssignmentText
        {
            get { return speaker5AssignmentText; }
            set { speaker5AssignmentText = value; }
        }

        /// <summary>
        /// The slots are separate named properties, not a collection, so per-slot code has to
        /// address each property by its own name.
        /// </summary>
        private string speaker6AssignmentText = string.Empty;

        public string Speaker6AssignmentText
        {
            get { return speaker6AssignmentText; }
            set { speaker6AssignmentText = value; }
        }

        private string speaker7AssignmentText = string.Empty;

        public string Speaker7AssignmentText
        {
            get { return speaker7AssignmentText; }
            set { speaker7AssignmentText = value; }
        }

        private string speaker8AssignmentText = string.Empty;

        public string Speaker8AssignmentText
        {
            get { return speaker8AssignmentText; }
            set { speaker8AssignmentText = value; }
        }

        private string speaker9AssignmentText = string.Empty;

        public string Speaker9AssignmentText
        {
            get { return speaker9AssignmentText; }
            set { speaker9AssignmentText = value; }
        }

        private string speaker10AssignmentText = string.Empty;

        public string Speaker10AssignmentText
        {
            get { return speaker10AssignmentText; }
            set { speaker10AssignmentText = value; }
        }

        private string speaker11AssignmentText = string.Empty;

        public string Speaker11AssignmentText
        {
            get { return speaker11AssignmentText; }
            set { speaker11AssignmentText = value; }
        }

        /// <summary>
        /// Last text slot: numbering is 1-based and ends at twelve, so there is no property for a
        /// thirteenth speaker and any walk over the slots stops at 12.
        /// </summary>
        private string speaker12AssignmentText = string.Empty;

        public string Speaker12AssignmentText
        {
            get { return speaker12AssignmentText; }
            set { speaker12AssignmentText = value; }
        }

        /// <summary>
        /// Availability for slot 1. With no initializer, each availability field starts at the zero
        /// value of PublicTalkOutlineAvailabilityTypes, so an untouched slot reports that value,
        /// whatever member it is.
        /// </summary>
        private PublicTalkOutlineAvailabilityTypes speaker1Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker1Availability
        {
            get { return speaker1Availability; }
            set { speaker1Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker2Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker2Availability
        {
            get { return speaker2Availability; }
            set { speaker2Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker3Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker3Availability
        {
            get { return speaker3Availability; }
            set { speaker3Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker4Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker4Availability
        {
            get { return speaker4Availability; }
            set { speaker4Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker5Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker5Availability
        {
            get { return speaker5Availability; }
            set { speaker5Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker6Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker6Availability
        {
            get { return speaker6Availability; }
            set { speaker6Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker7Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker7Availability
        {
            get { return speaker7Availability; }
            set { speaker7Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker8Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker8Availability
        {
            get { return speaker8Availability; }
            set { speaker8Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker9Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker9Availability
        {
            get { return speaker9Availability; }
            set { speaker9Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker10Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker10Availability
        {
            get { return speaker10Availability; }
            set { speaker10Availability = value; }
        }

        private PublicTalkOutlineAvailabilityTypes speaker11Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker11Availability
        {
            get { return speaker11Availability; }
            set { speaker11Availability = value; }
        }

        /// <summary>
        /// Last availability slot; it pairs with Speaker12AssignmentText above and
        /// Speaker12SharingRequestStatus below.
        /// </summary>
        private PublicTalkOutlineAvailabilityTypes speaker12Availability;

        public PublicTalkOutlineAvailabilityTypes Speaker12Availability
        {
            get { return speaker12Availability; }
            set { speaker12Availability = value; }
        }

        /// <summary>
        /// Sharing request status for slot 1. Like availability, it starts at its enum's zero value
        /// and is independent of the slot's text, so a slot with empty text can still carry any
        /// status that was assigned to it.
        /// </summary>
        private PublicSpeakerRequestStatuses speaker1SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker1SharingRequestStatus
        {
            get { return speaker1SharingRequestStatus; }
            set { speaker1SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker2SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker2SharingRequestStatus
        {
            get { return speaker2SharingRequestStatus; }
            set { speaker2SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker3SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker3SharingRequestStatus
        {
            get { return speaker3SharingRequestStatus; }
            set { speaker3SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker4SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker4SharingRequestStatus
        {
            get { return speaker4SharingRequestStatus; }
            set { speaker4SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker5SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker5SharingRequestStatus
        {
            get { return speaker5SharingRequestStatus; }
            set { speaker5SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker6SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker6SharingRequestStatus
        {
            get { return speaker6SharingRequestStatus; }
            set { speaker6SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker7SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker7SharingRequestStatus
        {
            get { return speaker7SharingRequestStatus; }
            set { speaker7SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker8SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker8SharingRequestStatus
        {
            get { return speaker8SharingRequestStatus; }
            set { speaker8SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker9SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker9SharingRequestStatus
        {
            get { return speaker9SharingRequestStatus; }
            set { speaker9SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker10SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker10SharingRequestStatus
        {
            get { return speaker10SharingRequestStatus; }
            set { speaker10SharingRequestStatus = value; }
        }

        private PublicSpeakerRequestStatuses speaker11SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker11SharingRequestStatus
        {
            get { return speaker11SharingRequestStatus; }
            set { speaker11SharingRequestStatus = value; }
        }

        /// <summary>
        /// Last status slot, closing the twelfth text, availability and status triple.
        /// </summary>
        private PublicSpeakerRequestStatuses speaker12SharingRequestStatus;

        public PublicSpeakerRequestStatuses Speaker12SharingRequestStatus
        {
            get { return speaker12SharingRequestStatus; }
            set { speaker12SharingRequestStatus = value; }
        }
    }
}
