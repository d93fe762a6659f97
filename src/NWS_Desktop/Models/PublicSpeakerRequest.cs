/*
 * Models a public speaker request between a requester and a requested congregation, along with the
 * per-speaker approvals recorded against it. Both are observable objects serialized with
 * Newtonsoft.Json under short keys. The request keeps requested dates and speaker/outline entries
 * in ObservableCollections, and AddSpeaker and AddOutline build up those entries while raising
 * PropertyChanged. SetExpiryDate derives an expiry from the earliest requested date, and Delete
 * turns the request into a tombstone whose log keeps a shortened copy of RequestLog. Each approval
 * reads its speaker ID through a private object-typed JSON property, so both numbers and text
 * containing digits end up as an int.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Among the bookkeeping properties ID, Timestamp, Deleted, ExpiryDate and DeleteLog, only
    /// ExpiryDate raises PropertyChanged. The rest assign silently.
    /// </summary>
    public class PublicSpeakerRequest : MicroMvvm.ObservableObject, ISyncableEntity
    {
        //Persistent
        private int m_ID;
        private long m_Timestamp;
        private bool m_Deleted;
        private DateTime? m_ExpiryDate = null;
        private string m_DeleteLog = string.Empty;

        private string m_CircuitID = string.Empty;
        /// <summary>
        /// DateTime.MinValue is the value for a request with no date. Delete puts it back to this
        /// value.
        /// </summary>
        private DateTime m_Date = DateTime.MinValue;
        private string m_RequesterCongregationID = string.Empty;
        private string m_RequestedCongregationID = string.Empty;
        /// <summary>
        /// Each collection starts empty rather than null, so Count and Add work on a new object
        /// without a null check. SetExpiryDate relies on RequestedDates being non-null.
        /// </summary>
        private ObservableCollection<DateTime> m_RequestedDates = new();
        private ObservableCollection<SpeakerOutlines> m_RequestedSpeakersAndOutlines = new();
        private string m_Message = string.Empty;
        private PublicSpeakerRequestStatuses m_RequestStatus = PublicSpeakerRequestStatuses.NotRequested;
        private ObservableCollection<PublicSpeakerRequestApproval> m_PublicSpeakerRequestApprovals = new();
        private bool m_ActionRequired;
        private string m_RequestLog = string.Empty;


        public PublicSpeakerRequest()
        {

        }

        public int ID
        {
            get { return m_ID; }
            set
            {
                m_ID = value;
            }
        }


        /// <summary>
        /// Included even when zero, so a serializer that skips default values still writes the
        /// timestamp. Deleted and ExpiryDate below follow the same rule.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return m_Timestamp; }
            set
            {
                m_Timestamp = value;
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return m_Deleted; }
            set
            {
                m_Deleted = value;
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return m_ExpiryDate; }
            set
            {
                if (m_ExpiryDate != value)
                {
                    m_ExpiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        [JsonProperty("log")]
        public string DeleteLog
        {
            get { return m_DeleteLog; }
            set
            {
                m_DeleteLog = value;
            }
        }

        public void Delete(long timestamp)
        {
            Deleted = true;
            // DeleteLog is built from RequestLog before the line below clears it. Take(25) keeps
            // at most the first 25 characters: a 40-character log gives its first 25 plus "
            // ...Deleted.", and an empty log gives only " ...Deleted." with its leading space.
            // RequestLog must not be null here, since Take throws on a null source.
            DeleteLog = $"{new string(RequestLog.Take(25).ToArray())} ...Deleted.";
            Timestamp = timestamp;
            Date = DateTime.MinValue;
            // Date, CircuitID, both congregation IDs and RequestLog are wiped. RequestedDates,
            // RequestedSpeakersAndOutlines, Message, the approvals, RequestStatus and
            // ActionRequired keep their values.
            CircuitID = RequesterCongregationID = RequestedCongregationID = RequestLog = string.Empty;
            // Expiry here is counted from DateTime.Today. A later SetExpiryDate keeps this date as
            // long as HelperMethods.HasValidExpiryDate accepts it.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Recomputes ExpiryDate for a live request but only repairs it for a deleted one. A live
        /// request expires the request-expiry constant's number of days after its earliest
        /// requested date, or after the current moment when no dates are listed. Either result
        /// falls back to today plus the deleted-data constant if HelperMethods.HasValidExpiryDate
        /// rejects it.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                if (RequestedDates.Count > 0)
                {
                    // OrderBy sorts ascending, so with requested dates on the 10th and the 2nd of
                    // a month the expiry is counted from the 2nd. The Count check ensures
                    // FirstOrDefault returns a real date rather than DateTime.MinValue.
                    ExpiryDate = RequestedDates.OrderBy(d => d).FirstOrDefault().AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }
                else
                {
                    // DateTime.Now keeps the time of day, unlike the DateTime.Today used in the
                    // fallbacks and in Delete.
                    ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }

                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
            else if (Deleted)
            {
                // A deleted request keeps whatever expiry it already has. It is replaced only when
                // the helper reports it as not valid.
                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
        }

        [JsonProperty(PropertyName = "a")]
        public string CircuitID
        {
            get { return m_CircuitID; }
            set
            {
                if (m_CircuitID != value)
                {
                    m_CircuitID = value;
                    RaisePropertyChanged(nameof(CircuitID));
                }
            }
        }

        /// <summary>
        /// Read and written through DateOnlyJsonConverter2 rather than Newtonsoft's default
        /// DateTime handling.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                if (m_Date != value)
                {
                    m_Date = value;
                    RaisePropertyChanged(nameof(Date));
                }
            }
        }

        [JsonProperty(PropertyName = "d")]
        public string RequesterCongregationID
        {
            get { return m_RequesterCongregationID; }
            set
            {
                if (m_RequesterCongregationID != value)
                {
                    m_RequesterCongregationID = value;
                    RaisePropertyChanged(nameof(RequesterCongregationID));
                }
            }
        }

        [JsonProperty(PropertyName = "e")]
        public string RequestedCongregationID
        {
            get { return m_RequestedCongregationID; }
            set
            {
                if (m_RequestedCongregationID != value)
                {
                    m_RequestedCongregationID = value;
                    RaisePropertyChanged(nameof(RequestedCongregationID));
                }
            }
        }

        [JsonProperty(PropertyName = "k")]
        public PublicSpeakerRequestStatuses RequestStatus
        {
            get { return m_RequestStatus; }
            set
            {
                if (m_RequestStatus != value)
                {
                    m_RequestStatus = value;
                    RaisePropertyChanged(nameof(RequestStatus));
                }
            }
        }

        /// <summary>
        /// ItemConverterType applies DateOnlyJsonConverter2 to each date in the list rather than to
        /// the collection. Adding or removing dates raises the collection's CollectionChanged, not
        /// PropertyChanged; only assigning a new collection notifies through this setter.
        /// </summary>
        [JsonProperty(PropertyName = "l", ItemConverterType = typeof(DateOnlyJsonConverter2))]
        public ObservableCollection<DateTime> RequestedDates
        {
            get { return m_RequestedDates; }
            set
            {
                if (m_RequestedDates != value)
                {
                    m_RequestedDates = value;
                    RaisePropertyChanged(nameof(RequestedDates));
                }
            }
        }

        [JsonProperty(PropertyName = "m")]
        public ObservableCollection<SpeakerOutlines> RequestedSpeakersAndOutlines
        {
            get { return m_RequestedSpeakersAndOutlines; }
            set
            {
                if (m_RequestedSpeakersAndOutlines != value)
                {
                    m_RequestedSpeakersAndOutlines = value;
                    RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "n")]
        public string Message
        {
            get { return m_Message; }
            set
            {
                if (m_Message != value)
                {
                    m_Message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }

        [JsonProperty(PropertyName = "p")]
        public ObservableCollection<PublicSpeakerRequestApproval> PublicSpeakerRequestApprovals
        {
            get { return m_PublicSpeakerRequestApprovals; }
            set
            {
                if (m_PublicSpeakerRequestApprovals != value)
                {
                    m_PublicSpeakerRequestApprovals = value;
                    RaisePropertyChanged(nameof(PublicSpeakerRequestApprovals));
                }
            }
        }

        [JsonProperty(PropertyName = "o")]
        public bool ActionRequired
        {
            get { return m_ActionRequired; }
            set
            {
                if (m_ActionRequired != value)
                {
                    m_ActionRequired = value;
                    RaisePropertyChanged(nameof(ActionRequired));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "j")]
        public string RequestLog
        {
            get { return m_RequestLog; }
            set
            {
                if (m_RequestLog != value)
                {
                    m_RequestLog = value;
                    RaisePropertyChanged(nameof(RequestLog));
                }
            }
        }


        /// <summary>
        /// There is no duplicate check: calling this twice for the same person adds two entries,
        /// and AddOutline then updates only the first. PropertyChanged is raised although the
        /// collection reference is unchanged, so bindings to the property re-read it.
        /// </summary>
        public void AddSpeaker(int personID)
        {
            RequestedSpeakersAndOutlines.Add(new SpeakerOutlines { SpeakerID = personID });
            RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
        }

        /// <summary>
        /// If no entry exists for personID, the outline is dropped with no error and no
        /// notification. AddSpeaker must therefore be called for that person first.
        /// </summary>
        public void AddOutline(int personID, int outline)
        {
            var speakerOutline = RequestedSpeakersAndOutlines.FirstOrDefault(s => s.SpeakerID == personID);
            if (speakerOutline != null)
            {
                speakerOutline.AddOutline(outline);
                RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
            }
        }
    }

    /// <summary>
    /// One speaker's entry among a request's approvals, holding an outline number, a date and a
    /// status that starts as Waiting.
    /// </summary>
    public class PublicSpeakerRequestApproval : MicroMvvm.ObservableObject
    {
        private int m_SpeakerID = 0;
        private int m_Outline = 0;
        private DateTime m_Date;
        private PublicSpeakerRequestApprovalStatuses m_Status = PublicSpeakerRequestApprovalStatuses.Waiting;

        public PublicSpeakerRequestApproval()
        {

        }

        /// <summary>
        /// Each of the four values is assigned through its setter, so the copy raises
        /// PropertyChanged for every value that differs from the field default. Passing null
        /// throws.
        /// </summary>
        public PublicSpeakerRequestApproval(PublicSpeakerRequestApproval publicSpeakerRequestApproval)
        {
            SpeakerID = publicSpeakerRequestApproval.SpeakerID;
            Outline = publicSpeakerRequestApproval.Outline;
            Date = publicSpeakerRequestApproval.Date;
            Status = publicSpeakerRequestApproval.Status;
        }

        /// <summary>
        /// Kept out of the JSON directly. The private jsonSpeakerID below carries it under key a
        /// instead.
        /// </summary>
        [JsonIgnore]
        public int SpeakerID
        {
            get { return m_SpeakerID; }
            set
            {
                if (m_SpeakerID != value)
                {
                    m_SpeakerID = value;
                    RaisePropertyChanged(nameof(SpeakerID));
                }
            }
        }

        /// <summary>
        /// Newtonsoft serializes this private property because of its JsonProperty attribute, and
        /// Include writes key a even when the ID is zero. Writing boxes the int SpeakerID. Reading
        /// passes whatever value type was stored to convertTointSpeakerID.
        /// </summary>
        [JsonProperty(PropertyName = "a", DefaultValueHandling = DefaultValueHandling.Include)]
        private object jsonSpeakerID { get => SpeakerID; set => SpeakerID = convertTointSpeakerID(value); }
        /// <summary>
        /// Null gives 0. Newtonsoft reads a JSON integer into an object property as a long rather
        /// than an int, so such a value also takes the digit-parsing path. That path returns the
        /// same number for values of up to nine digits.
        /// </summary>
        private int convertTointSpeakerID(object speakerIDValue)
        {
            if (speakerIDValue == null)
                return 0;

            if (speakerIDValue is int)
            {
                // it was just an int all along
                return (int)speakerIDValue;
            }
            else
            {
                // legacy ID that was stored as a string
                return getIntFromObject(speakerIDValue);
            }
        }

        /// <summary>
        /// Builds an int from digits alone: it takes ToString, discards every character that is not
        /// a digit and parses the rest. For example, text S-00123 gives 00123 and then 123, a minus
        /// sign is dropped so -5 gives 5, and a value with no digits gives 0.
        /// </summary>
        private static int getIntFromObject(object speakerIDValue)
        {
            if (speakerIDValue == null)
                return 0;
            else
            {
                string asString = speakerIDValue.ToString();
                if (string.IsNullOrWhiteSpace(asString))
                    return 0;
                else
                {
                    var foundDigits = new string(asString.Where(char.IsDigit).ToArray());
                    if (string.IsNullOrWhiteSpace(foundDigits))
                        return 0;
                    else
                        return getIntFromString(foundDigits);
                }
            }
        }

        /// <summary>
        /// Keeps only the last nine digits. Nine digits are at most 999,999,999, which fits in an
        /// int, so int.Parse cannot overflow; for example, 12345678901 becomes 345678901. The
        /// caller passes a non-empty string of characters that passed char.IsDigit.
        /// </summary>
        private static int getIntFromString(string foundDigits)
        {
            if (foundDigits.Length > 9)
            {
                foundDigits = foundDigits.Substring(foundDigits.Length - 9, 9);
            }
            return int.Parse(foundDigits);
        }

        [JsonProperty(PropertyName = "b")]
        public int Outline
        {
            get { return m_Outline; }
            set
            {
                if (m_Outline != value)
                {
                    m_Outline = value;
                    RaisePropertyChanged(nameof(Outline));
                }
            }
        }

        /// <summary>
        /// Read and written through DateOnlyJsonConverter2, like the request's own Date.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                if (m_Date != value)
                {
                    m_Date = value;
                    RaisePropertyChanged(nameof(Date));
                }
            }
        }

        /// <summary>
        /// Starts as Waiting, and the copy constructor carries it over.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public PublicSpeakerRequestApprovalStatuses Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }
    }
}
