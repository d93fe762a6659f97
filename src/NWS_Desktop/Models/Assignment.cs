/*
 * Holds one scheduled assignment as an observable, syncable record whose JSON form uses short
 * single-letter keys. Changing Date or Type recomputes ExpiryDate through SetExpiryDate. Delete
 * turns the record into a tombstone: it writes a log line, stamps the timestamp, blanks the detail
 * fields and sets a fixed expiry counted from today. SpeakerID is derived from
 * PublicSpeakerCongregationID and UserID, so the setters of both raise its change notice, and
 * MatchesSpeakerIDOrUserID lets a caller test one id against either form.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class Assignment : ObservableObject, ISyncableEntity
    {
        public Assignment() { }

        #region Firestore Properties
        private int id;
        public int ID {get => id;set => id = value;}

        private long timestamp;
        /// <summary>
        /// DefaultValueHandling.Include makes Json.NET write this value even when it is the
        /// default, overriding any serializer-wide setting that omits defaults, so a zero Timestamp
        /// still reaches the stored JSON; Deleted and ExpiryDate are handled the same way.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get => timestamp; set => timestamp = value; }

        private bool deleted = false;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get => deleted; set => deleted = value; }

        private DateTime? expiryDate;
        /// <summary>
        /// NullableDateTimeConverter reads and writes the nullable date, and because Include is
        /// set, a null expiry is written out rather than dropped.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get {  return expiryDate; }
            set {
                if (value != expiryDate)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }

        private string deleteLog = string.Empty;
        /// <summary>
        /// The JSON key is "log", not the property name, so renaming the property leaves stored
        /// data unaffected, but changing the key would not.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get => deleteLog; set => deleteLog = value; }

        /// <summary>
        /// Turns the assignment into a deleted record that still syncs: it marks it deleted,
        /// records what was removed, stamps the caller's timestamp, clears the detail fields and
        /// sets the expiry for deleted data.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // Built from Date, Type and UserID, which Delete leaves unchanged, so the log still
            // names the removed assignment, in the form "<MM-dd-yyyy date> (Chairman), 17".
            DeleteLog = Date.ToString("MM-dd-yyyy") + " (" + Type.ToString() + "), " + UserID.ToString();
            Timestamp = timestamp;

            // A chained assignment: every one of the four ids is set to 0.
            OutlineNumber = FieldServiceMeetingID = RequestID = ShiftID = 0;
            // -2 is the same value the field starts with and the value named in its DefaultValue
            // attribute.
            LanguageGroupID = -2;
            // The chain sets every listed string field to empty; Song, NeighborCongregationID and
            // AssignTo are left as they were.
            UserName = PublicSpeakerCongregationID = OutgoingTalkCongregationID = VisitingSpeakerName = OtherCongregationName = OutlineName = Notes = LocalNotes = PublicNotes = string.Empty;
            // Set last and set directly. None of the fields cleared above call SetExpiryDate, so
            // nothing overwrites this value afterwards.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// For a live record, the expiry is Date plus a period chosen by Type: local public talks
        /// and away public talks each have their own constant, and every other type uses a shared
        /// one. If HelperMethods.HasValidExpiryDate rejects the result, the expiry becomes today
        /// plus the deleted-data period. A deleted record keeps its expiry unless that check
        /// rejects it, and then it receives the same fallback.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                if (Type == AssignmentTypes.LocalPublicTalk)
                {
                    ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_ASSIGNMENT_LOCAL_PUBLIC_TALK);
                }
                else if (Type == AssignmentTypes.AwayPublicTalk)
                {
                    ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_ASSIGNMENT_AWAY_PUBLIC_TALK);
                }
                else
                {
                    ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_ASSIGNMENT_OTHER);
                }

                // The fallback is counted from today, not from Date, so an assignment whose
                // computed expiry fails the check still gets an expiry in the future.
                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
            else if (Deleted && !HelperMethods.HasValidExpiryDate(ExpiryDate))
            {
                // This branch leaves a valid expiry on a deleted record untouched, so a later
                // change to Date or Type does not move a tombstone's expiry.
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
        }

        private DateTime date;
        /// <summary>
        /// Stored under key "dt" and written through DateOnlyJsonConverter2.
        /// </summary>
        [JsonProperty(PropertyName = "dt"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get => date;

            set
            {
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged("Date");
                    // This runs after the field is updated, so SetExpiryDate reads the new date,
                    // and it runs only on a real change. When JSON is read, this recomputation can
                    // replace an ExpiryDate that was read earlier from the same object.
                    SetExpiryDate();
                }
            }
        }

        private AssignmentTypes type;
        [JsonProperty(PropertyName = "a")]
        public AssignmentTypes Type
        {
            get => type;

            set
            {
                if (type != value)
                {
                    type = value;
                    RaisePropertyChanged("Type");
                    // A change of type can move the expiry between the local-talk, away-talk and
                    // other periods, so it is recomputed here as well.
                    SetExpiryDate();
                }
            }
        }

        private int languageGroupID = -2;
        /// <summary>
        /// DefaultValue(-2) tells Json.NET that -2, not 0, is this property's default when default
        /// values are handled.
        /// </summary>
        [JsonProperty(PropertyName = "p"), DefaultValue(-2)]
        public int LanguageGroupID
        {
            get => languageGroupID;
            set
            {
                if (languageGroupID != value)
                {
                    languageGroupID = value;
                    RaisePropertyChanged("LanguageGroupID");
                }
            }
        }

        private int userID;
        [JsonProperty(PropertyName = "b")]
        public int UserID
        {
            get => userID;

            set
            {
                if (userID != value)
                {
                    userID = value;
                    RaisePropertyChanged("UserID");
                    // SpeakerID is built partly from UserID, so bindings on it are told to refresh
                    // as well.
                    RaisePropertyChanged("SpeakerID");
                }
            }
        }

        private string userName = string.Empty;
        [JsonProperty(PropertyName = "m"), DefaultValue("")]
        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// The congregation to request a talk from.
        /// </summary>
        private string neighborCongregationID = string.Empty;
        [JsonProperty(PropertyName = "s"), DefaultValue("")]
        public string NeighborCongregationID
        {
            get => neighborCongregationID;

            set
            {
                if (neighborCongregationID != value)
                {
                    neighborCongregationID = value;
                    RaisePropertyChanged("NeighborCongregationID");
                }
            }
        }

        /// <summary>
        /// Whether the assignment should be shown from the point of view of the loaned speaker, or the sending congregation.
        /// </summary>
        private AssignToTypes assignTo;
        [JsonProperty(PropertyName = "t")]
        public AssignToTypes AssignTo
        {
            get => assignTo;
            set
            {
                if (assignTo != value)
                {
                    assignTo = value;
                    RaisePropertyChanged("AssignTo");
                }
            }
        }

        /// <summary>
        /// The Congregation ID where the speaker is giving his talk (not the visiting speaker's home congregation).
        /// </summary>
        private string publicSpeakerCongregationID = string.Empty;
        [JsonProperty(PropertyName = "c"), DefaultValue("")]
        public string PublicSpeakerCongregationID
        {
            get { return publicSpeakerCongregationID; }
            set
            {
                if (publicSpeakerCongregationID != value)
                {
                    publicSpeakerCongregationID = value;
                    RaisePropertyChanged("PublicSpeakerCongregationID");
                    // SpeakerID is also built from this congregation id, so its change notice is
                    // raised here too.
                    RaisePropertyChanged("SpeakerID");
                }
            }
        }

        /// <summary>
        /// SpeakerID is computed on every read and is never stored. The congregation id and the
        /// user id are joined with "~" and reduced to a number, so the same person can be matched
        /// whether a caller holds the user id or this combined form.
        /// </summary>
        [JsonIgnore]
        public int SpeakerID { get => ConvertSpeakerIDToInt(PublicSpeakerCongregationID + "~" + UserID.ToString()); }
        /// <summary>
        /// Reduces any value to an int made of its digits. A null value, a blank string, or text
        /// with no digits gives 0. For example, congregation "AB12" and user 345 give "AB12~345",
        /// whose digits "12345" give 12345.
        /// </summary>
        static int ConvertSpeakerIDToInt(object value)
        {
            // Null has no value.
            if (value == null)
                return 0;

            string stringValue = value.ToString();

            // Null or empty string have no value.
            if (string.IsNullOrWhiteSpace(stringValue))
                return 0;


            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Every character that is not a digit, including "~" and any minus sign, is dropped,
            // so a user id of -5 adds "5".
            builder.Append(new string(stringValue.Where(c => Char.IsDigit(c)).ToArray()));

            if (string.IsNullOrWhiteSpace(builder.ToString()))
                return 0;


            return converToInt32(builder.ToString());
        }
        /// <summary>
        /// Only the last nine digits are kept. Nine digits are at most 999,999,999, which fits in
        /// an Int32, so Int32.Parse cannot overflow; "1234567890" becomes 234567890. This means
        /// longer ids that share their last nine digits map to the same SpeakerID.
        /// </summary>
        static int converToInt32(string strint)
        {
            if(strint.Length > 9)
            {
                strint = strint.Substring(strint.Length - 9, 9);
            }
            return Int32.Parse(strint);
        }

        /// <summary>
        /// A null id never matches; otherwise the id matches if it equals either the raw UserID or
        /// the derived SpeakerID.
        /// </summary>
        public bool MatchesSpeakerIDOrUserID(int? id) => id != null && (UserID == id || SpeakerID == id);

        /// <summary>
        /// The congregation to go to for a public talk.
        /// </summary>
        private string outgoingTalkCongregationID = string.Empty;
        [JsonProperty(PropertyName = "n"), DefaultValue("")]
        public string OutgoingTalkCongregationID
        {
            get { return outgoingTalkCongregationID; }
            set
            {
                if (outgoingTalkCongregationID != value)
                {
                    outgoingTalkCongregationID = value;
                    RaisePropertyChanged("OutgoingTalkCongregationID");
                }
            }
        }

        private string visitingSpeakerName = string.Empty;
        [JsonProperty(PropertyName = "e"), DefaultValue("")]
        public string VisitingSpeakerName
        {
            get { return visitingSpeakerName; }
            set
            {
                if (visitingSpeakerName != value)
                {
                    visitingSpeakerName = value;
                    RaisePropertyChanged("VisitingSpeakerName");
                }
            }
        }

        private string otherCongregationName = string.Empty;
        [JsonProperty(PropertyName = "d"), DefaultValue("")]
        public string OtherCongregationName
        {
            get { return otherCongregationName; }
            set
            {
                if (otherCongregationName != value)
                {
                    otherCongregationName = value;
                    RaisePropertyChanged("OtherCongregationName");
                }
            }
        }

        private int outlineNumber;
        [JsonProperty(PropertyName = "f")]
        public int OutlineNumber
        {
            get { return outlineNumber; }
            set
            {
                if (outlineNumber != value)
                {
                    outlineNumber = value;
                    RaisePropertyChanged("OutlineNumber");
                }
            }
        }

        private string outlineName = string.Empty;
        [JsonProperty(PropertyName = "g"), DefaultValue("")]
        public string OutlineName
        {
            get { return outlineName; }
            set
            {
                if (outlineName != value)
                {
                    outlineName = value;
                    RaisePropertyChanged("OutlineName");
                }
            }
        }

        /// <summary>
        /// Nullable, so "no song" is stored as null rather than 0; Delete does not clear it.
        /// </summary>
        private int? song;
        [JsonProperty(PropertyName = "h")]
        public int? Song
        {
            get { return song; }
            set
            {
                if (song != value)
                {
                    song = value;
                    RaisePropertyChanged("Song");
                }
            }
        }

        private int fieldServiceMeetingID = 0;
        [JsonProperty(PropertyName = "j")]
        public int FieldServiceMeetingID
        {
            get { return fieldServiceMeetingID; }
            set
            {
                if (fieldServiceMeetingID != value)
                {
                    fieldServiceMeetingID = value;
                    RaisePropertyChanged("FieldServiceMeetingID");
                }
            }
        }

        private string notes = string.Empty;
        [JsonProperty(PropertyName = "i"), DefaultValue("")]
        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    RaisePropertyChanged("Notes");
                }
            }
        }

        private string localNotes = string.Empty;
        [JsonProperty(PropertyName = "o"), DefaultValue("")]
        public string LocalNotes
        {
            get { return localNotes; }
            set
            {
                if (localNotes != value)
                {
                    localNotes = value;
                    RaisePropertyChanged("LocalNotes");
                }
            }
        }

        private string publicNotes = string.Empty;
        [JsonProperty(PropertyName = "r"), DefaultValue("")]
        public string PublicNotes
        {
            get { return publicNotes; }
            set
            {
                if (publicNotes != value)
                {
                    publicNotes = value;
                    RaisePropertyChanged("PublicNotes");
                }
            }
        }

        private int shiftID = 0;
        [JsonProperty(PropertyName = "q")]
        public int ShiftID
        {
            get { return shiftID; }
            set
            {
                if (shiftID != value)
                {
                    shiftID = value;
                    RaisePropertyChanged("ShiftID");
                }
            }
        }

        private int requestID;
        [JsonProperty(PropertyName = "k")]
        public int RequestID
        {
            get { return requestID; }
            set
            {
                if (requestID != value)
                {
                    requestID = value;
                    RaisePropertyChanged("RequestID");
                }
            }
        }
        #endregion

        /// <summary>
        /// The weekend part this assignment fills, in the terms of the scheduling history export;
        /// null for the types that export has no column for. The program keeps no weekend
        /// prayers, so the prayer parts never match.
        /// </summary>
        [JsonIgnore]
        public AssignmentType? AssignmentType => Type switch
        {
            AssignmentTypes.LocalPublicTalk => UI_Objects.Enums.AssignmentType.PublicSpeaker,
            AssignmentTypes.Chairman => UI_Objects.Enums.AssignmentType.Chairman,
            AssignmentTypes.WatchtowerReader => UI_Objects.Enums.AssignmentType.WEBibleReader,
            AssignmentTypes.Hospitality => UI_Objects.Enums.AssignmentType.Hospitality,
            _ => null
        };

        /// <summary>
        /// SendToApp is not serialized; it only carries a flag within the running program.
        /// </summary>
        private bool sendToApp = false;
        [JsonIgnore]
        public bool SendToApp { get { return sendToApp; } set { sendToApp = value; } }
    }
}
