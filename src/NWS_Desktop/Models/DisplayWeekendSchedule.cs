/*
 * Flat, display-only row for one weekend meeting date: the public talk with its speaker,
 * congregation and outline, plus notes, song, flags, and the names on several duties. Each duty is
 * a Name string paired with an Away flag (PublicSpeaker, Chairman, WatchtowerReader, Custom1,
 * Custom2 and Hospitality), and the two halves of each pair are not linked, so the caller sets
 * both. All members are plain fields behind get and set, with no notifications or checks. The
 * string fields start as null, so code that shows them must handle null.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class DisplayWeekendSchedule
    {
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Null until assigned. PublicSpeakerID and CongregationID below refer to the speaker by
        /// key, and nothing here keeps the name and those keys in agreement.
        /// </summary>
        private string publicSpeakerName;

        public string PublicSpeakerName
        {
            get { return publicSpeakerName; }
            set { publicSpeakerName = value; }
        }

        private bool publicSpeakerAway = false;

        public bool PublicSpeakerAway
        {
            get { return publicSpeakerAway; }
            set { publicSpeakerAway = value; }
        }

        private string publicSpeakerContactDetails;

        public string PublicSpeakerContactDetails
        {
            get { return publicSpeakerContactDetails; }
            set { publicSpeakerContactDetails = value; }
        }


        /// <summary>
        /// PublicTalkOnline and PublicTalkJWStream are separate flags, and nothing prevents both
        /// from being true at once.
        /// </summary>
        private bool publicTalkOnline = false;

        public bool PublicTalkOnline
        {
            get { return publicTalkOnline; }
            set { publicTalkOnline = value; }
        }

        private bool publicTalkJWStream = false;

        public bool PublicTalkJWStream
        {
            get { return publicTalkJWStream; }
            set { publicTalkJWStream = value; }
        }

        private string congregation;

        public string Congregation
        {
            get { return congregation; }
            set { congregation = value; }
        }

        private string publicTalk;

        public string PublicTalk
        {
            get { return publicTalk; }
            set { publicTalk = value; }
        }

        /// <summary>
        /// LocalNotes and PublicNotes are stored as given. NotesDisplay is a third, separate
        /// string, so whatever fills the row decides what goes there, and HasNotes is likewise not
        /// computed from any of them.
        /// </summary>
        private string localNotes;

        public string LocalNotes
        {
            get { return localNotes; }
            set { localNotes = value; }
        }

        private string publicNotes;

        public string PublicNotes
        {
            get { return publicNotes; }
            set { publicNotes = value; }
        }

        private string notesDisplay;

        public string NotesDisplay
        {
            get { return notesDisplay; }
            set { notesDisplay = value; }
        }

        private bool hasNotes = false;

        public bool HasNotes
        {
            get { return hasNotes; }
            set { hasNotes = value; }
        }

        /// <summary>
        /// Plain flag; setting it clears none of the assignment fields, so a display must check it
        /// before showing them.
        /// </summary>
        private bool noMeeting = false;

        public bool NoMeeting
        {
            get { return noMeeting; }
            set { noMeeting = value; }
        }

        /// <summary>
        /// Nullable, so null can mean no song was set, which a plain int could not express
        /// separately from 0.
        /// </summary>
        private int? openingSong;

        public int? OpeningSong
        {
            get { return openingSong; }
            set { openingSong = value; }
        }

        private bool speakerConfirmed = false;

        public bool SpeakerConfirmed
        {
            get { return speakerConfirmed; }
            set { speakerConfirmed = value; }
        }

        /// <summary>
        /// Starts at 0; the class gives no meaning to particular values and does no range check.
        /// </summary>
        private int hospitalityStatus = 0;

        public int HospitalityStatus
        {
            get { return hospitalityStatus; }
            set { hospitalityStatus = value; }
        }

        private string chairmanName;

        public string ChairmanName
        {
            get { return chairmanName; }
            set { chairmanName = value; }
        }

        private bool chairmanAway = false;

        public bool ChairmanAway
        {
            get { return chairmanAway; }
            set { chairmanAway = value; }
        }

        private string watchtowerReaderName;

        public string WatchtowerReaderName
        {
            get { return watchtowerReaderName; }
            set { watchtowerReaderName = value; }
        }

        private bool watchtowerReaderAway = false;

        public bool WatchtowerReaderAway
        {
            get { return watchtowerReaderAway; }
            set { watchtowerReaderAway = value; }
        }

        private string custom1Name;

        public string Custom1Name
        {
            get { return custom1Name; }
            set { custom1Name = value; }
        }

        private bool custom1Away = false;

        public bool Custom1Away
        {
            get { return custom1Away; }
            set { custom1Away = value; }
        }

        private string custom2Name;

        public string Custom2Name
        {
            get { return custom2Name; }
            set { custom2Name = value; }
        }

        private bool custom2Away = false;

        public bool Custom2Away
        {
            get { return custom2Away; }
            set { custom2Away = value; }
        }

        private string hospitalityName;

        public string HospitalityName
        {
            get { return hospitalityName; }
            set { hospitalityName = value; }
        }

        private bool hospitalityAway = false;

        public bool HospitalityAway
        {
            get { return hospitalityAway; }
            set { hospitalityAway = value; }
        }

        private bool hasPublicTalkAssignment = false;
        /// <summary>
        /// Set by the caller; not derived from PublicTalk, PublicSpeakerName or OutlineNumber.
        /// </summary>
        public bool HasPublicTalkAssignment
        {
            get { return hasPublicTalkAssignment; }
            set { hasPublicTalkAssignment = value; }
        }

        /// <summary>
        /// Nullable, so it can hold no event type at all; HasEvent below is a separate flag and is
        /// not tied to whether this has a value.
        /// </summary>
        private EventTypes? congregationEventType;
        public EventTypes? CongregationEventType
        {
            get { return congregationEventType; }
            set { congregationEventType = value; }
        }

        private bool hasEvent = false;
        public bool HasEvent
        {
            get { return hasEvent; }
            set { hasEvent = value; }
        }

        private PublicSpeakerRequestStatuses publicSpeakerSharingRequestStatus;

        public PublicSpeakerRequestStatuses PublicSpeakerSharingRequestStatus
        {
            get { return publicSpeakerSharingRequestStatus; }
            set { publicSpeakerSharingRequestStatus = value; }
        }

        /// <summary>
        /// CongregationID is text while PublicSpeakerID is an int; if never assigned, they stay
        /// null and 0.
        /// </summary>
        private string congregationID;

        public string CongregationID
        {
            get { return congregationID; }
            set { congregationID = value; }
        }

        private int publicSpeakerID;

        public int PublicSpeakerID
        {
            get { return publicSpeakerID; }
            set { publicSpeakerID = value; }
        }


        /// <summary>
        /// Non-nullable unlike OpeningSong, so a row with no outline set reads as 0.
        /// </summary>
        private int outlineNumber;

        public int OutlineNumber
        {
            get { return outlineNumber; }
            set { outlineNumber = value; }
        }
    }
}
