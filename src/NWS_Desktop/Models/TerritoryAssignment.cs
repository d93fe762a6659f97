/*
 * Holds one territory assignment as an observable model that is serialized to JSON under
 * one-letter property names. The assignee is one of three kinds (publisher, field service group or
 * public speaker congregation), and the setters keep them exclusive: setting one to a non-empty
 * value clears the others and the show-to list that no longer fits. Changing DateAssigned,
 * DateCompleted or AllowSelfAssign calls SetExpiryDate, so ExpiryDate follows the dates while the
 * record is live. Delete turns the record into a tombstone: Deleted is set first, the identifying
 * values are folded into DeleteLog, the other fields are blanked, and a fixed expiry is set.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class TerritoryAssignment : ObservableObject, ISyncableEntity
    {
        private int iD;

        private long timestamp;

        private bool deleted;

        private DateTime? expiryDate;

        private string deleteLog = string.Empty;

        private int territoryID;

        private int assignedPublisherID;

        private int assignedFieldServiceGroupID;

        /// <summary>
        /// Starts as an empty string rather than null, so the whitespace test in its setter and the
        /// empty-string default in serialization see a value on a new instance.
        /// </summary>
        private string assignedPublicSpeakerCongregationID = string.Empty;

        private TerritoryNWPAppShowToOptions nWPAppShowTo;

        /// <summary>
        /// List of Publisher IDs used when NWPAppShowTo = showAssignee
        /// </summary>
        private List<int> showToPublisherIDs = new List<int>();

        /// <summary>
        /// List of FieldServiceGroupIDs used when NWPAppShowTo = showAssignee
        /// </summary>
        private List<int> showToFieldServiceGroupIDs = new List<int>();

        private DateTime? dateAssigned;

        private DateTime? dateCompleted;

        /// <summary>
        /// CampaignID, not territory campaign
        /// </summary>
        private int campaignID;

        private bool allowSelfAssign;

        /// <summary>
        /// Unlike the other string fields, this one has no initializer and is null on a new
        /// instance.
        /// </summary>
        private string notesForTerritoryServant;

        private bool sendToApp;

        /// <summary>
        /// Field initializers give every new instance empty show-to lists and empty strings before
        /// any property is set.
        /// </summary>
        public TerritoryAssignment()
        {
        }

        ///--------------Properties not saved privately below this point--------------------

        /// <summary>
        /// ID number of the individual record
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ID
        {
            get => iD;
            set => iD = value;
        }

        /// <summary>
        /// A unix timestamp indicating the last time the record was changed.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get => timestamp;
            set => timestamp = value;
        }

        /// <summary>
        /// Indicates the record has been marked deleted for synchronization and clean-up purposes
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get => deleted;
            set => deleted = value;
        }

        /// <summary>
        /// Indicates the date the record should be expunged from the server
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get => expiryDate;
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged($"{nameof(ExpiryDate)}");
                }
            }
        }

        /// <summary>
        /// Retains the original values after an item is mark deleted for logging purposes
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get => deleteLog;
            set => deleteLog = value;
        }

        /// <summary>
        /// Call this before saving a deleted record to the server or db
        /// </summary>
        /// <param name="timestamp">A unix timestamp of the moment in time</param>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // The log must be built before TerritoryID and the dates are cleared below. A missing
            // date becomes an empty segment, so TerritoryID 12 with no dates logs "12|||".
            DeleteLog = $"{TerritoryID}|{DateAssigned:yyyy-MM-dd}|{DateCompleted:yyyy-MM-dd}|";
            Timestamp = timestamp;
            // The cleared assignee values are 0 or empty, so their setters change the value
            // without clearing anything else.
            CampaignID = 0;
            AssignedFieldServiceGroupID = 0;
            AssignedPublisherID = 0;
            TerritoryID = 0;
            // New lists replace the old ones instead of clearing them, so a copy from
            // CreateCopyForExport, which shares the old list objects, keeps its entries.
            ShowToPublisherIDs = new List<int>();
            ShowToFieldServiceGroupIDs = new List<int>();
            AssignedPublicSpeakerCongregationID = string.Empty;
            // Both dates become null. Each setter calls SetExpiryDate, but Deleted is already
            // true, so no expiry is derived from a date; the next line then sets the deleted-data
            // expiry itself.
            DateAssigned = DateCompleted = default;
            ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Call this when this item is saved on a single-item save/update or before the entire list is saved.
        /// </summary>
        public void SetExpiryDate()
        {
            // A live record takes its expiry from the completion date, then the assignment date,
            // and failing both from the current time, with HelperMethods turning that date into
            // the expiry.
            if (!Deleted)
            {
                if (DateCompleted != null)
                    ExpiryDate = HelperMethods.GetTerritoryAssignmentExpiryDate(DateCompleted.Value);
                else if (DateAssigned != null)
                    ExpiryDate = HelperMethods.GetTerritoryAssignmentExpiryDate(DateAssigned.Value);
                else
                    ExpiryDate = HelperMethods.GetTerritoryAssignmentExpiryDate(DateTime.Now);
            }
            // Runs for deleted records too. Any expiry that HelperMethods.HasValidExpiryDate
            // rejects, such as one never set on a deleted record, is replaced by today plus the
            // deleted-data expiry days.
            if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        ///--------------Properties saved privately below this point--------------------

        [JsonProperty(PropertyName = "a")]
        public int TerritoryID
        {
            get => territoryID;
            set
            {
                if (territoryID != value)
                {
                    territoryID = value;
                    RaisePropertyChanged($"{nameof(TerritoryID)}");
                }
            }
        }

        [JsonProperty(PropertyName = "b")]
        public int AssignedPublisherID
        {
            get => assignedPublisherID;
            set
            {
                if (assignedPublisherID != value)
                {
                    assignedPublisherID = value;
                    RaisePropertyChanged($"{nameof(AssignedPublisherID)}");
                    // Only a non-zero publisher clears the other assignees and the group show-to
                    // list; setting 0 leaves them alone. The nested setters receive 0 or empty, so
                    // they do not cascade back.
                    if (value != 0)
                    {
                        AssignedFieldServiceGroupID = 0;
                        AssignedPublicSpeakerCongregationID = string.Empty;
                        ShowToFieldServiceGroupIDs.Clear();
                    }
                }
            }
        }

        [JsonProperty(PropertyName = "f")]
        public int AssignedFieldServiceGroupID
        {
            get => assignedFieldServiceGroupID;
            set
            {
                if (assignedFieldServiceGroupID != value)
                {
                    assignedFieldServiceGroupID = value;
                    RaisePropertyChanged($"{nameof(AssignedFieldServiceGroupID)}");
                    // The group counterpart of the publisher rule: a non-zero group clears the
                    // publisher, the speaker congregation and the publisher show-to list.
                    if (value != 0)
                    {
                        AssignedPublisherID = 0;
                        AssignedPublicSpeakerCongregationID = string.Empty;
                        ShowToPublisherIDs.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// DefaultValue("") tells Json.NET that an empty string is this property's default when the
        /// serializer's default-value handling looks at it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "i")]
        public string AssignedPublicSpeakerCongregationID
        {
            get => assignedPublicSpeakerCongregationID;
            set
            {
                if (assignedPublicSpeakerCongregationID != value)
                {
                    assignedPublicSpeakerCongregationID = value;
                    RaisePropertyChanged($"{nameof(AssignedPublicSpeakerCongregationID)}");
                    // A null, empty or whitespace-only value is still stored but clears nothing.
                    // Any other value clears both numeric assignees and both show-to lists.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        AssignedPublisherID = 0;
                        AssignedFieldServiceGroupID = 0;
                        ShowToPublisherIDs.Clear();
                        ShowToFieldServiceGroupIDs.Clear();
                    }
                }
            }
        }

        [JsonProperty(PropertyName = "g")]
        public TerritoryNWPAppShowToOptions NWPAppShowTo
        {
            get => nWPAppShowTo;
            set
            {
                if (nWPAppShowTo != value)
                {
                    nWPAppShowTo = value;
                    RaisePropertyChanged($"{nameof(NWPAppShowTo)}");
                }
            }
        }

        /// <summary>
        /// List of Publisher IDs used when NWPAppShowTo = showAssignee
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public List<int> ShowToPublisherIDs
        {
            get => showToPublisherIDs;
            set
            {
                // This compares list references. Assigning a different list with equal contents
                // still raises a change, while adding to or clearing the current list raises none.
                if (showToPublisherIDs != value)
                {
                    showToPublisherIDs = value;
                    RaisePropertyChanged($"{nameof(ShowToPublisherIDs)}");
                }
            }
        }

        /// <summary>
        /// List of FieldServiceGroupIDs used when NWPAppShowTo = showAssignee
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public List<int> ShowToFieldServiceGroupIDs
        {
            get => showToFieldServiceGroupIDs;
            set
            {
                if (showToFieldServiceGroupIDs != value)
                {
                    showToFieldServiceGroupIDs = value;
                    RaisePropertyChanged($"{nameof(ShowToFieldServiceGroupIDs)}");
                }
            }
        }

        [JsonProperty(PropertyName = "c")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? DateAssigned
        {
            get => dateAssigned;
            set
            {
                if (dateAssigned != value)
                {
                    dateAssigned = value;
                    RaisePropertyChanged($"{nameof(DateAssigned)}");
                    // When the date changes, the expiry is recomputed at once, so a live record's
                    // ExpiryDate never lags behind its dates.
                    SetExpiryDate();
                }
            }
        }

        [JsonProperty(PropertyName = "d")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? DateCompleted
        {
            get => dateCompleted;
            set
            {
                if (dateCompleted != value)
                {
                    dateCompleted = value;
                    RaisePropertyChanged($"{nameof(DateCompleted)}");
                    SetExpiryDate();
                }
            }
        }

        // The assignee under the names the printers read.
        [JsonIgnore]
        public int PublisherID => AssignedPublisherID;
        [JsonIgnore]
        public int FieldServiceGroupID => AssignedFieldServiceGroupID;
        [JsonIgnore]
        public string PublicSpeakerCongregationID => AssignedPublicSpeakerCongregationID;

        /// <summary>
        /// Invariant culture keeps the yyyy-MM-dd text the same under any UI locale; with no
        /// completion date the text is empty.
        /// </summary>
        [JsonIgnore]
        public string DateCompletedText => DateCompleted?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;

        // Whole days between assignment and completion; 0 while either date is missing.
        [JsonIgnore]
        public int DaysOut => DateAssigned.HasValue && DateCompleted.HasValue ? (DateCompleted.Value.Date - DateAssigned.Value.Date).Days : 0;

        /// <summary>
        /// The assigned publisher's name, or an empty string when no listed person is assigned.
        /// </summary>
        public string GetPublisherName(IEnumerable<Person> persons)
        {
            // Takes the first person for whom MatchesPersonIDOrID accepts AssignedPublisherID;
            // with no match the result is an empty string, not null.
            var person = persons.FirstOrDefault(x => x.MatchesPersonIDOrID(AssignedPublisherID));
            return person == null ? string.Empty : HelperMethods.GetPersonName(person, NameFormats.FirstLastName);
        }

        /// <summary>
        /// A copy for writing the assignment out, like TerritoryAddress.CreateCopyForExport.
        /// </summary>
        public TerritoryAssignment CreateCopyForExport()
        {
            // MemberwiseClone makes a shallow copy, so the copy and the original share both
            // show-to lists until one of them is replaced.
            return (TerritoryAssignment)MemberwiseClone();
        }

        /// <summary>
        /// CampaignID, not territory campaign
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public int CampaignID
        {
            get => campaignID;
            set
            {
                if (campaignID != value)
                {
                    campaignID = value;
                    RaisePropertyChanged($"{nameof(CampaignID)}");
                }
            }
        }

        [JsonProperty(PropertyName = "l")]
        public bool AllowSelfAssign
        {
            get => allowSelfAssign;
            set
            {
                if (allowSelfAssign != value)
                {
                    allowSelfAssign = value;
                    RaisePropertyChanged($"{nameof(AllowSelfAssign)}");
                    // Recomputes the expiry with the same rules the date setters use.
                    SetExpiryDate();
                }
            }
        }

        /// <summary>
        /// This setter raises no change notification, so bound views are not told when the notes
        /// change.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public string NotesForTerritoryServant
        {
            get => notesForTerritoryServant;
            set => notesForTerritoryServant = value;
        }

        /// <summary>
        /// JsonIgnore keeps this flag out of the serialized record; it exists only in memory and
        /// raises no change notification.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get => sendToApp;
            set
            {
                sendToApp = value;
            }
        }

        // Columns of the territory assignments CSV export; the program keeps no such values, so
        // they stay local and at their defaults.
        [JsonIgnore]
        public bool NoCoverage { get; set; }
        [JsonIgnore]
        public bool PrintPhysicalCard { get; set; }
        [JsonIgnore]
        public bool ShowOutForServiceReport { get; set; }
        [JsonIgnore]
        public bool HasOtherDate { get; set; }
        [JsonIgnore]
        public bool NotificationSent { get; set; }
        [JsonIgnore]
        public bool HighlightOnDevice { get; set; }
    }
}
