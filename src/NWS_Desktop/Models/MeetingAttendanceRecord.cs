/*
 * Holds attendance counts for one Date and language group: for each of five weeks, midweek and
 * weekend counts in three categories (face-to-face, online and custom), kept as nullable integers
 * and serialized under short JSON names. Every count setter raises change notification for its own
 * property and then, through RaisePropertyChangedRelatedProperties, for the per-week combined
 * sums, the combined totals and averages, and the custom values, so bound views can re-read them.
 * The read-only properties rebuild five-entry lists from the fields on every read and derive
 * totals, rounded averages, meeting counts and warnings about weeks where only some categories
 * were filled in. ID is built from Date and LanguageGroupID, and assigning Date also recomputes
 * ExpiryDate. LogText gives a short summary of the import date and the first few positive counts.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A single meeting attendance record
    /// </summary>
    public class MeetingAttendanceRecord : ObservableObject, ISyncableEntity
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public MeetingAttendanceRecord()
        {
        }

        #region Identification and Metadata
        /// <summary>
        /// The unique identifier of this record
        /// </summary>
        public string ID
        {
            // The key is the Date as eight invariant-culture digits (year, month, day), an
            // underscore, then the group number, so two records for the same day and group get the
            // same ID. Until LanguageGroupID is assigned it ends in "_-2" because of the field
            // initializer below. The Date and LanguageGroupID setters both raise a change for ID,
            // because ID has no backing field of its own.
            get { return $"{Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}_{LanguageGroupID.ToString()}"; }
        }

        /// <summary>
        /// A timestamp for Firebase syncing service
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }

        /// <summary>
        /// The date on which this meeting record will automatically be deleted
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                // The change is raised only when the value really differs, so assigning the same
                // date, or null over null, causes no notification. Nullable comparison treats two
                // nulls as equal and null as unequal to any date.
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }
        /// <summary>
        /// Stays null until SetExpiryDate runs or a value is deserialized. The
        /// DefaultValueHandling.Include attribute on the property makes the serializer write it
        /// even when it is null.
        /// </summary>
        private DateTime? expiryDate;

        /// <summary>
        /// Sets the <see cref="ExpiryDate"/> property.
        /// </summary>
        public void SetExpiryDate()
        {
            // Derives the expiry from Date plus a fixed number of days taken from
            // ProgramConstants. Because this goes through the ExpiryDate setter, it raises a
            // change only if the result differs. Whichever of Date and ExpiryDate is assigned last
            // wins: setting Date after ExpiryDate replaces the stored expiry with the derived one.
            ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_MEETING_ATTENDANCE_RECORDS);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The first day of the month
        /// </summary>
        [JsonProperty(PropertyName = "dt")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return date; }
            set
            {
                // The equality guard keeps identical assignments from raising notifications and
                // from recomputing ExpiryDate. Only a real change of date, including its time
                // part, passes.
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged(nameof(Date));
                    // ID is computed from Date, so a view bound to ID would show a stale key if
                    // this notification were left out.
                    RaisePropertyChanged(nameof(ID));
                    // Runs after the field is updated, so the expiry is computed from the new date
                    // and not the previous one.
                    SetExpiryDate();
                }
            }
        }
        /// <summary>
        /// Starts at DateTime's default value until assigned. The DateOnlyJsonConverter2 attribute
        /// on the property controls how it is written under the key "dt".
        /// </summary>
        private DateTime date;

        /// <summary>
        /// The date in user-friendly format
        /// </summary>
        [JsonIgnore]
        public string DisplayName { get { return Date.ToString("Y", CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Identifier when imported from the app
        /// </summary>
        [JsonIgnore]
        public string AppImportID { get; set; }
        #endregion

        /// <summary>
        /// The language group's unique key within the database.
        /// </summary>
        [System.ComponentModel.DefaultValue(-2)]
        [JsonProperty(PropertyName = "k")]
        public int LanguageGroupID
        {
            get { return languageGroupID; }
            set
            {
                // Same guard as Date: assigning an unchanged group number raises nothing. Unlike
                // Date, this setter leaves ExpiryDate alone, because the expiry depends only on
                // the date.
                if (languageGroupID != value)
                {
                    languageGroupID = value;
                    RaisePropertyChanged(nameof(LanguageGroupID));
                    // ID includes the group number, so it must be raised here too, or a bound ID
                    // would keep the old suffix.
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }
        /// <summary>
        /// Initialized to -2 to match the DefaultValue attribute on the property. Where serializer
        /// settings omit or populate default values, -2 is therefore treated as the unset group and
        /// may be left out of the JSON.
        /// </summary>
        private int languageGroupID = -2;

        #region Sks Face-to-Face Data
        #region Face-to-Face Data
        /// <summary>
        /// Midweek face-to-face attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int? Week1Midweek
        {
            get { return week1Midweek; }
            set
            {
                // Every count setter follows this pattern. It compares nullable values, so
                // changing between null and 0 counts as a change: null means "not entered" and 0
                // is a real entry. This difference matters later, because the warning properties
                // test for null while the averages and meeting counts test for values above zero.
                if (week1Midweek != value)
                {
                    week1Midweek = value;
                    RaisePropertyChanged(nameof(Week1Midweek));
                    // Runs after this property's own notification. It refreshes the combined and
                    // custom display values, because every per-week sum and every combined total
                    // reads this field.
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// Null means the week has no face-to-face midweek entry. Totals treat it as 0, and
        /// averages skip it entirely.
        /// </summary>
        private int? week1Midweek;

        /// <summary>
        /// Weekend face-to-face attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public int? Week1Weekend
        {
            get { return week1Weekend; }
            set
            {
                // Weekend counts use the same notify sequence as midweek ones. The
                // related-properties call raises both midweek and weekend combined names no matter
                // which field changed.
                if (week1Weekend != value)
                {
                    week1Weekend = value;
                    RaisePropertyChanged(nameof(Week1Weekend));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week1Weekend;

        /// <summary>
        /// Midweek face-to-face attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public int? Week2Midweek
        {
            get { return week2Midweek; }
            set
            {
                if (week2Midweek != value)
                {
                    week2Midweek = value;
                    RaisePropertyChanged(nameof(Week2Midweek));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week2Midweek;

        /// <summary>
        /// Weekend face-to-face attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public int? Week2Weekend
        {
            get { return week2Weekend; }
            set
            {
                if (week2Weekend != value)
                {
                    week2Weekend = value;
                    RaisePropertyChanged(nameof(Week2Weekend));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// Face-to-face counts are stored under the JSON keys "a" to "j", alternating midweek and
        /// weekend from week 1 to week 5. Key "k" is used by LanguageGroupID.
        /// </summary>
        private int? week2Weekend;

        /// <summary>
        /// Midweek face-to-face attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public int? Week3Midweek
        {
            get { return week3Midweek; }
            set
            {
                if (week3Midweek != value)
                {
                    week3Midweek = value;
                    RaisePropertyChanged(nameof(Week3Midweek));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week3Midweek;

        /// <summary>
        /// Weekend face-to-face attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public int? Week3Weekend
        {
            get { return week3Weekend; }
            set
            {
                if (week3Weekend != value)
                {
                    week3Weekend = value;
                    RaisePropertyChanged(nameof(Week3Weekend));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week3Weekend;

        /// <summary>
        /// Midweek face-to-face attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public int? Week4Midweek
        {
            get { return week4Midweek; }
            set
            {
                if (week4Midweek != value)
                {
                    week4Midweek = value;
                    RaisePropertyChanged(nameof(Week4Midweek));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week4Midweek;

        /// <summary>
        /// Weekend face-to-face attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public int? Week4Weekend
        {
            get { return week4Weekend; }
            set
            {
                if (week4Weekend != value)
                {
                    week4Weekend = value;
                    RaisePropertyChanged(nameof(Week4Weekend));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// Week 4 uses the same storage and notification rules as the weeks before it.
        /// </summary>
        private int? week4Weekend;

        /// <summary>
        /// Midweek face-to-face attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int? Week5Midweek
        {
            get { return week5Midweek; }
            set
            {
                if (week5Midweek != value)
                {
                    week5Midweek = value;
                    RaisePropertyChanged(nameof(Week5Midweek));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week5Midweek;

        /// <summary>
        /// Weekend face-to-face attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public int? Week5Weekend
        {
            get { return week5Weekend; }
            set
            {
                if (week5Weekend != value)
                {
                    week5Weekend = value;
                    RaisePropertyChanged(nameof(Week5Weekend));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// The fifth week's weekend field is read as the last entry of WeekendMeetings, so index 4
        /// in every list refers to week 5.
        /// </summary>
        private int? week5Weekend;
        #endregion

        #region Online Data
        /// <summary>
        /// Midweek online attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public int? Week1MidweekOnline
        {
            get { return week1MidweekOnline; }
            set
            {
                // Online counts use the keys "l" to "u" in the same midweek/weekend order as the
                // face-to-face keys. Changing any online count refreshes the combined values,
                // because each weekly combined sum adds the online field.
                if (week1MidweekOnline != value)
                {
                    week1MidweekOnline = value;
                    RaisePropertyChanged(nameof(Week1MidweekOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week1MidweekOnline;

        /// <summary>
        /// Weekend online attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public int? Week1WeekendOnline
        {
            get { return week1WeekendOnline; }
            set
            {
                if (week1WeekendOnline != value)
                {
                    // Setting an online weekend count also changes WeekendOnlineMeetings. The
                    // online-only total and average are not among the names raised by the
                    // related-properties call, so a view bound to them is not notified by this
                    // setter.
                    week1WeekendOnline = value;
                    RaisePropertyChanged(nameof(Week1WeekendOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week1WeekendOnline;

        /// <summary>
        /// Midweek online attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public int? Week2MidweekOnline
        {
            get { return week2MidweekOnline; }
            set
            {
                if (week2MidweekOnline != value)
                {
                    week2MidweekOnline = value;
                    RaisePropertyChanged(nameof(Week2MidweekOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week2MidweekOnline;

        /// <summary>
        /// Weekend online attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public int? Week2WeekendOnline
        {
            get { return week2WeekendOnline; }
            set
            {
                if (week2WeekendOnline != value)
                {
                    week2WeekendOnline = value;
                    RaisePropertyChanged(nameof(Week2WeekendOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week2WeekendOnline;

        /// <summary>
        /// Midweek online attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public int? Week3MidweekOnline
        {
            get { return week3MidweekOnline; }
            set
            {
                if (week3MidweekOnline != value)
                {
                    week3MidweekOnline = value;
                    RaisePropertyChanged(nameof(Week3MidweekOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// Null here counts as missing for ShowOnlineEmptyValueWarning whenever the face-to-face
        /// count for week 3 midweek is filled in.
        /// </summary>
        private int? week3MidweekOnline;

        /// <summary>
        /// Weekend online attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "q")]
        public int? Week3WeekendOnline
        {
            get { return week3WeekendOnline; }
            set
            {
                if (week3WeekendOnline != value)
                {
                    week3WeekendOnline = value;
                    RaisePropertyChanged(nameof(Week3WeekendOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week3WeekendOnline;

        /// <summary>
        /// Midweek online attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "r")]
        public int? Week4MidweekOnline
        {
            get { return week4MidweekOnline; }
            set
            {
                if (week4MidweekOnline != value)
                {
                    week4MidweekOnline = value;
                    RaisePropertyChanged(nameof(Week4MidweekOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week4MidweekOnline;

        /// <summary>
        /// Weekend online attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public int? Week4WeekendOnline
        {
            get { return week4WeekendOnline; }
            set
            {
                if (week4WeekendOnline != value)
                {
                    week4WeekendOnline = value;
                    RaisePropertyChanged(nameof(Week4WeekendOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week4WeekendOnline;

        /// <summary>
        /// Midweek online attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public int? Week5MidweekOnline
        {
            get { return week5MidweekOnline; }
            set
            {
                if (week5MidweekOnline != value)
                {
                    week5MidweekOnline = value;
                    RaisePropertyChanged(nameof(Week5MidweekOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// Week 5 online midweek feeds the fifth slot of MidweekOnlineMeetings.
        /// </summary>
        private int? week5MidweekOnline;

        /// <summary>
        /// Weekend online attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public int? Week5WeekendOnline
        {
            get { return week5WeekendOnline; }
            set
            {
                if (week5WeekendOnline != value)
                {
                    week5WeekendOnline = value;
                    RaisePropertyChanged(nameof(Week5WeekendOnline));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week5WeekendOnline;
        #endregion

        #region Custom Data
        /// <summary>
        /// Midweek custom option 1 attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public int? Week1MidweekCustom
        {
            get { return week1MidweekCustom; }
            set
            {
                // Custom counts use the keys "v" to "z" and then "aa" to "ae". Because
                // RaisePropertyChangedRelatedProperties also raises every custom property name, a
                // custom setter announces its own name twice: once here and once inside that call.
                if (week1MidweekCustom != value)
                {
                    week1MidweekCustom = value;
                    RaisePropertyChanged(nameof(Week1MidweekCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week1MidweekCustom;

        /// <summary>
        /// Weekend custom option 2 attendance count for week 1.
        /// </summary>
        [JsonProperty(PropertyName = "w")]
        public int? Week1WeekendCustom
        {
            get { return week1WeekendCustom; }
            set
            {
                if (week1WeekendCustom != value)
                {
                    // After the assignment, the weekend custom value is seen immediately by
                    // WeekendCustomMeetings and by the custom total and average, which are both
                    // raised by the related call.
                    week1WeekendCustom = value;
                    RaisePropertyChanged(nameof(Week1WeekendCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week1WeekendCustom;

        /// <summary>
        /// Midweek custom option 1 attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public int? Week2MidweekCustom
        {
            get { return week2MidweekCustom; }
            set
            {
                if (week2MidweekCustom != value)
                {
                    week2MidweekCustom = value;
                    RaisePropertyChanged(nameof(Week2MidweekCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week2MidweekCustom;

        /// <summary>
        /// Weekend custom option 2 attendance count for week 2.
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public int? Week2WeekendCustom
        {
            get { return week2WeekendCustom; }
            set
            {
                if (week2WeekendCustom != value)
                {
                    week2WeekendCustom = value;
                    RaisePropertyChanged(nameof(Week2WeekendCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week2WeekendCustom;

        /// <summary>
        /// Midweek custom option 1 attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public int? Week3MidweekCustom
        {
            get { return week3MidweekCustom; }
            set
            {
                if (week3MidweekCustom != value)
                {
                    week3MidweekCustom = value;
                    RaisePropertyChanged(nameof(Week3MidweekCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week3MidweekCustom;

        /// <summary>
        /// Weekend custom option 2 attendance count for week 3.
        /// </summary>
        [JsonProperty(PropertyName = "aa")]
        public int? Week3WeekendCustom
        {
            get { return week3WeekendCustom; }
            set
            {
                // Week 3 custom weekend is stored under key "aa", the first two-letter key.
                if (week3WeekendCustom != value)
                {
                    week3WeekendCustom = value;
                    RaisePropertyChanged(nameof(Week3WeekendCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week3WeekendCustom;

        /// <summary>
        /// Midweek custom option 1 attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "ab")]
        public int? Week4MidweekCustom
        {
            get { return week4MidweekCustom; }
            set
            {
                if (week4MidweekCustom != value)
                {
                    week4MidweekCustom = value;
                    RaisePropertyChanged(nameof(Week4MidweekCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week4MidweekCustom;

        /// <summary>
        /// Weekend custom option 2 attendance count for week 4.
        /// </summary>
        [JsonProperty(PropertyName = "ac")]
        public int? Week4WeekendCustom
        {
            get { return week4WeekendCustom; }
            set
            {
                if (week4WeekendCustom != value)
                {
                    week4WeekendCustom = value;
                    RaisePropertyChanged(nameof(Week4WeekendCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week4WeekendCustom;

        /// <summary>
        /// Midweek custom option 1 attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "ad")]
        public int? Week5MidweekCustom
        {
            get { return week5MidweekCustom; }
            set
            {
                if (week5MidweekCustom != value)
                {
                    week5MidweekCustom = value;
                    RaisePropertyChanged(nameof(Week5MidweekCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        private int? week5MidweekCustom;

        /// <summary>
        /// Weekend custom option 2 attendance count for week 5.
        /// </summary>
        [JsonProperty(PropertyName = "ae")]
        public int? Week5WeekendCustom
        {
            get { return week5WeekendCustom; }
            set
            {
                // The last of the thirty count setters. Its key "ae" ends the sequence of short
                // JSON names.
                if (week5WeekendCustom != value)
                {
                    week5WeekendCustom = value;
                    RaisePropertyChanged(nameof(Week5WeekendCustom));
                    RaisePropertyChangedRelatedProperties();
                }
            }
        }
        /// <summary>
        /// The fields, not the properties, are what LogText reads, so this value appears there
        /// directly.
        /// </summary>
        private int? week5WeekendCustom;
        #endregion

        #region Face-to-Face
        /// <summary>
        /// List of all the midweek meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> MidweekMeetings
        {
            get
            {
                // A new list is built on each read, so changing the returned list does not change
                // the record. It always holds five entries in week order, with nulls kept in
                // place. The warning properties depend on that fixed length and order when they
                // index 0 to 4.
                return new List<int?>()
                {
                    Week1Midweek,
                    Week2Midweek,
                    Week3Midweek,
                    Week4Midweek,
                    Week5Midweek
                };
            }
        }

        /// <summary>
        /// List of all the weekend meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> WeekendMeetings
        {
            get
            {
                // The weekend counterpart: five weekend face-to-face entries, week 1 first, nulls
                // kept.
                return new List<int?>()
                {
                    Week1Weekend,
                    Week2Weekend,
                    Week3Weekend,
                    Week4Weekend,
                    Week5Weekend
                };
            }
        }

        /// <summary>
        /// Total midweek attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalMidweek
        {
            get
            {
                // Nulls are summed as 0, so a month with entries 80, null, 90, null, null totals
                // 170. An all-null month totals 0, not null.
                return MidweekMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Total weekend attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalWeekend
        {
            get
            {
                return WeekendMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Average midweek attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageMidweek
        {
            get
            {
                // Enumerable.Average over nullable ints skips nulls but counts zeros. For 10,
                // null, 20, 0, null it averages 10, 20 and 0 to 10. The Any check returns 0 when
                // no entry is positive, which covers the all-null case where Average would return
                // null and .Value would throw. Rounding is away from zero, so an average of 10.5
                // becomes 11 rather than the banker's 10.
                return MidweekMeetings.Any(a => a != null && a > 0) ? Math.Round(MidweekMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }

        /// <summary>
        /// Average weekend attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageWeekend
        {
            get
            {
                // Same computation for the weekend: entries 90, 95, null, null, null average to
                // 92.5, which is rounded to 93.
                return WeekendMeetings.Any(a => a != null && a > 0) ? Math.Round(WeekendMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }

        /// <summary>
        /// Number of midweek meetings.
        /// </summary>
        [JsonIgnore]
        public int NumberMidweek
        {
            get
            {
                // Takes the largest number of weeks with a positive count across the three
                // categories, not their sum. For example, face-to-face filled for 4 weeks, online
                // for 5 and custom for 0 gives 5. Zero and null entries do not count as a meeting.
                return new List<int>()
                {
                    MidweekMeetings.Count(a => a != null && a > 0),
                    MidweekOnlineMeetings.Count(a => a != null && a > 0),
                    MidweekCustomMeetings.Count(a => a != null && a > 0)
                }.Max();
            }
        }

        /// <summary>
        /// Number of weekend meetings.
        /// </summary>
        [JsonIgnore]
        public int NumberWeekend
        {
            get
            {
                // Weekend version of the same maximum. If only custom weekend counts are positive,
                // for example 2 of them, the result is 2 even when face-to-face is empty.
                return new List<int>()
                {
                    WeekendMeetings.Count(a => a != null && a > 0),
                    WeekendOnlineMeetings.Count(a => a != null && a > 0),
                    WeekendCustomMeetings.Count(a => a != null && a > 0)
                }.Max();
            }
        }
        #endregion

        #region Online
        /// <summary>
        /// List of all the midweek online meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> MidweekOnlineMeetings
        {
            get
            {
                // Another fresh five-entry list, built in the same week order as MidweekMeetings,
                // so the same index refers to the same week in both lists.
                return new List<int?>()
                {
                    Week1MidweekOnline,
                    Week2MidweekOnline,
                    Week3MidweekOnline,
                    Week4MidweekOnline,
                    Week5MidweekOnline
                };
            }
        }

        /// <summary>
        /// List of all the weekend online meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> WeekendOnlineMeetings
        {
            get
            {
                // Online weekend values for weeks 1 to 5. The warning loops compare this list
                // index by index with WeekendMeetings.
                return new List<int?>()
                {
                    Week1WeekendOnline,
                    Week2WeekendOnline,
                    Week3WeekendOnline,
                    Week4WeekendOnline,
                    Week5WeekendOnline
                };
            }
        }

        /// <summary>
        /// Total midweek online attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalMidweekOnline
        {
            get
            {
                // Null online weeks add 0, so the total equals the sum of the entered online
                // counts only.
                return MidweekOnlineMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Total weekend online attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalWeekendOnline
        {
            get
            {
                // Weekend online total. A negative entry would reduce the sum, because only nulls
                // are replaced.
                return WeekendOnlineMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Average midweek online attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageMidweekOnline
        {
            get
            {
                // Uses the same rule as AverageMidweek: nulls are skipped, zeros are averaged in,
                // and 0 is returned when no entry is positive. Online 15, 0, 25 averages to 13.33,
                // which rounds to 13.
                return MidweekOnlineMeetings.Any(a => a != null && a > 0) ? Math.Round(MidweekOnlineMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }

        /// <summary>
        /// Average weekend online attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageWeekendOnline
        {
            get
            {
                // Online weekend average under the same rule. For example 20, 21, null, null, null
                // averages to 20.5, which rounds to 21.
                return WeekendOnlineMeetings.Any(a => a != null && a > 0) ? Math.Round(WeekendOnlineMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }
        #endregion

        #region Custom
        /// <summary>
        /// List of all the midweek custom meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> MidweekCustomMeetings
        {
            get
            {
                // Custom midweek entries for weeks 1 to 5, rebuilt on every read like the other
                // lists.
                return new List<int?>()
                {
                    Week1MidweekCustom,
                    Week2MidweekCustom,
                    Week3MidweekCustom,
                    Week4MidweekCustom,
                    Week5MidweekCustom
                };
            }
        }

        /// <summary>
        /// List of all the weekend custom meetings.
        /// </summary>
        [JsonIgnore]
        public List<int?> WeekendCustomMeetings
        {
            get
            {
                // Custom weekend entries in the same fixed week order.
                return new List<int?>()
                {
                    Week1WeekendCustom,
                    Week2WeekendCustom,
                    Week3WeekendCustom,
                    Week4WeekendCustom,
                    Week5WeekendCustom
                };
            }
        }

        /// <summary>
        /// Total midweek custom attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalMidweekCustom
        {
            get
            {
                // Sum of the entered custom midweek counts, with null treated as 0.
                return MidweekCustomMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Total weekend custom attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalWeekendCustom
        {
            get
            {
                // Custom weekend sum. This total and its average are raised by the
                // related-properties call, so bound custom totals refresh after any count change.
                return WeekendCustomMeetings.Sum(a => a ?? 0);
            }
        }

        /// <summary>
        /// Average midweek custom attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageMidweekCustom
        {
            get
            {
                // Same averaging rule as the other categories: if every custom entry is null or 0,
                // the result is 0.
                return MidweekCustomMeetings.Any(a => a != null && a > 0) ? Math.Round(MidweekCustomMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }

        /// <summary>
        /// Average weekend custom attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageWeekendCustom
        {
            get
            {
                // Custom weekend average. Values 3 and 4 average to 3.5, which rounds away from
                // zero to 4.
                return WeekendCustomMeetings.Any(a => a != null && a > 0) ? Math.Round(WeekendCustomMeetings.Average().Value, 0, MidpointRounding.AwayFromZero) : 0;
            }
        }
        #endregion

        #region Combined
        /// <summary>
        /// Midweek combined face-to-face and online attendance count for week 1.
        /// </summary>
        [JsonIgnore]
        public int? Week1MidweekCombined
        {
            // Adds the three categories for the week, treating each null as 0. The result is never
            // null even though the type is nullable. For example, 60 face-to-face, null online and
            // 5 custom gives 65.
            get { return Week1Midweek.GetValueOrDefault() + Week1MidweekOnline.GetValueOrDefault() + Week1MidweekCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Midweek combined face-to-face and online attendance count for week 2.
        /// </summary>
        [JsonIgnore]
        public int? Week2MidweekCombined
        {
            get { return Week2Midweek.GetValueOrDefault() + Week2MidweekOnline.GetValueOrDefault() + Week2MidweekCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Midweek combined face-to-face and online attendance count for week 3.
        /// </summary>
        [JsonIgnore]
        public int? Week3MidweekCombined
        {
            get { return Week3Midweek.GetValueOrDefault() + Week3MidweekOnline.GetValueOrDefault() + Week3MidweekCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Midweek combined face-to-face and online attendance count for week 4.
        /// </summary>
        [JsonIgnore]
        public int? Week4MidweekCombined
        {
            get { return Week4Midweek.GetValueOrDefault() + Week4MidweekOnline.GetValueOrDefault() + Week4MidweekCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Midweek combined face-to-face and online attendance count for week 5.
        /// </summary>
        [JsonIgnore]
        public int? Week5MidweekCombined
        {
            // Week 5 midweek combined sum. It is 0 when all three entries for that week are null,
            // the same as when all three are 0.
            get { return Week5Midweek.GetValueOrDefault() + Week5MidweekOnline.GetValueOrDefault() + Week5MidweekCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Weekend combined face-to-face and online attendance count for week 1.
        /// </summary>
        [JsonIgnore]
        public int? Week1WeekendCombined
        {
            // Weekend combined sum for week 1, using the same null-as-zero addition as the midweek
            // ones.
            get { return Week1Weekend.GetValueOrDefault() + Week1WeekendOnline.GetValueOrDefault() + Week1WeekendCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Weekend combined face-to-face and online attendance count for week 2.
        /// </summary>
        [JsonIgnore]
        public int? Week2WeekendCombined
        {
            get { return Week2Weekend.GetValueOrDefault() + Week2WeekendOnline.GetValueOrDefault() + Week2WeekendCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Weekend combined face-to-face and online attendance count for week 3.
        /// </summary>
        [JsonIgnore]
        public int? Week3WeekendCombined
        {
            get { return Week3Weekend.GetValueOrDefault() + Week3WeekendOnline.GetValueOrDefault() + Week3WeekendCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Weekend combined face-to-face and online attendance count for week 4.
        /// </summary>
        [JsonIgnore]
        public int? Week4WeekendCombined
        {
            get { return Week4Weekend.GetValueOrDefault() + Week4WeekendOnline.GetValueOrDefault() + Week4WeekendCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Weekend combined face-to-face and online attendance count for week 5.
        /// </summary>
        [JsonIgnore]
        public int? Week5WeekendCombined
        {
            // Week 5 weekend combined sum. This and the other nine weekly sums are all raised
            // together by RaisePropertyChangedRelatedProperties.
            get { return Week5Weekend.GetValueOrDefault() + Week5WeekendOnline.GetValueOrDefault() + Week5WeekendCustom.GetValueOrDefault(); }
        }

        /// <summary>
        /// Combined total midweek face-to-face and online attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalMidweekCombined
        {
            // Equals the sum of the five weekly midweek combined values, because both add every
            // field with null as 0.
            get { return TotalMidweek + TotalMidweekOnline + TotalMidweekCustom; }
        }

        /// <summary>
        /// Combined total weekend face-to-face and online attendance.
        /// </summary>
        [JsonIgnore]
        public int TotalWeekendCombined
        {
            // Weekend grand total across all three categories and all five weeks.
            get { return TotalWeekend + TotalWeekendOnline + TotalWeekendCustom; }
        }

        /// <summary>
        /// Combined average midweek face-to-face and online attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageMidweekCombined
        {
            get
            {
                // Adds the three category averages and then rounds once. Each category is averaged
                // over its own non-null weeks, and a category with no entries adds 0. For example,
                // face-to-face 100, 110 (average 105), online 20 (average 20) and custom all null
                // give 125. That can differ from TotalMidweekCombined divided by the number of
                // weeks. Unlike the per-category averages, there is no positive-value check here,
                // so a month of zeros gives 0 through the average itself.
                return Math.Round(MidweekMeetings.Average().GetValueOrDefault() +
                    MidweekOnlineMeetings.Average().GetValueOrDefault() +
                    MidweekCustomMeetings.Average().GetValueOrDefault(),
                    0,
                    MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Combined average weekend face-to-face and online attendance.
        /// </summary>
        [JsonIgnore]
        public double? AverageWeekendCombined
        {
            get
            {
                // Weekend version. For example, face-to-face 90, 91 (average 90.5) plus online 10
                // gives 100.5, which rounds to 101.
                return Math.Round(WeekendMeetings.Average().GetValueOrDefault() +
                    WeekendOnlineMeetings.Average().GetValueOrDefault() +
                    WeekendCustomMeetings.Average().GetValueOrDefault(),
                    0,
                    MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Combined missing data warning.
        /// </summary>
        [JsonIgnore]
        public bool ShowOnlineAndCustomEmptyValueWarning
        {
            get
            {
                // Checks each week, midweek first and then weekend, and reports true on the first
                // week whose three categories are only partly filled. A week where all three are
                // set, or all three are null, passes. Zero counts as filled, because only null is
                // tested.
                for (int i = 0; i < 5; i++)
                {
                    // Midweek
                    if (MidweekMeetings[i] != null &&
                        MidweekOnlineMeetings[i] != null &&
                        MidweekCustomMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        // Reaching this branch means at least one category is null. If all three
                        // are null the week was never entered and is skipped. Otherwise the
                        // entries are mixed, for example 50, null, 5.
                        if (MidweekMeetings[i] == null &&
                            MidweekOnlineMeetings[i] == null &&
                            MidweekCustomMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            // Returns immediately, so weeks after the first mixed one are not
                            // examined.
                            return true;
                        }
                    }

                    // Weekend
                    if (WeekendMeetings[i] != null &&
                        WeekendOnlineMeetings[i] != null &&
                        WeekendCustomMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        if (WeekendMeetings[i] == null &&
                            WeekendOnlineMeetings[i] == null &&
                            WeekendCustomMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                // No week had a partly filled set in either midweek or weekend, which includes a
                // record where every count is null.
                return false;
            }
        }

        /// <summary>
        /// Combined missing data warning.
        /// </summary>
        [JsonIgnore]
        public bool ShowOnlineEmptyValueWarning
        {
            get
            {
                // Same scan, but only face-to-face against online. Custom entries are ignored, so
                // a week with 50 face-to-face, 10 online and null custom gives no warning here.
                for (int i = 0; i < 5; i++)
                {
                    // Midweek
                    if (MidweekMeetings[i] != null && MidweekOnlineMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        // Exactly one of the two is null at this point. For example, face-to-face
                        // 40 with online null, or the reverse, triggers the warning.
                        if (MidweekMeetings[i] == null && MidweekOnlineMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            return true;
                        }
                    }

                    // Weekend
                    if (WeekendMeetings[i] != null && WeekendOnlineMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        if (WeekendMeetings[i] == null && WeekendOnlineMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                // Every week had both entries present or both null.
                return false;
            }
        }

        /// <summary>
        /// Combined missing data warning.
        /// </summary>
        [JsonIgnore]
        public bool ShowCustomEmptyValueWarning
        {
            get
            {
                // Pairs face-to-face with custom only, ignoring the online entries. A week with
                // face-to-face 30 and custom null returns true, whatever the online value is.
                for (int i = 0; i < 5; i++)
                {
                    // Midweek
                    if (MidweekMeetings[i] != null && MidweekCustomMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        // Both null means the week is unused. Any other combination reaching this
                        // point has exactly one value set.
                        if (MidweekMeetings[i] == null && MidweekCustomMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            return true;
                        }
                    }

                    // Weekend
                    if (WeekendMeetings[i] != null && WeekendCustomMeetings[i] != null)
                    {
                        // All good.
                    }
                    else
                    {
                        if (WeekendMeetings[i] == null && WeekendCustomMeetings[i] == null)
                        {
                            // Skip.
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                // No mismatched face-to-face and custom pair was found in any of the five weeks.
                return false;
            }
        }
        #endregion
        #endregion

        #region Cloud Service Functions
        /// <summary>
        /// An organized string of all the date associated with this record.
        /// </summary>
        [JsonIgnore]
        public string LogText
        {
            get
            {
                // Reads the backing fields in week order, and within each week: midweek, weekend,
                // then the online pair, then the custom pair. This order decides which values
                // appear first in the log text.
                List<int?> allValues = new List<int?>()
                {
                    week1Midweek,
                    week1Weekend,
                    week1MidweekOnline,
                    week1WeekendOnline,
                    week1MidweekCustom,
                    week1WeekendCustom,
                    week2Midweek,
                    week2Weekend,
                    week2MidweekOnline,
                    week2WeekendOnline,
                    week2MidweekCustom,
                    week2WeekendCustom,
                    week3Midweek,
                    week3Weekend,
                    week3MidweekOnline,
                    week3WeekendOnline,
                    week3MidweekCustom,
                    week3WeekendCustom,
                    week4Midweek,
                    week4Weekend,
                    week4MidweekOnline,
                    week4WeekendOnline,
                    week4MidweekCustom,
                    week4WeekendCustom,
                    week5Midweek,
                    week5Weekend,
                    week5MidweekOnline,
                    week5WeekendOnline,
                    week5MidweekCustom,
                    week5WeekendCustom
                };

                // Keeps at most the first three positive counts in that order. For example, week 1
                // fields 0, 45, null, 12, 30, 8 yield "45", "12" and "30", and the later values
                // are dropped.
                List<string> valuesWithData = allValues.Where(a => a != null && a > 0).Take(3).Select(a => a.Value.ToString()).ToList();

                if (valuesWithData.Count > 0)
                {
                    // The import date is formatted with the current culture's default DateTime
                    // format, followed by two spaces, a dash, two spaces and the values joined by
                    // " / ". For the example above the text ends in "45 / 12 / 30".
                    return $"{ImportDate}  -  {string.Join(" / ", valuesWithData)}";
                }
                else
                {
                    // When no field has a positive value, only the import date is returned, with
                    // no separator.
                    return $"{ImportDate}";
                }
            }
        }

        /// <summary>
        /// The date on which the data was imported.
        /// </summary>
        [JsonIgnore]
        public DateTime ImportDate
        {
            get { return importDate; }
            // A plain setter with no change notification. A view showing LogText is not refreshed
            // when this changes, and the JsonIgnore attribute keeps it out of serialized data.
            set { importDate = value; }
        }
        /// <summary>
        /// Remains at DateTime's default unless assigned.
        /// </summary>
        private DateTime importDate;

        /// <summary>
        /// Raise <see cref="ObservableObject"/> with related properties used for display.
        /// </summary>
        private void RaisePropertyChangedRelatedProperties()
        {
            // Raised by every count setter, so a single edit notifies all ten weekly combined
            // sums, even though only one of them can have changed.
            RaisePropertyChanged(nameof(Week1MidweekCombined));
            RaisePropertyChanged(nameof(Week2MidweekCombined));
            RaisePropertyChanged(nameof(Week3MidweekCombined));
            RaisePropertyChanged(nameof(Week4MidweekCombined));
            RaisePropertyChanged(nameof(Week5MidweekCombined));
            RaisePropertyChanged(nameof(Week1WeekendCombined));
            RaisePropertyChanged(nameof(Week2WeekendCombined));
            RaisePropertyChanged(nameof(Week3WeekendCombined));
            RaisePropertyChanged(nameof(Week4WeekendCombined));
            RaisePropertyChanged(nameof(Week5WeekendCombined));
            RaisePropertyChanged(nameof(TotalMidweekCombined));
            RaisePropertyChanged(nameof(TotalWeekendCombined));
            // The combined averages depend on all fifteen values in their half of the month, which
            // is why they are refreshed on every change regardless of which week was edited.
            RaisePropertyChanged(nameof(AverageMidweekCombined));
            RaisePropertyChanged(nameof(AverageWeekendCombined));

            // The custom values and their totals and averages are raised as well. This list does
            // not include the face-to-face or online totals and averages, NumberMidweek,
            // NumberWeekend or the warning flags, so bindings to those are not notified by the
            // count setters.
            RaisePropertyChanged(nameof(Week1MidweekCustom));
            RaisePropertyChanged(nameof(Week1WeekendCustom));
            RaisePropertyChanged(nameof(Week2MidweekCustom));
            RaisePropertyChanged(nameof(Week2WeekendCustom));
            RaisePropertyChanged(nameof(Week3MidweekCustom));
            RaisePropertyChanged(nameof(Week3WeekendCustom));
            RaisePropertyChanged(nameof(Week4MidweekCustom));
            RaisePropertyChanged(nameof(Week4WeekendCustom));
            RaisePropertyChanged(nameof(Week5MidweekCustom));
            RaisePropertyChanged(nameof(Week5WeekendCustom));
            RaisePropertyChanged(nameof(TotalMidweekCustom));
            RaisePropertyChanged(nameof(TotalWeekendCustom));
            RaisePropertyChanged(nameof(AverageMidweekCustom));
            RaisePropertyChanged(nameof(AverageWeekendCustom));
        }
        #endregion
    }
}
