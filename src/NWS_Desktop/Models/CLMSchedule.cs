/*
 * Holds one week's meeting programme for one language group as a bindable record that round-trips
 * through JSON under short property names. Most setters compare before writing and raise change
 * notifications only on a real change, so bound views refresh only when needed. ID is built from
 * Date and LanguageGroupID, and assigning Date also recomputes ExpiryDate through SetExpiryDate,
 * using the Deleted flag as it stands at that moment. Delete turns the record into a marker: it
 * keeps Date and LanguageGroupID so the ID is unchanged, clears the programme content, stamps the
 * caller's timestamp and sets a short expiry. The assignment-part type properties clamp unknown
 * stored values to NONE on read, and each setter also notifies its derived Show* flags.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;
using System.Globalization;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Timestamp, Deleted, DeleteLog and SendToApp are plain assignments without change
    /// notification, unlike the other serialized properties.
    /// </summary>
    public class CLMSchedule : ObservableObject, ISyncableEntity
    {
        private long timestamp;
        private bool deleted;
        private DateTime? expiryDate;
        private DateTime date;
        /// <summary>
        /// Built as the invariant-culture "yyyyMMdd" digits of Date, an underscore, then the group
        /// number, so the default group -2 gives a suffix of "_-2". The Date setter raises a
        /// notification for ID because ID is derived from Date.
        /// </summary>
        public string ID => Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "_" + LanguageGroupID.ToString();
        /// <summary>
        /// Starts empty; only Delete fills it within this class.
        /// </summary>
        private string deleteLog = string.Empty;

        /// <summary>
        /// Field initializers supply the non-zero defaults: group -2, language "E", Living2Type and
        /// Living3Type 2, SchoolsThisWeek 1. ExpiryDate stays null until Date is first assigned a
        /// value different from DateTime.MinValue, because the Date setter only recomputes expiry
        /// on a change.
        /// </summary>
        public CLMSchedule()
        {

        }

        /// <summary>
        /// DefaultValueHandling.Include writes the value even when it is 0, so an explicit zero
        /// timestamp still appears in the JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get => timestamp;
            // No equality check and no notification: the value is stored as given.
            set
            {
                timestamp = value;
            }
        }

        /// <summary>
        /// Included even when false, so a non-deleted record carries an explicit false in the JSON
        /// rather than omitting the flag.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get => deleted;
            set
            {
                deleted = value;
            }
        }

        /// <summary>
        /// Always written, even when null. Reading and writing go through
        /// NullableDateTimeConverter.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get => expiryDate;
            set
            {
                // Notifies only on a real change, so repeated SetExpiryDate calls that produce the
                // same date stay silent.
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// Serialized under the JSON name "log"; written by Delete to record which week and group
        /// were removed.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get => deleteLog; set => deleteLog = value; }

        /// <summary>
        /// Converts the record into a deletion marker stamped with the caller's timestamp. Date and
        /// LanguageGroupID are left untouched, so ID still names the same week and group.
        /// NoMeeting, Draft, COName, TreasuresTalkLength, SpiritualGemsLength and the school fields
        /// are not reset here.
        /// </summary>
        public void Delete(long timestamp)
        {
            // Deleted is set before anything else, so any later SetExpiryDate call takes the
            // deleted branch and keeps this record's short expiry unless it is judged invalid.
            Deleted = true;
            HasMeetingData = false;

            // The group suffix is left out for the default group -2. For example, group 5 gives
            // the date text followed by "_5", while group -2 gives the date text alone. No culture
            // is passed, so the date text uses the current culture.
            DeleteLog = Date.ToString("yyyy-MM-dd") + (LanguageGroupID != -2 ? "_" + LanguageGroupID.ToString() : string.Empty);
            Timestamp = timestamp;

            // Chained assignment: each song is set to null, the unset state for these nullable
            // properties.
            Song3 = Song2 = Song1 = null;
            // Each listed text is set to empty. LanguageCode is also emptied here rather than
            // restored to its "E" default.
            LanguageCode = ChairmanNotes = TreasuresTalkTheme = SpiritualGemsDescription = BibleReadingDescription = Apply1Title = Apply1Description = Apply2Title = Apply2Description = Apply3Title = Apply3Description = Apply4Title = Apply4Description = Living1Theme = Living1Description = Living2Theme = Living2Description = Living3Theme = Living3Description = CBSDescription = string.Empty;
            // Zeroes the assignment, living and CBS lengths and the CBS part number.
            Apply4Length = Apply3Length = Apply2Length = Apply1Length = Living1Length = Living2Length = Living3Length = CBSLength = CBSPartNumber = 0;
            // Zero passes the type setters' non-negative check. For the living parts, a type of 0
            // makes the matching ShowLivingNDescription flag true.
            Apply4Type = Apply3Type = Apply2Type = Apply1Type = Living1Type = Living2Type = Living3Type = Living1LocalNeedsID = Living2LocalNeedsID = Living3LocalNeedsID = 0;
            // Deleted data expires a fixed number of days from today, not from the meeting Date.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Recomputes ExpiryDate from the current Date and Deleted state. The Date setter calls it
        /// on each real change. Because it reads Deleted, the order of assignment matters: a Date
        /// set before Deleted gets the live expiry. An ExpiryDate assigned later, for example from
        /// JSON, overrides whatever this computed.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                // Live records expire a fixed number of days after the meeting Date.
                ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CLM_SCHEDULE);
                // When HelperMethods rejects the computed date, the short deleted-data expiry
                // counted from today is used instead.
                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
            else if (Deleted && (!HelperMethods.HasValidExpiryDate(ExpiryDate)))
            {
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
        }

        /// <summary>
        /// Serialized as "a" through DateOnlyJsonConverter2.
        /// </summary>
        [JsonProperty(PropertyName = "a"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                // Assigning the same date again is a no-op, so expiry is not recomputed in that
                // case.
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged(nameof(Date));
                    // ID is derived from Date, so its bindings are told to refresh too.
                    RaisePropertyChanged(nameof(ID));
                    // Runs after the new date is stored, since SetExpiryDate reads Date.
                    SetExpiryDate();
                }
            }
        }

        /// <summary>
        /// Not serialized; recomputed on each read as the invariant-culture "yyyyMM" of Date.
        /// </summary>
        [JsonIgnore]
        public string MonthString
        {
            // Grouping key with the same digit layout as the start of ID.
            get => Date.ToString("yyyyMM", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// -2 is the default group. Delete checks for it when building DeleteLog.
        /// </summary>
        private int languageGroupID = -2;
        /// <summary>
        /// The DefaultValue attribute matches the initializer, so under serializer settings that
        /// ignore or populate defaults, -2 is the value left out or filled in.
        /// </summary>
        [DefaultValue(-2), JsonProperty(PropertyName = "i")]
        public int LanguageGroupID
        {
            get => languageGroupID;
            set
            {
                if (languageGroupID != value)
                {
                    languageGroupID = value;
                    RaisePropertyChanged(nameof(LanguageGroupID));
                }
            }
        }

        private string languageCode = "E";
        /// <summary>
        /// The DefaultValue attribute mirrors the "E" initializer.
        /// </summary>
        [DefaultValue("E"), JsonProperty(PropertyName = "am")]
        public string LanguageCode
        {
            get => languageCode;
            set
            {
                if (languageCode != value)
                {
                    languageCode = value;
                    RaisePropertyChanged(nameof(LanguageCode));
                }
            }
        }

        private bool hasMeetingData;
        /// <summary>
        /// Cleared by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public bool HasMeetingData
        {
            get => hasMeetingData;
            set
            {
                if (hasMeetingData != value)
                {
                    hasMeetingData = value;
                    RaisePropertyChanged(nameof(HasMeetingData));
                }
            }
        }

        private bool noMeeting;
        /// <summary>
        /// Not cleared by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public bool NoMeeting
        {
            get => noMeeting;
            set
            {
                if (noMeeting != value)
                {
                    noMeeting = value;
                    RaisePropertyChanged(nameof(NoMeeting));
                }
            }
        }

        private bool draft;
        /// <summary>
        /// Not cleared by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "bc")]
        public bool Draft
        {
            get => draft;
            set
            {
                if (draft != value)
                {
                    draft = value;
                    RaisePropertyChanged(nameof(Draft));
                }
            }
        }

        private string chairmanNotes = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "j")]
        public string ChairmanNotes
        {
            get => chairmanNotes;
            set
            {
                if (chairmanNotes != value)
                {
                    chairmanNotes = value;
                    RaisePropertyChanged(nameof(ChairmanNotes));
                }
            }
        }

        private int? song1;
        /// <summary>
        /// Nullable; null means no song is set, and Delete returns all three songs to null.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public int? Song1
        {
            get => song1;
            set
            {
                if (song1 != value)
                {
                    song1 = value;
                    RaisePropertyChanged(nameof(Song1));
                }
            }
        }

        private int? song2;
        [JsonProperty(PropertyName = "p")]
        public int? Song2
        {
            get => song2;
            set
            {
                if (song2 != value)
                {
                    song2 = value;
                    RaisePropertyChanged(nameof(Song2));
                }
            }
        }

        private int? song3;
        [JsonProperty(PropertyName = "q")]
        public int? Song3
        {
            get => song3;
            set
            {
                if (song3 != value)
                {
                    song3 = value;
                    RaisePropertyChanged(nameof(Song3));
                }
            }
        }

        private string treasuresTalkTheme = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "r")]
        public string TreasuresTalkTheme
        {
            get => treasuresTalkTheme;
            set
            {
                if (treasuresTalkTheme != value)
                {
                    treasuresTalkTheme = value;
                    RaisePropertyChanged(nameof(TreasuresTalkTheme));
                }
            }
        }

        private int treasuresTalkLength;
        /// <summary>
        /// Not reset by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public int TreasuresTalkLength
        {
            get => treasuresTalkLength;
            set
            {
                if (treasuresTalkLength != value)
                {
                    treasuresTalkLength = value;
                    RaisePropertyChanged(nameof(TreasuresTalkLength));
                }
            }
        }

        private string spiritualGemsDescription = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "t")]
        public string SpiritualGemsDescription
        {
            get => spiritualGemsDescription;
            set
            {
                if (spiritualGemsDescription != value)
                {
                    spiritualGemsDescription = value;
                    RaisePropertyChanged(nameof(SpiritualGemsDescription));
                }
            }
        }

        private int spiritualGemsLength;
        /// <summary>
        /// Not reset by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public int SpiritualGemsLength
        {
            get => spiritualGemsLength;
            set
            {
                if (spiritualGemsLength != value)
                {
                    spiritualGemsLength = value;
                    RaisePropertyChanged(nameof(SpiritualGemsLength));
                }
            }
        }

        private string bibleReadingDescription = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "v")]
        public string BibleReadingDescription
        {
            get => bibleReadingDescription;
            set
            {
                if (bibleReadingDescription != value)
                {
                    bibleReadingDescription = value;
                    RaisePropertyChanged(nameof(BibleReadingDescription));
                }
            }
        }

        /// <summary>
        /// The stored value can be any non-negative int, including one that ApplyPartTypes does not
        /// define.
        /// </summary>
        private int apply1Type;
        [JsonProperty(PropertyName = "x")]
        public int Apply1Type
        {
            get
            {
                // Undefined stored values read as NONE without changing the field. Because JSON
                // serialization reads through this getter, it also writes NONE. For example, a
                // stored 99 reads as NONE and makes ShowApply1Person false.
                if (!Enum.IsDefined(typeof(ApplyPartTypes), apply1Type))
                {
                    return (int)ApplyPartTypes.NONE;
                }

                return apply1Type;
            }
            set
            {
                // Negative values are ignored outright. The equality check compares against the
                // raw field, so assigning an undefined value still stores it even though reads
                // return NONE.
                if (apply1Type != value && value >= 0)
                {
                    apply1Type = value;
                    RaisePropertyChanged(nameof(Apply1Type));
                    // Both Show flags are derived from Apply1Type, so they are notified along with
                    // it.
                    RaisePropertyChanged(nameof(ShowApply1Assistant));
                    RaisePropertyChanged(nameof(ShowApply1Person));
                }
            }
        }

        /// <summary>
        /// Not serialized; recomputed on each read from the clamped type through
        /// HelperMethods.IsDemonstrationPart.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply1Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)Apply1Type);

        /// <summary>
        /// False only when the clamped type is NONE, which includes any undefined stored value.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply1Person => Apply1Type != (int)ApplyPartTypes.NONE;

        private string apply1Title = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "an")]
        public string Apply1Title
        {
            get => apply1Title;
            set
            {
                if (apply1Title != value)
                {
                    apply1Title = value;
                    RaisePropertyChanged(nameof(Apply1Title));
                }
            }
        }

        private string apply1Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "y")]
        public string Apply1Description
        {
            get => apply1Description;
            set
            {
                if (apply1Description != value)
                {
                    apply1Description = value;
                    RaisePropertyChanged(nameof(Apply1Description));
                }
            }
        }

        private int apply1Length;
        [JsonProperty(PropertyName = "z")]
        public int Apply1Length
        {
            get => apply1Length;
            set
            {
                if (apply1Length != value)
                {
                    apply1Length = value;
                    RaisePropertyChanged(nameof(Apply1Length));
                }
            }
        }

        /// <summary>
        /// Same clamping and validation as Apply1Type, applied to the second assignment part.
        /// </summary>
        private int apply2Type;
        [JsonProperty(PropertyName = "aa")]
        public int Apply2Type
        {
            get
            {
                // Undefined stored values read as NONE without changing the field.
                if (!Enum.IsDefined(typeof(ApplyPartTypes), apply2Type))
                {
                    return (int)ApplyPartTypes.NONE;
                }

                return apply2Type;
            }
            set
            {
                // Negative values and unchanged values are ignored.
                if (apply2Type != value && value >= 0)
                {
                    apply2Type = value;
                    RaisePropertyChanged(nameof(Apply2Type));
                    RaisePropertyChanged(nameof(ShowApply2Assistant));
                    RaisePropertyChanged(nameof(ShowApply2Person));
                }
            }
        }

        /// <summary>
        /// Derived from Apply2Type on each read; the Apply2Type setter notifies it.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply2Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)Apply2Type);

        /// <summary>
        /// False only when the clamped type is NONE.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply2Person => Apply2Type != (int)ApplyPartTypes.NONE;

        private string apply2Title = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "ao")]
        public string Apply2Title
        {
            get => apply2Title;
            set
            {
                if (apply2Title != value)
                {
                    apply2Title = value;
                    RaisePropertyChanged(nameof(Apply2Title));
                }
            }
        }

        private string apply2Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "ab")]
        public string Apply2Description
        {
            get => apply2Description;
            set
            {
                if (apply2Description != value)
                {
                    apply2Description = value;
                    RaisePropertyChanged(nameof(Apply2Description));
                }
            }
        }

        private int apply2Length;
        [JsonProperty(PropertyName = "ac")]
        public int Apply2Length
        {
            get => apply2Length;
            set
            {
                if (apply2Length != value)
                {
                    apply2Length = value;
                    RaisePropertyChanged(nameof(Apply2Length));
                }
            }
        }

        /// <summary>
        /// Same clamping and validation as Apply1Type, applied to the third assignment part.
        /// </summary>
        private int apply3Type;
        [JsonProperty(PropertyName = "ad")]
        public int Apply3Type
        {
            get
            {
                // Undefined stored values read as NONE without changing the field.
                if (!Enum.IsDefined(typeof(ApplyPartTypes), apply3Type))
                {
                    return (int)ApplyPartTypes.NONE;
                }

                return apply3Type;
            }
            set
            {
                // Negative values and unchanged values are ignored.
                if (apply3Type != value && value >= 0)
                {
                    apply3Type = value;
                    RaisePropertyChanged(nameof(Apply3Type));
                    RaisePropertyChanged(nameof(ShowApply3Assistant));
                    RaisePropertyChanged(nameof(ShowApply3Person));
                }
            }
        }

        /// <summary>
        /// Derived from Apply3Type on each read; the Apply3Type setter notifies it.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply3Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)Apply3Type);

        /// <summary>
        /// False only when the clamped type is NONE.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply3Person => Apply3Type != (int)ApplyPartTypes.NONE;

        private string apply3Title = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "ap")]
        public string Apply3Title
        {
            get => apply3Title;
            set
            {
                if (apply3Title != value)
                {
                    apply3Title = value;
                    RaisePropertyChanged(nameof(Apply3Title));
                }
            }
        }

        private string apply3Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "ae")]
        public string Apply3Description
        {
            get => apply3Description;
            set
            {
                if (apply3Description != value)
                {
                    apply3Description = value;
                    RaisePropertyChanged(nameof(Apply3Description));
                }
            }
        }

        private int apply3Length;
        [JsonProperty(PropertyName = "af")]
        public int Apply3Length
        {
            get => apply3Length;
            set
            {
                if (apply3Length != value)
                {
                    apply3Length = value;
                    RaisePropertyChanged(nameof(Apply3Length));
                }
            }
        }

        /// <summary>
        /// Same clamping and validation as Apply1Type, applied to the fourth assignment part.
        /// </summary>
        private int apply4Type;
        [JsonProperty(PropertyName = "ag")]
        public int Apply4Type
        {
            get
            {
                // Undefined stored values read as NONE without changing the field.
                if (!Enum.IsDefined(typeof(ApplyPartTypes), apply4Type))
                {
                    return (int)ApplyPartTypes.NONE;
                }

                return apply4Type;
            }
            set
            {
                // Negative values and unchanged values are ignored.
                if (apply4Type != value && value >= 0)
                {
                    apply4Type = value;
                    RaisePropertyChanged(nameof(Apply4Type));
                    RaisePropertyChanged(nameof(ShowApply4Assistant));
                    RaisePropertyChanged(nameof(ShowApply4Person));
                }
            }
        }

        /// <summary>
        /// Derived from Apply4Type on each read; the Apply4Type setter notifies it.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply4Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)Apply4Type);

        /// <summary>
        /// False only when the clamped type is NONE.
        /// </summary>
        [JsonIgnore]
        public bool ShowApply4Person => Apply4Type != (int)ApplyPartTypes.NONE;

        private string apply4Title = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "aq")]
        public string Apply4Title
        {
            get => apply4Title;
            set
            {
                if (apply4Title != value)
                {
                    apply4Title = value;
                    RaisePropertyChanged(nameof(Apply4Title));
                }
            }
        }

        private string apply4Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "ah")]
        public string Apply4Description
        {
            get => apply4Description;
            set
            {
                if (apply4Description != value)
                {
                    apply4Description = value;
                    RaisePropertyChanged(nameof(Apply4Description));
                }
            }
        }

        private int apply4Length;
        [JsonProperty(PropertyName = "ai")]
        public int Apply4Length
        {
            get => apply4Length;
            set
            {
                if (apply4Length != value)
                {
                    apply4Length = value;
                    RaisePropertyChanged(nameof(Apply4Length));
                }
            }
        }

        /// <summary>
        /// Unlike the Apply types, no enum check is made on read, so any non-negative value is
        /// accepted and returned as stored. Its default is 0, while the other two living parts
        /// default to 2.
        /// </summary>
        private int living1Type;
        [JsonProperty(PropertyName = "aw")]
        public int Living1Type
        {
            get => living1Type;
            set
            {
                // Negative values are ignored; zero is accepted.
                if (living1Type != value && value >= 0)
                {
                    living1Type = value;
                    RaisePropertyChanged(nameof(Living1Type));
                    // Notified because ShowLiving1Description is derived from this type.
                    RaisePropertyChanged(nameof(ShowLiving1Description));
                }
            }
        }

        /// <summary>
        /// Not serialized; true only for type 0, which is also the default and the value Delete
        /// sets.
        /// </summary>
        [JsonIgnore]
        public bool ShowLiving1Description => Living1Type == 0;

        private int living1LocalNeedsID = 0;
        /// <summary>
        /// Reset to 0 by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "ax")]
        public int Living1LocalNeedsID
        {
            get => living1LocalNeedsID;
            set
            {
                if (living1LocalNeedsID != value)
                {
                    living1LocalNeedsID = value;
                    RaisePropertyChanged(nameof(Living1LocalNeedsID));
                }
            }
        }

        private string living1Theme = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "d")]
        public string Living1Theme
        {
            get => living1Theme;
            set
            {
                if (living1Theme != value)
                {
                    living1Theme = value;
                    RaisePropertyChanged(nameof(Living1Theme));
                }
            }
        }

        private string living1Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "at")]
        public string Living1Description
        {
            get => living1Description;
            set
            {
                if (living1Description != value)
                {
                    living1Description = value;
                    RaisePropertyChanged(nameof(Living1Description));
                }
            }
        }

        private int living1Length;
        [JsonProperty(PropertyName = "b")]
        public int Living1Length
        {
            get => living1Length;
            set
            {
                if (living1Length != value)
                {
                    living1Length = value;
                    RaisePropertyChanged(nameof(Living1Length));
                }
            }
        }

        private int living2Type = 2;
        /// <summary>
        /// Living2Type starts at 2, while the int default is 0. Include makes sure a 0 is still
        /// written; if serializer settings ignored default values, a saved 0 would be omitted and
        /// read back as the initializer's 2.
        /// </summary>
        [JsonProperty(PropertyName = "ay", DefaultValueHandling = DefaultValueHandling.Include)]
        public int Living2Type
        {
            get => living2Type;
            set
            {
                // Negative values are ignored; zero is accepted.
                if (living2Type != value && value >= 0)
                {
                    living2Type = value;
                    RaisePropertyChanged(nameof(Living2Type));
                    RaisePropertyChanged(nameof(ShowLiving2Description));
                }
            }
        }

        /// <summary>
        /// Not serialized; true only for type 0.
        /// </summary>
        [JsonIgnore]
        public bool ShowLiving2Description => Living2Type == 0;

        private int living2LocalNeedsID = 0;
        /// <summary>
        /// Reset to 0 by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "az")]
        public int Living2LocalNeedsID
        {
            get => living2LocalNeedsID;
            set
            {
                if (living2LocalNeedsID != value)
                {
                    living2LocalNeedsID = value;
                    RaisePropertyChanged(nameof(Living2LocalNeedsID));
                }
            }
        }

        private string living2Theme = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "e")]
        public string Living2Theme
        {
            get => living2Theme;
            set
            {
                if (living2Theme != value)
                {
                    living2Theme = value;
                    RaisePropertyChanged(nameof(Living2Theme));
                }
            }
        }

        private string living2Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "au")]
        public string Living2Description
        {
            get => living2Description;
            set
            {
                if (living2Description != value)
                {
                    living2Description = value;
                    RaisePropertyChanged(nameof(Living2Description));
                }
            }
        }

        private int living2Length;
        [JsonProperty(PropertyName = "c")]
        public int Living2Length
        {
            get => living2Length;
            set
            {
                if (living2Length != value)
                {
                    living2Length = value;
                    RaisePropertyChanged(nameof(Living2Length));
                }
            }
        }

        private int living3Type = 2;
        /// <summary>
        /// Same reasoning as Living2Type: the initializer is 2, so Include keeps an explicit 0 in
        /// the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "ba", DefaultValueHandling = DefaultValueHandling.Include)]
        public int Living3Type
        {
            get => living3Type;
            set
            {
                // Negative values are ignored; zero is accepted.
                if (living3Type != value && value >= 0)
                {
                    living3Type = value;
                    RaisePropertyChanged(nameof(Living3Type));
                    RaisePropertyChanged(nameof(ShowLiving3Description));
                }
            }
        }

        /// <summary>
        /// Not serialized; true only for type 0.
        /// </summary>
        [JsonIgnore]
        public bool ShowLiving3Description => Living3Type == 0;

        private int living3LocalNeedsID = 0;
        /// <summary>
        /// Reset to 0 by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "bb")]
        public int Living3LocalNeedsID
        {
            get => living3LocalNeedsID;
            set
            {
                if (living3LocalNeedsID != value)
                {
                    living3LocalNeedsID = value;
                    RaisePropertyChanged(nameof(Living3LocalNeedsID));
                }
            }
        }

        private string living3Theme = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "l")]
        public string Living3Theme
        {
            get => living3Theme;
            set
            {
                if (living3Theme != value)
                {
                    living3Theme = value;
                    RaisePropertyChanged(nameof(Living3Theme));
                }
            }
        }

        private string living3Description = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "av")]
        public string Living3Description
        {
            get => living3Description;
            set
            {
                if (living3Description != value)
                {
                    living3Description = value;
                    RaisePropertyChanged(nameof(Living3Description));
                }
            }
        }

        private int living3Length;
        [JsonProperty(PropertyName = "k")]
        public int Living3Length
        {
            get => living3Length;
            set
            {
                if (living3Length != value)
                {
                    living3Length = value;
                    RaisePropertyChanged(nameof(Living3Length));
                }
            }
        }

        private int cbsPartNumber;
        /// <summary>
        /// Reset to 0 by Delete along with CBSLength.
        /// </summary>
        [JsonProperty(PropertyName = "ar")]
        public int CBSPartNumber
        {
            get => cbsPartNumber;
            set
            {
                if (cbsPartNumber != value)
                {
                    cbsPartNumber = value;
                    RaisePropertyChanged(nameof(CBSPartNumber));
                }
            }
        }

        private string cbsDescription = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "aj")]
        public string CBSDescription
        {
            get => cbsDescription;
            set
            {
                if (cbsDescription != value)
                {
                    cbsDescription = value;
                    RaisePropertyChanged(nameof(CBSDescription));
                }
            }
        }

        private int cbsLength;
        [JsonProperty(PropertyName = "as")]
        public int CBSLength
        {
            get => cbsLength;
            set
            {
                if (cbsLength != value)
                {
                    cbsLength = value;
                    RaisePropertyChanged(nameof(CBSLength));
                }
            }
        }

        private string coName = string.Empty;
        /// <summary>
        /// Not cleared by Delete.
        /// </summary>
        [DefaultValue(""), JsonProperty(PropertyName = "bd")]
        public string COName
        {
            get => coName;
            set
            {
                if (coName != value)
                {
                    coName = value;
                    RaisePropertyChanged(nameof(COName));
                }
            }
        }

        private int school1AttendanceGroupID;
        /// <summary>
        /// Not cleared by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public int School1AttendanceGroupID
        {
            get => school1AttendanceGroupID;
            set
            {
                if (school1AttendanceGroupID != value)
                {
                    school1AttendanceGroupID = value;
                    RaisePropertyChanged(nameof(School1AttendanceGroupID));
                }
            }
        }

        private int school2AttendanceGroupID;
        /// <summary>
        /// Not cleared by Delete.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public int School2AttendanceGroupID
        {
            get => school2AttendanceGroupID;
            set
            {
                if (school2AttendanceGroupID != value)
                {
                    school2AttendanceGroupID = value;
                    RaisePropertyChanged(nameof(School2AttendanceGroupID));
                }
            }
        }

        /// <summary>
        /// Starts at 1. It has no DefaultValue attribute, so any default-handling rule would
        /// compare it against 0.
        /// </summary>
        private int schoolsThisWeek = 1;
        [JsonProperty(PropertyName = "h")]
        public int SchoolsThisWeek
        {
            get => schoolsThisWeek;
            set
            {
                if (schoolsThisWeek != value)
                {
                    schoolsThisWeek = value;
                    RaisePropertyChanged(nameof(SchoolsThisWeek));
                }
            }
        }

        /// <summary>
        /// Kept only in memory: it is excluded from JSON and its setter raises no notification.
        /// </summary>
        private bool sendToApp;
        [JsonIgnore]
        public bool SendToApp { get => sendToApp; set => sendToApp = value; }
    }
}
